/*
 * Shows a card with the player's name and money, captures that part of the screen into a texture,
 * and shares it together with a text message. Show starts a coroutine that takes the capture after
 * a short delay. OnBtnOK shares whatever texture exists at that moment, and Close destroys the
 * texture.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using EnhancedUI.EnhancedScroller;

public class SharePopup : BasePopup<SharePopup>
{
    public enum ePlace
    {
        Main,
        Rebirth,
        Real,
    }

	public Text txtName;
	public Text txtMoney;

	public RectTransform imgNews;

	public Canvas canvas;
	public Transform[] tmPoints;

	/// <summary>
	/// Created by ShareScreenshot and destroyed in Close. It is null before the capture finishes
	/// and after the popup closes.
	/// </summary>
	private Texture2D shot;

	public override void Show()
	{
		base.Show();

		txtName.text = UserData.Current.Name;
		txtMoney.text = string.Format("${0:N0}", UserData.Current.Money);

        // Captures after the popup has been drawn, so the name and money are already filled in.
        StartCoroutine(ShareScreenshot());
    }

    /// <summary>
    /// The two points mark the corners of the captured area.
    /// </summary>
    private IEnumerator ShareScreenshot()
    {
		yield return new WaitForSeconds(0.25f);

		// ReadPixels must run after rendering finishes, so the coroutine waits for the end of the
		// frame.
		yield return new WaitForEndOfFrame();
        
        Vector2 topLeft = RectTransformUtility.WorldToScreenPoint(Camera.main, tmPoints[0].position);
		Vector2 bottomRight = RectTransformUtility.WorldToScreenPoint(Camera.main, tmPoints[1].position);
		
        // Screen space starts at the bottom left, so the bottom-right point gives the y value. A
        // top-left of (100,700) and a bottom-right of (500,300) give Rect(100,300,400,400).
        Rect rt = new Rect(topLeft.x, bottomRight.y, bottomRight.x - topLeft.x, topLeft.y - bottomRight.y);
        
		// An RGB24 texture with no mipmaps, sized to the captured area.
		shot = new Texture2D((int)rt.width, (int)rt.height, TextureFormat.RGB24, false);

		shot.ReadPixels(rt, 0, 0);
		shot.Apply();
    }

	/// <summary>
	/// Destroys the texture so each opening creates a new one.
	/// </summary>
	protected override void Close()
	{
		base.Close();
		
		Destroy(shot);
		shot = null;
	}

	/// <summary>
	/// Shares the same text as the share button in OptionPopup, plus the captured image, and counts
	/// it toward the share mission.
	/// </summary>
	public override void OnBtnOK()
	{
		AndroidSocialGate.StartShareIntent(GoogleDocsLocalization.Instance.Get("title"), 
            string.Format("[{0}]\n{1}\n{2}", 
            // Title
            GoogleDocsLocalization.Instance.Get("title"),

            // Content
            GoogleDocsLocalization.Instance.Get("popup_share_desc"),

            // URL
            AppData.MarketURL), shot, string.Empty);

		UserData.Current.Share++;
	}
}
