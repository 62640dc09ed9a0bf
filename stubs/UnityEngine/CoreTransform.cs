// Stand-in for the Unity engine (host): Transform and RectTransform (the hierarchy, local and world placement)
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class Transform : Component, IEnumerable {
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        internal Transform parentF;
        internal List<Transform> kids = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public Vector3 position {
            get => parentF == null ? lp : parentF.TransformPoint(lp);
            set => lp = parentF == null ? value : parentF.InverseTransformPoint(value);
        }
        public Quaternion rotation {
            get => parentF == null ? lr : parentF.rotation * lr;
            set => lr = parentF == null ? value : Quaternion.Inverse(parentF.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentF == null ? ls : Vector3.Scale(parentF.lossyScale, ls);
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p) {
            Vector3 q = lp + lr * Vector3.Scale(ls, p);
            return parentF == null ? q : parentF.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 p) {
            Vector3 q = Quaternion.Inverse(lr) * ((parentF == null ? p : parentF.InverseTransformPoint(p)) - lp);
            return new Vector3(q.x / ls.x, q.y / ls.y, q.z / ls.z);
        }
        public void Rotate(float x, float y, float z) => lr = lr * Quaternion.Euler(x, y, z);
        public void LookAt(Vector3 worldPosition) {
            Vector3 d = worldPosition - position;
            if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, Vector3.up);
        }

        public Transform parent { get => parentF; set => SetParent(value, true); }
        public Transform root => parentF == null ? this : parentF.root;
        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];
        public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays) {
            Vector3 wp = position, sc = lossyScale;
            Quaternion wr = rotation;
            parentF?.kids.Remove(this);
            parentF = p;
            p?.kids.Add(this);
            if (worldPositionStays) {
                position = wp;
                rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(sc.x / ps.x, sc.y / ps.y, sc.z / ps.z);
            }
            Life.RefreshTree(gameObject);
        }

        internal virtual void CopyFrom(Transform t) { lp = t.lp; lr = t.lr; ls = t.ls; }

        // AddComponent<RectTransform>(): a RectTransform takes this Transform's place.
        internal RectTransform ToRect() {
            RectTransform r = new RectTransform { gameObject = gameObject, parentF = parentF, kids = kids };
            r.CopyFrom(this);
            if (parentF != null) parentF.kids[parentF.kids.IndexOf(this)] = r;
            foreach (Transform k in kids) k.parentF = r;
            gameObject.comps[0] = r;
            destroyed = true;
            return r;
        }
    }

    public sealed class RectTransform : Transform {
        public Vector2 sizeDelta, anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// anchoredPosition here is just the x and y of localPosition, with no anchors or pivot
        /// taken into account, unlike Unity, where it is measured from the anchor reference point
        /// to the pivot.
        /// </summary>
        public Vector2 anchoredPosition { get => lp; set => lp = new Vector3(value.x, value.y, lp.z); }
        internal override void CopyFrom(Transform t) {
            base.CopyFrom(t);
            if (t is RectTransform r) { sizeDelta = r.sizeDelta; anchorMin = r.anchorMin; anchorMax = r.anchorMax; }
        }
    }
}
