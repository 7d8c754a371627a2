using UnityEngine;

namespace VELTEVEX.Views
{
    /// <summary>
    /// Follows the player on the UI canvas and holds the smirk bubble that PlayerView animates when
    /// a wave is cleared.
    /// </summary>
    public class PlayerPopover : MonoBehaviour
    {
        private Camera _UICamera;
        private PlayerView _playerView;
        public CanvasGroup SmirkBubble;

        private Camera UICamera
        {
            get
            {
                if (_UICamera == null)
                {
                    _UICamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
                }
                return _UICamera;
            }
        }

        public void AssignPlayerView(PlayerView playerView)
        {
            // Same aspect scaling as EnemyPopover: 1 at 640/1136, smaller on wider screens.
            transform.localScale = Vector3.one * (640f / Camera.main.aspect) / 1136f;
            _playerView = playerView;
            // The bubble stays hidden until the smirk animation fades it in.
            SmirkBubble.alpha = 0f;
            Update();
        }

        private void Update()
        {
            if (_playerView == null)
            {
                return;
            }
            transform.position = UICamera.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(_playerView.transform.position));
        }
    }
}
