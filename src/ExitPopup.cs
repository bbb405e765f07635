/*
 * Exit confirmation popup that shows an ad alongside itself and, on OK, updates the score, closes
 * and quits the application.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class ExitPopup : BasePopup<ExitPopup>
{
    public override void Show()
    {
        base.Show();
        AdMob.Instance.ShowPopup();
    }
    protected override void Close()
    {
        AdMob.Instance.HidePopup();
        base.Close();
    }
    public override void OnBtnOK()
    {
         UserController.UpdateScore(new pBase(), null);
        base.OnBtnOK();
        StartCoroutine(AnimExit());
    }

    IEnumerator AnimExit()
    {
        // The wait stays under the 0.15 second close animation, after which Update deactivates the
        // object, which would stop this coroutine.
        yield return new WaitForSeconds(0.1f);
        Application.Quit();
    }
}
