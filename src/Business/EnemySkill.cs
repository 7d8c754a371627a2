/*
 * Plain data for one enemy kind's skill, with no logic of its own; an Enemy reaches it through its
 * EnemySkill property, and this side carries an EnemyId.
 */
namespace VELTEVEX.Business
{
	/// <summary>
	/// The skill of an enemy kind.
	/// </summary>
	public class EnemySkill
	{
		public int EnemySkillId { get; set; }
		public int EnemyId { get; set; }
		public string Icon { get; set; }
		public string EnemySkillType { get; set; }
		public float StandbySpeed { get; set; }
		public float Speed { get; set; }
		public float Range { get; set; }
		public float Amount { get; set; }
		public float ImpactRadius { get; set; }
		public int Duration { get; set; }
	}
}
