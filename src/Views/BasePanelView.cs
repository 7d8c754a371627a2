/*
 * Base for full panels. Show activates the panel, plays its optional entrance animation and pushes
 * it on the view manager's panel stack. Close disposes subscriptions, deactivates the panel,
 * removes it from the stack and stops its coroutines.
 */
namespace VELTEVEX.Views
{
	public class BasePanelView : BaseUIView
	{
		public UIAnimation TransitionInAnimation;

		public BasePanelView()
		{
		}

		public bool IsShowing()
		{
			return gameObject.activeSelf;
		}

		public virtual void Show()
		{
			if(UserService != null) UserService.SelectUserPlayerSkill(null);
			gameObject.SetActive(true);
			if(TransitionInAnimation != null) TransitionInAnimation.Play(null);
			ViewManager.AddShowPanelToStack(this);
		}

		public virtual void Close()
		{
			Dispose(true);
			gameObject.SetActive(false);
			ViewManager.RemoveShowPanelInStack(this);
			StopAllCoroutines();
		}

		public virtual void OnCloseButtonClick()
		{
			SoundManager.PlayButtonClose();
			Close();
		}
	}
}
