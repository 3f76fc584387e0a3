/*
 * Renders an integer as a row of digit sprites. Set ensures there are enough child images, then
 * sizes, positions and assigns a sprite to each digit according to the chosen alignment.
 */
using UnityEngine;
using UnityEngine.UI;

public class StringNumber : MonoBehaviour
{
    public enum StageNumberAlignment
    {
        Center,
        Left,
        Right,
    }

    [SerializeField] private Sprite[] sprNums = null;
    [SerializeField] private Image objNumberImage = null;
    [SerializeField] private float fSpacingX = 0f;
    [SerializeField] private StageNumberAlignment eAlignment = StageNumberAlignment.Center;

    [SerializeField] private float fSizeX = 10f;
    [SerializeField] private float fSizeY = 10f;
    private string szNumber = string.Empty;
    public void Set(int _n)
    {
        szNumber = _n.ToString();
        int nLength = szNumber.Length;
        // Children are only ever added; extra children left over from a longer earlier number keep
        // their old sprite and position.
        int nAdd = nLength - transform.childCount;
        for (int i = 0; i < nAdd; i++)
        {
            Image temp = Instantiate(objNumberImage, transform);
        }

        float fStandardPosition = 0f;
        if (eAlignment == StageNumberAlignment.Center)
        {
            // Centre alignment: with 3 digits, size 10 and spacing 0, the start is (1.5 - 0.5) *
            // 10 * -1 = -10, giving positions -10, 0 and 10; Right alignment puts the last digit
            // at 0.
            fStandardPosition = ((float)nLength / 2f - 0.5f) * (fSizeX + fSpacingX) * -1f;
        }
        else if (eAlignment == StageNumberAlignment.Left)
        {
            fStandardPosition = 0f;
        }
        else if (eAlignment == StageNumberAlignment.Right)
        {
            fStandardPosition = ((float)nLength - 1) * (fSizeX + fSpacingX) * -1f;
        }
        for (int i = 0; i < nLength; i++)
        {
            Image temp = transform.GetChild(i).GetComponent<Image>();
            temp.rectTransform.sizeDelta = new Vector2(fSizeX, fSizeY);
            temp.rectTransform.localPosition = new Vector3(fStandardPosition + (float)(i * (fSizeX + fSpacingX)), 0f, 0f);
            // Each character is parsed as a digit that indexes sprNums, so sprites 0 to 9 must be
            // in order; a minus sign cannot be parsed, and int.Parse throws.
            temp.sprite = sprNums[int.Parse(szNumber[i].ToString())];
        }
    }
}
