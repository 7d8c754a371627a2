namespace VELTEVEX.Business
{
	/// <summary>
	/// An enemy kind, with its skill (null when it has none).
	/// </summary>
	public class Enemy
	{
		public int EnemyId { get; set; }
		public int Order { get; set; }
		public string EnemyType { get; set; }
		public string Icon { get; set; }
		public EnemySkill EnemySkill { get; set; }
	}
}
