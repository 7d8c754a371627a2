namespace VELTEVEX.Views
{
    /// <summary>
    /// Buff icons over an enemy ("Speed", "Defence", "Attack").
    /// </summary>
    public class EnemyBuffAnimator : BuffTypeAnimator
    {
    }
}
