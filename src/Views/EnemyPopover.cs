/*
 * Keeps a health bar and debuff icons over one enemy on screen. AssignEnemyView sets the scale and
 * the hero offset. Update then runs each frame: it maps the enemy's position from the main camera
 * onto the UI camera and toggles the icons. UpdateHealthBar takes current and base health from its
 * caller.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VELTEVEX.Views
{
    public class EnemyPopover : MonoBehaviour
    {
        private Camera _UICamera;
        public EnemyView EnemyView { get; set; }
        public GameObject HealthContainer;
        public Image HealthBar;
        public Image DefenceDebuffIcon;
        public Image SpeedDebuffIcon;

        public Camera UICamera
        {
            get
            {
                // Found by tag on first use and cached.
                if (_UICamera == null)
                {
                    _UICamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
                }
                return _UICamera;
            }
        }

        Vector3 _offsetPosition;
        Vector3 _viewPosition;
        Vector3 _uiPosition;

        public void AssignEnemyView(EnemyView enemyView)
        {
            if (enemyView != null)
            {
                // Scale shrinks on wider screens: aspect 0.5625 gives about 1.0, and aspect 0.75
                // gives about 0.75.
                transform.localScale = Vector3.one * (640f / Camera.main.aspect) / 1136f;
                _offsetPosition = enemyView.Enemy.EnemyType == "Hero" ? new Vector3(0f, 15, 0) : Vector3.zero;
            }
            EnemyView = enemyView;
            // Called at once so the popover is placed before the next frame.
            Update();
        }

        public void Update()
        {
            if (EnemyView == null)
            {
                return;
            }

            // Outside an active wave only the health bar is hidden; position and icons are left as
            // they were.
            if (EnemyView.UserService.UserData.ActionType != "WaveActive")
            {
                if (HealthContainer.activeSelf)
                {
                    HealthContainer.SetActive(false);
                }
                return;
            }

            _viewPosition = Camera.main.WorldToViewportPoint(EnemyView.EnemyContainer.transform.position);
            _uiPosition = UICamera.ViewportToWorldPoint(_viewPosition);
            transform.position = _uiPosition + _offsetPosition;

            bool defenceDebuffVisible = EnemyView.DefenceDebuff > 0 && !EnemyView.IsDead();
            if (DefenceDebuffIcon.gameObject.activeSelf != defenceDebuffVisible)
            {
                DefenceDebuffIcon.gameObject.SetActive(defenceDebuffVisible);
            }

            bool speedDebuffVisible = EnemyView.SpeedDebuff > 0 && !EnemyView.IsDead();
            if (SpeedDebuffIcon.gameObject.activeSelf != speedDebuffVisible)
            {
                SpeedDebuffIcon.gameObject.SetActive(speedDebuffVisible);
            }
        }

        public void UpdateHealthBar(int health, int baseHealth)
        {
            // Shown only while damaged and alive: 30 of 120 shows a quarter-filled bar, while 120
            // of 120 or 0 hides it.
            bool healthBarVisible = health > 0 && health < baseHealth;
            if (HealthContainer.activeSelf != healthBarVisible)
            {
                HealthContainer.SetActive(healthBarVisible);
            }
            HealthBar.fillAmount = (float)health / baseHealth;
        }
    }
}
