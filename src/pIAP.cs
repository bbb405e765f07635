/*
 * Purchase-check message, same field names as the /iap/google request and answer.
 */
using UnityEngine;

public class pIAP : BaseProtocol
{
	public string Package;
	public string PurchaseToken;
	public string SubscriptionID;
	public int Result;
	public int ConsumptionState;
	public long PurchaseTimeMillis;
}
