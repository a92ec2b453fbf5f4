// Stand-in for the Unity engine (UnityEngine.EventSystems): EventSystem with the UI raycast and the pointer input module (down, up, click, enter, exit).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public class PointerEventData
    {
        /// <summary>
        /// The event system passed in is not kept in this stub; Unity stores it on the event data.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) { }

        public Vector2 position;
        public GameObject pointerEnter;
        public GameObject pointerPress;
        public bool eligibleForClick;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class EventSystem : MonoBehaviour
    {
        readonly Dictionary<int, PointerEventData> m_Pointers = new Dictionary<int, PointerEventData>();

        public static EventSystem current
        {
            get { return Array.Find(FindObjectsOfType<EventSystem>(), e => e.enabled); }
        }

        // Every active, enabled raycast target under a canvas whose rectangle holds the point and whose groups let
        // raycasts through, top-most (last drawn) first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            List<(Graphic g, List<int> order)> hits = new List<(Graphic, List<int>)>();
            foreach (Graphic g in FindObjectsOfType<Graphic>())
            {
                Canvas canvas = g.GetComponentInParent<Canvas>();
                if (!g.isActiveAndEnabled || !g.raycastTarget || !canvas || !canvas.enabled) continue;
                canvas.rootCanvas.Fit();
                if (g.Contains(eventData.position) && CanvasGroup.Allows(g.transform, true)) hits.Add((g, DrawOrder(g.transform)));
            }
            // Hits are ranked by their path of sibling indices under a root ranked by instance ID,
            // so canvases stack by instance ID here rather than by sorting layer and order as in
            // Unity. Within one canvas, [id, 0, 2] sorts ahead of [id, 0, 1], and a child sorts
            // ahead of its parent.
            hits.Sort((a, b) => Compare(b.order, a.order));
            foreach ((Graphic g, List<int> _) in hits)
                raycastResults.Add(new RaycastResult { gameObject = g.gameObject });
        }

        static List<int> DrawOrder(Transform t)
        {
            List<int> order = new List<int>();
            for (; t.parent != null; t = t.parent) order.Insert(0, t.GetSiblingIndex());
            order.Insert(0, t.GetInstanceID());
            return order;
        }

        static int Compare(List<int> a, List<int> b)
        {
            for (int i = 0; i < a.Count && i < b.Count; i++)
                if (a[i] != b[i]) return a[i].CompareTo(b[i]);
            return a.Count.CompareTo(b.Count);
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            Vector2? at = pointerId < 0 ? (Vector2)Input.mousePosition : null;
            foreach (Touch t in Input.touches) if (t.fingerId == pointerId) at = t.position;
            if (at == null) return m_Pointers.TryGetValue(pointerId, out PointerEventData d) && d.pointerEnter;
            return Top(at.Value) != null;
        }

        GameObject Top(Vector2 position)
        {
            List<RaycastResult> results = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { position = position }, results);
            return results.Count > 0 ? results[0].gameObject : null;
        }

        // The input module, as on a phone: every touch, else the mouse only while its button is used.
        void Update()
        {
            if (current != this) return;
            if (Input.touchCount > 0)
            {
                foreach (Touch t in Input.touches)
                    Process(t.fingerId, t.position, t.phase == TouchPhase.Began, t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            }
            else if (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0))
                Process(-1, Input.mousePosition, Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0));
        }

        void Process(int id, Vector2 position, bool pressed, bool released)
        {
            if (!m_Pointers.TryGetValue(id, out PointerEventData d)) m_Pointers[id] = d = new PointerEventData(this);
            d.position = position;
            GameObject over = Top(position);
            if (pressed) Press(d, over);
            else if (!released) Hover(d, over);
            if (released) Release(d, over);
        }

        internal static void Press(PointerEventData d, GameObject over)
        {
            Hover(d, over);
            d.eligibleForClick = true;
            GameObject down = Send<IPointerDownHandler>(Handler<IPointerDownHandler>(over), h => h.OnPointerDown(d));
            d.pointerPress = down ? down : Handler<IPointerClickHandler>(over);
        }

        internal static void Release(PointerEventData d, GameObject over)
        {
            GameObject pressed = d.pointerPress;
            Send<IPointerUpHandler>(pressed, h => h.OnPointerUp(d));
            GameObject click = Handler<IPointerClickHandler>(over);
            if (pressed && pressed == click && d.eligibleForClick) Send<IPointerClickHandler>(click, h => h.OnPointerClick(d));
            d.pointerPress = null;
            d.eligibleForClick = false;
            Hover(d, null);
        }

        // Exit from the old object up to the common ancestor, then enter from the new one up to it.
        internal static void Hover(PointerEventData d, GameObject to)
        {
            GameObject from = d.pointerEnter;
            if (from == to) return;
            Transform common = null;
            for (Transform t = from ? from.transform : null; t != null && common == null; t = t.parent)
                if (to && to.transform.IsChildOf(t)) common = t;
            for (Transform t = from ? from.transform : null; t != null && t != common; t = t.parent)
                Send<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(d));
            d.pointerEnter = to;
            for (Transform t = to ? to.transform : null; t != null && t != common; t = t.parent)
                Send<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(d));
        }

        static bool Handles<T>(Component c) { return c is T && (!(c is Behaviour b) || b.isActiveAndEnabled); }

        static GameObject Handler<T>(GameObject go)
        {
            for (Transform t = go ? go.transform : null; t != null; t = t.parent)
                if (t.GetComponents<Component>().Any(Handles<T>)) return t.gameObject;
            return null;
        }

        static GameObject Send<T>(GameObject go, Action<T> call)
        {
            if (!go) return null;
            foreach (Component c in go.GetComponents<Component>())
            {
                if (!Handles<T>(c)) continue;
                try { call((T)(object)c); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return go;
        }
    }
}
