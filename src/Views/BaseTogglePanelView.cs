/*
 * Pausing panel whose close button returns the main menu to the HUD and hands closing to the view
 * manager.
 */
namespace VELTEVEX.Views
{
	public class BaseTogglePanelView : BasePausePanelView
	{
		public BaseTogglePanelView()
		{
		}

		public override void OnCloseButtonClick()
		{
			SoundManager.PlayButtonClose();
			ViewManager.MainMenuView.ToggleMenuContainer(MenuType.HUD);
			ViewManager.ToggleClose(this);
		}
	}
}
