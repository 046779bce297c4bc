// Stand-in for Unity's UnityEngine.UI.ScrollRect: normalized positions in 0..1 (vertical 1 = top, horizontal
// 0 = left) raise onValueChanged and move the content by the part hidden behind the viewport (its top at the viewport's
// top when scrolled up, kept each frame); a missing
// Viewport/Content pair is made as the default control has it. Nothing is dragged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        // Typed Object so the stand-in fill leaves them unset; Instantiate copies them as Unity does.
        [SerializeField] private Object _content, _viewport;
        private Vector2 _normalized = new Vector2(0f, 1f);
        private ScrollRectEvent _onValueChanged = new ScrollRectEvent();

        public ScrollRectEvent onValueChanged { get { return _onValueChanged; } set { _onValueChanged = value; } }

        public Vector2 velocity { get; set; }

        public void StopMovement() { velocity = Vector2.zero; }

        public RectTransform viewport
        {
            get { return _viewport ? (RectTransform)_viewport : (RectTransform)(_viewport = Child(transform, "Viewport")); }
            set { _viewport = value; }
        }

        public RectTransform content
        {
            get
            {
                if (_content) return (RectTransform)_content;
                bool made = viewport.Find("Content") == null;
                var c = Child(viewport, "Content");
                // As the default control makes it: hung from the viewport's top.
                if (made) { c.anchorMin = c.anchorMax = c.pivot = new Vector2(0.5f, 1f); }
                return (RectTransform)(_content = c);
            }
            set { _content = value; }
        }

        private static RectTransform Child(Transform parent, string childName)
        {
            var t = parent.Find(childName);
            if (t == null)
            {
                var go = new GameObject(childName);
                go.transform.SetParent(parent, false);
                t = go.transform;
            }
            return (RectTransform)t;
        }

        public Vector2 normalizedPosition
        {
            get { return _normalized; }
            set
            {
                var v = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
                if (v == _normalized) return;
                _normalized = v;
                var c = content;
                var hidden = c.rect.size - viewport.rect.size;
                c.anchoredPosition = new Vector2(-v.x * Mathf.Max(0f, hidden.x), c.anchoredPosition.y);
                Place();
                _onValueChanged.Invoke(v);
            }
        }

        // The content's top sits at the viewport's top, lowered by the scrolled part of what the viewport hides; kept so
        // each frame, as the content's size changes.
        private void Place()
        {
            var c = content;
            var vp = viewport.rect;
            var h = c.rect.height;
            var y = vp.yMax - (1f - c.pivot.y) * h + (1f - _normalized.y) * Mathf.Max(0f, h - vp.height);
            c.localPosition = new Vector3(c.localPosition.x, y, c.localPosition.z);
        }

        protected virtual void LateUpdate() { Place(); }

        public float horizontalNormalizedPosition
        {
            get { return _normalized.x; }
            set { normalizedPosition = new Vector2(value, _normalized.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return _normalized.y; }
            set { normalizedPosition = new Vector2(_normalized.x, value); }
        }
    }
}
