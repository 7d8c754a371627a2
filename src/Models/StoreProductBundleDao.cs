/*
 * Loads the contents of store product bundles: each row names a store product along with the coin
 * amount, gem amount and tower id attached to it, mapped to a business StoreProductBundle.
 */
using System.Collections.Generic;
using System.Linq;
using Melsatra.Data;
using VELTEVEX.Business;
using DB = VELTEVEX.Models.DB;

namespace VELTEVEX.Models
{
    public static class StoreProductBundleDao
    {
        private static StoreProductBundle Map(DB.StoreProductBundle storeProductBundle)
        {
            return new StoreProductBundle
            {
                StoreProductBundleId = storeProductBundle.StoreProductBundleId,
                StoreProductId = storeProductBundle.StoreProductId,
                CoinAmount = storeProductBundle.CoinAmount,
                GemAmount = storeProductBundle.GemAmount,
                TowerId = storeProductBundle.TowerId
            };
        }

        /// <summary>
        /// Rows come back ungrouped and unfiltered, so collecting the rows for one product by
        /// StoreProductId is left to the caller.
        /// </summary>
        public static IEnumerable<StoreProductBundle> GetAll()
        {
            return IDataAccessObjectExtensionMethods.Connection.Table<DB.StoreProductBundle>().ToList().Select(x => Map(x));
        }
    }
}
