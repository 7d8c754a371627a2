namespace VELTEVEX.Business
{
	/// <summary>
	/// The player's state of a tutorial; ActionType is observed.
	/// </summary>
	public class UserTutorial : PropertyNotifier
	{
		public int UserTutorialId { get; set; }
		public string TutorialName { get; set; }
		public string RequireTutorialName { get; set; }

		private string _actionType;
		public string ActionType { get { return _actionType; } set { SetProperty(ref _actionType, value); } }

		public bool Recorded { get; set; }
	}
}
