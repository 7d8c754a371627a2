// Stand-in for the rewarded-video ads service (Melsatra.AdsService): no ad is available, unless a test adds one.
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
    private int _testAdCount;

    public bool HasAds(string zoneKey)
    {
      return _testAdCount > 0;
    }

    public void PlayAd(string zoneKey, Action<bool> played)
    {
      bool hasAd = _testAdCount > 0;
      if (hasAd)
      {
        _testAdCount--;
      }
      played(hasAd);
    }

    /// <summary>For tests only: one ad becomes available and plays to the end.</summary>
    public void AddAdForTest()
    {
      _testAdCount++;
    }
  }
}
