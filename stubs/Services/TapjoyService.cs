// Stand-in for the analytics service (TapjoyService over the Tapjoy SDK): it logs each event.
using UnityEngine;

namespace VELTEVEX.Services
{
  public class TapjoyService
  {
    /// <summary>Event names end in "_" and the value is appended, e.g. "LoseWave_3".</summary>
    public void TrackEvent(string eventName, int value)
    {
      Debug.Log("Tapjoy event " + eventName + value);
    }

    public void TrackEvent(string eventName)
    {
      Debug.Log("Tapjoy event " + eventName);
    }

    public void TrackTutorialEvent(string prefix, int tutorialId, string tutorialName)
    {
      Debug.Log("Tapjoy event " + prefix + tutorialId + " " + tutorialName);
    }

    public void TrackIAP(string sku, float amount, string transactionId)
    {
      Debug.Log("Tapjoy IAP " + sku + " amount " + amount + " transaction " + transactionId);
    }
  }
}
