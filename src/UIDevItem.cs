/*
 * List entry that forwards its index to DevPopup when clicked as a Dev item; a Docs item does
 * nothing on click.
 */
using UnityEngine;
using UnityEngine.UI;
using UTIL;

public class UIDevItem : MonoBehaviour
{
	public enum eType
	{
		Dev,
		Docs,
	}
	public int Index { get; private set; }
	public Text txtName;
	private eType type;

	public void Init(string name, int index, eType type)
	{
		txtName.text = name;
		Index = index;
		this.type = type;
	}

	public void OnBtnClick()
	{
		switch (type)
		{
			case eType.Dev:
				DevPopup.Instance.OnBtnItem(Index);
				break;
			case eType.Docs:
				break;
		}
	}
}
