/*
 * Drives the title menu: Init hides the opening view and runs Check once, and Update repeats Check
 * every 0.5 s for the quest badge and the title sprite. On each frame Update also shows a pending
 * MoreGame popup, toggles the welcome pack offer and sets the banners. It grants the one-time
 * new-user gift and asks the parent MenuManager for the daily reward, quest and ads resets. It
 * also lights the free-coin badge once the wait for the current daily ad has passed. The button
 * handlers play a click, open popups, start the game or the stage list, and buy ad removal.
 */
using UnityEngine.Purchasing;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using SOLVITIX;
using Firebase.Analytics;

public class MenuCanvas : MonoBehaviour
{
	[SerializeField]
	private RectTransform rtMainCanvas;
	[SerializeField]
	private StageCanvas objStageCanvas;
	[SerializeField]
	private GameObject objButtonTopiOS, objButtonTopAndroid;
	[SerializeField]
	private GameObject objButtonNoads, objButtonFreeCoin;
    [SerializeField]
    private GameObject objQuestNew;
    [SerializeField]
    private GameObject objFreeNew;
    [SerializeField]
    private GameObject objOpening;
    [SerializeField]
    private GameObject objWelcomePack;
    [SerializeField]
    private Image imgTitle;
    [SerializeField]
    private Sprite sprTitleKorea;
    [SerializeField]
    private Sprite sprTitleChina;
    [SerializeField]
    private Sprite sprTitleEnglish;

	private float fProcessDelay = 0;

    private float fOpeningMoveSpeed = 0.5f;

    private void Awake()
	{
        // The Android top button is shown and the iOS one hidden on every platform.
        objButtonTopiOS.SetActive(false);
        objButtonTopAndroid.SetActive(true);
	}

	public void Init()
	{
        objOpening.SetActive(false);

        Check();
	}


	public void Update()
	{
		// Check is throttled to about twice a second instead of running every frame.
		fProcessDelay += Time.deltaTime;
		if (fProcessDelay > 0.5f)
		{
			fProcessDelay = 0;
			Check();
		}

        // MenuManager.Start sets bShowReady on launches after the first; clearing it here makes
        // the popup show once.
        if (MoreGame.bShowReady && !MoreGame.IsShowing)
        {
            MoreGame.bShowReady = false;
            MoreGame.Show(false);
        }

        // The welcome pack is offered only after stage 1 has a score and until is_welcomepack is
        // set.
        if (User.SAVE_DATA.is_welcomepack == false && Stage.GetScore(1) > 0)
        {
            objWelcomePack.SetActive(true);
        }
        else
        {
            objWelcomePack.SetActive(false);
        }

        if (Stage.GetScore(1) <= 0)
        {
            Singleton<AdsManager>.Instance.HideBanner(AdsManager.BANNERTYPE.TOP);
            Singleton<AdsManager>.Instance.HideBanner(AdsManager.BANNERTYPE.MIDDLE);

            // The gift flag is saved right after the popup opens, so the gift is granted only once
            // per save.
            if (User.SAVE_DATA.is_newusergift == false)
            {
                PopupWelcomeGift popup = Popup.Make<PopupWelcomeGift>("PopupWelcomeGift");
                popup.Show(MenuManager.rtMainCanvas, delegate ()
                {
                });
                User.SAVE_DATA.is_newusergift = true;
                User.Save();
            }
        }
        else
        {
            // The daily reward check is skipped while the MoreGame popup is showing, and only
            // players past stage 1 reach it.
            if (MoreGame.IsShowing == false)
            {
                transform.parent.GetComponent<MenuManager>().CheckDailyReward();
            }
        }

        // These calls need a MenuManager on the parent object. They run every frame, so the daily
        // resets take effect as soon as the date changes.
        transform.parent.GetComponent<MenuManager>().CheckDailyQuest();
        transform.parent.GetComponent<MenuManager>().CheckDailyAds();
        // Only the slot i equal to currentAds does any work, so the loop looks up that slot's wait
        // among slots 0 to 9. From slot 10 on, the check below turns the badge off.
        for (int i = 0; i < 10; i++)
        {
            if (DailyAds.SAVE_DATA.currentAds == i)
            {
                long lLastTime = DailyAds.SAVE_DATA.lastshow_time;
                long lCurrTime = System.DateTime.Now.Ticks;

                // DateTime ticks are 100 ns, so dividing by 10000 gives milliseconds. Each
                // comma-separated adstime entry is in seconds and is turned into milliseconds. For
                // example, with "0,60,300" and currentAds 1 the wait is 60000 ms, and the badge
                // lights more than 60 s after lastshow_time.
                lLastTime /= 10000;
                lCurrTime /= 10000;

                long lDifTime = lCurrTime - lLastTime;
                long lWaitTime = int.Parse(Singleton<RemoteConfigAds>.Instance.adstime.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries)[i]) * 1000;
                if (lDifTime > lWaitTime)
                {
                    objFreeNew.SetActive(true);
                }
                else
                {
                    objFreeNew.SetActive(false);
                }
            }
        }

