/*
 * Persists the single user-data record, translating between Business.UserData and DB.UserData.
 * Unlike the other user DAOs, it caches one DB object rather than a dictionary. GetAll stores the
 * first loaded row, and every write maps onto that same instance whatever UserId the business
 * object carries. If the table is empty, or GetAll was never called, the first write builds a new
 * DB object, which then becomes the cached one.
 */
using VELTEVEX.Business;
using VELTEVEX.Models.DB;
using Melsatra.Data;
using System.Collections.Generic;
using System.Linq;

namespace VELTEVEX.Models
{
  public static class UserDataDao
  {

    /// <summary>
    /// This is null until GetAll finds a row or Map creates one.
    /// </summary>
    private static DB.UserData _dbObject;

    private static DB.UserData Map(Business.UserData userData) {
      // The object is created only on first need, and every later call reuses it.
      if(_dbObject == null)
      {
        _dbObject = new DB.UserData();
      }
      // Every field, including UserId, overwrites the one cached object, so two different
      // Business.UserData instances map to the same DB object.
      _dbObject.UserId = userData.UserId;
      _dbObject.CurrentMapId = userData.CurrentMapId;
      _dbObject.UserCoin = userData.UserCoin;
      _dbObject.UserGem = userData.UserGem;
      _dbObject.UserOrb = userData.UserOrb;
      _dbObject.CurrentWave = userData.CurrentWave;
      _dbObject.ActionType = userData.ActionType;
      _dbObject.NextBonusmanWave = userData.NextBonusmanWave;
      _dbObject.RetryCount = userData.RetryCount;
      _dbObject.FreeRetryRemainTime = userData.FreeRetryRemainTime;
      _dbObject.Inited = userData.Inited;
      _dbObject.LaunchTime = userData.LaunchTime;
      _dbObject.LaunchVersion = userData.LaunchVersion;
      _dbObject.GameTime = userData.GameTime;
      _dbObject.SignOutTime = userData.SignOutTime;
      return _dbObject;
    }
    
    private static Business.UserData Map(DB.UserData userData) {
      var obj = new Business.UserData() {
        UserId = userData.UserId,
        CurrentMapId = userData.CurrentMapId,
        UserCoin = userData.UserCoin,
        UserGem = userData.UserGem,
        UserOrb = userData.UserOrb,
        CurrentWave = userData.CurrentWave,
        ActionType = userData.ActionType,
        NextBonusmanWave = userData.NextBonusmanWave,
        RetryCount = userData.RetryCount,
        FreeRetryRemainTime = userData.FreeRetryRemainTime,
        Inited = userData.Inited,
        LaunchTime = userData.LaunchTime,
        LaunchVersion = userData.LaunchVersion,
        GameTime = userData.GameTime,
        SignOutTime = userData.SignOutTime
      };

      return obj;
    }
    
    public static IEnumerable<Business.UserData> GetAll() {
      var dbObjectCollection = IDataAccessObjectExtensionMethods.Connection.Table<DB.UserData>().ToList();
      // FirstOrDefault gives null on an empty table, which lets the next Map create a fresh
      // object. Any extra rows are returned but not cached.
      _dbObject = dbObjectCollection.FirstOrDefault();
      return dbObjectCollection.Select(x => Map(x));
    }
    
    public static void Create(this Business.UserData userData) {
      var dbObject = Map(userData);
      dbObject.Create();
      _dbObject = dbObject;

      // Update logical id
      userData.UserId = dbObject.UserId;
    }

    public static void Save(this Business.UserData userData) {
      var dbObject = Map(userData);
      dbObject.Save();
    }
    
    public static void Remove(this Business.UserData userData) {
      var dbObject = Map(userData);
      dbObject.Remove();
    }
  }
}
