/*
 * Maps user_obstacle rows, pairing a slot with a health value, and unlike in obstacle, slot here
 * is not indexed.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
    [Table("user_obstacle")]
	public class UserObstacle : IDataAccessObject
	{
		[Column("user_obstacle_id")]
		[PrimaryKey, AutoIncrement]
		public int UserObstacleId { get; set; }
		
		[Column("slot")]
		public int Slot { get; set; }
		
		[Column("health")]
		public int Health { get; set; }
	}
}
