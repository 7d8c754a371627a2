/*
 * Fills a detail page for one tower and marks that tower read through UserService.ReadTower.
 * Previous and next call Init again with the neighbour that UserService returns, so each click
 * rebuilds the whole page and marks the new tower read as well. Piece progress toward the next
 * gacha level shows as "count/needed" with a fill bar, or as a max text when there is no next
 * level.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace VELTEVEX.Views
{
    /// <summary>
    /// Detail page of an owned tower, with previous/next browsing over the owned towers in rarity
    /// order; opening a tower marks it read.
    /// </summary>
    public class TowerDetailPanelView : BasePanelView
    {
        public TowerAnimator TowerAnimator;
        public Image RarityBackground;
        public Text TowerNameText;
        public Text TowerRarityText;
        public Text TowerLevelText;
        public Text AttackDescriptionText;
        public Text SkillNameText;
        public Text SkillDescriptionText;
        public List<Image> SkillLevelStarList;
        public Image SkillLevelProgress;
        public Text SkillLevelText;
        public Button PrevButton;
        public Button NextButton;

        public VELTEVEX.Business.UserTower UserTower { get; set; }

        public void Init(VELTEVEX.Business.UserTower userTower)
        {
            UserTower = userTower;

            // The preview skeleton restarts on a looping "IdleUI" clip each time the page is
            // filled, including while browsing.
            TowerAnimator.Init(UserTower.TowerId, "IdleUI");

            TowerNameText.text = UserService.GetTowerText("Name", UserTower.TowerId);
            TowerRarityText.text = UserService.GetUIText(UserTower.Tower.Rarity + "Text");
            TowerRarityText.color = ViewManager.GetRarityTextColor(UserTower.Tower.Rarity);
            RarityBackground.color = ViewManager.GetRarityColor(UserTower.Tower.Rarity);
            TowerLevelText.text = UserService.GetUIText("LevelText") + " " + UserTower.Level;
            AttackDescriptionText.text = ViewManager.GetTowerAttackDescription(UserTower);
            SkillNameText.text = ViewManager.GetTowerSkillName(UserTower);
            SkillDescriptionText.text = ViewManager.GetTowerSkillDescription(UserTower);

            ViewManager.UpdateGachaLevelStarList(UserTower.GachaLevel, SkillLevelStarList);
            // No next gacha level means the tower is at its top gacha level.
            if (UserTower.NextTowerGachaLevel != null)
            {
                SkillLevelText.text = string.Format("{0}/{1}", UserTower.PieceCount, UserTower.NextTowerGachaLevel.PieceCount);
                // The float cast avoids integer division: 3 of 10 pieces gives a fill of 0.3,
                // whereas int division would give 0.
                SkillLevelProgress.fillAmount = (float)UserTower.PieceCount / UserTower.NextTowerGachaLevel.PieceCount;
                SkillLevelProgress.gameObject.SetActive(true);
            }
            else
            {
                SkillLevelText.text = UserService.GetUIText("GachaMaxText");
                SkillLevelProgress.gameObject.SetActive(false);
            }

            // Browsing needs at least two owned towers.
            bool browse = UserService.UserTowerDict.Values.Count(x => x.GachaLevel > 0) > 1;
            PrevButton.gameObject.SetActive(browse);
            NextButton.gameObject.SetActive(browse);

            // The tower is marked read after the page is filled, so opening or browsing to a tower
            // counts as reading it.
            UserService.ReadTower(UserTower);

            RefreshLanguage();
        }

        #region Events

        public void OnPrevButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            // Init reruns in full for the previous tower, resetting the animation, texts, progress
            // and browse buttons.
            Init(UserService.GetPrevTower(UserTower));
        }

        public void OnNextButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            Init(UserService.GetNextTower(UserTower));
        }

        #endregion
    }
}
