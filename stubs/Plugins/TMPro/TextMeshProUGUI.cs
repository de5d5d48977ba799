// Plug-in stand-in (stubs/Plugins/TMPro): TextMesh Pro's UI text, beside the TMPro types in src/TMPro.
// Nothing is drawn; sizes are measured from the text without rich-text tags and the font size.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro {
    public enum TextAlignmentOptions { Left, Center, Right }

    public class TMP_FontAsset : ScriptableObject { }

    public class TextMeshProUGUI : MaskableGraphic {
        private const float CharWidth = 0.5f, LineHeight = 1.2f;
        private static readonly Regex Tags = new Regex("<[^>]*>");

        [SerializeField] private string m_text = string.Empty;
        [SerializeField] private float m_fontSize = 36f;
        public TextAlignmentOptions alignment;
        public Material fontMaterial;

        public string text {
            get { return m_text; }
            set { m_text = value ?? string.Empty; }
        }

        public float fontSize {
            get { return m_fontSize; }
            set { m_fontSize = value; }
        }

        public float preferredWidth { get { return GetPreferredValues().x; } }

        /// <summary>Widest line times half the font size by the line count times 1.2 of it.</summary>
        public Vector2 GetPreferredValues() {
            string[] lines = Tags.Replace(m_text, string.Empty).Split('\n');
            int widest = 0;
            foreach (string line in lines) {
                widest = Mathf.Max(widest, line.Length);
            }
            return new Vector2(widest * m_fontSize * CharWidth, lines.Length * m_fontSize * LineHeight);
        }

        /// <summary>The sizes are measured when read, so there is nothing to lay out ahead.</summary>
        public void CalculateLayoutInputHorizontal() {
        }
    }
}
