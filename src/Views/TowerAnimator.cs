namespace VELTEVEX.Views
{
    /// <summary>
    /// Tower skeleton. Its Attack and SkillAttack clips (and the Back variants) fire the "attack"
    /// and "skill_attack[_2|_3]" events that make the tower shoot.
    /// </summary>
    public class TowerAnimator : SkeletonAnimator
    {
        /// <summary>
        /// All towers share the skeleton data this object was given, so the id picks nothing here.
        /// </summary>
        public void Init(int towerId, string startAnimation)
        {
            Init(startAnimation);
        }
    }
}
