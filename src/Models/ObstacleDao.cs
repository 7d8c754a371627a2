/*
 * Turns every obstacle row into a business Obstacle with its id, slot and health.
 */
using System.Collections.Generic;
using System.Linq;
using Melsatra.Data;
using VELTEVEX.Business;
using DB = VELTEVEX.Models.DB;

namespace VELTEVEX.Models
{
    public static class ObstacleDao
    {
        private static Obstacle Map(DB.Obstacle obstacle)
        {
            return new Obstacle
            {
                ObstacleId = obstacle.ObstacleId,
                Slot = obstacle.Slot,
                Health = obstacle.Health
            };
        }

        public static IEnumerable<Obstacle> GetAll()
        {
            // Each call reads the database again because nothing is cached between calls; an empty
            // table yields an empty sequence.
            return IDataAccessObjectExtensionMethods.Connection.Table<DB.Obstacle>().ToList().Select(x => Map(x));
        }
    }
}
