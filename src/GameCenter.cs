/*
 * Wraps Google Play Games sign-in, saved games, leaderboards and achievements behind static calls.
 * Login activates the platform once and then authenticates. Saving and loading open a named
 * snapshot with automatic conflict resolution, then either commit UTF-8 bytes or read them back.
 * Achievement completion is cached in dicAchievement, which LoadAchievement and UnlockAchievement
 * fill and Logout clears. Every call that needs a signed-in player checks Authenticated first.
 * When it fails, the call reports false or null through its callback without touching the
 * platform.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GooglePlayGames;

// 구글 플레이 게임즈: 로그인, 클라우드 저장, 업적, 리더보드
public class GameCenter
{
    private static bool bActivate = false;
    /// <summary>
    /// Completion state keyed by achievement id. IsUnlockAchievement reads only this cache, so it
    /// returns false until LoadAchievement has filled it or UnlockAchievement has succeeded.
    /// </summary>
    private static Dictionary<string, bool> dicAchievement = new Dictionary<string, bool>();

    public static bool Authenticated
    {
        // bActivate is tested first, so IsAuthenticated is never queried before Activate has run.
        get { return bActivate && PlayGamesPlatform.Instance.IsAuthenticated(); }
    }

    public static void Login(Action<bool> _callback)
    {
        // Activate runs once per process. Later logins only authenticate again.
        if (!bActivate)
        {
            PlayGamesPlatform.Activate();
            bActivate = true;
        }
        PlayGamesPlatform.Instance.Authenticate((bool _bSuccess) =>
        {
            if (_callback != null)
                _callback(_bSuccess);
        });
    }

    public static void Logout()
    {
        if (bActivate)
            PlayGamesPlatform.Instance.SignOut();
        // The cache is cleared even when the platform was never activated.
        dicAchievement.Clear();
    }

    public static void SaveGame(string _szName, string _szData, Action<bool> _callback)
    {
        if (!Authenticated)
        {
            if (_callback != null)
                _callback(false);
            return;
        }
        SavedGameClient client = PlayGamesPlatform.Instance.SavedGame;
        // Saving takes two steps, open then commit. A failure at either step ends with the
        // callback receiving false.
        client.OpenWithAutomaticConflictResolution(_szName, (SavedGameRequestStatus _status, SavedGameMetadata _meta) =>
        {
            if (_status != SavedGameRequestStatus.Success)
            {
                if (_callback != null)
                    _callback(false);
                return;
            }
            // A null string is stored as an empty byte array.
            client.CommitUpdate(_meta, Encoding.UTF8.GetBytes(_szData ?? string.Empty), (SavedGameRequestStatus _status2, SavedGameMetadata _meta2) =>
            {
                if (_callback != null)
                    _callback(_status2 == SavedGameRequestStatus.Success);
            });
        });
    }

    // 저장된 데이터가 없거나 실패하면 null
    public static void LoadGame(string _szName, Action<string> _callback)
    {
        if (!Authenticated)
        {
            if (_callback != null)
                _callback(null);
            return;
        }
        SavedGameClient client = PlayGamesPlatform.Instance.SavedGame;
        client.OpenWithAutomaticConflictResolution(_szName, (SavedGameRequestStatus _status, SavedGameMetadata _meta) =>
        {
            if (_status != SavedGameRequestStatus.Success)
            {
                if (_callback != null)
                    _callback(null);
                return;
            }
            client.ReadBinaryData(_meta, (SavedGameRequestStatus _status2, byte[] _data) =>
            {
                string szData = null;
                // An empty snapshot and a failed read both yield null, so the caller cannot tell
                // them apart.
                if (_status2 == SavedGameRequestStatus.Success && _data != null && _data.Length > 0)
                    szData = Encoding.UTF8.GetString(_data);
                if (_callback != null)
                    _callback(szData);
            });
        });
    }

    public static void ReportLeaderboard(string _szID, long _lScore)
    {
        if (Authenticated)
            PlayGamesPlatform.Instance.ReportScore(_lScore, _szID, null);
    }

    public static void LoadAchievement(Action<bool> _callback)
    {
        if (!Authenticated)
        {
            if (_callback != null)
                _callback(false);
            return;
        }
        PlayGamesPlatform.Instance.LoadAchievements((PlayGamesAchievement[] _arr) =>
        {
            // The cache is cleared before it is refilled, so ids missing from the new list do not
            // keep stale values.
            dicAchievement.Clear();
            for (int i = 0; i < _arr.Length; i++)
                dicAchievement[_arr[i].id] = _arr[i].completed;
            if (_callback != null)
                _callback(true);
        });
    }

    public static bool IsUnlockAchievement(string _szID)
    {
        bool bUnlock;
        // An id that is not in the cache counts as locked.
        return dicAchievement.TryGetValue(_szID, out bUnlock) && bUnlock;
    }

    public static void UnlockAchievement(string _szID, Action<bool> _callback)
    {
        if (!Authenticated)
        {
            if (_callback != null)
                _callback(false);
            return;
        }
        // A progress of 100.0 marks the achievement complete. The cache is updated only when the
        // report succeeds.
        PlayGamesPlatform.Instance.ReportProgress(_szID, 100.0, (bool _bSuccess) =>
        {
            if (_bSuccess)
                dicAchievement[_szID] = true;
            if (_callback != null)
                _callback(_bSuccess);
        });
    }

    public static void ShowAchievementsUI()
    {
        if (Authenticated)
            PlayGamesPlatform.Instance.ShowAchievementsUI();
    }

    public static void ShowLeaderboardUI()
    {
        if (Authenticated)
            PlayGamesPlatform.Instance.ShowLeaderboardUI(GPGSIds.leaderboard_star_score);
    }
}
