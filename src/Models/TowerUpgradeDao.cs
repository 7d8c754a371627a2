/*
 * Reads the whole DB.TowerUpgrade table and maps each row to a Business.TowerUpgrade, copying its
 * growth type, level, stat values and upgrade cost without change. No writes or caching happen
 * here.
 */
using VELTEVEX.Business;
using VELTEVEX.Models.DB;
using Melsatra.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELTEVEX.Models
{

  public static class TowerUpgradeDao
  {
    private static Business.TowerUpgrade Map(DB.TowerUpgrade towerUpgrade) {
      var obj = new Business.TowerUpgrade() {
        TowerUpgradeId = towerUpgrade.TowerUpgradeId,
GrowthType = towerUpgrade.GrowthType,
Level = towerUpgrade.Level,
        Attack = towerUpgrade.Attack,
        Speed = towerUpgrade.Speed,
        Range = towerUpgrade.Range,
        ImpactRadius = towerUpgrade.ImpactRadius,
        CriticalChance = towerUpgrade.CriticalChance,
        UpgradeCurrencyType = towerUpgrade.UpgradeCurrencyType,
        UpgradeCurrencyAmount = towerUpgrade.UpgradeCurrencyAmount
      };

      return obj;
    }
    
    public static IEnumerable<Business.TowerUpgrade> GetAll() {
      // ToList runs the query immediately while Select is deferred, so enumerating the result
      // twice produces two separate sets of objects.
      return IDataAccessObjectExtensionMethods.Connection.Table<DB.TowerUpgrade>().ToList().Select(x => Map(x));
    }
  }
}
