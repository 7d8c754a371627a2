/*
 * Maps tower_gacha_sequence rows, each pairing a sequence number with a tower id, and sequence has
 * no index or uniqueness constraint.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
    [Table("tower_gacha_sequence")]
	public class TowerGachaSequence : IDataAccessObject
	{
		[Column("tower_gacha_sequence_id"), PrimaryKey, AutoIncrement]
		public int TowerGachaSequenceId { get; set; }
		
		[Column("sequence")]
		public int Sequence { get; set; }
		
		[Column("tower_id")]
		public int TowerId { get; set; }
	}
}
