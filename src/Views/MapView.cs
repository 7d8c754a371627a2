/*
 * Runs one tower-defense map: it sets up cameras, waypoints, obstacles and the map's chest and NPC
 * views, then plays each wave as a coroutine that turns the wave config's enemy sequence into
 * WaveNode entries and spawns enemies at the entrances. Enemies ask GetNextWaypoint for their
 * route, which depends on enemy type and on which obstacle slots still stand. A remaining-enemy
 * counter, set from the parsed nodes and changed by summons and despawns, decides when the wave
 * ends; at zero it chains the orb, skill-unlock and completion overlays. Taps are raycast to cast
 * player skills or open tower info, while a realtime coroutine switches the player between idle,
 * panic and yawn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using VELTEVEX.Business;
using VELTEVEX.Managers;
using Melsatra;
using UnityEngine;
using UnityEngine.EventSystems;

namespace VELTEVEX.Views
{
  /// <summary>
  /// Init must run before the spawn methods, because InitMap builds WaypointDict, which they all
  /// read. PlayerView is only set by SpawnPlayer, which Init does not call, so SpawnPlayer must run
  /// before StartWave or any player animation method.
  /// </summary>
  public class MapView : BaseView
  {
    /// <summary>
    /// Cache behind the CharacterManager property, filled on first access.
    /// </summary>
    private CharacterManager _CharacterManager;

    public SpriteRenderer Map;
    /// <summary>
    /// Live enemy views of the current wave; skill casts iterate it, and DespawnEnemy and
    /// ClearEnemyWave remove from it.
    /// </summary>
    public List<EnemyView> EnemyViewList = new List<EnemyView>();
    public TowerRange TowerRange;
    public List<Transform> TowerSlotList;
    /// <summary>
    /// Names must be unique, since InitMap keys WaypointDict by object name and ToDictionary throws
    /// on a duplicate.
    /// </summary>
    public List<Transform> WaypointList;
    public List<Transform> EntranceList;
    /// <summary>
    /// Each object name must end in "_&lt;number&gt;"; InitMap parses that suffix to look up the
    /// matching user obstacle.
    /// </summary>
    public List<ObstacleView> ObstacleViewList;
    /// <summary>
    /// Rebuilt from the wave config by ParseEnemySequence at the start of every wave.
    /// </summary>
    public List<WaveNode> WaveNodeList = new List<WaveNode>();
    public Camera MainCamera;
    public Camera MapCamera;
    /// <summary>
    /// Also applied to the salesman and bonusman views.
    /// </summary>
    public float PlayerScale = 1.2f;

    /// <summary>
    /// Wave enemies not yet despawned; the wave is complete when DespawnEnemy brings it to exactly
    /// zero.
    /// </summary>
    private int _remainEnemyCount;
    /// <summary>
    /// Starts equal to the remaining count and grows with every summoned or extra spawned enemy.
    /// </summary>
    private int _totalEnemyCount;

    /// <summary>
    /// Ticks down in the idle coroutine; when it reaches zero an idle player starts yawning.
    /// </summary>
    private float _yawnCountdown;
    /// <summary>
    /// True while an enemy is near the exit; it chooses Panic or Idle as the loop that follows a
    /// one-shot player animation.
    /// </summary>
    private bool _playerPanic;

    /// <summary>
    /// Orb-dropping attacking heroes in the current wave, compared with the wave's collected count
    /// by CanEarnHeroEnemy.
    /// </summary>
    public int HeroEnemyCount;
    public int SpecialEnemyCount;

    /// <summary>
    /// Screen position saved at tap time so the skill lands where the player tapped, even if the
    /// pointer has moved before CastPlayerSkill runs.
    /// </summary>
    private Vector3 _skillMousePosition = Vector3.zero;
    private UserPlayerSkill _currentUserPlayerSkill;

    public CharacterManager CharacterManager
    {
      // Resolved from SC once and then reused.
      get
      {
        if (_CharacterManager == null)
        {
          _CharacterManager = SC.Resolve < CharacterManager > ();
        }

        return _CharacterManager;
      }
    }

    public UserData UserData { get; set; }

    public UserWave UserWave { get; set; }

    public UserPlayerSkill RestoreObstacle { get; set; }

    public StandbyEnemyView StandbyEnemyView { get; set; }

    public PlayerView PlayerView { get; set; }

    public TreasureChestView TreasureChestView { get; set; }

    public SalesmanView SalesmanView { get; set; }

    public BonusmanView BonusmanView { get; set; }

    public Dictionary < string, Transform > WaypointDict { get; set; }

    /// <summary>
    /// The order matters: InitMap must build WaypointDict and place NpcEntrance before the chest
    /// and NPC views are positioned from it.
    /// </summary>
    public void Init()
    {
      // GameObject.Find returns null if no object has this name, and GetComponent would then
      // throw.
      MainCamera = GameObject.Find("MainCamera").GetComponent < Camera > ();
      MapCamera = GameObject.Find("MapCamera").GetComponent < Camera > ();

      UserData = UserService.UserData;

      InitMap();

      SpawnTreasureChest();
      SpawnSalesman();
      SpawnBonusman();

      InitUpdateStandbyEnemyView();

      HideTowerRange();
      ResetYawnCountdown();

      UpdateMapImage();
    }

    public void UpdateMapImage()
    {
      Map map = UserService.GetMap(UserData.CurrentMapId);
      // Loads the sprite from "Textures/<ImageName>" under Resources; UnloadUnusedAssets then
      // frees the previous map sprite once nothing references it.
      Map.sprite = Resources.Load < Sprite > ("Textures/" + map.ImageName);

      Resources.UnloadUnusedAssets();
    }

    public void InitUpdateStandbyEnemyView()
    {
      // Puts a hero that is already on the map at wave start in place before the wave runs;
      // transition false places it straight at HeroSpot without a walk-in.
      List < EnemyWave > enemyWaveList = UserService.GetEnemyWaveList("Hero", UserData.CurrentMapId, UserData.CurrentWave);
      if (enemyWaveList != null)
      {
        EnemyWave enemyWave = enemyWaveList.FirstOrDefault(x => x.HeroActionType != "StandbyTransitionIn" && x.HeroActionType != "SpawnAttack");
        if (enemyWave != null)
        {
          // Standby or TransitionOut
          SpawnStandbyEnemy(enemyWave, false);
        }
      }
    }

    public void InitMap()
    {
      WaypointDict = WaypointList.ToDictionary(x => x.gameObject.name, x => x);

      // Camera.aspect is width over height: a 1080x1920 portrait screen gives 0.5625 and keeps the
      // scene position, while a 3:4 screen (0.75) moves NpcEntrance to local (7, -8.5).
      if (MainCamera.aspect > 0.7f)
      {
        WaypointDict["NpcEntrance"].transform.localPosition = new Vector3(7f, -8.5f, 0f);
      }

      foreach (ObstacleView obstacleView in ObstacleViewList)
      {
        // An object named "Obstacle_3" yields "3" and loads user obstacle 3; a name without a
        // numeric suffix makes int.Parse throw.
        obstacleView.Init(UserService.GetUserObstacle(int.Parse(obstacleView.gameObject.name.Split('_').Last())));
      }
    }

    public void StartWave()
    {
      foreach (ObstacleView obstacleView in ObstacleViewList)
      {
        obstacleView.UpdateUserObstacle();
      }

      // ClearEnemyWave calls StopAllCoroutines, so the previous wave's coroutines end here, and
      // the new ones must be started after it.
      ClearEnemyWave();

      StartCoroutine(UpdatePlayerIdleAnimation());
      StartCoroutine(SpawnWave());
    }

    /// <summary>
    /// Walks the nodes in order: delay nodes pause the wave, hero nodes are handled once each, and
    /// other nodes spawn their enemies one second apart.
    /// </summary>
    public IEnumerator SpawnWave()
    {
      LoopPlayerAnimation("Idle");

      Debug.Log("spawn map " + UserData.CurrentMapId + " wave " + UserData.CurrentWave);
      UserWave = UserService.GetUserWave(UserData.CurrentMapId, UserData.CurrentWave);

      ParseEnemySequence();

      // Standby and StandbyTransitionIn hero nodes produce no enemy view in the loop below, so
      // they are left out. Example: 3 small enemies, one StandbyTransitionIn hero and one
      // StandbyAttack hero give 4.
      _remainEnemyCount = WaveNodeList.Where(x => x.EnemyCount > 0 && x.EnemyWave.HeroActionType != "StandbyTransitionIn" && x.EnemyWave.HeroActionType != "Standby").Sum(x => x.EnemyCount);
      _totalEnemyCount = _remainEnemyCount;

      foreach (WaveNode waveNode in WaveNodeList)
      {
        // Delay nodes always have EnemyCount 0 after parsing, so the two branches never overlap.
        if (waveNode.Delay > 0f)
        {
          yield return new WaitForSeconds(waveNode.Delay);
        }
        else if (waveNode.EnemyCount > 0)
        {
          // SpawnAttack heroes skip this branch and enter through the entrances like ordinary
          // enemies.
          if (waveNode.EnemyWave.EnemyType == "Hero" && waveNode.EnemyWave.HeroActionType != "SpawnAttack")
          {
            if (waveNode.EnemyWave.HeroActionType == "StandbyTransitionIn")
            {
              // Keeps a standby hero already placed by InitUpdateStandbyEnemyView instead of
              // spawning a second one.
              if (StandbyEnemyView == null)
              {
                SpawnStandbyEnemy(waveNode.EnemyWave, true);
              }
            }
            else if (waveNode.EnemyWave.HeroActionType == "StandbyAttack")
            {
              // The standby figure is replaced by a real enemy at HeroSpot; only one is spawned,
              // matching the count of 1 that ParseEnemySequence enforces.
              if (StandbyEnemyView != null)
              {
                DespawnStandbyEnemyView();
              }

              SoundManager.PlayMusic("background_music_hero");
              SpawnEnemy(waveNode.EnemyWave, WaypointDict["HeroSpot"]);
              ViewManager.TransitionOverlayView.ShowHeroAttackOverlay(waveNode.EnemyWave.EnemyId, null);
            }
          }
          else
          {
            for (int i = 0; i < waveNode.EnemyCount; i++)
            {
              Transform initialWaypoint;

              // Until that tutorial is finished every enemy enters at Entrance_1; after it, each
              // enemy picks either entrance with equal chance.
              if (!UserService.IsTutorialFinished("Wave3LikeBubble"))
              {
                initialWaypoint = WaypointDict["Entrance_1"];
              }
              else
              {
                initialWaypoint = UnityEngine.Random.value < 0.5f ? WaypointDict["Entrance_1"] : WaypointDict["Entrance_2"];
              }

              SpawnEnemy(waveNode.EnemyWave, initialWaypoint);

              // Scaled-time wait, so it stretches while the game is paused; it also follows the
              // last enemy of a node, before the next node starts.
              yield return new WaitForSeconds(1f);
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns an enemy's next target. goDown is the enemy's own flag, read and updated by
    /// reference across calls. Fixed links are checked first, then Special and non-attacking Hero
    /// enemies follow a set zigzag, while all others move through floors of four slots.
    /// </summary>
    public Transform GetNextWaypoint(EnemyWave enemyWave, Transform currentWaypoint, ref bool goDown)
    {
      switch (currentWaypoint.name)
      {
        case "HeroEntrance":
          return WaypointDict["HeroSpot"];
        case "HeroSpot":
          goDown = false;
          return WaypointDict["Waypoint_3"];
        case "Entrance_1":
          goDown = false;
          return WaypointDict["Waypoint_2"];
        case "Entrance_2":
          goDown = false;
          return WaypointDict["Waypoint_3"];
        case "Waypoint_13":
        case "Waypoint_14":
        case "Waypoint_15":
        case "Waypoint_16":
          return WaypointDict["BottomMiddleSpot"];
        case "BottomMiddleSpot":
          return WaypointDict["Exit"];
      }


      // Their route: Waypoint_2 or 3, then 1, 5, 8, 12, 9, 13, BottomMiddleSpot, Exit, NpcSpot and
      // NpcEntrance.
      if (((enemyWave.EnemyType == "Special") || (enemyWave.EnemyType == "Hero" && enemyWave.Attack == 0)))
      {
        switch (currentWaypoint.name)
        {
          case "Waypoint_2":
            goDown = true;
            return WaypointDict["Waypoint_1"];
          case "Waypoint_3":
            goDown = true;
            return WaypointDict["Waypoint_1"];
          case "Waypoint_1":
            goDown = false;
            return WaypointDict["Waypoint_5"];
          case "Waypoint_5":
            goDown = true;
            return WaypointDict["Waypoint_8"];
          case "Waypoint_8":
            goDown = false;
            return WaypointDict["Waypoint_12"];
          case "Waypoint_12":
            goDown = true;
            return WaypointDict["Waypoint_9"];
          case "Waypoint_9":
            goDown = false;
            return WaypointDict["Waypoint_13"];
          case "Exit":
            return WaypointDict["NpcSpot"];
          case "NpcSpot":
            return WaypointDict["NpcEntrance"];
        }
      }
      else
      {
        // Slot number from a name such as "Waypoint_6"; slots form floors 1-4, 5-8, 9-12 and
        // 13-16, with slot n+4 directly below slot n.
        int slot = int.Parse(currentWaypoint.gameObject.name.Split('_').Last());

        // goDown true means the enemy last moved sideways and now drops to the slot below. A Small
        // enemy stays on its floor if its own slot is blocked; other types always drop. Example:
        // at Waypoint_6, not blocked, it goes to Waypoint_10.
        if (goDown)
        {
          if (!IsBlocked(slot) || enemyWave.EnemyType != "Small")
          {
            goDown = false;

            if (slot == 9)
            {
              UserService.CheckStartTutorial("Wave2ExclamationBubble");
            }

            return WaypointDict["Waypoint_" + (slot + 4)];
          }
        }

        // Otherwise the enemy picks a waypoint on its current floor and is marked to drop on the
        // next call.
        goDown = true;

        // Integer division gives the floor: slot 8 gives 8/4 = 2, and since 8 % 4 == 0 it becomes
        // 1, so the range is 5..8; slot 5 gives 1 directly.
        int floor = slot / 4;
        if (slot % 4 == 0)
        {
          floor--;
        }

        var targetWaypointList = new List < Transform > ();

        // The candidates can include the enemy's current waypoint.
        for (int i = 1 + (floor * 4); i <= (floor + 1) * 4; i++)
        {
          if (enemyWave.EnemyType == "Small")
          {
            // Small enemy: bypass blocked slot
            if (!IsBlocked(i))
            {
              targetWaypointList.Add(WaypointDict["Waypoint_" + i]);
            }
          }
          else
          {
            // Middle, Hero, Static: cannot go to Waypoint 1 and 4 if slot 2 & 3 is blocked
            if ((i == 1 || i == 4) && (IsBlocked(2) && IsBlocked(3)))
            {
              continue;
            }

            targetWaypointList.Add(WaypointDict["Waypoint_" + i]);
          }
        }

        // Orders the candidates by a random key and takes the first one; First throws if the
        // filters removed every candidate.
        return targetWaypointList.OrderBy(x => UnityEngine.Random.value).First();
      }

      // Reached by Special or non-attacking Hero enemies at a waypoint missing from their table,
      // such as NpcEntrance.
      return null;
    }

    public bool IsBlocked(int slot)
    {
      // An obstacle blocks only while its health is above zero; its Slot number matches the
      // Waypoint_N numbering.
      return ObstacleViewList.Any(x => x.UserObstacle.Slot == slot && x.UserObstacle.Health > 0);
    }

    /// <summary>
    /// Reuses an existing standby view. transition true starts it at HeroEntrance so it walks in;
    /// false places it at HeroSpot.
    /// </summary>
    public void SpawnStandbyEnemy(EnemyWave enemyWave, bool transition)
    {
      if (StandbyEnemyView == null)
      {
        StandbyEnemyView = CharacterManager.SpawnStandbyEnemyView();
      }

      StandbyEnemyView.transform.position = transition ? WaypointDict["HeroEntrance"].position : WaypointDict["HeroSpot"].position;
      StandbyEnemyView.transform.localScale = Vector3.one;
      StandbyEnemyView.Init(enemyWave, transition ? WaypointDict["HeroEntrance"] : WaypointDict["HeroSpot"]);
    }

    public void DespawnStandbyEnemyView()
    {
      if (StandbyEnemyView != null)
      {
        CharacterManager.Despawn(StandbyEnemyView.gameObject);
        StandbyEnemyView = null;
      }
    }

    /// <summary>
    /// Reuses the existing player view and resets its position, scale and state.
    /// </summary>
    public void SpawnPlayer()
    {
      if (PlayerView == null)
      {
        PlayerView = CharacterManager.SpawnPlayerView();
      }

      PlayerView.transform.position = WaypointDict["PlayerSpot"].position;
      PlayerView.transform.localScale = Vector3.one * PlayerScale;
      PlayerView.Init();
    }

    /// <summary>
    /// Plays the animation once, then queues Panic or Idle as a loop, based on the panic state at
    /// call time.
    /// </summary>
    public void PlayPlayerAnimation(string animationType)
    {
      switch (animationType)
      {
        case "SkillCast":
          SoundManager.PlaySkillCast();
          break;
      }

      PlayerView.PlayerAnimator.PlayAnimation(animationType, false);

      if (_playerPanic)
      {
        PlayerView.PlayerAnimator.AppendAnimation("Panic", true);
      }
      else
      {
        PlayerView.PlayerAnimator.AppendAnimation("Idle", true);
      }
    }

    public void LoopPlayerAnimation(string animationType)
    {
      PlayerView.PlayerAnimator.PlayAnimation(animationType, true);
    }

    public void StopPlayerAnimation()
    {
      PlayerView.PlayerAnimator.StopAnimation();
    }

    public string GetPlayerAnimationName()
    {
      return PlayerView.PlayerAnimator.CurrentAnimation;
    }

    public void ResetYawnCountdown()
    {
      // At 0.1 per tick this lasts 300 ticks of the idle coroutine, about 30 seconds at normal
      // speed.
      _yawnCountdown = 30f;
    }

    /// <summary>
    /// Uses realtime waits, so it keeps polling while timeScale is zero; it runs until
    /// StopAllCoroutines ends it.
    /// </summary>
    public IEnumerator UpdatePlayerIdleAnimation()
    {
      while (true)
      {
        if (!UserService.IsTutorialFinished("Wave3LikeBubble"))
        {
          yield return new WaitForSecondsRealtime(1f);
          continue;
        }

        if (UserData != null && UserData.ActionType == "WaveActive")
        {
          bool hasEnemyNear = false;
          // 3D box centred on Exit with half extents (3, 2.5, 0) * 66.5 = (199.5, 166.25, 0); only
          // 3D colliders tagged "Enemy" count.
          Collider[] colliders = Physics.OverlapBox(WaypointDict["Exit"].transform.position, new Vector3(3f, 2.5f) * 66.5f);
          foreach (Collider col in colliders)
          {
            if (col.tag == "Enemy")
            {
              hasEnemyNear = true;
              break;
            }
          }

          // Switches only when the state changes, so the looping animation is not restarted on
          // every tick.
          if (!_playerPanic && hasEnemyNear)
          {
            _playerPanic = true;
            LoopPlayerAnimation("Panic");
          }
          else if (_playerPanic && !hasEnemyNear)
          {
            _playerPanic = false;
            LoopPlayerAnimation("Idle");
          }

          if (!_playerPanic)
          {
            // Counts down only at exactly normal speed, so a paused or sped-up game does not
            // advance the yawn.
            if (_yawnCountdown > 0f && Time.timeScale == 1f)
            {
              _yawnCountdown -= 0.1f;
            }

            // Only an Idle player starts yawning, so SkillCast or Smirk is never cut short.
            if (_yawnCountdown <= 0f && GetPlayerAnimationName() == "Idle")
            {
              LoopPlayerAnimation("Yawn");
            }
          }
        }

        yield return new WaitForSecondsRealtime(0.1f);
      }
    }

    public void SpawnTreasureChest()
    {
      if (TreasureChestView == null)
      {
        TreasureChestView = CharacterManager.SpawnTreasureChestView();
      }

      TreasureChestView.transform.position = WaypointDict["TreasureChest"].position;
      TreasureChestView.transform.localScale = Vector3.one;
      TreasureChestView.Init();
    }

    public void PlayTreasureChestAnimation(string animationType)
    {
      TreasureChestView.TreasureChestAnimator.PlayAnimation(animationType, false);
      // Runs the chest animation at the current game speed.
      TreasureChestView.TreasureChestAnimator.SkeletonAnimation.timeScale = ViewManager.GameSpeed;

      switch (animationType)
      {
        case "TransitionIn":
          // TransitionIn settles into Idle; TransitionOut plays the loss sound and ends in "None".
          TreasureChestView.TreasureChestAnimator.AppendAnimation("Idle", false);
          break;
        case "TransitionOut":
          SoundManager.Play("sfx_lose_treasure_box");
          TreasureChestView.TreasureChestAnimator.AppendAnimation("None", false);
          break;
      }
    }

    public void SpawnSalesman()
    {
      if (SalesmanView == null)
      {
        SalesmanView = CharacterManager.SpawnSalesmanView();
      }

      // Starts at NpcEntrance, which InitMap may already have moved for wide screens.
      SalesmanView.transform.position = WaypointDict["NpcEntrance"].position;
      SalesmanView.transform.localScale = Vector3.one * PlayerScale;
      SalesmanView.Init();
    }

    public void SpawnBonusman()
    {
      if (BonusmanView == null)
      {
        BonusmanView = CharacterManager.SpawnBonusmanView();
      }

      BonusmanView.transform.position = WaypointDict["NpcEntrance"].position;
      BonusmanView.transform.localScale = Vector3.one * PlayerScale;
      BonusmanView.Init();
    }

    /// <summary>
    /// EnemySequence is a comma-separated list of "a-b" entries: when b is "t", a is a delay in
    /// seconds; otherwise a is a count and b an enemy id. Example: "3-101,2-t,1-205" yields 3 of
    /// enemy 101, a 2-second wait, then 1 of enemy 205.
    /// </summary>
    public void ParseEnemySequence()
    {
      WaveConfig waveConfig = UserService.GetWaveConfig(UserData.CurrentWave, UserData.CurrentMapId);

      WaveNodeList.Clear();

      HeroEnemyCount = 0;
      SpecialEnemyCount = 0;

      string[] sequence = waveConfig.EnemySequence.Split(',');
      foreach (string item in sequence)
      {
        var waveNode = new WaveNode();

        string[] entryParts = item.Split('-');
        if (entryParts.Last() == "t")
        {
          waveNode.Delay = float.Parse(entryParts.First());
        }
        else
        {
          waveNode.EnemyCount = int.Parse(entryParts.First());

          if (waveNode.EnemyCount > 0)
          {
            Enemy enemyData = UserService.GetEnemy(int.Parse(entryParts.Last()));
            waveNode.EnemyWave = UserService.GetEnemyWave(enemyData.EnemyType, UserData.CurrentMapId, UserData.CurrentWave, enemyData.EnemyId);

            // fix hero enemy count > 1 in StandbyAttack
            if (waveNode.EnemyWave != null && waveNode.EnemyWave.EnemyType == "Hero" &&
                waveNode.EnemyWave.HeroActionType == "StandbyAttack" && waveNode.EnemyCount > 1)
            {
              waveNode.EnemyCount = 1;
              Debug.LogWarning("wave " + waveNode.EnemyWave.Wave + " enemy " + waveNode.EnemyWave.EnemyId + ", wrong count for standby enemy");
            }

            // Only heroes that attack and can drop orbs count toward what CanEarnHeroEnemy allows.
            if (waveNode.EnemyWave.EnemyType == "Hero" && (waveNode.EnemyWave.HeroActionType == "StandbyAttack" || waveNode.EnemyWave.HeroActionType == "SpawnAttack"))
            {
              if (waveNode.EnemyWave.OrbDropChance > 0)
              {
                HeroEnemyCount += waveNode.EnemyCount;
              }
            }

            if (waveNode.EnemyWave.EnemyType == "Special")
            {
              SpecialEnemyCount += waveNode.EnemyCount;
            }
          }
        }

        // Entries with zero delay and zero count, such as "0-t" or "0-101", are dropped.
        if (waveNode.Delay > 0f || waveNode.EnemyCount > 0)
        {
          WaveNodeList.Add(waveNode);
        }
      }

      if (HeroEnemyCount > 0 || SpecialEnemyCount > 0)
      {
        Debug.Log("hero enemy count: " + HeroEnemyCount + ", special enemy count: " + SpecialEnemyCount);
      }
    }

    public bool CanEarnHeroEnemy()
    {
      return UserWave.HeroEnemyCollectCount < HeroEnemyCount;
    }

    public bool CanEarnSpecialEnemy()
    {
      return UserWave.SpecialEnemyCollectCount < SpecialEnemyCount;
    }

    /// <summary>
    /// Summons stop once no wave enemy remains, so nothing can be added after the last despawn.
    /// </summary>
    public bool CanSummonEnemy()
    {
      return _remainEnemyCount > 0;
    }

    /// <summary>
    /// Adds an enemy in the middle of a wave at any position. nextWaypoint and goDown let it
    /// continue an existing path, and unlike SpawnEnemy it raises both counters so the wave also
    /// waits for it.
    /// </summary>
    public EnemyView SummonEnemy(EnemyWave enemyWave, Vector3 summonPosition, Transform initialWaypoint, Transform nextWaypoint = null, bool goDown = false)
    {
      if (!CanSummonEnemy())
      {
        return null;
      }

      var enemyView = CharacterManager.SpawnEnemyView();
      enemyView.transform.position = summonPosition;
      enemyView.transform.localScale = Vector3.one;
      enemyView.Init(enemyWave, initialWaypoint, nextWaypoint, goDown);

      EnemyViewList.Add(enemyView);

      var userEnemy = UserService.GetUserEnemy(enemyWave.EnemyId);
      UserService.UnlockUserEnemy(userEnemy);

      _totalEnemyCount++;
      _remainEnemyCount++;

      return enemyView;
    }

    /// <summary>
    /// Leaves the counters unchanged, since SpawnWave already counted these enemies from the nodes.
    /// </summary>
    public void SpawnEnemy(EnemyWave enemyWave, Transform initialWaypoint)
    {
      var enemyView = CharacterManager.SpawnEnemyView();
      enemyView.transform.position = initialWaypoint.position;
      enemyView.transform.localScale = Vector3.one;
      enemyView.Init(enemyWave, initialWaypoint);

      EnemyViewList.Add(enemyView);

      var userEnemy = UserService.GetUserEnemy(enemyWave.EnemyId);
      UserService.UnlockUserEnemy(userEnemy);
    }

    /// <summary>
    /// Each despawn lowers the remaining count. At exactly zero the end chain runs: an optional
    /// complete-wave overlay if orbs were earned, then CheckUnlockActivePlayerSkill, an optional
    /// unlock overlay, and CheckCompleteWave, each passed on as a callback.
    /// </summary>
    public void DespawnEnemy(EnemyView enemyView)
    {
      _remainEnemyCount--;

      EnemyViewList.Remove(enemyView);

      CharacterManager.Despawn(enemyView.gameObject);

      if (_remainEnemyCount == 0)
      {
        long orb = UserService.GetClearWaveEarnOrb();
        if (orb > 0)
        {
          ViewManager.TransitionOverlayView.ShowCompleteWaveOverlay(CheckUnlockActivePlayerSkill);
        }
        else
        {
          CheckUnlockActivePlayerSkill();
        }
      }
    }

    public void CheckUnlockActivePlayerSkill()
    {
      UserPlayerSkill userPlayerSkill = UserService.GetNextWaveUnlockPlayerSkill();
      if (userPlayerSkill != null)
      {
        // Shows the unlock on the main-menu skill button that holds this skill, then continues to
        // CheckCompleteWave.
        ViewManager.TransitionOverlayView.ShowUnlockSkillButtonOverlay(ViewManager.MainMenuView.SkillButtonList.First(x => x.UserPlayerSkill == userPlayerSkill), CheckCompleteWave);
      }
      else
      {
        CheckCompleteWave();
      }
    }

    public void CheckCompleteWave()
    {
      // Rechecks the count, so completion is skipped if a summon raised it again while the
      // overlays were shown.
      if (_remainEnemyCount == 0)
      {
        Debug.Log("map " + UserData.CurrentMapId + " wave " + UserData.CurrentWave + " clear!");

        _playerPanic = false;
        ViewManager.TowerListView.TowerClearTargetAndDebuff();

        // A yawning player completes the wave at once; otherwise Smirk plays once, followed by
        // Idle since panic was just cleared, and the smirk bubble is shown.
        if (GetPlayerAnimationName() == "Yawn")
        {
          UserService.CompleteWave();
        }
        else
        {
          PlayPlayerAnimation("Smirk");
          PlayerView.ShowSmirkBubble();
        }
      }
    }

    public void LoseGame()
    {
      // The loss is recorded first; the coroutine below only plays the animations and then shows
      // the panel.
      UserService.LoseWave();

      StartCoroutine(LoseGameAnimation());
    }

    public IEnumerator LoseGameAnimation()
    {
      _playerPanic = false;

      StopPlayerAnimation();
      LoopPlayerAnimation("LoseWave");

      yield return new WaitForSecondsRealtime(0.5f);

      PlayTreasureChestAnimation("TransitionOut");

      // Scaled by game speed to match the chest animation: at GameSpeed 2 the wait is 3 seconds.
      yield return new WaitForSecondsRealtime(6f / ViewManager.GameSpeed);

      LoopPlayerAnimation("Idle");
      PlayTreasureChestAnimation("Idle");

      ViewManager.MapView.DespawnStandbyEnemyView();
      ViewManager.MapView.ClearEnemyWave();

      ViewManager.LoseWavePanelView.Show();
      ViewManager.LoseWavePanelView.Init();
    }

    /// <summary>
    /// Pauses, stops every coroutine started on this view, despawns all listed enemies and clears
    /// tower targets, then lets ViewManager decide whether to resume. The counters are not reset
    /// here; SpawnWave sets them again.
    /// </summary>
    public void ClearEnemyWave()
    {
      ViewManager.PauseGame();

      StopAllCoroutines();

      foreach (EnemyView enemyView in EnemyViewList)
      {
        CharacterManager.Despawn(enemyView.gameObject);
      }

      EnemyViewList.Clear();

      ViewManager.TowerListView.TowerClearTargetAndDebuff();

      ViewManager.CheckResumeGame();
    }

    /// <summary>
    /// Buff skills apply to every enemy in the list, SlowAllTower goes to the towers, and HealEnemy
    /// heals each enemy; any other type does nothing.
    /// </summary>
    public void CastEnemySkill(EnemySkill enemySkill)
    {
      switch (enemySkill.EnemySkillType)
      {
        case "DefenceBuff":
        case "SpeedBuff":
        case "DefenceSpeedBuff":
        case "Charge":
        case "ChargeAndAttackBuff":
        case "ProtectBuff":
          foreach (EnemyView enemyView in EnemyViewList)
          {
            enemyView.AddToEnemySkillBuffList(enemySkill.EnemySkillType, enemySkill.Amount, enemySkill.Duration);
          }

          break;
        case "SlowAllTower":
          ViewManager.TowerListView.TakeEnemySkillAllTower(enemySkill);
          break;
        case "HealEnemy":
          foreach (EnemyView enemyView in EnemyViewList)
          {
            enemyView.TakeHealing(enemySkill);
          }

          break;
      }
    }

    public void UpdateMapCamera()
    {
      if (ViewManager.IsEditMode || ViewManager.IsTowerSetupMode)
      {
        // Edit and tower-setup modes clear the Map layer's bit from the culling mask, and other
        // modes set it again; with Map on layer 8 that bit is 256.
        MapCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("Map"));
      }
      else
      {
        MapCamera.cullingMask |= 1 << LayerMask.NameToLayer("Map");
      }
    }

    public void Update()
    {
      if (Input.GetMouseButtonDown(0))
      {
        CastRay();
      }
    }

    /// <summary>
    /// Saves the skill for CastPlayerSkill, which runs later, and plays the cast animation once.
    /// </summary>
    public void PreCastUserPlayerSkill(UserPlayerSkill userPlayerSkill)
    {
      _currentUserPlayerSkill = userPlayerSkill;

      ResetYawnCountdown();
      PlayPlayerAnimation("SkillCast");
    }

    public void CastPlayerSkill()
    {
      if (_currentUserPlayerSkill == null)
      {
        return;
      }

      // Handles skill ids 2, 3 and 16; any other id has no effect here.
      switch (_currentUserPlayerSkill.PlayerSkillId)
      {
        case 2: // fireball
        case 3: // meteor
        case 16: // earthquake
          Vector3 position = MainCamera.ScreenToWorldPoint(_skillMousePosition);
          // Flattens z to 0 so the effect sits on the map plane.
          position = new Vector3(position.x, position.y, 0f);

          if (_currentUserPlayerSkill.PlayerSkillId == 2) // fireball
          {
            SoundManager.PlayShootFireball();
          }

          // The effect and the trigger both use the skill saved at tap time.
          var playerSkillEffect = EffectManager.SpawnPlayerSkill("PlayerSkill" + _currentUserPlayerSkill.PlayerSkillId, position);
          // The skill is activated only if its effect reports that it triggered.
          if (playerSkillEffect.TriggerEffect(this, _currentUserPlayerSkill, position))
          {
            UserService.ActivatePlayerSkill(_currentUserPlayerSkill, 0);
          }

          break;
      }
    }

    public void ShowMapShakeEffect(UserPlayerSkill userPlayerSkill)
    {
      switch (userPlayerSkill.PlayerSkillId)
      {
        case 2: // fireball
          // SetUpdate(true) makes the shake run on unscaled time, so it plays even while the game
          // is paused or slowed.
          transform.DOShakePosition(0.4f, new Vector3(5f, 5f, 0f)).SetUpdate(true);
          SoundManager.Play("sfx_fireball_impact");

          // when tutorial not finished yet, kill enemy at first wave to show skill value
          if (!UserService.IsTutorialFinished("Wave3LikeBubble"))
          {
            foreach (EnemyView enemyView in EnemyViewList)
            {
              if (!enemyView.IsDead())
              {
                enemyView.Die();
              }
            }
          }

          break;
        case 16: // earthquake
          // Stronger and longer than the fireball shake, with vibrato 20 and a 0.2-second delay.
          transform.DOShakePosition(0.8f, new Vector3(15f, 15f, 0f), 20).SetDelay(0.2f).SetUpdate(true);
          SoundManager.Play("sfx_fireball_impact");
          break;
        case 3: // meteor
          break;
      }
    }

    /// <summary>
    /// Any UI element under the pointer, found by an EventSystem raycast, makes the map ignore the
    /// tap.
    /// </summary>
    private bool IsPointerOverUIObject()
    {
      PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
      eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
      List < RaycastResult > results = new List < RaycastResult > ();
      EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
      return results.Count > 0;
    }

    /// <summary>
    /// Casts a 3D ray up to 100 units from the tap. In normal mode a selected skill is cast, or a
    /// tower is opened; in edit or setup mode a tap closes the tower panel or opens tower info.
    /// </summary>
    public void CastRay()
    {
      if (IsPointerOverUIObject())
      {
        return;
      }

      Ray ray = MainCamera.ScreenPointToRay(Input.mousePosition);
      RaycastHit hit;

      if (Physics.Raycast(ray, out hit, 100f))
      {
        if (!ViewManager.IsEditMode && !ViewManager.IsTowerSetupMode)
        {
          // Each guard ends the tap: the wave must be active, no cast may be in progress, and the
          // selected skill must be idle.
          if (UserData.SelectedPlayerSkill != null)
          {
            if (UserService.UserData.ActionType != "WaveActive")
            {
              return;
            }

            if (GetPlayerAnimationName() == "SkillCast")
            {
              return;
            }

            if (UserData.SelectedPlayerSkill.ActionType != "Idle")
            {
              return;
            }

            if (UserData.SelectedPlayerSkill.PlayerSkillId == 2 || UserData.SelectedPlayerSkill.PlayerSkillId == 3 || UserData.SelectedPlayerSkill.PlayerSkillId == 16) // fireball, meteor, earthquake
            {
              // can only cast on path and enemy
              if (hit.collider.gameObject.tag != "Path" && hit.collider.gameObject.tag != "Enemy")
              {
                Vector3 spawnPosition = MainCamera.ScreenToWorldPoint(Input.mousePosition);
                spawnPosition = new Vector3(spawnPosition.x, spawnPosition.y, 0f);

                EffectManager.SpawnCannotCastSkillEffect(spawnPosition);
                return;
              }
            }

            // Stores the tap position before the cast begins, for CastPlayerSkill to convert
            // later.
            _skillMousePosition = Input.mousePosition;
            PreCastUserPlayerSkill(UserData.SelectedPlayerSkill);

            if (UserService.IsTutorialStarted("Wave2SkillCast"))
            {
              UserService.CheckFinishTutorial("Wave2SkillCast");
              ViewManager.CheckResumeGame();
            }
          }
          else if (hit.collider.gameObject.tag == "Tower")
          {
            // Towers cannot be opened from play mode until that tutorial is finished.
            if (!UserService.IsTutorialFinished("Wave3LikeBubble"))
            {
              return;
            }

            TowerView towerView = hit.collider.gameObject.GetComponent < TowerView > ();
            // Both branches open the tower info: one for a slot with an assigned tower, one for an
            // empty slot when a tower can still be assigned.
            if (towerView.UserTower != null)
            {
              ViewManager.MainMenuView.OnOpenEditButtonClick();
              towerView.CheckOpenTowerInfo();
            }
            else if (UserService.CanAssignUserTower())
            {
              ViewManager.MainMenuView.OnOpenEditButtonClick();
              towerView.CheckOpenTowerInfo();
            }
          }
        }
        else
        {
          if (hit.collider.gameObject.tag == "Map" || hit.collider.gameObject.tag == "Path" || hit.collider.gameObject.tag == "Obstacle")
          {
            ViewManager.CloseTowerInfoPanel();
          }
          else if (hit.collider.gameObject.tag == "Tower")
          {
            TowerView towerView = hit.collider.gameObject.GetComponent < TowerView > ();

            // During these tutorial steps only the highlighted slot (5 or 2) responds to a tap.
            if (UserService.IsTutorialStarted("Wave1SelectTowerSlot") && towerView.UserTowerSlot.Slot != 5)
            {
              return;
            }

            if (UserService.IsTutorialStarted("Wave3SelectTowerSlot") && towerView.UserTowerSlot.Slot != 2)
            {
              return;
            }

            SoundManager.PlayButtonGeneral();
            towerView.CheckOpenTowerInfo();
          }
        }
      }
    }

    public void DisplayTowerRange(Vector3 position, float radius, float skillRadius)
    {
      // Only position and radius are passed on to the range display.
      TowerRange.DisplayTowerRange(position, radius);
    }

    public void HideTowerRange()
    {
      TowerRange.gameObject.SetActive(false);
    }

    public ObstacleView GetRestoreObstacleView()
    {
      // Picks a random dead obstacle, or null if none is dead.
      return ObstacleViewList.Where(x => x.IsDead()).OrderBy(x => UnityEngine.Random.value).FirstOrDefault();
    }

    /// <summary>
    /// bySkill chooses the skill restore path over the normal one; animate is passed to either.
    /// </summary>
    public void RestoreAllObstacleView(bool bySkill = false, bool animate = false)
    {
      foreach (ObstacleView obstacleView in ObstacleViewList)
      {
        if (bySkill)
        {
          obstacleView.TriggerRestoreObstacleBySkill(animate);
        }
        else
        {
          obstacleView.TriggerRestoreObstacle(animate);
        }
      }
    }

    public void SetObstacleAlpha(float alpha)
    {
      foreach (ObstacleView obstacleView in ObstacleViewList)
      {
        obstacleView.SetAlpha(alpha);
      }
    }

    /// <summary>
    /// Only works during an active wave. It looks for the wave data whose Wave is at least the
    /// current wave, falling back to the first entry for that enemy in list order, then spawns it
    /// at Entrance_2 and raises both counters so the wave waits for it.
    /// </summary>
    public void CheatSpawnEnemy(int enemyId)
    {
      if (UserService.UserData.ActionType != "WaveActive")
      {
        Debug.LogWarning("use after wave is started");
        return;
      }

      Enemy enemy = UserService.GetEnemy(enemyId);
      if (enemy != null)
      {
        EnemyWave enemyWave = null;

        switch (enemy.EnemyType)
        {
          case "Small":
            enemyWave = UserService.SmallEnemyWaveList.FirstOrDefault(x => x.Wave >= UserService.UserData.CurrentWave && x.EnemyId == enemy.EnemyId);
            if (enemyWave == null)
            {
              // use latest wave info
              enemyWave = UserService.SmallEnemyWaveList.FirstOrDefault(x => x.EnemyId == enemy.EnemyId);
            }

            break;
          case "Middle":
            enemyWave = UserService.MiddleEnemyWaveList.FirstOrDefault(x => x.Wave >= UserService.UserData.CurrentWave && x.EnemyId == enemy.EnemyId);
            if (enemyWave == null)
            {
              // use latest wave info
              enemyWave = UserService.MiddleEnemyWaveList.FirstOrDefault(x => x.EnemyId == enemy.EnemyId);
            }

            break;
          case "Hero":
            enemyWave = UserService.HeroEnemyWaveList.FirstOrDefault(x => x.Wave >= UserService.UserData.CurrentWave && x.EnemyId == enemy.EnemyId);
            if (enemyWave == null)
            {
              // use latest wave info
              enemyWave = UserService.HeroEnemyWaveList.FirstOrDefault(x => x.EnemyId == enemy.EnemyId);
            }

            break;
          case "Special":
            enemyWave = UserService.SpecialEnemyWaveList.FirstOrDefault(x => x.Wave >= UserService.UserData.CurrentWave && x.EnemyId == enemy.EnemyId);
            if (enemyWave == null)
            {
              // use latest wave info
              enemyWave = UserService.SpecialEnemyWaveList.FirstOrDefault(x => x.EnemyId == enemy.EnemyId);
            }

            break;
          case "Static":
            enemyWave = UserService.StaticEnemyWaveList.FirstOrDefault(x => x.Wave >= UserService.UserData.CurrentWave && x.EnemyId == enemy.EnemyId);
            if (enemyWave == null)
            {
              // use latest wave info
              enemyWave = UserService.StaticEnemyWaveList.FirstOrDefault(x => x.EnemyId == enemy.EnemyId);
            }

            break;
        }

        if (enemyWave != null)
        {
          var enemyView = CharacterManager.SpawnEnemyView();
          enemyView.transform.position = WaypointDict["Entrance_2"].position;
          enemyView.transform.localScale = Vector3.one;
          enemyView.Init(enemyWave, WaypointDict["Entrance_2"]);

          EnemyViewList.Add(enemyView);

          _remainEnemyCount++;
          _totalEnemyCount++;
        }
      }
      else
      {
        Debug.LogWarning("no such enemy: " + enemyId);
      }
    }

    /// <summary>
    /// Checks every wave config of a map with the same parsing as ParseEnemySequence, logging
    /// missing enemy-wave data and StandbyAttack heroes with a count above 1 without changing
    /// anything.
    /// </summary>
    public void CheckWaveConfig(int mapId)
    {
      foreach (WaveConfig config in UserService.WaveConfigList.Where(x => x.MapId == mapId))
      {
        string[] sequence = config.EnemySequence.Split(',');
        foreach (string item in sequence)
        {
          string[] entryParts = item.Split('-');
          if (entryParts.Last() != "t")
          {
            int enemyCount = int.Parse(entryParts.First());

            if (enemyCount > 0)
            {
              Enemy enemyData = UserService.GetEnemy(int.Parse(entryParts.Last()));
              EnemyWave enemyWave = UserService.GetEnemyWave(enemyData.EnemyType, mapId, config.Wave, enemyData.EnemyId);

              if (enemyWave == null)
              {
                Debug.LogWarning(string.Format("Map {0} Type {1} wave {2} enemyId {3} not found", mapId, enemyData.EnemyType, config.Wave, enemyData.EnemyId));
              }
              else
              {
                // warn hero enemy count > 1 in StandbyAttack
                if (enemyWave.EnemyType == "Hero" && enemyWave.HeroActionType == "StandbyAttack" && enemyCount > 1)
                {
                  Debug.LogWarning(string.Format("Map {0} Type {1} wave {2} enemyId {3} StandbyAttack hero count > 1", mapId, enemyData.EnemyType, config.Wave, enemyData.EnemyId));
                }
              }
            }
          }
        }
      }
    }
  }
}
