/*
 * Plain data for a tower kind's skill, with no logic; it has no id of its own, only TowerId, and
 * UserTower holds it.
 */
namespace VELTEVEX.Business
{
	/// <summary>
	/// The skill of a tower kind.
	/// </summary>
	public class TowerSkill
	{
		public int TowerId { get; set; }
		public string TowerSkillType { get; set; }
		public string AOEType { get; set; }
		public float Range { get; set; }
		public float Speed { get; set; }
		public float ImpactRadius { get; set; }
		public float AttackMultiplier { get; set; }
		public float Amount { get; set; }
		public float Duration { get; set; }
		public string Icon { get; set; }
	}
}
