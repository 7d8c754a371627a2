/*
 * A MonoBehaviour that holds inspector references to the game's world and UI views, starts them up
 * in order and routes shared UI state between them. Startup runs through Init, which caches tower
 * sprites and schedules LoadOthers one second later; LoadOthers initializes the views and then
 * chooses between the intro flow and the resume flow. Two pieces of state coordinate panels.
 * _currentTogglePanel tracks the single panel opened through ToggleShow. The display stack, fed
 * through AddShowPanelToStack and RemoveShowPanelInStack, decides what the back button does and
 * whether CheckResumeGame lets time run. The class also builds colored, localized description
 * strings and maps rarity and currency names to colors.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using VELTEVEX.Views;
using VELTEVEX.Utilities;
using UnityEngine.UI;
using VELTEVEX.Services;
using Melsatra;
using VELTEVEX.Business;

namespace VELTEVEX.Managers
{
  public class ViewManager : MonoBehaviour
  {
    /// <summary>
    /// Cached service: the UserService getter resolves it through SC on first read and reuses that
    /// instance on every later read.
    /// </summary>
    private IUserService _UserService;
    public IUserService UserService {
      get {
        if (_UserService == null) {
          _UserService = SC.Resolve<IUserService>();
        }
        return _UserService;
      }
    }
    [Header("Atlas")]
    public Atlas UIAtlas;
    public Atlas IconAtlas;
    public Atlas CharacterAtlas;
    [Header("World Views")]
    public MapView MapView;
    public TowerListView TowerListView;
    [Header("UI Views")]
    public HUDView HUDView;
    public TopCurrencyView TopCurrencyView;
    public TowerInfoView TowerInfoView;
    public PlayerSkillPanelView PlayerSkillPanelView;
    public TowerCollectionPanelView TowerCollectionPanelView;
    public TowerGachaPanelView TowerGachaPanelView;
    public EnemyCollectionPanelView EnemyCollectionPanelView;
    public StorePanelView StorePanelView;
    public StoreProductBundlePanelView StoreProductBundlePanelView;
    public MainMenuView MainMenuView;
    public SelectTowerPanelView SelectTowerPanelView;
    public TowerDetailPanelView TowerDetailPanelView;
    public EnemyDetailPanelView EnemyDetailPanelView;
    public LoseWavePanelView LoseWavePanelView;
    public FinishMapPanelView FinishMapPanelView;
    public SelectMapPanelView SelectMapPanelView;
    public TimeWarpPanelView TimeWarpPanelView;
    public TryAgainPanelView TryAgainPanelView;
    public SalesmanPanelView SalesmanPanelView;
    public BonusmanPanelView BonusmanPanelView;
    public ServerMailPanelView ServerMailPanelView;
    public SettingPanelView SettingPanelView;
    public MoreGamePanelView MoreGamePanelView;
    public AchievementPanelView AchievementPanelView;
    public CurrencyStorePanelView CurrencyStorePanelView;
    public EarnPanelView EarnPanelView;
    public EarnTowerOverlayView EarnTowerOverlayView;
    public LoadingTextView LoadingTextView;
    public LoadingScreenView LoadingScreenView;
    public AlertPanelView AlertPanelView;
    public NoAdsPanelView NoAdsPanelView;
    public TransitionOverlayView TransitionOverlayView;
    public IntroPanelView IntroPanelView;
    public WhatsNewPanelView WhatsNewPanelView;
    public CloudActionPanelView CloudActionPanelView;
    public QuitGamePanelView QuitGamePanelView;
    [Header("Tutorial")]
    public TutorialListView TutorialListView;
    [Header("Canvas")]
    public Canvas CanvasUI;
    /// <summary>
    /// The time scale that CheckResumeGame restores when play may resume; PauseGame sets zero
    /// whatever this holds.
    /// </summary>
    public float GameSpeed = 1f;
    /// <summary>
    /// The toggle panel that ToggleShow last opened, or null; ToggleClose and CloseAllPanel clear
    /// it after closing it.
    /// </summary>
    private BaseTogglePanelView _currentTogglePanel;
    /// <summary>
    /// Saved by Init and later passed to UserService.AppUpdateHandle in LoadOthers to work out
    /// refunds.
    /// </summary>
    private IList<int> _previousVersion;
    /// <summary>
    /// Backing list for StackDisplayPanel; its last element is the topmost panel.
    /// </summary>
    List<BasePanelView> _stackDisplayPanel;
    /// <summary>
    /// Filled by LoadAllTowerSprites and keyed by asset name, so GetTowerSprite looks up keys such
    /// as "tower_12".
    /// </summary>
    public Dictionary<string, Sprite> TowerSpriteDict = new Dictionary<string, Sprite>();

    public BaseTogglePanelView GetCurrentTogglePanel()
    {
      return _currentTogglePanel;
    }

    /// <summary>
    /// Activates the loading screen before calling its Init; LoadOthers later closes it with
    /// PlayCloseAnimation.
    /// </summary>
    public void InitLoadingScreen()
    {
      LoadingScreenView.gameObject.SetActive(true);
      LoadingScreenView.Init();
    }

    /// <summary>
    /// Only sets these parent objects active; their Init calls happen separately, in LoadOthers and
    /// InitHUD.
    /// </summary>
    public void ShowSpawnPoolParentViews()
    {
      HUDView.gameObject.SetActive(true);
      MainMenuView.gameObject.SetActive(true);
      TransitionOverlayView.gameObject.SetActive(true);
      TutorialListView.gameObject.SetActive(true);
      MapView.gameObject.SetActive(true);
      TowerListView.gameObject.SetActive(true);
    }

    /// <summary>
    /// First startup phase: stores the previous version and loads tower sprites synchronously, then
    /// defers the rest to LoadOthers.
    /// </summary>
    public void Init(IList<int> previousVersion)
    {
      _previousVersion = previousVersion;

      LoadAllTowerSprites();

      // Invoke finds the method by its name string, so renaming LoadOthers without updating this
      // string stops the rest of startup from running.
      Invoke("LoadOthers", 1.0f);
    }

    /// <summary>
    /// Initializes the HUD-related views and leaves the top currency bar closed until
    /// ToggleTopCurrencyView(true) is called.
    /// </summary>
    public void InitHUD()
    {
      HUDView.Init();
      TopCurrencyView.Init();
      MainMenuView.Init();
      TransitionOverlayView.Init();
      ToggleTopCurrencyView(false);
    }

    /// <summary>
    /// Second startup phase: initializes the world views, HUD and tutorials, closes the loading
    /// screen, then branches on whether the "Wave3LikeBubble" tutorial is finished.
    /// </summary>
    public void LoadOthers()
    {
      MapView.Init();
      TowerListView.Init();

      InitHUD();

      TutorialListView.Init();

      LoadingScreenView.PlayCloseAnimation();

      // While this tutorial is unfinished, the intro panel shows with cutscene music, and this
      // call spawns no player, shows no What's New panel and handles no update refund.
      if (!UserService.IsTutorialFinished("Wave3LikeBubble"))
      {
        IntroPanelView.Init();
        IntroPanelView.Show();
        HUDView.SoundManager.PlayMusic("background_music_cutscene");
      }
      else
      {
        // Once destroyed, IntroPanelView compares equal to null under Unity's object equality,
        // which the null checks in PauseGame and BackButtonClick rely on; UnloadUnusedAssets then
        // frees assets that only the intro referenced.
        Destroy(IntroPanelView.gameObject);
        Resources.UnloadUnusedAssets();

        MapView.SpawnPlayer();

        HUDView.SoundManager.PlayMusic("background_music");
        WhatsNewPanelView.Init();
        WhatsNewPanelView.Show();

        // AppUpdateHandle fills these counters by ref; the alert appears only if either one comes
        // back positive, with coin and then gem formatted into the localized text.
        long refundCoin = 0;
        long refundGem = 0;
        UserService.AppUpdateHandle(_previousVersion, ref refundCoin, ref refundGem);

        if (refundCoin > 0 || refundGem > 0)
        {
          AlertPanelView.Init(string.Format(UserService.GetUIText("PlayerSkillRefundCurrencyText"), refundCoin, refundGem));
          AlertPanelView.Show();
        }
      }

      // Runs on both branches so the HUD, menu, settings and transition texts match the current
      // language.
      RefreshLanguage();

      // Resumes according to the stored ActionType: "WaveLose" reopens the lose panel,
      // "TowerSetup" re-enters setup mode, and any other value leaves the default view.
      if (UserService.UserData.ActionType == "WaveLose")
      {
        LoseWavePanelView.Show();
        LoseWavePanelView.Init();
      }
      else if (UserService.UserData.ActionType == "TowerSetup")
      {
        MainMenuView.EnterTowerSetupMode();
      }
    }

    /// <summary>
    /// Keeps one toggle panel open at a time by closing the current panel before showing and
    /// recording the target. When the target is already current it does nothing and returns false.
    /// </summary>
    public bool ToggleShow(BaseTogglePanelView targetPanel)
    {
      if (_currentTogglePanel == targetPanel)
      {
        return false; //trying to show same panel
      }

      if (_currentTogglePanel != null)
      {
        _currentTogglePanel.Close();
      }

      targetPanel.Show();
      _currentTogglePanel = targetPanel;
      return true;
    }

    /// <summary>
    /// Called with null, it closes whichever toggle panel is current. Called with a panel, it
    /// closes that panel only if it is the current one; otherwise nothing happens.
    /// </summary>
    public void ToggleClose(BaseTogglePanelView targetPanel)
    {
      if (targetPanel == null && _currentTogglePanel != null)
      {
        _currentTogglePanel.Close();
        _currentTogglePanel = null;
      }

      if (_currentTogglePanel == targetPanel && targetPanel != null)
      {
        _currentTogglePanel.Close();
        _currentTogglePanel = null;
      }
    }

    /// <summary>
    /// Showing calls Init after Show, so the bar is refreshed each time it appears; hiding only
    /// closes it.
    /// </summary>
    public void ToggleTopCurrencyView(bool show)
    {
      if (show)
      {
        TopCurrencyView.Show();
        TopCurrencyView.Init();
      }
      else
      {
        TopCurrencyView.Close();
      }
    }

    /// <summary>
    /// Closes and clears the toggle panel first, then calls Close on each BasePanelView under
    /// CanvasUI. GetComponentsInChildren without includeInactive returns only active panels.
    /// </summary>
    public void CloseAllPanel()
    {
      if (_currentTogglePanel != null)
      {
        _currentTogglePanel.Close();
        _currentTogglePanel = null;
      }

      BasePanelView[] panelViews = CanvasUI.GetComponentsInChildren<BasePanelView>();
      foreach (BasePanelView pv in panelViews)
      {
        pv.Close();
      }
    }

    public void CloseTowerInfoPanel()
    {
      if (TowerInfoView.IsShowing())
      {
        TowerInfoView.Close();
      }
    }

    /// <summary>
    /// These three mode properties compare CurrentMenuType with exact literals, so a mode matches
    /// only when the menu sets that exact string.
    /// </summary>
    public bool IsEditMode
    {
      get { return MainMenuView.CurrentMenuType == "Edit"; }
    }

    public bool IsTowerSetupMode
    {
      get { return MainMenuView.CurrentMenuType == "TowerSetup"; }
    }

    public bool IsMenuMode
    {
      get { return MainMenuView.CurrentMenuType == "Menu"; }
    }

    /// <summary>
    /// Stops time. Music drops to 0.5 only if it is at exactly full volume and the intro is absent
    /// or inactive; that exact value is what CheckResumeGame later restores.
    /// </summary>
    public void PauseGame()
    {
      Time.timeScale = 0;
      if (HUDView.SoundManager.MusicVolume == 1f)
      {
        if (IntroPanelView == null || !IntroPanelView.gameObject.activeSelf)
        {
          HUDView.SoundManager.MusicVolume = 0.5f;
        }
      }
    }

    /// <summary>
    /// Play resumes at GameSpeed only in the "HUD" menu with no pause panel left on the stack;
    /// otherwise time stays stopped. The volume goes back up only from the exact 0.5 that
    /// PauseGame set.
    /// </summary>
    public void CheckResumeGame()
    {
      Time.timeScale = MainMenuView.CurrentMenuType == "HUD" && !StackDisplayPanel.Exists(x => x is BasePausePanelView) ? GameSpeed : 0;
      if (Time.timeScale > 0 && HUDView.SoundManager.MusicVolume == 0.5f)
      {
        HUDView.SoundManager.MusicVolume = 1f;
      }
    }

    /// <summary>
    /// Chooses the star tier from gachaLevel: 1–3 bronze, 4–6 silver, 7–9 gold, and any other level
    /// bronze. gachaLevel % 3 then decides whether one, two or three stars show.
    /// </summary>
    public void UpdateGachaLevelStarList(int gachaLevel, List<Image> starList)
    {
      string spriteName = "icon_skill_bronze";
      if (gachaLevel >= 4 && gachaLevel <= 6)
      {
        spriteName = "icon_skill_silver";
      }
      else if (gachaLevel >= 7 && gachaLevel <= 9)
      {
        spriteName = "icon_skill_gold";
      }

      Sprite sprite = UIAtlas.GetSprite(spriteName);

      // starList needs at least three images; this method never changes the visibility of star 0.
      starList[2].sprite = sprite;
      starList[1].sprite = sprite;
      starList[0].sprite = sprite;

      // Example: level 5 is silver and 5 % 3 = 2, so star 1 shows and star 2 hides, giving two
      // stars. Levels 1, 4 and 7 hide star 1; only 3, 6 and 9 show star 2.
      starList[1].gameObject.SetActive(gachaLevel % 3 != 1);
      starList[2].gameObject.SetActive(gachaLevel % 3 == 0);
    }

    /// <summary>
    /// Maps the four rarity names to GameColor entries; any other string, null included, falls
    /// through to the literal Color32 below.
    /// </summary>
    public Color GetRarityColor(string rarity)
    {
      switch (rarity)
      {
        case "Common":
          return GameColor.Common;
        case "Rare":
          return GameColor.Rare;
        case "Epic":
          return GameColor.Epic;
        case "Legendary":
          return GameColor.Legendary;
      }

      return new Color32(223, 204, 174, 255);
    }

    /// <summary>
    /// Same rarity lookup for level backgrounds, with the same literal fallback.
    /// </summary>
    public Color GetRarityLevelBackgroundColor(string rarity)
    {
      switch (rarity)
      {
        case "Common":
          return GameColor.CommonLevelBackground;
        case "Rare":
          return GameColor.RareLevelBackground;
        case "Epic":
          return GameColor.EpicLevelBackground;
        case "Legendary":
          return GameColor.LegendaryLevelBackground;
      }

      return new Color32(223, 204, 174, 255);
    }

    public Color GetRarityForegroundColor(string rarity)
    {
      switch (rarity)
      {
        case "Common":
          return GameColor.CommonForeground;
        case "Rare":
          return GameColor.RareForeground;
        case "Epic":
          return GameColor.EpicForeground;
        case "Legendary":
          return GameColor.LegendaryForeground;
      }

      return new Color32(223, 204, 174, 255);
    }

    /// <summary>
    /// Unknown rarities get black text, not the literal fallback that the other rarity lookups use.
    /// </summary>
    public Color GetRarityTextColor(string rarity)
    {
      switch (rarity)
      {
        case "Common":
          return GameColor.CommonText;
        case "Rare":
          return GameColor.RareText;
        case "Epic":
          return GameColor.EpicText;
        case "Legendary":
          return GameColor.LegendaryText;
      }

      return Color.black;
    }

    /// <summary>
    /// Unknown currency types get white.
    /// </summary>
    public Color GetCurrencyColor(string currencyType)
    {
      switch (currencyType)
      {
        case "Coin":
          return GameColor.Coin;
        case "Gem":
          return GameColor.Gem;
        case "Orb":
          return GameColor.Orb;
      }

      return Color.white;
    }

    /// <summary>
    /// Fills the skill's template from CurrentPlayerSkillUpgrade, or from NextPlayerSkillUpgrade
    /// when the current upgrade is null; the next upgrade must then be non-null. Each value is
    /// wrapped in a color tag.
    /// </summary>
    public string GetPlayerSkillDescription(UserPlayerSkill userPlayerSkill)
    {
      string description = userPlayerSkill.CurrentPlayerSkillUpgrade != null ? UserService.GetOtherText("PlayerSkillDescription", userPlayerSkill.PlayerSkillId).Replace("[AMOUNT]", "<color=#00ACB6>" + Converters.FloatText(userPlayerSkill.CurrentPlayerSkillUpgrade.Amount) + "</color>") : UserService.GetOtherText("PlayerSkillDescription", userPlayerSkill.PlayerSkillId).Replace("[AMOUNT]", "<color=#00ACB6>" + Converters.FloatText(userPlayerSkill.NextPlayerSkillUpgrade.Amount) + "</color>");
      // [AMOUNT_PERCENTAGE] uses plain ToString of Amount * 100 rather than FloatText, so an
      // Amount of 0.25 becomes "25".
      description = userPlayerSkill.CurrentPlayerSkillUpgrade != null ? description.Replace("[AMOUNT_PERCENTAGE]", "<color=#00ACB6>" + (userPlayerSkill.CurrentPlayerSkillUpgrade.Amount * 100).ToString()  + "</color>") : description.Replace("[AMOUNT_PERCENTAGE]", "<color=#00ACB6>" + (userPlayerSkill.NextPlayerSkillUpgrade.Amount * 100).ToString()  + "</color>");
      description = userPlayerSkill.CurrentPlayerSkillUpgrade != null ? description.Replace("[DURATION]", "<color=#00ACB6>" + userPlayerSkill.CurrentPlayerSkillUpgrade.Duration.ToString() + "</color>") : description.Replace("[DURATION]", "<color=#00ACB6>" + userPlayerSkill.NextPlayerSkillUpgrade.Duration.ToString() + "</color>");
      description = userPlayerSkill.CurrentPlayerSkillUpgrade != null ? description.Replace("[COOLDOWN]", "<color=#00ACB6>" + userPlayerSkill.CurrentPlayerSkillUpgrade.CooldownTime.ToString() + "</color>") : description.Replace("[COOLDOWN]", "<color=#00ACB6>" + userPlayerSkill.NextPlayerSkillUpgrade.CooldownTime.ToString() + "</color>");

      // Moves a unit that follows a value inside its tag so the unit shares the value's color:
      // "5</color>s" becomes "5s</color>".
      description = description.Replace("</color>s", "s</color>");
      description = description.Replace("</color>%", "%</color>");

      return description;
    }

    /// <summary>
    /// [TIME] is filled only for "Normal" towers; for other tower types, or for a zero speed, any
    /// [TIME] in the template stays unreplaced.
    /// </summary>
    public string GetTowerAttackDescription(UserTower userTower)
    {
      string attackDescription = UserService.GetTowerText("TowerAttackDescription", userTower.TowerId);
      attackDescription = attackDescription.Replace("[ATTACK]", "<color=#1ED1D8>" + userTower.CurrentTowerUpgrade.Attack + "</color>");

      if (userTower.Tower.TowerType == "Normal")
      {
        if (userTower.CurrentTowerUpgrade.Speed > 0)
        {
          // [TIME] is the reciprocal of Speed: a Speed of 2 gives 1 / 2 = 0.5 before FloatText
          // formats it.
          attackDescription = attackDescription.Replace("[TIME]", "<color=#1ED1D8>" + Converters.FloatText(1f / userTower.CurrentTowerUpgrade.Speed) + "</color>");
        }
        else
        {
          Debug.LogWarning("user tower " + userTower.TowerId + " has zero tower attack speed");
        }
      }

      attackDescription = attackDescription.Replace("</color>s", "s</color>");
      attackDescription = attackDescription.Replace("</color>%", "%</color>");

      return attackDescription;
    }

    /// <summary>
    /// Inserts the tower's localized skill name into the SkillTitleText format string.
    /// </summary>
    public string GetTowerSkillName(UserTower userTower)
    {
      return string.Format(UserService.GetUIText("SkillTitleText"), UserService.GetTowerText("TowerSkillName", userTower.TowerId));
    }

    /// <summary>
    /// Returns an empty string for towers without a skill. Otherwise it fills the amount,
    /// multiplier, skill percentage, duration and time placeholders, applying the gacha-level
    /// multiplier to whichever value GachaLevelBonusType names.
    /// </summary>
    public string GetTowerSkillDescription(UserTower userTower)
    {
      if (userTower.TowerSkill == null)
      {
        return string.Empty;
      }

      string skillDescription = UserService.GetTowerText("TowerSkillDescription", userTower.TowerId);
      skillDescription = skillDescription.Replace("[AMOUNT]", "<color=#1ED1D8>" + Converters.FloatText(userTower.TowerSkill.Amount * 100) + "</color>");
      skillDescription = skillDescription.Replace("[ATTACK_MULTIPLIER]", "<color=#1ED1D8>" + Converters.FloatText(userTower.TowerSkill.AttackMultiplier * 100) + "</color>");

      // Skill percentage is multiplier × attack × 100: an AttackMultiplier of 0.5 with an Attack
      // of 40 gives 2000, which is multiplied again when the bonus type is "Skill".
      float skillPercentageAmount = userTower.TowerSkill.AttackMultiplier * userTower.CurrentTowerUpgrade.Attack * 100;
      if (userTower.Tower.GachaLevelBonusType == "Skill")
      {
        skillPercentageAmount *= UserService.GetTowerGachaLevelMultiplier(userTower);
      }

      skillDescription = skillDescription.Replace("[SKILL_PERCENTAGE]", "<color=#1ED1D8>" + Converters.FloatText(skillPercentageAmount) + "</color>");

      float duration = userTower.TowerSkill.Duration;
      // A single string is compared, so a tower's bonus scales either the percentage or the
      // duration, never both.
      if (userTower.Tower.GachaLevelBonusType == "SkillDuration")
      {
        duration *= UserService.GetTowerGachaLevelMultiplier(userTower);
      }

      skillDescription = skillDescription.Replace("[DURATION]", "<color=#1ED1D8>" + Converters.FloatText(duration) + "</color>");
      // Uses the same reciprocal as the attack text; a zero skill speed only logs a warning and
      // leaves [TIME] unreplaced.
      if (userTower.TowerSkill.Speed > 0)
      {
        skillDescription = skillDescription.Replace("[TIME]", "<color=#1ED1D8>" + Converters.FloatText(1f / userTower.TowerSkill.Speed) + "</color>");
      }
      else
      {
        Debug.LogWarning("user tower " + userTower.TowerId + " has zero tower skill speed");
      }

      skillDescription = skillDescription.Replace("</color>s", "s</color>");
      skillDescription = skillDescription.Replace("</color>%", "%</color>");

      return skillDescription;
    }

    /// <summary>
    /// Dictionary.Add throws on a repeated key, so sprite names under Textures/Tower must be unique
    /// and this method must run only once per instance; Init calls it.
    /// </summary>
    public void LoadAllTowerSprites()
    {
      UnityEngine.Object[] towerSprites = Resources.LoadAll("Textures/Tower", typeof(Sprite));
      foreach (UnityEngine.Object obj in towerSprites)
      {
        TowerSpriteDict.Add(obj.name, obj as Sprite);
      }
    }

    /// <summary>
    /// Builds the key from "tower_" and TowerId, so id 12 looks up "tower_12"; returns null when no
    /// sprite of that name was loaded.
    /// </summary>
    public Sprite GetTowerSprite(UserTower userTower)
    {
      if (TowerSpriteDict.ContainsKey("tower_" + userTower.Tower.TowerId.ToString()))
      {
        return TowerSpriteDict["tower_" + userTower.Tower.TowerId.ToString()];
      }

      return null;
    }

    /// <summary>
    /// Enemy sprites come from CharacterAtlas under "enemy_" plus EnemyId, not from the tower
    /// sprite dictionary.
    /// </summary>
    public Sprite GetEnemySprite(UserEnemy userEnemy)
    {
      return CharacterAtlas.GetSprite("enemy_" + userEnemy.EnemyId.ToString());
    }

    /// <summary>
    /// Checks affordability before calling UserService.GachaTowerPiece and returns false, showing
    /// nothing, when the player cannot pay. On success the overlay shows the returned pieces.
    /// </summary>
    public bool GachaTowerPiece(string gachaType, bool spend = true)
    {
      List<GachaInfo> gachaInfoList = new List<GachaInfo>();
      // Base orb price from config; the Rare draw costs three times as much, so a GachaOrb of 100
      // means 300 orbs.
      int gachaOrb = (int) UserService.GetGeneralConfig("GachaOrb");

      switch (gachaType)
      {
        case "OrbGacha":
          if (!UserService.CanSpendCurrency("Orb", gachaOrb))
          {
            return false;
          }
          gachaInfoList = UserService.GachaTowerPiece("Orb", gachaOrb, "Common");
          break;

        case "OrbGachaRare":
          if (!UserService.CanSpendCurrency("Orb", gachaOrb * 3))
          {
            return false;
          }
          gachaInfoList = UserService.GachaTowerPiece("Orb", gachaOrb * 3, "Rare");
          break;

        case "GemGachaEpic":
          // The Epic draw is priced in gems, from the separate GachaGem config value.
          if (!UserService.CanSpendCurrency("Gem", (int)UserService.GetGeneralConfig("GachaGem")))
          {
            return false;
          }
          gachaInfoList = UserService.GachaTowerPiece("Gem", (int)UserService.GetGeneralConfig("GachaGem"), "Epic");
          break;
      }

      EarnTowerOverlayView.Show();
      EarnTowerOverlayView.Init(gachaInfoList);

      return true;
    }

    /// <summary>
    /// Each of these four methods passes a fixed address to Application.OpenURL, which hands it to
    /// the system's URL handler.
    /// </summary>
    public void OpenFacebookLink()
    {
      Application.OpenURL("https://www.facebook.com/example-game-page");
    }

    public void OpenTTBLink()
    {
      Application.OpenURL("http://m.onelink.me/example-link-1");
    }

    public void OpenEVLLink()
    {
      Application.OpenURL("http://m.onelink.me/example-link-2");
    }

    public void OpenREDLink()
    {
      Application.OpenURL("http://m.onelink.me/example-link-3");
    }

    /// <summary>
    /// Follows the same pattern as ToggleTopCurrencyView: Init runs after Show when showing, and
    /// hiding only closes.
    /// </summary>
    public void ShowLoadingText(bool show)
    {
      if (show)
      {
        LoadingTextView.Show();
        LoadingTextView.Init();
      }
      else
      {
        LoadingTextView.Close();
      }
    }

    /// <summary>
    /// With the raycaster off, the UI under CanvasUI receives no clicks; the canvas must carry a
    /// GraphicRaycaster, or GetComponent returns null and this line throws.
    /// </summary>
    public void EnableGraphicRaycaster(bool enable)
    {
      CanvasUI.GetComponent<GraphicRaycaster>().enabled = enable;
    }

    /// <summary>
    /// Panels other than these four views are not refreshed by this call.
    /// </summary>
    public void RefreshLanguage()
    {
      HUDView.RefreshLanguage();
      MainMenuView.RefreshLanguage();
      SettingPanelView.RefreshLanguage();
      TransitionOverlayView.RefreshLanguage();
    }

    // Backbutton
    List<BasePanelView> StackDisplayPanel
    {
      // Created on first access, so the stack methods and CheckResumeGame never see null.
      get
      {
        if (_stackDisplayPanel == null)
        {
          _stackDisplayPanel = new List<BasePanelView>();
        }

        return _stackDisplayPanel;
      }
    }

    /// <summary>
    /// Appends the panel as the new top. A panel can be added twice, and Remove takes out only its
    /// first occurrence.
    /// </summary>
    public void AddShowPanelToStack(BasePanelView bpv)
    {
      StackDisplayPanel.Add(bpv);
    }

    public void RemoveShowPanelInStack(BasePanelView bpv)
    {
      StackDisplayPanel.Remove(bpv);
    }

    /// <summary>
    /// Handles the back button in priority order. It is ignored while the loading screen or intro
    /// shows, and is limited during a tutorial. Next the What's New panel closes, then the top
    /// stacked panel runs its back action. With an empty stack, edit mode exits, and otherwise the
    /// quit panel opens.
    /// </summary>
    public void BackButtonClick()
    {
      if ((LoadingScreenView != null && LoadingScreenView.IsShowing()) || (IntroPanelView != null && IntroPanelView.IsShowing()))
      {
        return;
      }

      // Any child under TutorialListView blocks back navigation, apart from closing the quit panel
      // when it sits on top of the stack.
      if (TutorialListView.transform.childCount > 0)
      {
        if (StackDisplayPanel.Count > 0 && StackDisplayPanel[StackDisplayPanel.Count - 1] == QuitGamePanelView)
        {
          StackDisplayPanel[StackDisplayPanel.Count - 1].OnCloseButtonClick();
        }
        return;
      }

      if (WhatsNewPanelView != null && WhatsNewPanelView.IsShowing())
      {
        WhatsNewPanelView.OnCloseButtonClick();
        return;
      }

      if (StackDisplayPanel.Count > 0)
      {
        int lastIndex = StackDisplayPanel.Count - 1;

        // Some top panels map back to a specific action rather than a plain close: the lose panel
        // triggers time warp, and the salesman and bonusman offers are rejected.
        if (StackDisplayPanel[lastIndex] == LoseWavePanelView)
        {
          LoseWavePanelView.OnTimeWarpButtonClick();
        }
        else if (StackDisplayPanel[lastIndex] == TowerInfoView)
        {
          TowerInfoView.OnCloseButtonClick();
        }
        else if (StackDisplayPanel[lastIndex] == SalesmanPanelView)
        {
          SalesmanPanelView.OnRejectButtonClick();
        }
        else if (StackDisplayPanel[lastIndex] == BonusmanPanelView)
        {
          BonusmanPanelView.OnRejectButtonClick();
        }
        else if (StackDisplayPanel[lastIndex] == TowerGachaPanelView)
        {
          TowerGachaPanelView.OnCloseButtonClick();
        }
        else if (IsMenuMode)
        {
          if (StackDisplayPanel[lastIndex] != EnemyCollectionPanelView && StackDisplayPanel[lastIndex] != PlayerSkillPanelView &&
            StackDisplayPanel[lastIndex] != StorePanelView && StackDisplayPanel[lastIndex] != TowerCollectionPanelView)
          {
            StackDisplayPanel[lastIndex].OnCloseButtonClick();
          }
          else
          {
            MainMenuView.OnCloseMenuButtonClick();
          }
        }
        else if (StackDisplayPanel[lastIndex] == EarnTowerOverlayView)
        {
          EarnTowerOverlayView.OnConfirmButtonClick();
        }
        else
        {
          StackDisplayPanel[lastIndex].OnCloseButtonClick();
        }
      }
      else if (IsEditMode)
      {
        MainMenuView.OnCloseEditButtonClick();
      }
      else
      {
        // The quit panel is initialized before it is shown.
        QuitGamePanelView.Init();
        QuitGamePanelView.Show();
      }
    }
  }
}
