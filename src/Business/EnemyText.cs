namespace VELTEVEX.Business
{
	/// <summary>
	/// A localised text about an enemy.
	/// </summary>
	public class EnemyText
	{
		public int EnemyTextId { get; set; }
		public int EnemyId { get; set; }
		public string EnemyTextType { get; set; }
		public string TextEN { get; set; }
		public string TextZHTW { get; set; }
		public string TextZHCN { get; set; }
	}
}
