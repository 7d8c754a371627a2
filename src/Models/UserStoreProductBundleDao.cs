/*
 * Converts store bundle state between business objects and table rows, caching the loaded rows by
 * their id. GetAll reads the whole table and rebuilds the cache, and Create inserts a row and adds
 * it to the cache. Save fills the cached row with the business values and queues it for the next
 * unit-of-work Commit, which writes it as an UPDATE. Reads and inserts go straight to the
 * connection.
 */
using VELTEVEX.Business;
using VELTEVEX.Models.DB;
using Melsatra.Data;
using System.Collections.Generic;
using System.Linq;

namespace VELTEVEX.Models
{
  public static class UserStoreProductBundleDao
  {

    /// <summary>
    /// Holds the rows known to this class by id, so that Save acts on the loaded row
    /// object. It is empty until GetAll or Create runs.
    /// </summary>
    private static Dictionary<int, DB.UserStoreProductBundle> _dbObjectDictionary = new Dictionary<int, DB.UserStoreProductBundle>();

    private static DB.UserStoreProductBundle Map(Business.UserStoreProductBundle userStoreProductBundle) {
      // For a cached id the loaded row object is reused, so repeated Saves pass the same instance
      // to the unit of work. An unknown id, such as 0, gets a fresh object outside the cache.
      var obj = _dbObjectDictionary.ContainsKey(userStoreProductBundle.UserStoreProductBundleId) ? _dbObjectDictionary[userStoreProductBundle.UserStoreProductBundleId] : new DB.UserStoreProductBundle();

      obj.UserStoreProductBundleId = userStoreProductBundle.UserStoreProductBundleId;
      obj.StoreProductId = userStoreProductBundle.StoreProductId;
      obj.RemainTime = userStoreProductBundle.RemainTime;
      obj.Purchased = userStoreProductBundle.Purchased;
      return obj;
    }
    
    private static Business.UserStoreProductBundle Map(DB.UserStoreProductBundle userStoreProductBundle) {
      var obj = new Business.UserStoreProductBundle() {
        UserStoreProductBundleId = userStoreProductBundle.UserStoreProductBundleId,
        StoreProductId = userStoreProductBundle.StoreProductId,
        RemainTime = userStoreProductBundle.RemainTime,
        Purchased = userStoreProductBundle.Purchased
      };

      return obj;
    }
    
    public static IEnumerable<Business.UserStoreProductBundle> GetAll() {
      var dbObjectCollection = IDataAccessObjectExtensionMethods.Connection.Table<DB.UserStoreProductBundle>().ToList();
      // ToDictionary throws ArgumentException on a repeated id. The old cache is replaced, not
      // merged.
      _dbObjectDictionary = dbObjectCollection.ToDictionary(x => x.UserStoreProductBundleId);
      return dbObjectCollection.Select(x => Map(x));
    }
    
    public static void Create(this Business.UserStoreProductBundle userStoreProductBundle) {
      var dbObject = Map(userStoreProductBundle);
      dbObject.Create();
      _dbObjectDictionary.Add(dbObject.UserStoreProductBundleId, dbObject);

      // Update logical id
      userStoreProductBundle.UserStoreProductBundleId = dbObject.UserStoreProductBundleId;
    }

    public static void Save(this Business.UserStoreProductBundle userStoreProductBundle) {
      var dbObject = Map(userStoreProductBundle);
      dbObject.Save();
    }
  }
}
