/*
 * Maps obstacle rows, pairing an indexed slot number with a health value.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
	[Table("obstacle")]
	public class Obstacle : IDataAccessObject
	{
		[PrimaryKey, AutoIncrement]
		[Column("obstacle_id")]
		public int ObstacleId { get; set; }
		
		[Column("slot"), Indexed]
		public int Slot { get; set; }
		
		[Column("health")]
		public int Health { get; set; }
	}
}
