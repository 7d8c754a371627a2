/*
 * Holds the player's profile, currencies and run state. Coins, gems, orbs, free-retry time and the
 * achievement flag notify observers through SetProperty, so setting the same value again raises
 * nothing; ActionType instead raises on every set. The other fields are plain properties that no
 * observer hears about.
 */
using System;

namespace VELTEVEX.Business
{
	/// <summary>
	/// The player's profile. HasAchievementReward, LastUpdateTime and SelectedPlayerSkill are not saved.
	/// </summary>
	public class UserData : PropertyNotifier
	{
		public int UserId { get; set; }
		public int CurrentMapId { get; set; }

		private long _userCoin;
		/// <summary>
		/// A long keeps the coin count from wrapping where an int would, past 2,147,483,647.
		/// </summary>
		public long UserCoin { get { return _userCoin; } set { SetProperty(ref _userCoin, value); } }

		private long _userGem;
		public long UserGem { get { return _userGem; } set { SetProperty(ref _userGem, value); } }

		private long _userOrb;
		public long UserOrb { get { return _userOrb; } set { SetProperty(ref _userOrb, value); } }

		public int CurrentWave { get; set; }

		private string _actionType;
		// Raised on every set: CompleteWave and the tutorials set "WaveActive" again to start the next wave.
		public string ActionType { get { return _actionType; } set { _actionType = value; OnPropertyChanged(); } }

		public int NextBonusmanWave { get; set; }
		public int RetryCount { get; set; }

		private int _freeRetryRemainTime;
		public int FreeRetryRemainTime { get { return _freeRetryRemainTime; } set { SetProperty(ref _freeRetryRemainTime, value); } }

		public bool Inited { get; set; }
		public DateTime LaunchTime { get; set; }
		public string LaunchVersion { get; set; }
		public float GameTime { get; set; }
		public DateTime SignOutTime { get; set; }

		private bool _hasAchievementReward;
		public bool HasAchievementReward { get { return _hasAchievementReward; } set { SetProperty(ref _hasAchievementReward, value); } }

		public float LastUpdateTime { get; set; }
		/// <summary>
		/// A plain property, so swapping the selected skill raises no PropertyChanged, unlike that
		/// skill's own Level and IsUnlocked.
		/// </summary>
		public UserPlayerSkill SelectedPlayerSkill { get; set; }
	}
}
