/*
 * Extends the pause popup with settings: language, help, cloud save and load, login, coupons,
 * purchase restore and a support page. Show collects the UITextFont children so they can be
 * refreshed after a language change, and sets the version, save-time and login labels. Cloud save
 * and load both go through User.LoginGameCenter first and show the activity indicator while they
 * wait. They hide it on each callback path, then report success with a popup or failure with a
 * toast.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SOLVITIX
{
	public class PopupOption : PopupPause
	{
		[SerializeField] private UITextFont mTextLastSaveTime;
		[SerializeField] private GameObject mButtonLogin;
		[SerializeField] private GameObject mButtonLogout;
		[SerializeField] private GameObject mButtonRestore;
		[SerializeField] private GameObject mButtonCoupon;
		[SerializeField] private Text mTextVer;

		private UITextFont[] mUITextFonts = null;

		void OnDestroy()
		{
			mUITextFonts = null;
		}

		public override void Show(RectTransform _parent, Action _onClose)
		{
			// Uses the pause popup's Show with no exit callback; _onClose becomes the resume
			// callback.
			Show(_parent, null, _onClose);

			mUITextFonts = GetComponentsInChildren<UITextFont>();

			mTextVer.text = string.Format("Android ver {0}", Application.version);

			RefreshLastSaveTime();
			RefreshUserID();
			RefreshLoginState();
		}

		void Update()
		{
			// Runs every frame, so the restore button stays hidden and the login and logout
			// buttons follow GameCenter.Authenticated between the explicit refreshes.
			mButtonRestore.SetActive(false);

			if (GameCenter.Authenticated)
			{
				mButtonLogin.SetActive(false);
				mButtonLogout.SetActive(true);
			}
			else
			{
				mButtonLogin.SetActive(true);
				mButtonLogout.SetActive(false);
			}
		}

		public void ClickLanguage()
		{
			Sound.PlayEff(Sound.eType.FX_CLICK);

			PopupLanguage popup = Make<PopupLanguage>("PopupLanguage");
			popup.Show(PARENT, () =>
			{
				// Refreshes the collected text fonts once the language popup closes, so labels
				// pick up a newly applied language.
				if (mUITextFonts != null)
				{
					for (int i = 0; i < mUITextFonts.Length; ++i)
					{
						mUITextFonts[i].Refresh();
					}
				}
			});
		}

		public void ClickHelp()
		{
			Sound.PlayEff(Sound.eType.FX_CLICK);

			PopupHelp popup = Make<PopupHelp>("PopupHelp");
			popup.Show(PARENT);
		}

		// 클라우드데이터 저장하기
		public void ClickSave()
		{
			Sound.PlayEff(Sound.eType.FX_CLICK);

			Menu.ShowActivityIndicator(PARENT);
			User.LoginGameCenter((_login) =>
			{
				if (_login)
				{
					// The new save time is written before the save data is serialized so the cloud
					// copy carries it; it is saved locally only on success, and on failure the
					// previous value is put back.
					long prev_save_time = User.SAVE_DATA.cloud_save_time;
					User.SAVE_DATA.cloud_save_time = DateTime.Now.Ticks;

					GameCenter.SaveGame("cloud_save.dat", SaveDataMgr.SaveDataToCloudData(), (_success) =>
					{
						Menu.HideActivityIndicator();

						if (_success)
						{
							User.Save();
							RefreshLastSaveTime();

							PopupCloudSave popup = Make<PopupCloudSave>("PopupCloudSave");
							popup.Show(PARENT);
						}
						else
						{
							User.SAVE_DATA.cloud_save_time = prev_save_time;
							ToastMsg.Instance.Show(PARENT, TextData.GetText(59));
						}
					});
				}
				else
				{
					Menu.HideActivityIndicator();

					ToastMsg.Instance.Show(PARENT, TextData.GetText(59));
				}
			});
		}

		// 클라우드데이터 불러오기
		public void ClickLoad()
		{
			Sound.PlayEff(Sound.eType.FX_CLICK);

			PopupYesNo popup = Make<PopupYesNo>("PopupYesNo");
			// LoadCloud is handed to the yes/no popup as its action rather than run directly.
			popup.Show(PARENT, true, TextData.GetText(20), TextData.GetText(62), LoadCloud);
		}

		private void LoadCloud()
		{
			Menu.ShowActivityIndicator(PARENT);
			User.LoginGameCenter((_login) =>
			{
				if (_login)
				{
					GameCenter.LoadGame("cloud_save.dat", (_datas) =>
					{
						Menu.HideActivityIndicator();
						// Null or empty cloud data counts as a failed load and only shows a toast.
						if (!string.IsNullOrEmpty(_datas))
						{
							SaveDataMgr.CloudDataToSaveData(_datas);
							RefreshLastSaveTime();
							RefreshUserID();

							PopupCloudLoad popup = Make<PopupCloudLoad>("PopupCloudLoad");
							popup.Show(PARENT);
						}
						else
						{
							ToastMsg.Instance.Show(PARENT, TextData.GetText(61));
						}
					});
					// Runs right after LoadGame is started, not inside its callback.
					RefreshLoginState();
				}
				else
				{
					Menu.HideActivityIndicator();

					ToastMsg.Instance.Show(PARENT, TextData.GetText(61));
				}
			});
		}

		public void ClickCS()
		{
			// Builds the support page query from the game code, device model and operating system,
			// then escapes it with Uri.EscapeUriString.
			string _request = string.Format("http://cspartner.example/consult?gameCode={0}&partnerCode={1}&device={2}&osVersion={3}&lcCountry=US&lcLocale=en",
				"marineboy", "partner", SystemInfo.deviceModel, SystemInfo.operatingSystem);

			Application.OpenURL(Uri.EscapeUriString(_request));
		}

		void RefreshUserID()
		{
		}

		public void ClickLogin()
		{
			Sound.PlayEff(Sound.eType.FX_CLICK);

			Menu.ShowActivityIndicator(PARENT);
			User.LoginGameCenter((_success) =>
			{
				Menu.HideActivityIndicator();
				RefreshLoginState();
			});
		}

		public void ClickLogout()
		{
			Sound.PlayEff(Sound.eType.FX_CLICK);

			GameCenter.Logout();
			User.SAVE_DATA.is_login = false;
			User.Save();
			RefreshLoginState();
		}

		public void ClickCoupon()
		{
			PopupCoupon popup = Make<PopupCoupon>("PopupCoupon");
			popup.Show(PARENT);
		}

		public void ClickRestorePurchase()
		{
			// The first callback handles success and the second failure; each opens a PopupRestore
			// showing the matching word.
			Singleton<IAPManager>.Instance.restorePurchases(() =>
			{
				PopupRestore popup = Make<PopupRestore>("PopupRestore");
				popup.Show(PARENT, "Success", () =>
				{

				});
			}, () =>
			{
				PopupRestore popup = Make<PopupRestore>("PopupRestore");
				popup.Show(PARENT, "Failed", () =>
				{

				});
			});
		}

		private void RefreshLoginState()
		{
			if (GameCenter.Authenticated)
			{
				mButtonLogin.SetActive(false);
				mButtonLogout.SetActive(true);
			}
			else
			{
				mButtonLogin.SetActive(true);
				mButtonLogout.SetActive(false);
			}
		}

		private void RefreshLastSaveTime()
		{
			long _save_time = User.SAVE_DATA.cloud_save_time;
			// A time of zero or less means no cloud save yet, so the label's parent container is
			// hidden; otherwise the ticks are shown with two-digit fields, so month 3 and minute 5
			// print as 03 and 05.
			if (_save_time <= 0)
			{
				mTextLastSaveTime.transform.parent.gameObject.SetActive(false);
			}
			else
			{
				mTextLastSaveTime.transform.parent.gameObject.SetActive(true);
				DateTime _dt = new DateTime(_save_time);
				mTextLastSaveTime.TEXT = string.Format("{0}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}",
					_dt.Year, _dt.Month, _dt.Day, _dt.Hour, _dt.Minute, _dt.Second);
			}
		}
	}
}
