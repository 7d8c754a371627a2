/*
 * Defines the three language codes as string constants.
 */
namespace VELTEVEX.Business
{
	public class Language
	{
		public const string EN = "EN";
		public const string zhTW = "zhTW";
		public const string zhCN = "zhCN";
	}
}
