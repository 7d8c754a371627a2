/*
 * Maps user_tower_slot rows, each holding a slot number, the tower placed in it and an unlocked
 * flag.
 */
using SQLite4Unity3d;
using Melsatra.Data;

namespace VELTEVEX.Models.DB
{
    [Table("user_tower_slot")]
    public class UserTowerSlot : IDataAccessObject
    {
        [PrimaryKey, Column("user_tower_slot_id"), AutoIncrement]
        public int UserTowerSlotId { get; set; }

        /// <summary>
        /// The index is plain and non-unique: it speeds lookups by slot but doesn't stop two rows
        /// sharing one.
        /// </summary>
        [Indexed, Column("slot")]
        public int Slot { get; set; }

        [Column("tower_id")]
        public int TowerId { get; set; }

        [Column("unlocked")]
        public bool Unlocked { get; set; }
    }
}
