// Stand-in for the Unity engine (host): Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject, TextAsset, Resources, SendMessage
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
    public class Object {
        internal bool destroyed;
        internal string nameF;

        /// <summary>
        /// Reading or setting the name of a destroyed object still works in this stub, whereas
        /// Unity throws MissingReferenceException.
        /// </summary>
        public virtual string name { get => nameF; set => nameF = value; }
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object o) => o is Object x ? this == x : o == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static T Instantiate<T>(T original) where T : Object => (T)Life.Clone(original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Life.Clone(original, parent, false, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Life.Clone(original, parent, worldPositionStays, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Life.Clone(original, null, false, (position, rotation));
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Life.Clone(original, parent, false, (position, rotation));

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) {
            if (IsNull(obj)) return;
            // Outside the frame passes, a zero delay destroys at once, like DestroyImmediate;
            // Unity's Destroy always waits until after the current Update loop.
            if (t > 0 || Life.inFrame) Life.destroys.Add((obj, Time.t + t));
            else Life.Kill(obj, true);
        }
        public static void DontDestroyOnLoad(Object target) {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.ddol = true;
        }
        public static Object FindObjectOfType(Type type) => Life.FindAll(type).FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => Life.FindAll(typeof(T)).Cast<T>().ToArray();
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> comps = new List<Component>();
        internal bool activeF = true, ddol, prefab;
        string tagF = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) {
            nameF = name;
            comps.Add(new Transform { gameObject = this });
            Life.objects.Add(this);
        }
        public GameObject(string name, params Type[] components) : this(name) {
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform => (Transform)comps[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here, and CompareTag just returns false for unknown
        /// ones; Unity reports an error for a tag that is not defined in the project.
        /// </summary>
        public string tag { get => tagF; set => tagF = value; }
        public bool CompareTag(string t) => tagF == t;
        public bool activeSelf => activeF;
        public bool activeInHierarchy => activeF && (transform.parentF == null || transform.parentF.gameObject.activeInHierarchy);
        internal bool Live => !destroyed && !transform.root.gameObject.prefab;

        public void SetActive(bool value) {
            if (activeF == value) return;
            activeF = value;
            Life.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type t) {
            if (t == typeof(Transform)) return transform;
            if (t == typeof(RectTransform)) return transform as RectTransform ?? transform.ToRect();
            Component c = Attach(t);
            Life.Refresh(c);
            return c;
        }
        internal Component Attach(Type t) {
            Component c = (Component)Activator.CreateInstance(t, true);
            c.gameObject = this;
            comps.Add(c);
            if (c is MonoBehaviour b) Life.behaviours.Add(b);
            return c;
        }

        public Component GetComponent(Type t) => comps.FirstOrDefault(c => t.IsInstanceOfType(c));
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => Tree(includeInactive).OfType<T>().FirstOrDefault();
        IEnumerable<Component> Tree(bool inactive) {
            if (!inactive && !activeInHierarchy) yield break;
            foreach (Component c in comps.ToArray()) yield return c;
            foreach (Transform k in transform.kids.ToArray())
                foreach (Component c in k.gameObject.Tree(inactive)) yield return c;
        }

        public static GameObject Find(string name) {
            foreach (GameObject go in Life.objects.ToArray())
                if (go.Live && go.activeInHierarchy && (go.nameF == name || name.Contains('/') && Path(go) == name.TrimStart('/'))) return go;
            return null;
        }
        static string Path(GameObject go) => go.transform.parentF == null ? go.nameF : Path(go.transform.parentF.gameObject) + "/" + go.nameF;

        public void SendMessage(string methodName, object value = null) {
            bool got = false;
            if (Live && activeInHierarchy)
                foreach (MonoBehaviour b in comps.OfType<MonoBehaviour>().ToArray())
                    got |= Life.Send(b, methodName, value, true);
            if (!got) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object {
        internal GameObject go;
        public GameObject gameObject { get => go; internal set => go = value; }
        public Transform transform => go.transform;
        public override string name { get => go.nameF; set => go.nameF = value; }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.CompareTag(t);
        public Component GetComponent(Type t) => go.GetComponent(t);
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);
    }

    public class Behaviour : Component {
        internal bool enabledF = true;
        public bool enabled { get => enabledF; set { if (enabledF == value) return; enabledF = value; Life.Refresh(this); } }
        public bool isActiveAndEnabled => enabledF && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started, onEnabled;

        public Coroutine StartCoroutine(IEnumerator routine) {
            if (!go.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = this, root = routine };
            c.stack.Push(routine);
            Life.coroutines.Add(c);
            c.Run();
            return c;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in Life.coroutines) if (c.owner == this && c.root == routine) c.done = true; }
        public void StopAllCoroutines() => Life.StopAll(this);

        public void Invoke(string methodName, float time) => Life.invokes.Add(new Life.Call { b = this, name = methodName, at = Time.t + time });
        public void CancelInvoke() => Life.invokes.RemoveAll(i => i.b == this);
        public void CancelInvoke(string methodName) => Life.invokes.RemoveAll(i => i.b == this && i.name == methodName);
        public bool IsInvoking() => Life.invokes.Any(i => i.b == this);
        public bool IsInvoking(string methodName) => Life.invokes.Any(i => i.b == this && i.name == methodName);
        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type) {
            ScriptableObject s = (ScriptableObject)Activator.CreateInstance(type, true);
            s.nameF = "";
            Life.Send(s, "Awake", null, false);
            Life.Send(s, "OnEnable", null, false);
            return s;
        }
    }

    public class TextAsset : Object {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public override string ToString() => text;
    }

    public static class Resources {
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type) {
            // This stub loads only TextAssets, read from a Resources folder beside the program,
            // and gives null for any other type; Unity's Resources.Load loads any asset type from
            // the build.
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            string dir = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", System.IO.Path.GetDirectoryName(path) ?? "");
            string name = System.IO.Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir, name + ".*").Where(f => System.IO.Path.GetFileNameWithoutExtension(f) == name).OrderBy(f => f).FirstOrDefault();
            return file == null ? null : new TextAsset(File.ReadAllText(file)) { nameF = name };
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction {
        internal float s;
        public WaitForSeconds(float seconds) { s = seconds; }
    }
    public class WaitForSecondsRealtime : YieldInstruction {
        internal float s;
        public WaitForSecondsRealtime(float time) { s = time; }
    }

    public sealed class Coroutine : YieldInstruction {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, real;
        internal double until;
        internal int frame;
        internal object wait;

        internal bool Ready => wait is Coroutine c ? c.done : wait is AsyncOperation op ? op.isDone
            : Time.frameCount > frame && (real ? Time.rt : Time.t) >= until - 1e-6;

        // Runs the routine up to its next wait.
        internal void Run() {
            wait = null;
            while (stack.Count > 0 && !done) {
                if (owner.destroyed) break;
                IEnumerator e = stack.Peek();
                bool more;
                try { more = e.MoveNext(); } catch (Exception x) { Debug.LogException(x); break; }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator n) { stack.Push(n); continue; }
                frame = Time.frameCount;
                real = y is WaitForSecondsRealtime;
                until = y is WaitForSeconds w ? Time.t + w.s : y is WaitForSecondsRealtime r ? Time.rt + r.s : 0;
                if (y is Coroutine || y is AsyncOperation) wait = y;
                return;
            }
            done = true;
        }
    }
}
