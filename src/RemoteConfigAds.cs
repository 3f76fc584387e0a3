/*
 * Holds three comma-separated strings that configure free ad rewards, starting from built-in
 * defaults. ExecuteInit runs once: it registers the same defaults with Firebase Remote Config and
 * starts a coroutine. The coroutine fetches, activates the result on success, then copies the
 * three values back into the public fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Firebase.RemoteConfig;
using SOLVITIX;

// 무료 광고 보상 설정 (Firebase Remote Config). 광고 순서별로 콤마 구분 10개.
public class RemoteConfigAds : Singleton<RemoteConfigAds>
{
    private const string DEFAULT_ADSCOUNT = "30,1,50,1,80,1,100,1,150,200";                                 // 보상 수량
    private const string DEFAULT_ADSREWARD = "GOLD,ITEM1,GOLD,ITEM2,GOLD,ITEM3,GOLD,PIECE,GOLD,GOLD";       // 보상 종류 (GOLD, ITEM1~3, PIECE)
    private const string DEFAULT_ADSTIME = "0,60,120,180,240,300,360,420,480,540";                           // 이전 광고 후 대기 시간(초)

    /// <summary>
    /// Code that reads these fields before the fetch finishes sees the built-in defaults.
    /// </summary>
    public string adscount = DEFAULT_ADSCOUNT;
    public string adsreward = DEFAULT_ADSREWARD;
    public string adstime = DEFAULT_ADSTIME;

    private bool bInit = false;

    public void ExecuteInit()
    {
        if (bInit)
            return;
        bInit = true;
        Dictionary<string, object> dicDefault = new Dictionary<string, object>();
        dicDefault.Add("adscount", DEFAULT_ADSCOUNT);
        dicDefault.Add("adsreward", DEFAULT_ADSREWARD);
        dicDefault.Add("adstime", DEFAULT_ADSTIME);
        FirebaseRemoteConfig.SetDefaults(dicDefault);
        StartCoroutine(FetchRoutine());
    }

    private IEnumerator FetchRoutine()
    {
        // A zero cache expiration asks for a fresh fetch on every init.
        Task task = FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero);
        while (!task.IsCompleted)
            yield return null;
        // When the fetch fails, nothing is activated, and the reads below return the values
        // already active or the registered defaults.
        if (task.Status == TaskStatus.RanToCompletion)
            FirebaseRemoteConfig.ActivateFetched();
        adscount = GetValue("adscount", DEFAULT_ADSCOUNT);
        adsreward = GetValue("adsreward", DEFAULT_ADSREWARD);
        adstime = GetValue("adstime", DEFAULT_ADSTIME);
    }

    private string GetValue(string _szKey, string _szDefault)
    {
        string szValue = FirebaseRemoteConfig.GetValue(_szKey).StringValue;
        // An empty remote string falls back to the built-in default.
        return string.IsNullOrEmpty(szValue) ? _szDefault : szValue;
    }
}
