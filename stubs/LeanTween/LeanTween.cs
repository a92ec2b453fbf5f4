// Replacement for the LeanTween tween library: move, rotateLocal, alpha, alphaCanvas and cancel, advanced on the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class LTDescr
{
    public int uniqueId;
    internal Object target;
    internal float time, delay, passed, from;
    internal bool hasFrom, ease;
    internal Func<LTDescr, Action<float>> begin;
    internal Action<float> apply;
    internal Action complete;

    /// <summary>
    /// Only alpha and alphaCanvas read this value; move and rotateLocal always start from the
    /// transform's value at their first step.
    /// </summary>
    public LTDescr setFrom(float from) { this.from = from; hasFrom = true; return this; }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    /// <summary>
    /// Sine in-out is the only easing offered here; without it the tween is linear.
    /// </summary>
    public LTDescr setEaseInOutSine() { ease = true; return this; }
    public LTDescr setOnComplete(Action onComplete) { complete = onComplete; return this; }

    // Returns true once the tween has reached its target.
    internal bool Step(float dt)
    {
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f) return false;
            dt = -delay;
            delay = 0f;
        }
        if (apply == null) apply = begin(this);
        passed += dt;
        bool done = passed >= time;
        float t = done ? 1f : passed / time;
        apply(done || !ease ? t : -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f);
        return done;
    }
}

public static class LeanTween
{
    static int s_nextId;
    static Updater s_updater;

    class Updater : MonoBehaviour
    {
        internal readonly List<LTDescr> tweens = new List<LTDescr>();

        /// <summary>
        /// Tweens advance in LateUpdate by the scaled Time.deltaTime, whereas LeanTween steps them
        /// in its Update.
        /// </summary>
        void LateUpdate()
        {
            foreach (LTDescr d in tweens.ToArray())
            {
                if (!tweens.Contains(d)) continue;
                if (!d.target)
                {
                    tweens.Remove(d);
                }
                else if (d.Step(Time.deltaTime))
                {
                    tweens.Remove(d);
                    d.complete?.Invoke();
                }
            }
        }
    }

    static float Lerp(float a, float b, float t) { return t >= 1f ? b : a + (b - a) * t; }
    static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return t >= 1f ? b : a + (b - a) * t; }

    static LTDescr Add(Object target, float time, Func<LTDescr, Action<float>> begin)
    {
        if (!s_updater)
        {
            var go = new GameObject("~LeanTween");
            Object.DontDestroyOnLoad(go);
            s_updater = go.AddComponent<Updater>();
        }
        var d = new LTDescr { uniqueId = ++s_nextId, target = target, time = time, begin = begin };
        s_updater.tweens.Add(d);
        return d;
    }

    public static void cancel(int uniqueId)
    {
        if (s_updater) s_updater.tweens.RemoveAll(d => d.uniqueId == uniqueId);
    }

    // Cancels every tween on the object, without completing it.
    public static void cancel(GameObject gameObject)
    {
        if (s_updater) s_updater.tweens.RemoveAll(d => d.target == gameObject);
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, d =>
        {
            Vector3 from = t.position;
            return r => t.position = Lerp(from, to, r);
        });
    }

    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, d =>
        {
            Vector3 from = t.localEulerAngles;
            Vector3 end = new Vector3(from.x + Mathf.DeltaAngle(from.x, to.x), from.y + Mathf.DeltaAngle(from.y, to.y), from.z + Mathf.DeltaAngle(from.z, to.z));
            return r => t.localRotation = Quaternion.Euler(r >= 1f ? to : Lerp(from, end, r));
        });
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        return Add(canvasGroup, time, d =>
        {
            float from = d.hasFrom ? d.from : canvasGroup.alpha;
            return r => canvasGroup.alpha = Lerp(from, to, r);
        });
    }

    public static LTDescr alpha(RectTransform rectTransform, float to, float time)
    {
        return alpha(rectTransform.gameObject, to, time);
    }

    // Fades the UI graphics under the object, or else its renderer's material colour.
    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        return Add(gameObject, time, d =>
        {
            Graphic[] graphics = gameObject.GetComponentsInChildren<Graphic>(true);
            Renderer renderer = graphics.Length == 0 ? gameObject.GetComponent<Renderer>() : null;
            float from = d.hasFrom ? d.from : graphics.Length > 0 ? graphics[0].color.a : renderer ? renderer.material.color.a : 1f;
            return r =>
            {
                float a = Lerp(from, to, r);
                foreach (Graphic g in graphics)
                {
                    if (!g) continue;
                    Color c = g.color;
                    c.a = a;
                    g.color = c;
                }
                if (renderer)
                {
                    Color c = renderer.material.color;
                    c.a = a;
                    renderer.material.color = c;
                }
            };
        });
    }
}
