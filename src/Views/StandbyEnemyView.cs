/*
 * Enemy that walks its wave's waypoints until "HeroSpot", then stands idle and uses its skill
 * repeatedly. Update does nothing unless the user action is "WaveActive". While moving, it steps
 * toward the target and calls GetNextWaypoint on arrival. Once stopped, it counts down a cooldown
 * derived from StandbySpeed and plays the skill animation. The skill itself runs from that
 * animation's "skill_attack" event: summon types spawn a weighted random wave from
 * SummonEnemyWaveList, and any other type goes to UseEnemySkill.
 */
using System.Linq;
using VELTEVEX.Business;
using UnityEngine;

namespace VELTEVEX.Views
{
    public class StandbyEnemyView : BaseEnemyView
    {
        protected override void GetNextWaypoint()
        {
            // Update has just set _currentWaypoint, so arriving at HeroSpot ends the path, and
            // clearing _targetWaypoint switches Update to the standby branch.
            if (_currentWaypoint.name == "HeroSpot")
            {
                _targetWaypoint = null;
                EndPath();
                EnemyAnimator.PlayAnimation("Idle", true);
                UpdateEnemySortingOrder();

                return;
            }

            // _goDown is passed by reference, so the map can update this enemy's direction state
            // while choosing the next waypoint.
            _targetWaypoint = ViewManager.MapView.GetNextWaypoint(EnemyWave, _currentWaypoint, ref _goDown);
        }

        public override void Update()
        {
            if (UserService.UserData.ActionType != "WaveActive")
            {
                return;
            }

            if (_targetWaypoint == null)
            {
                // An enemy with no skill, or with StandbySpeed zero, just stands at HeroSpot.
                if (EnemySkill != null
                    && EnemySkill.StandbySpeed > 0.0f)
                {
                    if (_enemySkillCooldown > 0f)
                    {
                        _enemySkillCooldown -= Time.deltaTime;
                    }

                    if (_enemySkillCooldown <= 0.0f)
                    {
                        // A targeted skill type waits for a tower target; meanwhile the cooldown
                        // stays at or below zero, so the skill fires as soon as a target appears.
                        if (!UserService.IsTargetEnemySkill(EnemySkill.EnemySkillType)
                            || _targetTowerView != null)
                        {
                            EnemyAnimator.PlayAnimation("SkillAttack", false);
                            EnemyAnimator.AppendAnimation("Idle", true);
                            // Example: StandbySpeed 0.5 sets a 2 second cooldown between skill
                            // animations.
                            _enemySkillCooldown = 1f / EnemySkill.StandbySpeed;
                        }
                    }
                }

                return;
            }

            Vector3 dir = (_targetWaypoint.position - this.transform.position);
            float distThisFrame = this._movementSpeed * Time.deltaTime / 2f;
            this.transform.Translate(dir.normalized * distThisFrame, Space.World);

            if (Vector3.Distance(this.transform.position, _targetWaypoint.position) <= distThisFrame)
            {
                this.transform.position = _targetWaypoint.position;
                this._currentWaypoint = _targetWaypoint;
                GetNextWaypoint();
            }
        }

        public override void OnEnemyAnimatorEvent(string eventName)
        {
            switch (eventName)
            {
                case "skill_attack":
                    switch (EnemySkill.EnemySkillType)
                    {
                        case "Summon":
                        case "SummonForward":
                            // If the map cannot take another enemy, the event does nothing and
                            // logs no warning.
                            if (ViewManager.MapView.CanSummonEnemy())
                            {
                                // weighted random, higher weight means more likely to be summoned
                                float summonTotalWeight = SummonEnemyWaveList.Sum(x => x.SummonWeight);
                                // Example with weights 1 and 3: random lies in 0 to 4. A value of
                                // 0.8 picks the first wave; 2.5 is reduced by 1 to 1.5, which is
                                // within 3, so it picks the second.
                                float random = Random.value * summonTotalWeight;
                                EnemyWave summonedEnemyWave = null;
                                
                                foreach (var value in SummonEnemyWaveList)
                                {
                                    if (random <= value.SummonWeight)
                                    {
                                        summonedEnemyWave = value;
                                        break;
                                    }
                                    random -= value.SummonWeight;
                                }

                                // Null only when the list is empty.
                                if (summonedEnemyWave != null)
                                {
                                    if (EnemySkill.EnemySkillType == "Summon")
                                    {
                                        // "Summon" spawns at HeroSpot, passing HeroSpot and
                                        // Waypoint_3 as the waypoint arguments.
                                        ViewManager.MapView.SummonEnemy(summonedEnemyWave, ViewManager.MapView.WaypointDict["HeroSpot"].position,
                                            ViewManager.MapView.WaypointDict["HeroSpot"], ViewManager.MapView.WaypointDict["Waypoint_3"], false);
                                    }
                                    else if (EnemySkill.EnemySkillType == "SummonForward")
                                    {
                                        // "SummonForward" chooses Waypoint_3 or Waypoint_2 with
                                        // roughly equal chance and passes Waypoint_1 as the
                                        // following waypoint.
                                        var summonWaypoint = Random.value > 0.5f ? ViewManager.MapView.WaypointDict["Waypoint_3"] : ViewManager.MapView.WaypointDict["Waypoint_2"];
                                        ViewManager.MapView.SummonEnemy(summonedEnemyWave, summonWaypoint.position, summonWaypoint, 
                                            ViewManager.MapView.WaypointDict["Waypoint_1"], false);
                                    }
                                }
                                else
                                {
                                    Debug.LogWarning("no summon type enemy assigned to Map " + EnemyWave.MapId + ", wave " + EnemyWave.Wave + ", summoner id " + EnemyWave.EnemyId);
                                }
                            }
                            break;
                        default:
                            UseEnemySkill();
                            break;
                    }
                    break;
            }
        }
    }
}
