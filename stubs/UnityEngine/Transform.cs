// Part of the engine stand-in (stubs/UnityEngine): Transform and RectTransform, the hierarchy with stored positions and sizes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Transform : Component, IEnumerable
    {
        Transform _parent;
        internal List<Transform> _children = new List<Transform>();
        internal Vector3 _localPosition;
        internal Quaternion _localRotation = new Quaternion(0, 0, 0, 1);
        internal Vector3 _localScale = new Vector3(1, 1, 1);

        internal List<Transform> childList() { return new List<Transform>(_children); }

        public Transform parent { get { return _parent; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
        public int childCount { get { return _children.Count; } }
        public Transform GetChild(int index) { return _children[index]; }
        public IEnumerator GetEnumerator() { return childList().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent) return;
            for (Transform t = p; t != null; t = t._parent) if (t == this) return;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            bool wasLive = gameObject.live;
            _parent?._children.Remove(this);
            _parent = p;
            p?._children.Add(this);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p == null ? new Vector3(1, 1, 1) : p.lossyScale;
                _localScale = new Vector3(div(scale.x, ps.x), div(scale.y, ps.y), div(scale.z, ps.z));
            }
            GameObject go = gameObject;
            if (p != null && go._inWorld != p.gameObject._inWorld && p.gameObject._inWorld) go.enterWorld(p.gameObject._scene);
            else if (p != null && go._inWorld) go.setScene(p.gameObject._scene);
            if (go._inWorld)
            {
                if (!wasLive && go.live) go.activateTree();
                else if (wasLive && !go.live) go.deactivateTree();
            }
        }
        static float div(float a, float b) { return b == 0 ? a : a / b; }

        internal void detach() { _parent?._children.Remove(this); _parent = null; }

        internal void becomeRect()
        {
            var rt = new RectTransform { gameObject = gameObject, _parent = _parent, _children = _children, _localPosition = _localPosition, _localRotation = _localRotation, _localScale = _localScale };
            if (_parent != null) _parent._children[_parent._children.IndexOf(this)] = rt;
            foreach (Transform c in _children) c._parent = rt;
            gameObject._components[gameObject._components.IndexOf(this)] = rt;
            gameObject.transform = rt;
            _destroyed = true;
        }

        public int GetSiblingIndex() { return _parent == null ? 0 : _parent._children.IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            if (_parent == null) return;
            var list = _parent._children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t._parent) if (t == p) return true; return false; }

        public Transform Find(string n) { return find(n, true); }
        /// supply: on a placeholder a missing child is made blank (see Placeholders); a search of the world does not.
        internal Transform find(string n, bool supply)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in t._children) if (c.name == part) { next = c; break; }
                if (next == null && supply && t.gameObject._placeholder) next = Placeholders.child(t, part, typeof(GameObject)).transform;
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        [Obsolete("FindChild has been deprecated. Use Find instead")]
        public Transform FindChild(string n) { return Find(n); }

        public virtual Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
        /// <summary>
        /// Through Rot.toEuler, the angles come back wrapped to 0..360 and rounded to four decimal
        /// places. Unity wraps but does not round, so values compared exactly against Unity output
        /// can differ in the last digits.
        /// </summary>
        public Vector3 localEulerAngles { get { return Rot.toEuler(_localRotation); } set { _localRotation = Rot.fromEuler(value); } }
        public Vector3 eulerAngles { get { return Rot.toEuler(rotation); } set { rotation = Rot.fromEuler(value); } }
        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : Rot.mul(_parent.rotation, _localRotation); }
            set { _localRotation = _parent == null ? value : Rot.mul(Rot.inverse(_parent.rotation), value); }
        }
        public Vector3 lossyScale
        {
            // Multiplies the local scales axis by axis and ignores every parent's rotation. Unity
            // derives lossyScale from the world matrix, so under a rotated parent with uneven
            // scale the two differ. For example, a child of a parent scaled (2, 1, 1) and turned
            // 90° about Z gets (2, 1, 1) here, while Unity gives roughly (1, 2, 1).
            get { Vector3 s = _localScale; for (Transform t = _parent; t != null; t = t._parent) s = new Vector3(s.x * t._localScale.x, s.y * t._localScale.y, s.z * t._localScale.z); return s; }
        }
        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }
        public Vector3 forward { get { return Rot.rotate(rotation, new Vector3(0, 0, 1)); } }
        public Vector3 right { get { return Rot.rotate(rotation, new Vector3(1, 0, 0)); } }
        public Vector3 up { get { return Rot.rotate(rotation, new Vector3(0, 1, 0)); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = Rot.rotate(_localRotation, new Vector3(p.x * _localScale.x, p.y * _localScale.y, p.z * _localScale.z));
            Vector3 lp = localPosition;
            v = new Vector3(v.x + lp.x, v.y + lp.y, v.z + lp.z);
            return _parent == null ? v : _parent.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (_parent != null) p = _parent.InverseTransformPoint(p);
            Vector3 lp = localPosition;
            Vector3 v = Rot.rotate(Rot.inverse(_localRotation), new Vector3(p.x - lp.x, p.y - lp.y, p.z - lp.z));
            return new Vector3(div(v.x, _localScale.x), div(v.y, _localScale.y), div(v.z, _localScale.z));
        }
        public void Translate(Vector3 translation) { Vector3 d = Rot.rotate(rotation, translation); Vector3 p = position; position = new Vector3(p.x + d.x, p.y + d.y, p.z + d.z); }
        public void LookAt(Transform target) { LookAt(target.position); }
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 p = position;
            float dx = worldPosition.x - p.x, dy = worldPosition.y - p.y, dz = worldPosition.z - p.z;
            float flat = (float)Math.Sqrt(dx * dx + dz * dz);
            if (flat == 0 && dy == 0) return;
            eulerAngles = new Vector3((float)(-Math.Atan2(dy, flat) * 180 / Math.PI), (float)(Math.Atan2(dx, dz) * 180 / Math.PI), 0);
        }
    }

    public partial class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchoredPosition { get; set; }

        Vector2 parentSize() { Rect r = parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0); return new Vector2(r.width, r.height); }
        Vector2 anchorReference()
        {
            if (!(parent is RectTransform p)) return new Vector2(0, 0);
            Rect r = p.rect;
            float ax = anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x, ay = anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y;
            return new Vector2(r.x + r.width * ax, r.y + r.height * ay);
        }
        public override Vector3 localPosition
        {
            get { Vector2 a = anchorReference(); return new Vector3(a.x + anchoredPosition.x, a.y + anchoredPosition.y, _localPosition.z); }
            set { Vector2 a = anchorReference(); anchoredPosition = new Vector2(value.x - a.x, value.y - a.y); _localPosition = new Vector3(0, 0, value.z); }
        }
        public Rect rect
        {
            get
            {
                Vector2 ps = parentSize();
                float w = sizeDelta.x + ps.x * (anchorMax.x - anchorMin.x), h = sizeDelta.y + ps.y * (anchorMax.y - anchorMin.y);
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }
        public Vector2 offsetMin
        {
            get { return new Vector2(anchoredPosition.x - sizeDelta.x * pivot.x, anchoredPosition.y - sizeDelta.y * pivot.y); }
            set
            {
                Vector2 o = offsetMin; float dx = value.x - o.x, dy = value.y - o.y;
                sizeDelta = new Vector2(sizeDelta.x - dx, sizeDelta.y - dy);
                anchoredPosition = new Vector2(anchoredPosition.x + dx * (1 - pivot.x), anchoredPosition.y + dy * (1 - pivot.y));
            }
        }
        public Vector2 offsetMax
        {
            get { return new Vector2(anchoredPosition.x + sizeDelta.x * (1 - pivot.x), anchoredPosition.y + sizeDelta.y * (1 - pivot.y)); }
            set
            {
                Vector2 o = offsetMax; float dx = value.x - o.x, dy = value.y - o.y;
                sizeDelta = new Vector2(sizeDelta.x + dx, sizeDelta.y + dy);
                anchoredPosition = new Vector2(anchoredPosition.x + dx * pivot.x, anchoredPosition.y + dy * pivot.y);
            }
        }
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 ps = parentSize();
            if (axis == Axis.Horizontal) sizeDelta = new Vector2(size - ps.x * (anchorMax.x - anchorMin.x), sizeDelta.y);
            else sizeDelta = new Vector2(sizeDelta.x, size - ps.y * (anchorMax.y - anchorMin.y));
        }
        public void GetLocalCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin, 0); corners[1] = new Vector3(r.xMin, r.yMax, 0);
            corners[2] = new Vector3(r.xMax, r.yMax, 0); corners[3] = new Vector3(r.xMax, r.yMin, 0);
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }
    }

    /// Quaternion arithmetic the transforms need (Unity's conventions: Euler order Z, X, Y; degrees).
    internal static class Rot
    {
        internal static Quaternion mul(Quaternion a, Quaternion b)
        {
            return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }
        internal static Quaternion inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }
        internal static Vector3 rotate(Quaternion q, Vector3 v)
        {
            Quaternion r = mul(mul(q, new Quaternion(v.x, v.y, v.z, 0)), inverse(q));
            return new Vector3(r.x, r.y, r.z);
        }
        internal static Quaternion fromEuler(Vector3 e)
        {
            double d = Math.PI / 360;
            double cx = Math.Cos(e.x * d), sx = Math.Sin(e.x * d), cy = Math.Cos(e.y * d), sy = Math.Sin(e.y * d), cz = Math.Cos(e.z * d), sz = Math.Sin(e.z * d);
            Quaternion qx = new Quaternion((float)sx, 0, 0, (float)cx), qy = new Quaternion(0, (float)sy, 0, (float)cy), qz = new Quaternion(0, 0, (float)sz, (float)cz);
            return mul(mul(qy, qx), qz);
        }
        internal static Vector3 toEuler(Quaternion q)
        {
            double sinx = 2 * (q.w * q.x - q.y * q.z);
            double x = Math.Abs(sinx) >= 1 ? Math.PI / 2 * Math.Sign(sinx) : Math.Asin(sinx);
            double y = Math.Atan2(2 * (q.w * q.y + q.x * q.z), 1 - 2 * (q.x * q.x + q.y * q.y));
            double z = Math.Atan2(2 * (q.w * q.z + q.x * q.y), 1 - 2 * (q.x * q.x + q.z * q.z));
            return new Vector3(deg(x), deg(y), deg(z));
        }
        static float deg(double r) { double d = r * 180 / Math.PI % 360; if (d < 0) d += 360; return (float)Math.Round(d, 4); }
    }
}
