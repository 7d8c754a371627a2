/*
 * Reads the database's wave-config rows through the static connection and copies each row's six
 * fields into a business WaveConfig.
 */
using System.Collections.Generic;
using System.Linq;
using Melsatra.Data;
using VELTEVEX.Business;
using DB = VELTEVEX.Models.DB;

namespace VELTEVEX.Models
{
    /// <summary>
    /// Loads the configuration of every wave of every map.
    /// </summary>
    public static class WaveConfigDao
    {
        private static WaveConfig Map(DB.WaveConfig waveConfig)
        {
            return new WaveConfig
            {
                WaveConfigId = waveConfig.WaveConfigId,
                MapId = waveConfig.MapId,
                Wave = waveConfig.Wave,
                SalesmanAppear = waveConfig.SalesmanAppear,
                EnemySequence = waveConfig.EnemySequence,
                FirstClearEarnOrb = waveConfig.FirstClearEarnOrb
            };
        }

        public static IEnumerable<WaveConfig> GetAll()
        {
            // ToList reads the whole table when GetAll is called; Select then maps lazily, so each
            // enumeration of the result builds new WaveConfig objects.
            return IDataAccessObjectExtensionMethods.Connection.Table<DB.WaveConfig>().ToList().Select(x => Map(x));
        }
    }
}
