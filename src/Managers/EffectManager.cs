using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VELTEVEX.Views;

namespace VELTEVEX.Managers
{
    /// <summary>
    /// Spawns shots, skill effects and impact effects from pooled prefabs. Named prefabs load from
    /// Resources "Effects/&lt;name&gt;" (e.g. "Effects/Tower1Attack"). Shots and skills are despawned by
    /// their own scripts; effects from SpawnEffect despawn themselves when their EffectAnimator calls
    /// back, or after one second when they have none.
    /// </summary>
    public class EffectManager : MonoBehaviour
    {
        const string PrefabPath = "Effects/";
        const float EffectDuration = 1f;

        public GameObject CannotCastSkillEffectPrefab;

        readonly GameObjectPool _pool = new GameObjectPool();
        readonly Dictionary<string, GameObject> _namedPrefabs = new Dictionary<string, GameObject>();
        // Counts spawns per instance, so a late despawn callback skips an instance already reused.
        readonly Dictionary<GameObject, int> _spawnSerial = new Dictionary<GameObject, int>();
        int _serial;

        public TowerAttack SpawnTowerAttack(string prefabName, Transform firePoint, bool facingRight, bool facingBack)
        {
            var towerAttack = TakeNamed(prefabName).GetComponent<TowerAttack>();
            Activate(towerAttack.gameObject, FirePosition(firePoint, facingBack ? towerAttack.FirePointOffsetBack : towerAttack.FirePointOffset, facingRight));
            return towerAttack;
        }

        public TowerSkillEffect SpawnTowerSkill(string prefabName, Transform firePoint, bool facingRight, bool facingBack)
        {
            var towerSkill = TakeNamed(prefabName).GetComponent<TowerSkillEffect>();
            Activate(towerSkill.gameObject, FirePosition(firePoint, facingBack ? towerSkill.FirePointOffsetBack : towerSkill.FirePointOffset, facingRight));
            return towerSkill;
        }

        public EnemyAttack SpawnEnemyAttack(string prefabName, Transform firePoint, bool facingRight)
        {
            var enemyAttack = TakeNamed(prefabName).GetComponent<EnemyAttack>();
            Activate(enemyAttack.gameObject, FirePosition(firePoint, enemyAttack.FirePointOffset, facingRight));
            return enemyAttack;
        }

        public EnemySkillEffect SpawnEnemySkill(string prefabName, Transform firePoint, bool facingRight)
        {
            var enemySkill = TakeNamed(prefabName).GetComponent<EnemySkillEffect>();
            Activate(enemySkill.gameObject, FirePosition(firePoint, enemySkill.FirePointOffset, facingRight));
            return enemySkill;
        }

        public PlayerSkillEffect SpawnPlayerSkill(string prefabName, Vector3 position)
        {
            var playerSkill = TakeNamed(prefabName).GetComponent<PlayerSkillEffect>();
            Activate(playerSkill.gameObject, position);
            return playerSkill;
        }

        public void SpawnCannotCastSkillEffect(Vector3 position)
        {
            SpawnEffect(CannotCastSkillEffectPrefab, position);
        }

        public void SpawnEffect(GameObject prefab, Vector3 position)
        {
            var effect = _pool.Take(prefab, transform);
            Activate(effect, position);
            PlayAndDespawn(effect);
        }

        public void SpawnEffect(GameObject prefab, Vector3 position, int sortingOrder)
        {
            var effect = _pool.Take(prefab, transform);
            Activate(effect, position);
            var effectRenderer = effect.transform.GetComponentInChildren<Renderer>();
            if (effectRenderer != null)
            {
                effectRenderer.sortingOrder = sortingOrder;
            }
            PlayAndDespawn(effect);
        }

        /// <summary>
        /// With attach the effect becomes a child of parent at offset and moves with it; otherwise it
        /// stays at parent's position plus offset.
        /// </summary>
        public GameObject SpawnEffect(GameObject prefab, Transform parent, Vector3 offset, bool attach)
        {
            var effect = _pool.Take(prefab, attach ? parent : transform);
            if (attach)
            {
                effect.transform.localPosition = offset;
                effect.SetActive(true);
            }
            else
            {
                Activate(effect, parent.position + offset);
            }
            PlayAndDespawn(effect);
            return effect;
        }

        /// <summary>
        /// A missing prefab only costs the visual: the caller's own work (e.g. the heal) goes on.
        /// </summary>
        public void SpawnEffect(string prefabName, Transform parent, Vector3 offset)
        {
            var prefab = LoadPrefab(prefabName);
            if (prefab == null)
            {
                Debug.LogWarning("no effect prefab at Resources/" + PrefabPath + prefabName);
                return;
            }
            SpawnEffect(prefab, parent, offset, true);
        }

        public void Despawn(GameObject effect)
        {
            _pool.Despawn(effect, transform);
        }

        GameObject LoadPrefab(string prefabName)
        {
            GameObject prefab;
            if (!_namedPrefabs.TryGetValue(prefabName, out prefab))
            {
                prefab = Resources.Load(PrefabPath + prefabName) as GameObject;
                if (prefab != null)
                {
                    _namedPrefabs[prefabName] = prefab;
                }
            }
            return prefab;
        }

        /// <summary>
        /// Shots and skills are used at once by the caller, so a missing prefab is a content error
        /// and fails here with its path.
        /// </summary>
        GameObject TakeNamed(string prefabName)
        {
            var prefab = LoadPrefab(prefabName);
            if (prefab == null)
            {
                throw new ArgumentException("no effect prefab at Resources/" + PrefabPath + prefabName);
            }
            return _pool.Take(prefab, transform);
        }

        /// <summary>
        /// Prefab offsets are drawn for the right-facing pose; facing left mirrors x.
        /// </summary>
        static Vector3 FirePosition(Transform firePoint, Vector3 offset, bool facingRight)
        {
            return firePoint.position + new Vector3(facingRight ? offset.x : -offset.x, offset.y, offset.z);
        }

        static void Activate(GameObject instance, Vector3 position)
        {
            instance.transform.position = position;
            instance.SetActive(true);
        }

        void PlayAndDespawn(GameObject effect)
        {
            int serial = ++_serial;
            _spawnSerial[effect] = serial;
            var effectAnimator = effect.transform.GetComponentInChildren<EffectAnimator>();
            if (effectAnimator != null)
            {
                effectAnimator.Init(() => DespawnIfCurrent(effect, serial));
            }
            else
            {
                StartCoroutine(DespawnAfter(effect, serial));
            }
        }

        IEnumerator DespawnAfter(GameObject effect, int serial)
        {
            yield return new WaitForSeconds(EffectDuration);
            DespawnIfCurrent(effect, serial);
        }

        void DespawnIfCurrent(GameObject effect, int serial)
        {
            if (_spawnSerial[effect] == serial)
            {
                Despawn(effect);
            }
        }
    }
}
