namespace VELTEVEX.Views
{
    /// <summary>
    /// Message shown when no video ad is available; closed with its close button.
    /// </summary>
    public class NoAdsPanelView : BasePanelView
    {
        public void Init()
        {
            RefreshLanguage();
        }
    }
}
