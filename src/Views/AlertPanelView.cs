/*
 * Shows a message with a confirm button, can pause the game while it is open, and runs an optional
 * callback after confirmation. Confirm closes the panel first, then asks ViewManager to resume
 * only if this alert paused, then invokes the callback.
 */
using VELTEVEX.Business;
using VELTEVEX.Managers;
using Melsatra;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace VELTEVEX.Views
{
	public class AlertPanelView : BasePanelView
    {
        public Text AlertText;

        private Action _callback;
        private bool _needResumeGame;

		public void Init(string alertText, bool needResumeGame = false, Action callback = null)
		{
            AlertText.text = alertText;
            _needResumeGame = needResumeGame;
            _callback = callback;
            if (_needResumeGame)
            {
                ViewManager.PauseGame();
            }
            RefreshLanguage();
		}

        public void OnConfirmButtonClick()
		{
            SoundManager.PlayButtonGeneral();
            Close();
            if (_needResumeGame)
            {
                ViewManager.CheckResumeGame();
            }
			if (_callback != null)
			{
				_callback();
			}
		}
	}
}
