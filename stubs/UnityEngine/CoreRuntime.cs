// Stand-in for the Unity engine (UnityEngine): the player loop behind the objects: registry, messages, coroutines,
// destroys, Instantiate's clone and the frame order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting { get { return !_predicate(); } }
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal IEnumerator _root;
        internal MonoBehaviour _owner;
        internal bool _stopped, _done, _endOfFrame;
        internal float _resumeAt;
        internal Coroutine _waitFor;
        internal int _steppedFrame = -1;
    }

    internal static class Runtime
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        static readonly List<Component> s_pendingStart = new List<Component>();
        static readonly HashSet<Component> s_started = new HashSet<Component>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_toDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static int s_deferWake;
        internal static readonly List<GameObject> s_deferred = new List<GameObject>();
        internal static int FrameCount;
        internal static string PendingScene;

        internal static void Clear()
        {
            Objects.Clear(); s_pendingStart.Clear(); s_started.Clear(); s_coroutines.Clear(); s_toDestroy.Clear();
            s_deferWake = 0; s_deferred.Clear(); PendingScene = null;
        }

        internal static void Register(GameObject go)
        {
            Objects.Add(go);
            if (s_deferWake > 0) s_deferred.Add(go);
        }

        internal static IEnumerable<Component> FindAll(Type type)
        {
            foreach (GameObject go in Objects.ToArray())
                if (!go._destroyed && go.activeInHierarchy)
                    foreach (Component c in go._components)
                        if (!c._destroyed && type.IsInstanceOfType(c)) yield return c;
        }

        // Messages are found by name on the class and its bases, private ones too.
        static MethodInfo Method(Type type, string name, int argCount)
        {
            if (s_methods.TryGetValue((type, name, argCount), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
                if (found != null) break;
            }
            return s_methods[(type, name, argCount)] = found;
        }

        internal static void Send(Component c, string message, object arg = null)
        {
            if (!(c is MonoBehaviour mb) || c._destroyed) return;
            MethodInfo m = Method(c.GetType(), message, arg == null ? 0 : 1) ?? (arg != null ? Method(c.GetType(), message, 0) : null);
            if (m != null) Call(mb, m, m.GetParameters().Length == 0 ? null : new[] { arg });
        }

        static void Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                object result = m.Invoke(mb, args);
                // Any message whose method returns an IEnumerator is started as a coroutine, Awake
                // and Update included, which Unity rejects with an error; Unity allows this only
                // for Start and certain event messages.
                if (result is IEnumerator routine) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Added(Component c)
        {
            if (s_deferWake > 0 && !s_deferred.Contains(c._gameObject)) s_deferred.Add(c._gameObject);
            if (s_deferWake > 0 || !c._gameObject.activeInHierarchy) return;
            Wake(c);
        }

        static void Wake(Component c)
        {
            if (c._awoken || c._destroyed) return;
            c._awoken = true;
            if (c is MonoBehaviour) s_pendingStart.Add(c);
            Send(c, "Awake");
            if (c is Behaviour b && b._enabled && !c._destroyed && c._gameObject.activeInHierarchy) Send(c, "OnEnable");
        }

        internal static void WakeDeferred()
        {
            GameObject[] created = s_deferred.ToArray();
            s_deferred.Clear();
            foreach (GameObject go in created)
                if (!go._destroyed && go.activeInHierarchy)
                    foreach (Component c in go._components.ToArray()) Wake(c);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive || s_deferWake > 0) return;
            Propagate(go, now, true);
        }

        static void Propagate(GameObject go, bool active, bool root)
        {
            if (!root && !go._activeSelf) return;
            foreach (Component c in go._components.ToArray())
            {
                if (active)
                {
                    if (!c._awoken) Wake(c);
                    else if (c is Behaviour b && b._enabled) Send(c, "OnEnable");
                }
                else
                {
                    if (c is MonoBehaviour mb) StopAll(mb);
                    if (c._awoken && c is Behaviour b && b._enabled) Send(c, "OnDisable");
                }
            }
            foreach (Transform child in go._transform._children.ToArray()) Propagate(child.gameObject, active, false);
        }

        static void StopAll(MonoBehaviour mb) { foreach (Coroutine co in mb._coroutines) co._stopped = true; }

        internal static void SwapToRectTransform(GameObject go)
        {
            Transform old = go._transform;
            RectTransform rt = new RectTransform();
            rt._gameObject = go;
            rt._localPosition = old._localPosition; rt._localRotation = old._localRotation; rt._localScale = old._localScale;
            rt._parent = old._parent;
            if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = rt;
            foreach (Transform child in old._children) { child._parent = rt; rt._children.Add(child); }
            go._components[go._components.IndexOf(old)] = rt;
            go._transform = rt;
        }

        // Destroys ------------------------------------------------------------------------------------------------

        internal static void Destroy(Object obj, float t)
        {
            if (Object.IsNull(obj)) return;
            s_toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            // A Transform reaches the last branch and is only flagged destroyed while its object
            // lives on, where Unity refuses with an error. A ScriptableObject is flagged too, with
            // no OnDisable or OnDestroy, both of which Unity would send.
            if (obj is GameObject go)
            {
                if (go._transform._parent != null) go._transform._parent._children.Remove(go._transform);
                DestroyTree(go, go.activeInHierarchy);
            }
            else if (obj is Component c && !(c is Transform))
            {
                Retire(c, c._gameObject.activeInHierarchy);
                c._gameObject._components.Remove(c);
            }
            else obj._destroyed = true;
        }

        static void DestroyTree(GameObject go, bool wasActive)
        {
            foreach (Transform child in go._transform._children.ToArray()) DestroyTree(child.gameObject, wasActive && child.gameObject._activeSelf);
            foreach (Component c in go._components.ToArray()) Retire(c, wasActive);
            go._destroyed = true;
            Objects.Remove(go);
        }

        static void Retire(Component c, bool wasActive)
        {
            if (c is MonoBehaviour mb) StopAll(mb);
            if (wasActive && c._awoken && c is Behaviour b && b._enabled) Send(c, "OnDisable");
            if (c._awoken) Send(c, "OnDestroy");
            c._destroyed = true;
        }

        // Coroutines ----------------------------------------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { _owner = owner, _root = routine };
            co._stack.Push(routine);
            owner._coroutines.Add(co);
            s_coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co._steppedFrame = FrameCount;
            co._endOfFrame = false; co._waitFor = null; co._resumeAt = 0f;
            while (!co._stopped && co._stack.Count > 0)
            {
                IEnumerator top = co._stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co._stopped = true; break; }
                if (!more) { co._stack.Pop(); continue; }
                object current = top.Current;
                if (current is IEnumerator nested) { co._stack.Push(nested); continue; }
                if (current is WaitForSeconds wait) co._resumeAt = Time.time + wait.m_Seconds;
                else if (current is WaitForEndOfFrame) co._endOfFrame = true;
                else if (current is Coroutine other && !other._done && !other._stopped) co._waitFor = other;
                return;
            }
            co._done = true;
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (co._stopped || co._done || co._owner._destroyed) return false;
            if (endOfFrame) return co._endOfFrame;
            if (co._endOfFrame || co._steppedFrame == FrameCount) return false;
            if (co._waitFor != null) return co._waitFor._done || co._waitFor._stopped;
            return Time.time >= co._resumeAt;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
                if (Ready(co, endOfFrame)) Step(co);
            s_coroutines.RemoveAll(co => co._stopped || co._done || co._owner._destroyed);
            foreach (GameObject go in Objects.ToArray())
                foreach (Component c in go._components)
                    if (c is MonoBehaviour mb) mb._coroutines.RemoveAll(co => co._stopped || co._done);
        }

        // Frame ---------------------------------------------------------------------------------------------------

        static void ForEachBehaviour(string message)
        {
            foreach (GameObject go in Objects.ToArray())
                foreach (Component c in go._components.ToArray())
                    if (c is MonoBehaviour mb && s_started.Contains(c) && !c._destroyed && mb.isActiveAndEnabled) Send(c, message);
        }

        // Each enabled camera renders (drawing nothing): its started, enabled scripts get OnPreCull before and
        // OnRenderImage(source, destination) after, the destination being the camera's target (null: the screen).
        static void RenderCameras()
        {
            // Cameras render in the order they were found, not sorted by depth as in Unity.
            foreach (Camera cam in Object.FindObjectsOfType<Camera>())
            {
                if (!cam.isActiveAndEnabled) continue;
                MonoBehaviour[] scripts = cam.GetComponents<MonoBehaviour>().Where(s_started.Contains).ToArray();
                foreach (MonoBehaviour mb in scripts) if (mb.enabled) Send(mb, "OnPreCull");
                RenderTexture source = new RenderTexture(cam.pixelWidth, cam.pixelHeight, 24);
                foreach (MonoBehaviour mb in scripts)
                    if (mb.enabled && !mb._destroyed && Method(mb.GetType(), "OnRenderImage", 2) is MethodInfo m) Call(mb, m, new object[] { source, cam.targetTexture });
            }
        }

        internal static void Frame()
        {
            FrameCount++;
            foreach (Component c in s_pendingStart.ToArray())
            {
                if (c._destroyed) { s_pendingStart.Remove(c); continue; }
                if (!((Behaviour)c).isActiveAndEnabled) continue;
                s_pendingStart.Remove(c);
                s_started.Add(c);
                Send(c, "Start");
            }
            ForEachBehaviour("Update");
            RunCoroutines(false);
            ForEachBehaviour("LateUpdate");
            // Physics steps exactly once here, after LateUpdate, whereas Unity runs its fixed
            // steps, zero or more a frame, before Update.
            Physics.Step();
            RenderCameras();
            RunCoroutines(true);
            // Timed destroys land after rendering and end-of-frame coroutines, while Unity
            // finishes destruction after the update loop and before rendering.
            foreach (KeyValuePair<Object, float> pair in s_toDestroy.ToArray())
                if (pair.Value <= Time.time) { s_toDestroy.Remove(pair); DestroyNow(pair.Key); }
            s_started.RemoveWhere(c => c._destroyed);
            if (PendingScene != null) StandIn.Engine.LoadPendingScene();
        }

        // Instantiate ---------------------------------------------------------------------------------------------

        internal static Object Clone(Object original, Transform parent)
        {
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = original as GameObject ?? (original as Component)?.gameObject;
            if (root == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            s_deferWake++;
            List<(Component, Component)> pairs = new List<(Component, Component)>();
            GameObject cloneRoot;
            try
            {
                cloneRoot = CloneTree(root, map, pairs);
                cloneRoot.name = root.name + "(Clone)";
                foreach ((Component from, Component to) in pairs) CopyFields(from, to, map, 0);
                if (parent != null) cloneRoot._transform.SetParent(parent, false);
            }
            finally { s_deferWake--; }
            if (s_deferWake == 0) WakeDeferred();
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            GameObject go = new GameObject(source.name, source._transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go._activeSelf = source._activeSelf; go.layer = source.layer; go.tag = source.tag;
            map[source] = go;
            map[source._transform] = go._transform;
            pairs.Add((source._transform, go._transform));
            foreach (Component c in source._components)
            {
                if (c is Transform || c._destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy._gameObject = go;
                if (c is Behaviour b) ((Behaviour)copy)._enabled = b._enabled;
                go._components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in source._transform._children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map, pairs);
                childCopy._transform._parent = go._transform;
                go._transform._children.Add(childCopy._transform);
            }
            return go;
        }

        static readonly Assembly s_engine = typeof(Object).Assembly;
        static readonly HashSet<Type> s_plumbing = new HashSet<Type> { typeof(Object), typeof(Component), typeof(MonoBehaviour), typeof(GameObject) };

        // Engine types copy all their state; project types only what Unity serializes (public or [SerializeField]).
        internal static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsInitOnly && f.DeclaringType.Assembly != s_engine) return false;
            if (f.DeclaringType.Assembly == s_engine) return true;
            return f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(SerializeField), false);
        }

        // As Unity's serializer does, serialized strings, arrays, lists and [Serializable] classes of the project's
        // types are never null.
        internal static T InitSerialized<T>(T obj, int depth = 0)
        {
            for (Type t = obj.GetType(); t != null && t.Assembly != s_engine; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    if (!Serialized(f) || f.GetValue(obj) != null || typeof(Object).IsAssignableFrom(ft) || typeof(Delegate).IsAssignableFrom(ft)) continue;
                    if (ft == typeof(string)) f.SetValue(obj, "");
                    else if (ft.IsArray) f.SetValue(obj, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(obj, Activator.CreateInstance(ft));
                    else if (ft.IsClass && !ft.IsAbstract && !ft.IsGenericType && (ft.IsDefined(typeof(SerializableAttribute), false) || ft.Assembly == s_engine) && depth < 7 && ft.GetConstructor(Type.EmptyTypes) != null)
                        f.SetValue(obj, InitSerialized(Activator.CreateInstance(ft), depth + 1));
                }
            return obj;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            for (Type t = from.GetType(); t != null && !s_plumbing.Contains(t) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f) && !(t == typeof(Transform) && (f.Name == "_parent" || f.Name == "_children")))
                        f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, depth));
        }

        static object CopyValue(object value, Type fieldType, Dictionary<object, object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType) return value;
            // A delegate gives null here, and below so does a type Unity does not serialize (a
            // Dictionary, a class without [Serializable]); that null overwrites the clone's field,
            // where Unity leaves the value the new object's constructor gave it.
            if (value is Delegate || depth > 10) return null;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), type.GetElementType(), map, depth + 1), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                Type element = type.GetGenericArguments()[0];
                if (!typeof(Delegate).IsAssignableFrom(element))
                    foreach (object item in list) copy.Add(CopyValue(item, element, map, depth + 1));
                return copy;
            }
            if (type.Assembly != s_engine && !type.IsDefined(typeof(SerializableAttribute), false) || type.IsGenericType && type.Assembly != s_engine) return null;
            // Through the map, shared references among plain serializable objects stay shared in
            // the clone, whereas Unity's serializer writes each reference out inline and so gives
            // separate copies.
            if (map.TryGetValue(value, out object done)) return done;
            object clone = RuntimeHelpers.GetUninitializedObject(type);
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                clone = Activator.CreateInstance(type, true);
            map[value] = clone;
            CopyFields(value, clone, map, depth + 1);
            return clone;
        }
    }
}
