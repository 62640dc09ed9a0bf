// Stand-in for Unity's rendering types: materials, textures, sprites, meshes, renderers and cameras hold values, no pixels.
using System.Collections.Generic;

namespace UnityEngine {
    public class Shader : Object {
        /// <summary>
        /// Gives a new Shader for any name, unlike Unity, which returns null when no shader by that
        /// name exists.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Texture : Object {
        public int width, height;
    }

    public class Texture2D : Texture {
        public Texture2D(int width, int height) {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot argument is dropped, unlike Unity, whose sprite keeps it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) {
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public class Mesh : Object {
    }

    // Named properties kept as values; color is "_Color", mainTexture is "_MainTex".
    public class Material : Object {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source) {
            shader = source.shader;
            name = source.name;
            props = new Dictionary<string, object>(source.props);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetColor(string name, Color value) { props[name] = value; }
        public Color GetColor(string name) { return props.TryGetValue(name, out object v) ? (Color)v : Color.white; }
        public void SetFloat(string name, float value) { props[name] = value; }
        public float GetFloat(string name) { return props.TryGetValue(name, out object v) ? (float)v : 0f; }
        public void SetTexture(string name, Texture value) { props[name] = value; }
        public Texture GetTexture(string name) { return props.TryGetValue(name, out object v) ? (Texture)v : null; }
    }

    public class MeshFilter : Component {
        public Mesh sharedMesh;
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    // material: the renderer's own copy of the shared material, made on first read (as Unity does).
    public class Renderer : Component {
        bool on = true, own;
        Material shared;

        public bool enabled { get { return on; } set { on = value; } }
        public Material sharedMaterial { get { return shared; } set { shared = value; own = false; } }

        public Material material {
            get {
                if (!own && shared != null) {
                    shared = new Material(shared) { name = shared.name + " (Instance)" };
                    own = true;
                }
                return shared;
            }
            set { shared = value; own = true; }
        }
    }

    public class MeshRenderer : Renderer {
    }

    public class SpriteRenderer : Renderer {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Camera : Behaviour {
        float? fixedAspect;
        public float fieldOfView = 60f;
        public bool orthographic;

        public float aspect {
            get { return fixedAspect ?? (float)Screen.width / Screen.height; }
            set { fixedAspect = value; }
        }

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main {
            get {
                foreach (Camera c in FindObjectsOfType<Camera>()) {
                    if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
                }
                return null;
            }
        }
    }

    public static class Gizmos {
        public static Color color = Color.white;
        /// <summary>
        /// Draws nothing, unlike Unity, which draws gizmos in the Scene view.
        /// </summary>
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
