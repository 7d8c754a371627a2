/*
 * Moves tutorial progress between business objects and table rows through a cache of row objects
 * keyed by id. GetAll loads the table and refills the cache, and Create inserts at once and caches
 * the row. Save updates the cached row's fields and leaves the write to the unit of work's next
 * Commit, as an UPDATE by primary key.
 */
using VELTEVEX.Business;
using VELTEVEX.Models.DB;
using Melsatra.Data;
using System.Collections.Generic;
using System.Linq;

namespace VELTEVEX.Models
{
  public static class UserTutorialDao
  {

    /// <summary>
    /// Holds the rows known to this class by id, so that Save acts on the loaded row
    /// object. It is empty until GetAll or Create runs.
    /// </summary>
    private static Dictionary<int, DB.UserTutorial> _dbObjectDictionary = new Dictionary<int, DB.UserTutorial>();

    private static DB.UserTutorial Map(Business.UserTutorial userTutorial) {
      // A business object whose id is not in the cache maps to a new row object. Saving it queues
      // an UPDATE that changes nothing unless a row with that id already exists in the table.
      var obj = _dbObjectDictionary.ContainsKey(userTutorial.UserTutorialId) ? _dbObjectDictionary[userTutorial.UserTutorialId] : new DB.UserTutorial();

      obj.UserTutorialId = userTutorial.UserTutorialId;
      obj.TutorialName = userTutorial.TutorialName;
      obj.RequireTutorialName = userTutorial.RequireTutorialName;
      obj.ActionType = userTutorial.ActionType;
      obj.Recorded = userTutorial.Recorded;
      return obj;
    }
    
    private static Business.UserTutorial Map(DB.UserTutorial userTutorial) {
      var obj = new Business.UserTutorial() {
        UserTutorialId = userTutorial.UserTutorialId,
        TutorialName = userTutorial.TutorialName,
        RequireTutorialName = userTutorial.RequireTutorialName,
        ActionType = userTutorial.ActionType,
        Recorded = userTutorial.Recorded
      };

      return obj;
    }
    
    public static IEnumerable<Business.UserTutorial> GetAll() {
      var dbObjectCollection = IDataAccessObjectExtensionMethods.Connection.Table<DB.UserTutorial>().ToList();
      _dbObjectDictionary = dbObjectCollection.ToDictionary(x => x.UserTutorialId);
      return dbObjectCollection.Select(x => Map(x));
    }
    
    public static void Create(this Business.UserTutorial userTutorial) {
      var dbObject = Map(userTutorial);
      dbObject.Create();
      _dbObjectDictionary.Add(dbObject.UserTutorialId, dbObject);

      // Update logical id
      userTutorial.UserTutorialId = dbObject.UserTutorialId;
    }

    public static void Save(this Business.UserTutorial userTutorial) {
      var dbObject = Map(userTutorial);
      dbObject.Save();
    }
  }
}
