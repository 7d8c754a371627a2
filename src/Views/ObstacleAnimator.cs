namespace VELTEVEX.Views
{
    /// <summary>
    /// Obstacle skeleton: Stage1 to Stage4 loops, with Hit, Break and Restore clips between them.
    /// </summary>
    public class ObstacleAnimator : SkeletonAnimator
    {
    }
}
