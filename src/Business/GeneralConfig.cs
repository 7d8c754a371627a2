namespace VELTEVEX.Business
{
	/// <summary>
	/// A named numeric setting.
	/// </summary>
	public class GeneralConfig
	{
		public int GeneralConfigId { get; set; }
		public string Key { get; set; }
		public float Value { get; set; }
	}
}
