// Stand-in for the game's Unity scene and prefabs (what the editor would hold), built in code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using VELTEVEX;
using VELTEVEX.Managers;
using VELTEVEX.Views;
using Object = UnityEngine.Object;

namespace Player
{
  /// <summary>
  /// A generic builder fills every null public field of an engine-object type with a child named
  /// after the field (a list gets three); the table below adds what names alone can't say: the
  /// managers, cameras, views under the canvas, the map's waypoints, slots, obstacles and colliders,
  /// prefabs and the placeholder skeleton clips.
  /// </summary>
  public class SceneBuilder
  {
    /// <summary>World units per map unit (MapView's scale).</summary>
    const float MapUnit = 66.5f;

    static readonly Assembly GameAssembly = typeof(ProjectRoot).Assembly;

    /// <summary>Map-local positions: floors of Waypoint_1..16 (four columns), entrances, exit, NPC spots.</summary>
    static readonly Dictionary<string, Vector2> Waypoints = MakeWaypoints();

    /// <summary>Tower slots 1..8 between the floors, within tower range of the path; slot 5 (the tutorial's first) on the lowest row.</summary>
    static readonly Vector2[] Slots =
    {
      new Vector2(-2.4f, 3.5f), new Vector2(0f, 3.5f), new Vector2(2.4f, 3.5f), new Vector2(-2.4f, 0.5f),
      new Vector2(0f, -2.5f), new Vector2(2.4f, 0.5f), new Vector2(-2.4f, -2.5f), new Vector2(2.4f, -2.5f)
    };

    /// <summary>Obstacles stand on the waypoint their number names (veltevex.sql's top comment).</summary>
    static readonly int[] ObstacleSlots = { 2, 3, 7 };

    /// <summary>Prefab fields whose component the name does not give.</summary>
    static readonly Dictionary<string, Type> PrefabComponents = new Dictionary<string, Type>
    {
      { "SkillElementPrefab", typeof(PlayerSkillElementView) },
      { "CurrencyStorePanelView.StoreElementPrefab", typeof(CurrencyStoreElementView) },
      { "DamageTextPrefab", typeof(Text) },
    };

    /// <summary>Components the code takes from a field's object besides the field's own type.</summary>
    static readonly Dictionary<string, Type> FieldExtras = new Dictionary<string, Type>
    {
      { "HUDView.GameSpeedButton", typeof(ShakeObject) },
      { "PlayerSkillElementView.UpgradeButton", typeof(HoldPressButton) },
    };

    /// <summary>Fixed labels, in their view's UITextList: RefreshLanguage words them from ui_text by their name.</summary>
    static readonly HashSet<string> FixedLabels = new HashSet<string>
    {
      "LoseWavePanelView.NewRecordText", "SelectMapElementView.NormalMapClearText", "SelectMapElementView.HardMapClearText",
      "PlayerSkillElementView.UpgradeText", "PlayerSkillElementView.UnlockText", "SettingPanelView.ENText", "SettingPanelView.ZHTWText", "SettingPanelView.ZHCNText",
    };

    /// <summary>Labels whose holder the name does not give: they show while it does.</summary>
    static readonly Dictionary<string, string> LabelHolders = new Dictionary<string, string>
    {
      { "TryAgainPanelView.TryAgainFreeRemainTimeText", "TryAgainFreeBlock" },
      { "TransitionOverlayView.HeroEnemyNameText", "HeroAttackContainer" },
    };

    readonly Dictionary<Type, Component> _scene = new Dictionary<Type, Component>();
    readonly Dictionary<string, Camera> _cameras = new Dictionary<string, Camera>();
    readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
    GameObject _holder, _prefabRoot;

    /// <summary>Builds the scene; its objects wake up (Awake/OnEnable) once all are built, as at a scene load.</summary>
    public static void Build()
    {
      new SceneBuilder().BuildScene();
    }

