using UnityEngine;

/// <summary>
/// Photon.PunBehaviour with a scene-wide instance, looked up like BitStrap.Singleton: found in the
/// scene on first use, cached, looked up again once destroyed, null when there is none.
/// </summary>
public class PunSingleton<T> : Photon.PunBehaviour where T : MonoBehaviour
{
    private static T cachedInstance;

    public static T instance
    {
        get
        {
            if (cachedInstance == null)
            {
                cachedInstance = Object.FindObjectOfType<T>();
            }

            return cachedInstance;
        }
    }
}
