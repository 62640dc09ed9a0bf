// Stand-in for Unity's physics engine: one fixed step moves the bodies, then finds overlapping colliders,
// pushes moving bodies out of solid ones and sends OnTriggerEnter / OnCollisionEnter once per new contact.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    internal static class PhysicsWorld {
        // A collider in world space: an oriented box (centre, unit axes, half sizes) or a sphere.
        internal struct Shape {
            public Vector3 c;
            public Vector3[] ax;
            public float[] h;
            public float r;
            public bool sphere;
        }

        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static void Step(float dt) {
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>()) {
                // Integrate never reads rb.drag and keeps spin only about z, zeroing x and y
                // angular velocity on every step, unlike Unity, which damps velocity by drag and
                // turns bodies about all three axes.
                if (!rb.isKinematic && rb.gameObject.activeInHierarchy) Integrate(rb, dt);
            }
            List<Collider> cols = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>()) {
                if (c.enabled && c.gameObject.activeInHierarchy) cols.Add(c);
            }
            int n = cols.Count;
            Shape[] shapes = new Shape[n];
            Rigidbody[] bodies = new Rigidbody[n];
            for (int i = 0; i < n; i++) {
                shapes[i] = ShapeOf(cols[i]);
                bodies[i] = cols[i].attachedRigidbody;
            }
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < n; i++) {
                for (int j = i + 1; j < n; j++) {
                    Collider a = cols[i], b = cols[j];
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if (ra == null && rb == null || ra == rb) continue;
                    // No layer check is made, so colliders on layers that Unity's collision matrix
                    // or Physics.IgnoreLayerCollision would keep apart still meet here.
                    if (!a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy || !a.enabled || !b.enabled) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool dynA = ra != null && !ra.isKinematic, dynB = rb != null && !rb.isKinematic;
                    if (!trigger && !dynA && !dynB) continue;
                    Vector3 normal;
                    float depth;
                    if (!Overlap(shapes[i], shapes[j], Free(dynA ? ra : dynB ? rb : null), out normal, out depth)) continue;
                    now.Add((a, b));
                    now.Add((b, a));
                    bool fresh = !touching.Contains((a, b));
                    if (trigger) {
                        if (fresh) {
                            Send(a, ra, "OnTriggerEnter", b);
                            Send(b, rb, "OnTriggerEnter", a);
                        }
                        continue;
                    }
                    Vector3 va = dynA ? ra.velocity : Vector3.zero, vb = dynB ? rb.velocity : Vector3.zero;
                    float share = dynA && dynB ? 0.5f : 1f;
                    if (dynA) shapes[i].c += Push(ra, normal * (depth * share));
                    if (dynB) shapes[j].c += Push(rb, normal * (-depth * share));
                    // Closing speed along the normal is removed outright and tangential speed is
                    // left alone: a fully inelastic, frictionless contact, unlike Unity, which
                    // applies the colliders' physics material bounciness and friction.
                    float closing = Vector3.Dot(va - vb, normal);
                    if (closing < 0f) {
                        if (dynA && dynB) {
                            float k = closing / (1f / ra.mass + 1f / rb.mass);
                            ra.velocity -= normal * (k / ra.mass);
                            rb.velocity += normal * (k / rb.mass);
                        } else if (dynA) {
                            ra.velocity -= normal * Vector3.Dot(ra.velocity, normal);
                        } else {
                            rb.velocity -= normal * Vector3.Dot(rb.velocity, normal);
                        }
                    }
                    if (fresh) {
                        Send(a, ra, "OnCollisionEnter", new Collision { collider = b, rigidbody = rb, relativeVelocity = va - vb });
                        Send(b, rb, "OnCollisionEnter", new Collision { collider = a, rigidbody = ra, relativeVelocity = vb - va });
                    }
                }
            }
            // Only Enter messages come from this step; pairs that stay in contact or part send
            // nothing, unlike Unity, which also sends OnTriggerStay, OnTriggerExit,
            // OnCollisionStay and OnCollisionExit.
            touching = now;
        }

        static void Integrate(Rigidbody rb, float dt) {
            Transform t = rb.transform;
            RigidbodyConstraints k = rb.constraints;
            Vector3 v = rb.velocity;
            if (rb.useGravity) v += Physics.gravity * dt;
            if ((k & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((k & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((k & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            rb.velocity = v;
            Vector3 w = rb.angularVelocity;
            w.x = w.y = 0f;
            w.z = (k & RigidbodyConstraints.FreezeRotationZ) != 0 ? 0f
                : Mathf.Clamp(w.z * Mathf.Clamp01(1f - rb.angularDrag * dt), -rb.maxAngularVelocity, rb.maxAngularVelocity);
            rb.angularVelocity = w;
            Vector3 com = rb.worldCenterOfMass;
            Quaternion turn = Quaternion.Euler(0f, 0f, w.z * dt * Mathf.Rad2Deg);
            t.position = com + v * dt + turn * (t.position - com);
            t.rotation = turn * t.rotation;
        }

        static Vector3 Free(Rigidbody rb) {
            RigidbodyConstraints k = rb == null ? RigidbodyConstraints.None : rb.constraints;
            return new Vector3((k & RigidbodyConstraints.FreezePositionX) != 0 ? 0f : 1f,
                (k & RigidbodyConstraints.FreezePositionY) != 0 ? 0f : 1f, (k & RigidbodyConstraints.FreezePositionZ) != 0 ? 0f : 1f);
        }

        // Moves the body by the push, less the axes it is frozen on; returns the move made.
        static Vector3 Push(Rigidbody rb, Vector3 d) {
            RigidbodyConstraints k = rb.constraints;
            if ((k & RigidbodyConstraints.FreezePositionX) != 0) d.x = 0f;
            if ((k & RigidbodyConstraints.FreezePositionY) != 0) d.y = 0f;
            if ((k & RigidbodyConstraints.FreezePositionZ) != 0) d.z = 0f;
            rb.transform.position += d;
            return d;
        }

        internal static Shape ShapeOf(Collider col) {
            Transform t = col.transform;
            Vector3 s = t.lossyScale;
            Quaternion q = t.rotation;
            Shape sh = new Shape();
            SphereCollider sc = col as SphereCollider;
            if (sc != null) {
                sh.sphere = true;
                sh.c = t.TransformPoint(sc.center);
                sh.r = sc.radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return sh;
            }
            BoxCollider bc = col as BoxCollider;
            // Any collider that is neither a SphereCollider nor a BoxCollider is treated as a unit
            // box at its transform, unlike Unity, which uses a capsule's or mesh's own shape.
            Vector3 size = bc != null ? bc.size : Vector3.one;
            sh.c = t.TransformPoint(bc != null ? bc.center : Vector3.zero);
            sh.ax = new Vector3[] { q * Vector3.right, q * Vector3.up, q * Vector3.forward };
            sh.h = new float[] { Mathf.Abs(size.x * s.x) / 2f, Mathf.Abs(size.y * s.y) / 2f, Mathf.Abs(size.z * s.z) / 2f };
            return sh;
        }

        // True when the shapes overlap; normal (unit, from b towards a) and depth tell how to part them.
        // Axes a pushed body is frozen on are not used to part it (free has 0 there).
        static bool Overlap(Shape a, Shape b, Vector3 free, out Vector3 normal, out float depth) {
            if (a.sphere && b.sphere) {
                Vector3 d = a.c - b.c;
                float m = d.magnitude;
                depth = a.r + b.r - m;
                normal = m > 1e-6f ? d / m : Vector3.up;
                return depth > 0f;
            }
            if (a.sphere || b.sphere) {
                bool flip = b.sphere;
                Shape s = flip ? b : a, box = flip ? a : b;
                bool hit = SphereBox(s, box, out normal, out depth);
                if (flip) normal = -normal;
                return hit;
            }
            return BoxBox(a, b, free, out normal, out depth);
        }

        static bool SphereBox(Shape s, Shape box, out Vector3 normal, out float depth) {
            Vector3 d = s.c - box.c, closest = box.c;
            float[] local = new float[3];
            for (int i = 0; i < 3; i++) {
                local[i] = Vector3.Dot(d, box.ax[i]);
                closest += box.ax[i] * Mathf.Clamp(local[i], -box.h[i], box.h[i]);
            }
            Vector3 off = s.c - closest;
            float m = off.magnitude;
            if (m > 1e-6f) {
                normal = off / m;
                depth = s.r - m;
                return depth > 0f;
            }
            int best = 0;
            for (int i = 1; i < 3; i++) {
                if (box.h[i] - Mathf.Abs(local[i]) < box.h[best] - Mathf.Abs(local[best])) best = i;
            }
            normal = box.ax[best] * (local[best] < 0f ? -1f : 1f);
            depth = s.r + box.h[best] - Mathf.Abs(local[best]);
            return true;
        }

        // Separating axes: the six face axes part the boxes along the least overlap; the nine edge axes only separate.
        static bool BoxBox(Shape a, Shape b, Vector3 free, out Vector3 normal, out float depth) {
            normal = Vector3.up;
            depth = float.MaxValue;
            bool any = false;
            Vector3 d = a.c - b.c;
            for (int i = 0; i < 15; i++) {
                Vector3 axis = i < 3 ? a.ax[i] : i < 6 ? b.ax[i - 3] : Vector3.Cross(a.ax[(i - 6) / 3], b.ax[(i - 6) % 3]);
                float len = axis.magnitude;
                if (len < 1e-4f) continue;
                axis /= len;
                float ra = 0f, rb = 0f;
                for (int k = 0; k < 3; k++) {
                    ra += a.h[k] * Mathf.Abs(Vector3.Dot(a.ax[k], axis));
                    rb += b.h[k] * Mathf.Abs(Vector3.Dot(b.ax[k], axis));
                }
                float dist = Vector3.Dot(d, axis);
                float over = ra + rb - Mathf.Abs(dist);
                if (over <= 0f) return false;
                if (i < 6 && over < depth && Vector3.Scale(axis, free).magnitude > 0.5f) {
                    depth = over;
                    normal = dist < 0f ? -axis : axis;
                    any = true;
                }
            }
            if (!any) depth = 0f;
            return true;
        }

        // The message goes to every MonoBehaviour (enabled or not, as in Unity) of the collider's object and
        // of its rigidbody's object; a handler that returns IEnumerator runs as a coroutine.
        static void Send(Collider col, Rigidbody rb, string message, object arg) {
            SendTo(col.gameObject, message, arg);
            if (rb != null && rb.gameObject != col.gameObject) SendTo(rb.gameObject, message, arg);
        }

        static void SendTo(GameObject go, string message, object arg) {
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) {
                if (mb == null) continue;
                MethodInfo m = Handler(mb.GetType(), message, arg is Collision ? typeof(Collision) : typeof(Collider));
                if (m == null) continue;
                object[] args = m.GetParameters().Length == 0 ? null : new object[] { arg };
                object r = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
                if (r is IEnumerator e) mb.StartCoroutine(e);
            }
        }

        static MethodInfo Handler(Type type, string message, Type arg) {
            MethodInfo found;
            if (methods.TryGetValue((type, message), out found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType) {
                foreach (MethodInfo m in t.GetMethods(flags)) {
                    ParameterInfo[] ps = m.GetParameters();
                    if (m.Name == message && (ps.Length == 0 || ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(arg))) {
                        found = m;
                        break;
                    }
                }
            }
            methods[(type, message)] = found;
            return found;
        }
    }
}
