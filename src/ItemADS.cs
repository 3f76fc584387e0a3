/*
 * Drives one row of a daily rewarded-ad list. Set fills the row from comma-separated remote config
 * lists indexed by the row's position. It then compares that position with the saved progress
 * counter to show the row as claimed, locked or current, and Update re-checks that state every
 * frame. For the current row, CheckTime enables the watch button only once the configured cooldown
 * since the last view has passed, and shows a countdown until then. ButtonADSClick starts
 * ADSRoutine, which plays a rewarded video, grants the configured reward, saves, advances the
 * counter so the next row becomes current, and then invokes the callback given to Set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using SOLVITIX;
using System.Collections;
using System.Collections.Generic;

public class ItemADS : MonoBehaviour
{
    [SerializeField]
    private Text        text1;
    [SerializeField]
    private Text        text2;
    [SerializeField]
    private Image       imgIconReward;
    [SerializeField]
    private Text        textCount;
    [SerializeField]
    private GameObject  objButtonOn;
    [SerializeField]
    private GameObject  objButtonOff;
    [SerializeField]
    private GameObject  objCheck;
    [SerializeField]
    private Text        textTime;

    [SerializeField]
    private Sprite      sprIconRewardCoin;
    [SerializeField]
    private Sprite      sprIconRewardItem1;
    [SerializeField]
    private Sprite      sprIconRewardItem2;
    [SerializeField]
    private Sprite      sprIconRewardItem3;
    [SerializeField]
    private Sprite      sprIconRewardPiece;

    /// <summary>
    /// Callback from Set, invoked at the end of ADSRoutine after the reward has been granted and
    /// saved; it may be null.
    /// </summary>
    private System.Action actionReset;

    /// <summary>
    /// Position of this row; it is the index into every remote config list and is compared with
    /// DailyAds.SAVE_DATA.currentAds.
    /// </summary>
    private int nIdx;
    /// <summary>
    /// Parent handed to the reward popup shown by ADSRoutine.
    /// </summary>
    private RectTransform rtParent;

    /// <summary>
    /// Until Set runs, nIdx is 0, so Update treats the row as the first one.
    /// </summary>
    public void Set(int _nIdx, RectTransform _parent, System.Action _actionReset)
    {
        nIdx                = _nIdx;
        actionReset         = _actionReset;
        rtParent            = _parent;
        text1.text          = DailyAds.GetRewardText1(nIdx);
        text2.text          = DailyAds.GetRewardText2(nIdx);
        // Config lists are split on commas with empty entries dropped, so "5,,10" yields two
        // entries and index 1 reads "10"; an index past the end throws. The count is shown as raw
        // text, e.g. entry "100" displays "x100".
        textCount.text      = "x"+Singleton<RemoteConfigAds>.Instance.adscount.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries)[_nIdx];

        // The reward key picks the icon; a key other than these five leaves the sprite unchanged.
        switch(Singleton<RemoteConfigAds>.Instance.adsreward.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries)[_nIdx])
        {
            case "GOLD":
                imgIconReward.sprite    = sprIconRewardCoin;
                break;
            case "ITEM1":
                imgIconReward.sprite    = sprIconRewardItem1;
                break;
            case "ITEM2":
                imgIconReward.sprite    = sprIconRewardItem2;
                break;
            case "ITEM3":
                imgIconReward.sprite    = sprIconRewardItem3;
                break;
            case "PIECE":
                imgIconReward.sprite    = sprIconRewardPiece;
                break;
        }

        // currentAds counts the rows already claimed: a lower index shows the check mark, a higher
        // one is locked, and the equal one is the row available now.
        if(DailyAds.SAVE_DATA.currentAds > nIdx)
        {
            objCheck.SetActive(true);
            objButtonOn.SetActive(false);
            objButtonOff.SetActive(true);
            textTime.gameObject.SetActive(false);
        }
        else if(DailyAds.SAVE_DATA.currentAds < nIdx)
        {
            objCheck.SetActive(false);
            objButtonOn.SetActive(false);
            objButtonOff.SetActive(true);
            textTime.gameObject.SetActive(false);
        }
        else
        {
            objCheck.SetActive(false);
            objButtonOn.SetActive(true);
            objButtonOff.SetActive(false);
            // This is only the initial look; on the next frame Update calls CheckTime, which may
            // swap to the countdown.
            textTime.gameObject.SetActive(true);
        }


    }

    /// <summary>
    /// Polls every frame so the row reacts without any event, both to another row's claim advancing
    /// currentAds and to the cooldown running out.
    /// </summary>
    void Update()
    {
        if (DailyAds.SAVE_DATA.currentAds == nIdx)
        {
            CheckTime();
        }
        else if (DailyAds.SAVE_DATA.currentAds > nIdx)
        {
            objCheck.SetActive(true);
            objButtonOn.SetActive(false);
            objButtonOff.SetActive(true);
            textTime.gameObject.SetActive(false);
        }
        else
        {
            objCheck.SetActive(false);
            objButtonOn.SetActive(false);
            objButtonOff.SetActive(true);
            textTime.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// DateTime ticks are 100-nanosecond units, so dividing by 10000 gives milliseconds; the
    /// adstime entry is in seconds and is scaled to milliseconds to match. Example: entry "300"
    /// gives setTime 300000, and if 120000 ms have passed, the remaining 180000 ms show as "3:00".
    /// A lastshow_time of 0 makes diff very large, so the button is enabled.
    /// </summary>
    private void CheckTime()
    {
        long lastShowTime           = DailyAds.SAVE_DATA.lastshow_time;
        long currentTime            = System.DateTime.Now.Ticks;

        lastShowTime                /= 10000L;
        currentTime                 /= 10000L;

        long diff                   = currentTime - lastShowTime;
        long setTime                = int.Parse(Singleton<RemoteConfigAds>.Instance.adstime.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries)[nIdx]) * 1000;

        if (diff > setTime)
        {
            objButtonOn.SetActive(true);
            objButtonOff.SetActive(false);
            textTime.gameObject.SetActive(false);
        }
        else
        {
            objButtonOn.SetActive(false);
            objButtonOff.SetActive(true);
            textTime.gameObject.SetActive(true);
            // Remaining milliseconds become minutes and seconds, e.g. 95000 gives min 1 and sec
            // 35, shown as "1:35"; D2 pads the seconds to two digits.
            int min                 = (int)((setTime - diff) / 1000L / 60L);
            int sec                 = (int)((setTime - diff) / 1000L % 60L);
            textTime.text           = min.ToString() + ":" + sec.ToString("D2");
        }
    }

    /// <summary>
    /// Connectivity is checked up front, so an offline tap only shows a toast.
    /// </summary>
    public void ButtonADSClick()
    {
        Sound.PlayEff(Sound.eType.FX_CLICK, false);
        
        if (NativeUtil.Instance.IsInternetConnected())
        {
            StartCoroutine(ADSRoutine());
        }
        else
            NativeUtil.Instance.ShowToast(TextData.GetText(21));
    }

    private IEnumerator ADSRoutine()
    {
        if (!NativeUtil.Instance.IsInternetConnected())
        {
            NativeUtil.Instance.ShowToast(TextData.GetText(21));
            yield break;
        }

        // Aborts with a toast when no rewarded video is ready, leaving progress and cooldown
        // untouched.
        if (!Singleton<AdsManager>.Instance.IsLoadedRewardVideo())
        {
            NativeUtil.Instance.ShowToast(TextData.GetText(236));
            yield break;
        }
        
        // Set by the callback passed to ShowRewardVideo; the loop below polls it once per frame,
        // so the reward is granted only after that callback runs, and the coroutine keeps waiting
        // for as long as it has not.
        bool bAdsShow       = false;

        Singleton<AdsManager>.Instance.ShowRewardVideo(
            () =>
            {
                bAdsShow    = true;
            });

        while (!bAdsShow)
            yield return null;

        yield return new WaitForSeconds(0.1f);

        Analytics.CustomEvent("ADS_FREE_REWARD", new Dictionary<string, object>
        {
            { "IDX", nIdx }
        });

        FirebaseManager.SendEvent("ADS_FREE_REWARD", "IDX", nIdx);

        // Parsed from the same adscount entry that Set displays; a non-numeric entry throws here,
        // before anything is granted.
        int nQty            = int.Parse(Singleton<RemoteConfigAds>.Instance.adscount.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries)[nIdx]);

        // PIECE does not use nQty and instead calls AddRandomPuzzlePiece for the current chapter.
        // An unknown key grants nothing, but the row is still marked claimed below.
        switch (Singleton<RemoteConfigAds>.Instance.adsreward.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries)[nIdx])
        {
            case "GOLD":
                User.GOLD   += nQty;
                break;
            case "ITEM1":
                Item.AddCnt(Item.eItem.ITEM1, nQty);
                break;
            case "ITEM2":
                Item.AddCnt(Item.eItem.ITEM2, nQty);
                break;
            case "ITEM3":
                Item.AddCnt(Item.eItem.ITEM3, nQty);
                break;
            case "PIECE":
                CostumeManager.AddRandomPuzzlePiece(SOLVITIX.Stage.GetCurrChapter());
                break;
        }
        
        User.Save();
        Item.Save();

        // Recording the view time starts the cooldown for the next row, and setting currentAds to
        // nIdx+1 makes that row current. For example, claiming row 2 sets currentAds to 3, so rows
        // 0 to 2 show checked on their next Update.
        DailyAds.SAVE_DATA.lastshow_time  = System.DateTime.Now.Ticks;
        DailyAds.SAVE_DATA.currentAds       = nIdx + 1;
        DailyAds.Save();

        PopupQuestReward    objReward     = Popup.Make<PopupQuestReward>("PopupQuestReward");
        objReward.Show
        (
            rtParent, Singleton<RemoteConfigAds>.Instance.adsreward.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries)[nIdx], nQty, () => { }
        );

        // Lets the owner of the list react to the claim, for example by rebuilding the rows.
        if (actionReset != null)
            actionReset();

        yield break;
    }
}
