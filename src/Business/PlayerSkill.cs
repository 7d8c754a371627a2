namespace VELTEVEX.Business
{
	/// <summary>
	/// A player skill and the wave that unlocks it.
	/// </summary>
	public class PlayerSkill
	{
		public int PlayerSkillId { get; set; }
		public int Order { get; set; }
		public string Icon { get; set; }
		public string PlayerSkillType { get; set; }
		public int UnlockWave { get; set; }
		public bool Disabled { get; set; }
	}
}
