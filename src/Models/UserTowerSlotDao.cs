/*
 * Keeps tower slot rows in step with business objects: rows read by GetAll or added by Create are
 * cached by their id, and Save copies the business values onto the cached row and registers it for
 * the next Commit. Until that Commit the change exists only in memory, and closing the database
 * drops it.
 */
using VELTEVEX.Business;
using VELTEVEX.Models.DB;
using Melsatra.Data;
using System.Collections.Generic;
using System.Linq;

namespace VELTEVEX.Models
{
  public static class UserTowerSlotDao
  {

    /// <summary>
    /// Holds the rows known to this class by id, so that Save acts on the loaded row
    /// object. It is empty until GetAll or Create runs.
    /// </summary>
    private static Dictionary<int, DB.UserTowerSlot> _dbObjectDictionary = new Dictionary<int, DB.UserTowerSlot>();

    private static DB.UserTowerSlot Map(Business.UserTowerSlot userTowerSlot) {
      var obj = _dbObjectDictionary.ContainsKey(userTowerSlot.UserTowerSlotId) ? _dbObjectDictionary[userTowerSlot.UserTowerSlotId] : new DB.UserTowerSlot();

      obj.UserTowerSlotId = userTowerSlot.UserTowerSlotId;
      obj.Slot = userTowerSlot.Slot;
      obj.TowerId = userTowerSlot.TowerId;
      obj.Unlocked = userTowerSlot.Unlocked;
      return obj;
    }
    
    private static Business.UserTowerSlot Map(DB.UserTowerSlot userTowerSlot) {
      var obj = new Business.UserTowerSlot() {
        UserTowerSlotId = userTowerSlot.UserTowerSlotId,
        Slot = userTowerSlot.Slot,
        TowerId = userTowerSlot.TowerId,
        Unlocked = userTowerSlot.Unlocked
      };

      return obj;
    }
    
    public static IEnumerable<Business.UserTowerSlot> GetAll() {
      var dbObjectCollection = IDataAccessObjectExtensionMethods.Connection.Table<DB.UserTowerSlot>().ToList();
      _dbObjectDictionary = dbObjectCollection.ToDictionary(x => x.UserTowerSlotId);
      return dbObjectCollection.Select(x => Map(x));
    }
    
    public static void Create(this Business.UserTowerSlot userTowerSlot) {
      var dbObject = Map(userTowerSlot);
      // The insert happens at once, without waiting for Commit. The cache entry and the id copied
      // back both use the key the row holds after the insert, and Add throws if that id is already
      // cached.
      dbObject.Create();
      _dbObjectDictionary.Add(dbObject.UserTowerSlotId, dbObject);

      // Update logical id
      userTowerSlot.UserTowerSlotId = dbObject.UserTowerSlotId;
    }

    public static void Save(this Business.UserTowerSlot userTowerSlot) {
      var dbObject = Map(userTowerSlot);
      dbObject.Save();
    }
  }
}
