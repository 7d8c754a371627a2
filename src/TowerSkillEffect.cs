/*
 * Delivers a tower's skill to enemies, with behaviour chosen by the skill's AOEType in Seek.
 * SurroundCircle resolves at once around the tower and despawns. ForwardLine and ForwardSquare
 * resolve at once along the aim and leave despawning to a child EffectAnimator's callback. None
 * and Circle fly as projectiles in Update until HitTarget. Every enemy that is hit passes through
 * TriggerSkillEffect, which hands it the tower together with the side the hit came from. UserTower
 * must be set by Seek before Update runs, because Update reads its skill type every frame.
 */
using UnityEngine;
using VELTEVEX.Managers;
using VELTEVEX.Business;
using VELTEVEX.Views;
using DG.Tweening;

public class TowerSkillEffect : MonoBehaviour
{
    private EffectManager _EffectManager;
    public EffectManager EffectManager
    {
        get
        {
            if (_EffectManager == null)
            {
                _EffectManager = Melsatra.SC.Resolve<EffectManager>();
            }
            return _EffectManager;
        }
    }

    private SoundManager _SoundManager;
    public SoundManager SoundManager
    {
        get
        {
            if (_SoundManager == null)
            {
                _SoundManager = Melsatra.SC.Resolve<SoundManager>();
            }
            return _SoundManager;
        }
    }

    public UserTower UserTower { get; set; }

    private EnemyView _target;
    private Vector3 _targetPosition;
    private Vector3 _targetDir;
    public Renderer Renderer;
    public Vector3 FirePointOffset;
    public Vector3 FirePointOffsetBack;
    private bool _fromRight;
    public float travelSpeed = 100f;
    public GameObject impactEffect;
    public bool ImpactEffectOnEnemies;
    private float _updateSortingOrderCountdown;
    
    public void Seek(EnemyView target, Vector3 targetPosition, UserTower userTower, int sortingOrder)
    {
        UserTower = userTower;
        Renderer.sortingOrder = sortingOrder;
        
        // SurroundCircle centres the hit on the tower itself, so the target and position arguments
        // go unused.
        if (UserTower.TowerSkill.AOEType == AOEType.SurroundCircle)
        {
            _targetPosition = transform.position;
            TriggerAOESkillEffect();
            if (!ImpactEffectOnEnemies && impactEffect != null)
            {
                EffectManager.SpawnEffect(impactEffect, _targetPosition, Renderer.sortingOrder);
            }
            // Nothing travels, so the object is returned in the same call that fired it.
            EffectManager.Despawn(gameObject);
        }
        else if (UserTower.TowerSkill.AOEType == AOEType.ForwardLine || UserTower.TowerSkill.AOEType == AOEType.ForwardSquare)
        {
            _targetPosition = targetPosition;
            if (target != null)
            {
                // The aim prefers the live enemy position over the passed point. A tower at (0,0)
                // and an enemy at (100,50) give a direction of (100,50), which the ray and box
                // use.
                _targetDir = target.GetPosition() - transform.position;
            }
            else
            {
                _targetDir = _targetPosition - transform.position;
            }
            TriggerAOESkillEffect();
            var effectAnimator = GetComponentInChildren<EffectAnimator>();
            if (effectAnimator != null)
            {
                // The object stays alive until the animation reports completion, and only then is
                // it despawned.
                GetComponentInChildren<EffectAnimator>().Init(() =>
                {
                    EffectManager.Despawn(gameObject);
                });
                // Turns the visual to face along the aim, matching the line or box used for the
                // hits.
                float rotationZ = Mathf.Atan2(_targetDir.y, _targetDir.x) * Mathf.Rad2Deg;
                this.transform.rotation = Quaternion.AngleAxis(rotationZ, Vector3.forward);
            }
        }
        else
        {
            _target = target;
            _targetPosition = targetPosition;
            if (_target != null)
            {
                // The side here comes from the enemy's transform position, not GetPosition; Update
                // never changes it later.
                _fromRight = transform.position.x > _target.transform.position.x;
            }
            else
            {
                _fromRight = transform.position.x > _targetPosition.x;
            }
            // Same timing as TowerAttack: the default travelSpeed 100 gives a 0.8 s countdown
            // before order 550.
            _updateSortingOrderCountdown = 0.2f * (400f / travelSpeed);
        }
    }

    public void Update()
    {
        // Only the travelling types move. For ForwardLine, ForwardSquare and SurroundCircle,
        // Update does nothing, because Seek already resolved them.
        if (UserTower.TowerSkill.AOEType == AOEType.None || UserTower.TowerSkill.AOEType == AOEType.Circle)
        {
            // Update sorting order
            if (_updateSortingOrderCountdown > 0)
            {
                _updateSortingOrderCountdown -= Time.deltaTime;
                if (_updateSortingOrderCountdown <= 0)
                {
                    Renderer.sortingOrder = 550;
                }
            }

            // Track target
            if (_target != null && _target.CanTarget())
            {
                _targetPosition = _target.GetPosition();
            }

            // Check distance
            Vector3 dir = _targetPosition - this.transform.position;
            float distanceThisFrame = travelSpeed * Time.deltaTime;
            if (dir.magnitude <= distanceThisFrame)
            {
                HitTarget();
                return;
            }

            this.transform.Translate(dir.normalized * distanceThisFrame, Space.World);
            float rotationZ = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            this.transform.rotation = Quaternion.AngleAxis(rotationZ, Vector3.forward);
        }
    }

