/*
 * Loads every player skill row, including its display order, unlock wave and disabled flag, and
 * maps it to a business PlayerSkill.
 */
using System.Collections.Generic;
using System.Linq;
using Melsatra.Data;
using VELTEVEX.Business;
using DB = VELTEVEX.Models.DB;

namespace VELTEVEX.Models
{
    public static class PlayerSkillDao
    {
        private static PlayerSkill Map(DB.PlayerSkill playerSkill)
        {
            return new PlayerSkill
            {
                PlayerSkillId = playerSkill.PlayerSkillId,
                Order = playerSkill.Order,
                Icon = playerSkill.Icon,
                PlayerSkillType = playerSkill.PlayerSkillType,
                UnlockWave = playerSkill.UnlockWave,
                Disabled = playerSkill.Disabled
            };
        }

        public static IEnumerable<PlayerSkill> GetAll()
        {
            // Nothing filters on Disabled or UnlockWave or sorts by Order, so disabled skills come
            // back too and ordering is the caller's job.
            return IDataAccessObjectExtensionMethods.Connection.Table<DB.PlayerSkill>().ToList().Select(x => Map(x));
        }
    }
}
