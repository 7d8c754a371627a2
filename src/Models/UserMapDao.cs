/*
 * Reads and writes per-map progress, converting between Business.UserMap and DB.UserMap keyed by
 * MapId. GetAll fills a static dictionary of the loaded DB rows. Map looks a map up there, so Save
 * and Remove reach the same instance that was read, and an unknown MapId gets a fresh DB object.
 */
using VELTEVEX.Business;
using VELTEVEX.Models.DB;
using Melsatra.Data;
using System.Collections.Generic;
using System.Linq;

namespace VELTEVEX.Models
{
  public static class UserMapDao
  {

    private static Dictionary<int, DB.UserMap> _dbObjectDictionary = new Dictionary<int, DB.UserMap>();

    private static DB.UserMap Map(Business.UserMap userMap) {
      // The wave record and completion count are copied onto the cached instance in place, so the
      // dictionary reflects the latest values passed in.
      var obj = _dbObjectDictionary.ContainsKey(userMap.MapId) ? _dbObjectDictionary[userMap.MapId] : new DB.UserMap();

      obj.MapId = userMap.MapId;
      obj.WaveRecord = userMap.WaveRecord;
      obj.CompleteCount = userMap.CompleteCount;
      return obj;
    }
    
    private static Business.UserMap Map(DB.UserMap userMap) {
      var obj = new Business.UserMap() {
        MapId = userMap.MapId,
        WaveRecord = userMap.WaveRecord,
        CompleteCount = userMap.CompleteCount
      };

      return obj;
    }
    
    public static IEnumerable<Business.UserMap> GetAll() {
      var dbObjectCollection = IDataAccessObjectExtensionMethods.Connection.Table<DB.UserMap>().ToList();
      _dbObjectDictionary = dbObjectCollection.ToDictionary(x => x.MapId);
      return dbObjectCollection.Select(x => Map(x));
    }
    
    public static void Create(this Business.UserMap userMap) {
      var dbObject = Map(userMap);
      dbObject.Create();
      // This runs after dbObject.Create(), keyed by the MapId the object then holds. A MapId
      // already cached makes Add throw.
      _dbObjectDictionary.Add(dbObject.MapId, dbObject);

      // Update logical id
      userMap.MapId = dbObject.MapId;
    }

    public static void Save(this Business.UserMap userMap) {
      var dbObject = Map(userMap);
      dbObject.Save();
    }
    
    public static void Remove(this Business.UserMap userMap) {
      var dbObject = Map(userMap);
      dbObject.Remove();
    }
  }
}
