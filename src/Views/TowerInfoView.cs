using System.Collections.Generic;
using Melsatra;
using VELTEVEX.Business;
using UnityEngine.UI;

namespace VELTEVEX.Views
{
    /// <summary>
    /// Info card of the placed tower tapped in edit or tower-setup mode; a buff tower also marks
    /// the slots it buffs.
    /// </summary>
    public class TowerInfoView : BasePanelView
    {
        public Image TowerRarityFrame;
        public Image TowerIcon;
        public Image RarityBackground;
        public Text TowerNameText;
        public Text TowerLevelText;
        public Text AttackDescriptionText;
        public Text SkillNameText;
        public Text SkillDescriptionText;
        public List<Image> SkillLevelStarList;

        public TowerView CurrentTowerView { get; private set; }

        public UserTower UserTower { get; set; }

        /// <summary>
        /// TowerView calls Show for every newly tapped tower, so an open card is not pushed on the
        /// panel stack a second time.
        /// </summary>
        public override void Show()
        {
            if (!IsShowing())
            {
                base.Show();
            }
        }

        public void Init(TowerView towerView)
        {
            ClearDisposables();
            CurrentTowerView = towerView;
            UserTower = towerView.UserTower;

            TowerIcon.sprite = ViewManager.GetTowerSprite(UserTower);
            TowerRarityFrame.sprite = ViewManager.UIAtlas.GetSprite("frame_tower_" + UserTower.Tower.Rarity.ToLower());
            RarityBackground.color = ViewManager.GetRarityColor(UserTower.Tower.Rarity);
            TowerNameText.text = UserService.GetTowerText("Name", UserTower.TowerId);
            SkillNameText.text = ViewManager.GetTowerSkillName(UserTower);
            ViewManager.UpdateGachaLevelStarList(UserTower.GachaLevel, SkillLevelStarList);

            // Upgrades from the tower popover change the level while the card is open.
            AddDisposable(PropertyWeakSubscription.Subscribe<UserTower, int>(UserTower, () => UserTower.Level, OnLevelChanged));
            OnLevelChanged();

            ViewManager.TowerListView.UpdateBuffFrame(UserTower.Tower.TowerType == "Buff" ? UserTower : null);

            RefreshLanguage();
        }

        public void OnLevelChanged()
        {
            TowerLevelText.text = UserService.GetUIText("LevelText") + " " + UserTower.Level;
            AttackDescriptionText.text = ViewManager.GetTowerAttackDescription(UserTower);
            SkillDescriptionText.text = ViewManager.GetTowerSkillDescription(UserTower);
        }

        public override void Close()
        {
            CurrentTowerView = null;
            ViewManager.TowerListView.UpdateBuffFrame(null);
            ViewManager.MapView.HideTowerRange();
            base.Close();
        }
    }
}
