// Stand-in for UnityEngine's Object.Instantiate: copies a GameObject tree the way Unity's serializer would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
  /// <summary>
  /// New instance of each component (constructors run); engine components copy their state, scripts
  /// their public fields; references into the copied tree point at the copies, lists and arrays are
  /// copied element by element. Awake/OnEnable run once the whole copy is built.
  /// </summary>
  static class Cloner
  {
    const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    internal static T Clone<T>(T original) where T : Object
    {
      var root = original is Component c ? c.gameObject : original as GameObject;
      // Anything other than a GameObject or component throws here, unlike Unity, which also clones
      // other objects such as ScriptableObjects.
      if (root == null) throw new ArgumentException("Only GameObjects and components can be instantiated here.");
      var map = new Dictionary<Object, Object>();
      var copy = CopyTree(root, null, map);
      copy.name = root.name + "(Clone)";
      foreach (var pair in map)
        if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
      if (copy.activeSelf)
      {
        copy.SetActiveQuiet(false);
        copy.SetActive(true);
      }
      return (T)map[original];
    }

    static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
    {
      var go = new GameObject(source.name) { tag = source.tag };
      go.SetActiveQuiet(source.activeSelf);
      map[source] = go;
      Transform from = source.transform, to = go.transform;
      map[from] = to;
      to.SetParentQuiet(parent);
      to.localPosition = from.localPosition;
      to.LocalRotation = from.LocalRotation;
      to.localScale = from.localScale;
      var rt = (RectTransform)to;
      rt.offsetMin = ((RectTransform)from).offsetMin;
      rt.offsetMax = ((RectTransform)from).offsetMax;
      foreach (var comp in source.Components)
      {
        if (comp is Transform || comp.Destroyed) continue;
        var made = (Component)Activator.CreateInstance(comp.GetType(), true);
        go.Attach(made);
        map[comp] = made;
      }
      foreach (var child in from.Children) CopyTree(child.gameObject, to, map);
      return go;
    }

    static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
    {
      for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
      {
        if (t == typeof(MonoBehaviour)) continue;
        bool engine = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
        foreach (var f in t.GetFields(Declared))
        {
          // Non-public script fields are skipped even when marked [SerializeField], which Unity
          // copies.
          if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || (!engine && !f.IsPublic)) continue;
          if (Copyable(f.FieldType)) f.SetValue(to, Map(f.GetValue(from), map));
        }
      }
    }

    /// <summary>What Unity serializes: values, strings, engine objects, lists/arrays of those, [Serializable] classes.</summary>
    static bool Copyable(Type type)
    {
      if (type.IsArray) return Copyable(type.GetElementType());
      if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Copyable(type.GetGenericArguments()[0]);
      if (type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
      return !type.IsGenericType && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type);
    }

    static object Map(object value, Dictionary<Object, Object> map)
    {
      switch (value)
      {
        case Object o: return map.TryGetValue(o, out var copy) ? copy : o;
        case Array array:
          var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
          for (int i = 0; i < array.Length; i++) newArray.SetValue(Map(array.GetValue(i), map), i);
          return newArray;
        case IList list when value.GetType().IsGenericType:
          var newList = (IList)Activator.CreateInstance(value.GetType());
          foreach (var item in list) newList.Add(Map(item, map));
          return newList;
        // A [Serializable] class instance is returned as is, so original and copy share it,
        // whereas Unity gives the copy its own instance.
        default: return value;
      }
    }
  }
}