    void BuildScene()
    {
      _holder = new GameObject("Scene");
      _holder.SetActive(false);
      _prefabRoot = new GameObject("Prefabs");
      _prefabRoot.SetActive(false);

      MakeCamera("MainCamera", "MainCamera");
      MakeCamera("MapCamera", "Untagged");
      MakeCamera("UICamera", "UICamera");

      var root = Single<ProjectRoot>("ProjectRoot", null);
      var viewManager = Single<ViewManager>("ViewManager", null);
      root.ViewManager = viewManager;
      root.SoundManager = Single<SoundManager>("SoundManager", null);
      root.UpdateManager = Single<UpdateManager>("UpdateManager", null);
      root.EffectManager = Single<EffectManager>("EffectManager", null);

      var canvas = Single<Canvas>("CanvasUI", null);
      canvas.gameObject.AddComponent<GraphicRaycaster>();
      viewManager.CanvasUI = canvas;

      // The views start inactive: the start code shows each when it is needed.
      foreach (var field in typeof(ViewManager).GetFields().Where(f => typeof(BaseView).IsAssignableFrom(f.FieldType)))
      {
        bool world = field.FieldType == typeof(MapView) || field.FieldType == typeof(TowerListView);
        var view = Single(field.FieldType, field.Name, world ? null : canvas.transform);
        view.gameObject.SetActive(false);
        field.SetValue(viewManager, view);
      }
      Child(viewManager.PlayerSkillPanelView.gameObject, "ScrollView", Vector2.zero, 0f).AddComponent<ToggleScrollRect>();
      root.PopoverManager = Single<PopoverManager>("PopoverManager", canvas.transform);
      root.CharacterManager = Single<CharacterManager>("CharacterManager", viewManager.MapView.transform);
      BuildMap(viewManager.MapView);

      foreach (var component in _scene.Values.ToList())
      {
        Fill(component, new List<Component>());
      }
      // The mail panel's row pool is a hidden holder.
      viewManager.ServerMailPanelView.CacheElementObject.gameObject.SetActive(false);
      RegisterResources();

      foreach (Transform child in _holder.transform.Cast<Transform>().ToList())
      {
        child.SetParent(null);
      }
      Object.Destroy(_holder);
    }

    void MakeCamera(string name, string tag)
    {
      var go = new GameObject(name) { tag = tag };
      go.transform.SetParent(_holder.transform);
      go.transform.position = new Vector3(0f, 0f, -10f);
      var camera = go.AddComponent<Camera>();
      camera.orthographicSize = UnityEngine.Screen.height / 2f;
      _cameras[name] = camera;
    }

    T Single<T>(string name, Transform parent) where T : Component
    {
      return (T)Single(typeof(T), name, parent);
    }

    Component Single(Type type, string name, Transform parent)
    {
      var go = new GameObject(name);
      go.transform.SetParent(parent == null ? _holder.transform : parent);
      var component = go.AddComponent(type);
      _scene[type] = component;
      return component;
    }

    /// <summary>Waypoints, slots, obstacles, the map and path colliders, in map units under MapView.</summary>
    void BuildMap(MapView map)
    {
      map.transform.localScale = new Vector3(MapUnit, MapUnit, 1f);
      map.WaypointList = Waypoints.Select(w => Child(map.gameObject, w.Key, w.Value, 0f).transform).ToList();
      map.EntranceList = map.WaypointList.Where(w => w.name.StartsWith("Entrance_")).ToList();
      map.TowerSlotList = Slots.Select((p, i) => Child(map.gameObject, "TowerSlot_" + (i + 1), p, 0f).transform).ToList();
      map.ObstacleViewList = ObstacleSlots.Select(slot =>
      {
        var go = Child(map.gameObject, "Obstacle_" + slot, Waypoints["Waypoint_" + slot], 0f);
        var obstacle = go.AddComponent<ObstacleView>();
        var collider = Child(go, "ObstacleCollider", Vector2.zero, 0f);
        collider.tag = "Obstacle";
        obstacle.ObstacleCollider = collider.AddComponent<BoxCollider>();
        Fill(obstacle, new List<Component>());
        return obstacle;
      }).ToList();

      var mapImage = Child(map.gameObject, "Map", Vector2.zero, 1f);
      mapImage.tag = "Map";
      map.Map = mapImage.AddComponent<SpriteRenderer>();
      Box(mapImage, new Vector3(10.8f, 19.2f, 1f));
      // The path: the four floors, the way in from the entrances and the way out to the exit.
      for (int floor = 0; floor < 4; floor++)
      {
        Box(Path("Path_Floor" + (floor + 1), new Vector2(0f, Waypoints["Waypoint_" + (floor * 4 + 1)].y), map), new Vector3(8.4f, 1f, 1f));
      }
      Box(Path("Path_Entrance", new Vector2(0f, 7f), map), new Vector3(3.4f, 3f, 1f));
      Box(Path("Path_Exit", new Vector2(0f, -6.25f), map), new Vector3(1.4f, 3.5f, 1f));
    }

