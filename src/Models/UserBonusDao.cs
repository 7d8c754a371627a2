/*
 * Reads and writes the user's bonus rows, converting between Business.UserBonus and DB.UserBonus.
 * GetAll caches the DB rows by UserBonusId. Map then reuses a cached row for a known id, so Save
 * and Remove work on the instance that was loaded, and it falls back to a new DB object otherwise.
 */
using VELTEVEX.Business;
using VELTEVEX.Models.DB;
using Melsatra.Data;
using System.Collections.Generic;
using System.Linq;

namespace VELTEVEX.Models
{
  public static class UserBonusDao
  {

    /// <summary>
    /// This dictionary is static, shared by all calls, and swapped for a new one on each GetAll.
    /// </summary>
    private static Dictionary<int, DB.UserBonus> _dbObjectDictionary = new Dictionary<int, DB.UserBonus>();

    private static DB.UserBonus Map(Business.UserBonus userBonus) {
      // For a cached id, the bonus type, remaining waves and amount overwrite that instance in
      // place. For example, a Business.UserBonus with id 5 updates the same object GetAll loaded
      // for id 5.
      var obj = _dbObjectDictionary.ContainsKey(userBonus.UserBonusId) ? _dbObjectDictionary[userBonus.UserBonusId] : new DB.UserBonus();

      obj.UserBonusId = userBonus.UserBonusId;
      obj.BonusType = userBonus.BonusType;
      obj.RemainWave = userBonus.RemainWave;
      obj.Amount = userBonus.Amount;
      return obj;
    }
    
    private static Business.UserBonus Map(DB.UserBonus userBonus) {
      var obj = new Business.UserBonus() {
        UserBonusId = userBonus.UserBonusId,
        BonusType = userBonus.BonusType,
        RemainWave = userBonus.RemainWave,
        Amount = userBonus.Amount
      };

      return obj;
    }
    
    public static IEnumerable<Business.UserBonus> GetAll() {
      var dbObjectCollection = IDataAccessObjectExtensionMethods.Connection.Table<DB.UserBonus>().ToList();
      _dbObjectDictionary = dbObjectCollection.ToDictionary(x => x.UserBonusId);
      return dbObjectCollection.Select(x => Map(x));
    }
    
    public static void Create(this Business.UserBonus userBonus) {
      var dbObject = Map(userBonus);
      dbObject.Create();
      // This line runs after dbObject.Create(), so the id cached is the one the object holds after
      // that call. A key already in the dictionary makes Add throw.
      _dbObjectDictionary.Add(dbObject.UserBonusId, dbObject);

      // Update logical id
      userBonus.UserBonusId = dbObject.UserBonusId;
    }

    public static void Save(this Business.UserBonus userBonus) {
      var dbObject = Map(userBonus);
      dbObject.Save();
    }
    
    public static void Remove(this Business.UserBonus userBonus) {
      var dbObject = Map(userBonus);
      dbObject.Remove();
    }
  }
}
