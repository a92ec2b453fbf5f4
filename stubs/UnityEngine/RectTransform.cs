// Stand-in for the Unity engine (UnityEngine): RectTransform, Canvas, CanvasGroup and CanvasScaler; a root canvas spans the screen in pixels.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class RectTransform : Transform
    {
        internal Vector2 m_AnchorMin = new Vector2(.5f, .5f), m_AnchorMax = new Vector2(.5f, .5f), m_SizeDelta = new Vector2(100, 100), m_Pivot = new Vector2(.5f, .5f);

        public Vector2 anchorMin { get { return m_AnchorMin; } set { Set(value, m_AnchorMax, m_SizeDelta, m_Pivot, anchoredPosition); } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { Set(m_AnchorMin, value, m_SizeDelta, m_Pivot, anchoredPosition); } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { Set(m_AnchorMin, m_AnchorMax, value, m_Pivot, anchoredPosition); } }

        // Changes the layout; descendants keep their anchored positions, as their local positions follow the rects.
        internal void Set(Vector2 min, Vector2 max, Vector2 size, Vector2 pivot, Vector2 anchored)
        {
            List<(RectTransform, Vector2)> kept = new List<(RectTransform, Vector2)>();
            Keep(kept);
            m_AnchorMin = min; m_AnchorMax = max; m_SizeDelta = size; m_Pivot = pivot;
            anchoredPosition = anchored;
            foreach ((RectTransform k, Vector2 a) in kept) k.anchoredPosition = a;
        }

        void Keep(List<(RectTransform, Vector2)> kept)
        {
            foreach (Transform c in _children)
                if (c is RectTransform k) { kept.Add((k, k.anchoredPosition)); k.Keep(kept); }
        }

        Vector2 ParentSize { get { return _parent is RectTransform p ? p.rect.size : Vector2.zero; } }

        // The point between the anchors (by pivot) in the parent's local space; anchoredPosition is measured from it.
        Vector2 AnchorReference
        {
            get
            {
                if (!(_parent is RectTransform p)) return Vector2.zero;
                Rect r = p.rect;
                Vector2 a = m_AnchorMin + (m_AnchorMax - m_AnchorMin) * m_Pivot;
                return r.position + r.size * a;
            }
        }

        public Vector2 anchoredPosition
        {
            get { return (Vector2)_localPosition - AnchorReference; }
            set { Vector2 r = AnchorReference; _localPosition = new Vector3(value.x + r.x, value.y + r.y, _localPosition.z); }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = ParentSize * (m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - m_SizeDelta * m_Pivot; }
            set
            {
                Vector2 d = value - offsetMin;
                Set(m_AnchorMin, m_AnchorMax, m_SizeDelta - d, m_Pivot, anchoredPosition + d * (Vector2.one - m_Pivot));
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + m_SizeDelta * (Vector2.one - m_Pivot); }
            set
            {
                Vector2 d = value - offsetMax;
                Set(m_AnchorMin, m_AnchorMax, m_SizeDelta + d, m_Pivot, anchoredPosition + d * m_Pivot);
            }
        }

    }

    // Screen space overlay: a root canvas sits at the screen centre, world units are screen pixels.
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : MonoBehaviour
    {
        Canvas Outer { get { return transform.parent ? transform.parent.GetComponentInParent<Canvas>() : null; } }
        public bool isRootCanvas { get { return Outer == null; } }
        public Canvas rootCanvas { get { Canvas p = Outer; return p ? p.rootCanvas : this; } }

        void Awake() { Fit(); }
        void LateUpdate() { Fit(); }

        internal void Fit()
        {
            // Unity fits a root canvas this way only in screen space overlay mode; with no
            // renderMode here every root canvas is fitted.
            if (!isRootCanvas) return;
            UI.CanvasScaler scaler = GetComponent<UI.CanvasScaler>();
            float k = scaler && scaler.enabled ? scaler.Factor : 1f;
            RectTransform rt = (RectTransform)transform;
            Vector2 size = new Vector2(Screen.width / k, Screen.height / k), half = new Vector2(.5f, .5f);
            if (rt.m_SizeDelta != size || rt.m_Pivot != half || rt.m_AnchorMin != rt.m_AnchorMax) rt.Set(Vector2.zero, Vector2.zero, size, half, rt.anchoredPosition);
            rt.localScale = new Vector3(k, k, k);
            rt.rotation = Quaternion.identity;
            rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable = true;
        public bool blocksRaycasts = true;

        // Whether every enabled group from t up allows interaction (or raycasts).
        internal static bool Allows(Transform t, bool raycasts)
        {
            // Unity stops at a group with ignoreParentGroups set; with no such flag here, every
            // enabled group up to the root counts.
            for (; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                    if (g.enabled && !(raycasts ? g.blocksRaycasts : g.interactable)) return false;
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    // Always scales with the screen size, matching width or height by matchWidthOrHeight.
    public class CanvasScaler : MonoBehaviour
    {
        /// <summary>
        /// Unity's CanvasScaler defaults to constant pixel size, factor 1; this one has no
        /// uiScaleMode.
        /// </summary>
        public Vector2 referenceResolution = new Vector2(800, 600);
        public float matchWidthOrHeight;

        internal float Factor
        {
            get
            {
                if (referenceResolution.x <= 0 || referenceResolution.y <= 0) return 1f;
                float w = MathF.Log2(Screen.width / referenceResolution.x), h = MathF.Log2(Screen.height / referenceResolution.y);
                // Unity blends the logs with Mathf.Lerp, clamping matchWidthOrHeight to 0..1; here
                // it extrapolates: 1600x600 against 800x600 gives w 1 and h 0, so 2 yields 2^(1 -
                // 2) = 0.5 where Unity gives 1.
                return MathF.Pow(2f, w + (h - w) * matchWidthOrHeight);
            }
        }
    }
}
