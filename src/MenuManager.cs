/*
 * Sets up the Menu scene: Awake publishes its RectTransform for popups, maps the back key to the
 * exit popup, initializes both canvases and opens the stage list or the title view. Start makes
 * Menu the active scene, prepares the MoreGame popup on launches after the first, sets MenuLoading
 * to 1 so AppStart can unload, and may log in to the game center. The three Check methods, which
 * MenuCanvas calls every frame, share one rule: when the stored time is earlier than now and on
 * another calendar day, they do the daily update and store now.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using SOLVITIX;

public class MenuManager : MonoBehaviour
{
	public MenuCanvas objMenuCanvas;
	public StageCanvas objStageCanvas;
	/// <summary>
	/// This static is set in Awake, so popups opened from other classes can use it without a
	/// reference.
	/// </summary>
	public static RectTransform rtMainCanvas;

	private void Awake()
	{
		rtMainCanvas = GetComponent<RectTransform>();
		Application.targetFrameRate = 60;
        Singleton<AndroidKeyMgr>.Instance.Clear();
        Singleton<AndroidKeyMgr>.Instance.AddBackKeyEvent(ShowPopupExit);

        objMenuCanvas.Init();
		objStageCanvas.Init();

        MoreGamePopupData.Instance.Init();

        // The StageMenuOn request is used once and then reset to 0, so a later menu load shows the
        // title again.
        if (PlayerPrefs.GetInt("StageMenuOn", 0) == 1)
        {
            objStageCanvas.OpenStageCanvas();
        }
        else
        {
            Sound.PlayBgm(Sound.eType.BG_TITLE_MAIN, true);
            objStageCanvas.gameObject.SetActive(false);
        }
        PlayerPrefs.SetInt("StageMenuOn", 0);
    }

	private void Start()
	{
        SceneManager.SetActiveScene(SceneManager.GetSceneByName("Menu"));
        // MenuLoading is 0 only on the first menu load after AppStart. FIRST_START keeps the
        // MoreGame popup off the very first launch and allows it on later ones.
        if (PlayerPrefs.GetInt("MenuLoading", 0) == 0)
        {
            if (PlayerPrefs.GetInt("FIRST_START", 0) == 0)
            {
                PlayerPrefs.SetInt("FIRST_START", 1);
            }
            else
            {
                MoreGame.bShowReady = true;
            }
        }

        // This releases the wait at the end of AppStart.GoToGameRoutine.
        PlayerPrefs.SetInt("MenuLoading", 1);

        // Login runs when the player logged in before, or always on iPhone and macOS.
        if (User.SAVE_DATA.is_login || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
		{
            User.LoginGameCenter(delegate (bool _success)
            {
            });
        }
    }

    private void ShowPopupExit()
	{
		PopupExit popup = Popup.Make<PopupExit>("PopupExit");
		popup.Show(this.GetComponent<RectTransform>(), delegate ()
		{
        });
	}

    public void CheckDailyReward()
    {
        DateTime timePrefs = new DateTime(User.SAVE_DATA.login_time);
        DateTime currentTime = System.DateTime.Now;

        // If the clock is set back, the stored ticks are not earlier, so no reward is given. A
        // login at 23:50 followed by a check at 00:10 the next day counts as a new day.
        if (timePrefs.Ticks < currentTime.Ticks)
        {
            if (timePrefs.Year != currentTime.Year ||
                timePrefs.Month != currentTime.Month ||
                timePrefs.Day != currentTime.Day)
            {
                // Returning before login_time is updated means the reward is retried on a later
                // check, once no PopupOption child is found.
                if (transform.Find("PopupOption") != null)
                {
                    return;
                }

                // nGiftDay cycles from 1 to 7: 7 goes back to 1, and any other value goes up by
                // one, so 0 becomes 1.
                if (User.SAVE_DATA.nGiftDay >= 7)
                {
                    User.SAVE_DATA.nGiftDay = 1;
                }
                else
                {
                    User.SAVE_DATA.nGiftDay = User.SAVE_DATA.nGiftDay + 1;
                }

                // The new time is saved before the popup opens, so the per-frame calls from
                // MenuCanvas do not open the reward again.
                User.SAVE_DATA.login_time = currentTime.Ticks;
                User.Save();

                PopupDailyBonus popup = Popup.Make<PopupDailyBonus>("PopupDailyBonus");
                popup.Show(GetComponent<RectTransform>(), User.SAVE_DATA.nGiftDay, delegate ()
                {
                });
            }
        }
    }

    public void CheckDailyQuest()
    {
        DateTime timePrefs = new DateTime(QuestDaily.SAVE_DATA.quest_time);
        DateTime currentTime = System.DateTime.Now;

        if (timePrefs.Ticks < currentTime.Ticks)
        {
            if (timePrefs.Year != currentTime.Year ||
                timePrefs.Month != currentTime.Month ||
                timePrefs.Day != currentTime.Day)
            {
                // The quest reset and its new time are saved together, so the reset happens once
                // per calendar day.
                QuestDaily.QuestDailyReset();
                QuestDaily.SAVE_DATA.quest_time = currentTime.Ticks;
                QuestDaily.Save();
            }
        }
    }

    public void CheckDailyAds()
    {
        DateTime timePrefs = new DateTime(DailyAds.SAVE_DATA.daily_time);
        DateTime currentTime = System.DateTime.Now;

        if (timePrefs.Ticks < currentTime.Ticks)
        {
            if (timePrefs.Year != currentTime.Year ||
                timePrefs.Month != currentTime.Month ||
                timePrefs.Day != currentTime.Day)
            {
                DailyAds.SAVE_DATA.daily_time = currentTime.Ticks;
                // The daily ad slot restarts at 0, which MenuCanvas uses to look up its wait time.
                DailyAds.SAVE_DATA.currentAds = 0;
                DailyAds.Save();
            }
        }
    }
}
