/*
 * Holds the outcome of one gacha draw, including the tower, the piece count, an optional currency
 * reward and level flags. TapjoyEvent lists event-name prefixes as string constants.
 */
using Melsatra;
using VELTEVEX.Business;

namespace VELTEVEX.Services
{
	public class GachaInfo
	{
	    public UserTower UserTower { get; set; }
        public int PieceCount { get; set; }
        public string RewardCurrencyType { get; set; }
	    /// <summary>
	    /// The reward amount is a long while the piece count is an int, so currency totals can
	    /// exceed the int range.
	    /// </summary>
	    public long RewardCurrencyAmount { get; set; }
        public bool IsGachaLevelUp { get; set; }
        /// <summary>The draw made the tower owned: it reached gacha level 1.</summary>
        public bool IsNewTower { get; set; }
	}

	public class TapjoyEvent
	{
		/// <summary>
		/// Every name ends in an underscore, ready for a suffix to be appended to form the full
		/// event name.
		/// </summary>
		public const string TutorialStep = "TutorialStep_";
		public const string HighestWaveCompleted = "HighestWaveCompleted_";
		public const string LoseWave = "LoseWave_";
		public const string RetryWave = "RetryWave_";
		public const string UnlockTower = "UnlockTower_";
		public const string RetryCount = "RetryCount_";
		public const string OrbGachaCount = "OrbGachaCount_";
		public const string OrbGachaRareCount = "OrbGachaRareCount_";
		public const string GemGachaEpicCount = "GemGachaEpicCount_";
		public const string OrbEarnCount = "OrbEarnCount_";
		public const string OrbUseCount = "OrbUseCount_";
		public const string VideoBonusShow = "VideoBonusShow_";
		public const string VideoBonusPlay = "VideoBonusPlay_";
		public const string VideoRetryShow = "VideoRetryShow_";
		public const string VideoRetryPlay = "VideoRetryPlay_";
	}
}
