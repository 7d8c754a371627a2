namespace VELTEVEX.Views
{
    /// <summary>
    /// Visiting NPC skeleton (Walk, Idle, WalkSad).
    /// </summary>
    public class NpcAnimator : SkeletonAnimator
    {
    }
}
