namespace VELTEVEX.Business
{
	/// <summary>
	/// A map and the map whose completion unlocks it (0 when always open).
	/// </summary>
	public class Map
	{
		public int MapId { get; set; }
		public int UnlockMapId { get; set; }
		public bool IsHardMode { get; set; }
		public int BossEnemyId { get; set; }
		public string ImageName { get; set; }
	}
}
