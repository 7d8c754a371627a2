namespace VELTEVEX.Business
{
	/// <summary>
	/// A localised text tied to a reference id.
	/// </summary>
	public class OtherText
	{
		public int OtherTextId { get; set; }
		public string OtherTextType { get; set; }
		public int ReferenceId { get; set; }
		public string TextEN { get; set; }
		public string TextZHTW { get; set; }
		public string TextZHCN { get; set; }
	}
}
