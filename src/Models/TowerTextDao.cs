/*
 * Loads every DB.TowerText row and copies it, together with its English and two Chinese text
 * columns, into a new Business.TowerText tied to a tower and a text type.
 */
using VELTEVEX.Business;
using VELTEVEX.Models.DB;
using Melsatra.Data;
using System.Collections.Generic;
using System.Linq;

namespace VELTEVEX.Models
{
  public static class TowerTextDao
  {
    private static Business.TowerText Map(DB.TowerText towerText) {
      var obj = new Business.TowerText() {
        TowerTextId = towerText.TowerTextId,
        TowerId = towerText.TowerId,
        TowerTextType = towerText.TowerTextType,
        TextEN = towerText.TextEN,
        TextZHTW = towerText.TextZHTW,
        TextZHCN = towerText.TextZHCN
      };

      return obj;
    }
    
    public static IEnumerable<Business.TowerText> GetAll() {
      // The rows are read at call time, and Map runs on each enumeration of the result.
      return IDataAccessObjectExtensionMethods.Connection.Table<DB.TowerText>().ToList().Select(x => Map(x));
    }
  }
}
