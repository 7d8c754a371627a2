/*
 * Shows either the cloud backup screen or the cloud restore prompt, using its own hard-coded
 * English, Traditional Chinese and Simplified Chinese strings. Init picks the mode and the
 * language code, then fills the matching container. The result container stays hidden until an
 * upload finishes. Uploading runs through the cloud service, and its callback swaps the backup
 * container for a success or failure result. The restore and reject buttons report the player's
 * choice to the callback passed to Init; the panel does not close itself there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VELTEVEX.Services;
using VELTEVEX.Business;
using TapjoyUnity;

namespace VELTEVEX.Views
{
	public class CloudActionPanelView : BasePanelView
	{
		#region Private Members

		CloudService _CloudService;

		#endregion

		#region Public Properties

		#region IBC

		public CloudService CloudService
		{
			get
			{
				if(_CloudService == null) _CloudService = Melsatra.SC.Resolve<CloudService>();
				return _CloudService;
			}
		}

		public GameObject ResultContainer;

		public Text ResultText;

		public Text ResultDescriptionText;

		public Image ResultIcon;

		public Text ConfirmButtonText;

		public GameObject BackupContainer;

		public Text BackupText;

		public Text BackupDescriptionText;

		public Text LastUploadText;

		public Text UploadButtonText;

		public GameObject RestoreContainer;

		public Text RestoreText;

		public Text RestoreDescriptionText;

		public Text RestoreDescriptionText2;

		public Text RejectButtonText;

		public Text RestoreButtonText;

		#endregion

		/// <summary>
		/// True shows the restore prompt and false the backup screen; Init sets it.
		/// </summary>
		bool _restore = true;
		Action<bool> _restoreCallback;
		/// <summary>
		/// Every dictionary below is keyed by this code and holds entries for EN, zhTW and zhCN
		/// only.
		/// </summary>
		string _language = "EN";

		Dictionary<string, string> CloudActionPanelText1 = new Dictionary<string, string> {
				{"EN", "Last upload:"},
				{"zhTW", "最後上傳時間:"},
				{"zhCN", "最后上传时间:"},
			};

		Dictionary<string, string> CloudActionPanelText2 = new Dictionary<string, string> {
				{"EN", "Cloud save success!"},
				{"zhTW", "雲端儲存成功!"},
				{"zhCN", "云端储存成功!"},
			};

			Dictionary<string, string> CloudActionPanelText3 = new Dictionary<string, string> {
				{"EN", "Cloud save failed!"},
				{"zhTW", "雲端儲存失敗!"},
				{"zhCN", "云端储存失败!"},
			};

		Dictionary<string, string> CloudActionPanelText4 = new Dictionary<string, string> {
				{"EN", "Cloud save failed, go to Settings > iCloud to check if you have signed into iCloud."},
				{"zhTW", "雲端儲存失敗! 請重新登入iCloud。"},
				{"zhCN", "云端储存失败! 请重新登入iCloud。"},
			};

		Dictionary<string, string> CloudConfirmText = new Dictionary<string, string> {
				{"EN", "OKAY"},
				{"zhTW", "好"},
				{"zhCN", "好"},
			};

		Dictionary<string, string> CloudActionPanelText5 = new Dictionary<string, string> {
				{"EN", "Cloud Save"},
				{"zhTW", "雲端儲存"},
				{"zhCN", "云端储存"},
			};

		Dictionary<string, string> CloudActionPanelText6 = new Dictionary<string, string> {
				{"EN", "After your first upload, your save will be automatically uploaded in the future."},
				{"zhTW", "在第一次儲存成功後,我們將定期備份你的遊戲記錄。"},
				{"zhCN", "在第一次储存成功后,我们将定期备份你的游戏记录。"},
			};

		Dictionary<string, string> CloudUploadText = new Dictionary<string, string> {
				{"EN", "Upload"},
				{"zhTW", "上傳"},
				{"zhCN", "上传"},
			};

		Dictionary<string, string> CloudActionPanelText7 = new Dictionary<string, string> {
				{"EN", "Cloud Restore"},
				{"zhTW", "復原遊戲記錄"},
				{"zhCN", "复原游戏记录"},
			};

		Dictionary<string, string> CloudActionPanelText8 = new Dictionary<string, string> {
				{"EN", "We have detected a uploaded cloud version of the game, use that saved file?"},
				{"zhTW", "我們找到你有上傳了的遊戲記錄,是否使用?"},
				{"zhCN", "我们找到你有上传了的游戏记录,是否使用?"},
			};

			Dictionary<string, string> CloudActionPanelText9 = new Dictionary<string, string> {
				{"EN", "You can restore once per day!"},
				{"zhTW", "每天只可以上傳一次。"},
				{"zhCN", "每天只可以上传一次。"},
			};

			Dictionary<string, string> CloudRejectText = new Dictionary<string, string> {
				{"EN", "No Thanks"},
				{"zhTW", "不用了"},
				{"zhCN", "不用了"},
			};

		Dictionary<string, string> CloudRestoreText = new Dictionary<string, string> {
				{"EN", "Restore"},
				{"zhTW", "使用"},
				{"zhCN", "使用"},
			};


		#endregion

		#region Public Functions

		/// <summary>
		/// Only the restore and reject buttons invoke restoreCallback, so backup mode can pass
		/// none.
		/// </summary>
		public void Init(bool restore = true, Action<bool> restoreCallback = null)
		{
			_restore = restore;
			_restoreCallback = restoreCallback;
			// A saved language preference wins. Otherwise the device language picks a Chinese
			// variant, and any other language falls back to English.
			if(!PlayerPrefs.HasKey("language"))
			{
				if(Application.systemLanguage == SystemLanguage.ChineseTraditional)
					_language = "zhTW";
				else if(Application.systemLanguage == SystemLanguage.ChineseSimplified)
					_language = "zhCN";
				else
					_language = "EN";
			}
			else
			{
				_language = PlayerPrefs.GetString("language");
			}
			// Exactly one of the backup and restore containers is visible, and any earlier result
			// is hidden again, so the panel can be shown again with a clean state.
			BackupContainer.SetActive(!_restore);
			RestoreContainer.SetActive(_restore);
			ResultContainer.SetActive(false);
			if(!_restore)
			{
				BackupText.text = CloudActionPanelText5[_language];
				BackupDescriptionText.text = CloudActionPanelText6[_language];
				UploadButtonText.text = CloudUploadText[_language];
				// The last upload date is shown as stored text, in whatever format was saved under
				// that key.
				if(PlayerPrefs.HasKey("last_cloud_save_date"))
					LastUploadText.text = string.Format(CloudActionPanelText1[_language] + " {0}", PlayerPrefs.GetString("last_cloud_save_date"));
				else
					LastUploadText.text = string.Empty;
			}
			else
			{
				RestoreText.text = CloudActionPanelText7[_language];
				RestoreDescriptionText.text = CloudActionPanelText8[_language];
				RestoreDescriptionText2.text = CloudActionPanelText9[_language];
				RejectButtonText.text = CloudRejectText[_language];
				RestoreButtonText.text = CloudRestoreText[_language];
			}
		}
		#endregion

		public void OnUploadButtonClick()
		{
			SoundManager.PlayButtonGeneral();
			// On success the date is read from preferences again, not reused from the value shown
			// by Init.
			CloudService.UploadDatabaseToCloud((result) => {
				BackupContainer.SetActive(false);
				ResultContainer.SetActive(true);
				if(result)
				{
					ResultIcon.sprite = ViewManager.UIAtlas.GetSprite("icon_cloudsuccess");
					ResultText.text = CloudActionPanelText2[_language];
					// The success description repeats the headline, then adds the last upload
					// label and date wrapped in a rich-text color tag.
					ResultDescriptionText.text = CloudActionPanelText2[_language] + "\n" + string.Format("<color=#345902>" + CloudActionPanelText1[_language] + " {0}</color>", PlayerPrefs.GetString("last_cloud_save_date"));
				}
				else
				{
					ResultIcon.sprite = ViewManager.UIAtlas.GetSprite("icon_cloudfail");
					ResultText.text = CloudActionPanelText3[_language];
					ResultDescriptionText.text = CloudActionPanelText4[_language];
				}
				ConfirmButtonText.text = CloudConfirmText[_language];
			});
		}

		public void OnRejectButtonClick()
		{
			if(SoundManager != null) SoundManager.PlayButtonGeneral();
			// Reports the rejection as false; the caller decides what follows.
			_restoreCallback(false);
		}

		public void OnRestoreButtonClick()
		{
			if(SoundManager != null) SoundManager.PlayButtonGeneral();
			// Reports acceptance as true to the caller.
			_restoreCallback(true);
		}
	}
}
