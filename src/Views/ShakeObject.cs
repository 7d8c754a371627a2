using UnityEngine;

namespace VELTEVEX.Views
{
    /// <summary>
    /// Draws attention to its object while enabled: a short wiggle every 1.5 s on unscaled time.
    /// Disabling puts the object straight again.
    /// </summary>
    public class ShakeObject : MonoBehaviour
    {
        private float _time;

        private void OnEnable()
        {
            _time = 0f;
        }

        private void Update()
        {
            _time += Time.unscaledDeltaTime;
            float cycleTime = _time % 1.5f;
            // Wiggles for the first 0.4 s of each cycle: a zigzag of 0.2 s periods, up to 10 degrees
            // either way.
            float wiggle = Mathf.Abs((cycleTime * 20f + 1f) % 4f - 2f) - 1f;
            transform.localEulerAngles = new Vector3(0f, 0f, cycleTime < 0.4f ? wiggle * 10f : 0f);
        }

        private void OnDisable()
        {
            transform.localEulerAngles = Vector3.zero;
        }
    }
}
