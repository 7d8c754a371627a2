/*
 * Reads every row of the bonus table through the shared connection and copies each one into the
 * business Bonus model. The table is loaded in full by ToList, and because Select maps lazily,
 * each enumeration creates fresh objects.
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
  public static class BonusDao
  {
    static VELTEVEX.Business.Bonus Map(VELTEVEX.Models.DB.Bonus bonus)
    {
      return new VELTEVEX.Business.Bonus()
      {
        BonusId = bonus.BonusId,
        BonusType = bonus.BonusType,
        BaseAmount = bonus.BaseAmount,
        Factor = bonus.Factor,
        WaveCount = bonus.WaveCount,
        Duration = bonus.Duration,
        Weight = bonus.Weight
      };
    }

    public static IEnumerable<VELTEVEX.Business.Bonus> GetAll()
    {
      return IDataAccessObjectExtensionMethods.Connection.Table<VELTEVEX.Models.DB.Bonus>().ToList().Select(x => Map(x));
    }
  }
}
