/*
 * Pool contract: Instantiate makes an object from a prefab id, position and rotation, and Destroy
 * gives it back.
 */
using UnityEngine;

public interface IPunPrefabPool
{
    GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);
    void Destroy(GameObject gameObject);
}
