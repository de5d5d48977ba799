// Part of the engine stand-in (stubs/UnityEngine): UI graphics (Graphic, Text, Image, RawImage), canvases and raycasting.
// Nothing is drawn: the components keep the values they are given.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public Camera worldCamera { get; set; }

        /// <summary>Layout is not computed by the stand-in, so there is nothing to bring up to date.</summary>
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        private float m_Alpha = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    /// <summary>Screen-point tests against a RectTransform's world corners; a camera is taken as an overlay (screen = world).
    /// Every blank rect lies on one spot, so at the point of the host's touch a rect holds it when the touched object is the
    /// rect's or under it.</summary>
    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            foreach (Touch touch in Input._touches)
                if (touch.position == screenPoint && touch._on != null) return touch._on.transform.IsChildOf(rect);
            var c = new Vector3[4];
            rect.GetWorldCorners(c);
            return screenPoint.x >= Mathf.Min(c[0].x, c[2].x) && screenPoint.x <= Mathf.Max(c[0].x, c[2].x)
                && screenPoint.y >= Mathf.Min(c[0].y, c[2].y) && screenPoint.y <= Mathf.Max(c[0].y, c[2].y);
        }

        /// <summary>The point relative to the rect's pivot, in the rect's own units.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            var c = new Vector3[4];
            rect.GetWorldCorners(c);
            Vector2 size = rect.rect.size, world = new Vector2(c[2].x - c[0].x, c[2].y - c[0].y);
            Vector2 pivot = new Vector2(c[0].x + world.x * rect.pivot.x, c[0].y + world.y * rect.pivot.y);
            localPoint = new Vector2(world.x == 0 ? 0 : (screenPoint.x - pivot.x) * size.x / world.x, world.y == 0 ? 0 : (screenPoint.y - pivot.y) * size.y / world.y);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }

    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        private static Material s_DefaultGraphicMaterial;
        protected Material m_Material;
        private Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform { get { return transform as RectTransform ?? gameObject.AddComponent<RectTransform>(); } }

        public virtual Material defaultMaterial
        {
            get { return s_DefaultGraphicMaterial ?? (s_DefaultGraphicMaterial = new Material(Shader.Find("UI/Default"))); }
        }

        public virtual Material material { get { return m_Material != null ? m_Material : defaultMaterial; } set { m_Material = value; } }

        /// <summary>Unity tweens the renderer's tint towards the colour; nothing is drawn here, and color stays as it is.</summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        private string m_Text = string.Empty;

        /// <summary>A null text is kept as empty.</summary>
        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
        public int fontSize { get; set; } = 14;
        public float lineSpacing { get; set; } = 1f;
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;

        private string[] lines { get { return Regex.Replace(m_Text, "<[^>]*>", "").Split('\n'); } }

        /// <summary>Estimated without a font: each character half the font size wide.</summary>
        public virtual float preferredWidth
        {
            get { float w = 0; foreach (var l in lines) w = Mathf.Max(w, l.Length * fontSize * 0.5f); return w; }
        }

        /// <summary>Lines, after wrapping at the rect's width, times the line height.</summary>
        public virtual float preferredHeight
        {
            get
            {
                float width = rectTransform != null ? rectTransform.rect.width : 0f;
                int n = 0;
                foreach (var l in lines) n += width > 0 ? Math.Max(1, (int)Math.Ceiling(l.Length * fontSize * 0.5f / width)) : 1;
                return n * fontSize * lineSpacing;
            }
        }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        private float m_FillAmount = 1f;
        private Sprite m_OverrideSprite;

        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; } set { m_OverrideSprite = value; } }
        public Type type { get; set; }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

        public virtual float preferredWidth { get { return overrideSprite == null ? 0 : overrideSprite.rect.width; } }
        public virtual float preferredHeight { get { return overrideSprite == null ? 0 : overrideSprite.rect.height; } }

        /// <summary>Sizes the rect to the sprite's pixel size.</summary>
        public void SetNativeSize()
        {
            if (overrideSprite == null || rectTransform == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(preferredWidth, preferredHeight);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
    }

    /// <summary>Finds what lies under a touch at the pointer position within its canvas: the object the host touched and what
    /// holds it, innermost first. Every blank rect lies on one spot, so the rects do not tell what is under a touch.</summary>
    public class GraphicRaycaster : BaseRaycaster
    {
        public override Camera eventCamera { get { var c = GetComponent<Canvas>(); return c == null ? null : c.worldCamera; } }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            foreach (Touch touch in Input._touches)
                if (touch.position == eventData.position && touch._on != null)
                    for (Transform t = touch._on.transform; t != null && t.IsChildOf(transform); t = t.parent)
                        if (!blocked(t))
                            resultAppendList.Add(new RaycastResult { gameObject = t.gameObject, module = this, screenPosition = eventData.position });
        }

        /// <summary>What takes a touch on go, the topmost raycast target under it: a graphic that its canvas stretches over the
        /// whole screen (each rect up to the canvas anchored to its parent's corners), drawn after go in go's canvas and not
        /// part of it, or drawn by a canvas sorted over go's (the global canvas over a scene's canvas and the map's labels,
        /// which no canvas holds), such as a blocker; else go itself.</summary>
        internal static GameObject topmost(GameObject go)
        {
            Transform canvas = outermost(go.transform);
            GameObject top = go;
            bool after = false;
            foreach (Transform t in drawOrder(canvas))
            {
                after |= t == go.transform;
                if (after && !t.IsChildOf(go.transform) && target(t) && fills(t, canvas)) top = t.gameObject;
            }
            int order = canvas == null ? int.MinValue : ((Canvas)canvas.gameObject.find(typeof(Canvas))).sortingOrder;
            foreach (Canvas over in Object.FindObjectsOfType<Canvas>().Where(c => c.isActiveAndEnabled && c.sortingOrder > order && outermost(c.transform) == c.transform).OrderBy(c => c.sortingOrder))
                foreach (Transform t in drawOrder(over.transform))
                    if (target(t) && fills(t, over.transform)) top = t.gameObject;
            return top;
        }

        /// <summary>The outermost object holding a canvas that t is in, or null.</summary>
        static Transform outermost(Transform t)
        {
            Transform canvas = null;
            for (; t != null; t = t.parent) if (t.gameObject.find(typeof(Canvas)) != null) canvas = t;
            return canvas;
        }

        static bool target(Transform t)
        {
            return t.gameObject.find(typeof(Graphic)) is Graphic g && g.raycastTarget && g.enabled && !blocked(t);
        }

        static IEnumerable<Transform> drawOrder(Transform t)
        {
            if (t == null) yield break;
            yield return t;
            foreach (Transform child in t)
                if (child.gameObject.activeSelf)
                    foreach (Transform d in drawOrder(child)) yield return d;
        }

        static bool fills(Transform t, Transform canvas)
        {
            for (; t != canvas; t = t.parent)
                if (!(t is RectTransform r) || r.anchorMin != Vector2.zero || r.anchorMax != Vector2.one) return false;
            return true;
        }

        /// <summary>A canvas group that does not block raycasts lets them through its graphics.</summary>
        private static bool blocked(Transform t)
        {
            for (; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.blocksRaycasts) return true;
            return false;
        }
    }
}
