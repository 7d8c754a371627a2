/*
 * Shows the what's-new panel with the app version, a change log and social link buttons. Closing
 * it resumes the wave unless the game is in a lose, finished-map or tower-setup state.
 */
using UnityEngine.UI;

namespace VELTEVEX.Views
{
    public class WhatsNewPanelView : BasePausePanelView
    {
        public LayoutElement LogElement;
        public Text LogTitleText;
        public Text LogText;

        public void Init()
        {
            LogTitleText.text = string.Format(UserService.GetUIText("WhatsNewPanelVersionText"), VELTEVEXApplicationDetails.CurrentDetails.ApplicationVersion);
            LogText.text = UserService.GetUIText("WhatsNewPanelLogText");
            // Language is refreshed before the height is measured, so the log element's minimum
            // height fits the final text plus 125 units.
            RefreshLanguage();
            LogElement.minHeight = LogText.preferredHeight + 125;
        }

        public void OnFacebookButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            ViewManager.OpenFacebookLink();
        }

        public void OnTTBButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            ViewManager.OpenTTBLink();
        }

        public void OnEVLButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            ViewManager.OpenEVLLink();
        }

        public void OnREDButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            ViewManager.OpenREDLink();
        }

        public override void OnCloseButtonClick()
        {
            base.OnCloseButtonClick();

            // Only states other than "WaveLose", "FinishMap" and "TowerSetup" go back to
            // "WaveActive", so closing the panel does not restart play from those screens.
            if (UserService.UserData.ActionType != "WaveLose" && UserService.UserData.ActionType != "FinishMap" && UserService.UserData.ActionType != "TowerSetup")
            {
                UserService.UpdateGameAction("WaveActive");
            }
        }
    }
}
