namespace VELTEVEX.Views
{
    /// <summary>
    /// On/off overlay (tower slow, enemy protect): BuffStart then BuffLoop while on, BuffEnd then
    /// BuffNone while off.
    /// </summary>
    public class BuffAnimator : SkeletonAnimator
    {
        public void Init()
        {
            Init("BuffNone");
        }

        public void StartBuff()
        {
            PlayAnimation("BuffStart");
            AppendAnimation("BuffLoop", true);
        }

        public void EndBuff()
        {
            PlayAnimation("BuffEnd");
            AppendAnimation("BuffNone", true);
        }
    }
}
