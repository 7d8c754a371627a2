using Spine.Unity;

namespace VELTEVEX.Views
{
    /// <summary>
    /// The first-run cutscene, a UI skeleton whose one clip, "animation", fires "finish" at its end.
    /// </summary>
    public class IntroAnimator : SkeletonAnimator
    {
        public SkeletonGraphic SkeletonGraphic;

        protected override Spine.AnimationState State
        {
            get { return SkeletonGraphic.AnimationState; }
        }

        /// <summary>
        /// The intro shows in a pause panel (Time.timeScale 0), so its clip runs on unscaled time.
        /// </summary>
        public void Init()
        {
            SkeletonGraphic.unscaledTime = true;
            Init(string.Empty);
            PlayAnimation("animation");
        }
    }
}
