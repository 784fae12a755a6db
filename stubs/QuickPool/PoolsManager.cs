// Stand-in for the QuickPool asset's PoolsManager: one pool per prefab under "Instances/<name>_Root";
// Spawn reuses an inactive pooled object (or instantiates one), places and activates it and sends
// OnSpawn; Despawn sends OnDespawn, deactivates it and puts it back under its pool's root.
using System.Collections.Generic;
using UnityEngine;

namespace QuickPool
{
    public static class PoolsManager
    {
        private class Pool
        {
            public GameObject Root;
            public readonly List<GameObject> Free = new List<GameObject>();
        }

        private static readonly Dictionary<GameObject, Pool> pools = new Dictionary<GameObject, Pool>();
        private static readonly Dictionary<GameObject, Pool> spawned = new Dictionary<GameObject, Pool>();

        private static GameObject CreateRoot(string name)
        {
            GameObject instances = GameObject.Find("Instances") ?? new GameObject("Instances");
            GameObject root = new GameObject(name + "_Root");
            root.transform.SetParent(instances.transform);
            return root;
        }

        public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            if (prefab == null)
                throw new System.ArgumentException("The prefab to spawn is null.");
            Pool pool;
            if (!pools.TryGetValue(prefab, out pool))
            {
                pool = new Pool();
                pools[prefab] = pool;
            }
            if (pool.Root == null)
                pool.Root = CreateRoot(prefab.name);
            GameObject go = null;
            while (go == null && pool.Free.Count > 0)
            {
                go = pool.Free[pool.Free.Count - 1];
                pool.Free.RemoveAt(pool.Free.Count - 1);
            }
            if (go == null)
            {
                go = (GameObject)Object.Instantiate(prefab, position, rotation, pool.Root.transform);
                go.name = prefab.name;
            }
            else
            {
                go.transform.position = position;
                go.transform.rotation = rotation;
            }
            spawned[go] = pool;
            go.SetActive(true);
            go.BroadcastMessage("OnSpawn", null, SendMessageOptions.DontRequireReceiver);
            return go;
        }

        /// <summary>Returns a spawned object to its pool; an object that no pool spawned is destroyed.</summary>
        public static void Despawn(GameObject go)
        {
            if (go == null)
                return;
            Pool pool;
            if (!spawned.TryGetValue(go, out pool))
            {
                Object.Destroy(go);
                return;
            }
            spawned.Remove(go);
            go.BroadcastMessage("OnDespawn", null, SendMessageOptions.DontRequireReceiver);
            go.SetActive(false);
            if (pool.Root == null)
                pool.Root = CreateRoot(go.name);
            go.transform.SetParent(pool.Root.transform, false);
            pool.Free.Add(go);
        }
    }
}
