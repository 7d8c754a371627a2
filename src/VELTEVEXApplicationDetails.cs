using System.Runtime.CompilerServices;
using Melsatra;

namespace VELTEVEX
{
  /// <summary>
  /// The game's details. EnableCheat stays false: the tester buttons are never shown.
  /// </summary>
  public class VELTEVEXApplicationDetails : ApplicationDetails
  {
    public static new VELTEVEXApplicationDetails CurrentDetails { get; } = new VELTEVEXApplicationDetails();

    public string DefaultAdZoneKey { get; private set; }

    public bool EnableCheat { get; } = false;

    private VELTEVEXApplicationDetails()
    {
      ApplicationVersion = "1.2.0";
      SkinName = "VELTEVEX";
      DefaultAdZoneKey = "default";
    }

    /// <summary>
    /// Runs when the assembly loads, so ApplicationDetails.CurrentDetails is set before any caller.
    /// </summary>
    [ModuleInitializer]
    internal static void Install()
    {
      ApplicationDetails.CurrentDetails = CurrentDetails;
    }
  }
}
