/*
 * Scroller cell that shows one profile picture sprite passed in by the caller.
 */
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

public class UIPVPProfileItem : EnhancedScrollerCellView
{
	public Image profile;

	public void SetData(Sprite sprite)
	{
		this.profile.sprite = sprite;
	}
}
