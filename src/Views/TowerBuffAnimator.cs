namespace VELTEVEX.Views
{
    /// <summary>
    /// Buff icons over a tower ("Attack", "Speed").
    /// </summary>
    public class TowerBuffAnimator : BuffTypeAnimator
    {
    }
}
