/*
 * Plays the intro animation and waits for its "finish" event. It then spawns the player, fades the
 * animation and panel out, starts the background music, and closes and destroys the panel. Init
 * must run so the event callback gets registered.
 */
using DG.Tweening;
using VELTEVEX.Services;
using UnityEngine;
using UnityEngine.UI;

namespace VELTEVEX.Views
{
    public class IntroPanelView : BasePausePanelView
    {
        public IntroAnimator IntroAnimator;
        public CanvasGroup Panel;


        public void Init()
        {
            IntroAnimator.Init();
            IntroAnimator.SetEventCallback(OnIntroAnimatorEvent);
        }

        public void OnIntroAnimatorEvent(string eventName)
        {
            // Every event name other than "finish" is ignored.
            switch (eventName)
            {
                case "finish":
                    ViewManager.MapView.SpawnPlayer();
                    // The skeleton fade is 0.59 s, just shorter than the panel's 0.6 s fade, so it
                    // is done when the panel's completion callback runs.
                    IntroAnimator.SkeletonGraphic.DOFade(0, 0.59f).SetUpdate(true);

                    Panel.DOFade(0, 0.6f).SetUpdate(true).OnComplete(() =>
                    {
                        SoundManager.PlayMusic("background_music");
                        Close();
                        Destroy(gameObject);
                        // Runs after the panel is destroyed so the intro's assets are no longer
                        // referenced when unused assets are unloaded.
                        Resources.UnloadUnusedAssets();
                    });
                    break;
            }
        }
    }
}
