/*
 * Reads every enemy row from the database and converts each into the business Enemy type, copying
 * id, order, type and icon.
 */
using System.Collections.Generic;
using System.Linq;
using Melsatra.Data;
using VELTEVEX.Business;
using DB = VELTEVEX.Models.DB;

namespace VELTEVEX.Models
{
    public static class EnemyDao
    {
        private static Enemy Map(DB.Enemy enemy)
        {
            return new Enemy
            {
                EnemyId = enemy.EnemyId,
                Order = enemy.Order,
                EnemyType = enemy.EnemyType,
                Icon = enemy.Icon
            };
        }

        public static IEnumerable<Enemy> GetAll()
        {
            // ToList runs the query now, but Select stays lazy: each enumeration of the result
            // maps the cached rows again into new Enemy objects.
            return IDataAccessObjectExtensionMethods.Connection.Table<DB.Enemy>().ToList().Select(x => Map(x));
        }
    }
}
