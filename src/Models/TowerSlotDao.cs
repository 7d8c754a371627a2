/*
 * Reads all DB.TowerSlot rows and maps each to a Business.TowerSlot that carries its id, slot and
 * unlock order.
 */
using VELTEVEX.Business;
using VELTEVEX.Models.DB;
using Melsatra.Data;
using System.Collections.Generic;
using System.Linq;

namespace VELTEVEX.Models
{
  public static class TowerSlotDao
  {
    private static Business.TowerSlot Map(DB.TowerSlot towerSlot) {
      var obj = new Business.TowerSlot() {
        TowerSlotId = towerSlot.TowerSlotId,
        Slot = towerSlot.Slot,
        UnlockOrder = towerSlot.UnlockOrder
      };

      return obj;
    }
    
    public static IEnumerable<Business.TowerSlot> GetAll() {
      // ToList fixes the rows at call time, and Select maps them lazily.
      return IDataAccessObjectExtensionMethods.Connection.Table<DB.TowerSlot>().ToList().Select(x => Map(x));
    }
  }
}
