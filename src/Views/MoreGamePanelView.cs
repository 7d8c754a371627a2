namespace VELTEVEX.Views
{
    /// <summary>
    /// "More games" panel opened from the settings, linking to the other games.
    /// </summary>
    public class MoreGamePanelView : BasePanelView
    {
        public void Init()
        {
            RefreshLanguage();
        }

        public void OnTTBButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            ViewManager.OpenTTBLink();
        }

        public void OnEVLButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            ViewManager.OpenEVLLink();
        }

        public void OnREDButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            ViewManager.OpenREDLink();
        }
    }
}
