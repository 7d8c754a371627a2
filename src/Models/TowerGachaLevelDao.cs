/*
 * Reads every DB.TowerGachaLevel row through the shared connection and copies each into a new
 * Business.TowerGachaLevel, passing the level, piece count and multiplier values through
 * unchanged. Nothing is written back or cached.
 */
using VELTEVEX.Business;
using VELTEVEX.Models.DB;
using Melsatra.Data;
using System.Collections.Generic;
using System.Linq;

namespace VELTEVEX.Models
{
  public static class TowerGachaLevelDao
  {
    private static Business.TowerGachaLevel Map(DB.TowerGachaLevel towerGachaLevel) {
      var obj = new Business.TowerGachaLevel() {
        TowerGachaLevelId = towerGachaLevel.TowerGachaLevelId,
        Rarity = towerGachaLevel.Rarity,
        Level = towerGachaLevel.Level,
        PieceCount = towerGachaLevel.PieceCount,
        NormalMultiplier = towerGachaLevel.NormalMultiplier,
        BuffMultiplier = towerGachaLevel.BuffMultiplier,
        SpecialMultiplier = towerGachaLevel.SpecialMultiplier
      };

      return obj;
    }
    
    public static IEnumerable<Business.TowerGachaLevel> GetAll() {
      // ToList fetches the rows eagerly, but Select is deferred, so enumerating the result twice
      // maps twice and yields two sets of separate objects.
      return IDataAccessObjectExtensionMethods.Connection.Table<DB.TowerGachaLevel>().ToList().Select(x => Map(x));
    }
  }
}
