// Stand-in for the CalnoBex UI window library's WindowManager: keeps one current window among its
// `windows`; opening another closes the current one (with OnClose; it stays active but hidden, see
// UguiWindow). When it wakes it sets each window's `manager`, runs their Init and opens windows[0].
using System.Collections.Generic;
using UnityEngine;

namespace CalnoBex
{
    public class WindowManager : MonoBehaviour
    {
        public List<UguiWindow> windows = new List<UguiWindow>();
        public UguiWindow currentWindow;

        // The window the current one replaced; it comes back when the current one closes itself.
        private UguiWindow previousWindow;

        private void Awake()
        {
            foreach (UguiWindow w in windows)
            {
                if (w != null)
                {
                    w.manager = this;
                    w.InitOnce();
                }
            }
            if (currentWindow == null && windows.Count > 0)
            {
                OpenWindow(0, false);
            }
        }

        /// <summary>
        /// additive=false replaces the current window; true shows the window over it.
        /// </summary>
        public T OpenWindow<T>(bool additive) where T : UguiWindow
        {
            T w = GetWindow<T>();
            Show(w, additive);
            return w;
        }

        public UguiWindow OpenWindow(int index, bool additive)
        {
            UguiWindow w = windows[index];
            Show(w, additive);
            return w;
        }

        /// <summary>
        /// The first of this manager's windows of type T, without opening it; null when absent.
        /// </summary>
        public T GetWindow<T>() where T : UguiWindow
        {
            foreach (UguiWindow w in windows)
            {
                if (w is T)
                {
                    return (T)w;
                }
            }
            Debug.LogWarning("WindowManager " + name + " has no window of type " + typeof(T).Name);
            return null;
        }

        private void Show(UguiWindow w, bool additive)
        {
            if (w == null)
            {
                return;
            }
            w.manager = this;
            if (additive)
            {
                w.InitOnce();
                w.OpenSelf();
            }
            else
            {
                w.Open();
            }
        }

        internal void Switch(UguiWindow w)
        {
            UguiWindow old = currentWindow;
            if (old == w)
            {
                return;
            }
            currentWindow = w;
            if (old != null)
            {
                previousWindow = old;
                old.Close();
            }
        }

        internal void Closed(UguiWindow w)
        {
            currentWindow = null;
            UguiWindow back = previousWindow;
            previousWindow = null;
            if (back != null && back != w)
            {
                back.Open();
            }
        }
    }
}
