/*
 * Offers restart points after a lost wave: wave 1, the last checkpoint (waves 1, 11, 21 and so
 * on), or map selection. Init computes the checkpoint and decides which buttons show. The two
 * restart handlers run the same sequence and differ only in the wave they retry. Update spins the
 * background each frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VELTEVEX.Views
{
    public class TimeWarpPanelView : BasePanelView
    {
        public Image RotateBg;
        public Button SelectMapButton;
        public Button FirstWaveButton;
        public Text FirstWaveText;
        public Button LastCheckPointButton;
        public Text LastCheckPointText;

        private int _lastCheckPoint;

        public void Init()
        {
            // The checkpoint is the first wave of the current block of ten. Wave 25 gives 2*10+1 =
            // 21. Wave 30 takes this branch: (29/10)*10+1 = 21, not 31, because 30 ends the block
            // 21-30. Wave 10 gives 1.
            if (UserService.UserData.CurrentWave % 10 == 0)
            {
                _lastCheckPoint = ((UserService.UserData.CurrentWave - 1) / 10) * 10 + 1;
            }
            else
            {
                _lastCheckPoint = (UserService.UserData.CurrentWave / 10) * 10 + 1;
            }
            FirstWaveText.text = string.Format(UserService.GetUIText("WaveText"), 1);
            LastCheckPointText.text = string.Format(UserService.GetUIText("WaveText"), _lastCheckPoint);

            var userMap = UserService.GetUserMap(1);
            // The first-wave button appears only while map 1 has never been completed and the
            // checkpoint is above 1, since otherwise it would match the checkpoint button. Map
            // selection appears only after map 1 has been completed at least once.
            FirstWaveButton.gameObject.SetActive(userMap.CompleteCount == 0 && _lastCheckPoint > 1);
            SelectMapButton.gameObject.SetActive(userMap.CompleteCount > 0);
            // Shifts the checkpoint button 135 units right when another button is visible, and
            // centres it otherwise.
            LastCheckPointButton.GetComponent<RectTransform>().anchoredPosition = (FirstWaveButton.gameObject.activeSelf || SelectMapButton.gameObject.activeSelf) ? new Vector2(135, 0) : Vector2.zero;

            RefreshLanguage();
        }

        public void OnSelectMapButtonClick()
        {
            ViewManager.SelectMapPanelView.Show();
            ViewManager.SelectMapPanelView.Init();
        }

        public void OnFirstWaveButtonClick()
        {
            ViewManager.LoseWavePanelView.Close();
            // The wave-record check runs before Retry moves play back to wave 1. The obstacles,
            // music, overlay and setup mode are then restored, and this panel closes last.
            UserService.CheckUpdateWaveRecord();
            UserService.Retry(1, false);
            ViewManager.MapView.RestoreAllObstacleView(false, false);
            SoundManager.PlayMusic("background_music");
            ViewManager.TransitionOverlayView.ShowBlackOutOverlay(null);
            ViewManager.MainMenuView.EnterTowerSetupMode();
            Close();
        }

        /// <summary>
        /// Same sequence as OnFirstWaveButtonClick, but it retries at _lastCheckPoint. It relies on
        /// Init having set that value.
        /// </summary>
        public void OnHalfProgressButtonClick()
        {
            ViewManager.LoseWavePanelView.Close();
            UserService.CheckUpdateWaveRecord();
            UserService.Retry(_lastCheckPoint, false);
            ViewManager.MapView.RestoreAllObstacleView(false, false);
            SoundManager.PlayMusic("background_music");
            ViewManager.TransitionOverlayView.ShowBlackOutOverlay(null);
            ViewManager.MainMenuView.EnterTowerSetupMode();
            Close();
        }

        public void Update()
        {
            if (RotateBg.gameObject.activeSelf)
            {
                // Rotates by 0.6 degrees per frame with no time scaling, so the spin speed follows
                // the frame rate.
                RotateBg.transform.localEulerAngles = new Vector3(0, 0, RotateBg.transform.localEulerAngles.z - 0.6f);
            }
        }
    }
}
