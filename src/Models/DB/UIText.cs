/*
 * Maps ui_text rows, where an indexed text name selects an entry held in three parallel text
 * columns.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
    [Table("ui_text")]
	public class UIText : IDataAccessObject
	{
        [PrimaryKey, AutoIncrement]
        [Column("ui_text_id")]
        public int UITextId { get; set; }
		
		[Indexed]
		[Column("ui_text_name")]
		public string UITextName { get; set; }
		
		[Column("text_en")]
		public string TextEN { get; set; }
		
		[Column("text_zhtw")]
		public string TextZHTW { get; set; }
		
		[Column("text_zhcn")]
		public string TextZHCN { get; set; }
	}
}