    GameObject Path(string name, Vector2 position, MapView map)
    {
      var go = Child(map.gameObject, name, position, 0.5f);
      go.tag = "Path";
      return go;
    }

    static void Box(GameObject go, Vector3 size)
    {
      go.AddComponent<BoxCollider>().size = size;
    }

    static GameObject Child(GameObject parent, string name, Vector2 position, float z)
    {
      var go = new GameObject(name);
      go.transform.SetParent(parent.transform, false);
      go.transform.localPosition = new Vector3(position.x, position.y, z);
      return go;
    }

    static Dictionary<string, Vector2> MakeWaypoints()
    {
      var points = new Dictionary<string, Vector2>();
      float[] columns = { -3.6f, -1.2f, 1.2f, 3.6f };
      float[] floors = { 5f, 2f, -1f, -4f };
      for (int n = 1; n <= 16; n++)
      {
        points["Waypoint_" + n] = new Vector2(columns[(n - 1) % 4], floors[(n - 1) / 4]);
      }
      points["Entrance_1"] = new Vector2(-1.2f, 8.5f);
      points["Entrance_2"] = new Vector2(1.2f, 8.5f);
      points["HeroEntrance"] = new Vector2(6.5f, 7f);
      points["HeroSpot"] = new Vector2(3.6f, 7f);
      points["BottomMiddleSpot"] = new Vector2(0f, -6f);
      points["Exit"] = new Vector2(0f, -7.5f);
      points["PlayerSpot"] = new Vector2(-1.5f, -8.3f);
      points["TreasureChest"] = new Vector2(1.5f, -8.3f);
      points["NpcSpot"] = new Vector2(3f, -8.5f);
      points["NpcTriggerSpot"] = new Vector2(4.5f, -8.5f);
      points["NpcEntrance"] = new Vector2(8f, -8.5f);
      return points;
    }

    /// <summary>
    /// Fills the null public engine-object fields of component: scene objects and objects up the
    /// chain are reused, prefab fields get a prefab, the rest a child named after the field.
    /// </summary>
    void Fill(Component component, List<Component> chain)
    {
      chain = new List<Component>(chain) { component };
      foreach (var field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
      {
        Type type = field.FieldType;
        if (field.IsInitOnly || !ReferenceEquals(field.GetValue(component), null))
        {
          continue;
        }
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && typeof(Component).IsAssignableFrom(type.GetGenericArguments()[0]))
        {
          var list = (IList)Activator.CreateInstance(type);
          for (int i = 0; i < 3; i++)
          {
            list.Add(Make(component, field, type.GetGenericArguments()[0], field.Name + "_" + (i + 1), chain));
          }
          field.SetValue(component, list);
        }
        else if (type.IsArray && typeof(Object).IsAssignableFrom(type.GetElementType()))
        {
          field.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
        }
        else if (typeof(Object).IsAssignableFrom(type))
        {
          var value = Make(component, field, type, field.Name, chain);
          if (value != null)
          {
            field.SetValue(component, value);
          }
          if (FixedLabels.Contains(component.GetType().Name + "." + field.Name))
          {
            ((BaseUIView)component).UITextList.Add((Text)value);
          }
        }
      }
    }

