/*
 * Reads the key-value settings table and maps every row to a business GeneralConfig holding its
 * id, key and value.
 */
using System.Collections.Generic;
using System.Linq;
using Melsatra.Data;
using VELTEVEX.Business;
using DB = VELTEVEX.Models.DB;

namespace VELTEVEX.Models
{
    public static class GeneralConfigDao
    {
        private static GeneralConfig Map(DB.GeneralConfig generalConfig)
        {
            // Value is a float; callers cast it for integer settings.
            return new GeneralConfig
            {
                GeneralConfigId = generalConfig.GeneralConfigId,
                Key = generalConfig.Key,
                Value = generalConfig.Value
            };
        }

        public static IEnumerable<GeneralConfig> GetAll()
        {
            // Returns every row with no filtering by Key. Finding a setting, and handling a
            // missing or repeated key, is up to the caller.
            return IDataAccessObjectExtensionMethods.Connection.Table<DB.GeneralConfig>().ToList().Select(x => Map(x));
        }
    }
}
