/*
 * Panel that pauses the game while shown; on Close it asks the view manager whether play can
 * resume.
 */
namespace VELTEVEX.Views
{
	public class BasePausePanelView : BasePanelView
	{
		public BasePausePanelView()
		{
		}

		public override void Show()
		{
			base.Show();
			ViewManager.PauseGame();
		}

		public override void Close()
		{
			base.Close();
			ViewManager.CheckResumeGame();
		}
	}
}
