/*
 * Loads every DB.TowerSkill row and copies all of its combat and display values into a new
 * Business.TowerSkill. It reads only and keeps no state between calls.
 */
using VELTEVEX.Business;
using VELTEVEX.Models.DB;
using Melsatra.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELTEVEX.Models
{

  public static class TowerSkillDao
  {
    private static Business.TowerSkill Map(DB.TowerSkill towerSkill) {
      var obj = new Business.TowerSkill() {
        TowerId = towerSkill.TowerId,
        TowerSkillType = towerSkill.TowerSkillType,
        AOEType = towerSkill.AOEType,
        Speed = towerSkill.Speed,
        Range = towerSkill.Range,
        ImpactRadius = towerSkill.ImpactRadius,
        AttackMultiplier = towerSkill.AttackMultiplier,
        Amount = towerSkill.Amount,
        Duration = towerSkill.Duration,
        Icon = towerSkill.Icon
      };

      return obj;
    }
    
    public static IEnumerable<Business.TowerSkill> GetAll() {
      // Each enumeration of the result runs Map again over the already loaded list and produces
      // new business objects.
      return IDataAccessObjectExtensionMethods.Connection.Table<DB.TowerSkill>().ToList().Select(x => Map(x));
    }
  }
}
