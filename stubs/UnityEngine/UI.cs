// Stand-in for UnityEngine.UI, UnityEngine.EventSystems and the UI parts of UnityEngine (Canvas, CanvasGroup): plain state.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
  public class Canvas : Behaviour
  {
    /// <summary>Nothing is laid out here, so there is nothing to update.</summary>
    public static void ForceUpdateCanvases() { }
  }

  public class CanvasGroup : Behaviour
  {
    public float alpha { get; set; } = 1f;
  }
}

namespace UnityEngine.Events
{
  /// <summary>An event whose listeners the editor would set; the scene here sets none.</summary>
  public class UnityEvent
  {
    public void Invoke() { }
  }
}

namespace UnityEngine.UI
{
  public class Graphic : MonoBehaviour
  {
    public virtual Color color { get; set; } = Color.white;
  }

  public class MaskableGraphic : Graphic { }

  public class Image : MaskableGraphic
  {
    public Sprite sprite { get; set; }
    public float fillAmount { get; set; } = 1f;

    /// <summary>Placeholder sprites have no pixel size, so the size stays.</summary>
    public void SetNativeSize() { }
  }

  public class Text : MaskableGraphic
  {
    public virtual string text { get; set; } = "";

    /// <summary>16 units a line (placeholder font, no wrapping).</summary>
    public float preferredHeight { get { return string.IsNullOrEmpty(text) ? 0f : text.Split('\n').Length * 16f; } }
  }

  public class Selectable : MonoBehaviour { }

  public class Button : Selectable
  {
    public UnityEvent onClick { get; } = new UnityEvent();
  }

  public class ScrollRect : MonoBehaviour
  {
    /// <summary>Nothing scrolls by inertia here.</summary>
    public void StopMovement() { }
  }

  public class LayoutGroup : MonoBehaviour { }

  public class VerticalLayoutGroup : LayoutGroup { }

  public class LayoutElement : MonoBehaviour
  {
    public float minHeight { get; set; }
  }

  public class Shadow : MonoBehaviour
  {
    public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
  }

  public class Outline : Shadow { }

  public class GraphicRaycaster : MonoBehaviour { }
}

namespace UnityEngine.EventSystems
{
  /// <summary>The UI event system: no UI is found under a tap, so taps reach the map.</summary>
  public class EventSystem
  {
    public static EventSystem current { get; } = new EventSystem();

    public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { raycastResults.Clear(); }
  }

  public class PointerEventData
  {
    public PointerEventData(EventSystem eventSystem) { }

    public Vector2 position { get; set; }
  }

  public struct RaycastResult { }

  public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }

  public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
}
