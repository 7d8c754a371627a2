namespace VELTEVEX.Business
{
	/// <summary>
	/// A fixed gacha draw by sequence number.
	/// </summary>
	public class TowerGachaSequence
	{
		public int TowerGachaSequenceId { get; set; }
		public int Sequence { get; set; }
		public int TowerId { get; set; }
	}
}
