/*
 * Drives the stage-select screen. It builds ten costume character items and keeps a sliding window
 * of chapter pages around the shown chapter. When the player pages left or right, it scrolls both
 * the chapter strip and a tiled background. Every frame it refreshes the quest and close-ad
 * badges, a countdown until the timed gift box is ready, and a count of fully collected puzzles.
 * OpenStageCanvas must run before any paging, since it sets the current chapter and creates the
 * first pages; ButtonClose tears them down. The gift path runs OpenGiftRoutine, which may chain
 * into ADSRoutine, while bPiecePopup holds off the collection tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SOLVITIX;
using UnityEngine.Analytics;

public class StageCanvas : MonoBehaviour
{
    [SerializeField] private RectTransform rtMainCanvas = null;
    [SerializeField] private GameObject objContentsCharacter = null;
    [SerializeField] private StageCharacterItem objItemCharacter = null;
    [SerializeField] private GameObject objStageChapter = null;
    [SerializeField] private StageChapterItem objStageChapterItem = null;
    [SerializeField] private Text textGiftTime = null;
    [SerializeField] private Image imgGiftBox = null;
    [SerializeField] private GameObject objGiftBoxReady = null;
    [SerializeField] private GameObject objBackgroundScroll = null;
    [SerializeField] private Image[] imgBackground = null;
    [SerializeField] private GameObject objQuestNew = null;
    [SerializeField] private GameObject objCloseNew = null;
    [SerializeField] private Sprite[] sprCharacterComplet = null;
    [SerializeField] private Sprite[] sprCharacterLIne = null;
    [SerializeField] private Text textCollectionCount = null;

    /// <summary>
    /// Marks which chapter indices currently have a page instance, so CreateChapter never builds a
    /// duplicate; it is sized by the static nMaxChapter, which is set before any instance field
    /// initialiser runs.
    /// </summary>
    bool[] arrayChapterCreate = new bool[nMaxChapter];
    /// <summary>
    /// Chapter returned by Stage.GetCurrChapter when the screen was opened; the first pages and
    /// scroll offsets are built around it.
    /// </summary>
    int nUserChapter = 0;
    /// <summary>
    /// Chapter currently centred in the strip; it changes only when MoveChapterRoutine finishes, so
    /// during a slide it still holds the old chapter.
    /// </summary>
    int nShowCahpter = 0;
    /// <summary>
    /// Set by MoveChapter and cleared at the end of MoveChapterRoutine, so presses that arrive
    /// mid-slide are ignored.
    /// </summary>
    bool bMoveingChapter = false;
    /// <summary>
    /// End value of the lerp parameter; both routines advance it by deltaTime * 3, so one slide
    /// takes about a third of a second.
    /// </summary>
    float fScrollTime = 1f;
    /// <summary>
    /// Horizontal background shift for each one-chapter step, and also the per-chapter offset used
    /// when the screen opens.
    /// </summary>
    float fBackgroundScrollForce = 300f;
    Vector3 vBackgroundScrollScale = new Vector3(1.5f, 1.5f, 1f);
    bool bGiftOn = false;
    /// <summary>
    /// True while the gift or ad reward popups are running; Update checks it so the collection
    /// tutorial cannot pop up over them.
    /// </summary>
    bool bPiecePopup = false;
    /// <summary>
    /// Time accumulated since the last Check, so the quest badge is refreshed about once per second
    /// instead of every frame.
    /// </summary>
    float fProcessDelay = 0f;

    private static int nMaxChapter = 50;

    /// <summary>
    /// Creates one character item per costume index 0 to 9, indexing both sprite arrays by the same
    /// i, so each array needs at least ten entries.
    /// </summary>
    public void Init()
    {
        bPiecePopup = false;
        for(int i = 0; i < 10; i++)
        {
            StageCharacterItem temp = Instantiate(objItemCharacter, objContentsCharacter.transform);
            // Two-digit suffix keeps names sortable, e.g. index 3 becomes CharacterItem03.
            temp.name = "CharacterItem" + i.ToString("D2");
            temp.Set(i, sprCharacterComplet[i], sprCharacterLIne[i]);
        }
        Check();
    }
    void Update()
    {
        fProcessDelay += Time.deltaTime;
        if(fProcessDelay > 1.0f)
        {
            fProcessDelay = 0f;
            Check();
        }

        for (int i = 0; i < 10; i++)
        {
            // Only the slot equal to currentAds does any work; the loop index picks which delay
            // entry from the remote config list applies.
            if(DailyAds.SAVE_DATA.currentAds == i)
            {
                long t1 = DailyAds.SAVE_DATA.lastshow_time;
                long t2 = System.DateTime.Now.Ticks;
                // Ticks are 100-nanosecond units, so dividing both by 10000 turns them into
                // milliseconds before subtracting.
                t1 = t1 / 10000;
                t2 = t2 / 10000;

                long delta = t2 - t1;
                // adstime holds comma-separated delays in seconds, one per slot, with empty fields
                // dropped; entry i is scaled to milliseconds, e.g. a value of 60 gives 60000.
                long i64Delay = (int.Parse(Singleton<RemoteConfigAds>.Instance.adstime.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries)[i]) * 1000);
                // The close marker turns on once the time since the last ad exceeds that slot's
                // delay.
                if (delta > i64Delay)
                {
                    //닫기물체 up;
                    objCloseNew.SetActive(true);
                }
                else
                {
                    objCloseNew.SetActive(false);
                }
            }
        }

        // Slot 10 and above lies past all ten delays, so the marker is forced off.
        if (DailyAds.SAVE_DATA.currentAds >= 10)
        {
            objCloseNew.SetActive(false);
        }


        rtMainCanvas.GetComponent<MenuManager>().CheckDailyReward();
        rtMainCanvas.GetComponent<MenuManager>().CheckDailyQuest();
        QuestMission.QuestNewImage();
        QuestDaily.QuestNewImage();

        // The tutorial is only considered while none of these popups can be found by name in the
        // scene.
        if (GameObject.Find("PopupQuest") == null && GameObject.Find("PopupGiftbox") == null && GameObject.Find("PopupDailyBonus") == null)
        {
            // Shown at most once, because the PlayerPrefs flag is set to 1 right after the popup
            // opens; bPiecePopup also defers it while gift rewards are on screen.
            if (PlayerPrefs.GetInt("CollectionTutorial", 0) == 0 && bPiecePopup == false)
            {
                for (int i = 0; i < 10; i++)
                {
                    // The first costume flagged as new opens the tutorial for that index, and
                    // break stops the loop after one popup.
                    if (Costume.GetNewCostume(i) == true)
                    {
                        PopupCollectionTutorial objPopup = Popup.Make<PopupCollectionTutorial>("PopupCollectionTutorial");
                        objPopup.Show(rtMainCanvas, i, () => { });
                        PlayerPrefs.SetInt("CollectionTutorial", 1);
                        break;
                    }
                }
            }
        }


        // 배경물체 처리.
        {
            // Turns the background offset into a tile index: divide by the 1.5 scroll scale and
            // the 1024 tile width, negated because scrolling moves left; e.g. x = -9216 gives 6.
            float fPos = objBackgroundScroll.transform.localPosition.x;
            int nScrollPosition = (int)((fPos / 1.5f / 1024f) * -1f);
            // Five tiles form one cycle; nScrollCount is the number of full cycles passed, and the
            // remainder is the tile offset inside the current cycle.
            int nScrollCount = nScrollPosition / 5;
            int nScrollIntervalBackground = nScrollPosition % 5;
            for(int i = 0; i < 5; i++)
            {
                // Tiles below interval - 1 jump one cycle (5120 units) ahead and the rest stay in
                // the current cycle; e.g. position 7 gives count 1 and interval 2, so tile 0 goes
                // to 10240 and tiles 1 to 4 go to 5120 + 1024 * i.
                if(i < nScrollIntervalBackground - 1)
                {
                    imgBackground[i].transform.localPosition = new Vector3((nScrollCount + 1) * (1024 * 5) + (1024 * i), 0f, 0f);
                }
                else
                {
                    imgBackground[i].transform.localPosition = new Vector3((nScrollCount) * (1024 * 5) + (1024 * i), 0f, 0f);
                }
            }
        }
        // progress 처리.
        {
            // Gift countdown uses the same tick-to-millisecond conversion as the ad timer.
            long lGiftTime = User.SAVE_DATA.gift_time;
            long lCurrentTime = System.DateTime.Now.Ticks;
            lGiftTime = lGiftTime / 10000;
            lCurrentTime = lCurrentTime / 10000;

            long lDelta = lCurrentTime - lGiftTime;

            // TIMEEVENT_CNT is taken as minutes and scaled to milliseconds, e.g. 30 becomes
            // 1,800,000.
            long lBalance = (long)Balance.GetVaule(Balance.eType.TIMEEVENT_CNT) * 60 * 1000;
            // Once the wait has elapsed, the timer text is cleared, the ready box is shown, and
            // bGiftOn lets ButtonGift proceed.
            if (lDelta > lBalance)
            {
                textGiftTime.text = string.Empty;
                bGiftOn = true;
                imgGiftBox.gameObject.SetActive(false);
                objGiftBoxReady.SetActive(true);
            }
            else
            {
                objGiftBoxReady.SetActive(false);
                imgGiftBox.gameObject.SetActive(true);
                imgGiftBox.color = new Color(0.35f, 0.35f, 0.35f, 1f);

                // Remaining milliseconds become minutes and seconds; e.g. 3,725,000 ms gives 62
                // min 5 s, shown as 1:02:05, while anything under an hour shows as M:SS.
                int nMinute = (int)((lBalance - lDelta) / 1000 / 60);
                int nSecond = (int)((lBalance - lDelta) / 1000 % 60);
                int nHour = 0;

                if (nMinute >= 60)
                {
                    nHour = nMinute / 60;
                    nMinute = nMinute % 60;
                    textGiftTime.text = nHour.ToString() + ":" + nMinute.ToString("D2") + ":" + nSecond.ToString("D2");
                }
                else
                {
                    textGiftTime.text = nMinute.ToString() + ":" + nSecond.ToString("D2");
                }

                bGiftOn = false;
            }
        }
        // Starts at ten and subtracts one for each puzzle with a missing piece; break ensures each
        // puzzle subtracts at most once, and a puzzle with no pieces counts as complete.
        int nAllCleared = 10;
        for (int i = 0; i < 10; i++)
        {
            Costume.Puzzle piece = Costume.GetPuzzle(i);
            for (int j = 0; j < piece.piece.Length; j++)
            {
                if(piece.piece[j] == true)
                {
                    continue;
                }
                nAllCleared--;
                break;
            }
        }

        textCollectionCount.text = nAllCleared.ToString() + "/10";
    }
    void Check()
    {
        // The quest badge shows while either the mission flag or the daily flag is 1.
        if(PlayerPrefs.GetInt("UPDATE_MISSION", 0) == 1 || PlayerPrefs.GetInt("UPDATE_DAILY", 0) == 1)
        {
            objQuestNew.SetActive(true);
        }
        else
        {
            objQuestNew.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the banner, registers the back key and swaps the music, then clears every creation
    /// flag and builds pages for the previous, current and next chapter. CreateChapter drops
    /// out-of-range indices, so chapter 0 yields only two pages.
    /// </summary>
    public void OpenStageCanvas()
    {
        Singleton<AdsManager>.Instance.ShowBanner(AdsManager.BANNERTYPE.TOP);
        gameObject.SetActive(true);
        Singleton<AndroidKeyMgr>.Instance.AddBackKeyEvent(Backkey);
        Sound.StopBgm(Sound.eType.BG_TITLE);
        Sound.PlayBgm(Sound.eType.BG_STAGE_SELECT, true);

        nUserChapter = Stage.GetCurrChapter();
        for(int i = 0; i < arrayChapterCreate.Length; i++)
        {
            arrayChapterCreate[i] = false;
        }
        CreateChapter(nUserChapter - 1);
        CreateChapter(nUserChapter);
        CreateChapter(nUserChapter + 1);
        nShowCahpter = nUserChapter;
        // The background offset is -chapter * 300, and the page strip is moved to -800 * chapter
        // so the current page, placed at chapter * 800 by CreateChapter, sits at the origin.
        objBackgroundScroll.transform.localPosition = new Vector3(-nUserChapter * fBackgroundScrollForce, objBackgroundScroll.transform.localPosition.y, objBackgroundScroll.transform.localPosition.z);
        objBackgroundScroll.transform.localScale = vBackgroundScrollScale;
        objStageChapter.transform.localPosition = new Vector3(-800f * nShowCahpter, 0f, 0f);

        int nCostumeIndex = PlayerPrefs.GetInt("USE_COSTUME", 0);
        // Indices 2 to 7 scroll the character row around a centre of 4.5 at 165 units each, e.g.
        // index 5 gives -82.5; indices at or below 1, or at or above 8, clamp to +490 or -490.
        if (nCostumeIndex > 1 && nCostumeIndex < 8)
        {
            objContentsCharacter.GetComponent<RectTransform>().localPosition = new Vector3((nCostumeIndex - 4.5f) * - 165f, 0f, 0f);
        }
        else if (nCostumeIndex >= 8)
        {
            objContentsCharacter.GetComponent<RectTransform>().localPosition = new Vector3(-490f, 0f, 0f);
        }
        else if (nCostumeIndex <= 1)
        {
            objContentsCharacter.GetComponent<RectTransform>().localPosition = new Vector3(490f, 0f, 0f);
        }
    }
    public void CreateChapter(int _nChapter)
    {
        // Out-of-range chapters and chapters that already have a page are skipped; otherwise the
        // page goes at chapter * 800, matching the strip offset used to centre it.
        if (_nChapter < 0 || _nChapter >= nMaxChapter)
            return;
        if (arrayChapterCreate[_nChapter])
            return;
        
        StageChapterItem temp = Instantiate(objStageChapterItem, objStageChapter.transform);
        temp.SetChapterNumber(_nChapter);
        temp.transform.localPosition = new Vector3(_nChapter * 800f, 0f, 0f);
        arrayChapterCreate[_nChapter] = true;
    }
    /// <summary>
    /// Starts both slide coroutines, builds the two pages on the destination side (one may already
    /// exist), and destroys every page beyond the shown chapter on the opposite side, clearing its
    /// flag so it can be rebuilt. Example: paging left from 5 creates 4 and 3 and removes 6.
    /// </summary>
    public void MoveChapter(bool _bLeft)
    {
        if (bMoveingChapter == true)
            return;

        bMoveingChapter = true;
        if (_bLeft)
        {
            StartCoroutine(MoveChapterRoutine(nShowCahpter - 1));
            StartCoroutine(MoveBackgroundRoutine(true));
            CreateChapter(nShowCahpter - 1);
            CreateChapter(nShowCahpter - 2);
            // Unity defers Destroy to the end of the frame, so childCount and GetChild stay stable
            // while this loop walks the children.
            for(int i = 0; i < objStageChapter.transform.childCount; i++)
            {
                StageChapterItem temp = objStageChapter.transform.GetChild(i).GetComponent<StageChapterItem>();
                if(temp.GetChapterNumber() > nShowCahpter)
                {
                    arrayChapterCreate[temp.GetChapterNumber()] = false;
                    temp.DestroyChapter();
                }
            }
        }
        else
        {
            StartCoroutine(MoveChapterRoutine(nShowCahpter + 1));
            StartCoroutine(MoveBackgroundRoutine(false));
            CreateChapter(nShowCahpter + 1);
            CreateChapter(nShowCahpter + 2);
            for (int i = 0; i < objStageChapter.transform.childCount; i++)
            {
                StageChapterItem temp = objStageChapter.transform.GetChild(i).GetComponent<StageChapterItem>();
                if (temp.GetChapterNumber() < nShowCahpter)
                {
                    arrayChapterCreate[temp.GetChapterNumber()] = false;
                    temp.DestroyChapter();
                }
            }
        }
    }
    /// <summary>
    /// Lerps the strip from the shown chapter to the target, snaps to the exact end position, and
    /// only then commits nShowCahpter and releases the move guard.
    /// </summary>
    IEnumerator MoveChapterRoutine(int _nChapter)
    {
        float fTime = 0f;
        Vector3 vStart = new Vector3(-800f * nShowCahpter, 0f, 0f);
        Vector3 vEnd = new Vector3(-800f * _nChapter, 0f, 0f);

        while (fTime < fScrollTime)
        {
            fTime += Time.deltaTime * 3f;
            objStageChapter.transform.localPosition = Vector3.Lerp(vStart, vEnd, fTime);
            yield return null;
        }
        objStageChapter.transform.localPosition = new Vector3(-800f * _nChapter, 0f, 0f);
        nShowCahpter = _nChapter;
        bMoveingChapter = false;
    }
    /// <summary>
    /// Paging left shifts the background by +300 and paging right by -300, starting from wherever
    /// it currently sits.
    /// </summary>
    IEnumerator MoveBackgroundRoutine(bool _bLeft)
    {
        float fTime = 0f;
        Vector3 vStart = objBackgroundScroll.transform.localPosition;
        Vector3 vEnd = objBackgroundScroll.transform.localPosition + new Vector3(fBackgroundScrollForce, 0f, 0f);
        if(!_bLeft)
            vEnd = objBackgroundScroll.transform.localPosition + new Vector3(fBackgroundScrollForce * -1f, 0f, 0f);

        while (fTime < fScrollTime)
        {
            fTime += Time.deltaTime * 3f;
            objBackgroundScroll.transform.localPosition = Vector3.Lerp(vStart, vEnd, fTime);
            yield return null;
        }
        objBackgroundScroll.transform.localPosition = vEnd;
    }

    public void SetChapterPosition(int _nChapter)
    {

    }

    /// <summary>
    /// Requires connectivity and a ready gift; the ad reward popup receives the TIMEEVENT_ADS_DELAY
    /// balance value, and its first callback starts the gift sequence.
    /// </summary>
    public void ButtonGift()
    {
        Sound.PlayEff(Sound.eType.FX_CLICK);

        if (NativeUtil.Instance.IsInternetConnected() == false)
        {
            NativeUtil.Instance.ShowToast(TextData.GetText(21));
            return;
        }

        if (bGiftOn == false)
        {
            return;
        }

        PopupADReward objPopupADReward = Popup.Make<PopupADReward>("PopupADReward");
        objPopupADReward.Show(MenuManager.rtMainCanvas, Balance.GetVaule(Balance.eType.TIMEEVENT_ADS_DELAY), () =>
        {
            StartCoroutine(OpenGiftRoutine());
        }
        , () =>
        {
        });
    }
    public void ButtonClose()
    {
        Sound.PlayEff(Sound.eType.FX_CLICK);
        // Every page is destroyed and its flag cleared, so the next OpenStageCanvas rebuilds from
        // scratch; the remaining calls undo what OpenStageCanvas set up.
        for (int i = 0; i < objStageChapter.transform.childCount; i++)
        {
            StageChapterItem temp = objStageChapter.transform.GetChild(i).GetComponent<StageChapterItem>();
            arrayChapterCreate[temp.GetChapterNumber()] = false;
            temp.DestroyChapter();
        }

        Sound.StopBgm(Sound.eType.BG_STAGE_SELECT);
        Sound.PlayBgm(Sound.eType.BG_TITLE_MAIN, true);
        Singleton<AndroidKeyMgr>.Instance.RemoveBackKeyEvent(Backkey);
        gameObject.SetActive(false);
        Singleton<AdsManager>.Instance.HideBanner(AdsManager.BANNERTYPE.TOP);
    }
    public void ButtonPrev()
    {
        Sound.PlayEff(Sound.eType.FX_CLICK);
        // Paging stops at chapter 0 here and at nMaxChapter - 1 in ButtonNext, which keeps
        // MoveChapter targets inside the page array.
        if (nShowCahpter <= 0)
            return;

        MoveChapter(true);
    }
    public void ButtonNext()
    {
        Sound.PlayEff(Sound.eType.FX_CLICK);
        if (nShowCahpter >= nMaxChapter - 1)
            return;
        
        MoveChapter(false);
    }
    public void ButtonQuest()
    {
        Sound.PlayEff(Sound.eType.FX_CLICK);
        PopupQuest objPopup = Popup.Make<PopupQuest>("PopupQuest");
        objPopup.Show(MenuManager.rtMainCanvas, true, () => { });
    }
    /// <summary>
    /// Registered with the back-key manager in OpenStageCanvas and removed in ButtonClose.
    /// </summary>
    public void Backkey()
    {
        ButtonClose();
    }

    IEnumerator OpenGiftRoutine()
    {
        bPiecePopup = true;
        bool bAdsShow = false;
        bool bPopupOn = true;
        // The open is logged to both Unity Analytics and Firebase, then a cover and effect play
        // for 2 seconds; the effect is destroyed at 2.1 seconds.
        Analytics.CustomEvent("TIME_BOX_OPEN", new Dictionary<string, object>
        {
            { "OPEN", 1 }
        });
        FirebaseManager.SendEvent("TIME_BOX_OPEN", "OPEN", 1);

        GameObject objCover = Instantiate((GameObject)(Resources.Load("Prefabs/Popup/PopupCover", typeof(GameObject))), rtMainCanvas);
        GameObject objGiftBox = Instantiate((GameObject)(Resources.Load("Prefabs/Effect/ef_giftbox02", typeof(GameObject))), rtMainCanvas);
        Sound.PlayEff(Sound.eType.FX_GIFTBOX);
        Destroy(objGiftBox, 2.1f);
        yield return new WaitForSeconds(2f);
        Destroy(objCover);

        PopupGiftbox objPopupGiftbox = Popup.Make<PopupGiftbox>("PopupGiftbox");
        // The routine waits until one popup callback clears bPopupOn. The first callback ends the
        // sequence; the second needs connectivity to hide the popup and request the ad path, and
        // otherwise only shows a toast while the popup stays open.
        objPopupGiftbox.Show(rtMainCanvas, true, () =>
        {
            bPiecePopup = false;
            bPopupOn = false;
        }
        , () =>
        {
            if (NativeUtil.Instance.IsInternetConnected())
            {
                objPopupGiftbox.Hide();
                bAdsShow = true;
                bPopupOn = false;
            }
            else
            {
                Sound.PlayEff(Sound.eType.FX_CLICK);
                NativeUtil.Instance.ShowToast(TextData.GetText(21));
            }
        }
        );

        while (bPopupOn)
        {
            yield return null;
        }

        // On the ad path, bPiecePopup is cleared after ADSRoutine finishes; on the other path the
        // first callback has already cleared it.
        if (bAdsShow)
        {
            yield return StartCoroutine(ADSRoutine());
            bPiecePopup = false;
        }
    }
    IEnumerator ADSRoutine()
    {
        // The routine leaves with a toast when there is no connection or no loaded reward video,
        // and shows no second reward.
        if (NativeUtil.Instance.IsInternetConnected() == false)
        {
            NativeUtil.Instance.ShowToast(TextData.GetText(21));

            yield break;
        }

        if (Singleton<AdsManager>.Instance.IsLoadedRewardVideo() == false)
        {
            NativeUtil.Instance.ShowToast(TextData.GetText(236));

            yield break;
        }

        bool bAdsShow = true;
        // The video's callback clears the flag, and the loop below polls it once per frame.
        Singleton<AdsManager>.Instance.ShowRewardVideo(() =>
        {
            bAdsShow = false;
        }
        );

        while (bAdsShow)
        {
            yield return null;
        }

        // After a short pause, the open is logged and the cover and effect sequence repeats before
        // the second gift popup, which is opened with false.
        yield return new WaitForSeconds(0.1f);
        Analytics.CustomEvent("TIME_BOX_OPEN", new Dictionary<string, object>
        {
            { "ADS", 1 }
        });
        FirebaseManager.SendEvent("TIME_BOX_OPEN", "ADS", 1);

        GameObject objCover = Instantiate((GameObject)(Resources.Load("Prefabs/Popup/PopupCover", typeof(GameObject))), rtMainCanvas);
        GameObject objGiftBox = Instantiate((GameObject)(Resources.Load("Prefabs/Effect/ef_giftbox02", typeof(GameObject))), rtMainCanvas);
        Destroy(objGiftBox, 2.1f);
        Sound.PlayEff(Sound.eType.FX_GIFTBOX);
        yield return new WaitForSeconds(2f);
        Destroy(objCover);

        PopupGiftbox objPopupGiftbox = Popup.Make<PopupGiftbox>("PopupGiftbox");
        objPopupGiftbox.Show(rtMainCanvas, false, () =>
        {
        }
        , () =>
        { }
        );

        bPiecePopup = false;
    }
}
