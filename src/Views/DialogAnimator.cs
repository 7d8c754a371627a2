namespace VELTEVEX.Views
{
    /// <summary>
    /// Speech dialog of the Salesman and Bonusman panels. It loops "Explain" whenever its panel
    /// shows, which is what lets the panel buttons act; closing plays ExplainEnd and then None.
    /// </summary>
    public class DialogAnimator : SkeletonAnimator
    {
        private void OnEnable()
        {
            PlayAnimation("Explain", true);
        }
    }
}
