/*
 * Builds one chapter page: SetChapterNumber spawns ten stage buttons on a ring, numbers them from
 * chapter * 10 + 1, and fills in the heading and a clear percentage from the star totals. Clicking
 * an unlocked stage stores the level and loads the game scene.
 */
using UnityEngine;
using UnityEngine.UI;
using SOLVITIX;

public class StageChapterItem : MonoBehaviour
{
    [SerializeField] private StageItem objStageItem = null;
    [SerializeField] private Text textChapter = null;
    [SerializeField] private Text textClearPercent = null;

    private static int nChapterStageCount = 10;
    /// <summary>
    /// Ring slots running clockwise from the top; entry i holds the i-th stage of the chapter.
    /// </summary>
    private static Vector3[] listStagePosition =
    {
            new Vector3(0f, 275f, 0f),
            new Vector3(165f, 220f, 0f),
            new Vector3(265, 90f, 0f),
            new Vector3(265, -90f, 0f),
            new Vector3(165f, -220f, 0),
            new Vector3(0, -275f, 0),
            new Vector3(-165, -220, 0),
            new Vector3(-265f, -90, 0),
            new Vector3(-265, 90, 0f),
            new Vector3(-165f, 220f, 0f)
    };
    private int nChapterNumber;
    public void SetChapterNumber(int _nChapter)
    {
        nChapterNumber = _nChapter;

        int nAll = 0;
        for (int i = 0; i < nChapterStageCount; i++)
        {
            StageItem temp = Instantiate(objStageItem, transform);
            temp.transform.localPosition = listStagePosition[i];

            // e.g. chapter 2, slot 0 is stage 21; a stage is enabled once its number is at or
            // below the current stage.
            int nValue = nChapterNumber * 10 + i + 1;
            int nStar = Stage.GetStar(nValue);
            temp.SetStageItem(nValue, nStar, nValue <= Stage.GetCurrStage(), ClickStage);
            nAll += nStar;
        }

        textChapter.text = "CHAPTER " + (nChapterNumber + 1).ToString();
        // Share of the maximum 30 stars (3 per stage), truncated toward zero, e.g. 17 stars gives
        // 56%; the heading shows the chapter one-based.
        int nPercent = (int)((float)nAll / (float)(3 * nChapterStageCount) * 100f);
        textClearPercent.text = nPercent.ToString() + "% CLEAR";
    }
    public void ClickStage(int _nStage)
    {
        PlayerPrefs.SetInt("OpenLevel", _nStage);
        PlayerPrefs.SetInt("TestMode", 0);
        LoadingCanvas.LoadScene("Game", "Menu");
    }
    public int GetChapterNumber()
    {
        return nChapterNumber;
    }
    public void DestroyChapter()
    {
        Destroy(gameObject);
    }
}