        if(DailyAds.SAVE_DATA.currentAds >= 10)
        {
            objFreeNew.SetActive(false);
        }
    }


    void Check()
    {
        // QUEST NEW
        QuestMission.QuestNewImage();
        QuestDaily.QuestNewImage();

        // The badge follows two stored flags, which are read after both QuestNewImage calls.
        if (PlayerPrefs.GetInt("UPDATE_MISSION", 0) == 1 || PlayerPrefs.GetInt("UPDATE_DAILY", 0) == 1)
        {
            objQuestNew.SetActive(true);
        }
        else
        {
            objQuestNew.SetActive(false);
        }

        // Korean and the three Chinese variants get their own title sprites; every other language,
        // including the default case, uses the English one.
        switch (User.SAVE_DATA.language)
        {
            case SystemLanguage.Korean:
                imgTitle.sprite = sprTitleKorea;
                break;
            case SystemLanguage.English:
                imgTitle.sprite = sprTitleEnglish;
                break;
            case SystemLanguage.Japanese:
                imgTitle.sprite = sprTitleEnglish;
                break;
            case SystemLanguage.Russian:
                imgTitle.sprite = sprTitleEnglish;
                break;
            case SystemLanguage.Vietnamese:
                imgTitle.sprite = sprTitleEnglish;
                break;
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.Chinese:
                imgTitle.sprite = sprTitleChina;
                break;
            case SystemLanguage.ChineseTraditional:
                imgTitle.sprite = sprTitleChina;
                break;
            case SystemLanguage.Portuguese:
                imgTitle.sprite = sprTitleEnglish;
                break;
            case SystemLanguage.Indonesian:
                imgTitle.sprite = sprTitleEnglish;
                break;
            default:
                imgTitle.sprite = sprTitleEnglish;
                break;
        }
    }

    IEnumerator OpeningRoutine()
    {
        // A first-time player sees the opening for 8 seconds and then goes through the loading
        // scene into the game.
        objOpening.SetActive(true);

        yield return new WaitForSeconds(8);

        PlayerPrefs.SetInt("OpenLevel", 1);
        PlayerPrefs.SetInt("TestMode", 0);
        LoadingCanvas.LoadScene("Game", "Menu");
    }

    public void ButtonStart()
	{
		Sound.PlayEff(Sound.eType.FX_CLICK);

        // No score on stage 1 sends the player to the opening; otherwise the stage list opens.
        if (Stage.GetScore(1) <= 0)
        {
            StartCoroutine(OpeningRoutine());
        }
        else
        {
            objStageCanvas.OpenStageCanvas();
        }
    }

    public void ButtonShare()
    {
        NativeUtil.Instance.ShareView("https://play.google.com/store/apps/details?id=kr.co.dalnotix.whaleshooter");
    }

    public void ButtonArchivement()
    {
        // The achievements and leaderboard views open only if the login callback reports success.
        User.LoginGameCenter(delegate (bool _b)
        {
            if (_b)
            {
                GameCenter.ShowAchievementsUI();
            }
        });
    }

    public void ButtonRanking()
    {
        User.LoginGameCenter(delegate (bool _b)
        {
            if (_b)
            {
                GameCenter.ShowLeaderboardUI();
            }
        });
    }

    public void ButtonShop()
	{
		Sound.PlayEff(Sound.eType.FX_CLICK);

		PopupShop popup = Popup.Make<PopupShop>("PopupShop");
        popup.Show(rtMainCanvas, true, delegate ()
		{
        });
	}

    public void ButtonQuest()
    {
        Sound.PlayEff(Sound.eType.FX_CLICK);

        PopupQuest popup = Popup.Make<PopupQuest>("PopupQuest");
        popup.Show(MenuManager.rtMainCanvas, true, delegate ()
        {
        });
    }

    public void ButtonNoAds()
	{
        // The success callback is registered before Purchase starts, so it is in place when the
        // store reports a completed purchase. It saves the no-ads flag, hides the top banner and
        // reports the purchase to Unity Analytics, Adjust and Firebase.
        Singleton<IAPManager>.Instance.SetPurchaseSuccessAction(delegate (PurchaseEventArgs _args)
        {
            User.SAVE_DATA.is_noads = true;
            User.Save();

            Singleton<AdsManager>.Instance.HideBanner(AdsManager.BANNERTYPE.TOP);

            UnityEngine.Analytics.AnalyticsResult analyticsResult = UnityEngine.Analytics.Analytics.Transaction(
                _args.purchasedProduct.definition.id,
                _args.purchasedProduct.metadata.localizedPrice,
                _args.purchasedProduct.metadata.isoCurrencyCode,
                _args.purchasedProduct.receipt,
                null,
                true
            );

            Singleton<AdjustManager>.Instance.SendInappEvent("YOUR_ADJUST_EVENT_TOKEN", _args.purchasedProduct);


            // CUSTOM EVENT
            UnityEngine.Analytics.Analytics.CustomEvent("INAPP",new System.Collections.Generic.Dictionary<string, object>()
                {
                    { "TYPE", "NOADS" },
                    { "ID", _args.purchasedProduct.definition.id }
                });

            FirebaseManager.SendEvent("INAPP", new Parameter("TYPE", "NOADS"), new Parameter("ID", _args.purchasedProduct.definition.id));
        }
        );

        Singleton<IAPManager>.Instance.Purchase("kr.co.dalnotix.whaleshooter.noads");
    }

    public void ButtonFreeCoin()
	{
        Sound.PlayEff(Sound.eType.FX_CLICK);

        PopupADS popup = Popup.Make<PopupADS>("PopupADS");
        popup.Show(MenuManager.rtMainCanvas, delegate ()
        {
           
        });
	}

    public void ButtonOption()
	{
		Sound.PlayEff(Sound.eType.FX_CLICK);

        PopupOption popup = Popup.Make<PopupOption>("PopupOption");
        popup.Show(MenuManager.rtMainCanvas, delegate ()
        {
        });
	}

    public void ButtonMoreGame()
    {
        MoreGame.Show(false);
    }

    public void ButtonWelcomePack()
    {
        Sound.PlayEff(Sound.eType.FX_CLICK);
        
        PopupWelcomeShop popup = Popup.Make<PopupWelcomeShop>("PopupWelcomeShop");
        popup.Show(MenuManager.rtMainCanvas, true, delegate ()
        {
        });
    }

    public void Cheat()
	{
        
	}
}
