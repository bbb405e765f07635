/*
 * Coupon request and reply: the code sent, plus the result, message and rewards returned.
 */
using UnityEngine;

public class pCoupon : BaseProtocol 
{
	public pUser User = new pUser();
	public string Code;
	public string Message;
	public bool	Result;
	public int Gem;
	public int Roll;
	public string InAppPurchaseItem;

	public pCoupon()
	{ 
	}
}
