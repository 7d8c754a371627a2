/*
 * Maps the player's stats between the business object and a table row, keeping one row object
 * cached so that saves go through the same instance. GetAll reads the table and caches its first
 * row, Create inserts and copies the new id back, and Save queues the cached row for the unit of
 * work's next Commit. These calls use the static connection and unit of work that are set when the
 * database opens, so the database must be open first.
 */
using VELTEVEX.Business;
using VELTEVEX.Models.DB;
using Melsatra.Data;
using System.Collections.Generic;
using System.Linq;

namespace VELTEVEX.Models
{
  public static class UserStatsDao
  {

    /// <summary>
    /// A single cached row, since the player has one set of counters. Every Map call writes onto
    /// this same object.
    /// </summary>
    private static DB.UserStats _dbObject;

    private static DB.UserStats Map(Business.UserStats userStats) {
      // The cached row is created the first time it is needed. After that, whatever id the
      // business object carries, its fields are written onto this one object.
      if(_dbObject == null)
      {
        _dbObject = new DB.UserStats();
      }
      _dbObject.UserStatsId = userStats.UserStatsId;
      _dbObject.UsedCheat = userStats.UsedCheat;
      _dbObject.EnabledGameSpeed = userStats.EnabledGameSpeed;
      _dbObject.RetryCount = userStats.RetryCount;
      _dbObject.OrbEarnCount = userStats.OrbEarnCount;
      _dbObject.OrbUseCount = userStats.OrbUseCount;
      _dbObject.OrbGachaCount = userStats.OrbGachaCount;
      _dbObject.OrbGachaRareCount = userStats.OrbGachaRareCount;
      _dbObject.GemGachaEpicCount = userStats.GemGachaEpicCount;
      _dbObject.EnemyKillCount = userStats.EnemyKillCount;
      return _dbObject;
    }
    
    private static Business.UserStats Map(DB.UserStats userStats) {
      var obj = new Business.UserStats() {
        UserStatsId = userStats.UserStatsId,
        UsedCheat = userStats.UsedCheat,
        EnabledGameSpeed = userStats.EnabledGameSpeed,
        RetryCount = userStats.RetryCount,
        OrbEarnCount = userStats.OrbEarnCount,
        OrbUseCount = userStats.OrbUseCount,
        OrbGachaCount = userStats.OrbGachaCount,
        OrbGachaRareCount = userStats.OrbGachaRareCount,
        GemGachaEpicCount = userStats.GemGachaEpicCount,
        EnemyKillCount = userStats.EnemyKillCount
      };

      return obj;
    }
    
    public static IEnumerable<Business.UserStats> GetAll() {
      var dbObjectCollection = IDataAccessObjectExtensionMethods.Connection.Table<DB.UserStats>().ToList();
      // Only the first row is cached, and with an empty table the cache is null.
      _dbObject = dbObjectCollection.FirstOrDefault();
      // Select is lazy, so each enumeration builds new business objects from the rows read here,
      // using the overload that takes a row.
      return dbObjectCollection.Select(x => Map(x));
    }
    
    public static void Create(this Business.UserStats userStats) {
      var dbObject = Map(userStats);
      dbObject.Create();
      _dbObject = dbObject;

      // Update logical id
      userStats.UserStatsId = dbObject.UserStatsId;
    }

    public static void Save(this Business.UserStats userStats) {
      var dbObject = Map(userStats);
      dbObject.Save();
    }
  }
}
