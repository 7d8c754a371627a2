/*
 * Reads every row of the achievement table through the shared connection and copies each one,
 * field by field, into the business Achievement model. ToList loads the whole table at once, while
 * Select maps lazily, so each enumeration of the result builds new business objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Melsatra;
using Melsatra.Data;
using VELTEVEX.Models.DB;
using VELTEVEX.Utilities;
using System.Linq;

namespace VELTEVEX.Models
{
  public static class AchievementDao
  {
    static VELTEVEX.Business.Achievement Map(VELTEVEX.Models.DB.Achievement achievement)
    {
      return new VELTEVEX.Business.Achievement()
      {
        AchievementId = achievement.AchievementId,
        AchievementType = achievement.AchievementType,
        Amount = achievement.Amount,
        RewardCurrencyType = achievement.RewardCurrencyType,
        RewardCurrencyAmount = achievement.RewardCurrencyAmount,
        Icon = achievement.Icon,
      };
    }

    public static IEnumerable<VELTEVEX.Business.Achievement> GetAll()
    {
      return IDataAccessObjectExtensionMethods.Connection.Table<VELTEVEX.Models.DB.Achievement>().ToList().Select(x => Map(x));
    }
  }
}
