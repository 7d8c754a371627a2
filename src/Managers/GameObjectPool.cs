using System.Collections.Generic;
using UnityEngine;

namespace VELTEVEX.Managers
{
    /// <summary>
    /// Instances kept per prefab: a despawned instance is deactivated, parked under its manager and
    /// handed out again by the next spawn of the same prefab.
    /// </summary>
    internal class GameObjectPool
    {
        readonly Dictionary<GameObject, Stack<GameObject>> _freeInstances = new Dictionary<GameObject, Stack<GameObject>>();
        readonly Dictionary<GameObject, GameObject> _prefabOfInstance = new Dictionary<GameObject, GameObject>();
        readonly HashSet<GameObject> _despawned = new HashSet<GameObject>();

        /// <summary>
        /// Returns an instance under parent; a reused one is still inactive, so the caller places it
        /// and then calls SetActive(true).
        /// </summary>
        public GameObject Take(GameObject prefab, Transform parent)
        {
            Stack<GameObject> free;
            GameObject instance;
            if (_freeInstances.TryGetValue(prefab, out free) && free.Count > 0)
            {
                instance = free.Pop();
                _despawned.Remove(instance);
            }
            else
            {
                instance = Object.Instantiate(prefab);
                _prefabOfInstance[instance] = prefab;
            }
            instance.transform.SetParent(parent);
            return instance;
        }

        /// <summary>
        /// Deactivates the instance (OnDisable runs) and parks it under home. A second despawn of the
        /// same instance does nothing, so it is never handed out twice.
        /// </summary>
        public void Despawn(GameObject instance, Transform home)
        {
            if (_despawned.Contains(instance))
            {
                return;
            }
            instance.SetActive(false);
            instance.transform.SetParent(home);

            GameObject prefab;
            // Objects this pool did not spawn are only deactivated.
            if (_prefabOfInstance.TryGetValue(instance, out prefab))
            {
                Stack<GameObject> free;
                if (!_freeInstances.TryGetValue(prefab, out free))
                {
                    free = new Stack<GameObject>();
                    _freeInstances[prefab] = free;
                }
                free.Push(instance);
                _despawned.Add(instance);
            }
        }
    }
}
