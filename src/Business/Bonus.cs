namespace VELTEVEX.Business
{
	/// <summary>
	/// A bonus the bonusman can offer, drawn by Weight.
	/// </summary>
	public class Bonus
	{
		public int BonusId { get; set; }
		public string BonusType { get; set; }
		public long BaseAmount { get; set; }
		public float Factor { get; set; }
		public int WaveCount { get; set; }
		public int Duration { get; set; }
		public int Weight { get; set; }
	}
}
