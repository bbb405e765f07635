/*
 * One ranking row, built directly or from a hashtable, whose picture can be downloaded from
 * PictureURL.
 */
using UnityEngine;
using System;
using System.Collections;

[System.Serializable]
public class pRanking {
	
	public string Name;
	public string UserID;
	public string Locale;
	public string PictureURL;
	public Sprite Picture;
	public long Money;
	public int Ranking;

	public delegate void OnLoadComplete(pRanking ranking);

	public pRanking(Sprite sprite, string name, long money)
	{
		Picture = sprite;
		Name = name;
		Money = money;
	}

	public pRanking(Hashtable hashtable)
	{
		Init(hashtable);
	}

	public pRanking Init(Hashtable hashtable)
	{
		Name = hashtable["Name"].ToString();
		UserID = hashtable["UserID"].ToString();
		Locale = hashtable["Locale"].ToString();
		PictureURL = hashtable["PictureURL"].ToString();
		// The player's own row shows the locally held money rather than the server's value. Every
		// listed key must be present and every number parseable, or Init throws.
		Money = (UserID == UserData.Current.ID)? UserData.Current.Money : long.Parse(hashtable["Money"].ToString());
		Ranking = int.Parse(hashtable["Ranking"].ToString());

		return this;
	}

	public void LoadProfile(OnLoadComplete onLoadComplete)
	{
		// Without a URL, the callback is never invoked.
		if(string.IsNullOrEmpty(PictureURL)) {
			return;
		}

		ResourceCache.DownloadSprite(PictureURL, delegate(Sprite sprite) {
			Picture = sprite;
			if(onLoadComplete != null) {
				onLoadComplete(this);
			}
		});		
	}
}
