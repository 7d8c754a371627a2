/*
 * Maps user_map, keyed by map id, holding the wave record and completion count for that map.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
    [Table("user_map")]
	public class UserMap : IDataAccessObject
	{
		[AutoIncrement, PrimaryKey]
		[Column("map_id")]
		public int MapId { get; set; }
		
		[Column("wave_record")]
		public int WaveRecord { get; set; }
		
		[Column("complete_count")]
		public int CompleteCount { get; set; }
	}
}
