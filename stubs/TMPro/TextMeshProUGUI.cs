// Stands in for TextMesh Pro's UI text: a property bag (text, font style; color and enabled come from Graphic).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum FontStyles { Normal = 0, Bold = 1 }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";
        [SerializeField] FontStyles m_fontStyle;

        public virtual string text { get { return m_text; } set { m_text = value; } }
        public FontStyles fontStyle { get { return m_fontStyle; } set { m_fontStyle = value; } }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
