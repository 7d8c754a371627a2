/*
 * Maps store_product_bundle rows, each linking a store product id to coin and gem amounts and a
 * tower id.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
    [Table("store_product_bundle")]
	public class StoreProductBundle : IDataAccessObject
	{
        [PrimaryKey, AutoIncrement]
        [Column("store_product_bundle_id")]
        public int StoreProductBundleId { get; set; }
		
		[Column("store_product_id")]
		public int StoreProductId { get; set; }
		
		/// <summary>
		/// Both amounts are 64-bit longs, and coin amount is the only indexed column.
		/// </summary>
		[Indexed]
		[Column("coin_amount")]
		public long CoinAmount { get; set; }
		
		[Column("gem_amount")]
		public long GemAmount { get; set; }
		
		[Column("tower_id")]
		public int TowerId { get; set; }
	}
}
