namespace VELTEVEX.Views
{
    /// <summary>
    /// Names the skip-tutorial button uses; the same values appear as literals in UserService.
    /// </summary>
    public class GameConfig
    {
        public const string TutorialUpgradeSkillPrefix = "UpgradeSkill";
        public const string TutorialFinished = "Finished";
        public const string TutorialWave3LikeBubble = "Wave3LikeBubble";
        public const string TreasureChestAnimationIdle = "Idle";
        public const string GameActionWaveActive = "WaveActive";
    }
}
