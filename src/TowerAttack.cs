/*
 * Flies a tower's projectile toward an enemy. It follows the enemy while the enemy can be targeted
 * and otherwise heads to the last known point. Seek must run first: it sets the target, damage,
 * splash radius, critical flag, firing side and a starting sorting order. Each Update counts down
 * a short timer that then raises the sprite's sorting order, steps toward the target and turns to
 * face it. On arrival, HitTarget deals either single-target damage with the effect attached to the
 * enemy or splash damage within the radius, then despawns the object.
 */
using UnityEngine;
using VELTEVEX.Managers;
using VELTEVEX.Business;
using VELTEVEX.Views;

public class TowerAttack : MonoBehaviour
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
    public Renderer Renderer;
    public Vector3 FirePointOffset;
    public Vector3 FirePointOffsetBack;
    private int _attack;
    private float _radius;
    private bool _critical;
    private bool _fromRight;

    public float speed = 100f;
    public GameObject impactEffect;
    private float _updateSortingOrderCountdown;

    public void Seek(EnemyView target, Vector3 targetPosition, UserTower userTower, int attack, float radius, int sortingOrder, bool critical = false)
    {
        _target = target;
        _targetPosition = targetPosition;
        // The side is fixed at launch from the target's x relative to the firing point and is
        // passed to every TakeDamage call, including splash hits.
        _fromRight = _targetPosition.x < transform.position.x;
        UserTower = userTower;
        _attack = attack;
        _radius = radius;
        _critical = critical;
        Renderer.sortingOrder = sortingOrder;
        // The countdown scales inversely with speed: 0.2 s at speed 400, and 0.8 s at the default
        // 100.
        _updateSortingOrderCountdown = 0.2f * (400f / speed);
    }

    public void Update()
    {
        // Update sorting order
        if (_updateSortingOrderCountdown > 0)
        {
            _updateSortingOrderCountdown -= Time.deltaTime;
            if (_updateSortingOrderCountdown <= 0)
            {
                // Once the countdown ends, the shot is drawn at order 550 whatever order Seek was
                // given.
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
        float distanceThisFrame = speed * Time.deltaTime;
        if (dir.magnitude <= distanceThisFrame)
        {
            HitTarget();
            return;
        }

        this.transform.Translate(dir.normalized * distanceThisFrame, Space.World);
        float rotationZ = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        this.transform.rotation = Quaternion.AngleAxis(rotationZ, Vector3.forward);
    }

    /// <summary>
    /// Bullet hit target
    /// </summary>
    public void HitTarget()
    {
        // A radius of exactly 0 selects single-target mode; any other value splashes.
        if (_radius == 0)
        {
            if (_target != null && _target.CanTarget())
            {
                Damage(_target);
                _target.AttachImpactEffect(impactEffect, _target.transform);
            }
            else
            {
                // With the target gone, no damage is dealt and the effect plays at the last
                // tracked position.
                EffectManager.SpawnEffect(impactEffect, _targetPosition, Renderer.sortingOrder);
            }
        }
        else
        {
            AOEDamage();
            EffectManager.SpawnEffect(impactEffect, _targetPosition, Renderer.sortingOrder);
        }
        EffectManager.Despawn(gameObject);
    }

    public void AOEDamage()
    {
        // Uses the same 66.5 scale as the skills, so radius 1.5 reaches 99.75 units around the
        // landing point.
        var hitColliders = Physics.OverlapSphere(_targetPosition, _radius * 66.5f);
        foreach (var hitCollider in hitColliders)
        {
            if (hitCollider.tag == Tags.Enemy)
            {
                Damage(hitCollider.gameObject.GetComponent<EnemyView>());
            }
        }
    }

    public void Damage(EnemyView enemy)
    {
        // Critical hits deal double damage.
        enemy.TakeDamage(_critical ? _attack * 2 : _attack, _critical, false, _fromRight);
    }
    
    
    public void OnDrawGizmos()
    {
        // Draw a red wire sphere at the transform's position
        Gizmos.color = Color.red;
        // Draws the splash area in the editor; with radius 0 it shrinks to a point.
        Gizmos.DrawWireSphere(transform.position, _radius * 66.5f);
    }
}
