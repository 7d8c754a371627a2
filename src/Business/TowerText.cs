namespace VELTEVEX.Business
{
	/// <summary>
	/// A localised text about a tower.
	/// </summary>
	public class TowerText
	{
		public int TowerTextId { get; set; }
		public int TowerId { get; set; }
		public string TowerTextType { get; set; }
		public string TextEN { get; set; }
		public string TextZHTW { get; set; }
		public string TextZHCN { get; set; }
	}
}
