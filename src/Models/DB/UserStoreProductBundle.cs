/*
 * Maps user_store_product_bundle rows, each pairing a store product id with a remaining time and a
 * purchased flag; SQLite generates the row key on insert.
 */
using SQLite4Unity3d;
using Melsatra.Data;

namespace VELTEVEX.Models.DB
{
    [Table("user_store_product_bundle")]
    public class UserStoreProductBundle : IDataAccessObject
    {
        [AutoIncrement, Column("user_store_product_bundle_id"), PrimaryKey]
        public int UserStoreProductBundleId { get; set; }

        [Column("store_product_id")]
        public int StoreProductId { get; set; }

        [Column("remain_time")]
        public int RemainTime { get; set; }

        [Column("purchased")]
        public bool Purchased { get; set; }
    }
}
