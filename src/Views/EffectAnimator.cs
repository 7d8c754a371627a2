using System;

namespace VELTEVEX.Views
{
    /// <summary>
    /// One-clip effect skeleton; its clip is called "animation".
    /// </summary>
    public class EffectAnimator : SkeletonAnimator
    {
        /// <summary>
        /// Plays the effect once; onComplete runs once, when it ends.
        /// </summary>
        public void Init(Action onComplete)
        {
            Init(string.Empty);
            PlayAnimation("animation", false, onComplete);
        }
    }
}