    Object Make(Component owner, FieldInfo field, Type type, string name, List<Component> chain)
    {
      if (type == typeof(GameObject))
      {
        return IsPrefabField(field) ? Prefab(owner.GetType(), field) : Child(owner.gameObject, name, Vector2.zero, 0f);
      }
      if (!typeof(Component).IsAssignableFrom(type))
      {
        return null;
      }
      if (type == typeof(Camera))
      {
        return _cameras.TryGetValue(name, out var camera) ? camera : _cameras["MainCamera"];
      }
      Component found;
      if (_scene.TryGetValue(type, out found) && found != null)
      {
        return found;
      }
      found = chain.FirstOrDefault(type.IsInstanceOfType);
      if (found != null)
      {
        return found;
      }
      // A skeleton and its renderer sit on the animator's own object.
      if (owner is SkeletonAnimator && (typeof(SkeletonRenderer).IsAssignableFrom(type) || typeof(SkeletonGraphic).IsAssignableFrom(type)))
      {
        return owner.GetComponent(type) ?? Add(owner.gameObject, type, chain);
      }
      var go = Child(LabelParent(owner, name), name, Vector2.zero, 0f);
      Type extra;
      if (FieldExtras.TryGetValue(owner.GetType().Name + "." + field.Name, out extra))
      {
        go.AddComponent(extra);
      }
      return type == typeof(Transform) || type == typeof(RectTransform) ? (Object)go.transform : Add(go, type, chain);
    }

    /// <summary>
    /// A label ("FooText" or "FooBarText" beside "FooButton" or "FooContainer", or as LabelHolders
    /// says) sits on that object, so it hides with it.
    /// </summary>
    static GameObject LabelParent(Component owner, string name)
    {
      string stem = name.EndsWith("Text") ? name.Substring(0, name.Length - 4) : "";
      string holderName;
      object holder = LabelHolders.TryGetValue(owner.GetType().Name + "." + name, out holderName) ? owner.GetType().GetField(holderName).GetValue(owner) : null;
      while (holder == null && stem.Length > 0)
      {
        var button = owner.GetType().GetField(stem + "Button");
        var container = owner.GetType().GetField(stem + "Container");
        holder = (button == null ? null : button.GetValue(owner)) ?? (container == null ? null : container.GetValue(owner));
        // "BundleRemainTime" is tried as "BundleRemain", then "Bundle".
        stem = stem.Substring(0, Math.Max(0, Array.FindLastIndex(stem.ToCharArray(), char.IsUpper)));
      }
      return holder == null ? owner.gameObject : holder is Component ? ((Component)holder).gameObject : (GameObject)holder;
    }

    /// <summary>Adds the component (a concrete one for a base type), what the code expects beside it, and fills it.</summary>
    Component Add(GameObject go, Type type, List<Component> chain)
    {
      if (type == typeof(LayoutGroup))
      {
        // List grids: scroll-to-top code looks for a VerticalLayoutGroup, rows for a ScrollRect above them.
        type = typeof(VerticalLayoutGroup);
        go.AddComponent<ScrollRect>();
      }
      if (typeof(BaseElementView).IsAssignableFrom(type))
      {
        // A row hides its first child when scrolled away.
        Child(go, "Content", Vector2.zero, 0f);
      }
      var component = go.AddComponent(type);
      if (component is Text)
      {
        go.AddComponent<Outline>();
      }
      if (component is SkeletonAnimator || component is SkeletonRenderer)
      {
        if (go.GetComponent<Renderer>() == null)
        {
          go.AddComponent<Renderer>();
        }
      }
      // Every skeleton gets the placeholder clips of its animator; clips not listed last 1 s with no events.
      if (component is SkeletonRenderer)
      {
        ((SkeletonRenderer)component).skeletonDataAsset = Clips(go.GetComponent<SkeletonAnimator>());
      }
      if (component is SkeletonGraphic)
      {
        ((SkeletonGraphic)component).skeletonDataAsset = Clips(go.GetComponent<SkeletonAnimator>());
      }
      if (type.Assembly == GameAssembly)
      {
        Fill(component, chain);
      }
      return component;
    }

    static bool IsPrefabField(FieldInfo field)
    {
      return field.Name.EndsWith("Prefab") || field.Name.EndsWith("Effect") || field.Name.EndsWith("effect");
    }

    GameObject Prefab(Type owner, FieldInfo field)
    {
      Type type;
      if (!PrefabComponents.TryGetValue(owner.Name + "." + field.Name, out type) && !PrefabComponents.TryGetValue(field.Name, out type))
      {
        string name = field.Name.EndsWith("Prefab") ? field.Name.Substring(0, field.Name.Length - 6) : null;
        type = name == null ? null : GameType(name) ?? GameType(name + "View");
      }
      return type == null ? Prefab(field.Name, null) : Prefab(type.Name, type);
    }

