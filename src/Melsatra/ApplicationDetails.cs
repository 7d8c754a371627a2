namespace Melsatra
{
  /// <summary>
  /// Version and name of the running game; the game's subclass installs itself as CurrentDetails.
  /// </summary>
  public class ApplicationDetails
  {
    public static ApplicationDetails CurrentDetails { get; protected set; }

    public string ApplicationVersion { get; protected set; }

    public string SkinName { get; protected set; }
  }
}
