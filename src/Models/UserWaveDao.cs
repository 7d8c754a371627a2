/*
 * Stores per-map wave progress: business objects are converted to and from table rows, and the
 * rows loaded or created here are cached by id. Save maps onto the cached row and registers it
 * with the unit of work, so the values reach the file only on the next Commit, while Create writes
 * its row at once.
 */
using VELTEVEX.Business;
using VELTEVEX.Models.DB;
using Melsatra.Data;
using System.Collections.Generic;
using System.Linq;

namespace VELTEVEX.Models
{
  public static class UserWaveDao
  {

    /// <summary>
    /// Holds the rows known to this class by id, so that Save acts on the loaded row
    /// object. It is empty until GetAll or Create runs.
    /// </summary>
    private static Dictionary<int, DB.UserWave> _dbObjectDictionary = new Dictionary<int, DB.UserWave>();

    private static DB.UserWave Map(Business.UserWave userWave) {
      var obj = _dbObjectDictionary.ContainsKey(userWave.UserWaveId) ? _dbObjectDictionary[userWave.UserWaveId] : new DB.UserWave();

      obj.UserWaveId = userWave.UserWaveId;
      obj.MapId = userWave.MapId;
      obj.Wave = userWave.Wave;
      obj.CompleteCount = userWave.CompleteCount;
      obj.HeroEnemyCollectCount = userWave.HeroEnemyCollectCount;
      obj.SpecialEnemyCollectCount = userWave.SpecialEnemyCollectCount;
      return obj;
    }
    
    /// <summary>
    /// Builds a separate business object, so changing it leaves the cached row untouched until Save
    /// maps it back.
    /// </summary>
    private static Business.UserWave Map(DB.UserWave userWave) {
      var obj = new Business.UserWave() {
        UserWaveId = userWave.UserWaveId,
        MapId = userWave.MapId,
        Wave = userWave.Wave,
        CompleteCount = userWave.CompleteCount,
        HeroEnemyCollectCount = userWave.HeroEnemyCollectCount,
        SpecialEnemyCollectCount = userWave.SpecialEnemyCollectCount
      };

      return obj;
    }
    
    public static IEnumerable<Business.UserWave> GetAll() {
      var dbObjectCollection = IDataAccessObjectExtensionMethods.Connection.Table<DB.UserWave>().ToList();
      _dbObjectDictionary = dbObjectCollection.ToDictionary(x => x.UserWaveId);
      // ToList has already read the rows; only the business objects are built lazily, and anew on
      // each enumeration.
      return dbObjectCollection.Select(x => Map(x));
    }
    
    public static void Create(this Business.UserWave userWave) {
      var dbObject = Map(userWave);
      dbObject.Create();
      _dbObjectDictionary.Add(dbObject.UserWaveId, dbObject);

      // Update logical id
      userWave.UserWaveId = dbObject.UserWaveId;
    }

    public static void Save(this Business.UserWave userWave) {
      var dbObject = Map(userWave);
      dbObject.Save();
    }
  }
}
