/*
 * Shows a loading screen between scenes, and for replays of the game it may show an interstitial
 * ad first. The static LoadScene records the target scene, decides whether an ad is due and opens
 * the Loading scene. A new instance's Awake then shows a random costume with its name and
 * description and starts the ad if one is flagged. Start waits for the ad to close, sets the
 * banners, frees memory and loads the target additively. Once the target reports it is ready, the
 * Loading scene is unloaded, and Update animates the dots of the loading text meanwhile.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using System.Collections;
using SOLVITIX;
using UnityEngine.UI;
using System;
using Firebase.Analytics;

public class LoadingCanvas : MonoBehaviour
{
	[SerializeField]
	private CharacterWhale objCharacter;
	[SerializeField]
	private UITextFont textName;
	[SerializeField]
	private UITextFont textSkill;
	[SerializeField]
	private float fLoadingTime = 0.3f;
	[SerializeField]
	private Text textLoading;

	/// <summary>
	/// These statics outlive the scene switch and carry LoadScene's decision into the new
	/// LoadingCanvas instance.
	/// </summary>
	private static string szNextSceneName = string.Empty;
	private static bool bADSShow = false;
	private static int nADSCount = 0;

	private void Awake()
	{
		// The upper bound of the integer Range is exclusive, so n is 1 to 9.
		int n = UnityEngine.Random.Range(1, 10);
		objCharacter.SetCostume(n);
		Costume.Book book = Costume.GetBook(n);
		textName.ID = book.NAME_TXT_ID;
		textSkill.ID = book.DESC_TXT_ID;


        // The flag stays true until the ad's close callback clears it, and Start polls it before
        // doing anything else.
        if (bADSShow)
        {
            Singleton<AdsManager>.Instance.ShowInterstitial(delegate ()
            {
                bADSShow = false;
            });
        }

		
	}

	IEnumerator Start()
	{
		Application.targetFrameRate = 60;

        while (bADSShow)
        {
            yield return null;
        }

        // With no score on stage 1, or after the no-ads purchase, both banners are hidden.
        // Otherwise only the top banner is shown.
        if (Stage.GetScore(1) <= 0)
        {
            Singleton<AdsManager>.Instance.HideBanner(AdsManager.BANNERTYPE.TOP);
            Singleton<AdsManager>.Instance.HideBanner(AdsManager.BANNERTYPE.MIDDLE);
        }
        else
        {
            if (User.SAVE_DATA.is_noads)
            {
                Singleton<AdsManager>.Instance.HideBanner(AdsManager.BANNERTYPE.TOP);
                Singleton<AdsManager>.Instance.HideBanner(AdsManager.BANNERTYPE.MIDDLE);
            }
            else
            {
                Singleton<AdsManager>.Instance.ShowBanner(AdsManager.BANNERTYPE.TOP);
                Singleton<AdsManager>.Instance.HideBanner(AdsManager.BANNERTYPE.MIDDLE);
            }
        }

		System.GC.Collect();
        yield return Resources.UnloadUnusedAssets();

		AsyncOperation async = SceneManager.LoadSceneAsync(szNextSceneName, LoadSceneMode.Additive);
		async.allowSceneActivation = false;

        float t = Time.realtimeSinceStartup;
        // While activation is held back, Unity keeps progress below 1, so this wait usually ends
        // on the one-second limit.
        while (Time.realtimeSinceStartup - t < 1.0f && (!async.isDone && async.progress < 1))
		{
            yield return null;
		}

		async.allowSceneActivation = true;

		// LoadScene resets GameLoading to 0 only for Game loads. For other targets a value left
		// from an earlier load can end this wait at once.
		while (PlayerPrefs.GetInt("GameLoading") == 0)
		{
            yield return null;
		}

		SceneManager.UnloadSceneAsync("Loading");
	}

	private void Update()
	{
		fTime += Time.deltaTime;
		if (fTime > fLoadingTime)
		{
			fTime = 0;

			// Every fLoadingTime seconds the text moves to the next of the four strings and wraps
			// back to the first.
			nTextFrame++;
			if (nTextFrame > TEXT_LOADINGS.Length - 1)
			{
				nTextFrame = 0;
			}
			textLoading.text = TEXT_LOADINGS[nTextFrame];
		}
	}

	private float fTime = 0;
    public static void LoadScene(string _szNextScene, string _szCurrScene)
	{
		// An interstitial is due only when ads are not removed, the call replays Game from Game,
		// the configured stage has a score, enough loads have been counted and an ad is loaded.
		// With a play count of 3, the fourth counted load shows the ad. The counter then restarts
		// at 1, because the increment runs after the reset.
		if (_szNextScene == "Game")
		{
            bADSShow = false;

            if (User.SAVE_DATA.is_noads == false)
            {
                if (_szCurrScene == "Game" && Stage.GetScore(Singleton<AdsManager>.Instance.ads_show_stage) > 0 && nADSCount >= Singleton<AdsManager>.Instance.ads_show_play_count && Singleton<AdsManager>.Instance.IsLoadedInterstitial())
                {
                    bADSShow = true;
                    nADSCount = 0;
                }
                nADSCount++;
            }
			szNextSceneName = _szNextScene;
			PlayerPrefs.SetInt("GameLoading", 0);
			SceneManager.LoadScene("Loading");
		}
		else
		{
			// Other targets skip the ad logic and do not reset GameLoading.
			szNextSceneName = _szNextScene;
			SceneManager.LoadScene("Loading");
		}
	}

	
	private int nTextFrame;
	private static string[] TEXT_LOADINGS = { "NOW LOADING", "NOW LOADING.", "NOW LOADING..", "NOW LOADING..." };
}
