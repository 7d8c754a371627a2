using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace VELTEVEX.Views
{
    /// <summary>
    /// Full-screen transitions and banners. They run in real time, since the game is often paused
    /// meanwhile, and each calls its callback exactly once when it ends.
    /// </summary>
    public class TransitionOverlayView : BaseUIView
    {
        public Image BlackOverlay;
        public CanvasGroup HeroAttackContainer;
        public Image HeroEnemyIcon;
        public Text HeroEnemyNameText;
        public CanvasGroup CompleteWaveContainer;
        public Text CompleteWaveOrbText;
        public CanvasGroup UnlockSkillContainer;
        public Image UnlockSkillIcon;
        public Text UnlockSkillNameText;
        public CanvasGroup NPCAppearContainer;
        public GameObject SalesmanIcon;
        public GameObject BonusmanIcon;

        public void Init()
        {
            BlackOverlay.gameObject.SetActive(false);
            HeroAttackContainer.gameObject.SetActive(false);
            CompleteWaveContainer.gameObject.SetActive(false);
            UnlockSkillContainer.gameObject.SetActive(false);
            NPCAppearContainer.gameObject.SetActive(false);
            RefreshLanguage();
        }

        /// <summary>
        /// Cuts to black and fades back in, hiding a change of scene made just before the call.
        /// </summary>
        public void ShowBlackOutOverlay(Action onComplete = null)
        {
            StartCoroutine(BlackOutAnimation(onComplete));
        }

        IEnumerator BlackOutAnimation(Action onComplete)
        {
            BlackOverlay.gameObject.SetActive(true);
            BlackOverlay.color = Color.black;
            BlackOverlay.DOFade(0, 0.5f).SetUpdate(true);
            yield return new WaitForSecondsRealtime(0.5f);
            BlackOverlay.gameObject.SetActive(false);
            if (onComplete != null) onComplete();
        }

        public void ShowHeroAttackOverlay(int enemyId, Action onComplete)
        {
            HeroEnemyIcon.sprite = ViewManager.CharacterAtlas.GetSprite("enemy_" + enemyId);
            HeroEnemyNameText.text = UserService.GetEnemyText("Name", enemyId);
            StartCoroutine(BannerAnimation(HeroAttackContainer, 1.5f, onComplete));
        }

        /// <summary>
        /// Shows and credits the first-clear orb reward of the current wave before the callback.
        /// </summary>
        public void ShowCompleteWaveOverlay(Action onComplete)
        {
            long orb = UserService.GetClearWaveEarnOrb();
            CompleteWaveOrbText.text = "+" + Converters.ShortenNumberText(orb);
            StartCoroutine(BannerAnimation(CompleteWaveContainer, 1.5f, () =>
            {
                UserService.EarnOrb(orb);
                if (onComplete != null) onComplete();
            }));
        }

        /// <summary>
        /// Announces the skill of the given button, unlocked by the next wave.
        /// </summary>
        public void ShowUnlockSkillButtonOverlay(SkillButtonView skillButton, Action onComplete)
        {
            UnlockSkillIcon.sprite = skillButton.SkillIcon.sprite;
            UnlockSkillNameText.text = UserService.GetOtherText("PlayerSkillName", skillButton.UserPlayerSkill.PlayerSkillId);
            StartCoroutine(BannerAnimation(UnlockSkillContainer, 1.5f, onComplete));
        }

        public void ShowNPCAppearOverlay(bool isSalesman, Action onComplete)
        {
            SalesmanIcon.SetActive(isSalesman);
            BonusmanIcon.SetActive(!isSalesman);
            StartCoroutine(BannerAnimation(NPCAppearContainer, 1f, onComplete));
        }

        /// <summary>
        /// Fades the banner in for 0.3 s, holds it, fades it out for 0.3 s, then calls back.
        /// </summary>
        IEnumerator BannerAnimation(CanvasGroup container, float holdTime, Action onComplete)
        {
            container.gameObject.SetActive(true);
            container.alpha = 0;
            container.DOFade(1, 0.3f).SetUpdate(true);
            yield return new WaitForSecondsRealtime(0.3f + holdTime);
            container.DOFade(0, 0.3f).SetUpdate(true);
            yield return new WaitForSecondsRealtime(0.3f);
            container.gameObject.SetActive(false);
            if (onComplete != null) onComplete();
        }
    }
}
