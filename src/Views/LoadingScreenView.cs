/*
 * Shows a loading screen. The caption is chosen from the saved "language" preference, or from the
 * system language when none is saved. Update swaps two sprites every 0.4 seconds, and
 * PlayCloseAnimation fades the screen out over one second and then destroys it.
 */
using System;
using DG.Tweening;
using VELTEVEX.Services;
using Melsatra;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace VELTEVEX.Views
{
    public class LoadingScreenView : BasePanelView
    {
        public CanvasGroup Content;
        public Image LoadingSprite;
        public Image LoadingSprite2;
        public Text LoadingText;

        /// <summary>
        /// Seconds left until the next sprite swap. It is reset to 0.4 after each swap.
        /// </summary>
        private float _countdown = 0.4f;

        public void Init()
        {
            // With no saved preference, Traditional and Simplified Chinese systems get matching
            // captions and every other language gets English. A saved "zhTW" or "zhCN" is mapped
            // the same way.
            if (!PlayerPrefs.HasKey("language"))
            {
                if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
                {
                    LoadingText.text = "載入中...";
                }
                else if (Application.systemLanguage == SystemLanguage.ChineseSimplified)
                {
                    LoadingText.text = "载入中...";
                }
                else
                {
                    LoadingText.text = "Loading...";
                }
            }
            else
            {
                string lang = PlayerPrefs.GetString("language");

                if (lang == "zhTW")
                {
                    LoadingText.text = "載入中...";
                }
                else if (lang == "zhCN")
                {
                    LoadingText.text = "载入中...";
                }
                else
                {
                    LoadingText.text = "Loading...";
                }
            }

            // Starts with the first sprite visible and the second fully transparent. Update relies
            // on this pairing to alternate them.
            LoadingSprite.color = new Color(1, 1, 1, 1);
            LoadingSprite2.color = new Color(0, 0, 0, 0);
        }

        public void Update()
        {
            if (LoadingSprite == null && LoadingSprite2 == null)
            {
                return;
            }
            
            // Time.deltaTime is scaled, so the swap rate follows Time.timeScale.
            _countdown -= Time.deltaTime;
            if (_countdown <= 0)
            {
                _countdown = 0.4f;

                // The first sprite's alpha decides the direction: when it is visible, the second
                // sprite takes over, and otherwise they switch back. Each swap is 0.4 seconds
                // apart.
                if (LoadingSprite.color.a == 1)
                {
                    LoadingSprite.color = new Color(0, 0, 0, 0);
                    LoadingSprite2.color = new Color(1, 1, 1, 1);
                }
                else
                {
                    LoadingSprite.color = new Color(1, 1, 1, 1);
                    LoadingSprite2.color = new Color(0, 0, 0, 0);
                }
            }
        }

        public void PlayCloseAnimation()
        {
            // SetUpdate(true) lets the fade run even when time scale is zero, and the object is
            // only destroyed once the fade completes.
            Content.DOFade(0, 1).SetUpdate(true).OnComplete(() => Destroy(gameObject));
        }
    }
}
