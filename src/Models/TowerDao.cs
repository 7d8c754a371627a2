/*
 * Loads the full DB.Tower table and turns each row into a new Business.Tower by copying its fields
 * across. The class only reads, and it keeps nothing between calls.
 */
using VELTEVEX.Business;
using VELTEVEX.Models.DB;
using Melsatra.Data;
using System.Collections.Generic;
using System.Linq;

namespace VELTEVEX.Models
{
  public static class TowerDao
  {
    private static Business.Tower Map(DB.Tower tower) {
      var obj = new Business.Tower() {
        TowerId = tower.TowerId,
        TowerType = tower.TowerType,
        GachaLevelBonusType = tower.GachaLevelBonusType,
GrowthType = tower.GrowthType,
        Rarity = tower.Rarity,
        GachaWeight = tower.GachaWeight
      };

      return obj;
    }
    
    public static IEnumerable<Business.Tower> GetAll() {
      // ToList runs the query at call time, but Select is deferred, so Map runs again each time
      // the result is enumerated.
      return IDataAccessObjectExtensionMethods.Connection.Table<DB.Tower>().ToList().Select(x => Map(x));
    }
  }
}
