/*
 * Loads all enemy skill rows through the static connection and turns them into business EnemySkill
 * objects. The class keeps no state, so each GetAll call queries the table again.
 */
using System.Collections.Generic;
using System.Linq;
using Melsatra.Data;
using VELTEVEX.Business;
using DB = VELTEVEX.Models.DB;

namespace VELTEVEX.Models
{
    public static class EnemySkillDao
    {
        /// <summary>
        /// Copies each field without conversion; a column added to DB.EnemySkill stays out of the
        /// business object until an assignment for it is added here.
        /// </summary>
        private static EnemySkill Map(DB.EnemySkill enemySkill)
        {
            return new EnemySkill
            {
                EnemySkillId = enemySkill.EnemySkillId,
                EnemyId = enemySkill.EnemyId,
                Icon = enemySkill.Icon,
                EnemySkillType = enemySkill.EnemySkillType,
                StandbySpeed = enemySkill.StandbySpeed,
                Speed = enemySkill.Speed,
                Range = enemySkill.Range,
                Amount = enemySkill.Amount,
                ImpactRadius = enemySkill.ImpactRadius,
                Duration = enemySkill.Duration
            };
        }

        public static IEnumerable<EnemySkill> GetAll()
        {
            // The table is read once into a list, and mapping then happens per enumeration.
            return IDataAccessObjectExtensionMethods.Connection.Table<DB.EnemySkill>().ToList().Select(x => Map(x));
        }
    }
}
