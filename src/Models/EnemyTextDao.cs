/*
 * Converts all rows of the enemy text table into business EnemyText objects, keeping the enemy id,
 * the text type and the three text columns.
 */
using System.Collections.Generic;
using System.Linq;
using Melsatra.Data;
using VELTEVEX.Business;
using DB = VELTEVEX.Models.DB;

namespace VELTEVEX.Models
{
    public static class EnemyTextDao
    {
        private static EnemyText Map(DB.EnemyText enemyText)
        {
            return new EnemyText
            {
                EnemyTextId = enemyText.EnemyTextId,
                EnemyId = enemyText.EnemyId,
                EnemyTextType = enemyText.EnemyTextType,
                TextEN = enemyText.TextEN,
                TextZHTW = enemyText.TextZHTW,
                TextZHCN = enemyText.TextZHCN
            };
        }

        public static IEnumerable<EnemyText> GetAll()
        {
            // An empty table gives an empty sequence. The query applies no ordering, so callers
            // that need a fixed order must sort the result themselves.
            return IDataAccessObjectExtensionMethods.Connection.Table<DB.EnemyText>().ToList().Select(x => Map(x));
        }
    }
}
