using UnityEngine;

namespace VELTEVEX.Views
{
    /// <summary>
    /// Marks a particle effect of the gacha reveal that runs on unscaled time, since that overlay
    /// plays while the game is paused. Nothing in the code drives it.
    /// </summary>
    public class UnscaledTimeParticleSystem : MonoBehaviour
    {
    }
}
