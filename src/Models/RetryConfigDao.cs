/*
 * Reads the retry cost table and maps each row to a RetryConfig that pairs a retry count with its
 * gem cost.
 */
using System.Collections.Generic;
using System.Linq;
using Melsatra.Data;
using VELTEVEX.Business;
using DB = VELTEVEX.Models.DB;

namespace VELTEVEX.Models
{
    public static class RetryConfigDao
    {
        /// <summary>
        /// Only the count and the cost are copied; no row id reaches the business object.
        /// </summary>
        private static RetryConfig Map(DB.RetryConfig retryConfig)
        {
            return new RetryConfig
            {
                RetryCount = retryConfig.RetryCount,
                GemCost = retryConfig.GemCost
            };
        }

        public static IEnumerable<RetryConfig> GetAll()
        {
            return IDataAccessObjectExtensionMethods.Connection.Table<DB.RetryConfig>().ToList().Select(x => Map(x));
        }
    }
}
