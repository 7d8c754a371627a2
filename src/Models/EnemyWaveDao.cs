/*
 * Loads the per-map, per-wave enemy definitions, covering stats, movement, summoning and drops,
 * and maps each row to a business EnemyWave. GetAll reads the whole table in one query, and Map
 * does the per-row conversion.
 */
using System.Collections.Generic;
using System.Linq;
using Melsatra.Data;
using VELTEVEX.Business;
using DB = VELTEVEX.Models.DB;

namespace VELTEVEX.Models
{
    public static class EnemyWaveDao
    {
        /// <summary>
        /// Copies eighteen fields one to one with no scaling or validation, so stats and drop
        /// chances reach callers exactly as stored.
        /// </summary>
        private static EnemyWave Map(DB.EnemyWave enemyWave)
        {
            return new EnemyWave
            {
                EnemyWaveId = enemyWave.EnemyWaveId,
                MapId = enemyWave.MapId,
                Wave = enemyWave.Wave,
                EnemyType = enemyWave.EnemyType,
                EnemyId = enemyWave.EnemyId,
                SummonerId = enemyWave.SummonerId,
                SummonWeight = enemyWave.SummonWeight,
                Health = enemyWave.Health,
                Defence = enemyWave.Defence,
                Attack = enemyWave.Attack,
                Speed = enemyWave.Speed,
                Range = enemyWave.Range,
                MovementSpeed = enemyWave.MovementSpeed,
                HeroActionType = enemyWave.HeroActionType,
                CoinDropAmount = enemyWave.CoinDropAmount,
                OrbDropChance = enemyWave.OrbDropChance,
                OrbDropAmount = enemyWave.OrbDropAmount,
                GemDropChance = enemyWave.GemDropChance
            };
        }

        public static IEnumerable<EnemyWave> GetAll()
        {
            // ToList reads the table once, but the Select is deferred, so iterating the result
            // twice builds two separate sets of EnemyWave objects from that one read.
            return IDataAccessObjectExtensionMethods.Connection.Table<DB.EnemyWave>().ToList().Select(x => Map(x));
        }
    }
}
