/*
 * Maps tower_slot rows, pairing an indexed slot number with an unlock order.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
    [Table("tower_slot")]
	public class TowerSlot : IDataAccessObject
	{
		[Column("tower_slot_id"), PrimaryKey, AutoIncrement]
		public int TowerSlotId { get; set; }
		
		[Column("slot"), Indexed]
		public int Slot { get; set; }
		
		[Column("unlock_order")]
		public int UnlockOrder { get; set; }
	}
}
