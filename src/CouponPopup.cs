/*
 * Sends the typed coupon code to the server and applies the gems and rolls it returns. The submit
 * button stays disabled from the request until the callback runs, which blocks repeat submissions.
 * Show enables the button again each time the popup opens.
 */
using UnityEngine;
using UnityEngine.UI;

public class CouponPopup : BasePopup<CouponPopup>
{
    public InputField txtCoupon;

    public Button btnSubmit;

    public override void Show()
    {
        base.Show();

        btnSubmit.interactable = true;
    }

    public void OnBtnSubmit()
    {
        btnSubmit.interactable = false;

        UserController.CouponCheck(
            new pCoupon { Code = txtCoupon.text },
            delegate (BaseProtocol res)
            {
                pCoupon data = res as pCoupon;

                // On success, the message depends on which amounts are positive. Both amounts are
                // added either way, and the input is cleared only here.
                if (data.Result)
                {
                    if (data.Gem > 0 && data.Roll > 0)
                    {
                        UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Format("get_rolls_gems", data.Roll, data.Gem));
                    }
                    else if (data.Gem > 0)
                    {
                        UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Format("get_gems", data.Gem));
                    }
                    else if (data.Roll > 0)
                    {
                        UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Format("get_rolls", data.Roll));
                    }

                    UserData.Current.Gem += data.Gem;
                    UserData.Current.Rolls += data.Roll;

                    txtCoupon.text = string.Empty;
                }
                else
                {
                    MessagePopup.Show(GoogleDocsLocalization.Instance.Get("message_coupon_invalid"));
                }

                // The button is enabled again after both success and failure, so another code can
                // be tried.
                btnSubmit.interactable = true;
            }
        );


    }
}
