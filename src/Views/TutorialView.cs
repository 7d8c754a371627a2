/*
 * Runs one tutorial overlay. Init hides the hand, bubble and light bulb, then StartTutorial waits
 * in real time and plays the step's sound and player animation by tutorial name. Popover steps
 * place the view over the player and run PlayerPopoverAnimation, which finishes the tutorial
 * itself once the animation ends. Tower-slot steps only move the popover over a tower and wait for
 * OnContinueButtonClick. All waits and tweens use unscaled time, so they keep running while the
 * game is paused.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using VELTEVEX.Business;
using Spine.Unity;
using UnityEngine.UI;

namespace VELTEVEX.Views
{
    public class TutorialView : BaseUIView
    {
        public float TutorialStartDelay;

        private Camera _UICamera;
        public Camera UICamera
        {
            get
            {
                // The camera is looked up by the "UICamera" tag on first use and cached.
                if (_UICamera == null) _UICamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
                return _UICamera;
            }
        }

        public GameObject PreStartBlocker;
        public SkeletonGraphic TutorialHand;
        public GameObject Popover;
        public CanvasGroup PopoverBubble;
        public Image PopoverLightBulb;

        private string _tutorialName;
        /// <summary>
        /// Set to true and checked by OnContinueButtonClick before the tutorial is finished.
        /// </summary>
        private bool _enableContinue = true;

        public void Init(string tutorialName)
        {
            _tutorialName = tutorialName;

            // Alpha starts at 0 so these elements can be faded in by StartTutorial and
            // PlayerPopoverAnimation.
            if (TutorialHand != null) TutorialHand.color = new Color(1, 1, 1, 0);
            if (PopoverBubble != null) PopoverBubble.alpha = 0;
            if (PopoverLightBulb != null) PopoverLightBulb.color = new Color(1, 1, 1, 0);
            StartCoroutine(StartTutorial());
        }

        public IEnumerator StartTutorial()
        {
            // WaitForSecondsRealtime ignores Time.timeScale, so the delay still passes when the
            // game is paused.
            yield return new WaitForSecondsRealtime(TutorialStartDelay);

            if (PreStartBlocker != null) PreStartBlocker.gameObject.SetActive(false);
            if (TutorialHand != null) TutorialHand.DOColor(new Color(1, 1, 1, 1), 0.2f).SetUpdate(true);

            switch (_tutorialName)
            {
                case "Wave1Bubble":
                case "Wave2Bubble":
                case "Wave3Bubble":
                    SoundManager.Play("sfx_tutorial_bubble");
                    ViewManager.MapView.PlayPlayerAnimation("Exclaim");
                    ShowPlayerPopover();
                    break;
                case "UpgradeSkillCoinBubble":
                    SoundManager.Play("sfx_tutorial_bubble");
                    ViewManager.MapView.ResetYawnCountdown();
                    ViewManager.MapView.LoopPlayerAnimation("Idle");
                    ViewManager.MapView.PlayPlayerAnimation("Exclaim");
                    ShowPlayerPopover();
                    // Grants exactly the coin cost of the next upgrade of player skill 2.
                    UserService.EarnCoin(UserService.GetUserPlayerSkill(2).NextPlayerSkillUpgrade.UpgradeCurrencyAmount);
                    break;
                case "Wave1OrbBubble":
                case "Wave2SkillBubble":
                case "Wave2UpgradeBubble":
                case "UpgradeSkillBubble":
                    SoundManager.Play("sfx_tutorial_solution");
                    ViewManager.MapView.PlayPlayerAnimation("Explain");
                    ShowPlayerPopover();
                    break;
                case "Wave3OrbBubble":
                    SoundManager.Play("sfx_tutorial_solution");
                    ViewManager.MapView.PlayPlayerAnimation("Explain");
                    ShowPlayerPopover();
                    break;
                case "Wave1LightBulb":
                case "Wave2LightBulb":
                case "Wave3LightBulb":
                case "Wave2SkillLightBulb":
                case "UpgradeSkillLightBulb":
                    ViewManager.MapView.PlayPlayerAnimation("Idea");
                    ShowPlayerPopover();
                    break;
                case "Wave2ExclamationBubble":
                    SoundManager.Play("sfx_tutorial_bubble");
                    // This step pauses the game before showing the bubble.
                    ViewManager.PauseGame();
                    ViewManager.MapView.PlayPlayerAnimation("Exclaim");
                    ShowPlayerPopover();
                    break;
                case "Wave1LikeBubble":
                case "Wave2LikeBubble":
                case "Wave3LikeBubble":
                case "UpgradeSkillLikeBubble":
                    SoundManager.Play("sfx_emoji");
                    ViewManager.MapView.PlayPlayerAnimation("Explain");
                    ShowPlayerPopover();
                    break;
                case "Wave1RestoreObstacle":
                    ViewManager.MapView.PlayPlayerAnimation("SkillCast");
                    // This step runs RestoreAllObstacles, which finishes this tutorial and starts
                    // "Wave1OrbBubble" itself.
                    StartCoroutine(RestoreAllObstacles());
                    break;
                case "Wave1SelectTowerSlot":
                case "Wave2UpgradeButton":
                    // The numbers are 1-based tower slots, turned into a list index inside
                    // UpdateTutorialPosition.
                    UpdateTutorialPosition(5);
                    break;
                case "Wave3SelectTowerSlot":
                    UpdateTutorialPosition(2);
                    break;
                case "Wave2SkillCast":
                    UpdateTutorialPosition(7);
                    break;
            }

            yield return new WaitForSecondsRealtime(0.2f);
            // The hand loops its "Click" animation 0.2 s after the step setup.
            if (TutorialHand != null) TutorialHand.AnimationState.SetAnimation(0, "Click", true);
        }

        public void ShowPlayerPopover()
        {
            // Scales the popover by 640 / aspect / 1136. For an aspect of 0.5625, 640 / 0.5625 ≈
            // 1137.8, which gives a scale of about 1.0.
            Popover.transform.localScale = Vector3.one * (640f / ViewManager.MapView.MainCamera.aspect) / 1136;
            Vector3 viewPoint = ViewManager.MapView.MainCamera.WorldToViewportPoint(ViewManager.MapView.PlayerView.transform.position);
            // The player's world position goes through main-camera viewport coordinates into
            // UI-camera world space. This moves the whole view, not just the popover.
            transform.position = UICamera.ViewportToWorldPoint(viewPoint);
            StartCoroutine(PlayerPopoverAnimation());
        }

        /// <summary>
        /// The bubble fades in, holds, and fades out over 3.1 s of waits. The light bulb then fades
        /// in, flickers and fades out over 2.4 s. Missing elements are skipped, and the tutorial is
        /// finished either way.
        /// </summary>
        public IEnumerator PlayerPopoverAnimation()
        {
            if (PopoverBubble != null)
            {
                PopoverBubble.transform.localScale = Vector3.one * 0.5f;
                PopoverBubble.transform.DOScale(1, 0.4f).SetUpdate(true).SetEase(Ease.OutBack);
                PopoverBubble.DOFade(1, 0.4f).SetUpdate(true).SetEase(Ease.OutBack);

                yield return new WaitForSecondsRealtime(1.6f);

                PopoverBubble.transform.DOScale(0.5f, 0.4f).SetUpdate(true).SetEase(Ease.OutBack);
                PopoverBubble.DOFade(0, 0.4f).SetUpdate(true).SetEase(Ease.OutBack);

                yield return new WaitForSecondsRealtime(1.5f);
            }

            if (PopoverLightBulb != null)
            {
                yield return new WaitForSecondsRealtime(0.4f);
                SoundManager.Play("sfx_tutorial_light_bulb");

                PopoverLightBulb.DOFade(1, 0.3f).SetUpdate(true).SetEase(Ease.OutBack);
                yield return new WaitForSecondsRealtime(0.3f);
                PopoverLightBulb.sprite = ViewManager.UIAtlas.GetSprite("icon_bulb_off");
                yield return new WaitForSecondsRealtime(0.1f);
                PopoverLightBulb.sprite = ViewManager.UIAtlas.GetSprite("icon_bulb_on");
                yield return new WaitForSecondsRealtime(0.1f);
                PopoverLightBulb.sprite = ViewManager.UIAtlas.GetSprite("icon_bulb_off");
                yield return new WaitForSecondsRealtime(0.1f);
                PopoverLightBulb.sprite = ViewManager.UIAtlas.GetSprite("icon_bulb_on");
                yield return new WaitForSecondsRealtime(1.2f);

                PopoverLightBulb.DOFade(0, 0.3f).SetUpdate(true).SetEase(Ease.OutBack);
                yield return new WaitForSecondsRealtime(0.2f);
            }

            UserService.CheckFinishTutorial(_tutorialName);
        }

        public void UpdateTutorialPosition(int towerSlot)
        {
            Popover.transform.localScale = Vector3.one * (640f / ViewManager.MapView.MainCamera.aspect) / 1136;
            // Slot 5 reads TowerViewList[4]. Unlike ShowPlayerPopover, only the popover is moved.
            Vector3 viewPoint = ViewManager.MapView.MainCamera.WorldToViewportPoint(ViewManager.TowerListView.TowerViewList[towerSlot - 1].transform.position);
            Popover.transform.position = UICamera.ViewportToWorldPoint(viewPoint);
        }

        public void OnContinueButtonClick()
        {
            if (_enableContinue)
            {
                SoundManager.PlayButtonGeneral();
                UserService.CheckFinishTutorial(_tutorialName);
            }
        }

        IEnumerator RestoreAllObstacles()
        {
            yield return new WaitForSecondsRealtime(0.5f);
            // Obstacles are restored one by one, 0.1 s apart. After a 2 s pause, this tutorial is
            // finished and the next is started.
            foreach (ObstacleView obstacleView in ViewManager.MapView.ObstacleViewList)
            {
                obstacleView.TriggerRestoreObstacle(true);
                yield return new WaitForSecondsRealtime(0.1f);
            }
            yield return new WaitForSecondsRealtime(2f);
            UserService.CheckFinishTutorial("Wave1RestoreObstacle");
            UserService.CheckStartTutorial("Wave1OrbBubble");
        }
    }
}
