namespace VELTEVEX.Business
{
	/// <summary>
	/// The player's record on one wave of a map.
	/// </summary>
	public class UserWave
	{
		public int UserWaveId { get; set; }
		public int MapId { get; set; }
		public int Wave { get; set; }
		public long CompleteCount { get; set; }
		public int HeroEnemyCollectCount { get; set; }
		public int SpecialEnemyCollectCount { get; set; }
	}
}
