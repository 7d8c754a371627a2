/*
 * Resolves a player skill at this object's position. TriggerEffect stores the map and the skill,
 * starts the optional ground animation, and runs DoSkillImpact either at once or when
 * SkillAnimator's Init callback fires. DoSkillImpact hands the skill to each Enemy-tagged collider
 * with an EnemyView inside the upgrade's radius, shakes the map, spawns the optional impact
 * effects and despawns the object.
 */
using UnityEngine;
using VELTEVEX.Managers;
using VELTEVEX.Business;
using VELTEVEX.Views;
using DG.Tweening;

public class PlayerSkillEffect : MonoBehaviour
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

    public UserPlayerSkill UserPlayerSkill { get; set; }

    public EffectAnimator SkillAnimator;
    public EffectAnimator SkillGroundAnimator;
    public GameObject ImpactEffect;
    public GameObject ImpactGroundEffect;

    private MapView _mapView;

    public bool TriggerEffect(MapView mapView, UserPlayerSkill userPlayerSkill, Vector3 position)
    {
        _mapView = mapView;
        transform.position = transform.position;
        UserPlayerSkill = userPlayerSkill;

        // With an animator, the damage waits for its callback, so the impact lines up with the
        // animation instead of landing on the first frame.
        if (SkillAnimator != null)
        {
            SkillAnimator.Init(() =>
            {
                DoSkillImpact();
            });
        }
        else
        {
            DoSkillImpact();
        }

        if (SkillGroundAnimator != null)
        {
            // The ground animation plays on its own and never gates the impact.
            SkillGroundAnimator.Init(string.Empty);
            SkillGroundAnimator.PlayAnimation("animation");
        }

        return true;
    }

    public void DoSkillImpact()
    {
        // Radius is in skill units of 66.5 world units each, so a radius of 2 covers 133 units.
        var hitColliders = Physics.OverlapSphere(transform.position, UserPlayerSkill.CurrentPlayerSkillUpgrade.Radius * 66.5f);
        foreach (var hitCollider in hitColliders)
        {
            if (hitCollider.tag == Tags.Enemy)
            {
                var enemyView = hitCollider.GetComponent<EnemyView>();
                if (enemyView != null)
                {
                    enemyView.TakePlayerSkill(UserPlayerSkill);
                }
            }
        }

        // The shake reads the skill, so this relies on TriggerEffect having set _mapView and
        // UserPlayerSkill first.
        _mapView.ShowMapShakeEffect(UserPlayerSkill);

        if (ImpactEffect != null)
        {
            // A Renderer must exist among the children to supply the sorting order for this
            // effect.
            EffectManager.SpawnEffect(ImpactEffect, transform.position, GetComponentInChildren<Renderer>().sortingOrder);
        }
        if (ImpactGroundEffect != null)
        {
            EffectManager.SpawnEffect(ImpactGroundEffect, transform.position);
        }
        EffectManager.Despawn(gameObject);
    }
}
