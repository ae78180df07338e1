// Stand-in for the BitStrap utility library's small helpers: Callback.Trigger, StringHelper,
// PlayerPrefs-backed values, an animator bool parameter and an in-place List shuffle.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BitStrap
{
    public static class Callback
    {
        public static void Trigger<T>(Action<T> callback, T a)
        {
            if (callback != null)
            {
                callback(a);
            }
        }

        public static void Trigger<T1, T2>(Action<T1, T2> callback, T1 a, T2 b)
        {
            if (callback != null)
            {
                callback(a, b);
            }
        }
    }

    public static class StringHelper
    {
        public static string ToStringSmart(int value, string format)
        {
            return string.Format(format, value);
        }
    }

    [Serializable]
    public class PlayerPrefString
    {
        public string key;

        public PlayerPrefString(string key)
        {
            this.key = key;
        }

        /// <summary>
        /// "" while unset.
        /// </summary>
        public string Value
        {
            get { return PlayerPrefs.GetString(key, ""); }
            set { PlayerPrefs.SetString(key, value); }
        }
    }

    [Serializable]
    public class PlayerPrefBool
    {
        public string key;

        public PlayerPrefBool(string key)
        {
            this.key = key;
        }

        /// <summary>
        /// False while unset.
        /// </summary>
        public bool Value
        {
            get { return PlayerPrefs.GetInt(key, 0) != 0; }
            set { PlayerPrefs.SetInt(key, value ? 1 : 0); }
        }
    }

    /// <summary>
    /// A bool parameter of an Animator, named in the scene.
    /// </summary>
    [Serializable]
    public class BoolAnimationParameter
    {
        public string name;

        public void Set(Animator animator, bool value)
        {
            if (animator != null && !string.IsNullOrEmpty(name))
            {
                animator.SetBool(name, value);
            }
        }
    }

    public static class ListExtensions
    {
        /// <summary>
        /// Fisher-Yates shuffle in place, drawing from UnityEngine.Random.
        /// </summary>
        public static void Shuffle<T>(this List<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T t = list[i];
                list[i] = list[j];
                list[j] = t;
            }
        }
    }
}
