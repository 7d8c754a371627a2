namespace VELTEVEX.Business
{
	/// <summary>
	/// The gem cost of a retry by retry count.
	/// </summary>
	public class RetryConfig
	{
		public int RetryCount { get; set; }
		public int GemCost { get; set; }
	}
}
