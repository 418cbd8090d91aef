// Stand-in for the Unity engine (UnityEngine.EventSystems): the event system and its pointer
// events. The host says which element a pointer is on (there is no UI raycast); enter and exit go up
// the hierarchy to the common parent, and clicks, scrolls and drags go to the nearest handler, as the
// engine's input modules send them.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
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

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IScrollHandler : IEventSystemHandler
    {
        void OnScroll(PointerEventData eventData);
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

    public class BaseEventData
    {
        /// <summary>
        /// The event system is dropped here, whereas Unity's BaseEventData keeps it and reads
        /// currentInputModule and selectedObject from it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 scrollDelta { get; set; }
        public Camera pressEventCamera { get; set; }
    }

    public class EventSystem : MonoBehaviour
    {
        /// <summary>
        /// The mouse; XR rays use their own pointer ids.
        /// </summary>
        public const int MousePointerId = -1;

        readonly Dictionary<int, GameObject> hovered = new Dictionary<int, GameObject>();
        readonly Dictionary<int, Vector2> positions = new Dictionary<int, Vector2>();

        public static EventSystem current { get; set; }

        void OnEnable()
        {
            if (current == null)
            {
                current = this;
            }
        }

        void OnDisable()
        {
            // Disabling the current system leaves current null even when another EventSystem is
            // enabled, and that one only takes over once it is enabled again; Unity keeps a list
            // of enabled systems and hands current to the next one.
            if (current == this)
            {
                current = null;
            }
        }

        /// <summary>
        /// Whether the mouse is on a UI element.
        /// </summary>
        public bool IsPointerOverGameObject() => Hovered(MousePointerId) != null;

        GameObject Hovered(int pointerId) => hovered.TryGetValue(pointerId, out GameObject go) && go != null && go.activeInHierarchy ? go : null;

        PointerEventData Data(int pointerId) => new PointerEventData(this)
        {
            pointerId = pointerId,
            position = positions.TryGetValue(pointerId, out Vector2 p) ? p : Vector2.zero
        };

        #region Host input
        /// <summary>
        /// The pointer moves onto target (null: off every element): exit events go up from the old
        /// element and enter events up from the new one, each as far as their common parent.
        /// </summary>
        public void PointerMove(int pointerId, GameObject target, Vector2 position)
        {
            positions[pointerId] = position;
            GameObject old = Hovered(pointerId);
            if (old == target)
            {
                return;
            }
            var oldChain = Chain(old);
            var newChain = Chain(target);
            hovered[pointerId] = target;
            PointerEventData data = Data(pointerId);
            foreach (GameObject g in oldChain)
            {
                if (newChain.Contains(g))
                {
                    break;
                }
                Execute<IPointerExitHandler>(g, h => h.OnPointerExit(data));
            }
            foreach (GameObject g in newChain)
            {
                if (oldChain.Contains(g))
                {
                    break;
                }
                Execute<IPointerEnterHandler>(g, h => h.OnPointerEnter(data));
            }
        }

        public void PointerClick(int pointerId, GameObject target)
        {
            PointerEventData data = Data(pointerId);
            ExecuteHierarchy<IPointerClickHandler>(target, h => h.OnPointerClick(data));
        }

        public void Scroll(int pointerId, GameObject target, Vector2 scrollDelta)
        {
            PointerEventData data = Data(pointerId);
            data.scrollDelta = scrollDelta;
            ExecuteHierarchy<IScrollHandler>(target, h => h.OnScroll(data));
        }

        /// <summary>
        /// A whole drag by delta over the nearest drag handler: begin, one step, end.
        /// </summary>
        public void Drag(int pointerId, GameObject target, Vector2 delta)
        {
            // Unity sends OnBeginDrag only after the pointer has moved past the drag threshold and
            // spreads the drag over frames; here every call, even with a zero delta, runs begin,
            // drag and end at once.
            GameObject handler = Nearest<IDragHandler>(target);
            if (handler == null)
            {
                return;
            }
            PointerEventData data = Data(pointerId);
            Execute<IBeginDragHandler>(handler, h => h.OnBeginDrag(data));
            data.delta = delta;
            data.position += delta;
            positions[pointerId] = data.position;
            Execute<IDragHandler>(handler, h => h.OnDrag(data));
            Execute<IEndDragHandler>(handler, h => h.OnEndDrag(data));
        }
        #endregion

        static List<GameObject> Chain(GameObject go)
        {
            var chain = new List<GameObject>();
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
            {
                chain.Add(t.gameObject);
            }
            return chain;
        }

        static bool Execute<T>(GameObject go, Action<T> call) where T : IEventSystemHandler
        {
            bool any = false;
            foreach (T handler in go.GetComponents<T>())
            {
                if (handler is Behaviour b && !b.isActiveAndEnabled)
                {
                    continue;
                }
                any = true;
                try
                {
                    call(handler);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return any;
        }

        static GameObject Nearest<T>(GameObject go) where T : IEventSystemHandler
        {
            foreach (GameObject g in Chain(go))
            {
                foreach (T handler in g.GetComponents<T>())
                {
                    if (!(handler is Behaviour b) || b.isActiveAndEnabled)
                    {
                        return g;
                    }
                }
            }
            return null;
        }

        static void ExecuteHierarchy<T>(GameObject go, Action<T> call) where T : IEventSystemHandler
        {
            GameObject target = Nearest<T>(go);
            if (target != null)
            {
                Execute(target, call);
            }
        }
    }
}
