/*
 * Moves an enemy projectile each frame straight toward its target until it is within one frame's
 * travel, then damages the target and despawns. Call Seek first to set the target and attack
 * value. If the target transform becomes null, the shot keeps flying to the last position it read.
 * Both managers are resolved through Melsatra.SC on first access and then cached.
 */
using UnityEngine;
using VELTEVEX.Managers;

public class EnemyAttack : MonoBehaviour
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
    private int _attack;

    public float speed = 400f;
    public GameObject impactEffect;

    public void Seek(Transform target, int attack)
    {
        _target = target;
        _attack = attack;
    }

    public void Update()
    {
        // Track target
        if (_target != null)
        {
            _targetPosition = _target.position;
        }

        // Check distance
        Vector3 dir = _targetPosition - this.transform.position;
        float distanceThisFrame = speed * Time.deltaTime;
        // Arrival check: the hit fires once the remaining distance is no more than this frame's
        // step, so the shot never overshoots. For example, speed 400 and deltaTime 0.02 give an
        // 8-unit step.
        if (dir.magnitude <= distanceThisFrame)
        {
            HitTarget();
            return;
        }

        this.transform.Translate(dir.normalized * distanceThisFrame, Space.World);
    }

    /// <summary>
    /// Bullet hit target
    /// </summary>
    public void HitTarget()
    {
        if (_target != null)
        {
            Damage(_target);
        }
        if (impactEffect)
        {
            EffectManager.SpawnEffect(impactEffect, _targetPosition);
        }
        EffectManager.Despawn(gameObject);
    }

    /// <summary>
    /// A target without an ObstacleView takes no damage, but HitTarget still spawns the effect and
    /// despawns the shot.
    /// </summary>
    public void Damage(Transform obstacle)
    {
        var obstacleView = obstacle.GetComponent<VELTEVEX.Views.ObstacleView>();
        if (obstacleView != null)
        {
            obstacleView.TakeDamage(_attack);
        }
    }
}
