/*
 * Maps schedule_notification rows, each an auto-numbered message held in three parallel text
 * columns with no other fields.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
    [Table("schedule_notification")]
	public class ScheduleNotification : IDataAccessObject
	{
        [PrimaryKey, AutoIncrement]
        [Column("schedule_notification_id")]
        public int ScheduleNotificationId { get; set; }
		
		[Column("text_en")]
		public string TextEN { get; set; }
		
		[Column("text_zhtw")]
		public string TextZHTW { get; set; }
		
		[Column("text_zhcn")]
		public string TextZHCN { get; set; }
	}
}
