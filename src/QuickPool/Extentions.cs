/*
 * Extension methods route GameObject spawning and despawning through PoolsManager; Utils creates
 * per-name root objects under one shared Instances object.
 */
namespace QuickPool
{
    using UnityEngine;

    public static class Extentions
    {
        public static GameObject Spawn(this GameObject prefabToSpawn, Vector3 pos, Quaternion rot)
        {
            return PoolsManager.Spawn (prefabToSpawn, pos, rot);
        }
        public static T Spawn<T>(this GameObject prefabToSpawn, Vector3 pos, Quaternion rot) where T : Component
        {
            // Returns null when the spawned object has no T component.
            return PoolsManager.Spawn (prefabToSpawn, pos, rot).GetComponent<T> ();
        }
        public static void Despawn(this GameObject objToDespawn)
        {
            PoolsManager.Despawn (objToDespawn);
        }
    }
    public static class Utils
    {
        public static GameObject CreateRoot(string name)
        {
            GameObject instances = GameObject.Find ("Instances");
            if (instances == null)
            {
                instances = new GameObject ("Instances");
            }

            // For example, the name Bullet gives Bullet_Root under Instances; each call adds a new
            // root, even when the name repeats.
            GameObject go = new GameObject (name + "_Root");
            go.transform.SetParent (instances.transform);

            return go;
        }
    }
}
