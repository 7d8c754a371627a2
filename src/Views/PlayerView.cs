/*
 * Sets up the player character's animation and popover and reacts to events fired by that
 * animation. Init must run before ShowSmirkBubble, because the bubble lives on the popover Init
 * spawns. Animation events are routed to the map view: "skill_attack" casts the player skill, and
 * "chest_throw" starts the treasure chest animation with its sound and a tutorial check.
 */
using System.Collections;
using DG.Tweening;
using VELTEVEX.Business;
using Melsatra;
using UnityEngine;

namespace VELTEVEX.Views
{
    public class PlayerView : BaseView
    {
        private PlayerPopover _playerPopover;
        public PlayerAnimator PlayerAnimator;

        public void Init()
        {
            PlayerAnimator.InitWithAnimation("Idle");
            // Until the "Wave3LikeBubble" tutorial is finished, the plain idle is replaced by a
            // chest throw sequence whose "chest_throw" event drives the chest animation below.
            if (!UserService.IsTutorialFinished("Wave3LikeBubble"))
            {
                PlayerAnimator.StopAnimation();
                PlayerAnimator.PlayAnimation("ChestTransitionIn", false);
                PlayerAnimator.AppendAnimation("ChestThrow", false);
                PlayerAnimator.AppendAnimation("Idle");
            }
            // The flip and the event callback apply to whichever sequence was chosen above.
            PlayerAnimator.FlipAnimation(true);
            PlayerAnimator.SetEventCallback(OnPlayerAnimatorEvent);

            _playerPopover = PopoverManager.SpawnPlayerPopover();
            _playerPopover.AssignPlayerView(this);
        }

        public void ShowSmirkBubble()
        {
            StartCoroutine(SmirkBubbleAnimation());
        }

        public IEnumerator SmirkBubbleAnimation()
        {
            _playerPopover.SmirkBubble.alpha = 0.0f;
            _playerPopover.SmirkBubble.transform.localScale = Vector3.one * 0.5f;

            // SetUpdate(true) makes the tweens ignore Time.timeScale, and the waits use
            // WaitForSecondsRealtime, so the bubble still plays while the game is paused.
            _playerPopover.SmirkBubble.transform.DOScale(1.0f, 0.4f).SetUpdate(true).SetEase(Ease.OutBack);
            _playerPopover.SmirkBubble.DOFade(1.0f, 0.4f).SetUpdate(true).SetEase(Ease.OutBack);

            SoundManager.Play("sfx_emoji");
            yield return new WaitForSecondsRealtime(2.0f);

            _playerPopover.SmirkBubble.transform.DOScale(0.5f, 0.4f).SetUpdate(true).SetEase(Ease.OutBack);
            _playerPopover.SmirkBubble.DOFade(0.0f, 0.4f).SetUpdate(true).SetEase(Ease.OutBack);

            // Waits a little longer than the 0.4 second fade-out, so the bubble has fully faded
            // before the wave is completed.
            yield return new WaitForSecondsRealtime(0.5f);
            UserService.CompleteWave();
        }

        public void OnPlayerAnimatorEvent(string eventName)
        {
            switch (eventName)
            {
                case "skill_attack":
                    ViewManager.MapView.CastPlayerSkill();
                    break;
                case "chest_throw":
                    ViewManager.MapView.PlayTreasureChestAnimation("TransitionIn");
                    SoundManager.Play("sfx_place_treasure_box");
                    UserService.CheckStartTutorial("Wave1Bubble");
                    break;
            }
        }

        public void OnDestroy()
        {
            ClearDisposables();
        }
    }
}
