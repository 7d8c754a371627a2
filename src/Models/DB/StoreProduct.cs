/*
 * Maps one store_product row: order, name, indexed product type, duration, amount and factor, plus
 * flag type, description, sku, purchase type and cost, icon and bundle fields.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
    [Table("store_product")]
	public class StoreProduct : IDataAccessObject
	{
		[PrimaryKey, AutoIncrement]
		[Column("store_product_id")]
		public int StoreProductId { get; set; }
		
		[Column("order")]
		public int Order { get; set; }
		
		[Column("name")]
		public string Name { get; set; }
		
		[Indexed]
		[Column("product_type")]
		public string ProductType { get; set; }
		
		[Column("duration")]
		public int Duration { get; set; }
		
		/// <summary>
		/// Amount and factor are floats, while duration is a whole number.
		/// </summary>
		[Column("amount")]
		public float Amount { get; set; }
		
		[Column("factor")]
		public float Factor { get; set; }
		
		[Column("flag_type")]
		public string FlagType { get; set; }
		
		[Column("description")]
		public string Description { get; set; }
		
		[Column("sku")]
		public string Sku { get; set; }
		
		[Column("purchase_type")]
		public string PurchaseType { get; set; }
		
		[Column("purchase_cost")]
		public float PurchaseCost { get; set; }
		
		[Column("icon")]
		public string Icon { get; set; }
		
		[Column("bundle_duration")]
		public int BundleDuration { get; set; }
		
		/// <summary>
		/// Bundle value and discount are stored as text rather than numbers, so any arithmetic on
		/// them must parse them first.
		/// </summary>
		[Column("bundle_value")]
		public string BundleValue { get; set; }
		
		[Column("bundle_discount")]
		public string BundleDiscount { get; set; }
	}
}
