/*
 * Reads the store product table and maps each row to a business StoreProduct, covering display
 * fields, purchase details and bundle duration, value and discount. GetAll does the single table
 * read, and Map does the per-row copy.
 */
using System.Collections.Generic;
using System.Linq;
using Melsatra.Data;
using VELTEVEX.Business;
using DB = VELTEVEX.Models.DB;

namespace VELTEVEX.Models
{
    public static class StoreProductDao
    {
        private static StoreProduct Map(DB.StoreProduct storeProduct)
        {
            // Every field is copied as is except Amount, which is explicitly cast to long. If the
            // stored value has a fraction, the cast drops it toward zero, so 2.9 becomes 2.
            return new StoreProduct
            {
                StoreProductId = storeProduct.StoreProductId,
                Order = storeProduct.Order,
                Name = storeProduct.Name,
                ProductType = storeProduct.ProductType,
                Duration = storeProduct.Duration,
                Amount = (long)storeProduct.Amount,
                Factor = storeProduct.Factor,
                FlagType = storeProduct.FlagType,
                Description = storeProduct.Description,
                Sku = storeProduct.Sku,
                PurchaseType = storeProduct.PurchaseType,
                PurchaseCost = storeProduct.PurchaseCost,
                Icon = storeProduct.Icon,
                BundleDuration = storeProduct.BundleDuration,
                BundleValue = storeProduct.BundleValue,
                BundleDiscount = storeProduct.BundleDiscount
            };
        }

        public static IEnumerable<StoreProduct> GetAll()
        {
            return IDataAccessObjectExtensionMethods.Connection.Table<DB.StoreProduct>().ToList().Select(x => Map(x));
        }
    }
}
