/*
 * Finds the first active object of type T in the scene on first access and caches it. If none is
 * found, it logs a warning, returns null, and searches again on the next access.
 */
using UnityEngine;

public static class Instance<T> where T : MonoBehaviour
{
    private static T _instance = null;

    public static T Get
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<T>();
                if (_instance == null)
                {
                    Debug.LogWarning("Didn't find a object of type " + typeof(T).Name + "!");
                }
            }

            return _instance;
        }
    }
}
