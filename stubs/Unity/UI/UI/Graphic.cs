// Stand-in for Unity's UnityEngine.UI graphics (Graphic, MaskableGraphic, Text, Image, RawImage): they keep
// what is set on them; nothing is drawn. Object references are kept in Object-typed serialized fields, so the
// stand-in fill leaves them unset and Instantiate copies them, as Unity does.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private Color _color = Color.white;
        private bool _raycastTarget = true;

        public virtual Color color { get { return _color; } set { _color = value; } }
        public virtual bool raycastTarget { get { return _raycastTarget; } set { _raycastTarget = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        // Nothing is drawn, so a fade ends at once.
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            color = useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, color.a);
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            var c = color;
            c.a = alpha;
            color = c;
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        private string _text = "";
        private int _fontSize = 14;

        public virtual string text { get { return _text; } set { _text = value ?? ""; } }
        public int fontSize { get { return _fontSize; } set { _fontSize = value; } }
        public FontStyle fontStyle { get; set; } = FontStyle.Normal;
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;

        public override string ToString() { return base.ToString() + " \"" + _text + "\""; }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        private float _fillAmount = 1f;
        [SerializeField] private Object _sprite;

        public Sprite sprite { get { return _sprite as Sprite; } set { _sprite = value; } }
        public Type type { get; set; } = Type.Simple;
        public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Object _texture;

        public Texture texture { get { return _texture as Texture; } set { _texture = value; } }
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
    }
}
