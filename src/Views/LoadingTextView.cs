/*
 * Shows a "Loading" caption whose trailing dots cycle from one to three. The base word comes from
 * the saved "language" preference, or from the system language when none is saved. Init picks the
 * word and starts the coroutine, which redraws the text every half second of real time.
 */
using System.Collections; 
using System.Collections.Generic; 
using UnityEngine;
using UnityEngine.UI;

namespace VELTEVEX.Views 
{
    public class LoadingTextView : BasePanelView 
    {

        public Text LoadingText;
        /// <summary>
        /// Base caption without dots, set by Init. LoadingAnimation adds the dots.
        /// </summary>
        private string _loading;
        /// <summary>
        /// Dot-count index from 0 to 2, where 0 shows one dot and 2 shows three.
        /// </summary>
        private int _loadAnimationFrame = 0;

        public void Init()
        {
            // Picks the caption word the same way as LoadingScreenView, with the Traditional and
            // Simplified Chinese variants chosen from the system language or from a saved "zhTW"
            // or "zhCN".
            if (!PlayerPrefs.HasKey("language")){
                if (Application.systemLanguage == SystemLanguage.ChineseTraditional){
                    _loading = "載入中"; 
                }else if (Application.systemLanguage == SystemLanguage.ChineseSimplified){
                    _loading = "载入中"; 
                }else{
                    _loading = "Loading"; 
                }
            }else
            { 
               string lang = PlayerPrefs.GetString("language");

                if (lang == "zhTW"){
                    _loading = "載入中"; 
                }
                else if (lang == "zhCN"){
                    _loading = "载入中"; 
                }
                else
                {
                    _loading = "Loading"; 
                } 
            }

            StartCoroutine(LoadingAnimation()); 
        } 


        public IEnumerator LoadingAnimation() {
            // The loop checks activeSelf on each pass. WaitForSecondsRealtime keeps the dots
            // moving even when time scale is zero.
            while (gameObject.activeSelf) {
                switch (_loadAnimationFrame) {
                    case 0:
                        LoadingText.text = string.Format("{0}.", _loading);
                        break;
                    case 1:
                        LoadingText.text = string.Format("{0}..", _loading);
                        break;
                    case 2:
                        LoadingText.text = string.Format("{0}...", _loading);
                        break;
                }
                // Wraps the frame index: 0, 1, 2, then back to 0, so the text cycles through one,
                // two and three dots.
                _loadAnimationFrame = (_loadAnimationFrame + 1) % 3;
                yield return new WaitForSecondsRealtime(0.5f);
            }
        }
  
    }
}
