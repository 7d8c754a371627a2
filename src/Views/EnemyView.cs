/*
 * Drives one enemy on the map. Init prepares it for a wave entry, and Update runs each frame to
 * tick effect timers, choose skill or attack animations and walk it between waypoints. Animation
 * events come back through OnEnemyAnimatorEvent to deliver attacks, skills and summons. Timed
 * effects all follow one pattern: entries are appended to EnemySkillBuffList or DebuffList, Update
 * counts their Duration down, and a refresh recomputes the effective values and animators when an
 * entry expires. The Take methods bring in damage, healing and skills, and Die plays the death
 * animation, whose completion calls DespawnEnemy to pay rewards and hand the view back to MapView.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VELTEVEX.Business;
using VELTEVEX.Managers;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using VELTEVEX.Services;
using Spine.Unity;


namespace VELTEVEX.Views
{
    public class EnemyView : BaseEnemyView
    {
        /// <summary>
        /// Guards both timed-effect lists. The add, refresh and Update countdown paths all take it
        /// before reading or changing EnemySkillBuffList or DebuffList.
        /// </summary>
        private object _buffLock = new object();

        /// <summary>
        /// Init, Die and the NpcEntrance waypoint clear this list. Otherwise expired entries stay
        /// in it, and refreshes ignore them because their Duration is no longer positive.
        /// </summary>
        public List<EnemySkillBuff> EnemySkillBuffList = new List<EnemySkillBuff>();

        /// <summary>
        /// These values are recomputed by RefreshEnemySkillBuff as the largest Amount among active
        /// entries of the matching types, so overlapping buffs of one kind do not add up. SpeedBuff
        /// and ChargeBuff both raise the speed multiplier used throughout Update.
        /// </summary>
        public float ChargeBuff { get; set; }
        public float SpeedBuff { get; set; }
        public float DefenceBuff { get; set; }
        public float AttackBuff { get; set; }
        public float ProtectBuff { get; set; }

        /// <summary>
        /// Static and dead enemies ignore new buffs. The entry is appended and everything is
        /// recomputed at once, so the buff takes effect on the same frame it is added.
        /// </summary>
        public void AddToEnemySkillBuffList(string enemySkillType, float amount, float duration)
        {
            if (EnemyWave.EnemyType == "Static" || IsDead())
            {
                return;
            }
            lock (_buffLock)
            {
                EnemySkillBuffList.Add(new EnemySkillBuff
                { EnemySkillType = enemySkillType, Duration = duration, Amount = amount });
            }
            RefreshEnemySkillBuff();
        }

        /// <summary>
        /// Combined types count toward two values. For example, active SpeedBuff 0.2 and
        /// DefenceSpeedBuff 0.3 give SpeedBuff 0.3 and DefenceBuff 0.3, because each value takes
        /// the maximum over both of its types.
        /// </summary>
        private void RefreshEnemySkillBuff()
        {
            lock (_buffLock)
            {
                // SpeedBuff
                var filteredList = EnemySkillBuffList.Where(x => (x.EnemySkillType == "SpeedBuff" || x.EnemySkillType == "DefenceSpeedBuff") && x.Duration > 0);
                // Count() is checked first because Max throws on an empty sequence. With no active
                // entry the value falls back to 0.
                SpeedBuff = filteredList.Count() > 0 ? filteredList.Max(x => x.Amount) : 0;
                // DefenceBuff
                filteredList = EnemySkillBuffList.Where(x => (x.EnemySkillType == "DefenceBuff" || x.EnemySkillType == "DefenceSpeedBuff") && x.Duration > 0);
                DefenceBuff = filteredList.Count() > 0 ? filteredList.Max(x => x.Amount) : 0;
                // ChargeBuff
                filteredList = EnemySkillBuffList.Where(x => (x.EnemySkillType == "Charge" || x.EnemySkillType == "ChargeAndAttackBuff") && x.Duration > 0);
                ChargeBuff = filteredList.Count() > 0 ? filteredList.Max(x => x.Amount) : 0;
                // AttackBuff
                filteredList = EnemySkillBuffList.Where(x => (x.EnemySkillType == "AttackBuff" || x.EnemySkillType == "ChargeAndAttackBuff") && x.Duration > 0);
                AttackBuff = filteredList.Count() > 0 ? filteredList.Max(x => x.Amount) : 0;
                // ProtectBuff
                filteredList = EnemySkillBuffList.Where(x => x.EnemySkillType == "ProtectBuff" && x.Duration > 0);
                ProtectBuff = filteredList.Count() > 0 ? filteredList.Max(x => x.Amount) : 0;

                // EnemyBuffAnimator
                if (SpeedBuff > 0)
                {
                    // Each refresh calls either CheckAddBuff or CheckRemoveBuff for each of the
                    // three kinds, even when nothing changed. ChargeBuff and ProtectBuff have no
                    // entry on this animator.
                    EnemyBuffAnimator.CheckAddBuff("Speed");
                }
                if (DefenceBuff > 0)
                {
                    EnemyBuffAnimator.CheckAddBuff("Defence");
                }
                if (AttackBuff > 0)
                {
                    EnemyBuffAnimator.CheckAddBuff("Attack");
                }

                if (SpeedBuff <= 0)
                {
                    EnemyBuffAnimator.CheckRemoveBuff("Speed");
                }
                if (DefenceBuff <= 0)
                {
                    EnemyBuffAnimator.CheckRemoveBuff("Defence");
                }
                if (AttackBuff <= 0)
                {
                    EnemyBuffAnimator.CheckRemoveBuff("Attack");
                }

                // EnemyProtectAnimator
                if (
                    EnemyProtectAnimator.CurrentAnimation == "BuffEnd" ||
                    EnemyProtectAnimator.CurrentAnimation == "BuffNone")
                {
                    // The shield only starts from a resting state (BuffEnd or BuffNone), so a
                    // refresh while it is already playing does not restart it.
                    if (ProtectBuff > 0)
                    {
                        EnemyProtectAnimator.StartBuff();
                    }
                }
                else if (
                    EnemyProtectAnimator.CurrentAnimation == "BuffStart" ||
                    EnemyProtectAnimator.CurrentAnimation == "BuffLoop")
                {
                    // The shield is ended only from BuffStart or BuffLoop, and only once no active
                    // ProtectBuff entry remains.
                    if (ProtectBuff == 0)
                    {
                        EnemyProtectAnimator.EndBuff();
                    }
                }
            }
        }
        /// <summary>
        /// Debuffs from towers and player skills, handled like EnemySkillBuffList: each is appended
        /// with a Duration, counted down in Update and turned into the values below by
        /// RefreshDebuff.
        /// </summary>
        public List<Debuff> DebuffList = new List<Debuff>();

        /// <summary>
        /// While either flag is true, Update returns before skills, attacks and movement, so the
        /// enemy holds still until both clear.
        /// </summary>
        public bool Stunned { get; set; }
        public bool Frozen { get; set; }
        /// <summary>
        /// Each holds the largest active Amount of its type, or 0. DefenceDebuff is subtracted
        /// inside TakeDamage's defence formula, and SpeedDebuff is subtracted from every speed
        /// multiplier in Update.
        /// </summary>
        public float DefenceDebuff { get; set; }
        public float SpeedDebuff { get; set; }

        /// <summary>
        /// This is the entry point used by TakePlayerSkill and TakeTowerSkill. Unlike
        /// AddToEnemySkillBuffList, duration comes before amount here.
        /// </summary>
        private void AddToDebuffList(string debuffType, float duration, float amount)
        {
            if (EnemyWave.EnemyType == "Static" || IsDead())
            {
                return;
            }
            lock (_buffLock)
            {
                DebuffList.Add(new Debuff
                { DebuffType = debuffType, Duration = duration, Amount = amount });
            }
            RefreshDebuff();
        }

        /// <summary>
        /// Besides recomputing the four values, this takes the enemy out of a stun or freeze
        /// animation once that debuff has lapsed.
        /// </summary>
        private void RefreshDebuff()
        {
            lock (_buffLock)
            {
                // Stun
                var filteredList = DebuffList.Where(x => x.DebuffType == "Stun" && x.Duration > 0);
                Stunned = filteredList.Count() > 0;

                // Only an enemy still showing Stunned is released. It returns to Idle when it has
                // an obstacle target and to Walk otherwise, because Update only starts skills and
                // attacks from those two animations.
                if (!IsDead() && !Stunned && EnemyAnimator.SkeletonAnimation != null
                    && EnemyAnimator.CurrentAnimation == "Stunned")
                {
                    EnemyAnimator.StopAnimation();

                    if (_targetObstacleView != null)
                    {
                        EnemyAnimator.PlayAnimation("Idle", true);
                    }
                    else
                    {
                        EnemyAnimator.PlayAnimation("Walk", true);
                    }
                }

                // Freeze
                filteredList = DebuffList.Where(x => x.DebuffType == "Freeze" && x.Duration > 0);
                Frozen = filteredList.Count() > 0;

                // Only a FrozenStart or FrozenLoop in progress is ended. FrozenEnd plays once, and
                // the looping Idle or Walk is queued after it so the enemy resumes its earlier
                // activity.
                if (!IsDead() && !Frozen && EnemyAnimator.SkeletonAnimation != null)
                {
                    if (EnemyAnimator.CurrentAnimation == "FrozenStart" ||
                        EnemyAnimator.CurrentAnimation == "FrozenLoop")
                    {
                        EnemyAnimator.StopAnimation();
                        EnemyAnimator.PlayAnimation("FrozenEnd", false);

                        if (_targetObstacleView != null)
                        {
                            EnemyAnimator.AppendAnimation("Idle", true);
                        }
                        else
                        {
                            EnemyAnimator.AppendAnimation("Walk", true);
                        }
                    }
                }

                // DefenceBreak
                filteredList = DebuffList.Where(x => x.DebuffType == "Defence" && x.Duration > 0);
                DefenceDebuff = filteredList.Count() > 0 ? filteredList.Max(x => x.Amount) : 0;

                // Speed
                filteredList = DebuffList.Where(x => x.DebuffType == "Speed" && x.Duration > 0);
                SpeedDebuff = filteredList.Count() > 0 ? filteredList.Max(x => x.Amount) : 0;
            }
        }

        /// <summary>
        /// This is a per-spawn offset in world units, set in Init from random steps of 0.665 each,
        /// which spreads enemies that share a path. GetPosition and the sorting order both add it
        /// back.
        /// </summary>
        public Vector3 _randomWaypointOffset = Vector3.zero;

        /// <summary>
        /// EnemyContainer was shifted by the same offset in Init, so this is where the enemy's body
        /// appears rather than the path point it follows.
        /// </summary>
        public Vector3 GetPosition()
        {
            return transform.position + _randomWaypointOffset;
        }

        /// <summary>
        /// Impact effects attached while the enemy is alive. Die despawns them so they do not
        /// remain after the enemy is gone.
        /// </summary>
        private List<GameObject> _impactEffectList = new List<GameObject>();

        private EnemyPopover _enemyPopover;

        /// <summary>
        /// Current health. Healing clamps it to _baseHealth, while damage can take it below zero,
        /// which triggers Die.
        /// </summary>
        private int _health;

        private int _baseHealth;
        /// <summary>
        /// Set to false at the Exit and NpcSpot waypoints, so CanTarget then reports false even
        /// though the enemy is alive.
        /// </summary>
        private bool _canTarget;
        private bool _dead;

        /// <summary>
        /// Seconds left before the enemy kills itself, with 0 meaning no timer. Init sets 15 for
        /// Static enemies, Update counts it down, and Die resets it.
        /// </summary>
        private float _dieCountdown;

        public EnemyBuffAnimator EnemyBuffAnimator;
        public BuffAnimator EnemyProtectAnimator;

        /// <summary>
        /// The nearest live obstacle within EnemyWave.Range, kept current by the
        /// UpdateTargetObstacle coroutine. While it is set, Update attacks or idles instead of
        /// walking.
        /// </summary>
        private ObstacleView _targetObstacleView;

        /// <summary>
        /// Seconds until the next basic attack. Init starts it at 3, so a fresh enemy waits before
        /// its first attack.
        /// </summary>
        private float _attackCooldown;

        /// <summary>
        /// Shared flag for the two expiry loops in Update. It is reset to false before each loop.
        /// </summary>
        private bool _requireRefresh;

        /// <summary>
        /// Cached in Init from the two effect animators, and placed just behind the enemy by
        /// UpdateEnemySortingOrder.
        /// </summary>
        protected Renderer EnemyBuffRenderer { get; set; }
        protected Renderer EnemyProtectRenderer { get; set; }

        public override void UpdateEnemySortingOrder()
        {
            if (EnemyRenderer != null)
            {
                // The sort order falls as the enemy moves up the screen, so lower enemies draw in
                // front. Only the offset's y is divided by 66.5, turning it back from world units
                // into map units before it is added to the local y.
                EnemyRenderer.sortingOrder = yBase - (int)((transform.localPosition.y + _randomWaypointOffset.y / 66.5f + yOffset) * sortingMultiplier);

                // The buff effect sits one step and the shield two steps below the enemy's order,
                // so both draw behind the body.
                if (EnemyBuffRenderer != null)
                {
                    EnemyBuffRenderer.sortingOrder = EnemyRenderer.sortingOrder - 1;
                }
                if (EnemyProtectRenderer != null)
                {
                    EnemyProtectRenderer.sortingOrder = EnemyRenderer.sortingOrder - 2;
                }
            }
        }

        /// <summary>
        /// Base setup runs first. Then come the effect animators and their scale by enemy type, the
        /// cleared effect lists, health, the random offset, the obstacle coroutine and the
        /// health-bar popover. Both animators are initialised before the refreshes below, because
        /// those refreshes drive them.
        /// </summary>
        public override void Init(EnemyWave enemyWave, Transform initialWaypoint, Transform targetWaypoint = null, bool goDown = false)
        {
            base.Init(enemyWave, initialWaypoint, targetWaypoint, goDown);

            EnemyBuffAnimator.Init();
            EnemyBuffRenderer = EnemyBuffAnimator.GetComponent<Renderer>();
            EnemyProtectRenderer = EnemyProtectAnimator.GetComponent<Renderer>();

            // Effect sizes follow the enemy type. Hero gets a 1.2 buff effect and a full-size
            // shield, Middle a 1.0 buff and a 0.85 shield, and every other type a 1.0 buff and a
            // 0.7 shield.
            switch (enemyWave.EnemyType)
            {
                case "Middle":
                    EnemyBuffAnimator.transform.localScale = Vector3.one;
                    EnemyProtectRenderer.transform.localScale = Vector3.one * 0.85f;
                    break;
                case "Hero":
                    EnemyBuffAnimator.transform.localScale = Vector3.one * 1.2f;
                    EnemyProtectRenderer.transform.localScale = Vector3.one * 1f;
                    break;
                default:
                    EnemyBuffAnimator.transform.localScale = Vector3.one;
                    EnemyProtectRenderer.transform.localScale = Vector3.one * 0.7f;
                    break;
            }

            EnemyProtectAnimator.Init();

            // Clearing and then refreshing both lists resets every derived value and animator to
            // the no-effect state before the enemy acts.
            EnemySkillBuffList.Clear();
            RefreshEnemySkillBuff();

            DebuffList.Clear();
            RefreshDebuff();

            _dead = false;
            _dieCountdown = 0;
            _canTarget = true;
            _health = _baseHealth = enemyWave.Health;
            // x is drawn from -7 to 7 and y from -13 to 10, since the integer Random.Range
            // excludes its upper bound. Each step becomes 0.665 world units, so x = 4 gives an
            // offset of 2.66.
            var x = UnityEngine.Random.Range(-7, 8);
            var y = UnityEngine.Random.Range(-13, 11);
            // Heroes ignore the random y. They sit at 12 steps when SummonerId is above zero and
            // at 13 otherwise, both above the highest step of 10 that other enemies can draw.
            if (EnemyWave.EnemyType == "Hero")
            {
                if (EnemyWave.SummonerId > 0)
                {
                    y = 12;
                }
                else
                {
                    y = 13;
                }
            }
            _randomWaypointOffset = new Vector3(x * 66.5f / 100, y * 66.5f / 100, 0);
            // The container is reset before the offset is added, so repeated Init calls do not add
            // offsets on top of each other.
            EnemyContainer.transform.localPosition = Vector3.zero;
            EnemyContainer.transform.position += _randomWaypointOffset;

            _targetObstacleView = null;

            // Only enemies with an attack search for obstacles. The coroutine ends itself after
            // death, and OnDisable also stops it.
            if (EnemyWave.Attack > 0)
            {
                _attackCooldown = 3;

                StartCoroutine(UpdateTargetObstacle());
            }

            _enemyPopover = PopoverManager.SpawnEnemyPopover();
            _enemyPopover.AssignEnemyView(this);
            _enemyPopover.UpdateHealthBar(_health, _baseHealth);

            // A Static enemy removes itself after 15 seconds through the countdown in Update.
            if (Enemy.EnemyType == "Static")
            {
                _dieCountdown = 15;
            }
        }

        public bool IsDead()
        {
            return _dead;
        }

        /// <summary>
        /// An enemy past Exit or NpcSpot stays alive but cannot be targeted.
        /// </summary>
        public bool CanTarget()
        {
            return _canTarget && !IsDead();
        }

        /// <summary>
        /// Heals a fraction of maximum health, not of current health. For example, base 200 with
        /// Amount 0.25 gives 50, and from 180 the sum of 230 reaches the cap, so health becomes
        /// 200.
        /// </summary>
        public void TakeHealing(EnemySkill enemySkill)
        {
            if (IsDead() || UserService.UserData.ActionType != "WaveActive")
            {
                return;
            }
            EffectManager.SpawnEffect("EnemyHealEffect", EnemyContainer.transform, new Vector3(0, -0.5f, 0));

            if (_health + (int)(_baseHealth * enemySkill.Amount) >= _baseHealth)
            {
                _health = _baseHealth;
            }
            else
            {
                _health = _health + (int)(_baseHealth * enemySkill.Amount);
            }

            if (_enemyPopover != null)
            {
                _enemyPopover.UpdateHealthBar(_health, _baseHealth);
            }
        }

        /// <summary>
        /// An active ProtectBuff absorbs the whole hit and shows a zero-damage popup. Otherwise
        /// defence reduces the damage unless ignoreDefence is set, and fromRight chooses the shake
        /// direction.
        /// </summary>
        public void TakeDamage(int attack, bool isCritical = false, bool ignoreDefence = false, bool fromRight = false)
        {
            if (IsDead() || UserService.UserData.ActionType != "WaveActive")
            {
                return;
            }

            var damage = attack;
            var impactOffset = Enemy.EnemyType == "Hero" ? new Vector3(0, 15f, 0) : Vector3.zero;

            if (ProtectBuff > 0)
            {
                PopoverManager.DamageEffect(transform.position, impactOffset, 0);
                return;
            }

            // Effective defence is base plus buff minus debuff. The factor 1 minus that is floored
            // at 0, then raised to at least 1 minus DefenceUpperBound, and the result is rounded
            // up. For example, attack 100, defence 0.5, buff 0.3, debuff 0.1 and bound 0.6 give
            // 0.3, raised to 0.4, so 40 damage.
            if (!ignoreDefence)
            {
                damage = (int)Mathf.Ceil(attack * Mathf.Max(1 - UserService.GetGeneralConfig("DefenceUpperBound"),
                    Mathf.Max(0, 1 - (EnemyWave.Defence + DefenceBuff - DefenceDebuff))));
            }

            // A hit that works out to zero returns here with no popup, flash, shake or death
            // check.
            if (damage <= 0)
            {
                return;
            }

            PopoverManager.DamageEffect(transform.position, impactOffset, damage, isCritical);

            _health -= damage;

            if (_enemyPopover != null)
            {
                _enemyPopover.UpdateHealthBar(_health, _baseHealth);
            }

            // The red hit tint is skipped while frozen, but the reset to white at the end of the
            // shake still runs.
            if (!Frozen)
            {
                EnemyAnimator.SkeletonAnimation.skeleton.SetColor(new Color(1, 0.7f, 0.7f));
            }

            // A short shake away from the hit side and back, 0.1 s each way. SetUpdate(true) makes
            // DOTween run it on unscaled time, so Time.timeScale does not slow it.
            EnemyAnimator.transform
                .DOLocalMoveX(fromRight ? -0.07f : 0.07f, 0.1f).SetUpdate(true)
                .OnComplete(() =>
                {
                    EnemyAnimator.transform.DOLocalMoveX(0, 0.1f).SetUpdate(true).OnComplete(() =>
                    {
                        EnemyAnimator.SkeletonAnimation.skeleton.SetColor(Color.white);
                    });
                });

            // Die is called after the effects above, so the killing blow still shows its number
            // and shake.
            if (_health <= 0)
            {
                Die();
            }
        }

        /// <summary>
        /// Bonus damage scales every damaging player skill: Amount 100 with UserBonusDamage 0.2
        /// deals 120 before defence. A skill id without a case does nothing.
        /// </summary>
        public void TakePlayerSkill(UserPlayerSkill userPlayerSkill)
        {
            if (IsDead() || UserService.UserData.ActionType != "WaveActive")
            {
                return;
            }

            switch (userPlayerSkill.PlayerSkillId)
            {
                case 2: // 攻擊
                    TakeDamage((int)(userPlayerSkill.CurrentPlayerSkillUpgrade.Amount * (1 + UserService.UserBonusDamage)));
                    break;
                case 16: // 破空斬
                    TakeDamage((int)(userPlayerSkill.CurrentPlayerSkillUpgrade.Amount * (1 + UserService.UserBonusDamage)), ignoreDefence: true);
                    break;
                case 3: // 結凍
                    if (Enemy.EnemyType != "Static")
                    {
                        // The freeze animation starts before the debuff is added. Once the debuff
                        // is active, the damage that follows skips the red tint because Frozen is
                        // true.
                        EnemyAnimator.StopAnimation();
                        EnemyAnimator.PlayAnimation("FrozenStart", false);
                        EnemyAnimator.AppendAnimation("FrozenLoop", true);
                        SoundManager.Play("sfx_freeze");
                    }
                    AddToDebuffList("Freeze", userPlayerSkill.CurrentPlayerSkillUpgrade.Duration, 0);
                    TakeDamage((int)(userPlayerSkill.CurrentPlayerSkillUpgrade.Amount * (1 + UserService.UserBonusDamage)));
                    break;
                case 8: // 緩速
                    AddToDebuffList("Speed", userPlayerSkill.CurrentPlayerSkillUpgrade.Duration, userPlayerSkill.CurrentPlayerSkillUpgrade.Amount);
                    break;
                case 9: // 削防
                    AddToDebuffList("Defence", userPlayerSkill.CurrentPlayerSkillUpgrade.Duration, userPlayerSkill.CurrentPlayerSkillUpgrade.Amount);
                    break;
            }
        }

        /// <summary>
        /// The tower's skill effect is applied first. Then, for Normal towers only, direct damage
        /// follows from the tower's attack times the skill multiplier. A SkillDuration gacha bonus
        /// multiplies the effect duration, for example 2 s times 1.5 gives 3 s.
        /// </summary>
        public void TakeTowerSkill(UserTower userTower, bool fromRight)
        {
            if (IsDead() || UserService.UserData.ActionType != "WaveActive")
            {
                return;
            }

            var duration = userTower.TowerSkill.Duration;

            if (userTower.Tower.GachaLevelBonusType == "SkillDuration")
            {
                duration *= UserService.GetTowerGachaLevelMultiplier(userTower);
            }

            switch (userTower.TowerSkill.TowerSkillType)
            {
                case "Stun":
                case "AOEStun":
                    // A stun switches the animation only when no Frozen animation is showing, so
                    // the freeze visual is kept. The Stun debuff is recorded either way.
                    if (Enemy.EnemyType != "Static" && !EnemyAnimator.CurrentAnimation.Contains("Frozen"))
                    {
                        EnemyAnimator.StopAnimation();
                        EnemyAnimator.PlayAnimation("Stunned", true);
                    }
                    AddToDebuffList("Stun", duration, 0);
                    break;
                case "Freeze":
                case "AOEFreeze":
                    if (Enemy.EnemyType != "Static")
                    {
                        EnemyAnimator.StopAnimation();
                        EnemyAnimator.PlayAnimation("FrozenStart", false);
                        EnemyAnimator.AppendAnimation("FrozenLoop", true);
                        SoundManager.Play("sfx_freeze");
                    }
                    AddToDebuffList("Freeze", duration, 0);
                    break;
                case "Slow":
                case "AOESlow":
                    // Normal towers slow by the skill's flat Amount, and Special towers by
                    // AttackMultiplier times the upgrade's Attack, for example 0.1 times 3 gives
                    // 0.3. Other tower types add no slow.
                    if (userTower.Tower.TowerType == "Normal")
                    {
                        AddToDebuffList("Speed", duration, userTower.TowerSkill.Amount);
                    }
                    else if (userTower.Tower.TowerType == "Special")
                    {
                        AddToDebuffList("Speed", duration, userTower.TowerSkill.AttackMultiplier * userTower.CurrentTowerUpgrade.Attack);
                    }
                    break;
                case "DefenceBreak":
                case "AOEDefenceBreak":
                    AddToDebuffList("Defence", duration, userTower.TowerSkill.Amount);
                    break;
                case "HealthPercentage":
                    // Damage is a share of current health that bypasses defence and is capped at
                    // current health. For example, 300 health, multiplier 0.05 and attack 2 give
                    // 30.
                    int damage = (int)(_health * userTower.TowerSkill.AttackMultiplier * userTower.CurrentTowerUpgrade.Attack);
                    if (damage > _health)
                    {
                        damage = _health;
                    }
                    TakeDamage(damage, ignoreDefence: true, fromRight: fromRight);
                    break;
            }

            // This runs after the switch, so a Normal tower with a HealthPercentage skill lands
            // both hits: the percentage hit and then a defence-reduced hit.
            if (userTower.Tower.TowerType == "Normal")
            {
                TakeDamage((int)(userTower.TowerSkill.AttackMultiplier * UserService.GetUserTowerAttack(UserService.GetUserTowerSlot(userTower))), fromRight: fromRight);
            }
        }

        /// <summary>
        /// While the enemy is alive, the effect is attached to the parent and tracked so Die can
        /// despawn it. Once dead, a free-standing effect is spawned at the parent's position
        /// instead.
        /// </summary>
        public void AttachImpactEffect(GameObject impactEffect, Transform parent)
        {
            if (!IsDead())
            {
                _impactEffectList.Add(EffectManager.SpawnEffect(impactEffect, parent, Vector3.zero, true));
            }
            else
            {
                EffectManager.SpawnEffect(impactEffect, parent.position, -1);
            }
        }

        /// <summary>
        /// The _dead guard makes repeated calls, from the countdown or from a summoner's cascade,
        /// run the body once. The death animation's completion callback is DespawnEnemy, which pays
        /// rewards and removes the view.
        /// </summary>
        public void Die()
        {
            if (!_dead)
            {
                _dieCountdown = 0;
                _dead = true;

                foreach (var impactEffect in _impactEffectList)
                {
                    if (impactEffect != null)
                    {
                        EffectManager.Despawn(impactEffect);
                    }
                }
                _impactEffectList.Clear();

                EnemySkillBuffList.Clear();
                RefreshEnemySkillBuff();

                DebuffList.Clear();
                RefreshDebuff();

                EnemyAnimator.StopAnimation();
                EnemyAnimator.PlayAnimation("Die", false, DespawnEnemy);
                UserService.UpdateAchievementAmount("KillEnemy", 1);
                UserService.UpdateEnemyKillCount(1);

                // An enemy with id 39 takes every live enemy whose SummonerId equals its own id
                // down with it.
                if (Enemy.EnemyId == 39)
                {
                    foreach (var enemyView in ViewManager.MapView.EnemyViewList)
                    {
                        if (!enemyView.IsDead() && enemyView.EnemyWave.SummonerId == Enemy.EnemyId)
                        {
                            enemyView.Die();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rewards are paid only when the enemy died. GetNextWaypoint also calls this for a Special
        /// enemy at NpcEntrance, where _dead is false, so that enemy leaves without rewards. In
        /// every case the view is handed back to MapView.
        /// </summary>
        public void DespawnEnemy()
        {
            if (_dead)
            {
                var canEarnEnemy = true;

                // Hero enemies with an orb chance and all Special enemies update their collect
                // counts. Their rewards are withheld when MapView's CanEarn check returns false.
                if (Enemy.EnemyType == "Hero" && EnemyWave.OrbDropChance > 0)
                {
                    canEarnEnemy = ViewManager.MapView.CanEarnHeroEnemy();
                    UserService.UpdateHeroEnemyCollectCount(EnemyWave);
                }

                if (Enemy.EnemyType == "Special")
                {
                    canEarnEnemy = ViewManager.MapView.CanEarnSpecialEnemy();
                    UserService.UpdateSpecialEnemyCollectCount(EnemyWave);
                }

                if (canEarnEnemy)
                {
                    UserService.EnemyEarnCoin(EnemyWave);

                    int earnedOrb = UserService.GetEnemyEarnOrb(EnemyWave);
                    if (earnedOrb > 0)
                    {
                        PopoverManager.EarnOrbEffect(transform.position,
                            () => { UserService.EarnOrb(earnedOrb); });
                    }

                    int earnedGem = UserService.GetEnemyEarnGem(EnemyWave);
                    // Gem effects are created one per gem, staggered 0.5 s apart, so i = 1 starts
                    // at 0 and i = 3 at 1.0. Each callback credits a single gem.
                    for (var i = 1; i <= earnedGem; i++)
                    {
                        PopoverManager.EarnGemEffect(transform.position, 0.5f * (i - 1),
                            () => { UserService.EarnGem(1); });
                    }
                }
            }
            EnemyAnimator.StopAnimation();
            EnemyAnimator.ClearEvent();
            ViewManager.MapView.DespawnEnemy(this);
            // Despawning a StandbyAttack hero switches back to background_music.
            if (EnemyWave.EnemyType == "Hero" && EnemyWave.HeroActionType == "StandbyAttack")
            {
                SoundManager.PlayMusic("background_music");
            }
        }

        /// <summary>
        /// Polls every 0.05 s. It keeps the current obstacle while that obstacle lives; otherwise
        /// it picks the nearest live obstacle by local-position distance and accepts it only within
        /// EnemyWave.Range. Range is not checked again after an obstacle is chosen.
        /// </summary>
        public IEnumerator UpdateTargetObstacle()
        {
            while (true)
            {
                if (IsDead())
                {
                    yield break;
                }

                if (_targetObstacleView == null || _targetObstacleView.IsDead())
                {
                    var shortestDistance = float.PositiveInfinity;
                    ObstacleView nearestObstacleView = null;

                    foreach (var obstacleView in ViewManager.MapView.ObstacleViewList)
                    {
                        if (obstacleView == null || obstacleView.IsDead())
                        {
                            continue;
                        }

                        var distanceToObstacle = Vector3.Distance(transform.localPosition, obstacleView.transform.localPosition);
                        if (distanceToObstacle < shortestDistance)
                        {
                            shortestDistance = distanceToObstacle;
                            nearestObstacleView = obstacleView;
                        }
                    }

                    if (nearestObstacleView != null && shortestDistance <= EnemyWave.Range)
                    {
                        _targetObstacleView = nearestObstacleView;
                    }
                    else
                    {
                        _targetObstacleView = null;
                    }
                }

                yield return new WaitForSeconds(0.05f);
            }
        }

        /// <summary>
        /// Each frame runs in this order: leave when inactive, run the self-destruct timer, expire
        /// effects, stop if stunned or frozen, then try a skill, then a basic attack, and otherwise
        /// walk. Starting a skill, or having an obstacle target, ends the frame early.
        /// </summary>
        public override void Update()
        {
            if (_targetWaypoint == null || UserService.UserData.ActionType != "WaveActive" || IsDead())
            {
                return;
            }

            if (_dieCountdown > 0)
            {
                _dieCountdown -= Time.deltaTime;
                if (_dieCountdown <= 0)
                {
                    Die();
                    return;
                }
            }

            // Durations only tick while positive, so each entry raises the flag once, on the frame
            // it crosses zero.
            _requireRefresh = false;
            lock (_buffLock)
            {
                foreach (var enemySkillBuff in EnemySkillBuffList)
                {
                    if (enemySkillBuff.Duration > 0)
                    {
                        enemySkillBuff.Duration -= Time.deltaTime;
                        if (enemySkillBuff.Duration <= 0)
                        {
                            _requireRefresh = true;
                        }
                    }
                }
            }
            if (_requireRefresh)
            {
                RefreshEnemySkillBuff();
            }

            _requireRefresh = false;
            lock (_buffLock)
            {
                foreach (var debuff in DebuffList)
                {
                    if (debuff.Duration > 0)
                    {
                        debuff.Duration -= Time.deltaTime;
                        if (debuff.Duration <= 0)
                        {
                            _requireRefresh = true;
                        }
                    }
                }
            }
            if (_requireRefresh)
            {
                RefreshDebuff();
            }

            if (Stunned || Frozen)
            {
                return;
            }

            // A skill fires when its cooldown is done, the enemy is idle or walking, it has a
            // tower target if the skill type needs one, and it has an obstacle target for
            // AttackAndStunAdjacentTower. The cooldown is 1/(Speed times multiplier), so Speed 0.5
            // with SpeedBuff 0.2 and SpeedDebuff 0.1 gives 1/0.55, about 1.82 s.
            if (EnemySkill != null)
            {
                if (_enemySkillCooldown > 0)
                {
                    _enemySkillCooldown -= Time.deltaTime;
                }
                if (_enemySkillCooldown <= 0)
                {
                    if (EnemyAnimator.CurrentAnimation == "Idle" || EnemyAnimator.CurrentAnimation == "Walk")
                    {
                        if (UserService.IsTargetEnemySkill(EnemySkill.EnemySkillType) == false || _targetTowerView != null)
                        {
                            if (EnemySkill.EnemySkillType != "AttackAndStunAdjacentTower" || _targetObstacleView != null)
                            {
                                // The skill's effect arrives later through the skill_attack
                                // animation event. The queued loop matches whether the enemy is
                                // walking or holding at an obstacle.
                                EnemyAnimator.StopAnimation();
                                EnemyAnimator.PlayAnimation("SkillAttack", false);
                                if (_targetObstacleView == null)
                                {
                                    EnemyAnimator.AppendAnimation("Walk", true);
                                }
                                else
                                {
                                    EnemyAnimator.AppendAnimation("Idle", true);
                                }
                                _enemySkillCooldown = 1f / (EnemySkill.Speed * (1 + SpeedBuff + ChargeBuff - SpeedDebuff));
                                return;
                            }
                        }
                    }
                }
            }

            // With an obstacle target the enemy stays in place and attacks whenever both the
            // cooldown and the current animation allow. The return keeps it from walking while it
            // waits.
            if (EnemyWave.Attack > 0)
            {
                if (_attackCooldown > 0)
                {
                    _attackCooldown -= Time.deltaTime;
                }
                if (_targetObstacleView != null)
                {
                    if (_attackCooldown <= 0)
                    {
                        if (EnemyAnimator.CurrentAnimation == "Idle" || EnemyAnimator.CurrentAnimation == "Walk")
                        {
                            EnemyAnimator.StopAnimation();
                            EnemyAnimator.PlayAnimation("Attack", false);
                            EnemyAnimator.AppendAnimation("Idle", true);
                            _attackCooldown = 1f / (EnemyWave.Speed * (1 + SpeedBuff + ChargeBuff - SpeedDebuff));
                        }
                    }
                    return;
                }
            }

            // Reaching here means there is no obstacle target, so an idle enemy starts walking
            // again.
            if (EnemyAnimator.CurrentAnimation == "Idle")
            {
                EnemyAnimator.PlayAnimation("Walk", true);
            }

            // Playback speed uses the same multiplier as movement and cooldowns, for example 1 +
            // 0.2 − 0.1 = 1.1.
            EnemyAnimator.SkeletonAnimation.timeScale = 1 + SpeedBuff + ChargeBuff - SpeedDebuff;

            if (EnemyAnimator.CurrentAnimation == "Walk" && EnemyWave.MovementSpeed > 0)
            {
                var direction = _targetWaypoint.position - transform.position;
                // The step per frame is MovementSpeed times the multiplier times deltaTime,
                // halved. Once the waypoint is within one step, the enemy snaps onto it and takes
                // the next one.
                var distance = EnemyWave.MovementSpeed * (1 + SpeedBuff + ChargeBuff - SpeedDebuff) * Time.deltaTime / 2f;

                transform.Translate(direction.normalized * distance);
                if (Vector3.Distance(transform.position, _targetWaypoint.position) <= distance)
                {
                    transform.position = _targetWaypoint.position;
                    _currentWaypoint = _targetWaypoint;
                    GetNextWaypoint();
                }
            }

            UpdateEnemySortingOrder();
        }

        /// <summary>
        /// Special enemies follow the NPC waypoints. At NpcEntrance they clear their effects and
        /// despawn without rewards, and at NpcSpot they become untargetable but keep moving. Other
        /// enemies end the game at Exit. MapView may update _goDown through the ref.
        /// </summary>
        protected override void GetNextWaypoint()
        {
            if (EnemyWave.EnemyType == "Special")
            {
                if (_currentWaypoint.name == "NpcEntrance")
                {
                    EnemySkillBuffList.Clear();
                    RefreshEnemySkillBuff();

                    DebuffList.Clear();
                    RefreshDebuff();
                    DespawnEnemy();
                    return;
                }
                else if (_currentWaypoint.name == "NpcSpot")
                {
                    _canTarget = false;
                }
                _targetWaypoint = ViewManager.MapView.GetNextWaypoint(EnemyWave, _currentWaypoint, ref _goDown);
                UpdateCharacterOrientation();
            }
            else
            {
                if (_currentWaypoint.name == "Exit")
                {
                    EndPath();
                    _canTarget = false;
                    return;
                }
                _targetWaypoint = ViewManager.MapView.GetNextWaypoint(EnemyWave, _currentWaypoint, ref _goDown);
                UpdateCharacterOrientation();
            }
        }

        /// <summary>
        /// Animation events deliver effects on the right frame. attack fires a projectile, and
        /// skill_attack resolves the current skill by its type.
        /// </summary>
        public override void OnEnemyAnimatorEvent(string eventName)
        {
            switch (eventName)
            {
                case "attack":
                    UserEnemyAttack();
                    break;
                case "skill_attack":
                    switch (EnemySkill.EnemySkillType)
                    {
                        case "AttackAndStunAdjacentTower":
                            if (_targetObstacleView != null)
                            {
                                // The obstacle takes the skill Amount truncated to an int, then
                                // every tower in range receives the skill.
                                _targetObstacleView.TakeDamage((int)EnemySkill.Amount);

                                // The radius is in map units, 66.5 world units each. Every
                                // collider tagged Tower inside it receives the skill.
                                foreach (var collider in Physics.OverlapSphere(transform.position, EnemySkill.ImpactRadius * 66.5f))
                                {
                                    if (collider.tag == "Tower")
                                    {
                                        var adjacentTowerView = collider.GetComponent<TowerView>();
                                        adjacentTowerView.TakeEnemySkill(EnemySkill);
                                    }
                                }
                            }
                            break;
                        case "Summon":
                        case "SummonForward":
                            // This is a weighted random pick: a point in [0, total weight] is
                            // walked down the list. For example, weights 1 and 3 with a value of
                            // 0.5 give 2.0, which lands on the second wave. If the list is empty
                            // the value is null.
                            var totalWeight = SummonEnemyWaveList.Sum(x => x.SummonWeight);
                            var randomWeight = UnityEngine.Random.value * totalWeight;
                            EnemyWave targetEnemyWave = null;

                            foreach (var item in SummonEnemyWaveList)
                            {
                                if (randomWeight <= item.SummonWeight)
                                {
                                    targetEnemyWave = item;
                                    break;
                                }
                                else
                                {
                                    randomWeight -= item.SummonWeight;
                                }
                            }

                            // When no wave is picked, no summon happens and a warning names the
                            // map, wave and summoner.
                            if (targetEnemyWave != null)
                            {
                                if (EnemySkill.EnemySkillType == "Summon")
                                {
                                    // The summoned enemy starts at the summoner's position and
                                    // takes over its target waypoint and direction.
                                    ViewManager.MapView.SummonEnemy(targetEnemyWave, transform.position, transform, _targetWaypoint, _goDown);
                                }
                                else if (EnemySkill.EnemySkillType == "SummonForward")
                                {
                                    Vector3 direction = _targetWaypoint.position - transform.position;
                                    // The summoned enemy is placed 0.8 of a map unit (66.5 world
                                    // units) toward the next waypoint, but never past that waypoint.
                                    Vector3 targetPosition = transform.position + direction.normalized * 66.5f * 0.8f;
                                    if ((targetPosition - transform.position).magnitude > (_targetWaypoint.transform.position - transform.position).magnitude)
                                    {
                                        targetPosition = _targetWaypoint.transform.position;
                                    }
                                    ViewManager.MapView.SummonEnemy(targetEnemyWave, targetPosition, transform, _targetWaypoint, _goDown);
                                }
                            }
                            else
                            {
                                Debug.LogWarning("no summon type enemy assigned to Map " + EnemyWave.MapId + ", wave " + EnemyWave.Wave + ", summoner id " + EnemyWave.EnemyId);
                            }
                            break;
                        default:
                            UseEnemySkill();
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// The projectile is looked up by a name built from the enemy id. It carries attack scaled
        /// by AttackBuff, so 40 with 0.25 gives 50.
        /// </summary>
        public void UserEnemyAttack()
        {
            if (_targetObstacleView != null && !_targetObstacleView.IsDead())
            {
                var enemyAttack = EffectManager.SpawnEnemyAttack("Enemy" + Enemy.EnemyId + "Attack", FirePoint, _facingRight);
                enemyAttack.Seek(_targetObstacleView.transform, (int)(EnemyWave.Attack * (1 + AttackBuff)));
            }
        }

        /// <summary>
        /// An enemy that passes the Exit loses the whole game.
        /// </summary>
        public override void EndPath()
        {
            ViewManager.MapView.LoseGame();
        }

        /// <summary>
        /// Stops the obstacle coroutine, then detaches and despawns the popover so it no longer
        /// follows this view.
        /// </summary>
        public override void OnDisable()
        {
            StopAllCoroutines();
            if (_enemyPopover != null)
            {
                _enemyPopover.AssignEnemyView(null);
                PopoverManager.Despawn(_enemyPopover.gameObject);
            }
        }
    }
}
