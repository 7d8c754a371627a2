/*
 * Maps general_config, a key-value table whose values are all stored as floats, so any setting
 * kept here must be numeric.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
	[Table("general_config")]
	public class GeneralConfig : IDataAccessObject
	{
		[Column("general_config_id")]
		[PrimaryKey, AutoIncrement]
		public int GeneralConfigId { get; set; }
		
		[Column("key")]
		public string Key { get; set; }
		
		[Column("value")]
		public float Value { get; set; }
	}
}
