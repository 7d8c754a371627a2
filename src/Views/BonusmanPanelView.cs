/*
 * Runs the bonus visitor offer. Init fills the reward display from the user's current bonus,
 * starts a 20-second countdown and subscribes to the visitor's action. The player can watch an ad
 * for the reward or reject it. When the action becomes Leave or LeaveSadly, the subscription
 * closes the panel through HandleClose. After an ad, HandleAdsWatched grants the reward and opens
 * the earn panel.
 */
using Melsatra;
using Melsatra.AdsService;
using VELTEVEX.Business;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using TapjoyUnity;

namespace VELTEVEX.Views
{
	public class BonusmanPanelView : BasePanelView
	{
		#region Private Members

		IAdsService _AdsService;

		#endregion

		#region Public Properties

		#region IBC

		IAdsService AdsService
		{
			get
			{
				if(_AdsService == null) SC.TryResolve<IAdsService>(out _AdsService);
				return _AdsService;
			}
		}

		public Image CountdownBar;

		public GameObject CurrencyContainer;

		public Image CurrencyIcon;

		public Text CurrencyAmountText;

		public GameObject BuffContainer;

		public Image BuffIcon;

		public Text BuffAmountText;

		public Text DescriptionText;

		public DialogAnimator DialogAnimator;

		public Text DialogText;

		public Image RotateBg;

		public UserBonusman UserBonusman {get;set;}
		#endregion

		public bool WatchingAds;

		float _remainTime;
		float _totalTime;
		#endregion

		#region Public Functions

		public void Init()
		{
			UserBonusman = UserService.UserBonusman;
			WatchingAds = false;
			// Currencies show their amount in the currency box. Buffs show the buff box with the
			// multiplier as amount plus one, so an amount of 1 displays x2.
			switch(UserBonusman.Bonus.BonusType)
			{
				case "Coin":
				case "Gem":
				case "Orb":
					CurrencyContainer.SetActive(true);
					BuffContainer.SetActive(false);
					CurrencyIcon.sprite = ViewManager.UIAtlas.GetSprite("icon_" + UserBonusman.Bonus.BonusType.ToLower());
					CurrencyAmountText.text = "x" + Converters.ShortenNumberText(UserBonusman.Amount);
				break;
				case "DamageBuff":
				case "EarnCoinBuff":
					CurrencyContainer.SetActive(false);
					BuffContainer.SetActive(true);
					BuffIcon.sprite = ViewManager.IconAtlas.GetSprite("icon_" + UserBonusman.Bonus.BonusType.ToLower());
					BuffIcon.SetNativeSize();
					BuffAmountText.text = "x" + (UserBonusman.Amount + 1).ToString();
				break;
			}
			UserService.TapjoyTrackEvent("VideoBonusShow_", 1, UserBonusman.Bonus.BonusType);
			DescriptionText.text = UserService.GetOtherText("BonusDescription", UserBonusman.Bonus.BonusId);
			DialogText.text = UserService.GetOtherText("BonusDialog", UserBonusman.Bonus.BonusId);
			// The bar fill is remaining over total time, so 5 seconds left of 20 fills a quarter
			// of the bar.
			_remainTime = _totalTime = 20;
			UpdateCountdownBar();
			// HandleClose disposes this subscription through ClearDisposables, so later action
			// changes no longer reach this panel.
			AddDisposable(PropertyWeakSubscription.Subscribe(UserBonusman, () => UserBonusman.ActionType, OnActionTypeChanged));
			RefreshLanguage();
		}

		public void OnActionTypeChanged()
		{
			if(UserBonusman.ActionType == "Leave" || UserBonusman.ActionType == "LeaveSadly")
			{
				HandleClose();
			}
		}

		public void HandleClose()
		{
			// Acts only while the dialog is in its Explain animation, so clicks or leave events
			// after closing has begun are ignored. A 0.15-second scale tween to 1 on unscaled time
			// serves as the delay before Close.
			if(DialogAnimator.CurrentAnimation == "Explain")
			{
				SoundManager.PlayButtonClose();
				ClearDisposables();
				DialogAnimator.StopAnimation();
				DialogAnimator.PlayAnimation("ExplainEnd", false, null, null);
				DialogAnimator.AppendAnimation("None", true);
				DialogAnimator.transform.DOScale(1, .15f).SetUpdate(true).OnComplete(Close);
			}
		}

		public void OnWatchAdsButtonCLick()
		{
			if(DialogAnimator.CurrentAnimation != "Explain") return;
			if(AdsService == null || !AdsService.HasAds(VELTEVEXApplicationDetails.CurrentDetails.DefaultAdZoneKey))
			{
				ViewManager.NoAdsPanelView.Show();
				ViewManager.NoAdsPanelView.Init();
			}
			else if(!WatchingAds)
			{
				WatchingAds = true;
				UserService.TapjoyTrackEvent("VideoBonusPlay_", 1, UserBonusman.Bonus.BonusType);
				SoundManager.PlayButtonGeneral();
				SoundManager.Pause();
				// Both the ad callback and the two-second tween below call HandleAdsWatched. The
				// WatchingAds flag makes whichever call comes second do nothing.
				AdsService.PlayAd(VELTEVEXApplicationDetails.CurrentDetails.DefaultAdZoneKey, (bool played) => {
					SoundManager.Resume();
					HandleAdsWatched();
				});
				transform.DOScale(1, 2).SetUpdate(true).OnComplete(HandleAdsWatched);
			}
		}

		public void HandleAdsWatched()
		{
			if(WatchingAds)
			{
				Debug.Log("update ads achievement");
				UserService.UpdateAchievementAmount("WatchVideo", 1);
				WatchingAds = false;
				UserService.WatchAdsUserBonusman();
				UserService.UpdateBonusmanAction("Leave", false);
				HandleClose();
				switch(UserBonusman.Bonus.BonusType)
				{
				case "Coin":
				case "Gem":
				case "Orb":
					ViewManager.EarnPanelView.Show();
					ViewManager.EarnPanelView.Init(UserBonusman.Bonus.BonusType, UserBonusman.Amount, true);
					break;
				case "DamageBuff":
				case "EarnCoinBuff":
					ViewManager.EarnPanelView.Show();
					ViewManager.EarnPanelView.Init(UserBonusman.Bonus, true);
					break;
				}
			}
		}

		public void OnRejectButtonClick()
		{
			if(DialogAnimator.CurrentAnimation != "Explain") return;
			SoundManager.PlayButtonGeneral();
			UserService.UpdateBonusmanAction("LeaveSadly", false);
		}
		public void Update()
		{
			if(RotateBg.gameObject.activeSelf)
			{
				// Spins the background 0.6 degrees per frame, so its speed depends on the frame
				// rate.
				RotateBg.transform.localEulerAngles = new Vector3(0, 0, RotateBg.transform.localEulerAngles.z - .6f);
			}
			// The countdown pauses while an ad plays. LeaveSadly is sent only once, because
			// _remainTime is no longer above zero afterwards.
			if(!WatchingAds && _remainTime > 0)
			{
				_remainTime -= Time.deltaTime;
				if(_remainTime <= 0)
				{
					UserService.UpdateBonusmanAction("LeaveSadly", false);
				}
				else
				{
					UpdateCountdownBar();
				}
			}
		}

		public void UpdateCountdownBar()
		{
			CountdownBar.fillAmount = _remainTime / _totalTime;
		}
		#endregion
	}
}
