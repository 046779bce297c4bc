// Stand-in for Unity's Transform and RectTransform: the object hierarchy and its 3D / UI-rectangle geometry.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the hierarchy as parent links plus ordered child lists, and stores only local
    /// position, rotation and scale. Every world value is recomputed from the parent chain on each
    /// read. A RectTransform derives its rect and localPosition from its parent's rect whenever
    /// they are read.
    /// </summary>
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTr;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lpos;
        internal Quaternion lrot = Quaternion.identity;
        internal Vector3 lscale = Vector3.one;

        internal Transform() { }

        public bool hasChanged { get; set; }
        public Transform parent { get => parentTr; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTr || destroyed) return;
            for (var t = p; t != null; t = t.parentTr) if (t == this) { Debug.LogError("Cannot make a transform its own child"); return; }
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            var oldRoot = root.go;
            var old = parentTr;
            old?.children.RemoveAll(t => ReferenceEquals(t, this));
            parentTr = p;
            p?.children.Add(this);
            if (p == null) { go.sceneHandle = oldRoot.sceneHandle; go.dontDestroy = oldRoot.dontDestroy; go.isAsset = oldRoot.isAsset; }
            if (worldPositionStays)
            {
                rotation = wr; position = wp;
                var ps = p == null ? Vector3.one : p.lossyScale;
                lscale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            hasChanged = true;
            Life.Broadcast(go, "OnTransformParentChanged");
            if (old != null) Life.SendAll(old.go, "OnTransformChildrenChanged");
            if (p != null) Life.SendAll(p.go, "OnTransformChildrenChanged");
            Life.RefreshTree(go);
        }
        static float Div(float a, float b) => b == 0 ? a : a / b;

        public virtual Vector3 localPosition { get => lpos; set { lpos = value; hasChanged = true; } }
        public Quaternion localRotation { get => lrot; set { lrot = value; hasChanged = true; } }
        public Vector3 localScale { get => lscale; set { lscale = value; hasChanged = true; } }
        public Vector3 localEulerAngles { get => lrot.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => parentTr == null ? localPosition : parentTr.TransformPoint(localPosition);
            set => localPosition = parentTr == null ? value : parentTr.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentTr == null ? lrot : parentTr.rotation * lrot;
            set => localRotation = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentTr == null ? lscale : Vector3.Scale(parentTr.lossyScale, lscale);
        public Vector3 up { get => rotation * Vector3.up; set => rotation = FromTo(Vector3.up, value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = FromTo(Vector3.right, value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        static Quaternion FromTo(Vector3 a, Vector3 b)
        {
            var axis = Vector3.Cross(a, b);
            return axis.sqrMagnitude < 1e-12f ? (Vector3.Dot(a, b) >= 0 ? Quaternion.identity : Quaternion.AngleAxis(180, Math.Abs(a.x) < 0.9f ? Vector3.right : Vector3.up)) : Quaternion.AngleAxis(Vector3.Angle(a, b), axis);
        }

        public Vector3 TransformPoint(Vector3 p) => rotation * Vector3.Scale(lossyScale, p) + position;
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(rotation) * (p - position); var s = lossyScale;
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public Vector3 TransformVector(Vector3 v) => rotation * Vector3.Scale(lossyScale, v);

        public void Translate(Vector3 t, Space relativeTo = Space.Self) => position += relativeTo == Space.World ? t : TransformDirection(t);
        public void Translate(float x, float y, float z, Space relativeTo = Space.Self) => Translate(new Vector3(x, y, z), relativeTo);
        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = lrot * q;
            else rotation = q * rotation;
        }
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) => Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) localRotation = lrot * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var d = worldPosition - position;
            if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
        }
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);

        public Transform root { get { var t = this; while (t.parentTr != null) t = t.parentTr; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in t.children) if (c.go.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public Transform FindChild(string n) => Find(n);
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentTr) if (t == p) return true; return false; }
        public int GetSiblingIndex() => parentTr == null ? Life.RootIndex(this) : parentTr.children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            // A root transform keeps its place here, while Unity reorders root objects in the
            // scene hierarchy.
            if (parentTr == null) return;
            var l = parentTr.children; l.RemoveAll(t => ReferenceEquals(t, this));
            l.Insert(Math.Max(0, Math.Min(index, l.Count)), this);
            Life.SendAll(parentTr.go, "OnTransformChildrenChanged");
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void DetachChildren() { foreach (var c in children.ToArray()) c.SetParent(null, true); }
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        internal virtual void CopyFrom(Transform o) { lpos = o.lpos; lrot = o.lrot; lscale = o.lscale; }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public enum Edge { Left, Right, Top, Bottom }

        Vector2 ap, aMin = new Vector2(0.5f, 0.5f), aMax = new Vector2(0.5f, 0.5f), piv = new Vector2(0.5f, 0.5f), sd = new Vector2(100, 100);

        /// <summary>
        /// Never raised in this stub, unlike Unity, which raises it when driven properties must be
        /// reapplied.
        /// </summary>
        public static event Action<RectTransform> reapplyDrivenProperties;

        public Vector2 anchoredPosition { get => ap; set { ap = value; hasChanged = true; } }
        public Vector3 anchoredPosition3D { get => new Vector3(ap.x, ap.y, lpos.z); set { ap = value; lpos.z = value.z; hasChanged = true; } }
        public Vector2 anchorMin { get => aMin; set => Dim(() => aMin = value); }
        public Vector2 anchorMax { get => aMax; set => Dim(() => aMax = value); }
        public Vector2 pivot { get => piv; set => Dim(() => piv = value); }
        public Vector2 sizeDelta { get => sd; set => Dim(() => sd = value); }

        void Dim(Action change)
        {
            var before = rect;
            change();
            hasChanged = true;
            if (rect != before) Life.DimensionsChanged(this);
        }

        Vector2 ParentSize => parentTr is RectTransform p ? p.rect.size : Vector2.zero;
        Vector2 AnchorRef
        {
            get
            {
                if (!(parentTr is RectTransform p)) return Vector2.zero;
                var pr = p.rect;
                return pr.position + Vector2.Scale(pr.size, aMin + Vector2.Scale(aMax - aMin, piv));
            }
        }
        public override Vector3 localPosition
        {
            get { var r = AnchorRef; return new Vector3(r.x + ap.x, r.y + ap.y, lpos.z); }
            set { var r = AnchorRef; ap = new Vector2(value.x - r.x, value.y - r.y); lpos.z = value.z; hasChanged = true; }
        }
        public Rect rect
        {
            get
            {
                var size = sd + Vector2.Scale(ParentSize, aMax - aMin);
                return new Rect(-piv.x * size.x, -piv.y * size.y, size.x, size.y);
            }
        }
        public Vector2 offsetMin
        {
            get => ap - Vector2.Scale(sd, piv);
            set { var o = value - offsetMin; Dim(() => { sd -= o; ap += Vector2.Scale(o, Vector2.one - piv); }); }
        }
        public Vector2 offsetMax
        {
            get => ap + Vector2.Scale(sd, Vector2.one - piv);
            set { var o = value - offsetMax; Dim(() => { sd += o; ap += Vector2.Scale(o, piv); }); }
        }
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis; var s = sd;
            s[i] = size - ParentSize[i] * (aMax[i] - aMin[i]);
            sizeDelta = s;
        }
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int i = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            Dim(() =>
            {
                aMin[i] = aMax[i] = end ? 1 : 0;
                sd[i] = size;
                ap[i] = end ? -inset - size * (1 - piv[i]) : inset + size * piv[i];
            });
        }
        public void GetLocalCorners(Vector3[] c)
        {
            var r = rect;
            c[0] = new Vector3(r.xMin, r.yMin); c[1] = new Vector3(r.xMin, r.yMax);
            c[2] = new Vector3(r.xMax, r.yMax); c[3] = new Vector3(r.xMax, r.yMin);
        }
        public void GetWorldCorners(Vector3[] c) { GetLocalCorners(c); for (int i = 0; i < 4; i++) c[i] = TransformPoint(c[i]); }
        /// <summary>
        /// Empty, since rect and localPosition are computed whenever read; in Unity this forces
        /// pending rect values to update at once.
        /// </summary>
        public void ForceUpdateRectTransforms() { }

        internal override void CopyFrom(Transform o)
        {
            base.CopyFrom(o);
            if (o is RectTransform r) { ap = r.ap; aMin = r.aMin; aMax = r.aMax; piv = r.piv; sd = r.sd; }
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// The camera is ignored and the screen point is taken as a world point at the rectangle's
        /// depth, so the result is always true; Unity casts a ray through cam when one is given and
        /// returns false if it misses the rectangle's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            return true;
        }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam = null)
        {
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var p);
            return rect.rect.Contains(p);
        }
    }
}
