// Stand-in for UnityEngine.EventSystems / UnityEngine.Events (Unity engine): host-facing pointer and inspector bindings. Not the real library.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace StandIn
{
    // The pointer as Unity's EventSystem drives it: press, release and click go to the handlers of the
    // pointed object or its nearest parent that has one; hover moves enter and exit along the hierarchy.
    public static class Pointer
    {
        private const float DoubleClickTime = 0.3f;

        private static readonly PointerEventData s_Data = new PointerEventData();
        private static List<GameObject> s_Hovered = new List<GameObject>();
        private static bool s_Pressing;
        private static GameObject s_Press;
        private static GameObject s_ClickTarget;
        private static GameObject s_LastPress;
        private static float s_PressTime = float.NegativeInfinity;

        static Pointer()
        {
            Player.Resetting += () =>
            {
                s_Hovered = new List<GameObject>();
                s_Pressing = false;
                s_Press = s_ClickTarget = s_LastPress = null;
                s_PressTime = float.NegativeInfinity;
                s_Data.clickCount = 0;
            };
        }

        public static void Down(GameObject target)
        {
            if (!Reachable(target))
            {
                return;
            }
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(target, s_Data, ExecuteEvents.pointerDownHandler);
            if (pressed == null)
            {
                pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            }
            float time = Time.unscaledTime;
            s_Data.clickCount = pressed != null && pressed == s_LastPress && time - s_PressTime < DoubleClickTime ? s_Data.clickCount + 1 : 1;
            s_PressTime = time;
            s_LastPress = pressed;
            s_Press = pressed;
            s_ClickTarget = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            s_Pressing = true;
        }

        // Releases over target: pointer up goes to the object that took the press, and a click goes to
        // the click handler found at the press when target's click handler is still that one.
        public static void Up(GameObject target)
        {
            if (!s_Pressing)
            {
                if (Reachable(target))
                {
                    ExecuteEvents.ExecuteHierarchy(target, s_Data, ExecuteEvents.pointerUpHandler);
                }
                return;
            }
            GameObject pressed = s_Press;
            GameObject clickTarget = s_ClickTarget;
            s_Pressing = false;
            s_Press = null;
            s_ClickTarget = null;
            if (pressed != null)
            {
                ExecuteEvents.Execute(pressed, s_Data, ExecuteEvents.pointerUpHandler);
            }
            if (clickTarget != null && Reachable(target) && ExecuteEvents.GetEventHandler<IPointerClickHandler>(target) == clickTarget)
            {
                ExecuteEvents.Execute(clickTarget, s_Data, ExecuteEvents.pointerClickHandler);
            }
        }

        public static void Click(GameObject target)
        {
            Down(target);
            Up(target);
        }

        // The pointer moves onto target: objects left behind get exit, newly covered ones get enter,
        // each from the innermost object outwards.
        public static void Enter(GameObject target)
        {
            if (!Reachable(target))
            {
                return;
            }
            List<GameObject> chain = Chain(target);
            foreach (GameObject old in s_Hovered)
            {
                if (!chain.Contains(old))
                {
                    ExecuteEvents.Execute(old, s_Data, ExecuteEvents.pointerExitHandler);
                }
            }
            List<GameObject> previous = s_Hovered;
            s_Hovered = chain;
            foreach (GameObject entered in chain)
            {
                if (!previous.Contains(entered))
                {
                    ExecuteEvents.Execute(entered, s_Data, ExecuteEvents.pointerEnterHandler);
                }
            }
        }

        // The pointer moves off target (to its parent): target and any hovered children get exit.
        public static void Exit(GameObject target)
        {
            int index = s_Hovered.IndexOf(target);
            if (target == null || index < 0)
            {
                return;
            }
            List<GameObject> left = s_Hovered.GetRange(0, index + 1);
            s_Hovered = s_Hovered.GetRange(index + 1, s_Hovered.Count - index - 1);
            foreach (GameObject old in left)
            {
                ExecuteEvents.Execute(old, s_Data, ExecuteEvents.pointerExitHandler);
            }
        }

        private static List<GameObject> Chain(GameObject target)
        {
            List<GameObject> chain = new List<GameObject>();
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                chain.Add(t.gameObject);
            }
            return chain;
        }

        // What Unity's raycaster would hit: an active object under no active CanvasGroup that is
        // non-interactable or lets raycasts through.
        private static bool Reachable(GameObject target)
        {
            if (target == null || !target.activeInHierarchy)
            {
                return false;
            }
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in ExecuteEvents.Receivers<CanvasGroup>(t.gameObject))
                {
                    if (!group.interactable || !group.blocksRaycasts)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }

    // Reactions bound the way the inspector binds them (persistent calls): they run before the
    // listeners added from code and RemoveListener does not remove them.
    public static class Persistent
    {
        public static void Bind(UnityEvent unityEvent, Action reaction)
        {
            unityEvent.AddPersistent(reaction);
        }

        public static void Bind<T0>(UnityEvent<T0> unityEvent, Action<T0> reaction)
        {
            unityEvent.AddPersistent(reaction);
        }

        public static void Bind<T0, T1>(UnityEvent<T0, T1> unityEvent, Action<T0, T1> reaction)
        {
            unityEvent.AddPersistent(reaction);
        }

        // The slider's On Value Changed list, raised when its value changes.
        public static void Bind(Slider slider, Action<float> reaction)
        {
            slider.onValueChanged.AddPersistent(reaction);
        }
    }
}
