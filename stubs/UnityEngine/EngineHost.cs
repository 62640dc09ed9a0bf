// Stand-in for the Unity engine (host): EngineHost, what runs the scripts (frames, scenes, prefabs, touches, focus, log)
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    public static class EngineHost {
        public static Action<string> Log = Console.WriteLine;
        public static readonly List<(Vector3 start, Vector3 end, Color color)> Lines = new List<(Vector3, Vector3, Color)>();
        static readonly List<double> lineEnds = new List<double>();
        internal static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        internal static Scene active;
        static (int index, AsyncOperation op)? pending;
        static bool loading;
        static double fixedLeft;

        // Destroys every object (no messages), forgets scenes, resets the clock, input, Random and the queues,
        // and reads the PlayerPrefs kept in prefsFolder.
        public static void Reset(string prefsFolder) {
            foreach (GameObject go in Life.objects.ToArray())
                if (go.transform.parentF == null) Life.Kill(go, false);
            Life.toStart.Clear();
            Life.coroutines.Clear();
            Life.invokes.Clear();
            Life.destroys.Clear();
            Life.inFrame = Life.building = loading = false;
            scenes.Clear();
            active = default;
            pending = null;
            Time.t = Time.ut = Time.rt = fixedLeft = 0;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            Time.deltaTime = Time.unscaledDeltaTime = 1f / 60f;
            Time.frameCount = 0;
            Input.list.Clear();
            Random.InitState(0);
            Lines.Clear();
            lineEnds.Clear();
            PlayerPrefs.Open(prefsFolder);
        }

        public static void RegisterScene(int buildIndex, string name, Action build) => scenes[buildIndex] = (name, build);

        // A prefab asset: no messages, no updates, not found, not unloaded; Object.Instantiate makes live clones of it.
        public static GameObject CreatePrefab(string name) => new GameObject(name) { prefab = true };

        internal static void LoadScene(int index, AsyncOperation op) {
            if (op != null || Life.inFrame || loading) pending = (index, op);
            else Load(index);
        }

        static void Load(int index) {
            if (!scenes.TryGetValue(index, out var s)) {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings");
                return;
            }
            loading = true;
            try {
                foreach (GameObject go in Life.objects.ToArray())
                    if (go.transform.parentF == null && !go.ddol && !go.prefab) Life.Kill(go, true);
                active = new Scene { buildIndex = index, name = s.name };
                Life.building = true;
                try { s.build(); } finally { Life.building = false; }
                Life.RefreshAll();
            } finally { loading = false; }
        }

        public static void Frame() {
            Life.inFrame = true;
            // Every frame advances exactly 1/60 s of unscaled time, unlike Unity, where deltaTime
            // is the measured length of the previous frame.
            float dt = 1f / 60f;
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.ut += dt;
            Time.rt += dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.t += Time.deltaTime;
            for (int i = Lines.Count - 1; i >= 0; i--)
                if (lineEnds[i] < Time.ut) { Lines.RemoveAt(i); lineEnds.RemoveAt(i); }
            Life.RunStarts();
            fixedLeft += Time.deltaTime;
            while (Time.fixedDeltaTime > 0 && fixedLeft >= Time.fixedDeltaTime - 1e-7) {
                float step = Time.fixedDeltaTime, keep = Time.deltaTime;
                fixedLeft -= step;
                Time.deltaTime = step;
                Life.Pass("FixedUpdate");
                PhysicsWorld.Step(step);
                Time.deltaTime = keep;
            }
            Life.RunStarts();
            Life.Pass("Update");
            Life.StepCoroutines();
            Life.Pass("LateUpdate");
            Life.RunInvokes();
            Life.RunDestroys();
            for (int i = Input.list.Count - 1; i >= 0; i--) {
                Touch t = Input.list[i];
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) { Input.list.RemoveAt(i); continue; }
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                Input.list[i] = t;
            }
            if (pending is var (index, op)) {
                pending = null;
                Load(index);
                Life.RunDestroys();
                if (op != null) op.isDone = true;
            }
            Life.inFrame = false;
        }

        // Debug.DrawLine: the line stays drawn for duration seconds (0: this frame only).
        internal static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) {
            Lines.Add((start, end, color));
            lineEnds.Add(Time.ut + duration);
        }

        public static void Frames(int n) {
            for (int i = 0; i < n; i++) Frame();
        }

        /// <summary>
        /// Only one finger is modelled: a new touch replaces any that exist and always has fingerId
        /// 0, unlike Unity's multi-touch input.
        /// </summary>
        public static void Touch(Vector2 screenPos) {
            Input.list.Clear();
            Input.list.Add(new Touch { fingerId = 0, position = screenPos, phase = TouchPhase.Began });
        }

        public static void MoveTouch(Vector2 screenPos) {
            if (Input.list.Count == 0) return;
            Touch t = Input.list[0];
            t.deltaPosition = screenPos - t.position;
            t.position = screenPos;
            if (t.phase != TouchPhase.Began) t.phase = TouchPhase.Moved;
            Input.list[0] = t;
        }

        public static void Release() {
            if (Input.list.Count == 0) return;
            Touch t = Input.list[0];
            t.phase = TouchPhase.Ended;
            t.deltaPosition = Vector2.zero;
            Input.list[0] = t;
        }

        public static void Focus(bool hasFocus) {
            foreach (MonoBehaviour b in Life.behaviours.ToArray())
                if (b.onEnabled && !b.destroyed) Life.Send(b, "OnApplicationFocus", hasFocus, true);
        }

        // The active components of a type (as FindObjectOfType sees them), for the host's "click Type.Method".
        public static List<T> FindAll<T>() => Life.FindAll(typeof(T)).Cast<T>().ToList();
    }
}
