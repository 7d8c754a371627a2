/*
 * Loads and writes the player's per-enemy unlock state, converting between Business.UserEnemy and
 * DB.UserEnemy. Rows are keyed by EnemyId itself. GetAll caches them in a dictionary by that key,
 * and Map reuses the cached DB object for a known enemy, so Save and Remove act on the loaded
 * instance.
 */
using VELTEVEX.Business;
using VELTEVEX.Models.DB;
using Melsatra.Data;
using System.Collections.Generic;
using System.Linq;

namespace VELTEVEX.Models
{
  public static class UserEnemyDao
  {

    /// <summary>
    /// GetAll rebuilds this dictionary, and its ToDictionary call throws if two rows share an
    /// EnemyId.
    /// </summary>
    private static Dictionary<int, DB.UserEnemy> _dbObjectDictionary = new Dictionary<int, DB.UserEnemy>();

    private static DB.UserEnemy Map(Business.UserEnemy userEnemy) {
      var obj = _dbObjectDictionary.ContainsKey(userEnemy.EnemyId) ? _dbObjectDictionary[userEnemy.EnemyId] : new DB.UserEnemy();

      obj.EnemyId = userEnemy.EnemyId;
      obj.IsUnlocked = userEnemy.IsUnlocked;
      obj.IsNew = userEnemy.IsNew;
      return obj;
    }
    
    private static Business.UserEnemy Map(DB.UserEnemy userEnemy) {
      var obj = new Business.UserEnemy() {
        EnemyId = userEnemy.EnemyId,
        IsUnlocked = userEnemy.IsUnlocked,
        IsNew = userEnemy.IsNew
      };

      return obj;
    }
    
    public static IEnumerable<Business.UserEnemy> GetAll() {
      var dbObjectCollection = IDataAccessObjectExtensionMethods.Connection.Table<DB.UserEnemy>().ToList();
      _dbObjectDictionary = dbObjectCollection.ToDictionary(x => x.EnemyId);
      return dbObjectCollection.Select(x => Map(x));
    }
    
    public static void Create(this Business.UserEnemy userEnemy) {
      var dbObject = Map(userEnemy);
      dbObject.Create();
      // Add runs after dbObject.Create(), so for an EnemyId that is already cached the DB call
      // still happens and Add then throws.
      _dbObjectDictionary.Add(dbObject.EnemyId, dbObject);

      // Update logical id
      userEnemy.EnemyId = dbObject.EnemyId;
    }

    public static void Save(this Business.UserEnemy userEnemy) {
      var dbObject = Map(userEnemy);
      dbObject.Save();
    }
    
    public static void Remove(this Business.UserEnemy userEnemy) {
      var dbObject = Map(userEnemy);
      dbObject.Remove();
    }
  }
}
