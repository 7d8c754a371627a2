/*
 * Loads and writes obstacle state per slot, translating between Business.UserObstacle and
 * DB.UserObstacle. GetAll caches the DB rows by UserObstacleId. Map reuses a cached row when the
 * id is known and otherwise builds a new one, so writes after GetAll touch the loaded instance
 * rather than a copy.
 */
using VELTEVEX.Business;
using VELTEVEX.Models.DB;
using Melsatra.Data;
using System.Collections.Generic;
using System.Linq;

namespace VELTEVEX.Models
{
  public static class UserObstacleDao
  {

    /// <summary>
    /// This dictionary is static and shared, and it is replaced by each GetAll. ToDictionary throws
    /// there if two rows share a UserObstacleId.
    /// </summary>
    private static Dictionary<int, DB.UserObstacle> _dbObjectDictionary = new Dictionary<int, DB.UserObstacle>();

    private static DB.UserObstacle Map(Business.UserObstacle userObstacle) {
      // For a cached id, the slot and health overwrite that instance in place. For example, a
      // Business.UserObstacle with id 3 updates the object GetAll loaded for id 3.
      var obj = _dbObjectDictionary.ContainsKey(userObstacle.UserObstacleId) ? _dbObjectDictionary[userObstacle.UserObstacleId] : new DB.UserObstacle();

      obj.UserObstacleId = userObstacle.UserObstacleId;
      obj.Slot = userObstacle.Slot;
      obj.Health = userObstacle.Health;
      return obj;
    }
    
    private static Business.UserObstacle Map(DB.UserObstacle userObstacle) {
      var obj = new Business.UserObstacle() {
        UserObstacleId = userObstacle.UserObstacleId,
        Slot = userObstacle.Slot,
        Health = userObstacle.Health
      };

      return obj;
    }
    
    public static IEnumerable<Business.UserObstacle> GetAll() {
      var dbObjectCollection = IDataAccessObjectExtensionMethods.Connection.Table<DB.UserObstacle>().ToList();
      _dbObjectDictionary = dbObjectCollection.ToDictionary(x => x.UserObstacleId);
      return dbObjectCollection.Select(x => Map(x));
    }
    
    public static void Create(this Business.UserObstacle userObstacle) {
      var dbObject = Map(userObstacle);
      dbObject.Create();
      // The key is taken after dbObject.Create(), so the cache uses the id the object holds after
      // that call. An id already present makes Add throw.
      _dbObjectDictionary.Add(dbObject.UserObstacleId, dbObject);

      // Update logical id
      userObstacle.UserObstacleId = dbObject.UserObstacleId;
    }

    public static void Save(this Business.UserObstacle userObstacle) {
      var dbObject = Map(userObstacle);
      dbObject.Save();
    }
    
    public static void Remove(this Business.UserObstacle userObstacle) {
      var dbObject = Map(userObstacle);
      dbObject.Remove();
    }
  }
}
