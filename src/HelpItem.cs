/*
 * Lays out one help row. Set moves the given icon under imgIcon at zero offset and sets the text.
 * It then sets the row height to the taller of the icon and the text's preferred height, and
 * returns that height.
 */
using UnityEngine;
using UnityEngine.UI;

// 도움말 한 줄 (아이콘 + 설명). 높이를 돌려준다.
public class HelpItem : MonoBehaviour
{
    public Image imgIcon;
    public Text textDesc;

    public float Set(RectTransform _rtIcon, string _szText)
    {
        // Passing false keeps the icon's local layout values instead of preserving its world
        // position.
        _rtIcon.SetParent(imgIcon.transform, false);
        _rtIcon.anchoredPosition = Vector2.zero;
        textDesc.text = _szText;

        RectTransform rt = GetComponent<RectTransform>();
        float fHeight = Mathf.Max(_rtIcon.sizeDelta.y, textDesc.preferredHeight);
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, fHeight);
        return fHeight;
    }
}
