// Stand-in for the BitStrap utility library's Singleton base: a lazy, cached scene lookup that is
// never auto-created (null when absent) and has no Awake of its own; persistence is left to the scene.
using System;
using UnityEngine;

namespace BitStrap
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        /// <summary>
        /// The pinned or first active T in the scene, cached; looked up again once destroyed.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }
                return instance;
            }
        }

        /// <summary>
        /// Pins this object, so Instance keeps finding it after it is deactivated.
        /// </summary>
        public void ForceSingletonInstance()
        {
            instance = this as T;
        }

        // Windows (CalnoBex) pin themselves so Singleton<SomeWindow>.Instance finds them while hidden.
        internal static void Pin(MonoBehaviour value)
        {
            instance = value as T;
        }
    }
}
