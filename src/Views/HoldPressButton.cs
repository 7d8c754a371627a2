using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VELTEVEX.Views
{
    /// <summary>
    /// Repeats its button's click while the button is held: first after 0.5 s, then every 0.1 s, on
    /// unscaled time. Releasing the button (or calling OnPointerUp) stops it.
    /// </summary>
    public class HoldPressButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private bool _held;
        private float _repeatCountdown;

        public void OnPointerDown(PointerEventData eventData)
        {
            _held = true;
            _repeatCountdown = 0.5f;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            _held = false;
        }

        private void Update()
        {
            if (!_held)
            {
                return;
            }
            _repeatCountdown -= Time.unscaledDeltaTime;
            if (_repeatCountdown <= 0f)
            {
                _repeatCountdown = 0.1f;
                GetComponent<Button>().onClick.Invoke();
            }
        }
    }
}
