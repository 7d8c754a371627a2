/*
 * Fills the panel shown after a lost wave: it darkens the screen, plays the lose sound, picks the
 * wave background for the map and shows the wave number, the retry bonus and a new-record label.
 * Its two buttons open the time-warp and try-again panels.
 */
using DG.Tweening;
using VELTEVEX.Business;
using VELTEVEX.Models;
using UnityEngine;
using UnityEngine.UI;

namespace VELTEVEX.Views
{
    /// <summary>
    /// 輸了關卡的畫面 
    /// </summary>
    public class LoseWavePanelView : BasePausePanelView 
    {
        public Image WaveBg;
        public Text TitleText;
        public Text NewRecordText;
        public Text TryAgainBonusText;

        public void Init()
        {
            ViewManager.TransitionOverlayView.ShowBlackOutOverlay();

            SoundManager.Play("sfx_lose_wave");
            // Odd map ids get the normal background and even ids the hard one. For example, map 1
            // uses "prestige_wave_bg" and map 2 uses "prestige_wave_bg_hard".
            WaveBg.sprite = UserService.UserData.CurrentMapId % 2 > 0 ? ViewManager.UIAtlas.GetSprite("prestige_wave_bg") : ViewManager.UIAtlas.GetSprite("prestige_wave_bg_hard");
            TitleText.text = string.Format(UserService.GetUIText("WaveText"), UserService.UserData.CurrentWave);
            // The retry bonus is shown as a percentage, so a config value of 0.2 is formatted as
            // "20".
            TryAgainBonusText.text = string.Format(UserService.GetUIText("LoseWavePanelText3"), (UserService.GetGeneralConfig("RetryBonusAmount") * 100).ToString());

            UserMap userMap = UserService.GetUserMap(UserService.UserData.CurrentMapId);
            // The label only appears when the wave reached is strictly above the stored record for
            // this map. A wave equal to the record does not count as new.
            NewRecordText.gameObject.SetActive(UserService.UserData.CurrentWave > userMap.WaveRecord);

            RefreshLanguage();
        }

        public void OnTimeWarpButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            ViewManager.TimeWarpPanelView.Show();
            ViewManager.TimeWarpPanelView.Init();
        }

        public void OnTryAgainButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            ViewManager.TryAgainPanelView.Show();
            ViewManager.TryAgainPanelView.Init();
        }
    }
}
