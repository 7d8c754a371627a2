namespace VELTEVEX.Views
{
    /// <summary>
    /// The treasure chest the enemies try to reach. Before the tutorial ends it is hidden ("None")
    /// until the player's chest throw drops it in; MapView plays its other animations.
    /// </summary>
    public class TreasureChestView : BaseView
    {
        public TreasureChestAnimator TreasureChestAnimator;

        public void Init()
        {
            TreasureChestAnimator.PlayAnimation(UserService.IsTutorialFinished("Wave3LikeBubble") ? "Idle" : "None", false);
        }
    }
}
