/*
 * Request and reply body holding a current-user snapshot, the tab chosen at construction and
 * ranking data.
 */
using UnityEngine;
using System.Collections.Generic;

public class pBase : BaseProtocol 
{
	public pUser User = new pUser();
	public int RankingType = RankingPanel.Current;
	public List<pRanking> Ranking;
	public List<pFriend> Friends;
	public string Locale;

	public pBase()
	{
	}
}
