// Stand-in for Unity's physics components: Rigidbody, colliders, Collision, Physics.gravity (the step is in PhysicsWorld.cs).
using System;

namespace UnityEngine {
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    [Flags]
    public enum RigidbodyConstraints {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16,
        FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public static class Physics {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
    }

    public struct Bounds {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
        public bool Contains(Vector3 p) {
            Vector3 a = min, b = max;
            return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z;
        }
    }

    public class Rigidbody : Component {
        public Vector3 velocity, angularVelocity, centerOfMass;
        public float mass = 1f, angularDrag = 0.05f, maxAngularVelocity = 7f;
        public bool useGravity = true, isKinematic;
        public RigidbodyConstraints constraints;

        public Vector3 worldCenterOfMass { get { return transform.position + transform.rotation * centerOfMass; } }

        // Velocity change that a force in this mode gives (forces act over one fixed step).
        Vector3 Change(Vector3 f, ForceMode mode, float m) {
            switch (mode) {
                case ForceMode.Force: return f * (Time.fixedDeltaTime / m);
                case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
                case ForceMode.Impulse: return f / m;
                default: return f;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) {
            // Velocity changes at once, unlike Unity, which applies added forces during the next
            // physics step, so velocity read straight after AddForce is still unchanged there.
            if (!isKinematic) velocity += Change(force, mode, mass);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) {
            // Only the z part of the torque is used, against a single moment about z, unlike
            // Unity, which turns the body about all three axes through its inertia tensor.
            if (!isKinematic) angularVelocity.z += Change(torque, mode, Inertia()).z;
        }

        // The force pushes the body and turns it about z by the torque (pos - centre of mass) x force.
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        /// <summary>
        /// The transform jumps at once, unlike Unity, where MovePosition takes effect during the
        /// next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }

        // Moment of inertia about z, from the first collider on the body's object (a unit box if none).
        internal float Inertia() {
            Vector3 s = transform.lossyScale;
            BoxCollider box = GetComponent<BoxCollider>();
            if (box != null) {
                float w = box.size.x * s.x, h = box.size.y * s.y;
                return mass * (w * w + h * h) / 12f;
            }
            SphereCollider sphere = GetComponent<SphereCollider>();
            if (sphere != null) {
                float r = sphere.radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
                return 0.4f * mass * r * r;
            }
            return mass / 6f;
        }
    }

    public class Collider : Component {
        bool on = true;
        public bool isTrigger;
        public bool enabled { get { return on; } set { on = value; } }

        public Rigidbody attachedRigidbody {
            get {
                for (Transform t = transform; t != null; t = t.parent) {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        public Bounds bounds {
            get {
                PhysicsWorld.Shape s = PhysicsWorld.ShapeOf(this);
                if (s.sphere) return new Bounds(s.c, Vector3.one * (2f * s.r));
                Vector3 e = Vector3.zero;
                for (int i = 0; i < 3; i++) {
                    Vector3 a = s.ax[i] * s.h[i];
                    e += new Vector3(Mathf.Abs(a.x), Mathf.Abs(a.y), Mathf.Abs(a.z));
                }
                return new Bounds(s.c, e * 2f);
            }
        }
    }

    public class BoxCollider : Collider {
        public Vector3 center, size = Vector3.one;
    }

    public class SphereCollider : Collider {
        public Vector3 center;
        public float radius = 0.5f;
    }

    public class Collision {
        public Collider collider;
        public Rigidbody rigidbody;
        public Vector3 relativeVelocity;
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }
}
