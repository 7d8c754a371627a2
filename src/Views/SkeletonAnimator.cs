using System;
using Spine.Unity;
using UnityEngine;

namespace VELTEVEX.Views
{
    /// <summary>
    /// Plays the clips of a Spine skeleton on track 0: a played clip replaces the current one and
    /// its queue, appended clips follow in order, and every animation event goes to one callback.
    /// </summary>
    public class SkeletonAnimator : MonoBehaviour
    {
        public SkeletonAnimation SkeletonAnimation;

        private Action<string> _eventCallback;

        protected virtual Spine.AnimationState State
        {
            get { return SkeletonAnimation.AnimationState; }
        }

        /// <summary>
        /// The clip on track 0; a finished one-shot clip stays current. Empty when none is set.
        /// </summary>
        public string CurrentAnimation
        {
            get
            {
                var entry = State.GetCurrent(0);
                return entry == null ? string.Empty : entry.Animation.Name;
            }
        }

        /// <summary>
        /// Clears every track and loops startAnimation; an empty name leaves the skeleton still.
        /// </summary>
        public void Init(string startAnimation)
        {
            State.ClearTracks();
            if (!string.IsNullOrEmpty(startAnimation))
            {
                PlayAnimation(startAnimation, true);
            }
        }

        /// <summary>
        /// onComplete runs when the clip ends (each loop, if it loops); onEvent gets this clip's
        /// events. Neither runs once another clip has replaced it.
        /// </summary>
        public void PlayAnimation(string animationName, bool loop = false, Action onComplete = null, Action<string> onEvent = null)
        {
            var entry = State.SetAnimation(0, animationName, loop);
            if (onComplete != null)
            {
                entry.Complete += e => onComplete();
            }
            if (onEvent != null)
            {
                entry.Event += (e, spineEvent) => onEvent(spineEvent.Data.Name);
            }
        }

        public void AppendAnimation(string animationName, bool loop = true)
        {
            State.AddAnimation(0, animationName, loop);
        }

        public void StopAnimation()
        {
            State.ClearTrack(0);
        }

        /// <summary>
        /// The art faces left; true mirrors it to face right.
        /// </summary>
        public void FlipAnimation(bool faceRight)
        {
            SkeletonAnimation.skeleton.ScaleX = faceRight ? -1f : 1f;
        }

        public void SetEventCallback(Action<string> eventCallback)
        {
            State.Event -= OnSpineEvent;
            State.Event += OnSpineEvent;
            _eventCallback = eventCallback;
        }

        public void ClearEvent()
        {
            State.Event -= OnSpineEvent;
            _eventCallback = null;
        }

        private void OnSpineEvent(Spine.TrackEntry entry, Spine.Event spineEvent)
        {
            _eventCallback(spineEvent.Data.Name);
        }
    }
}
