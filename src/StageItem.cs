/*
 * Represents a single stage button: SetStageItem stores the number, stars, enabled state and click
 * callback, draws the number through StringNumber, lights star images, and dims locked buttons.
 * The current stage's button pulses in brightness until the object goes away, and clicks on a
 * locked stage are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SOLVITIX;
using UnityEngine.UI;

public class StageItem : MonoBehaviour
{
    [SerializeField] private StringNumber objStageNumber = null;
    int nStageNumber = 0;
    [SerializeField] private Image imgButton = null;
    [SerializeField] private Image[] imgStar = null;
    System.Action<int> actionClick;
    int nStar = 0;
    bool bEnable = false;
    private static Color ColorOff = new Color(0.35f, 0.35f, 0.35f, 1f);
    private static Color ColorOn = new Color(1f, 1f, 1f, 1f);
    public void SetStageItem(int _nNumber, int _nStar, bool _bEnable, System.Action<int> _onClick)
    {
        nStageNumber = _nNumber;
        nStar = _nStar;
        bEnable = _bEnable;
        actionClick = _onClick;

        objStageNumber.Set(nStageNumber);
        // Lights the first star images up to the smaller of _nStar and StarNum.Max; a zero or
        // negative count lights none, and the others keep their prefab colour.
        for(int i = 0; i < _nStar; i++)
        {
            if (i >= (int)StarNum.Max)
                break;
            if (i < 0)
                break;

            imgStar[i].color = ColorOn;
        }
        if (_bEnable)
        {
            imgButton.color = ColorOn;
        }
        else
        {
            imgButton.color = ColorOff;
        }

        // Only the stage equal to the current stage gets the pulsing routine.
        if(Stage.GetCurrStage() == nStageNumber)
        {
            StartCoroutine(CurrentStageRoutine());
        }
    }
    /// <summary>
    /// Brightness ping-pongs between 0.7 and 1.0 at 0.5 per second, so each sweep takes about 0.6
    /// s; it starts at the maximum and flips to fading on the first frame, and stops only when
    /// Unity halts the coroutine with the object.
    /// </summary>
    IEnumerator CurrentStageRoutine()
    {
        bool bFade = false;
        float fFadeValue = 1f;
        float fMinValue = 0.7f;
        float fMaxValue = 1f;
        while (true)
        {
            float fDeltaTime = Time.deltaTime * 0.5f;
            if (bFade == false)
            {
                fFadeValue += fDeltaTime;
                if (fFadeValue > fMaxValue)
                {
                    fFadeValue = fMaxValue;
                    bFade = true;
                }
            }
            else
            {
                fFadeValue -= fDeltaTime;
                if (fFadeValue < fMinValue)
                {
                    fFadeValue = fMinValue;
                    bFade = false;
                }
            }

            imgButton.color = new Color(fFadeValue, fFadeValue, fFadeValue, 1f);
            yield return null;
        }
    }
    public void ButtonClick()
    {
        if (bEnable == false)
            return;
        // Stage-select music is stopped before the stage number is handed to the click callback.
        Sound.StopBgm(Sound.eType.BG_STAGE_SELECT);

        actionClick(nStageNumber);
    }
}
