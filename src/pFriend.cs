/*
 * Serializable pairing of a server user ID with a Facebook ID.
 */
using System;

[System.Serializable]
public class pFriend
{
	public string UserID;
	public string FacebookID;

	public pFriend(string userID, string facebookID)
	{
		UserID = userID;
		FacebookID = facebookID;
	}
}
