namespace VELTEVEX.Views
{
    /// <summary>
    /// Enemy skeleton. Its Attack and SkillAttack clips fire the "attack" and "skill_attack"
    /// events; the end of its Die clip despawns the enemy.
    /// </summary>
    public class EnemyAnimator : SkeletonAnimator
    {
        /// <summary>
        /// All enemies share the skeleton data this object was given, so the id picks nothing here.
        /// </summary>
        public void Init(int enemyId, string startAnimation)
        {
            Init(startAnimation);
        }
    }
}
