/*
 * Reads every scheduled notification row and maps it to a business ScheduleNotification holding
 * its id and the three text columns.
 */
using System.Collections.Generic;
using System.Linq;
using Melsatra.Data;
using VELTEVEX.Business;
using DB = VELTEVEX.Models.DB;

namespace VELTEVEX.Models
{
    public static class ScheduleNotificationDao
    {
        private static ScheduleNotification Map(DB.ScheduleNotification scheduleNotification)
        {
            return new ScheduleNotification
            {
                ScheduleNotificationId = scheduleNotification.ScheduleNotificationId,
                TextEN = scheduleNotification.TextEN,
                TextZHTW = scheduleNotification.TextZHTW,
                TextZHCN = scheduleNotification.TextZHCN
            };
        }

        public static IEnumerable<ScheduleNotification> GetAll()
        {
            // GetAll reads the whole table into a list when it is called. Mapping into new objects
            // happens lazily, once per enumeration of the returned sequence.
            return IDataAccessObjectExtensionMethods.Connection.Table<DB.ScheduleNotification>().ToList().Select(x => Map(x));
        }
    }
}
