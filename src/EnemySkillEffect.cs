/*
 * Carries an enemy skill from the caster to a tower. The shot either homes straight each frame or,
 * when Curved is set, follows an arc made of two tweens. Seek resets acceleration and stores the
 * target and skill; for curved shots it also starts the DOTween moves, whose completion calls
 * HitTarget. Straight shots reach HitTarget from Update instead. On arrival the skill goes to the
 * target's TowerView, an impact effect spawns at the last tracked position with the child
 * renderer's sorting order, and EffectManager despawns the object.
 */
using UnityEngine;
using VELTEVEX.Managers;
using VELTEVEX.Business;
using VELTEVEX.Views;
using DG.Tweening;

public class EnemySkillEffect : MonoBehaviour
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

    private UpdateManager _UpdateManager;
    public UpdateManager UpdateManager
    {
        get
        {
            if (_UpdateManager == null)
            {
                _UpdateManager = Melsatra.SC.Resolve<UpdateManager>();
            }
            return _UpdateManager;
        }
    }

    private Transform _target;
    private Vector3 _targetPosition;
    public Vector3 FirePointOffset;
    public EnemySkill EnemySkill { get; set; }

    public float travelSpeed = 100f;
    public GameObject impactEffect;
    public float Acceleration;
    public bool Curved;
    public bool NoRotation;
    private float _currentAcceleration;

    public void Seek(Transform target, EnemySkill enemySkill)
    {
        _currentAcceleration = 0;
        _target = target;
        EnemySkill = enemySkill;
        if (Curved && _target != null)
        {
            _targetPosition = _target.position;
            // Track target
            float duration = (_targetPosition - transform.position).magnitude / travelSpeed;
            // Opposite easings on X and Y bend the path. When the target is lower, X starts fast
            // and Y starts slow, so the shot moves sideways first and then drops; a higher target
            // gives the reverse.
            transform.DOMoveX(_targetPosition.x, duration).SetEase(_targetPosition.y < transform.position.y ? Ease.OutQuad : Ease.InQuad);
            transform.DOMoveY(_targetPosition.y, duration).SetEase(_targetPosition.y < transform.position.y ? Ease.InQuad : Ease.OutQuad).OnComplete(() => HitTarget());
        }
    }

    public void Update()
    {
        // Track target
        if (_target != null)
        {
            _targetPosition = _target.position;
        }

        Vector3 dir = _targetPosition - this.transform.position;
        if (!Curved)
        {
            float distanceThisFrame = travelSpeed * Time.deltaTime;
            // The step grows every frame: it is scaled by 1 plus the accumulated acceleration,
            // which rises by Acceleration each frame. With Acceleration 0.1, the first three
            // frames move 1.0, 1.1 and 1.2 times the base step.
            distanceThisFrame *= (1 + _currentAcceleration);
            _currentAcceleration += Acceleration;
            
            if (dir.magnitude <= distanceThisFrame)
            {
                HitTarget();
                return;
            }
            
            this.transform.Translate(dir.normalized * distanceThisFrame, Space.World);
        }

        // Facing follows the remaining direction for both straight and curved shots, including
        // while the tweens run.
        if (!NoRotation)
        {
            float rotationZ = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            this.transform.rotation = Quaternion.AngleAxis(rotationZ, Vector3.forward);
        }
    }

    /// <summary>
    /// Bullet hit target
    /// </summary>
    public void HitTarget()
    {
        if (_target != null)
        {
            HitTower(_target);
        }

        // The effect spawns without a null check, and a Renderer must exist among the children to
        // supply the sorting order.
        EffectManager.SpawnEffect(impactEffect, _targetPosition, GetComponentInChildren<Renderer>().sortingOrder);
        EffectManager.Despawn(gameObject);
    }

    public void HitTower(Transform tower)
    {
        var towerView = tower.GetComponent<TowerView>();
        if (towerView != null)
        {
            towerView.TakeEnemySkill(EnemySkill);
        }
    }
}
