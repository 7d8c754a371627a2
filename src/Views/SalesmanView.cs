/*
 * Moves the salesman character along waypoints according to the salesman's ActionType. Init
 * subscribes to ActionType, and each change picks an animation and a path. Update walks toward the
 * current waypoint every frame. At the end of the path, GetNextWaypoint advances the state through
 * UserService: "Come" becomes "Active", while "Leave" and "LeaveSadly" become "Cooldown". The
 * "Active" state clears tower targets and debuffs and opens the salesman panel.
 */
using System.Collections.Generic;
using System.Linq;
using VELTEVEX.Business;
using Melsatra;
using UnityEngine;

namespace VELTEVEX.Views
{
    public class SalesmanView : BaseView
    {
        public UserSalesman UserSalesman { get; set; }
        public NpcAnimator SalesmanAnimator;
        private List<Transform> _path;
        private Transform _targetWaypoint;
        private int _wayPointIndex;
        /// <summary>
        /// Update halves this, so the salesman actually moves 50 units per second.
        /// </summary>
        private float _movementSpeed = 100f;

        public void Init()
        {
            UserSalesman = UserService.UserSalesman;
            SalesmanAnimator.Init(string.Empty);

            // Clearing first keeps repeated Init calls from stacking subscriptions.
            ClearDisposables();
            AddDisposable(PropertyWeakSubscription.Subscribe(UserSalesman, () => UserSalesman.ActionType, OnActionTypeChanged));
        }

        public void Move(List<Transform> path)
        {
            _wayPointIndex = 0;
            _path = path;
            // Targets the first waypoint, which the salesman walks to from wherever it stands; an
            // empty path throws here.
            _targetWaypoint = _path.First();

            // Facing is set toward the new target immediately, not only when the next waypoint is
            // reached.
            UpdateCharacterOrientation();
        }

        public void OnActionTypeChanged()
        {
            switch (UserSalesman.ActionType)
            {
                case "Come":
                    ViewManager.TransitionOverlayView.ShowNPCAppearOverlay(true, null);

                    SalesmanAnimator.PlayAnimation("Walk", true);
                    Move(new List<Transform>
                    {
                        ViewManager.MapView.WaypointDict["NpcEntrance"],
                        ViewManager.MapView.WaypointDict["NpcTriggerSpot"], 
                        ViewManager.MapView.WaypointDict["NpcSpot"]
                    });

                    break;
                case "Active":
                    ViewManager.TowerListView.TowerClearTargetAndDebuff();
                    SalesmanAnimator.PlayAnimation("Idle", true);
                    ViewManager.SalesmanPanelView.Show();
                    ViewManager.SalesmanPanelView.Init();
                    break;
                case "Leave":
                    SalesmanAnimator.PlayAnimation("Walk", true);
                    Move(new List<Transform>
                    {
                        ViewManager.MapView.WaypointDict["NpcSpot"], 
                        ViewManager.MapView.WaypointDict["NpcEntrance"]
                    });
                    break;
                case "LeaveSadly":
                    SalesmanAnimator.PlayAnimation("WalkSad", true);
                    Move(new List<Transform>
                    {
                        ViewManager.MapView.WaypointDict["NpcSpot"],
                        ViewManager.MapView.WaypointDict["NpcEntrance"]
                    });
                    break;
            }
        }

        public void Update()
        {
            // The salesman stays still until Move has set a target.
            if (_targetWaypoint == null)
            {
                return;
            }

            Vector3 dir = (_targetWaypoint.position - this.transform.position);
            // Snapping to the waypoint once it is within one frame's step stops the salesman
            // overshooting and jittering around it.
            float distThisFrame = this._movementSpeed * Time.deltaTime / 2f;
            this.transform.Translate(dir.normalized * distThisFrame, Space.World);

            if (Vector3.Distance(this.transform.position, _targetWaypoint.position) <= distThisFrame)
            {
                this.transform.position = _targetWaypoint.position;
                GetNextWaypoint();
            }
        }

        private void GetNextWaypoint()
        {
            // At the last point the target is kept, so the salesman stays on it, and the action
            // switch decides what follows the walk.
            if (_wayPointIndex >= _path.Count - 1)
            {
                switch (UserSalesman.ActionType)
                {
                    case "Come":
                        UserService.UpdateSalesmanAction("Active");
                        break;
                    case "Leave":
                    case "LeaveSadly":
                        UserService.UpdateSalesmanAction("Cooldown");
                        break;
                }
                return;
            }

            _wayPointIndex++;
            this._targetWaypoint = this._path[this._wayPointIndex];

            // On the Come path, targeting "NpcSpot" means the salesman has just passed the trigger
            // spot, so the player reacts before the salesman stops.
            if (UserSalesman.ActionType == "Come" 
                && _targetWaypoint.name == "NpcSpot")
            {
                ViewManager.MapView.PlayPlayerAnimation("SalesmanEnter");
            }

            UpdateCharacterOrientation();
        }

        private void UpdateCharacterOrientation()
        {
            if (_targetWaypoint != null)
            {
                // When the x positions are equal, the current facing is left unchanged.
                if (_targetWaypoint.transform.position.x > transform.position.x)
                {
                    SalesmanAnimator.FlipAnimation(true);
                }
                else if (_targetWaypoint.transform.position.x < transform.position.x)
                {
                    SalesmanAnimator.FlipAnimation(false);
                }
            }
        }

        public void OnDestroy()
        {
            ClearDisposables();
        }
    }
}
