using VELTEVEX.Business;
using VELTEVEX.Models.DB;
using Melsatra.Data;
using System.Collections.Generic;
using System.Linq;

namespace VELTEVEX.Models
{
  public static class UserPlayerSkillDao
  {

    /// <summary>
    /// Holds the rows known to this class by id, so that Save acts on the loaded row
    /// object. It is empty until GetAll or Create runs.
    /// </summary>
    private static Dictionary<int, DB.UserPlayerSkill> _dbObjectDictionary = new Dictionary<int, DB.UserPlayerSkill>();

    private static DB.UserPlayerSkill Map(Business.UserPlayerSkill userPlayerSkill) {
      // An unknown id, such as 0 before Create, gets a new row object that is not stored in the dictionary.
      var obj = _dbObjectDictionary.ContainsKey(userPlayerSkill.UserPlayerSkillId) ? _dbObjectDictionary[userPlayerSkill.UserPlayerSkillId] : new DB.UserPlayerSkill();

      obj.UserPlayerSkillId = userPlayerSkill.UserPlayerSkillId;
      obj.PlayerSkillId = userPlayerSkill.PlayerSkillId;
      obj.Level = userPlayerSkill.Level;
      obj.IsUnlocked = userPlayerSkill.IsUnlocked;
      return obj;
    }
    
    private static Business.UserPlayerSkill Map(DB.UserPlayerSkill userPlayerSkill) {
      var obj = new Business.UserPlayerSkill() {
        UserPlayerSkillId = userPlayerSkill.UserPlayerSkillId,
        PlayerSkillId = userPlayerSkill.PlayerSkillId,
        Level = userPlayerSkill.Level,
        IsUnlocked = userPlayerSkill.IsUnlocked
      };

      return obj;
    }
    
    public static IEnumerable<Business.UserPlayerSkill> GetAll() {
      var dbObjectCollection = IDataAccessObjectExtensionMethods.Connection.Table<DB.UserPlayerSkill>().ToList();
      // The dictionary is replaced by the table contents; a duplicate id makes ToDictionary throw.
      _dbObjectDictionary = dbObjectCollection.ToDictionary(x => x.UserPlayerSkillId);
      return dbObjectCollection.Select(x => Map(x));
    }
    
    public static void Create(this Business.UserPlayerSkill userPlayerSkill) {
      var dbObject = Map(userPlayerSkill);
      dbObject.Create();
      // Add throws on an id that is already present.
      _dbObjectDictionary.Add(dbObject.UserPlayerSkillId, dbObject);

      // Update logical id
      userPlayerSkill.UserPlayerSkillId = dbObject.UserPlayerSkillId;
    }

    public static void Save(this Business.UserPlayerSkill userPlayerSkill) {
      var dbObject = Map(userPlayerSkill);
      dbObject.Save();
    }
  }
}
