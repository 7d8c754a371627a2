namespace VELTEVEX.Business
{
	/// <summary>
	/// The player's record on a map.
	/// </summary>
	public class UserMap
	{
		public int MapId { get; set; }
		public int WaveRecord { get; set; }
		public int CompleteCount { get; set; }
		public Map Map { get; set; }
	}
}
