/*
 * Reads all map rows and converts them to business Map objects, carrying the unlock map id,
 * hard-mode flag, boss enemy id and image name.
 */
using System.Collections.Generic;
using System.Linq;
using Melsatra.Data;
using VELTEVEX.Business;
using DB = VELTEVEX.Models.DB;

namespace VELTEVEX.Models
{
    public static class MapDao
    {
        /// <summary>
        /// The name Map refers to both this method and the business type. In the return type and
        /// after new it binds to the type, while Map(x) in GetAll calls this method.
        /// </summary>
        private static Map Map(DB.Map map)
        {
            return new Map
            {
                MapId = map.MapId,
                UnlockMapId = map.UnlockMapId,
                IsHardMode = map.IsHardMode,
                BossEnemyId = map.BossEnemyId,
                ImageName = map.ImageName
            };
        }

        public static IEnumerable<Map> GetAll()
        {
            return IDataAccessObjectExtensionMethods.Connection.Table<DB.Map>().ToList().Select(x => Map(x));
        }
    }
}
