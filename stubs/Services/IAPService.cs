// Stand-in for the store billing service (IAPService over the store SDK): no payment is ever taken,
// so every purchase ends in the fail actions as unpaid; only a test may complete one.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace VELTEVEX.Services
{
  public class IAPService
  {
    private const string UnpaidReason = "Unpaid";

    private readonly List<Action<string, string, string>> _successActions = new List<Action<string, string, string>>();
    private readonly List<Action<Product>> _successDetailActions = new List<Action<Product>>();
    private readonly List<Action<string, string>> _failActions = new List<Action<string, string>>();
    private int _testTransactionCount;

    /// <summary>Called with the product id, transaction id and receipt of a paid purchase.</summary>
    public void AddPurchaseSuccessAction(Action<string, string, string> action)
    {
      _successActions.Add(action);
    }

    public void AddPurchaseSuccessDetailAction(Action<Product> action)
    {
      _successDetailActions.Add(action);
    }

    /// <summary>Called with the product id and the reason of a failed purchase.</summary>
    public void AddPurchaseFailAction(Action<string, string> action)
    {
      _failActions.Add(action);
    }

    public void Purchase(string sku)
    {
      Debug.Log("IAP purchase " + sku + ": no billing, unpaid");
      foreach (Action<string, string> action in _failActions.ToArray())
      {
        action(sku, UnpaidReason);
      }
    }

    /// <summary>Nothing was ever bought here, so there is nothing to restore.</summary>
    public void Restore(Action<bool> onDone)
    {
      Debug.Log("IAP restore: no billing, nothing restored");
      onDone(false);
    }

    /// <summary>
    /// For tests only: completes a purchase of sku as paid and runs the success actions.
    /// </summary>
    public void CompletePurchaseForTest(string sku)
    {
      _testTransactionCount++;
      string transactionId = "test-" + _testTransactionCount;
      Debug.Log("IAP purchase " + sku + ": completed by a test, " + transactionId);
      foreach (Action<string, string, string> action in _successActions.ToArray())
      {
        action(sku, transactionId, string.Empty);
      }
      Product product = new Product(new ProductDefinition(sku));
      foreach (Action<Product> action in _successDetailActions.ToArray())
      {
        action(product);
      }
    }
  }
}
