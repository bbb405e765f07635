/*
 * Handles the Escape (Android back) key on Android and in the editors, closing the topmost open
 * dialog first.
 */
using UnityEngine;

public class AndroidBackButton : MonoBehaviour
{
    public static bool TnkExit = false;

    void Update()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Priority order: message popup, then exit popup, then pause while the building
                // panel is open, otherwise open the exit prompt.
                if (MessagePopup.Instance.Visible)
                    MessagePopup.Instance.OnBtnCancel();
                else if (ExitPopup.Instance.Visible)
                    ExitPopup.Instance.OnBtnCancel();
                else if (BuildingPanel.Instance.Visible)
                    GamePanel.Instance.OnBtnPause();
                else
                    ExitPopup.Instance.Show();
            }
        }
    }
}
