/*
 * One card in the tower selection list. It shows the tower's icon, rarity frame and colours,
 * level, attack and skill descriptions, gacha-level stars and a "placed" marker. Init hides the
 * card for towers not yet obtained (GachaLevel 0) and for the target tower, the one being
 * replaced. Outside tower setup mode it also hides towers that already hold a slot. The card fades
 * in over 0.4 s on unscaled time. A click plays a sound, hands the tower to the selection panel,
 * and then redraws every tower view's empty-slot frame to show the new choice.
 */
using DG.Tweening;
using VELTEVEX.Business;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Melsatra;

namespace VELTEVEX.Views
{
  public class SelectTowerElementView : BaseElementView
  {
    public CanvasGroup Content;
    public Image TowerRarityFrame;
    public Image TowerIcon;
    public Image RarityBackground;
    public Image RarityForeground;
    public Text TowerLevelText;
    public Text AttackDescriptionText;
    public Text SkillNameText;
    public Text SkillDescriptionText;
    public List<Image> SkillLevelStarList;
    public GameObject PlacedContainer;
    
    public UserTower UserTower { get; set; }

    /// <summary>
    /// Init the specified userTower and targetUserTower.
    /// If targetUserTower is set, do not show that tower in the element view.
    /// </summary>
    public void Init(UserTower userTower, UserTower targetUserTower)
    {
      UpdateScrollRect();
      UserTower = userTower;
      TowerIcon.sprite = ViewManager.GetTowerSprite(UserTower);
      // The frame sprite comes from the lowercased rarity, for example "Rare" gives
      // "frame_tower_rare".
      TowerRarityFrame.sprite = ViewManager.UIAtlas.GetSprite("frame_tower_" + userTower.Tower.Rarity.ToLower());
      RarityBackground.color = ViewManager.GetRarityColor(UserTower.Tower.Rarity);
      RarityForeground.color = ViewManager.GetRarityForegroundColor(userTower.Tower.Rarity);

      // In setup mode, placed towers stay listed. Otherwise a tower with a slot is hidden, for
      // example a level-2 tower already in a slot appears only during setup.
      if (ViewManager.IsTowerSetupMode) {
        gameObject.SetActive(userTower.GachaLevel > 0 && !ReferenceEquals(userTower, targetUserTower));
      } else {
        var userTowerSlot = UserService.GetUserTowerSlot(userTower);
        // Comparison by reference means only this exact UserTower object is excluded, not other
        // towers of the same kind.
        gameObject.SetActive(userTower.GachaLevel > 0 && !ReferenceEquals(userTower, targetUserTower) && userTowerSlot == null);
      }
 
      TowerLevelText.text = UserService.GetUIText("LevelText") + " " + UserTower.Level.ToString();
      AttackDescriptionText.text = ViewManager.GetTowerAttackDescription(UserTower);
      SkillNameText.text = ViewManager.GetTowerSkillName(UserTower);
      SkillDescriptionText.text = ViewManager.GetTowerSkillDescription(UserTower);
      // The marker matters only in setup mode, since outside it the placed towers are hidden.
      PlacedContainer.gameObject.SetActive(UserService.GetUserTowerSlot(userTower) != null);
      
      ViewManager.UpdateGachaLevelStarList(UserTower.GachaLevel, SkillLevelStarList);
      
      // Alpha starts at 0 on every Init so the fade runs each time the card is filled, even while
      // the game is paused.
      Content.alpha = 0;
      Content.DOFade(1, 0.4F).SetUpdate(true);
    }

    public void OnSelectButtonClick()
    {
      SoundManager.Play("sfx_place_tower");
      ViewManager.SelectTowerPanelView.SelectUserTower(UserTower);

      // Every tower view refreshes its empty-slot frame after the selection is handed over.
      foreach (var towerView in ViewManager.TowerListView.TowerViewList) {
        towerView.UpdateEmptySlotFrame();
      }
    }
  }
}