    /// <summary>An active object under the inactive prefab root: never updated, copies start active.</summary>
    GameObject Prefab(string name, Type type)
    {
      GameObject prefab;
      if (_prefabs.TryGetValue(name, out prefab))
      {
        return prefab;
      }
      prefab = Child(_prefabRoot, name, Vector2.zero, 0f);
      _prefabs[name] = prefab;
      if (type == typeof(TowerView) || type == typeof(EnemyView))
      {
        prefab.tag = type == typeof(TowerView) ? "Tower" : "Enemy";
        Box(prefab, type == typeof(TowerView) ? new Vector3(1.6f, 1.6f, 1f) : new Vector3(0.8f, 0.8f, 1f));
      }
      if (type == typeof(EnemySkillEffect))
      {
        // Its hit reads the sorting order of a renderer in its children.
        prefab.AddComponent<Renderer>();
      }
      if (type != null)
      {
        Add(prefab, type, new List<Component>());
      }
      else
      {
        // A plain effect plays one clip and is then despawned.
        Add(prefab, typeof(EffectAnimator), new List<Component>());
      }
      return prefab;
    }

    static Type GameType(string name)
    {
      return GameAssembly.GetTypes().FirstOrDefault(t => t.Name == name && !t.IsAbstract && typeof(Component).IsAssignableFrom(t));
    }

    /// <summary>What Resources.Load must give: tutorials, store glitter, effects by id.</summary>
    void RegisterResources()
    {
      foreach (var field in typeof(Tutorial).GetFields(BindingFlags.Public | BindingFlags.Static))
      {
        string tutorialName = (string)field.GetValue(null);
        Resources.Register("Views/UI/Tutorial/" + tutorialName, Prefab(tutorialName, typeof(TutorialView)));
      }
      Resources.Register("Views/UI/StoreProduct/Glitter101", Prefab("Glitter", null));
      Resources.Register("Effects/EnemyHealEffect", Prefab("EnemyHealEffect", null));
      for (int id = 1; id <= 20; id++)
      {
        Resources.Register("Effects/Tower" + id + "Attack", Prefab("TowerAttack", typeof(TowerAttack)));
        foreach (string suffix in new[] { "", "2", "3" })
        {
          Resources.Register("Effects/Tower" + id + "Skill" + suffix, Prefab("TowerSkillEffect", typeof(TowerSkillEffect)));
        }
        Resources.Register("Effects/Enemy" + id + "Attack", Prefab("EnemyAttack", typeof(EnemyAttack)));
        Resources.Register("Effects/Enemy" + id + "Skill", Prefab("EnemySkillEffect", typeof(EnemySkillEffect)));
        Resources.Register("Effects/PlayerSkill" + id, Prefab("PlayerSkillEffect", typeof(PlayerSkillEffect)));
      }
    }

    /// <summary>The events the code waits for, at placeholder times.</summary>
    static SkeletonDataAsset Clips(SkeletonAnimator animator)
    {
      var asset = new SkeletonDataAsset();
      switch (animator)
      {
        case TowerAnimator _:
          asset.AddClip("Attack", 0.5f, ("attack", 0.25f)).AddClip("AttackBack", 0.5f, ("attack", 0.25f));
          asset.AddClip("SkillAttack", 0.6f, ("skill_attack", 0.3f)).AddClip("SkillAttackBack", 0.6f, ("skill_attack", 0.3f));
          break;
        case EnemyAnimator _:
          asset.AddClip("Attack", 0.6f, ("attack", 0.3f)).AddClip("SkillAttack", 0.6f, ("skill_attack", 0.3f)).AddClip("Die", 0.5f);
          break;
        case PlayerAnimator _:
          asset.AddClip("SkillCast", 0.6f, ("skill_attack", 0.3f)).AddClip("ChestThrow", 1f, ("chest_throw", 0.5f));
          break;
        case IntroAnimator _:
          asset.AddClip("animation", 3f, ("finish", 2.9f));
          break;
        case EffectAnimator _:
          asset.AddClip("animation", 0.5f);
          break;
      }
      return asset;
    }
  }
}
