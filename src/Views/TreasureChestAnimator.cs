namespace VELTEVEX.Views
{
    /// <summary>
    /// Treasure chest skeleton (TransitionIn, Idle, TransitionOut, None).
    /// </summary>
    public class TreasureChestAnimator : SkeletonAnimator
    {
    }
}
