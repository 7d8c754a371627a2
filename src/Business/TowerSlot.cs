namespace VELTEVEX.Business
{
	/// <summary>
	/// A tower slot of the map and its unlock order.
	/// </summary>
	public class TowerSlot
	{
		public int TowerSlotId { get; set; }
		public int Slot { get; set; }
		public int UnlockOrder { get; set; }
	}
}
