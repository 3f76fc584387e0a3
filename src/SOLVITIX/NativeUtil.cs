/*
 * Android bridge for the game, kept on one persistent GameObject. Awake takes the current
 * activity, initializes the native plugin class with the activity and this object's name, and
 * reads the real display pixels. Later helpers call through those static handles only when running
 * on Android, and fall back to fixed or Unity values elsewhere. Results from native code arrive as
 * string arguments to OnClick and onRequestPermissionsResult, which hand them to the single Action
 * saved by the matching request, so a newer request replaces an older pending one. Several getters
 * cache their first answer in static properties.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;

namespace SOLVITIX
{
	public class NativeUtil : MonoBehaviour
	{
        // SDK버전
        public static float SDKVersion { get; private set; }

		// AD ID
        public static string AdvertisingID { get; private set; }

		// 경로
        public static string DataPath { get; private set; }
		/// <summary>
		/// Filled lazily by GetExternalPath, as DataPath is by GetInternalPath; empty means not yet
		/// resolved.
		/// </summary>
		public static string PersistentDataPath { get; private set; }

		//해상도
		public static int DeviceWidth { get; protected set; }
		/// <summary>
		/// Holds the Screen size from Awake, replaced on Android by the display's pixel metrics.
		/// </summary>
		public static int DeviceHeight { get; protected set; }

        //권한 요청 콜백
        static Action<bool> mPermissionsResult = null;

        //네이티브 폴더
        static AndroidJavaObject mActivity = null;
        /// <summary>
        /// Both handles are set only in Awake on Android. The Android-only helpers dereference
        /// them, so Awake must have run first.
        /// </summary>
        static AndroidJavaObject mPlugin = null;

        /// <summary>
        /// Gate for both scheduling methods; set by RegisterForNotifications and never cleared in
        /// this class.
        /// </summary>
        static bool mIsRegisterNotification = false;

		static NativeUtil mInst = null;
		/// <summary>
		/// Returns the cached instance, else any NativeUtil in the scene, else a new GameObject
		/// with one added. The added component's Awake runs during AddComponent.
		/// </summary>
		public static NativeUtil Instance
		{
			get
			{
				if (mInst == null)
				{
					mInst = (NativeUtil)FindObjectOfType(typeof(NativeUtil));
					if (mInst == null)
					{
						var singletonObject = new GameObject(typeof(NativeUtil).ToString());
						mInst = singletonObject.AddComponent<NativeUtil>();
					}
				}
				return mInst;
			}
        }

		void Awake()
		{
			// A second NativeUtil finds the first through Instance and destroys its own
			// GameObject, leaving the static state with the first.
			if (Instance != this)
			{
				Destroy(gameObject);
				return;
			}

			mInst = this;
			// Renaming before plugin Init fixes the name passed to native code to the type name.
			name = typeof(NativeUtil).ToString();

			// DontDestroyOnLoad is only valid in play mode.
			if (Application.isPlaying)
			{
				DontDestroyOnLoad(gameObject);
			}

            // 해상도 초기화
            DeviceWidth = Screen.width;
            DeviceHeight = Screen.height;

            // The static null check limits native Init to the first Awake that reaches here.
            if (mPlugin == null && Application.platform == RuntimePlatform.Android)
            {
                //OnCreate 부분
                using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    mActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                    mPlugin = new AndroidJavaClass("solvitix.unityplugin.Util");
                    mPlugin.CallStatic("Init", new object[] { mActivity, name });

                    // 해상도 가져오기
                    using (new AndroidJavaClass("android.util.DisplayMetrics"))
                    using (AndroidJavaObject metrics = new AndroidJavaObject("android.util.DisplayMetrics"))
                    using (AndroidJavaObject windowManager = mActivity.Call<AndroidJavaObject>("getWindowManager"))
                    using (AndroidJavaObject display = windowManager.Call<AndroidJavaObject>("getDefaultDisplay"))
                    {
                        // getMetrics fills the metrics object in place; its pixel sizes override
                        // the Screen values set above.
                        display.Call("getMetrics", new object[] { metrics });
                        DeviceWidth = metrics.Get<int>("widthPixels");
                        DeviceHeight = metrics.Get<int>("heightPixels");
                    }
                }
            }
		}

        public void RegisterForNotifications()
		{
            mIsRegisterNotification = true;
		}

		public void ClearLocalNotifications()
		{
            CancelScheduleLocalNotificationAll();
		}

        /// <summary>
        /// Does nothing until notifications are registered, or when the message is empty or the
        /// interval is not positive. The fire time is now plus _interval seconds, sent as local
        /// date fields along with the interval and repeat flag; e.g. at 10:59:50 with 30 it fires
        /// at 11:00:20. _id goes third in the native argument list, after the channel strings.
        /// </summary>
        public void ScheduleLocalNotification(int _id, string _channelID, string _channelName, string _icon, string _title, string _msg, int _interval, bool _repeat)
		{
            if (mIsRegisterNotification == false || string.IsNullOrEmpty(_msg) || _interval <= 0)
                return;

            //테스트된 버전은 '현재시간 + n초' 이다
            DateTime dtFire = DateTime.Now.AddSeconds(_interval);

            if (Application.platform == RuntimePlatform.Android)
            {
                mPlugin.CallStatic("ScheduleLocalNotification", new object[] { _channelID, _channelName, _id, _icon, _title, _msg, dtFire.Year, dtFire.Month, dtFire.Day, dtFire.Hour, dtFire.Minute, dtFire.Second, _interval, _repeat });
            }
        }


        /// <summary>
        /// Schedules at _hour:_min each day: today if that time is still ahead, otherwise tomorrow.
        /// At 08:00 with 9:00 it is today at 09:00; at 09:00 or 20:00 it is tomorrow. _ignoreToday
        /// always moves it to tomorrow, and AddDays handles month ends. Seconds are sent as 0 and
        /// the interval as 86400. An hour outside 0-23 or a minute outside 0-59 makes the DateTime
        /// constructor throw.
        /// </summary>
        public void ScheduleLocalNotification1Day(string _channelID, string _channelName, int _id, string _icon, string _title, string _msg, int _hour, int _min, bool _repeat, bool _ignoreToday)
        {
            if (mIsRegisterNotification == false || string.IsNullOrEmpty(_msg))
                return;

            var now = DateTime.Now;
            var date = new DateTime(now.Year, now.Month, now.Day, _hour, _min, 0, 0);

            // 오늘 시간이 지났으면 다음날부터
            if (_ignoreToday || now.Ticks >= date.Ticks)
                date = date.AddDays(1);

            if (Application.platform == RuntimePlatform.Android)
            {
                mPlugin.CallStatic("ScheduleLocalNotification", new object[] { _channelID, _channelName, _id, _icon, _title, _msg, date.Year, date.Month, date.Day, date.Hour, date.Minute, 0, 60*60*24, _repeat });
            }
        }

        public void CancelScheduleLocalNotification(int _id)
        {
            if (Application.platform == RuntimePlatform.Android)
                mPlugin.CallStatic("CancelScheduleLocalNotification", new object[] {_id});
        }

        public void CancelScheduleLocalNotificationAll()
        {
            if (Application.platform == RuntimePlatform.Android)
                mPlugin.CallStatic("CancelScheduleLocalNotificationAll");
        }

        #region Util
        /// <summary>
        /// Cached once positive. Off Android it stays 9, which is below 23, so CheckPermission
        /// reports false and IsConfirmPermission true there; on Android it is the device's SDK_INT.
        /// </summary>
        public float GetSDKVersion()
        {
            if (SDKVersion <= 0)
            {
                SDKVersion = 9;
                if (Application.platform == RuntimePlatform.Android)
                {
                    using (var version = new AndroidJavaClass("android.os.Build$VERSION"))
                    {
                        SDKVersion = version.GetStatic<int>("SDK_INT");
                    }
                }
            }
            return SDKVersion;
        }

        /// <summary>
        /// Not cached; queries the package manager for this package's label on every call.
        /// </summary>
        public string GetAppName()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                using (AndroidJavaObject pm = mActivity.Call<AndroidJavaObject>("getPackageManager"))
                using (var sr = pm.Call<AndroidJavaObject>("getApplicationInfo", Application.identifier, 0))
                using (var title = pm.Call<AndroidJavaObject>("getApplicationLabel", sr))
                {
                    return title.Call<string>("toString");
                }
            }
            return Application.productName;
        }

        /// <summary>
        /// A null message calls the native method with no arguments; an empty string is still sent
        /// as a message.
        /// </summary>
        public void StartActivityIndicator(string _msg = null)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                if (_msg == null)
                    mPlugin.CallStatic("StartActivityIndicator");
                else
                    mPlugin.CallStatic("StartActivityIndicator", new object[] {_msg });
            }
        }


        public void StopActivityIndicator()
        {
            if (Application.platform == RuntimePlatform.Android)
                mPlugin.CallStatic("StopActivityIndicator");
        }
                
        public void ShowToast(string _msg)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                // Toast work is posted to the activity's UI thread, since Android UI calls belong
                // there rather than on Unity's script thread.
                mActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                    {
                        using (var clsToast = new AndroidJavaClass("android.widget.Toast"))
                        using (var context = mActivity.Call<AndroidJavaObject>("getApplicationContext"))
                        using (var strMsg = new AndroidJavaObject("java.lang.String", _msg))
                        using (var objToast = clsToast.CallStatic<AndroidJavaObject>("makeText", mActivity, strMsg, clsToast.GetStatic<int>("LENGTH_SHORT")))
                        {
                            objToast.Call("show");
                        }
                    }));
            }
        }

        #region dialog
        /// <summary>
        /// One callback slot shared by all dialogs. A new ShowDialog replaces a pending callback,
        /// and OnClick leaves it set afterwards.
        /// </summary>
        static Action<int> mDialogCallback = null;

        public void ShowDialog(string _title, string _msg, string _ok, Action<int> _callback)
        {
            ShowDialog(_title, _msg, _ok, null, null, _callback);
        }
        public void ShowDialog(string _title, string _msg, string _yes, string _no, Action<int> _callback)
        {
            ShowDialog(_title, _msg, _yes, _no, null, _callback);
        }

        /// <summary>
        /// Null or empty labels are sent as empty strings. The callback is stored even off Android,
        /// where no dialog appears.
        /// </summary>
        public void ShowDialog(string _title, string _msg, string _btn1, string _btn2, string _btn3, Action<int> _callback)
        {
            mDialogCallback = _callback;
            if (Application.platform == RuntimePlatform.Android)
            {
                mPlugin.CallStatic("ShowDialog", new object[] { _title, _msg, string.IsNullOrEmpty(_btn1) ? string.Empty : _btn1, string.IsNullOrEmpty(_btn2) ? string.Empty : _btn2, string.IsNullOrEmpty(_btn3) ? string.Empty : _btn3 });
            }
        }

		// UnitySendMessage 함수(유니티에서 직접 호출하지 말 것)
        public void OnClick(string _str)
        {
            // Hides the native dialog, then passes the parsed button index to the stored callback.
            // A non-numeric string makes int.Parse throw before the callback runs.
            if (Application.platform == RuntimePlatform.Android)
                mPlugin.CallStatic("HideDialog");
            if (mDialogCallback != null)
                mDialogCallback(int.Parse(_str));
        }
        #endregion
        #endregion

        public bool IsInternetConnected()
        {
            // Off Android the answer is always true.
            bool isconnect = true;
            if (Application.platform == RuntimePlatform.Android)
            {
                isconnect = mPlugin.CallStatic<bool>("IsInternetConnected");
            }
            return isconnect;
        }

        #region FileOption
        public long GetTotalSpace(bool _external)
        {
            long size = 0;
            if (Application.platform == RuntimePlatform.Android)
            {
                size = mPlugin.CallStatic<long>("GetTotalSpace", new object[] { _external });
            }
            return size;
        }

        public long GetFreeSpace(bool _external)
        {
            long size = 0;
            if (Application.platform == RuntimePlatform.Android)
            {
                size = mPlugin.CallStatic<long>("GetFreeSpace", new object[] { _external });
            }
            return size;
        }

        public bool IsEnoughFreeSpace(bool _external, long _need)
        {
            // The comparison is strictly greater. Off Android free space is 0, so even a need of 0
            // returns false.
            return GetFreeSpace(_external) > _need;
        }

        public string GetStrReferrer()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return mPlugin.CallStatic<string>("GetStrReferrer");
            }
            return string.Empty;
        }


        public string GetAdvertisingID()
        {
            // Queried once: after a non-empty ID is cached, later calls skip the native lookup.
            // Off Android the result stays null, since nothing else in this class sets it.
            if (string.IsNullOrEmpty(AdvertisingID) == true && Application.platform == RuntimePlatform.Android)
            {
                using (var clsAdvertisingIdClient = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient"))
                using (var objAIInfo = clsAdvertisingIdClient.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", mActivity))
                {
                    AdvertisingID = objAIInfo.Call<string>("getId").ToString();
                }
            }
            return AdvertisingID;
        }

        /// <summary>
        /// Hex MD5 of the UTF-8 bytes. Each of the 16 hash bytes becomes two lowercase digits, so
        /// 0x0A gives "a" padded to "0a", the result is 32 characters, and the final PadLeft leaves
        /// it unchanged. A null input makes GetBytes throw.
        /// </summary>
        public static string Md5Sum(string _strToEncrypt)
        {
            System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
            byte[] bytes = ue.GetBytes(_strToEncrypt);

            // hash bytes
            using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
            {
                byte[] hashBytes = md5.ComputeHash(bytes);

                // Convert the hashed bytes to a string (base 16)
                string hashString = string.Empty;

                for (int i = 0, len = hashBytes.Length; i < len; ++i)
                {
                    hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
                }

                return hashString.PadLeft(32, '0');
            }
        }

        /// <summary>
        /// Caches Unity's persistentDataPath, replaced on Android by the activity's internal files
        /// directory.
        /// </summary>
        public string GetInternalPath()
        {
            if (string.IsNullOrEmpty(DataPath))
            {
                DataPath = Application.persistentDataPath;
                if (Application.platform == RuntimePlatform.Android)
                {
                    using (AndroidJavaObject objFile = mActivity.Call<AndroidJavaObject>("getFilesDir"))
                    {
                        DataPath = objFile.Call<string>("getAbsolutePath");
                    }
                }
            }
            return DataPath;
        }

        public string GetExternalPath()
        {
            if (string.IsNullOrEmpty(PersistentDataPath))
            {
                PersistentDataPath = Application.persistentDataPath;
                if (Application.platform == RuntimePlatform.Android)
                {
                    // getExternalFilesDir can return null, e.g. when external storage is
                    // unavailable; in that case Unity's persistent path is kept.
                    using (AndroidJavaObject objFile = mActivity.Call<AndroidJavaObject>("getExternalFilesDir", null))
                    {
                        if (objFile != null)
                            PersistentDataPath = objFile.Call<string>("getAbsolutePath");
                    }
                }
            }
            return PersistentDataPath;
        }

        public bool IsEnableSDCard()
        {
            // A non-empty plugin path means an SD card is present. Off Android the path is empty,
            // so this returns false.
            if (string.IsNullOrEmpty(GetSDCardPath()) == false)
                return true;
            return false;
        }

        public string GetSDCardPath()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return mPlugin.CallStatic<string>("GetSDCardPath");
            }
            return string.Empty;
        }


        public long GetSDCardFreeSpace()
        {
            long size = 0;
            if (Application.platform == RuntimePlatform.Android)
            {
                size = mPlugin.CallStatic<long>("GetSDCardFreeSpace");
            }
            return size;
        }

        public bool IsEnoughSDCardFreeSpace(long _need)
        {
            // Strict comparison, as in IsEnoughFreeSpace. Off Android free space is 0, so this is
            // false for any non-negative need.
            return GetSDCardFreeSpace() > _need;
        }

        public bool CheckPermission()
        {
            // Runtime permissions began at SDK 23, so older versions report false here and
            // IsConfirmPermission reports true.
            if (GetSDKVersion() < 23)
                return false;

            if (Application.platform == RuntimePlatform.Android)
                return mPlugin.CallStatic<bool>("CheckPermission");
            return false;
        }

        public bool IsConfirmPermission()
        {
            if (GetSDKVersion() < 23)
                return true;

            if (Application.platform == RuntimePlatform.Android)
                return mPlugin.CallStatic<bool>("IsConfirmPermission");
            return true;
        }

        /// <summary>
        /// Only one callback can be pending: a second request before the result replaces the first.
        /// Off Android the callback runs at once with true.
        /// </summary>
        public void RequestPermissions(Action<bool> _onResult)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                mPermissionsResult = _onResult;
                mPlugin.CallStatic("RequestPermissions");
            }
            else
            {
                if (_onResult != null)
                    _onResult(true);
            }
        }

        public void onRequestPermissionsResult(string _result)
        {
            // Only the exact string "true" counts as granted; anything else reports false. The
            // callback is cleared afterwards, so a repeated result message calls nothing.
            if (_result == "true")
            {
                if (mPermissionsResult != null)
                    mPermissionsResult(true);
            }
            else
            {
                if (mPermissionsResult != null)
                    mPermissionsResult(false);
            }

            mPermissionsResult = null;
        }
        #endregion

		/// <summary>
		/// The app name becomes the share subject and the market URL, wrapped in newlines, becomes
		/// the body. Both are offered through a chooser titled "Share via".
		/// </summary>
		public void ShareView(string _marketUrl)
		{
			string szAppName = GetAppName();

			if (Application.platform == RuntimePlatform.Android)
			{
				using (AndroidJavaClass clsIntent = new AndroidJavaClass("android.content.Intent"))
				using (AndroidJavaObject iIntent = new AndroidJavaObject("android.content.Intent"))
				{
					iIntent.Call<AndroidJavaObject>("setAction", clsIntent.GetStatic<string>("ACTION_SEND"));
					iIntent.Call<AndroidJavaObject>("setType", "text/plain");
					iIntent.Call<AndroidJavaObject>("putExtra", clsIntent.GetStatic<string>("EXTRA_SUBJECT"), szAppName);
                    iIntent.Call<AndroidJavaObject>("putExtra", clsIntent.GetStatic<string>("EXTRA_TEXT"), "\n\n" + _marketUrl + "\n");
                    using (AndroidJavaObject jChooser = clsIntent.CallStatic<AndroidJavaObject>("createChooser", iIntent, "Share via"))
					{
						mActivity.Call("startActivity", jChooser);
					}
				}
			}
		}
    }
}
