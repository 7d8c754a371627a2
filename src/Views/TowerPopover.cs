using UnityEngine;
using UnityEngine.UI;
using VELTEVEX.Business;

namespace VELTEVEX.Views
{
    /// <summary>
    /// Slot popover over a tower: level, upgrade cost and button, remove button, locked and empty
    /// slot marks, buff icons and the tower's idle picture. TowerView fills it; it follows the tower.
    /// </summary>
    public class TowerPopover : MonoBehaviour
    {
        private Camera _UICamera;
        private TowerView _towerView;
        public Text TowerLevelText;
        public Text LevelMaxText;
        public Text RemoveText;
        public TowerAnimator TowerIdleAnimator;
        public Image UpgradeBackground;
        public Text UpgradeCostText;
        public Image UpgradeCostIcon;
        public Button UpgradeButton;
        public Button RemoveButton;
        public GameObject MaxContainer;
        public Image LockedSprite;
        public Image EmptySlotFrame;
        public TowerBuffAnimator TowerBuffAnimator;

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

        public void AssignTowerView(TowerView towerView)
        {
            // Same aspect scaling as EnemyPopover: 1 at 640/1136, smaller on wider screens.
            transform.localScale = Vector3.one * (640f / Camera.main.aspect) / 1136f;
            _towerView = towerView;
            TowerBuffAnimator.Init();
            Update();
        }

        public void InitTowerIdleAnimator(UserTower userTower)
        {
            TowerIdleAnimator.Init(userTower.TowerId, "IdleUI");
        }

        public void UpdateRemoveButton(bool show)
        {
            RemoveButton.gameObject.SetActive(show);
        }

        private void Update()
        {
            if (_towerView == null)
            {
                return;
            }
            // The tower's point in the main camera's viewport, at the same point of the UI camera.
            transform.position = UICamera.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(_towerView.transform.position));
        }
    }
}
