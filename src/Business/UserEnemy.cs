namespace VELTEVEX.Business
{
	/// <summary>
	/// The player's record of an enemy kind; IsNew is observed.
	/// </summary>
	public class UserEnemy : PropertyNotifier
	{
		public int EnemyId { get; set; }
		public bool IsUnlocked { get; set; }

		private bool _isNew;
		public bool IsNew { get { return _isNew; } set { SetProperty(ref _isNew, value); } }

		public Enemy Enemy { get; set; }
	}
}
