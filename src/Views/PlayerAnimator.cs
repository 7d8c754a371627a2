namespace VELTEVEX.Views
{
    /// <summary>
    /// Hero skeleton. Its SkillCast clip fires "skill_attack" and its ChestThrow clip fires
    /// "chest_throw".
    /// </summary>
    public class PlayerAnimator : SkeletonAnimator
    {
        public void InitWithAnimation(string animationName)
        {
            Init(animationName);
        }
    }
}
