/*
 * Request and reply body asking whether a user ID already exists.
 */
using UnityEngine;

public class pCheckExist : BaseProtocol 
{
	public int LoginType;
	public string UserID;
	public bool IsNew;

	public pCheckExist()
	{ 
	}
}
