/*
 * Invite list cell showing a name, with its background alternating between the first two ListLine
 * sprites on even and odd rows.
 */
using UnityEngine;
using UnityEngine.UI;
using UTIL;

using EnhancedUI.EnhancedScroller;

public class UIInviteItem : EnhancedScrollerCellView
{
	public Image imgBackground;
	public Text txtName;
	public Toggle toggle;

	public void SetData(int dataIndex, string name)
	{
		imgBackground.sprite = SpriteManager.Instance.ListLine[dataIndex % 2];
		txtName.text = name;
	}
}
