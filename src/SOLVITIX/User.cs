/*
 * Holds the player's save data in one static struct and persists it as JSON in PlayerPrefs. The
 * static constructor fills in defaults and then calls Load, which replaces them with the stored
 * copy or, when nothing is stored, saves the defaults. Changes to SAVE_DATA or GOLD stay in memory
 * until Save is called. The class also wraps Game Center login, leaderboard reporting and
 * achievement reporting.
 */
using System;
using UnityEngine;

namespace SOLVITIX
{
    public class User
    {
        #region [변수 및 상수 선언]
        /// <summary>
        /// PlayerPrefs key under which the JSON string is stored.
        /// </summary>
        private const string	SAVE_KEY	                    = "user_save.dat";

        [Serializable]
        public struct Data
        {
            public string			id;
            public int				gold;
			public SystemLanguage	language;

            public bool				is_bgm;
            public bool				is_fx;

            public bool				is_login;
            public long				cloud_save_time;
            public long				login_time;
            public long				gift_time;

            public bool				is_review;

            public int              nGiftDay;
            public int              nResultBoxGage;

            public bool             is_noads;

            public bool             is_welcomepack;

            public bool             is_newusergift;
        }

        public static Data				SAVE_DATA;
        #endregion

        #region ★★★★★ Init Save Data ★★★★★
        /// <summary>
        /// Runs on first use of User, and reads Balance and TextData to build its defaults.
        /// </summary>
        static User()
        {
            SAVE_DATA								= new Data();
            SAVE_DATA.id							= string.Empty;
            SAVE_DATA.gold							= (int)Balance.GetVaule(Balance.eType.START_GOLD);
			SAVE_DATA.language						= TextData.GetSystemLanguage(TextData.GetIDX(Application.systemLanguage));
            SAVE_DATA.is_bgm						= true;
            SAVE_DATA.is_fx							= true;
            SAVE_DATA.is_login						= false;
            SAVE_DATA.cloud_save_time				= 0;
            SAVE_DATA.login_time				    = 0;
            SAVE_DATA.gift_time				        = 0;
            SAVE_DATA.is_review						= false;
            SAVE_DATA.nGiftDay				        = 0;
            SAVE_DATA.nResultBoxGage                = 0;
            SAVE_DATA.is_noads                      = false;
            SAVE_DATA.is_welcomepack                = false;
            SAVE_DATA.is_newusergift                = false;
            // Called last so that a stored copy replaces every default. FromJson builds a fresh
            // struct, so a field missing from the stored JSON comes back as zero, false or null
            // rather than the default set above.
            Load();
        }
        #endregion

        #region [보유 Gold 프로퍼티]
        public static int GOLD
        {
            get
            {
               return SAVE_DATA.gold;
            }
            set
            {
                // Clamps to 0..999999999, so adding 5 to 999999998 stores 999999999; the setter
                // does not save.
                if (value < 0) value = 0;
                else if (value > 999999999) value = 999999999;

                SAVE_DATA.gold = value;
            }
        }
        public static bool IsTermsUse
        {
            get
            {
                // Kept in its own PlayerPrefs key outside SAVE_DATA; any non-zero value reads as
                // true.
                return PlayerPrefs.GetInt("TermsUse", 0) == 0 ? false : true;
            }
            set
            {
                PlayerPrefs.SetInt("TermsUse", value ? 1 : 0);
            }
        }

        /// <summary>
        /// Not part of SAVE_DATA, so it is not persisted and starts at 0 on every run.
        /// </summary>
        public static int UseFreeContinueCnt
        {
            get;set;
        }
        #endregion

        #region [Save/Load 함수]
        public static void Save()
        {
            PlayerPrefs.SetString(SAVE_KEY, SaveDataToString());
        }

        public static void Load()
        {
            var save_json	= PlayerPrefs.GetString(SAVE_KEY, string.Empty);

            if (String.IsNullOrEmpty(save_json))
            {
                Save();
            }
            else
            {
                SAVE_DATA = JsonUtility.FromJson<Data>(save_json);
            }
        }

        public static string SaveDataToString()
        {
            return	JsonUtility.ToJson(SAVE_DATA);
        }

        /// <summary>
        /// Empty input is ignored; otherwise the whole struct is replaced and written back at once.
        /// </summary>
        public static void StringToSaveData(string _json)
        {
            if (!String.IsNullOrEmpty(_json))
            {
                SAVE_DATA	= JsonUtility.FromJson<Data>(_json);
                Save();    
            }
        }
        #endregion

        #region [Game Center]
        /// <summary>
        /// When already authenticated, this reports true at once without touching is_login.
        /// Otherwise is_login is saved only when the login result differs from it, and achievements
        /// are loaded after a successful login.
        /// </summary>
        public static void LoginGameCenter(Action<bool> _callback)
        {
            if (GameCenter.Authenticated)
            {
                if(_callback != null)
                    _callback(true);

                return;
            }

            GameCenter.Login(delegate(bool b)
            {
                if (SAVE_DATA.is_login != b)
                {
                    SAVE_DATA.is_login  = b;
                    Save();
                }
                
                if (b)
                    GameCenter.LoadAchievement(null);

                
                if (_callback != null)
                    _callback(b);
            });
        }

        public static void ReportLeaderboard()
        {
            if (GameCenter.Authenticated)
            {
                long	tScore  = 0;

                // The leaderboard score is the sum of stages 1 through Stage.MAX_CNT, accumulated
                // in a long.
                for (var i = 1; i <= Stage.MAX_CNT; i++)
                    tScore  += Stage.GetScore(i);
                
                GameCenter.ReportLeaderboard("LEADERBOARD_ID_PLACEHOLDER",tScore);
            }
        }

        public static void ReportAchievements()
        {
            if (GameCenter.Authenticated)
            {
                ReportAchievement(1);    
            }
        }

        /// <summary>
        /// Walks achievements from _id up to Achievement.MAX_CNT one at a time. Any achievement
        /// that has reached its target and is not yet unlocked gets unlocked. The next id is
        /// reported only from the unlock callback, whatever its result, so unlocks run one after
        /// another.
        /// </summary>
        private static void ReportAchievement(int _id)
        {
            if (_id < 1 || _id > Achievement.MAX_CNT) return;

            var book    = Achievement.GetBook(_id);

            if (Achievement.GetProgress(_id) >= book.Acv_Num && !GameCenter.IsUnlockAchievement(book.Acv_GPGS))
            {
                GameCenter.UnlockAchievement(book.Acv_GPGS, delegate(bool b)
                {
                    ReportAchievement(_id+1);
                });
            }
            else
                ReportAchievement(_id+1);
        }
        #endregion

        public static void ShowVideoAds(RectTransform _parent, System.Action<bool> _onFinish)
        {
        }
    }
}
