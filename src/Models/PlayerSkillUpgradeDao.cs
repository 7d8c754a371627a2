/*
 * Reads the per-level upgrade table for player skills and maps each row to a business
 * PlayerSkillUpgrade. Each row ties a skill id and a level to an upgrade price and its effect
 * values.
 */
using System.Collections.Generic;
using System.Linq;
using Melsatra.Data;
using VELTEVEX.Business;
using DB = VELTEVEX.Models.DB;

namespace VELTEVEX.Models
{
    public static class PlayerSkillUpgradeDao
    {
        /// <summary>
        /// Copies nine fields unchanged and keeps one object per level, so grouping by
        /// PlayerSkillId and picking a level is the caller's job.
        /// </summary>
        private static PlayerSkillUpgrade Map(DB.PlayerSkillUpgrade playerSkillUpgrade)
        {
            return new PlayerSkillUpgrade
            {
                PlayerSkillUpgradeId = playerSkillUpgrade.PlayerSkillUpgradeId,
                PlayerSkillId = playerSkillUpgrade.PlayerSkillId,
                Level = playerSkillUpgrade.Level,
                UpgradeCurrencyType = playerSkillUpgrade.UpgradeCurrencyType,
                UpgradeCurrencyAmount = playerSkillUpgrade.UpgradeCurrencyAmount,
                Amount = playerSkillUpgrade.Amount,
                Radius = playerSkillUpgrade.Radius,
                Duration = playerSkillUpgrade.Duration,
                CooldownTime = playerSkillUpgrade.CooldownTime
            };
        }

        public static IEnumerable<PlayerSkillUpgrade> GetAll()
        {
            return IDataAccessObjectExtensionMethods.Connection.Table<DB.PlayerSkillUpgrade>().ToList().Select(x => Map(x));
        }
    }
}
