/*
 * Scroller cell that labels a dice-roll count, formatting 3 as "X 3".
 */
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

public class UISlotItem : EnhancedScrollerCellView 
{
	public Text txtDice;

	public void SetData(int rolls)
	{
		this.txtDice.text = string.Format("X {0}", rolls);
	}
}
