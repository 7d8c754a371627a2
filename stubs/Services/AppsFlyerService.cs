// Stand-in for the attribution service (AppsFlyerService over the AppsFlyer SDK): it logs each
// purchase sent for validation.
using UnityEngine;
using UnityEngine.Purchasing;

namespace VELTEVEX.Services
{
  public class AppsFlyerService
  {
    public class TrackIapEventParams
    {
      public Product Product;
      public string Currency;
      public string Quantity;
      public string Revenue;
      public string Sku;
    }

    public void ValidateIap(TrackIapEventParams eventParams)
    {
      Debug.Log("AppsFlyer IAP " + eventParams.Sku + " revenue " + eventParams.Revenue + " " + eventParams.Currency + " x" + eventParams.Quantity);
    }
  }
}
