/*
 * Maps initial_config, which holds starting amounts of coin, gem and orb as integers.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
	[Table("initial_config")]
	public class InitialConfig : IDataAccessObject
	{
        /// <summary>
        /// The id is generated on insert, and nothing here limits the table to one row.
        /// </summary>
        [AutoIncrement]
        [Column("initial_config_id")]
        [PrimaryKey]
        public int InitialConfigId { get; set; }
		
		[Column("initial_coin")]
		public int InitialCoin { get; set; }
		
		[Column("initial_gem")]
		public int InitialGem { get; set; }
		
		[Column("initial_orb")]
		public int InitialOrb { get; set; }
	}
}
