/*
 * Pools of poolable objects, one per prefab: a spawn reuses a despawned instance of the prefab or makes one;
 * a despawn hides it for reuse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ELRENOR.VFX
{
    public static class VFXPool
    {
        /// <summary>
        /// Keyed by prefab; each stack holds despawned instances of that prefab, ready for reuse.
        /// </summary>
        static readonly Dictionary<AutoDespawnPoolableMono, Stack<AutoDespawnPoolableMono>> pools =
            new Dictionary<AutoDespawnPoolableMono, Stack<AutoDespawnPoolableMono>>();

        public static T Spawn<T>(T prefab, Vector3 position, Transform parent) where T : AutoDespawnPoolableMono
        {
            T instance = null;
            if (pools.TryGetValue(prefab, out Stack<AutoDespawnPoolableMono> pool))
            {
                // Pops until a live instance of type T turns up; entries destroyed while pooled,
                // or not castable to T, are dropped.
                while (!instance && pool.Count > 0)
                {
                    instance = pool.Pop() as T;
                }
            }
            if (instance)
            {
                instance.transform.SetParent(parent, false);
            }
            else
            {
                // A fresh instance records its prefab so Despawn can return it to the matching
                // pool.
                instance = Object.Instantiate(prefab, parent);
                instance.prefab = prefab;
            }
            instance.transform.position = position;
            instance.gameObject.SetActive(true);
            instance.IsSpawned = true;
            instance.OnSpawn();
            // timeToLive is in milliseconds, divided by 1000 in DespawnLater; 1500 gives a despawn
            // after 1.5 s of scaled time, and zero or less keeps the instance until Despawn is
            // called.
            if (instance.timeToLive > 0)
            {
                instance.StartCoroutine(DespawnLater(instance));
            }
            return instance;
        }

        static IEnumerator DespawnLater(AutoDespawnPoolableMono instance)
        {
            yield return new WaitForSeconds(instance.timeToLive / 1000f);
            Despawn(instance);
        }

        public static void Despawn(AutoDespawnPoolableMono instance)
        {
            // The IsSpawned check stops the same instance from being pushed twice, for example by
            // a manual Despawn followed by the timed one.
            if (!instance || !instance.IsSpawned)
            {
                return;
            }
            instance.IsSpawned = false;
            instance.OnDespawn();
            // Deactivating the object also stops a pending DespawnLater, since that coroutine runs
            // on the instance.
            instance.gameObject.SetActive(false);
            // Without a recorded prefab there is no pool to return to, so the object is destroyed.
            if (!instance.prefab)
            {
                Object.Destroy(instance.gameObject);
                return;
            }
            if (!pools.TryGetValue(instance.prefab, out Stack<AutoDespawnPoolableMono> pool))
            {
                pools[instance.prefab] = pool = new Stack<AutoDespawnPoolableMono>();
            }
            pool.Push(instance);
        }
    }
}
