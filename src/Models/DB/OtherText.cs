/*
 * Maps other_text rows, where a text type plus a reference id select an entry held in three
 * parallel text columns.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
    [Table("other_text")]
	public class OtherText : IDataAccessObject
	{
		[AutoIncrement, PrimaryKey]
		[Column("other_text_id")]
		public int OtherTextId { get; set; }
		
		[Indexed]
		[Column("other_text_type")]
		public string OtherTextType { get; set; }
		
		/// <summary>
		/// ReferenceId is a plain indexed integer with no foreign-key constraint here.
		/// </summary>
		[Indexed]
		[Column("reference_id")]
		public int ReferenceId { get; set; }
		
		[Column("text_en")]
		public string TextEN { get; set; }
		
		[Column("text_zhtw")]
		public string TextZHTW { get; set; }
		
		[Column("text_zhcn")]
		public string TextZHCN { get; set; }
	}
}
