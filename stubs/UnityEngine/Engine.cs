// The stand-in engine's internals (no Unity counterpart): object registry, messages by reflection, activation,
// coroutines, cloning and destruction. EngineHost drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static List<(Object obj, float at)> delayedDestroys = new List<(Object, float)>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // ---- messages

        static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            // Only methods with at most one parameter, declared on types below MonoBehaviour, are
            // found, so a two-parameter message such as Unity's OnRenderImage is never called
            // here; a miss is cached as null as well.
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(type, name)] = m;
        }

        internal static object Call(MonoBehaviour b, string name, params object[] args)
        {
            var m = Method(b.GetType(), name);
            if (m == null || m.GetParameters().Length != args.Length) return null;
            return Invoke(b, m, args);
        }

        internal static bool Send(MonoBehaviour b, string name, object value)
        {
            var m = Method(b.GetType(), name);
            if (m == null) return false;
            Invoke(b, m, m.GetParameters().Length == 0 ? new object[0] : new[] { value });
            return true;
        }

        static object Invoke(MonoBehaviour b, MethodInfo m, object[] args)
        {
            try { return m.Invoke(b, args); }
            catch (Exception e) { Report(e is TargetInvocationException t ? t.InnerException : e); return null; }
        }

        internal static void Report(Exception e)
        {
            EngineHost.Exceptions.Add(e);
            Debug.LogException(e);
        }

        // ---- activation: Awake once when first live (an AudioSource's play on awake too), OnEnable/OnDisable on every
        // change of "live and enabled"

        internal static void Refresh(GameObject go)
        {
            foreach (var b in go.GetComponentsInChildren<Behaviour>(true)) Refresh(b);
        }

        internal static void Refresh(Component c)
        {
            if (c is AudioSource a && a.enabled && a.gameObject.live) a.Awake();
            if (!(c is MonoBehaviour b)) return;
            bool live = !b.destroyed && b.gameObject.live;
            if (live && !b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
                live = !b.destroyed && b.gameObject.live;
            }
            if (!live) StopCoroutines(b);
            bool run = live && b.enabled;
            if (run == b.running) return;
            b.running = run;
            Call(b, run ? "OnEnable" : "OnDisable");
        }

        internal static Component NewComponent(Type type, GameObject go)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            if (c is MonoBehaviour b) behaviours.Add(b);
            return c;
        }

        // ---- coroutines

        internal static void Resume(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; return; }
            }
            catch (Exception e) { c.done = true; Report(e); return; }
            object y = c.routine.Current;
            if (y is IEnumerator nested) y = c.owner.StartCoroutine(nested);
            c.wait = y;
            c.readyFrame = Time.frameCount + 1;
            if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
        }

        static bool Ready(Coroutine c)
        {
            if (c.done || Time.frameCount < c.readyFrame) return false;
            switch (c.wait)
            {
                case WaitForEndOfFrame _: return false;
                case WaitForSeconds _: return Time.time >= c.resumeAt;
                case Coroutine n: return n.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        internal static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
                if (endOfFrame ? !c.done && c.wait is WaitForEndOfFrame : Ready(c)) Resume(c);
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutines(MonoBehaviour b)
        {
            foreach (var c in coroutines) if (c.owner == b) c.done = true;
        }

        // ---- frame phases

        internal static void ForEachRunning(Action<MonoBehaviour> action)
        {
            foreach (var b in behaviours.ToArray()) if (b.running && !b.destroyed) action(b);
        }

        internal static void Start(MonoBehaviour b)
        {
            if (b.started) return;
            b.started = true;
            if (Call(b, "Start") is IEnumerator e) b.StartCoroutine(e);
        }

        internal static void ProcessDestroys()
        {
            foreach (var d in delayedDestroys.ToArray())
                if (d.at <= Time.time) { delayedDestroys.Remove(d); Object.Destroy(d.obj); }
            while (destroyQueue.Count > 0)
            {
                var list = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in list) if (!o.destroyed) o.DestroyNow();
            }
        }

        internal static void DestroyTree(GameObject go)
        {
            foreach (var b in go.GetComponentsInChildren<MonoBehaviour>(true)) DestroyComponent(b);
            foreach (var t in go.GetComponentsInChildren<Transform>(true))
            {
                foreach (var c in t.gameObject.components) c.destroyed = true;
                t.gameObject.destroyed = true;
                objects.Remove(t.gameObject);
            }
            go.transform.Detach();
        }

        internal static void DestroyComponent(Component c)
        {
            // A Transform is skipped without a word here, where Unity logs an error and leaves it
            // in place.
            if (c is Transform || c.destroyed) return;
            if (c is MonoBehaviour b)
            {
                if (b.running) { b.running = false; Call(b, "OnDisable"); }
                StopCoroutines(b);
                if (b.awoken) Call(b, "OnDestroy");
                behaviours.Remove(b);
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
        }

        // ---- Instantiate

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, (Vector3, Quaternion)? place)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(source, map);
            foreach (var pair in map)
                if (pair.Key is Component from)
                    CopyFields(from, pair.Value, map, 0);
            root.name = source.name + "(Clone)";
            root.sceneData = SceneManager.active;
            if (parent != null)
            {
                root.transform.Attach(parent);
                if (worldPositionStays)
                {
                    root.transform.position = source.transform.position;
                    root.transform.rotation = source.transform.rotation;
                }
            }
            if (place.HasValue) root.transform.SetPositionAndRotation(place.Value.Item1, place.Value.Item2);
            Refresh(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, (SceneData)null) { layer = src.layer, tag = src.tag };
            if (!src.activeSelf) go.SetActive(false);
            map[src] = go;
            foreach (var c in src.components)
            {
                Component copy;
                if (c is Transform) copy = c is RectTransform ? go.AddComponent<RectTransform>() : go.transform;
                else copy = NewComponent(c.GetType(), go);
                map[c] = copy;
            }
            foreach (var child in src.transform.children) CloneTree(child.gameObject, map).transform.Attach(go.transform);
            return go;
        }

        // Unity's serialization rules: public or [SerializeField] fields, not static, readonly or [NonSerialized]
        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        yield return f;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in SerializedFields(from.GetType()))
                if (Copyable(f.FieldType)) f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
        }

        static bool Copyable(Type t)
        {
            if (t.IsArray) return Copyable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Copyable(t.GetGenericArguments()[0]);
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            return t.IsClass && t.IsSerializable && !t.IsGenericType && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case string _: return v;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                // A new empty event of the same type is made, so listeners set up on the original
                // do not carry over, unlike Unity, which copies persistent listeners to the clone.
                case UnityEventBase e: return Activator.CreateInstance(e.GetType(), true);
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    return arr;
                case IList l:
                    var list = (IList)Activator.CreateInstance(l.GetType());
                    foreach (var x in l) list.Add(CopyValue(x, map, depth));
                    return list;
            }
            var type = v.GetType();
            // Past depth 7 the original object is shared rather than copied, unlike Unity, whose
            // serialization depth limit is ten levels.
            if (type.IsPrimitive || type.IsEnum || depth > 7) return v;
            object copy = type.IsValueType ? v : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
