// Stands in for Unity's UnityEngine.UI parts (Graphic, Image, Text, InputField, ScrollRect, Button).
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.Events;

namespace UnityEngine.UI;

public class Graphic : MonoBehaviour
{
    public Color color = Color.white;
    public bool raycastTarget = true;
    public Material material;
    public RectTransform rectTransform => (RectTransform)transform;
    public virtual void SetNativeSize() { }
}
public class Image : Graphic
{
    public Sprite sprite, overrideSprite;
    public float fillAmount = 1;
    public bool preserveAspect, fillClockwise = true;
    public override void SetNativeSize() { if (sprite != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height); }
}
public class Text : Graphic
{
    public string text = "";
    public Font font;
    public int fontSize = 14;
    public float lineSpacing = 1;
    public bool supportRichText = true, resizeTextForBestFit;
    string[] Lines => Regex.Replace(text ?? "", "<[^>]*>", "").Split('\n');
    public float preferredWidth => Lines.Max(s => s.Length) * fontSize * 0.55f;
    public float preferredHeight => Lines.Length * fontSize * 1.2f * lineSpacing;
}
public class Selectable : MonoBehaviour { public bool interactable = true; }
public class Button : Selectable
{
    public class ButtonClickedEvent : UnityEvent { }
    public ButtonClickedEvent onClick = new();
}
public class InputField : Selectable
{
    public class SubmitEvent : UnityEvent<string> { }
    public string text = "";
    public int characterLimit;
    public Text textComponent;
    public SubmitEvent onEndEdit = new(), onValueChanged = new SubmitEvent();
}
public class ScrollRect : MonoBehaviour
{
    RectTransform m_content;
    public RectTransform viewport;
    public bool horizontal, vertical = true;
    public float horizontalNormalizedPosition, verticalNormalizedPosition = 1;
    public Vector2 velocity;
    public RectTransform content
    {
        get { if (m_content == null && go != null) m_content = (RectTransform)Engine.NewChild("Content", transform, false); return m_content; }
        set => m_content = value;
    }
    public void StopMovement() => velocity = Vector2.zero;
}
