namespace VELTEVEX.Business
{
	/// <summary>
	/// A localised local-notification text.
	/// </summary>
	public class ScheduleNotification
	{
		public int ScheduleNotificationId { get; set; }
		public string TextEN { get; set; }
		public string TextZHTW { get; set; }
		public string TextZHCN { get; set; }
	}
}
