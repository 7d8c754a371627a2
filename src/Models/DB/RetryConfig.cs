/*
 * Maps retry_config, where the retry count itself is the key and each row gives the gem cost for
 * that retry count.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
    [Table("retry_config")]
	public class RetryConfig : IDataAccessObject
	{
		[Column("retry_count"), PrimaryKey, AutoIncrement]
		public int RetryCount { get; set; }
		
		[Column("gem_cost")]
		public int GemCost { get; set; }
    }
}
