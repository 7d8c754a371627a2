namespace VELTEVEX.Services
{
	/// <summary>
	/// A timed buff from an enemy skill on an enemy; EnemySkillType holds the skill type, such as
	/// "SpeedBuff", and Duration counts down each frame.
	/// </summary>
	public class EnemySkillBuff
	{
		public string EnemySkillType;
		public float Amount;
		public float Duration;
	}
}
