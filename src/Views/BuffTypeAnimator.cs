using System;

namespace VELTEVEX.Views
{
    /// <summary>
    /// Buff icons by buff type: each type loops the clip of its name on a track of its own, so
    /// adding or removing a buff that is already in that state changes nothing.
    /// </summary>
    public abstract class BuffTypeAnimator : SkeletonAnimator
    {
        private static readonly string[] BuffTypes = { "Speed", "Defence", "Attack" };

        public void Init()
        {
            Init(string.Empty);
        }

        public void CheckAddBuff(string buffType)
        {
            int track = Array.IndexOf(BuffTypes, buffType);
            if (State.GetCurrent(track) == null)
            {
                State.SetAnimation(track, buffType, true);
            }
        }

        public void CheckRemoveBuff(string buffType)
        {
            State.ClearTrack(Array.IndexOf(BuffTypes, buffType));
        }
    }
}
