/*
 * Reads the starting amounts of coin, gem and orb from the initial config table.
 */
using System.Collections.Generic;
using System.Linq;
using Melsatra.Data;
using VELTEVEX.Business;
using DB = VELTEVEX.Models.DB;

namespace VELTEVEX.Models
{
    public static class InitialConfigDao
    {
        /// <summary>
        /// Copies only the three amounts and no row id, so a mapped object can't be traced back to
        /// its database row.
        /// </summary>
        private static InitialConfig Map(DB.InitialConfig initialConfig)
        {
            return new InitialConfig
            {
                InitialCoin = initialConfig.InitialCoin,
                InitialGem = initialConfig.InitialGem,
                InitialOrb = initialConfig.InitialOrb
            };
        }

        public static IEnumerable<InitialConfig> GetAll()
        {
            // Each row in the table yields one object, and an empty table yields none.
            return IDataAccessObjectExtensionMethods.Connection.Table<DB.InitialConfig>().ToList().Select(x => Map(x));
        }
    }
}
