// Stand-in for the Unity engine (host): life cycle messages, coroutine/Invoke/Destroy queues, Instantiate's cloning
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
    internal static class Life {
        internal class Call { internal MonoBehaviour b; internal string name; internal double at; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> toStart = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Call> invokes = new List<Call>();
        internal static readonly List<(Object o, double at)> destroys = new List<(Object, double)>();
        internal static bool inFrame, building;
        static int hold;
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static MethodInfo Method(Type t, string name, int argc) {
            if (!methods.TryGetValue((t, name, argc), out MethodInfo m)) {
                for (Type s = t; s != null && m == null; s = s.BaseType)
                    m = s.GetMethods(All).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc);
                methods[(t, name, argc)] = m;
            }
            return m;
        }

        // Calls target.name() or target.name(arg) (private too); a returned IEnumerator runs as a coroutine.
        internal static bool Send(object target, string name, object arg, bool withArg) {
            MethodInfo m = withArg ? Method(target.GetType(), name, 1) : null;
            object[] args = m != null ? new[] { arg } : null;
            if (m == null) m = Method(target.GetType(), name, 0);
            if (m == null) return false;
            try {
                object r = m.Invoke(target, args);
                if (r is IEnumerator e && target is MonoBehaviour b) b.StartCoroutine(e);
            } catch (Exception x) { Debug.LogException(x is TargetInvocationException ? x.InnerException : x); }
            return true;
        }

        internal static void Refresh(Component c) {
            if (!(c is MonoBehaviour b) || building || hold > 0 || b.destroyed || !b.go.Live) return;
            bool act = b.go.activeInHierarchy;
            if (act && !b.awoken) {
                b.awoken = true;
                Send(b, "Awake", null, false);
                if (b.destroyed) return;
            }
            bool want = act && b.awoken && b.enabledF;
            if (want == b.onEnabled) return;
            b.onEnabled = want;
            if (want) {
                if (!b.started) toStart.Add(b);
                Send(b, "OnEnable", null, false);
            } else {
                if (!act) StopAll(b);
                Send(b, "OnDisable", null, false);
            }
        }

        internal static void RefreshTree(GameObject go) {
            foreach (Component c in go.comps.ToArray()) Refresh(c);
            foreach (Transform k in go.transform.kids.ToArray()) RefreshTree(k.gameObject);
        }

        internal static void RefreshAll() {
            foreach (GameObject go in objects.ToArray())
                foreach (Component c in go.comps.ToArray()) Refresh(c);
        }

        internal static void StopAll(MonoBehaviour b) { foreach (Coroutine c in coroutines) if (c.owner == b) c.done = true; }

        internal static IEnumerable<Component> FindAll(Type t) =>
            objects.ToArray().Where(g => g.Live && g.activeInHierarchy).SelectMany(g => g.comps.ToArray()).Where(t.IsInstanceOfType);

        /// <summary>
        /// A Transform passed on its own goes through none of the branches, so nothing happens and
        /// nothing is logged; Unity refuses to destroy a Transform and logs an error.
        /// </summary>
        internal static void Kill(Object o, bool messages) {
            if (o.destroyed) return;
            if (o is GameObject go) {
                List<GameObject> tree = new List<GameObject>();
                Collect(go, tree);
                if (messages && go.Live)
                    foreach (MonoBehaviour b in tree.SelectMany(g => g.comps).OfType<MonoBehaviour>().ToArray()) Bye(b);
                go.transform.parentF?.kids.Remove(go.transform);
                foreach (GameObject g in tree) {
                    g.destroyed = true;
                    objects.Remove(g);
                    foreach (Component c in g.comps) Gone(c);
                }
            } else if (o is Component c && !(c is Transform)) {
                if (messages && c is MonoBehaviour b && c.go.Live) Bye(b);
                c.go.comps.Remove(c);
                Gone(c);
            } else if (!(o is Component)) {
                o.destroyed = true;
            }
        }
        static void Collect(GameObject go, List<GameObject> tree) {
            tree.Add(go);
            foreach (Transform k in go.transform.kids) Collect(k.gameObject, tree);
        }
        static void Bye(MonoBehaviour b) {
            if (b.destroyed) return;
            if (b.onEnabled) { b.onEnabled = false; Send(b, "OnDisable", null, false); }
            if (b.awoken) Send(b, "OnDestroy", null, false);
        }
        static void Gone(Component c) {
            c.destroyed = true;
            if (c is MonoBehaviour b) { behaviours.Remove(b); StopAll(b); invokes.RemoveAll(i => i.b == b); }
        }

        // ---- the frame's passes ----
        internal static void RunStarts() {
            while (toStart.Count > 0) {
                MonoBehaviour[] now = toStart.ToArray();
                toStart.Clear();
                foreach (MonoBehaviour b in now)
                    if (!b.started && b.onEnabled && !b.destroyed) { b.started = true; Send(b, "Start", null, false); }
            }
        }

        internal static void Pass(string message) {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.onEnabled && b.started && !b.destroyed) Send(b, message, null, false);
        }

        internal static void StepCoroutines() {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && !c.owner.destroyed && c.Ready) c.Run();
            coroutines.RemoveAll(c => c.done || c.owner.destroyed);
        }

        internal static void RunInvokes() {
            foreach (Call i in invokes.ToArray()) {
                if (i.at > Time.t + 1e-6 || !invokes.Contains(i)) continue;
                invokes.Remove(i);
                if (!i.b.destroyed) Send(i.b, i.name, null, false);
            }
        }

        internal static void RunDestroys() {
            foreach (var d in destroys.ToArray())
                if (d.at <= Time.t + 1e-6) { destroys.Remove(d); Kill(d.o, true); }
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Transform parent, bool stays, (Vector3 p, Quaternion r)? pose) {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                Copy(original, copy, map, 0);
                copy.nameF = original.name + "(Clone)";
                return copy;
            }
            Vector3 wp = src.transform.position;
            Quaternion wr = src.transform.rotation;
            hold++;
            GameObject root;
            try {
                root = Tree(src, map);
                root.nameF = src.nameF + "(Clone)";
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component c && !(c is Transform)) Copy(c, pair.Value, map, 0);
                Transform t = root.transform;
                if (parent != null) t.SetParent(parent, false);
                if (pose.HasValue) { t.position = pose.Value.p; t.rotation = pose.Value.r; }
                else if (parent == null || stays) { t.position = wp; t.rotation = wr; }
            } finally { hold--; }
            RefreshTree(root);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject Tree(GameObject src, Dictionary<object, object> map) {
            GameObject go = new GameObject(src.nameF) { activeF = src.activeF, tag = src.tag };
            map[src] = go;
            for (int i = 0; i < src.comps.Count; i++) {
                Component s = src.comps[i];
                Component c = i == 0 ? (s is RectTransform ? go.transform.ToRect() : go.transform) : go.Attach(s.GetType());
                if (s is Behaviour sb) ((Behaviour)c).enabledF = sb.enabledF;
                map[s] = c;
            }
            go.transform.CopyFrom(src.transform);
            foreach (Transform k in src.transform.kids) {
                Transform kt = Tree(k.gameObject, map).transform;
                kt.parentF = go.transform;
                go.transform.kids.Add(kt);
            }
            return go;
        }

        static readonly Type[] Bases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(ScriptableObject) };

        // Copies the serialized fields from a to b (for the engine's own types: all fields but [NonSerialized] ones).
        static void Copy(object a, object b, Dictionary<object, object> map, int depth) {
            for (Type t = a.GetType(); t != null && t != typeof(object); t = t.BaseType) {
                if (Bases.Contains(t)) continue;
                bool engine = Engine(t);
                foreach (FieldInfo f in t.GetFields(All)) {
                    if (engine ? f.IsNotSerialized : f.IsInitOnly || !(f.IsPublic && !f.IsNotSerialized || f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType))
                        continue;
                    f.SetValue(b, Value(f.GetValue(a), map, depth));
                }
            }
        }

        static bool Engine(Type t) => t.Namespace != null && t.Namespace.StartsWith("UnityEngine");

        static bool Serializable(Type t) {
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || Engine(t)
                || t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t);
        }

        static object Value(object v, Dictionary<object, object> map, int depth) {
            // A null field of a serializable class stays null in the copy here; Unity's serializer
            // does not keep null for such classes and gives the copy a new default instance.
            if (v == null) return null;
            if (v is Object || v is Delegate d && d.Target is Object) {
                if (v is Object) return map.TryGetValue(v, out object r) ? r : v;
                Delegate dl = (Delegate)v;
                return map.TryGetValue(dl.Target, out object nt) ? Delegate.CreateDelegate(dl.GetType(), nt, dl.Method) : v;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate || depth > 10) return v;
            if (v is Array a) {
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Value(a.GetValue(i), map, depth + 1), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v) n.Add(Value(x, map, depth + 1));
                return n;
            }
            if (t.IsValueType && Engine(t)) return v;
            if (!Engine(t) && !t.IsSerializable) return v;
            object c = t.IsValueType ? v : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            Copy(v, c, map, depth + 1);
            return c;
        }
    }
}
