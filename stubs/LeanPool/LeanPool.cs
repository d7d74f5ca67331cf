// Stands in for Lean Pool (its old API in namespace Lean): a pool of clones of Prefab. Spawning reuses a despawned clone
// or makes a new one and sends it OnSpawn; despawning sends OnDespawn and keeps it inactive under the pool, now or after
// a delay (scaled time, ticked by the frame loop). The static calls find a clone's pool, whichever call spawned it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean
{
    public class LeanPool : MonoBehaviour
    {
        static readonly List<LeanPool> pools = new List<LeanPool>();
        static readonly Dictionary<GameObject, LeanPool> links = new Dictionary<GameObject, LeanPool>(ReferenceEqualityComparer.Instance);
        static readonly List<(GameObject clone, float left)> delayed = new List<(GameObject, float)>();

        public GameObject Prefab;

        /// <summary>Clones made (inactive) when the pool awakes or starts.</summary>
        public int Preload;

        readonly List<GameObject> despawned = new List<GameObject>();
        int total;

        /// <summary>Clones this pool has made.</summary>
        public int Total { get { return total; } }

        static LeanPool()
        {
            EngineHost.FrameTick += Tick;
            EngineHost.Resetting += () => { pools.Clear(); links.Clear(); delayed.Clear(); };
        }

        void Awake()
        {
            pools.Add(this);
            PreloadClones();
        }

        void Start() { PreloadClones(); }

        void OnDestroy() { pools.Remove(this); }

        void PreloadClones()
        {
            while (Prefab != null && total < Preload) Store(NewClone(Vector3.zero, Quaternion.identity, transform));
        }

        GameObject NewClone(Vector3 position, Quaternion rotation, Transform parent)
        {
            var clone = Instantiate(Prefab, position, rotation, parent);
            links[clone] = this;
            total++;
            return clone;
        }

        void Store(GameObject clone)
        {
            clone.SetActive(false);
            clone.transform.SetParent(transform, false);
            despawned.Add(clone);
        }

        public GameObject FastSpawn(Vector3 position, Quaternion rotation, Transform parent = null)
        {
            despawned.RemoveAll(c => !c);
            GameObject clone;
            if (despawned.Count > 0)
            {
                clone = despawned[despawned.Count - 1];
                despawned.RemoveAt(despawned.Count - 1);
                clone.transform.SetParent(parent, false);
                clone.transform.SetPositionAndRotation(position, rotation);
                clone.SetActive(true);
            }
            else
            {
                clone = NewClone(position, rotation, parent);
                clone.SetActive(true);
            }
            clone.SendMessage("OnSpawn", SendMessageOptions.DontRequireReceiver);
            return clone;
        }

        public void FastDespawn(GameObject clone, float delay = 0f) { Despawn(clone, delay); }

        public static GameObject Spawn(GameObject prefab) { return Spawn(prefab, Vector3.zero, Quaternion.identity); }

        public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            var pool = pools.Find(p => p && p.Prefab == prefab);
            if (pool == null)
            {
                pool = new GameObject(prefab.name + " Pool").AddComponent<LeanPool>();
                pool.Prefab = prefab;
            }
            return pool.FastSpawn(position, rotation, parent);
        }

        /// <summary>Despawns the clone into the pool that made it (a clone of no pool is destroyed).</summary>
        public static void Despawn(GameObject clone, float delay = 0f)
        {
            if (!clone) return;
            if (delay > 0f) { delayed.Add((clone, delay)); return; }
            delayed.RemoveAll(d => ReferenceEquals(d.clone, clone));
            if (!links.TryGetValue(clone, out var pool) || !pool) { Destroy(clone); return; }
            if (pool.despawned.Contains(clone)) return;
            clone.SendMessage("OnDespawn", SendMessageOptions.DontRequireReceiver);
            pool.Store(clone);
        }

        static void Tick(float dt)
        {
            for (int i = 0; i < delayed.Count; i++) delayed[i] = (delayed[i].clone, delayed[i].left - dt);
            var due = delayed.FindAll(d => d.left <= 0f);
            delayed.RemoveAll(d => d.left <= 0f);
            foreach (var d in due) Despawn(d.clone);
        }
    }
}
