namespace VELTEVEX.Business
{
	/// <summary>
	/// A localised interface text.
	/// </summary>
	public class UIText
	{
		public int UITextId { get; set; }
		public string UITextName { get; set; }
		public string TextEN { get; set; }
		public string TextZHTW { get; set; }
		public string TextZHCN { get; set; }
	}
}
