using System;
using System.Collections.Generic;

namespace Melsatra
{
  /// <summary>
  /// Service container: one instance per type, looked up by the exact type it was registered as.
  /// </summary>
  public static class SC
  {
    private static readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

    /// <summary>Registers instance as T, replacing an earlier one.</summary>
    public static void Register<T>(T instance)
    {
      _services[typeof(T)] = instance;
    }

    /// <summary>Throws InvalidOperationException when nothing is registered as T.</summary>
    public static T Resolve<T>()
    {
      object instance;
      if (!_services.TryGetValue(typeof(T), out instance))
      {
        throw new InvalidOperationException("No service registered as " + typeof(T).FullName);
      }
      return (T)instance;
    }

    /// <summary>Returns false and the default (null) when nothing is registered as T.</summary>
    public static bool TryResolve<T>(out T instance)
    {
      object found;
      if (_services.TryGetValue(typeof(T), out found))
      {
        instance = (T)found;
        return true;
      }
      instance = default(T);
      return false;
    }

    /// <summary>Removes every registration.</summary>
    public static void Clear()
    {
      _services.Clear();
    }
  }
}
