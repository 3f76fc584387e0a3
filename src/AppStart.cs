/*
 * Runs the app's first scene: it sets global runtime options, replaces the two scheduled local
 * notifications, starts shared helpers and resets the flags that the menu scene reads. A player
 * who has not accepted the three agreements sees their localized texts and ticks them. When
 * acceptance was stored earlier, the transition starts on the first frame instead. Update mirrors
 * the four flags onto the yes/no checkbox objects every frame and starts DelayAllCheck once all
 * are accepted. GoToGameRoutine then fades the logo while the Menu scene loads additively, waits
 * until Menu reports it is ready, and unloads this scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using SOLVITIX;
using UnityEngine.UI;

public class AppStart : MonoBehaviour
{
    /// <summary>
    /// The three per-item flags are flipped by the Button handlers. bAllCheck latches true when all
    /// three are set or the accept-all button is pressed, and nothing in this class sets it back to
    /// false.
    /// </summary>
    private bool bCheck1, bCheck2, bCheck3, bAllCheck;
    /// <summary>
    /// Update tests its start condition every frame, so this flag makes sure DelayAllCheck is
    /// started only once.
    /// </summary>
    private bool bGoToGame;

    public Text textItem1, textItem2, textItem3;
    public GameObject ItemCheckBoxYes1, ItemCheckBoxNo1, ItemCheckBoxYes2, ItemCheckBoxNo2, ItemCheckBoxYes3, ItemCheckBoxNo3, ItemCheckBoxYesAll, ItemCheckBoxNoAll;
    public GameObject objBlackCover;

    public Image imgLogo;
    /// <summary>
    /// Durations in seconds of the logo fade-in, the full-opacity hold and the fade-out in
    /// GoToGameRoutine.
    /// </summary>
    private float fLogoFadeIn = 0.7f;
    private float fLogoFadeStop = 0.6f;
    private float fLogoFadeOut = 0.6f;

    private void Awake()
    {
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Input.multiTouchEnabled = false;
        // The long tick count is cast to int, which keeps only its low 32 bits in the default
        // unchecked context.
        UnityEngine.Random.InitState((int)DateTime.Now.Ticks);

        // Ids 1 and 2 are the same ids scheduled below, so each launch clears the old schedule
        // before setting it again.
        NativeUtil.Instance.CancelScheduleLocalNotification(1);
        NativeUtil.Instance.CancelScheduleLocalNotification(2);
        NativeUtil.Instance.ClearLocalNotifications();

        NativeUtil.Instance.RegisterForNotifications();
        // Both notifications use the same channel, title and texts; they differ only in id and in
        // the two time arguments.
        NativeUtil.Instance.ScheduleLocalNotification1Day("Default", NativeUtil.Instance.GetAppName(), 1,
            "ic_notify", TextData.GetText(1), TextData.GetText(14), 13, 30, true, true);
        NativeUtil.Instance.ScheduleLocalNotification1Day("Default", NativeUtil.Instance.GetAppName(), 2,
            "ic_notify", TextData.GetText(1), TextData.GetText(14), 16, 30, true, true);

        CFont.Init();

        MoreGame.Init();
        PopupADReward.Init();

        FirebaseManager.Init();

        // MenuManager.Start treats MenuLoading 0 as the first menu load of this run and later sets
        // it to 1, which is what GoToGameRoutine waits for. StageMenuOn 0 makes the menu open on
        // its title view.
        PlayerPrefs.SetInt("MenuLoading", 0);
        PlayerPrefs.SetInt("StageMenuOn", 0);

        // Agreements were accepted on an earlier launch, so the terms UI is skipped and the first
        // Update starts the transition.
        if(PlayerPrefs.GetInt("AllTerms", 0) == 1)
        {
            bAllCheck = true;
        }
        else
        {
            // Only a Korean system language gets the KR texts; every other language falls back to
            // EN.
            SystemLanguage eLanguage = Application.systemLanguage;
            if(eLanguage == SystemLanguage.Korean)
            {
                textItem1.text = ((TextAsset)Resources.Load("TermsText/Terms_TermsOfService_KR", typeof(TextAsset))).text;
                textItem2.text = ((TextAsset)Resources.Load("TermsText/Terms_PrivacyPolicy_KR", typeof(TextAsset))).text;
                textItem3.text = ((TextAsset)Resources.Load("TermsText/Terms_GDPR_KR", typeof(TextAsset))).text;
            }
            else
            {
                textItem1.text = ((TextAsset)Resources.Load("TermsText/Terms_TermsOfService_EN", typeof(TextAsset))).text;
                textItem2.text = ((TextAsset)Resources.Load("TermsText/Terms_PrivacyPolicy_EN", typeof(TextAsset))).text;
                textItem3.text = ((TextAsset)Resources.Load("TermsText/Terms_GDPR_EN", typeof(TextAsset))).text;
            }
            // Each text box is sized to 5% above its text's preferred height and moved down by
            // half that preferred height. For example, a preferred height of 800 gives a box
            // height of 840 and a local y of -400.
            textItem1.GetComponent<RectTransform>().sizeDelta = new Vector2(textItem1.GetComponent<RectTransform>().rect.width, textItem1.preferredHeight * 1.05f);
            textItem2.GetComponent<RectTransform>().sizeDelta = new Vector2(textItem2.GetComponent<RectTransform>().rect.width, textItem2.preferredHeight * 1.05f);
            textItem3.GetComponent<RectTransform>().sizeDelta = new Vector2(textItem3.GetComponent<RectTransform>().rect.width, textItem3.preferredHeight * 1.05f);
            textItem1.transform.localPosition = new Vector3(textItem1.transform.localPosition.x, -(textItem1.preferredHeight * 0.5f), textItem1.transform.localPosition.z);
            textItem2.transform.localPosition = new Vector3(textItem2.transform.localPosition.x, -(textItem2.preferredHeight * 0.5f), textItem2.transform.localPosition.z);
            textItem3.transform.localPosition = new Vector3(textItem3.transform.localPosition.x, -(textItem3.preferredHeight * 0.5f), textItem3.transform.localPosition.z);

            // The cover is hidden so the terms panel can be used; GoToGameRoutine turns it back
            // on.
            objBlackCover.SetActive(false);
        }
    }

    private void Update()
    {
        // The checkbox visuals are rebuilt from the flags on every frame, so the button handlers
        // only have to change the bools.
        if(bCheck1)
        {
            ItemCheckBoxYes1.SetActive(true);
            ItemCheckBoxNo1.SetActive(false);
        }
        else
        {
            ItemCheckBoxYes1.SetActive(false);
            ItemCheckBoxNo1.SetActive(true);
        }
        if (bCheck2)
        {
            ItemCheckBoxYes2.SetActive(true);
            ItemCheckBoxNo2.SetActive(false);
        }
        else
        {
            ItemCheckBoxYes2.SetActive(false);
            ItemCheckBoxNo2.SetActive(true);
        }
        if (bCheck3)
        {
            ItemCheckBoxYes3.SetActive(true);
            ItemCheckBoxNo3.SetActive(false);
        }
        else
        {
            ItemCheckBoxYes3.SetActive(false);
            ItemCheckBoxNo3.SetActive(true);
        }

        if (bAllCheck)
        {
            ItemCheckBoxYesAll.SetActive(true);
            ItemCheckBoxNoAll.SetActive(false);
        }
        else
        {
            ItemCheckBoxYesAll.SetActive(false);
            ItemCheckBoxNoAll.SetActive(true);
        }

        // Ticking the third item by hand sets the latch here, which also locks the individual
        // toggles.
        if(bCheck1 && bCheck2 && bCheck3)
        {
            bAllCheck = true;
        }

        if (bAllCheck && bGoToGame == false)
        {
            StartCoroutine(DelayAllCheck());
        }
    }

    IEnumerator DelayAllCheck()
    {
        // The guard is set before the first yield, so the Update on the next frame cannot start a
        // second copy.
        bGoToGame = true;

        // A returning player goes straight on. A new player sees the ticked boxes for 0.3 s before
        // acceptance is saved.
        if (PlayerPrefs.GetInt("AllTerms", 0) == 1)
        {
        }
        else
        {
            yield return new WaitForSeconds(0.3f);
            PlayerPrefs.SetInt("AllTerms", 1);
        }

        StartCoroutine(GoToGameRoutine());
    }

    public void ButtonCheck1()
    {
        // Once everything is accepted, single items can no longer be unticked.
        if(bAllCheck == false)
        {
            bCheck1 = !bCheck1;
        }
    }

    public void ButtonCheck2()
    {
        if (bAllCheck == false)
        {
            bCheck2 = !bCheck2;
        }
    }

    public void ButtonCheck3()
    {
        if (bAllCheck == false)
        {
            bCheck3 = !bCheck3;
        }
    }

    public void ButtonAllCheck()
    {
        // Setting all four flags lets Update draw every box as ticked and start the transition on
        // the next frame.
        bCheck1 = true;
        bCheck2 = true;
        bCheck3 = true;
        bAllCheck = true;
    }

    IEnumerator GoToGameRoutine()
    {
        float fTime = 0;
        float fDelay = 0.3f;

        if (PlayerPrefs.GetInt("AllTerms", 0) == 1)
        {
            fDelay = 0.05f;
        }
        // The cover is shown before the logo fades in over it.
        objBlackCover.SetActive(true);

        while (fTime < fDelay)
        {
            fTime += Time.deltaTime;

            yield return null;
        }

        fTime = 0;
        while (fTime < fLogoFadeIn)
        {
            fTime += Time.deltaTime;
            // Alpha rises linearly from 0 to 1; for example, at fTime 0.35 with a 0.7 s fade,
            // alpha is 0.5.
            imgLogo.color = new Color(1, 1, 1, fTime / fLogoFadeIn);
            yield return null;
        }

        // Menu loads additively in the background while the logo is on screen. Its activation is
        // held back until the fade-out ends.
        AsyncOperation async = SceneManager.LoadSceneAsync("Menu", LoadSceneMode.Additive);
        async.allowSceneActivation = false;

        fTime = 0;
        // The last loop step can overshoot fLogoFadeIn, so alpha is set to exactly 1 for the hold.
        imgLogo.color = new Color(1, 1, 1, 1);
        while (fTime < fLogoFadeStop)
        {
            fTime += Time.deltaTime;
            yield return null;
        }

        // Ads, purchasing and remote config start during the hold, before the Menu scene
        // activates.
        Singleton<AdsManager>.Instance.ExecuteInit();
        Singleton<IAPManager>.Instance.ExecuteInit();
        Singleton<RemoteConfigAds>.Instance.ExecuteInit();

        fTime = 0;
        while (fTime < fLogoFadeOut)
        {
            fTime += Time.deltaTime;
            imgLogo.color = new Color(1, 1, 1, 1 - (fTime / fLogoFadeOut));
            yield return null;
        }
        // The fade-out's last step can leave alpha off zero, so it is set exactly.
        imgLogo.color = new Color(1, 1, 1, 0);

        async.allowSceneActivation = true;

        // This scene, with its cover, stays loaded until MenuManager.Start writes MenuLoading = 1.
        while (PlayerPrefs.GetInt("MenuLoading") == 0)
        {
            yield return null;
        }

        SceneManager.UnloadSceneAsync("AppStart");
    }
}
