// Stand-in for the engine's UI toolkit, its events and its pointer-event interfaces: plain state with
// working listeners (no drawing, no layout).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> listeners = new List<Delegate>();

        // A copy for Instantiate: listeners on objects inside the copied hierarchy move to their copies.
        internal UnityEventBase Copy(Func<object, object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var d in listeners)
            {
                var target = d.Target == null ? null : remap(d.Target);
                copy.listeners.Add(target == d.Target ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method));
            }
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            Engine.Busy(() =>
            {
                foreach (UnityAction d in listeners.ToArray()) d();
            });
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            Engine.Busy(() =>
            {
                foreach (UnityAction<T0> d in listeners.ToArray()) d(arg0);
            });
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
    }

    public interface IDragHandler : IEventSystemHandler
    {
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
    }

    public interface IDropHandler : IEventSystemHandler
    {
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class PointerEventData
    {
        public Vector2 position;
        public RaycastResult pointerCurrentRaycast;

        /// <summary>
        /// Nothing is recorded here, unlike Unity, where Use marks the event as used.
        /// </summary>
        public void Use()
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Text : Graphic
    {
        public string text = "";
        public TextAnchor alignment;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        public ToggleGroup group;
        [SerializeField] private bool m_IsOn;

        /// <summary>A change fires onValueChanged; turning on switches off the others of its group.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                // A toggle in a group may be switched off even when it is the group's only one on,
                // and a group's active state is not checked; Unity keeps the last toggle on unless
                // the group allows switching off.
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (value && group != null)
                {
                    foreach (var other in Engine.AllComponents<Toggle>())
                    {
                        if (other != this && other.group == group) other.isOn = false;
                    }
                }
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        public IEnumerable<Toggle> ActiveToggles()
        {
            var on = new List<Toggle>();
            foreach (var t in Engine.AllComponents<Toggle>())
            {
                if (t.group == this && t.isOn && t.gameObject.activeInHierarchy) on.Add(t);
            }
            return on;
        }
    }

    public class InputField : Selectable
    {
        public string text = "";
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
    }

    public class ScrollRect : MonoBehaviour
    {
        public Vector2 normalizedPosition;
    }

    public abstract class LayoutGroup : MonoBehaviour
    {
    }

    public class HorizontalLayoutGroup : LayoutGroup
    {
    }

    public class Outline : MonoBehaviour
    {
    }
}
