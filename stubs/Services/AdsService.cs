// Stand-in for the rewarded-video ads service (Melsatra.AdsService): no ad is ever available.
using System;

namespace Melsatra.AdsService
{
  public interface IAdsService
  {
    bool HasAds(string zoneKey);
    void PlayAd(string zoneKey, Action<bool> played);
  }

  /// <summary>
  /// The ads service with no ad network: there is never an ad, and a play request reports that
  /// nothing played.
  /// </summary>
  public class NoAdsService : IAdsService
  {
    public bool HasAds(string zoneKey)
    {
      return false;
    }

    public void PlayAd(string zoneKey, Action<bool> played)
    {
      played(false);
    }
  }
}
