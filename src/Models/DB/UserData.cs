/*
 * Maps user_data, the saved player state: current map and wave, coin, gem and orb balances as
 * 64-bit longs, action type, retry fields, an inited flag, and launch, sign-out and game time.
 */
using System;
using Melsatra.Data;
using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
    [Table("user_data")]
	public class UserData : IDataAccessObject
	{
        [AutoIncrement]
        [Column("user_id")]
        [PrimaryKey]
        public int UserId { get; set; }
		
		[Column("current_map_id")]
		public int CurrentMapId { get; set; }
		
		[Column("user_coin")]
		public long UserCoin { get; set; }
		
		[Column("user_gem")]
		public long UserGem { get; set; }
		
		[Column("user_orb")]
		public long UserOrb { get; set; }
		
		[Column("current_wave")]
		public int CurrentWave { get; set; }
		
		[Column("action_type")]
		public string ActionType { get; set; }
		
		[Column("next_bonusman_wave")]
		public int NextBonusmanWave { get; set; }
		
		[Column("retry_count")]
		public int RetryCount { get; set; }
		
		[Column("free_retry_remain_time")]
		public int FreeRetryRemainTime { get; set; }
		
		/// <summary>
		/// SQLite stores this flag as the integer 0 or 1.
		/// </summary>
		[Column("inited")]
		public bool Inited { get; set; }

        /// <summary>
        /// How DateTime values are written depends on the SQLite connection's date-time storage
        /// setting.
        /// </summary>
        [Column("launch_time")] public DateTime LaunchTime { get; set; }
        
        [Column("launch_version")] public String LaunchVersion { get; set; }

        [Column("game_time")] public float GameTime { get; set; }

        [Column("sign_out_time")] public DateTime SignOutTime { get; set; }
    }
}
