/*
 * Shows the salesman's offer: the amount received for gem or orb offers, a description, a dialog
 * line, and a coin price button coloured by whether it can be paid. Init also starts a 30-second
 * countdown that Update runs, and it watches the salesman's ActionType. A change to "Leave" or
 * "LeaveSadly" calls HandleClose, which plays the dialog's exit animation and closes the panel.
 * Buying spends the coins, sets Leave and opens the earn panel. Rejecting, or letting the
 * countdown run out, sets LeaveSadly. The buttons and HandleClose act only while the dialog
 * animation is "Explain".
 */
using DG.Tweening;
using VELTEVEX.Business;
using System.Linq.Expressions;
using Melsatra;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VELTEVEX.Views
{
  public class SalesmanPanelView : BasePanelView
  {
    public Image CountdownBar;
    [Header("Currency")]
    public GameObject CurrencyContainer;
    public Image CurrencyIcon;
    public Text CurrencyAmountText;
    [Header("Buff")]
    public GameObject BuffContainer;
    public Image BuffIcon;
    public Text BuffAmountText;
    [Header("Description")]
    public Text DescriptionText;
    public DialogAnimator DialogAnimator;
    public Text DialogText;
    public Image BuyCurrencyBackground;
    public Image BuyCurrencyIcon;
    public Text BuyCurrencyText;
    public Image RotateBg;

    /// <summary>
    /// Countdown in seconds. _remainTime drops each frame, and _totalTime is the full length used
    /// to fill the bar.
    /// </summary>
    private float _remainTime, _totalTime;

    public UserSalesman UserSalesman { get; set; }

    public void Init()
    {
      UserSalesman = UserService.UserSalesman;

      // Only Gem and Orb offers fill and show the currency container. Other offer types leave both
      // containers as the prefab sets them.
      switch(UserSalesman.SalesmanOffer.OfferType) {
      case "Gem":
      case "Orb":
						CurrencyContainer.SetActive(true);
						BuffContainer.SetActive(false);
						CurrencyIcon.sprite = ViewManager.UIAtlas.GetSprite("icon_" + UserSalesman.SalesmanOffer.OfferType.ToLower());
						CurrencyAmountText.text = "x" + Converters.ShortenNumberText(UserSalesman.ReceiveAmount);
						break;
      }

      DescriptionText.text = UserService.GetOtherText("SalesmanOfferDescription", UserSalesman.SalesmanOffer.SalesmanOfferId);
      DialogText.text = UserService.GetOtherText("SalesmanOfferDialog", UserSalesman.SalesmanOffer.SalesmanOfferId);

      // Affordability is read once here, so the button's colour doesn't follow later coin changes
      // while the panel is open.
      bool canSpendMoney = UserService.CanSpendCurrency("Coin", UserSalesman.CostAmount);
      BuyCurrencyBackground.sprite = canSpendMoney ? ViewManager.UIAtlas.GetSprite("button_blue") : ViewManager.UIAtlas.GetSprite("button_grey");
      BuyCurrencyIcon.sprite = ViewManager.UIAtlas.GetSprite("icon_coin");
      BuyCurrencyIcon.SetNativeSize();
      BuyCurrencyText.text = Converters.ShortenNumberText(UserSalesman.CostAmount);
      BuyCurrencyText.GetComponent<Outline>().effectColor = canSpendMoney ? GameColor.BlueOutline : GameColor.GreyOutline;

      // Countdown starts at 30 s, and the bar begins full.
      _remainTime = _totalTime = 30;
      UpdateCountdownBar();
      AddDisposable(PropertyWeakSubscription.Subscribe<UserSalesman, string>(UserSalesman, () => UserSalesman.ActionType, OnActionTypeChanged));
      RefreshLanguage();
    }

    public void OnActionTypeChanged()
    {
      if (UserSalesman.ActionType == "Leave" || UserSalesman.ActionType == "LeaveSadly") {
        HandleClose();
      }
    }

    public void HandleClose()
    {
      // The Explain check lets the exit run only from the explaining state. ClearDisposables stops
      // further ActionType notifications, so the Leave and LeaveSadly handling doesn't start it
      // again.
      if (DialogAnimator.CurrentAnimation == "Explain") {
        SoundManager.PlayButtonClose();
        ClearDisposables();
        DialogAnimator.StopAnimation();
        DialogAnimator.PlayAnimation("ExplainEnd", false);
        DialogAnimator.AppendAnimation("None", true);
        // The 0.15 s scale tween runs on unscaled time through SetUpdate(true) and calls Close
        // when it completes, so the close still happens while the game is paused.
        DialogAnimator.transform.DOScale(1, 0.15F).SetUpdate(true).OnComplete(Close);
      }
    }
    
    public void OnBuyButtonClick()
    {
      if (DialogAnimator.CurrentAnimation != "Explain") {
        return;
      }

      // Nothing happens when the coins fall short. The panel stays open, and the countdown keeps
      // running.
      if (UserService.CanSpendCurrency("Coin", UserSalesman.CostAmount)) {
        UserService.SpendCurrency("Coin", UserSalesman.CostAmount);
        UserService.UpdateSalesmanAction("Leave");
        SoundManager.PlayButtonGeneral();
        HandleClose();

        // Only Gem and Orb offers open the earn panel with the received amount.
        switch (UserSalesman.SalesmanOffer.OfferType) {
        case "Gem":
        case "Orb":
            ViewManager.EarnPanelView.Show();
            ViewManager.EarnPanelView.Init(UserSalesman.SalesmanOffer.OfferType, UserSalesman.ReceiveAmount, true);
            break;
        }
      }
    }

    public void OnRejectButtonClick()
    {
      if (DialogAnimator.CurrentAnimation != "Explain") {
        return;
      }

      SoundManager.PlayButtonGeneral();
      // Closing is left to OnActionTypeChanged, which reacts to the new LeaveSadly action.
      UserService.UpdateSalesmanAction("LeaveSadly");
    }

    public void Update()
    {
      if (RotateBg.gameObject.activeSelf) {
        // Turns the background by 0.6 degrees every frame, not scaled by deltaTime, so its speed
        // follows the frame rate.
        RotateBg.transform.localEulerAngles = new Vector3(0, 0, RotateBg.transform.localEulerAngles.z - 0.6F);
      }

      if (_remainTime > 0) {
        // The countdown uses scaled Time.deltaTime, unlike the unscaled close tween.
        _remainTime -= Time.deltaTime;

        // This branch runs once. For example, with 0.01 s left and a 0.016 s frame, _remainTime
        // becomes -0.006, LeaveSadly is sent, and the outer check fails from then on. The bar
        // isn't redrawn on that frame.
        if (_remainTime <= 0) {
          UserService.UpdateSalesmanAction("LeaveSadly");
        } else {
          UpdateCountdownBar();
        }
      }
    }

    public void UpdateCountdownBar()
    {
      // For example, 15 s left of 30 gives a fill of 0.5.
      CountdownBar.fillAmount = _remainTime / _totalTime;
    }
  }
}
