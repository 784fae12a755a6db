/*
 * Generic scene singleton that resolves lazily. Instance returns the cached T, and searches with
 * FindObjectOfType whenever the cache is null, which covers first access and a destroyed instance.
 * If no object is found, it logs an error and returns null, so a later access will search again.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T instance;

    public static T Instance
    {
        get
        {
            if (Singleton<T>.instance == null)
            {
                Singleton<T>.instance = FindObjectOfType<T>();
                if (Singleton<T>.instance == null)
                {
                    Debug.LogError("An instance of " + typeof(T) +
                        " is needed in the scene, but there is none.");
                }
            }
            return Singleton<T>.instance;
        }  
    }
}
