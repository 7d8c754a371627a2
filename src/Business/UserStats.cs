/*
 * Lifetime player counters; only EnabledGameSpeed raises PropertyChanged, and only on a real
 * change, so writes to the other fields reach no observer.
 */
namespace VELTEVEX.Business
{
	/// <summary>
	/// The player's lifetime counters; EnabledGameSpeed is observed.
	/// </summary>
	public class UserStats : PropertyNotifier
	{
		public int UserStatsId { get; set; }
		public bool UsedCheat { get; set; }

		private bool _enabledGameSpeed;
		public bool EnabledGameSpeed { get { return _enabledGameSpeed; } set { SetProperty(ref _enabledGameSpeed, value); } }

		public int RetryCount { get; set; }
		public int OrbEarnCount { get; set; }
		public int OrbUseCount { get; set; }
		public int OrbGachaCount { get; set; }
		public int OrbGachaRareCount { get; set; }
		public int GemGachaEpicCount { get; set; }
		/// <summary>
		/// A long, unlike the int counters, so the kill count holds past 2,147,483,647.
		/// </summary>
		public long EnemyKillCount { get; set; }
	}
}
