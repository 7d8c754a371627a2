/*
 * Fetches all DB.TowerGachaSequence rows and maps each one to a Business.TowerGachaSequence that
 * holds its id, sequence number and tower id, so callers never handle table types.
 */
using VELTEVEX.Business;
using VELTEVEX.Models.DB;
using Melsatra.Data;
using System.Collections.Generic;
using System.Linq;

namespace VELTEVEX.Models
{
  public static class TowerGachaSequenceDao
  {
    private static Business.TowerGachaSequence Map(DB.TowerGachaSequence towerGachaSequence) {
      var obj = new Business.TowerGachaSequence() {
        TowerGachaSequenceId = towerGachaSequence.TowerGachaSequenceId,
        Sequence = towerGachaSequence.Sequence,
        TowerId = towerGachaSequence.TowerId
      };

      return obj;
    }
    
    public static IEnumerable<Business.TowerGachaSequence> GetAll() {
      // The table is read when GetAll is called, and each row is mapped only as the result is
      // enumerated.
      return IDataAccessObjectExtensionMethods.Connection.Table<DB.TowerGachaSequence>().ToList().Select(x => Map(x));
    }
  }
}
