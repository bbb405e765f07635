/*
 * Static client for user and ranking requests: each method posts a protocol object through Send
 * and parses the JSON reply in the callback. Most replies refresh UserData.Current and feed
 * SortRanking, which keeps one cached list per ranking tab. SortRanking sorts that list by money,
 * records the player's place and raises onRankingChanged. RankingPanel.Current picks the tab, both
 * for the extra data sent and for the Ranking property. Clear empties the caches and drops
 * listeners.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UTIL;

public class UserController : BaseController
{
	public delegate void OnRankingChanged();
	public static OnRankingChanged onRankingChanged;
	/// <summary>
	/// One list per ranking tab, indexed 0 to 2 by RankingPanel.Current; tab 0 is the friend
	/// ranking.
	/// </summary>
	private static List<pRanking>[] ranking = {new List<pRanking>(), new List<pRanking>(), new List<pRanking>()};
	public static List<pRanking> Ranking {
		get {
			return ranking[RankingPanel.Current];
		}
		private set {
			ranking[RankingPanel.Current] = value;
			if(onRankingChanged != null) {
				onRankingChanged();
			}
		}
	}

	public static void SignUp(pBase param, OnProtocolResponseHandler handler)
	{
		Send("user/signup", param, delegate(HTTP.Request request) {
			pBase result = JsonUtility.FromJson<pBase>(request.response.Text);
			UserData.Current.ID = result.User.UserID;
			if(handler != null) {
				handler(result);
			}
		});
	}

	public static void Login(pBase param, OnProtocolResponseHandler handler)
	{
		Send("user/login", param, delegate(HTTP.Request request) {
			Debug.Log(request.response.Text);
			pBase result = JsonUtility.FromJson<pBase>(request.response.Text);
			UserData.Current.ID = result.User.UserID;
			UserData.Current.Session = result.User.Session;
			// This is a second parse of the same text; only its ranking data is used here, and the
			// handler receives the first parse.
			pBase userResult = JsonUtility.FromJson<pBase>(request.response.Text);
			SortRanking(userResult.RankingType, userResult.Ranking);
			if(handler != null) {
				handler(result);
			}			
		});
	}

	public static void UpdateScore(pBase param, OnProtocolResponseHandler handler)
	{
		// Extra request data depends on the tab: tab 0 sends the whole Facebook friend list, tab 2
		// sends the locale and tab 1 sends nothing. Without a Facebook login, none is added.
		if(FB.IsLoggedIn) {
			switch(RankingPanel.Current)
			{
			case 0:
				param.Friends = new List<pFriend>();
				param.Friends.AddRange(UserData.Current.Friends.Values);				
				break;
			case 1:
				break;
			case 2:
				param.Locale = UserData.Current.Locale;
				break;
			}
		}

		Send("user/update/score", param, delegate(HTTP.Request request) {
			Debug.Log(request.response.Text);
			pBase result = JsonUtility.FromJson<pBase>(request.response.Text);
			UserData.Current.ID = result.User.UserID;
			SortRanking(result.RankingType, result.Ranking);			
			if(result.RankingType == 0) { // Friend
				// Copies the server's user IDs onto local friends matched by Facebook ID; friends
				// the server returns that are not held locally are skipped.
				for(int i=0; i<result.Friends.Count; ++i) {
					if(UserData.Current.Friends.ContainsKey(result.Friends[i].FacebookID)) {						
						UserData.Current.Friends[result.Friends[i].FacebookID].UserID = result.Friends[i].UserID;
					}
				}
			}
			if(handler != null) {
				// The handler gets its own parse, so its Ranking list is not the one SortRanking
				// stored and sorted.
				pBase userResult = JsonUtility.FromJson<pBase>(request.response.Text);
				handler(userResult);
			}			
		});
	}

	private static void SortRanking(int index, List<pRanking> list)
	{
		List<pRanking> rank = ranking[index];
		// An empty reply keeps the cached list and only writes the player's current money into
		// their own row.
		if(list == null || list.Count == 0) {
			// Update My Info
			for(int i=0; i<rank.Count; ++i) {
				if(rank[i].UserID.CompareTo(UserData.Current.ID) == 0) {
					rank[i].Money = UserData.Current.Money;
					break;
				}
			}							
		} else {
			rank = ranking[index] = list;
		}
		// Sorts descending by money: moneys 50, 200, 120 become 200, 120, 50, and a player holding
		// 50 gets Ranking 2, counted from zero. If the player's ID is absent, Ranking keeps its
		// old value.
		rank.Sort(delegate(pRanking x, pRanking y) {
			return y.Money.CompareTo(x.Money);
		});

		for(int i=0; i<rank.Count; ++i) {
			if(rank[i].UserID.CompareTo(UserData.Current.ID) == 0) {
				UserData.Current.Ranking = i;
			}
		}

		if(onRankingChanged != null)
		{
			onRankingChanged();
		}
	}

	public static void IAP(pIAP param, OnProtocolResponseHandler handler)
	{

		// This call uses the Send overload that takes a separate base address before the path.
		Send("http://game-server.example/", "iap/google", param, delegate(HTTP.Request request) {
			if(handler != null) {
				pIAP result = JsonUtility.FromJson<pIAP>(request.response.Text);
				handler(result);
			}			
		});
	}

	public static void Clear()
	{
		if(ranking != null)
		{
			ranking[0].Clear();
			ranking[1].Clear();
			ranking[2].Clear();
		}
		onRankingChanged = null;
	}

	// Util
	public static void CouponCheck(pCoupon param, OnProtocolResponseHandler handler)
	{
		Send("user/coupon", param, delegate(HTTP.Request request) {
			if(handler != null) {
				pCoupon result = JsonUtility.FromJson<pCoupon>(request.response.Text);
				handler(result);
			}			
		});
	}

	// Util
	public static void CheckExist(pCheckExist param, OnProtocolResponseHandler handler)
	{
		Send("user/exist", param, delegate(HTTP.Request request) {
			if(handler != null) {
				pCheckExist result = JsonUtility.FromJson<pCheckExist>(request.response.Text);
				handler(result);
			}			
		});
	}

	public static void Update(pBase param, OnProtocolResponseHandler handler)
	{
		Send("user/update", param, delegate(HTTP.Request request) {
			Debug.Log(request.response.Text);
			pBase result = JsonUtility.FromJson<pBase>(request.response.Text);
			UserData.Current.ID = result.User.UserID;
			SortRanking(result.RankingType, result.Ranking);
			if(handler != null) {
				pBase userResult = JsonUtility.FromJson<pBase>(request.response.Text);
				handler(userResult);
			}			
		});
	}

	public static void GetRanking(pBase param, OnProtocolResponseHandler handler)
	{
		if(FB.IsLoggedIn) {
			switch(RankingPanel.Current)
			{
			case 0:
				param.Friends = new List<pFriend>();
				param.Friends.AddRange(UserData.Current.Friends.Values);				
				break;
			case 1:
				break;
			case 2:
				param.Locale = UserData.Current.Locale;
				break;
			}
		}

		// Uses the same request data and reply handling as UpdateScore, sent to the ranking
		// endpoint.
		Send("ranking", param, delegate(HTTP.Request request) {
			Debug.Log(request.response.Text);
			pBase result = JsonUtility.FromJson<pBase>(request.response.Text);
			UserData.Current.ID = result.User.UserID;
			SortRanking(result.RankingType, result.Ranking);			
			if(result.RankingType == 0) { // Friend
				for(int i=0; i<result.Friends.Count; ++i) {
					if(UserData.Current.Friends.ContainsKey(result.Friends[i].FacebookID)) {						
						UserData.Current.Friends[result.Friends[i].FacebookID].UserID = result.Friends[i].UserID;
					}
				}
			}
			if(handler != null) {
				pBase userResult = JsonUtility.FromJson<pBase>(request.response.Text);
				handler(userResult);
			}			
		});
	}
}
