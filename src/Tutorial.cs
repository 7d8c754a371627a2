namespace VELTEVEX
{
  /// <summary>
  /// The tutorial steps. UserService.InitUserTutorial reads these fields in declaration order:
  /// each step requires the one declared before it, so the order is the order of play.
  /// </summary>
  public static class Tutorial
  {
    // Wave 1: the first bubbles, restoring the obstacles, the first draw, placing the tower.
    public static readonly string Wave1Bubble = "Wave1Bubble";
    public static readonly string Wave1LightBulb = "Wave1LightBulb";
    public static readonly string Wave1RestoreObstacle = "Wave1RestoreObstacle";
    public static readonly string Wave1OrbBubble = "Wave1OrbBubble";
    public static readonly string Wave1OrbButton = "Wave1OrbButton";
    public static readonly string Wave1OpenEdit = "Wave1OpenEdit";
    public static readonly string Wave1SelectTowerSlot = "Wave1SelectTowerSlot";
    public static readonly string Wave1AssignTower = "Wave1AssignTower";
    public static readonly string Wave1CloseEdit = "Wave1CloseEdit";
    public static readonly string Wave1LikeBubble = "Wave1LikeBubble";

    // Wave 2: upgrading a tower.
    public static readonly string Wave2Bubble = "Wave2Bubble";
    public static readonly string Wave2LightBulb = "Wave2LightBulb";
    public static readonly string Wave2UpgradeBubble = "Wave2UpgradeBubble";
    public static readonly string Wave2OpenEdit = "Wave2OpenEdit";
    public static readonly string Wave2UpgradeButton = "Wave2UpgradeButton";
    public static readonly string Wave2CloseEdit = "Wave2CloseEdit";
    public static readonly string Wave2LikeBubble = "Wave2LikeBubble";

    // Wave 2 in play: an enemy gets through (MapView) and the player casts a skill.
    public static readonly string Wave2ExclamationBubble = "Wave2ExclamationBubble";
    public static readonly string Wave2SkillLightBulb = "Wave2SkillLightBulb";
    public static readonly string Wave2SkillBubble = "Wave2SkillBubble";
    public static readonly string Wave2SkillButton = "Wave2SkillButton";
    public static readonly string Wave2SkillCast = "Wave2SkillCast";

    // Wave 3: a second draw and tower; Wave3LikeBubble ends the main tutorial.
    public static readonly string Wave3Bubble = "Wave3Bubble";
    public static readonly string Wave3LightBulb = "Wave3LightBulb";
    public static readonly string Wave3OrbBubble = "Wave3OrbBubble";
    public static readonly string Wave3OrbButton = "Wave3OrbButton";
    public static readonly string Wave3OpenEdit = "Wave3OpenEdit";
    public static readonly string Wave3SelectTowerSlot = "Wave3SelectTowerSlot";
    public static readonly string Wave3AssignTower = "Wave3AssignTower";
    public static readonly string Wave3CloseEdit = "Wave3CloseEdit";
    public static readonly string Wave3LikeBubble = "Wave3LikeBubble";

    // Wave 11: upgrading a player skill.
    public static readonly string UpgradeSkillCoinBubble = "UpgradeSkillCoinBubble";
    public static readonly string UpgradeSkillLightBulb = "UpgradeSkillLightBulb";
    public static readonly string UpgradeSkillBubble = "UpgradeSkillBubble";
    public static readonly string UpgradeSkillOpenMenu = "UpgradeSkillOpenMenu";
    public static readonly string UpgradeSkillButton = "UpgradeSkillButton";
    public static readonly string UpgradeSkillCloseMenu = "UpgradeSkillCloseMenu";
    public static readonly string UpgradeSkillLikeBubble = "UpgradeSkillLikeBubble";
  }
}
