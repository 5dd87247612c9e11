// Stand-in for UnityEngine.EventSystems (Unity uGUI): event data, handler interfaces and ExecuteEvents. Not the real library.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return enabled && gameObject.activeInHierarchy;
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }
    }

    public abstract class AbstractEventData
    {
        internal AbstractEventData()
        {
        }
    }

    public class BaseEventData : AbstractEventData
    {
        internal BaseEventData()
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        /// <summary>
        /// Unity's PointerEventData is made with an EventSystem and holds position, button, press
        /// and raycast data; here the constructor takes no argument and only clickCount exists.
        /// </summary>
        internal PointerEventData()
        {
        }

        public int clickCount { get; set; }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, e) => h.OnBeginDrag((PointerEventData)e);

        public static EventFunction<IDragHandler> dragHandler { get; } = (h, e) => h.OnDrag((PointerEventData)e);

        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, e) => h.OnEndDrag((PointerEventData)e);

        /// <summary>
        /// Unity makes these five handler functions public; here they are internal, so only this
        /// assembly reaches them.
        /// </summary>
        internal static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, e) => h.OnPointerEnter((PointerEventData)e);

        internal static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, e) => h.OnPointerExit((PointerEventData)e);

        internal static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, e) => h.OnPointerDown((PointerEventData)e);

        internal static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, e) => h.OnPointerUp((PointerEventData)e);

        internal static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, e) => h.OnPointerClick((PointerEventData)e);

        // Sends the event to the first object, from root up through its parents, that has a handler
        // for it; gives back that object, or null when none has one.
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
            {
                if (Execute(t.gameObject, eventData, callbackFunction))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        // Runs the event on every receiving component of the object, in component order; a handler
        // that throws is logged and the others still run. True when the object had a handler.
        internal static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> callbackFunction)
        {
            List<T> handlers = Receivers<T>(target);
            foreach (T handler in handlers)
            {
                try
                {
                    callbackFunction(handler, eventData);
                }
                catch (Exception exception)
                {
                    Player.LogException(exception);
                }
            }
            return handlers.Count > 0;
        }

        // The nearest object, from root up, that has a receiver of T.
        internal static GameObject GetEventHandler<T>(GameObject root)
        {
            for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
            {
                if (Receivers<T>(t.gameObject).Count > 0)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        // Components of the object that implement T, on an active object and, for behaviours, enabled.
        internal static List<T> Receivers<T>(GameObject target)
        {
            List<T> result = new List<T>();
            if (target == null || !target.activeInHierarchy)
            {
                return result;
            }
            foreach (Component component in target.m_Components.ToArray())
            {
                if (component is T handler && component.IsEnabled)
                {
                    result.Add(handler);
                }
            }
            return result;
        }
    }
}
