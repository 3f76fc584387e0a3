/*
 * Shows one costume puzzle slot: Set assigns the index and sprites and turns on per-frame updates.
 * Update counts the collected pieces and shows either the completed art or the outline with a
 * percentage. Every half second, Check refreshes the new and in-use badges.
 */
using UnityEngine;
using UnityEngine.UI;

using SOLVITIX;

public class StageCharacterItem : MonoBehaviour
{
    [SerializeField] private Image imgComplete = null;
    [SerializeField] private GameObject objCheck = null;
    [SerializeField] private GameObject objIconNew = null;
    [SerializeField] private Image imgLine = null;
    [SerializeField] private Text textGage = null;
    
    int nIDX = 0;
    /// <summary>
    /// Update does nothing until Set has run.
    /// </summary>
    bool bUpdate = false;
    float fProcessDelay = 0f;
    public void Set(int _nIDX, Sprite _sprComplete, Sprite _sprLine)
    {

        nIDX = _nIDX;
        bUpdate = true;
        imgComplete.sprite = _sprComplete;
        imgComplete.SetNativeSize();
        imgLine.sprite = _sprLine;
        imgLine.SetNativeSize();

        Check();
    }
    void Update()
    {
        if (bUpdate == false)
            return;

        Costume.Puzzle obj = Costume.GetPuzzle(nIDX);

        int nSum = 0;
        for (int i = 0; i < Costume.MAX_PIECE; i++)
        {
            if (obj.piece[i])
                nSum++;
        }
        fProcessDelay += Time.deltaTime;
        if(fProcessDelay > 0.5f)
        {
            fProcessDelay = 0f;
            Check();
        }
        // The complete flag, not the piece count, decides which image is shown.
        if (obj.complete == true)
        {
            imgComplete.gameObject.SetActive(true);
            imgLine.gameObject.SetActive(false);
            textGage.gameObject.SetActive(false);
        }
        else
        {
            imgComplete.gameObject.SetActive(false);
            imgLine.gameObject.SetActive(true);
            textGage.gameObject.SetActive(true);
        }
        // Integer division truncates, e.g. 7 of 9 pieces gives 77%.
        textGage.text = ((nSum * 100 / Costume.MAX_PIECE).ToString() + "%");
    }
    public void ButtonCollection()
    {
        Sound.PlayEff(Sound.eType.FX_CLICK);
        PopupCollection objPopupTutorial = Popup.Make<PopupCollection>("PopupCollection");
        // Opens the collection popup for this slot's costume index on the main canvas.
        objPopupTutorial.Show(MenuManager.rtMainCanvas, nIDX, ()=> { });
    }
    void Check()
    {
        if (Costume.GetNewCostume(nIDX))
        {
            objIconNew.SetActive(true);
        }
        else
        {
            objIconNew.SetActive(false);
        }

        // The check mark shows when this index equals the stored USE_COSTUME, which defaults to 0.
        if (PlayerPrefs.GetInt("USE_COSTUME", 0) == nIDX)
        {
            objCheck.SetActive(true);
        }
        else
        {
            objCheck.SetActive(false);
        }
    }
    
}
