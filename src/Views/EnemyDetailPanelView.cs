/*
 * Shows the detail page for one enemy: its animation, name, type, description, stats and active
 * skill. Init can be called again at any time and first clears disposables. Prev and Next reuse
 * Init with the enemy that UserService returns. Texts come from UserService by key and enemy id,
 * and RefreshLanguage runs last.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace VELTEVEX.Views
{
    public class EnemyDetailPanelView : BasePanelView
    {
        public Image EnemyIcon;
        public EnemyAnimator EnemyAnimator;
        public Text EnemyNameText;
        public Text EnemyTypeText;
        public Text EnemyDescriptionText;
        public Text HealthText;
        public Text DefenceText;
        public Text MovementSpeedText;
        public GameObject ActiveSkillContainer;
        public GameObject NoActiveSkillContainer;
        public GameObject PassiveSkillContainer;
        public GameObject NoPassiveSkillContainer;
        public Image ActiveSkillIcon;
        public Text ActiveSkillNameText;
        public Text ActiveSkillDescriptionText;
        public Image PassiveSkillIcon;
        public Text PassiveSkillNameText;
        public Text PassiveSkillDescriptionText;
        public Button PrevButton;
        public Button NextButton;

        public VELTEVEX.Business.UserEnemy UserEnemy { get; set; }

        public void Init(VELTEVEX.Business.UserEnemy userEnemy)
        {
            ClearDisposables();
            UserEnemy = userEnemy;

			EnemyAnimator.Init(UserEnemy.EnemyId, "IdleUI");
            // Heroes are drawn at 80% scale; other types are drawn at full scale.
            EnemyAnimator.transform.localScale = UserEnemy.Enemy.EnemyType == "Hero" ? Vector3.one * 0.8f : Vector3.one;

			EnemyNameText.text = UserService.GetEnemyText("Name", UserEnemy.EnemyId);
            // The type string forms the UI text key, so Hero gives HeroEnemyText.
            EnemyTypeText.text = UserService.GetUIText(UserEnemy.Enemy.EnemyType + "EnemyText");
            EnemyDescriptionText.text = UserService.GetEnemyText("Description", UserEnemy.EnemyId);
            HealthText.text = UserService.GetEnemyText("HealthText", UserEnemy.EnemyId);
            DefenceText.text = UserService.GetEnemyText("DefenceText", UserEnemy.EnemyId);
            MovementSpeedText.text = UserService.GetEnemyText("MovementSpeedText", UserEnemy.EnemyId);

            // Exactly one of the two containers is active. The icon and skill texts are only set
            // when a skill exists, so with no skill they keep what the last enemy left.
            ActiveSkillContainer.SetActive(UserEnemy.Enemy.EnemySkill != null);
            NoActiveSkillContainer.SetActive(UserEnemy.Enemy.EnemySkill == null);
            if (UserEnemy.Enemy.EnemySkill != null)
            {
                ActiveSkillIcon.sprite = ViewManager.IconAtlas.GetSprite(UserEnemy.Enemy.EnemySkill.Icon);
                ActiveSkillNameText.text = UserService.GetEnemyText("EnemySkillName", UserEnemy.Enemy.EnemyId);
                ActiveSkillDescriptionText.text = UserService.GetEnemyText("EnemySkillDescription", UserEnemy.Enemy.EnemyId);
            }

            // Counts unlocked enemies across the whole dictionary: with 0 or 1 unlocked both
            // buttons are hidden, and with 2 or more both are shown.
            if (UserService.UserEnemyDict.Values.Count(x => x.IsUnlocked) <= 1)
            {
                PrevButton.gameObject.SetActive(false);
                NextButton.gameObject.SetActive(false);
            }
            else
            {
                PrevButton.gameObject.SetActive(true);
                NextButton.gameObject.SetActive(true);
            }

            // Called on every Init, so it also runs each time Prev or Next moves to another enemy.
            UserService.ReadUserEnemy(UserEnemy);

            RefreshLanguage();
        }

        #region Events

        public void OnPrevButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            // Init clears again, so this call only repeats that step before the next enemy is
            // loaded.
            ClearDisposables();
            Init(UserService.GetPrevEnemy(UserEnemy));
        }

        public void OnNextButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            ClearDisposables();
            Init(UserService.GetNextEnemy(UserEnemy));
        }

        public override void Close()
        {
            ClearDisposables();
            base.Close();
        }

        #endregion
    }
}
