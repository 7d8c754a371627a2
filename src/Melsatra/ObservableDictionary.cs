using System.Collections.Generic;

namespace Melsatra
{
  /// <summary>
  /// A dictionary of business objects shared with the views; the objects themselves raise the
  /// change events.
  /// </summary>
  public class ObservableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
  {
    public ObservableDictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary)
    {
    }
  }
}