    /// <summary>
    /// Bullet hit target
    /// </summary>
    public void HitTarget()
    {
        // Impact sound depends on the tower id: ids 1 to 3 play one sound, ids 6 and 12 another,
        // and any other id plays none.
        switch (UserTower.TowerId)
        {
            case 1:
            case 2:
            case 3:
                SoundManager.PlayShootOrbImpact();
                break;
            case 6:
            case 12:
                SoundManager.PlayShootRockImpact();
                break;
        }

        // A single-target skill applies only to an enemy that can still be targeted; a lost target
        // just shows the effect at the last position.
        if (UserTower.TowerSkill.AOEType == AOEType.None)
        {
            if (_target != null && _target.CanTarget())
            {
                TriggerSkillEffect(_target);
                // With ImpactEffectOnEnemies, TriggerSkillEffect has attached the effect already.
                if (!ImpactEffectOnEnemies) _target.AttachImpactEffect(impactEffect, _target.transform);
            }
            else if (impactEffect != null)
            {
                EffectManager.SpawnEffect(impactEffect, _targetPosition, Renderer.sortingOrder);
            }
        }
        else // All other AOE type
        {
            // For Circle, the sphere is centred on the last tracked target position, not on the
            // tower.
            TriggerAOESkillEffect();

            if (!ImpactEffectOnEnemies && impactEffect != null)
            {
                EffectManager.SpawnEffect(impactEffect, _targetPosition, Renderer.sortingOrder);
            }
        }
        EffectManager.Despawn(gameObject);
    }

    public void TriggerAOESkillEffect()
    {
        switch (UserTower.TowerSkill.AOEType)
        {
            case AOEType.Circle:
            case AOEType.SurroundCircle:
                // Radius is scaled by 66.5, so ImpactRadius 2 reaches 133 units.
                var hitColliders = Physics.OverlapSphere(_targetPosition, UserTower.TowerSkill.ImpactRadius * 66.5f); 
                foreach (var hitCollider in hitColliders)
                {
                    if (hitCollider.tag == Tags.Enemy)
                    {
                        // The side is recomputed for each enemy from its own x, so enemies on
                        // either side of the centre get opposite values.
                        _fromRight = transform.position.x > hitCollider.transform.position.x;
                        TriggerSkillEffect(hitCollider.transform.GetComponent<EnemyView>());
                    }
                }
                break;
            case AOEType.ForwardLine:
                // A 1000-unit ray from the tower along the aim; every Enemy-tagged collider it
                // crosses receives the skill, in any order.
                var hitInfos = Physics.RaycastAll(transform.position, _targetDir, 1000);
                foreach (var hitInfo in hitInfos)
                {
                    if (hitInfo.collider.tag == Tags.Enemy)
                    {
                        _fromRight = transform.position.x > hitInfo.collider.transform.position.x;
                        TriggerSkillEffect(hitInfo.transform.GetComponent<EnemyView>());
                    }
                }
                break;
            case AOEType.ForwardSquare:
                // Box centre lies one impact radius ahead along the aim, and the box is turned so
                // its long side runs along the aim, so it reaches from the tower to twice the
                // radius; 49.875 is three quarters of the 66.5 unit scale.
                hitColliders = Physics.OverlapBox(transform.position + _targetDir.normalized * UserTower.TowerSkill.ImpactRadius * 66.5f, 
                    new Vector3(49.875f, UserTower.TowerSkill.ImpactRadius * 66.5f),
                    Quaternion.AngleAxis(Mathf.Atan2(_targetDir.y, _targetDir.x) * Mathf.Rad2Deg - 90f, Vector3.forward));

                foreach (var hitCollider in hitColliders)
                {
                    if (hitCollider.tag == Tags.Enemy)
                    {
                        _fromRight = transform.position.x > hitCollider.transform.position.x;
                        TriggerSkillEffect(hitCollider.transform.GetComponent<EnemyView>());
                    }
                }
                break;
        }

    }

    /// <summary>
    /// Colliders without an EnemyView are skipped here, so the loops above need no null checks of
    /// their own.
    /// </summary>
    public void TriggerSkillEffect(EnemyView enemy)
    {
        if (enemy == null)
        {
            return;
        }
        enemy.TakeTowerSkill(UserTower, _fromRight);
        // When ImpactEffectOnEnemies is set, each enemy hit gets its own effect, and the callers
        // then skip the single effect at the landing point.
        if (ImpactEffectOnEnemies && impactEffect != null)
        {
            enemy.AttachImpactEffect(impactEffect, enemy.transform);
        }
    }

    public void OnDrawGizmos()
    {
    }
}
