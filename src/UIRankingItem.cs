/*
 * Scroller cell for one leaderboard row. SetData takes the entry at the given index from
 * UserController.Ranking, stamps its 1-based rank into it and draws it through RefreshCellView.
 * RefreshCellView fills in the rank, name, money and flag and loads the profile picture
 * asynchronously.
 */
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

public class UIRankingItem : EnhancedScrollerCellView
{
	public Image imgBackground;
	public Text txtRanking;
	public Image imgPicture;
	public Text txtName;
	public Text txtMoney;
	public Image imgFlag;

    private pRanking ranking;

    public void SetData(int dataIndex)
    {
        this.ranking = UserController.Ranking[dataIndex];
        // The rank is written back into the shared entry, so index 0 becomes rank 1.
        this.ranking.Ranking = dataIndex + 1;

        this.RefreshCellView();
    }

    public override void RefreshCellView()
    {
        base.RefreshCellView();

        if (this.ranking == null)
        {
            return;
        }

		// The player's own row uses sprite 2; other rows alternate by rank parity.
		this.imgBackground.sprite = SpriteManager.Instance.RankingBar[this.ranking.UserID == UserData.Current.ID ? 2 : this.ranking.Ranking % 2];

        this.txtRanking.text = string.Format("{0}", this.ranking.Ranking);
        this.txtName.text = this.ranking.Name;
        this.txtMoney.text = string.Format("${0:N0}", this.ranking.Money);
		this.imgFlag.sprite = SpriteManager.Instance.GetSpriteFromAtlas("Atlas/flags", ranking.Locale);
		this.imgFlag.gameObject.SetActive(this.ranking.Locale.Length > 0);

		// The guest picture is shown first. The load callback applies only if the cell still holds
		// the same entry, since the cell may have been reused for another row.
		if(this.ranking.PictureURL.Length > 0)
		{
			imgPicture.sprite = SpriteManager.Instance.GuestPicture;
			this.ranking.LoadProfile(delegate(pRanking r)
			{
				if (r == this.ranking)
					imgPicture.sprite = r.Picture;
			});
		}
		else
		{
			this.imgPicture.sprite = SpriteManager.Instance.GuestPicture;
		}
    }
}
