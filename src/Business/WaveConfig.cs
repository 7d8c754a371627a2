namespace VELTEVEX.Business
{
	/// <summary>
	/// The set-up of one wave of a map.
	/// </summary>
	public class WaveConfig
	{
		public int WaveConfigId { get; set; }
		public int MapId { get; set; }
		public int Wave { get; set; }
		public bool SalesmanAppear { get; set; }
		public string EnemySequence { get; set; }
		public long FirstClearEarnOrb { get; set; }
	}
}
