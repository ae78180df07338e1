// Stand-in for the CalnoBex UI window library: windows that open, close and queue. A window stays
// active all the time (so its Update, Invokes and coroutines run while it is closed) and shows or
// hides through a CanvasGroup on its object: alpha 1, interactable and blocksRaycasts when open
// (`state` true); alpha 0 and neither when closed. Everything under a closed window is off screen.
//
// How a scene must build its windows (the host and tests):
// - Build each window's GameObject ACTIVE, with its window component and fields set, inside the scene
//   build (Engine.Build, as Engine.LoadScene does), so its Awake/OnEnable run once the fields are wired.
//   Windows nested in other windows are built the same way.
// - When it wakes, a window hides unless opened already, runs Init() once (popups set their static
//   _instance there) and is pinned as Singleton<its type>.Instance (SingletonUguiWindow<T>.instance
//   reads the same), so lookups find it while closed. Its Start runs at scene load, as in the game's
//   scenes (SettingsMenuWindow applies the saved language there).
// - Windows switched by a WindowManager go in that manager's `windows` list; the manager sets their
//   `manager`, runs their Init, and opens windows[0] when it wakes. Popups need no manager.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace CalnoBex
{
    public class UguiWindow : MonoBehaviour
    {
        public WindowManager manager;
        public bool state;

        private bool initialized;

        // Enqueue: the queued popup showing now and those waiting for it to close.
        private static UguiWindow queueShowing;
        private static readonly List<UguiWindow> queue = new List<UguiWindow>();

        protected virtual void Awake()
        {
            InitOnce();
        }

        // StoreWindow overrides Awake without the base call, so Init also runs here.
        private void OnEnable()
        {
            InitOnce();
        }

        private void Show(bool shown)
        {
            CanvasGroup group = GetComponent<CanvasGroup>() ?? gameObject.AddComponent<CanvasGroup>();
            group.alpha = shown ? 1f : 0f;
            group.interactable = shown;
            group.blocksRaycasts = shown;
        }

        internal void InitOnce()
        {
            if (initialized)
            {
                return;
            }
            initialized = true;
            if (!state)
            {
                Show(false);
            }
            typeof(BitStrap.Singleton<>).MakeGenericType(GetType())
                .GetMethod("Pin", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { this });
            try
            {
                Init();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Runs once, while the window is active.
        /// </summary>
        public virtual void Init()
        {
        }

        /// <summary>
        /// Through the manager when there is one (its current window closes), then OpenSelf.
        /// </summary>
        public void Open()
        {
            InitOnce();
            if (manager != null)
            {
                manager.Switch(this);
            }
            OpenSelf();
        }

        public virtual void OpenSelf()
        {
            state = true;
            gameObject.SetActive(true);
            Show(true);
            OnOpen();
        }

        /// <summary>
        /// Hides the window (it stays active); OnClose runs only if it was open. A manager's current window that closes
        /// itself hands back to the window it replaced; a queued popup lets the next one show.
        /// </summary>
        public void Close()
        {
            bool wasOpen = state;
            state = false;
            Show(false);
            if (wasOpen)
            {
                OnClose();
            }
            if (wasOpen && manager != null && manager.currentWindow == this)
            {
                manager.Closed(this);
            }
            if (queueShowing == this)
            {
                queueShowing = null;
                while (queue.Count > 0)
                {
                    UguiWindow next = queue[0];
                    queue.RemoveAt(0);
                    if (next != null)
                    {
                        next.Enqueue();
                        break;
                    }
                }
            }
        }

        public virtual void OnOpen()
        {
        }

        public virtual void OnClose()
        {
        }

        /// <summary>
        /// Opens now when no other queued popup is showing, else once the ones before it have closed.
        /// </summary>
        public void Enqueue()
        {
            if (queueShowing != null && queueShowing != this && queueShowing.state)
            {
                if (!queue.Contains(this))
                {
                    queue.Add(this);
                }
                return;
            }
            queueShowing = this;
            Open();
        }
    }

    public class SingletonUguiWindow<T> : UguiWindow where T : UguiWindow
    {
        /// <summary>
        /// The scene's window of type T, also while hidden; null when there is none.
        /// </summary>
        public static T instance
        {
            get { return BitStrap.Singleton<T>.Instance; }
        }
    }
}
