/*
 * Maps one enemy_text row: a string keyed by enemy id and text type, held in three parallel text
 * columns.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
    [Table("enemy_text")]
	public class EnemyText : IDataAccessObject
	{
		[AutoIncrement]
		[Column("enemy_text_id"), PrimaryKey]
		public int EnemyTextId { get; set; }
		
		/// <summary>
		/// Enemy id and text type each get their own index, which lookups on either column can use.
		/// </summary>
		[Column("enemy_id"), Indexed]
		public int EnemyId { get; set; }
		
		[Indexed]
		[Column("enemy_text_type")]
		public string EnemyTextType { get; set; }
		
		[Column("text_en")]
		public string TextEN { get; set; }
		
		[Column("text_zhtw")]
		public string TextZHTW { get; set; }
		
		[Column("text_zhcn")]
		public string TextZHCN { get; set; }
	}
}
