using VELTEVEX.Business;
using VELTEVEX.Models.DB;
using Melsatra.Data;
using System.Collections.Generic;
using System.Linq;

namespace VELTEVEX.Models
{
  public static class UserTowerDao
  {

    /// <summary>
    /// The rows are keyed by TowerId, so each tower has one row of owned state.
    /// </summary>
    private static Dictionary<int, DB.UserTower> _dbObjectDictionary = new Dictionary<int, DB.UserTower>();

    private static DB.UserTower Map(Business.UserTower userTower) {
      // A TowerId that is not in the dictionary gets a new row object that is not stored here.
      var obj = _dbObjectDictionary.ContainsKey(userTower.TowerId) ? _dbObjectDictionary[userTower.TowerId] : new DB.UserTower();

      obj.TowerId = userTower.TowerId;
      obj.Level = userTower.Level;
      obj.GachaLevel = userTower.GachaLevel;
      obj.PieceCount = userTower.PieceCount;
      obj.IsNew = userTower.IsNew;
      return obj;
    }
    
    private static Business.UserTower Map(DB.UserTower userTower) {
      var obj = new Business.UserTower() {
        TowerId = userTower.TowerId,
        Level = userTower.Level,
        GachaLevel = userTower.GachaLevel,
        PieceCount = userTower.PieceCount,
        IsNew = userTower.IsNew
      };

      return obj;
    }
    
    public static IEnumerable<Business.UserTower> GetAll() {
      var dbObjectCollection = IDataAccessObjectExtensionMethods.Connection.Table<DB.UserTower>().ToList();
      // The dictionary is rebuilt from the table, and a repeated TowerId makes ToDictionary throw.
      _dbObjectDictionary = dbObjectCollection.ToDictionary(x => x.TowerId);
      return dbObjectCollection.Select(x => Map(x));
    }
    
    public static void Create(this Business.UserTower userTower) {
      var dbObject = Map(userTower);
      dbObject.Create();
      // Add throws if this TowerId was already loaded or created.
      _dbObjectDictionary.Add(dbObject.TowerId, dbObject);

      // Update logical id
      userTower.TowerId = dbObject.TowerId;
    }

    public static void Save(this Business.UserTower userTower) {
      var dbObject = Map(userTower);
      dbObject.Save();
    }
  }
}
