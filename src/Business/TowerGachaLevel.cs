namespace VELTEVEX.Business
{
	/// <summary>
	/// The pieces needed and the multipliers of a rarity at one gacha level.
	/// </summary>
	public class TowerGachaLevel
	{
		public int TowerGachaLevelId { get; set; }
		public string Rarity { get; set; }
		public int Level { get; set; }
		public int PieceCount { get; set; }
		public float NormalMultiplier { get; set; }
		public float BuffMultiplier { get; set; }
		public float SpecialMultiplier { get; set; }
	}
}
