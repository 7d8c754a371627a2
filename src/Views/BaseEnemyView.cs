/*
 * Drives one enemy on the map. Init loads the enemy's data, animation, shadow size and skill
 * setup, then picks the first waypoint. Update then walks the enemy toward that waypoint each
 * frame while the wave is active, and GetNextWaypoint chains to the next one until a waypoint
 * named "Exit" calls EndPath. Enemies whose skill targets a tower run a coroutine that keeps
 * _targetTowerView filled. The animator's "skill_attack" event fires the skill, which clears that
 * target so the coroutine picks a new one. OnDisable stops the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using VELTEVEX.Business;
using Spine.Unity;

namespace VELTEVEX.Views
{
    public abstract class BaseEnemyView : BaseView
    {
        /// <summary>
        /// Used only by UpdateEnemySortingOrder to turn the local y position into a sorting order.
        /// </summary>
        protected float yOffset = 8.25f;
        protected int yBase = 150;
        protected int sortingMultiplier = 10;
        public EnemyAnimator EnemyAnimator;
        public GameObject EnemyContainer;
        public SpriteRenderer Shadow;

        public EnemyWave EnemyWave { get; set; }
        public Enemy Enemy { get; set; }
        public EnemySkill EnemySkill { get; set; }

        /// <summary>
        /// Copied from the wave in Init; Update moves half of this many world units per second.
        /// </summary>
        protected float _movementSpeed;
        protected Transform _targetWaypoint;
        protected Transform _currentWaypoint;
        /// <summary>
        /// Passed by ref to MapView.GetNextWaypoint, which may change it while choosing the next
        /// waypoint.
        /// </summary>
        protected bool _goDown;
        /// <summary>
        /// Remembers the last tower chosen, so the next pick prefers a different tower when more
        /// than one is in range.
        /// </summary>
        protected TowerView _previousTargetTowerView;
        protected TowerView _targetTowerView;
        /// <summary>
        /// Set to 1 / EnemySkill.Speed in Init; for example, a Speed of 0.5 gives 2.
        /// </summary>
        protected float _enemySkillCooldown;
        protected bool _facingRight;
        public Transform FirePoint;
        public List<EnemyWave> SummonEnemyWaveList = new List<EnemyWave>();

        /// <summary>
        /// Resets the tower target first, because a reused view could still hold a target from its
        /// previous enemy.
        /// </summary>
        public virtual void Init(EnemyWave enemyWave, Transform initialWaypoint, Transform targetWaypoint = null, bool goDown = false)
        {
            _targetTowerView = null;
            EnemyWave = enemyWave;
            Enemy = UserService.GetEnemy(EnemyWave.EnemyId);
            EnemyAnimator.Init(Enemy.EnemyId, "Walk");
            
            // Static enemies play "Spawn" once and then loop "Walk", instead of starting straight
            // on the walk loop set up by EnemyAnimator.Init.
            if (Enemy.EnemyType == "Static")
            {
                EnemyAnimator.StopAnimation();
                EnemyAnimator.PlayAnimation("Spawn");
                EnemyAnimator.AppendAnimation("Walk", true);
            }
            
            EnemyRenderer = EnemyAnimator.GetComponent<Renderer>();

            // Cleared every time so a reused view keeps no summon list, unless the skill branch
            // below fills it again.
            SummonEnemyWaveList.Clear();
            // A skill with Speed 0 or less counts as no skill, which also keeps the division below
            // off zero.
            if (Enemy.EnemySkill != null && Enemy.EnemySkill.Speed > 0)
            {
                EnemySkill = Enemy.EnemySkill;
                _enemySkillCooldown = 1 / EnemySkill.Speed;

                if (UserService.IsTargetEnemySkill(EnemySkill.EnemySkillType))
                {
                    StartCoroutine(UpdateTargetTower());
                }
                else if (EnemySkill.EnemySkillType == "Summon" || EnemySkill.EnemySkillType == "SummonForward")
                {
                    SummonEnemyWaveList = UserService.GetSummonEnemyWaveList(EnemyWave);
                }
            }
            else
            {
                EnemySkill = null;
            }

            _currentWaypoint = initialWaypoint;
            _movementSpeed = enemyWave.MovementSpeed;

            // Shadow size follows the wave's EnemyType, not Enemy.EnemyType: "Middle" gives 1.2,
            // "Hero" gives 1.5, and anything else gives 1.
            switch (enemyWave.EnemyType)
            {
                case "Middle":
                    Shadow.transform.localScale = Vector3.one * 1.2f;
                    break;
                case "Hero":
                    Shadow.transform.localScale = Vector3.one * 1.5f;
                    break;
                default:
                    Shadow.transform.localScale = Vector3.one;
                    break;
            }

            EnemyAnimator.SetEventCallback(OnEnemyAnimatorEvent);
            // A given target waypoint, such as for an enemy placed partway along a path, is used
            // as it stands with the given goDown. Otherwise the next waypoint is looked up from
            // the initial one.
            if (targetWaypoint != null)
            {
                _targetWaypoint = targetWaypoint;
                _goDown = goDown;
                UpdateCharacterOrientation();
            }
            else
            {
                GetNextWaypoint();
            }
        }

        public virtual void Update()
        {
            // Enemies stay where they are unless the game action is "WaveActive", so pauses and
            // panels freeze movement.
            if (_targetWaypoint == null || UserService.UserData.ActionType != "WaveActive") return;

            Vector3 dir = _targetWaypoint.position - transform.position;
            // Speed 4 at a 0.02 s frame gives a step of 4 * 0.02 / 2 = 0.04 units.
            float moveDist = _movementSpeed*Time.deltaTime/2;
            transform.Translate(dir.normalized*moveDist,Space.World);

            // Once the enemy is within one step, it snaps onto the waypoint, so it never
            // overshoots and turns back and forth around it.
            if(Vector3.Distance(transform.position, _targetWaypoint.position) <= moveDist)
            {
                transform.position = _targetWaypoint.position;
                _currentWaypoint = _targetWaypoint;
                GetNextWaypoint();
            }
        }

        protected virtual void GetNextWaypoint()
        {
            // Waypoints are matched by GameObject name; reaching "Exit" ends the path and leaves
            // _targetWaypoint unchanged.
            if(_currentWaypoint.name=="Exit")
            {
                EndPath();
                return;
            }
            _targetWaypoint = ViewManager.MapView.GetNextWaypoint(EnemyWave, _currentWaypoint, ref _goDown);
            UpdateCharacterOrientation();
        }

        protected virtual void UpdateCharacterOrientation()
        {
            if(_targetWaypoint != null)
            {
                // Facing changes only when the target lies more than 1 unit to either side. Mostly
                // vertical legs keep the current facing and _facingRight.
                if(_targetWaypoint.position.x - transform.position.x > 1)
                {
                    EnemyAnimator.FlipAnimation(true);
                    _facingRight = true;
                }
                else if(_targetWaypoint.position.x - transform.position.x < -1)
                {
                    EnemyAnimator.FlipAnimation(false);
                    _facingRight = false;
                }
            }
        }

        /// <summary>
        /// Runs every 0.2 s for as long as the enemy is enabled. It picks a target only while none
        /// is held, and UseEnemySkill clears the target after each shot.
        /// </summary>
        protected IEnumerator UpdateTargetTower()
        {
            while (true)
            {
                if (_targetTowerView == null)
                {
                    // Distance is measured between localPosition values, and towers without a
                    // UserTower are skipped.
                    IEnumerable<TowerView> availableTowerList = ViewManager.TowerListView.TowerViewList.Where(x => Vector3.Distance(transform.localPosition, x.transform.localPosition) <= EnemySkill.Range && x.UserTower != null);

                    _targetTowerView = availableTowerList.Where(x => x != _previousTargetTowerView).OrderBy(x => Random.value).FirstOrDefault();
                    if (_targetTowerView == null && availableTowerList.Count() > 0) _targetTowerView = availableTowerList.OrderBy(x => Random.value).FirstOrDefault();
                    _previousTargetTowerView = _targetTowerView;
                }
                yield return new WaitForSeconds(0.2f);
            }
        }

        public virtual void OnEnemyAnimatorEvent(string eventName)
        {
            switch (eventName)
            {
                case "skill_attack":
                    UseEnemySkill();
                    break;
            }
        }

        /// <summary>
        /// Expects EnemySkill to be set, because it reads EnemySkillType straight away.
        /// </summary>
        public void UseEnemySkill()
        {
            switch (EnemySkill.EnemySkillType)
            {
                case "DefenceBuff":
                case "SpeedBuff":
                case "DefenceSpeedBuff":
                case "Charge":
                case "ChargeAndAttackBuff":
                case "ProtectBuff":
                case "SlowAllTower":
                case "HealEnemy":
                    // These skill types act on the map as a whole through MapView and need no
                    // target tower.
                    ViewManager.MapView.CastEnemySkill(EnemySkill);
                    break;
                default:
                    // Any other skill type fires a projectile from FirePoint at the chosen tower.
                    // With no target, the animation event does nothing.
                    if (_targetTowerView != null)
                    {
                        EnemySkillEffect enemySkillEffect = EffectManager.SpawnEnemySkill("Enemy" + Enemy.EnemyId + "Skill", FirePoint, _facingRight);
                        enemySkillEffect.Seek(_targetTowerView.transform, EnemySkill);
                        _targetTowerView = null;
                    }
                    break;
            }
        }

        protected Renderer EnemyRenderer { get; set; }

        public virtual void UpdateEnemySortingOrder()
        {
            // A lower y position gives a higher order, so it draws in front. For example, y = -3
            // gives 150 - (int)(5.25 * 10) = 150 - 52 = 98.
            if (EnemyRenderer != null) EnemyRenderer.sortingOrder = yBase - (int)((transform.localPosition.y + yOffset) * sortingMultiplier);
        }

        public virtual void OnDisable()
        {
            StopAllCoroutines();
        }

        /// <summary>
        /// Called when the enemy reaches the "Exit" waypoint; it does nothing here, so subclasses
        /// override it.
        /// </summary>
        public virtual void EndPath()
        {
        }
    }
}
