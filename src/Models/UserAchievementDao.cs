/*
 * Reads, creates, saves and removes user achievement rows, translating between
 * Business.UserAchievement and DB.UserAchievement. GetAll caches the loaded DB rows by id. Later
 * writes look in that cache, so they act on the same DB instance that was read. Without a prior
 * GetAll, Map builds a new DB object even for an id that already exists in the table.
 */
using VELTEVEX.Business;
using VELTEVEX.Models.DB;
using Melsatra.Data;
using System.Collections.Generic;
using System.Linq;

namespace VELTEVEX.Models
{
  public static class UserAchievementDao
  {

    /// <summary>
    /// This dictionary is static and shared by every call, and GetAll replaces it wholesale.
    /// </summary>
    private static Dictionary<int, DB.UserAchievement> _dbObjectDictionary = new Dictionary<int, DB.UserAchievement>();

    private static DB.UserAchievement Map(Business.UserAchievement userAchievement) {
      // The fields are copied onto the cached instance in place, so the cache holds whatever
      // values were passed in last.
      var obj = _dbObjectDictionary.ContainsKey(userAchievement.UserAchievementId) ? _dbObjectDictionary[userAchievement.UserAchievementId] : new DB.UserAchievement();

      obj.UserAchievementId = userAchievement.UserAchievementId;
      obj.AchievementId = userAchievement.AchievementId;
      obj.Amount = userAchievement.Amount;
      return obj;
    }
    
    private static Business.UserAchievement Map(DB.UserAchievement userAchievement) {
      var obj = new Business.UserAchievement() {
        UserAchievementId = userAchievement.UserAchievementId,
        AchievementId = userAchievement.AchievementId,
        Amount = userAchievement.Amount
      };

      return obj;
    }
    
    public static IEnumerable<Business.UserAchievement> GetAll() {
      var dbObjectCollection = IDataAccessObjectExtensionMethods.Connection.Table<DB.UserAchievement>().ToList();
      // ToDictionary throws if two rows share a UserAchievementId.
      _dbObjectDictionary = dbObjectCollection.ToDictionary(x => x.UserAchievementId);
      return dbObjectCollection.Select(x => Map(x));
    }
    
    public static void Create(this Business.UserAchievement userAchievement) {
      var dbObject = Map(userAchievement);
      dbObject.Create();
      // The key is read after dbObject.Create(), so whatever id that call leaves on the object is
      // the one cached. Add throws if that id is already present.
      _dbObjectDictionary.Add(dbObject.UserAchievementId, dbObject);

      // Update logical id
      userAchievement.UserAchievementId = dbObject.UserAchievementId;
    }

    public static void Save(this Business.UserAchievement userAchievement) {
      var dbObject = Map(userAchievement);
      dbObject.Save();
    }
    
    public static void Remove(this Business.UserAchievement userAchievement) {
      var dbObject = Map(userAchievement);
      dbObject.Remove();
    }
  }
}
