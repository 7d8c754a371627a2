/*
 * Drives the bonus NPC's walk and animation from UserBonusman.ActionType. Init subscribes to that
 * property, so each change runs OnActionTypeChanged, which picks a clip and a waypoint path from
 * MapView.WaypointDict. Update moves the object toward the current waypoint each frame.
 * GetNextWaypoint advances along the path and, at its end, reports back through
 * UserService.UpdateBonusmanAction.
 */
using System.Collections.Generic;
using System.Linq;
using VELTEVEX.Business;
using Melsatra;
using UnityEngine;

namespace VELTEVEX.Views
{
    /// <summary>
    /// The bonus NPC on the map, sibling of SalesmanView: walks in on "Come", opens the bonus
    /// offer on "Active", walks out on "Leave" or "LeaveSadly", then goes back to "Cooldown".
    /// </summary>
    public class BonusmanView : BaseView
    {
        public UserBonusman UserBonusman { get; set; }
        public NpcAnimator BonusmanAnimator;
        private List<Transform> _path;
        /// <summary>
        /// Null means no walk is under way, and Update then does nothing.
        /// </summary>
        private Transform _targetWaypoint;
        private int _wayPointIndex;
        /// <summary>
        /// Update halves this, so the NPC covers 50 world units per second.
        /// </summary>
        private float _movementSpeed = 100f;

        public void Init()
        {
            UserBonusman = UserService.UserBonusman;
            BonusmanAnimator.Init(string.Empty);

            // Clearing first drops any earlier subscription, so calling Init again leaves a single
            // handler.
            ClearDisposables();
            AddDisposable(PropertyWeakSubscription.Subscribe(UserBonusman, () => UserBonusman.ActionType, OnActionTypeChanged));
        }

        public void Move(List<Transform> path)
        {
            // path must hold at least one waypoint; index 0 is the first target, so the NPC walks
            // from where it stands to that point.
            _wayPointIndex = 0;
            _path = path;
            _targetWaypoint = _path.First();

            UpdateCharacterOrientation();
        }

        public void OnActionTypeChanged()
        {
            switch (UserBonusman.ActionType)
            {
                case "Come":
                    ViewManager.TransitionOverlayView.ShowNPCAppearOverlay(false, null);

                    BonusmanAnimator.PlayAnimation("Walk", true);
                    Move(new List<Transform>
                    {
                        ViewManager.MapView.WaypointDict["NpcEntrance"],
                        ViewManager.MapView.WaypointDict["NpcTriggerSpot"],
                        ViewManager.MapView.WaypointDict["NpcSpot"]
                    });
                    break;
                case "Active":
                    ViewManager.TowerListView.TowerClearTargetAndDebuff();
                    BonusmanAnimator.PlayAnimation("Idle", true);
                    ViewManager.BonusmanPanelView.Show();
                    ViewManager.BonusmanPanelView.Init();
                    break;
                case "Leave":
                    BonusmanAnimator.PlayAnimation("Walk", true);
                    // Leave and LeaveSadly walk the same two waypoints back and differ only in the
                    // walk clip.
                    Move(new List<Transform>
                    {
                        ViewManager.MapView.WaypointDict["NpcSpot"],
                        ViewManager.MapView.WaypointDict["NpcEntrance"]
                    });
                    break;
                case "LeaveSadly":
                    BonusmanAnimator.PlayAnimation("WalkSad", true);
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
            if (_targetWaypoint == null)
            {
                return;
            }

            Vector3 dir = (_targetWaypoint.position - this.transform.position);
            // For example, at 50 frames per second, 100 * 0.02 / 2 = 1 unit per frame.
            float distThisFrame = this._movementSpeed * Time.deltaTime / 2f;
            this.transform.Translate(dir.normalized * distThisFrame, Space.World);

            // The check runs after the step, and within one step the NPC snaps onto the waypoint,
            // so it does not overshoot it.
            if (Vector3.Distance(this.transform.position, _targetWaypoint.position) <= distThisFrame)
            {
                this.transform.position = _targetWaypoint.position;
                GetNextWaypoint();
            }
        }

        /// <summary>
        /// At the last waypoint the walk ends: arriving makes the NPC "Active", leaving puts it
        /// back to "Cooldown".
        /// </summary>
        private void GetNextWaypoint()
        {
            // Count - 1 is the last index, e.g. 2 for the three-waypoint walk in, and reaching it
            // ends the walk.
            if (_wayPointIndex >= _path.Count - 1)
            {
                _targetWaypoint = null;
                // In OnActionTypeChanged, Active opens the panel, while Cooldown matches no case,
                // so nothing moves until the next Come.
                switch (UserBonusman.ActionType)
                {
                    case "Come":
                        UserService.UpdateBonusmanAction("Active");
                        break;
                    case "Leave":
                    case "LeaveSadly":
                        UserService.UpdateBonusmanAction("Cooldown");
                        break;
                }
                return;
            }

            _wayPointIndex++;
            _targetWaypoint = _path[_wayPointIndex];

            UpdateCharacterOrientation();
        }

        private void UpdateCharacterOrientation()
        {
            if (_targetWaypoint != null)
            {
                // An equal x leaves the flip as it was, so a purely vertical step keeps the last
                // facing.
                if (_targetWaypoint.transform.position.x > transform.position.x)
                {
                    BonusmanAnimator.FlipAnimation(true);
                }
                else if (_targetWaypoint.transform.position.x < transform.position.x)
                {
                    BonusmanAnimator.FlipAnimation(false);
                }
            }
        }

        public void OnDestroy()
        {
            // Drops the ActionType subscription so a destroyed view is not called on later
            // changes.
            ClearDisposables();
        }
    }
}
