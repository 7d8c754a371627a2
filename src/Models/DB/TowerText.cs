/*
 * Maps tower_text rows: text keyed by tower id and text type, both indexed, held in three parallel
 * text columns.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
    [Table("tower_text")]
	public class TowerText : IDataAccessObject
	{
		[AutoIncrement, PrimaryKey]
		[Column("tower_text_id")]
		public int TowerTextId { get; set; }
		
		[Indexed]
		[Column("tower_id")]
		public int TowerId { get; set; }
		
		[Indexed]
		[Column("tower_text_type")]
		public string TowerTextType { get; set; }
		
		[Column("text_en")]
		public string TextEN { get; set; }
		
		[Column("text_zhtw")]
		public string TextZHTW { get; set; }
		
		[Column("text_zhcn")]
		public string TextZHCN { get; set; }
	}
}
