// Stands in for Unity's UnityEngine.UI parts (Graphic, Image, Text, InputField, ScrollRect, Button).
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine.UI;

public class Graphic : MonoBehaviour
{
    public Color color = Color.white;
    public RectTransform rectTransform => (RectTransform)transform;
    public virtual void SetNativeSize() { }
}
public class Image : Graphic
{
    public Sprite sprite;
    float m_fillAmount = 1;
    public float fillAmount { get => m_fillAmount; set => m_fillAmount = Mathf.Clamp01(value); }
    public override void SetNativeSize() { if (sprite != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height); }
}
public class Text : Graphic
{
    public string text = "";
    public Font font;
    public int fontSize = 14;
    public float lineSpacing = 1;
    string[] Lines => Regex.Replace(text ?? "", "<[^>]*>", "").Split('\n');
    public float preferredWidth => Lines.Max(s => s.Length) * fontSize * 0.55f;
    public float preferredHeight => Lines.Length * fontSize * 1.2f * lineSpacing;
}
public class Selectable : MonoBehaviour { }
public class Button : Selectable
{
    // Unity's onClick, where a scene or prefab names it: the handler's name, and its component (null: the nearest one above that has it)
    public string szOnClick;
    public Component target;
}
public class InputField : Selectable
{
    public string text = "";
}
public class ScrollRect : MonoBehaviour
{
    RectTransform m_content;
    public RectTransform content
    {
        get { if (m_content == null && go != null) m_content = (RectTransform)Engine.NewChild("Content", transform, false); return m_content; }
        set => m_content = value;
    }
}
