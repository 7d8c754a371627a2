using UnityEngine.UI;

namespace VELTEVEX.Views
{
    /// <summary>
    /// Scroll rect that a panel can lock: while the component is disabled the list does not scroll.
    /// </summary>
    public class ToggleScrollRect : ScrollRect
    {
    }
}
