/*
 * Snapshot of UserData.Current taken when constructed, including the serialized user data in Data.
 * The picture URL is filled only for Google logins, from the Google Play player's icon.
 */
using System;

[System.Serializable]
public class pUser
{
	public string Name;
	public string UserID;
	public string Locale;
	public long Session;
	public string GoogleID;
	public string FacebookID;
	public string PictureURL;
	public int LoginType;
	public long	Money;
	public int	Gem;
	public int Ranking;
	public string Data;

	public pUser()
	{
		Name = UserData.Current.Name;
		UserID = UserData.Current.ID;
		Locale = UserData.Current.Locale;
		GoogleID = UserData.Current.GoogleID;
		if(UserData.Current.LoginType == UserData.LOGIN_GOOGLE) {
			// When the login type is Google, GooglePlayManager must hold a signed-in player at
			// this point.
			PictureURL = GooglePlayManager.Instance.player.iconImageUrl;
		}
		FacebookID = UserData.Current.FacebookID;
		LoginType = UserData.Current.LoginType;
		Money = UserData.Current.Money;
		Gem = UserData.Current.Gem;
		Ranking = UserData.Current.Ranking;
		Session = UserData.Current.Session;
		Data = UserData.Current.Serialize();
	}
}
