using Melsatra;
using VELTEVEX.Business;
using UnityEngine;
using UnityEngine.UI;

namespace VELTEVEX.Views
{
    /// <summary>
    /// One player-skill button of the main menu: a tap selects the skill for the next map tap, and
    /// after a cast it counts the skill's cooldown down in game time.
    /// </summary>
    public class SkillButtonView : BaseUIView
    {
        public Image SkillIcon;
        public GameObject LockedIcon;
        public GameObject SelectedFrame;
        public Image CooldownMask;
        public Text CooldownText;

        private bool _coolingDown;
        private float _cooldownTime;
        private float _remainTime;

        public UserPlayerSkill UserPlayerSkill { get; set; }

        public void Init(UserPlayerSkill userPlayerSkill)
        {
            UserPlayerSkill = userPlayerSkill;
            SkillIcon.sprite = ViewManager.IconAtlas.GetSprite(UserPlayerSkill.PlayerSkill.Icon);

            AddDisposable(PropertyWeakSubscription.Subscribe<UserPlayerSkill, bool>(UserPlayerSkill, () => UserPlayerSkill.IsUnlocked, OnUnlockedChanged));
            AddDisposable(PropertyWeakSubscription.Subscribe<UserPlayerSkill, int>(UserPlayerSkill, () => UserPlayerSkill.Level, OnUnlockedChanged));
            OnUnlockedChanged();
            UpdateCooldown();
        }

        /// <summary>
        /// A skill is usable once unlocked by wave and bought (level 1 or more).
        /// </summary>
        public bool IsUsable()
        {
            return UserPlayerSkill.IsUnlocked && UserPlayerSkill.Level > 0;
        }

        public void OnUnlockedChanged()
        {
            LockedIcon.SetActive(!IsUsable());
            SkillIcon.color = IsUsable() ? Color.white : Color.grey;
        }

        public void OnSkillButtonClick()
        {
            if (!IsUsable() || UserPlayerSkill.ActionType != "Idle")
            {
                return;
            }

            SoundManager.PlayButtonGeneral();

            // A second tap on the selected skill cancels it.
            if (UserService.UserData.SelectedPlayerSkill == UserPlayerSkill)
            {
                UserService.SelectUserPlayerSkill(null);
                return;
            }

            UserService.SelectUserPlayerSkill(UserPlayerSkill);

            if (UserService.IsTutorialStarted("Wave2SkillButton"))
            {
                UserService.CheckFinishTutorial("Wave2SkillButton");
                UserService.CheckStartTutorial("Wave2SkillCast");
            }
        }

        /// <summary>
        /// ActionType raises no change event, so it is polled; the countdown uses scaled time and
        /// stops while the game is paused. At the end UpdatePlayerSkill moves Cooldown to Idle.
        /// </summary>
        void Update()
        {
            SelectedFrame.SetActive(UserService.UserData.SelectedPlayerSkill == UserPlayerSkill);

            if (UserPlayerSkill.ActionType == "Cooldown")
            {
                if (!_coolingDown)
                {
                    _coolingDown = true;
                    _cooldownTime = _remainTime = UserPlayerSkill.CurrentPlayerSkillUpgrade.CooldownTime;
                }

                _remainTime -= Time.deltaTime;
                if (_remainTime <= 0)
                {
                    _coolingDown = false;
                    UserService.UpdatePlayerSkill(UserPlayerSkill);
                }
            }
            else
            {
                _coolingDown = false;
            }

            UpdateCooldown();
        }

        void UpdateCooldown()
        {
            CooldownMask.gameObject.SetActive(_coolingDown);
            CooldownText.gameObject.SetActive(_coolingDown);
            if (_coolingDown)
            {
                CooldownMask.fillAmount = _remainTime / _cooldownTime;
                CooldownText.text = Mathf.Ceil(_remainTime).ToString();
            }
        }
    }
}
