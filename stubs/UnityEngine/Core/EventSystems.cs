// Stand-in for the Unity engine: the event system, which takes the host's pointer presses on UI objects.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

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

    public class PointerEventData
    {
        /// <summary>
        /// The event data carries nothing here and the argument is ignored, unlike Unity's
        /// PointerEventData, which holds the event system, the pointer position, the button and the
        /// pressed objects.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) { }
    }

    public class EventSystem : MonoBehaviour
    {
        internal static readonly List<(GameObject target, bool down)> pending = new List<(GameObject, bool)>();
        private static GameObject pressed;
        private static bool overUI;

        public static EventSystem current { get; private set; }

        /// <summary>
        /// Here the most recently enabled event system becomes current; in Unity the first one
        /// enabled stays current while it remains enabled.
        /// </summary>
        private void OnEnable() => current = this;

        private void OnDisable()
        {
            if (current == this) current = null;
        }

        /// <summary>
        /// True for the frames in which a press or release is queued or an object is held down,
        /// whatever the pointer position; Unity raycasts the pointer against the UI instead.
        /// </summary>
        public bool IsPointerOverGameObject() => overUI;

        // Down goes to the nearest handler up the parents; up to the pressed object; click when released on it.
        internal static void ProcessPointer()
        {
            overUI = pressed != null || pending.Count > 0;
            foreach ((GameObject target, bool down) in pending.ToArray())
            {
                PointerEventData data = new PointerEventData(current);
                if (down)
                {
                    pressed = Execute<IPointerDownHandler>(Handler<IPointerDownHandler>(target), h => h.OnPointerDown(data)) ?? Handler<IPointerClickHandler>(target);
                    continue;
                }
                Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
                GameObject click = Handler<IPointerClickHandler>(target);
                if (click != null && click == pressed) Execute<IPointerClickHandler>(click, h => h.OnPointerClick(data));
                pressed = null;
            }
            pending.Clear();
        }

        private static IEnumerable<T> Handlers<T>(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is T h && !c.destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled)) yield return h;
            }
        }

        private static GameObject Handler<T>(GameObject go)
        {
            for (Transform t = go ? go.transform : null; t != null; t = t.parent)
            {
                foreach (T h in Handlers<T>(t.gameObject)) return t.gameObject;
            }
            return null;
        }

        private static GameObject Execute<T>(GameObject go, Action<T> call)
        {
            if (go == null) return null;
            foreach (T h in Handlers<T>(go))
            {
                try
                {
                    call(h);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
            return go;
        }
    }
}
