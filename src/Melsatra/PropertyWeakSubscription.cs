using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Melsatra
{
  /// <summary>
  /// Calls a handler whenever the source raises PropertyChanged for the last member named in the
  /// expression. It does not call it on subscribe. The source holds the subscription only weakly,
  /// so the caller must keep the returned object; disposing it stops the calls.
  /// </summary>
  public static class PropertyWeakSubscription
  {
    public static IDisposable Subscribe<TSource, TProperty>(TSource source, Expression<Func<TProperty>> property, Action handler)
      where TSource : INotifyPropertyChanged
    {
      return new Subscription(source, MemberName(property), state => handler(), null);
    }

    /// <summary>The handler gets state back unchanged.</summary>
    public static IDisposable Subscribe<TSource, TProperty>(TSource source, Expression<Func<TProperty>> property, Action<object> handler, object state)
      where TSource : INotifyPropertyChanged
    {
      return new Subscription(source, MemberName(property), handler, state);
    }

    private static string MemberName<TProperty>(Expression<Func<TProperty>> property)
    {
      Expression body = property.Body;
      while (body is UnaryExpression)
      {
        body = ((UnaryExpression)body).Operand;
      }
      return ((MemberExpression)body).Member.Name;
    }

    private class Subscription : IDisposable
    {
      private readonly string _propertyName;
      private Action<object> _handler;
      private readonly object _state;
      private readonly Relay _relay;

      public Subscription(INotifyPropertyChanged source, string propertyName, Action<object> handler, object state)
      {
        _propertyName = propertyName;
        _handler = handler;
        _state = state;
        _relay = new Relay(source, this);
        source.PropertyChanged += _relay.OnPropertyChanged;
      }

      public void Fire(string propertyName)
      {
        // A subscription disposed earlier in the same dispatch no longer fires.
        var handler = _handler;
        if (handler != null && propertyName == _propertyName)
        {
          handler(_state);
        }
      }

      public void Dispose()
      {
        if (_handler == null)
        {
          return;
        }
        _handler = null;
        _relay.Unhook();
      }
    }

    /// <summary>
    /// What the source's event holds: a weak link to the subscription. Once the subscription is
    /// collected, the relay unhooks itself at the next event.
    /// </summary>
    private class Relay
    {
      private readonly INotifyPropertyChanged _source;
      private readonly WeakReference<Subscription> _subscription;

      public Relay(INotifyPropertyChanged source, Subscription subscription)
      {
        _source = source;
        _subscription = new WeakReference<Subscription>(subscription);
      }

      public void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
      {
        Subscription subscription;
        if (_subscription.TryGetTarget(out subscription))
        {
          subscription.Fire(e.PropertyName);
        }
        else
        {
          Unhook();
        }
      }

      public void Unhook()
      {
        _source.PropertyChanged -= OnPropertyChanged;
      }
    }
  }
}
