/*
 * Builds and runs the scrolling list of player skill rows. The first Init creates one row per
 * skill that isn't disabled, sorted by Order. Later Init calls keep those rows and only
 * resubscribe them, because Close ended their subscriptions. Every Init also scrolls back to the
 * top, watches the orb, coin and gem balances so each row's upgrade button follows them, refreshes
 * texts, and enables or disables scrolling from tutorial progress.
 */
using System.Collections.Generic;
using System.Linq;
using VELTEVEX.Business;
using System.Linq.Expressions;
using Melsatra;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VELTEVEX.Views
{
  public class PlayerSkillPanelView : BaseTogglePanelView
  {
    public LayoutGroup PlayerSkillElementGrid;
    public GameObject SkillElementPrefab;

    private bool _inited = false;
    private ToggleScrollRect _scrollRect;
    /// <summary>
    /// Filled in by the first Init in display order and reused on every later Init.
    /// </summary>
    public List<PlayerSkillElementView> List = new List<PlayerSkillElementView>();
    
    public void Init() {
      if (!_inited) {
        _inited = true;
        // Rows are created in order, so grid order follows PlayerSkill.Order. Disabled skills get
        // no row at all.
        List = UserService.UserPlayerSkillList.Where(x => !x.PlayerSkill.Disabled).OrderBy(x => x.PlayerSkill.Order).Select(x => CreateElementView(x, PlayerSkillElementGrid)).ToList();
      } else {
        foreach(var skillPanelElementView in List) {
          skillPanelElementView.Resubscribe();
        }
      }

      // Sets the list's vertical layout back to y = 0 so that each opening starts at the top.
      var rectTransform = GetComponentInChildren<VerticalLayoutGroup>().GetComponent<RectTransform>();
      rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, 0);
      // Any of the three balances changing refreshes every row's button, and OnCurrencyChanged
      // runs once right away for the current balances.
      AddDisposable(PropertyWeakSubscription.Subscribe<UserData, long>(UserService.UserData, () => UserService.UserData.UserOrb, OnCurrencyChanged));
      AddDisposable(PropertyWeakSubscription.Subscribe<UserData, long>(UserService.UserData, () => UserService.UserData.UserCoin, OnCurrencyChanged));
      AddDisposable(PropertyWeakSubscription.Subscribe<UserData, long>(UserService.UserData, () => UserService.UserData.UserGem, OnCurrencyChanged));
      OnCurrencyChanged();
      RefreshLanguage();
      EnableScrollRect();
    }
    
    public void EnableScrollRect()
    {
      _scrollRect = GetComponentInChildren<ToggleScrollRect>();
      // Scrolling is off only after the coin-bubble tutorial is finished and before the close-menu
      // tutorial is finished. Before the first step and after the last one, the list scrolls.
      _scrollRect.enabled = !UserService.IsTutorialFinished("UpgradeSkillCoinBubble") || UserService.IsTutorialFinished("UpgradeSkillCloseMenu");
    }

    public PlayerSkillElementView CreateElementView(UserPlayerSkill userPlayerSkill, LayoutGroup parent) {
      var playerSkillElement = GameObject.Instantiate(SkillElementPrefab);
      // SetParent keeps the world transform, so the scale is reset to one afterwards to keep the
      // row at its prefab size inside the grid.
      playerSkillElement.transform.SetParent(parent.transform);
      playerSkillElement.transform.localScale = Vector3.one;

      var playerSkillElementView = playerSkillElement.GetComponent<PlayerSkillElementView>();
      playerSkillElementView.Init(userPlayerSkill);
      return playerSkillElementView;
    }
    
    public void OnCurrencyChanged() {
      foreach (var skillPanelElementView in List) {
        skillPanelElementView.OnCurrencyChanged();
      }
    }
    
    public override void Close() {
      // Panel subscriptions and each row's subscriptions are both ended, so nothing is updated
      // while closed. The next Init adds them again.
      ClearDisposables();
      
      foreach (var skillPanelElementView in List) {
        skillPanelElementView.ClearDisposables();
      }

      base.Close();
    }

    public override void RefreshLanguage() {
      foreach (var skillPanelElementView in List) {
        skillPanelElementView.RefreshLanguage();
      }
      
      base.RefreshLanguage();
    }
  }
}
