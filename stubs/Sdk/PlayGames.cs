// Stands in for Google Play Games (GooglePlayGames): a local player signs in; saved games in a local folder; achievements and leaderboards in memory.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace GooglePlayGames
{
    public enum SavedGameRequestStatus { Success = 1, AuthenticationError = -3, BadInputError = -4 }

    public class SavedGameMetadata
    {
        public string Filename { get; internal set; }
    }

    public class PlayGamesAchievement
    {
        public string id;
        public bool completed;
    }

    public class SavedGameClient
    {
        private readonly PlayGamesPlatform platform;
        internal SavedGameClient(PlayGamesPlatform _platform) { platform = _platform; }

        private string PathOf(string szName)
        {
            string szDir = Path.Combine(Application.persistentDataPath, "savedgames", platform.localUserId);
            Directory.CreateDirectory(szDir);
            return Path.Combine(szDir, Path.GetFileName(szName));
        }

        public void OpenWithAutomaticConflictResolution(string filename, Action<SavedGameRequestStatus, SavedGameMetadata> callback)
        {
            if (!platform.IsAuthenticated()) { callback(SavedGameRequestStatus.AuthenticationError, null); return; }
            if (string.IsNullOrEmpty(filename)) { callback(SavedGameRequestStatus.BadInputError, null); return; }
            callback(SavedGameRequestStatus.Success, new SavedGameMetadata { Filename = filename });
        }

        public void CommitUpdate(SavedGameMetadata metadata, byte[] data, Action<SavedGameRequestStatus, SavedGameMetadata> callback)
        {
            if (!platform.IsAuthenticated()) { callback(SavedGameRequestStatus.AuthenticationError, null); return; }
            File.WriteAllBytes(PathOf(metadata.Filename), data);
            Engine.Calls.Add("PlayGames.CommitUpdate " + metadata.Filename + " " + data.Length);
            callback(SavedGameRequestStatus.Success, metadata);
        }

        public void ReadBinaryData(SavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> callback)
        {
            if (!platform.IsAuthenticated()) { callback(SavedGameRequestStatus.AuthenticationError, null); return; }
            string szPath = PathOf(metadata.Filename);
            Engine.Calls.Add("PlayGames.ReadBinaryData " + metadata.Filename);
            callback(SavedGameRequestStatus.Success, File.Exists(szPath) ? File.ReadAllBytes(szPath) : new byte[0]);
        }
    }

    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform s_Instance;
        public static PlayGamesPlatform Instance { get { if (s_Instance == null) s_Instance = new PlayGamesPlatform(); return s_Instance; } }

        private bool bAuthenticated;
        private readonly Dictionary<string, bool> dicAchievement = new Dictionary<string, bool>();
        private readonly Dictionary<string, long> dicScore = new Dictionary<string, long>();
        public string localUserId { get { return "local_player"; } }
        public SavedGameClient SavedGame { get; private set; }

        private PlayGamesPlatform() { SavedGame = new SavedGameClient(this); }

        public static PlayGamesPlatform Activate() { Engine.Calls.Add("PlayGames.Activate"); return Instance; }

        public void Authenticate(Action<bool> callback)
        {
            // Sign-in always succeeds here and answers at once; the real sign-in can fail or be
            // cancelled, and it answers later.
            bAuthenticated = true;
            Engine.Calls.Add("PlayGames.Authenticate");
            if (callback != null) callback(true);
        }

        public bool IsAuthenticated() { return bAuthenticated; }

        public void SignOut() { bAuthenticated = false; Engine.Calls.Add("PlayGames.SignOut"); }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (bAuthenticated)
            {
                long nOld;
                // Only a higher score replaces the kept one, whatever the board's order; Play
                // Games boards can also rank lower scores as better.
                if (!dicScore.TryGetValue(board, out nOld) || score > nOld) dicScore[board] = score;
                Engine.Calls.Add("PlayGames.ReportScore " + board + " " + score);
            }
            if (callback != null) callback(bAuthenticated);
        }

        public void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            // Progress below 100 is ignored here, while Play Games also uses such progress to
            // reveal or advance achievements.
            if (bAuthenticated && progress >= 100.0)
            {
                dicAchievement[achievementId] = true;
                Engine.Calls.Add("PlayGames.UnlockAchievement " + achievementId);
            }
            if (callback != null) callback(bAuthenticated);
        }

        public void LoadAchievements(Action<PlayGamesAchievement[]> callback)
        {
            List<PlayGamesAchievement> list = new List<PlayGamesAchievement>();
            // Lists only achievements unlocked through ReportProgress since start; the real call
            // lists every achievement of the game with its state.
            if (bAuthenticated)
                foreach (KeyValuePair<string, bool> kv in dicAchievement) list.Add(new PlayGamesAchievement { id = kv.Key, completed = kv.Value });
            if (callback != null) callback(list.ToArray());
        }

        public void ShowAchievementsUI() { Engine.Calls.Add("PlayGames.ShowAchievementsUI"); }
        public void ShowLeaderboardUI(string leaderboardId) { Engine.Calls.Add("PlayGames.ShowLeaderboardUI " + leaderboardId); }
    }
}
