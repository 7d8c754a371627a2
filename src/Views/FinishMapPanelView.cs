/*
 * Shown when a map ends: Init blacks out the screen, plays the lose sound and writes the current
 * map's boss name into the description. Continue opens the map selection panel.
 */
using VELTEVEX.Business;
using UnityEngine;
using UnityEngine.UI;

namespace VELTEVEX.Views
{
    public class FinishMapPanelView : BasePausePanelView
    {
        public Text DescriptionText;

        #region Events

        public void Init()
        {
            ViewManager.TransitionOverlayView.ShowBlackOutOverlay(null);
			SoundManager.Play("sfx_lose_wave");

            Map map = UserService.GetMap(UserService.UserData.CurrentMapId);
            // The boss name fills the FinishMapPanelText3 format string.
            DescriptionText.text = string.Format(UserService.GetUIText("FinishMapPanelText3"), UserService.GetEnemyText("Name", map.BossEnemyId));

            RefreshLanguage();
        }

        public void OnContinueButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            ViewManager.SelectMapPanelView.Show();
            ViewManager.SelectMapPanelView.Init();
        }

        #endregion
    }
}
