// Stand-in for Unity's engine (UnityEngine.UI): plain graphics (Graphic, Text, Image, RawImage) that hold their state; written from the game's callers.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Nothing is drawn: a graphic holds its colour, material and rect.
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultGraphicMaterial;

        private Color m_Color = Color.white;
        private Material m_Material;

        public static Material defaultGraphicMaterial => s_DefaultGraphicMaterial ?? (s_DefaultGraphicMaterial = new Material((Shader)null) { name = "Default UI Material" });

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public virtual Material defaultMaterial => defaultGraphicMaterial;

        // Reads back defaultMaterial while none is set.
        public virtual Material material
        {
            get => m_Material != null ? m_Material : defaultMaterial;
            set => m_Material = value;
        }

        public RectTransform rectTransform => transform as RectTransform ?? GetComponent<RectTransform>();
    }

    public class Text : Graphic, ILayoutElement
    {
        private string m_Text = "";

        public string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }

        public int fontSize { get; set; } = 14;

        // No font metrics: one fontSize per line (lines split at '\n'); 0 when empty.
        public virtual float preferredHeight => m_Text.Length == 0 ? 0f : m_Text.Split('\n').Length * (float)fontSize;
    }

    public class Image : Graphic, ILayoutElement
    {
        private Sprite m_Sprite;
        private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        // Clamped to [0, 1].
        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }

        // The sprite's height in pixels; 0 without a sprite.
        public virtual float preferredHeight => m_Sprite != null ? m_Sprite.rect.height : 0f;

        // Sizes the rect to the sprite's pixel size.
        public void SetNativeSize()
        {
            RectTransform rt = rectTransform;
            if (m_Sprite == null || rt == null) return;
            rt.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
        }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }
}
