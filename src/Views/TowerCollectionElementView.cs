/*
 * One tile of the tower collection. Init sets the icon and the rarity frame and banner, then calls
 * Resubscribe. Resubscribe redraws the lock state, level, rarity colours, gacha stars and piece
 * progress, and binds the NEW badge to IsNew. A click opens the detail panel only for unlocked
 * towers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Melsatra;

namespace VELTEVEX.Views
{
    public class TowerCollectionElementView : BaseElementView
    {   
        public Image TowerIcon;
        public Image TowerRarityFrame;
        public Image LockedSprite;
        public Image RarityLevelBackground;
        public Text TowerLevelText;
        public Image RarityBackground;
        public Image RarityForeground;
        public GameObject NewIcon;
        public GameObject SkillLevelContainer;
        public Image TowerRarityBanner;
        public List<Image> SkillLevelStarList;
        public Image TowerPieceIcon;
        public Image SkillLevelProgress;
        public Text SkillLevelText;

        /// <summary>
        /// True when GachaLevel is above zero. Resubscribe recomputes it on each call.
        /// </summary>
        private bool _isUnlocked;
        private bool _hasTowerPieceUnlocked;

        public Business.UserTower UserTower { get; set; }

        public void Init(Business.UserTower userTower)
        {
            UpdateScrollRect();
            UserTower = userTower;
            TowerIcon.sprite = ViewManager.GetTowerSprite(userTower);
            TowerRarityFrame.sprite = ViewManager.UIAtlas.GetSprite("frame_tower_" + userTower.Tower.Rarity.ToLower());
            TowerRarityBanner.sprite = ViewManager.UIAtlas.GetSprite("frame_tower_" + userTower.Tower.Rarity.ToLower() + "_banner_s");
            Resubscribe();
        }

        public void Resubscribe()
        {
            _isUnlocked = UserTower.GachaLevel > 0;
            LockedSprite.gameObject.SetActive(!_isUnlocked);
            // A locked tower is tinted solid black unless _hasTowerPieceUnlocked is set. A white
            // tint leaves the sprite unchanged.
            TowerIcon.color = !_isUnlocked && !_hasTowerPieceUnlocked ? Color.black : Color.white;
            RarityLevelBackground.gameObject.SetActive(_isUnlocked);
            RarityLevelBackground.color = ViewManager.GetRarityLevelBackgroundColor(UserTower.Tower.Rarity);
            TowerLevelText.text = UserTower.Level.ToString();
            RarityBackground.color = ViewManager.GetRarityColor(UserTower.Tower.Rarity);
            RarityForeground.color = ViewManager.GetRarityForegroundColor(UserTower.Tower.Rarity);
            SkillLevelContainer.SetActive(_isUnlocked);
            if (_isUnlocked)
            {
                ViewManager.UpdateGachaLevelStarList(UserTower.GachaLevel, SkillLevelStarList);

                // Only Legendary towers switch the piece icon. Other rarities keep whatever sprite
                // it already has.
                if (UserTower.Tower.Rarity == "Legendary")
                {
                    TowerPieceIcon.sprite = ViewManager.UIAtlas.GetSprite("frame_tower_unknown_rare_s");
                }

                // A null next gacha level means the maximum is reached, so the tile shows the max
                // label and hides the bar. Otherwise, 12 of 30 pieces shows "12/30" with fill 0.4.
                // The float cast avoids integer division, which would give 0.
                if (UserTower.NextTowerGachaLevel != null)
                {
                    SkillLevelText.text = string.Format("{0}/{1}", UserTower.PieceCount, UserTower.NextTowerGachaLevel.PieceCount);
                    SkillLevelProgress.fillAmount = (float)UserTower.PieceCount / UserTower.NextTowerGachaLevel.PieceCount;
                    SkillLevelProgress.gameObject.SetActive(true);
                }
                else
                {
                    SkillLevelText.text = UserService.GetUIText("GachaMaxText");
                    SkillLevelProgress.gameObject.SetActive(false);                           
                }
            }            
            // The NEW badge follows IsNew through a subscription kept in the disposables. The call
            // below sets the badge once for the current value.
            AddDisposable(PropertyWeakSubscription.Subscribe<Business.UserTower, bool>(UserTower, () => UserTower.IsNew, OnIsNewChanged));
            OnIsNewChanged();
        }

        public void OnIsNewChanged()
        {
            NewIcon.SetActive(UserTower.IsNew);
        }

        public void OnTowerButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            // Clicks on locked towers do nothing beyond the sound. Opening the detail panel also
            // turns off the collection panel's glow dot.
            if(_isUnlocked)
            {
                ViewManager.TowerDetailPanelView.Show();
                ViewManager.TowerDetailPanelView.Init(UserTower);
                ViewManager.TowerCollectionPanelView.ToggleGlowDot(false);
            }
        }
    }
}
