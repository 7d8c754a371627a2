namespace VELTEVEX.Business
{
	/// <summary>
	/// The player's state of a player skill; IsUnlocked and Level are observed.
	/// </summary>
	public class UserPlayerSkill : PropertyNotifier
	{
		public int UserPlayerSkillId { get; set; }
		public int PlayerSkillId { get; set; }

		private int _level;
		public int Level { get { return _level; } set { SetProperty(ref _level, value); } }

		private bool _isUnlocked;
		public bool IsUnlocked { get { return _isUnlocked; } set { SetProperty(ref _isUnlocked, value); } }

		public PlayerSkill PlayerSkill { get; set; }
		public PlayerSkillUpgrade CurrentPlayerSkillUpgrade { get; set; }
		public PlayerSkillUpgrade NextPlayerSkillUpgrade { get; set; }
		public string ActionType { get; set; }
	}
}
