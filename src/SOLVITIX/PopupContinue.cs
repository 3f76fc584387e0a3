/*
 * Offers a continue for gold or, while UseFreeContinueCnt is still 0, for watching a rewarded
 * video. Both paths record the continue to Unity Analytics and Firebase with type COIN or ADS and
 * the gold cost. Each then replaces the close callback with the continue callback and closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

namespace SOLVITIX
{
	public class PopupContinue : Popup
	{
		[SerializeField] Text mTextAddCnt;
		[SerializeField] Text mTextCost;
		[SerializeField] Button mFreeButton;
        [SerializeField] GameObject mFreeLock; 

		int mNeedGold;
		System.Action mOnContinue;
		/// <summary>
		/// Set by OnApplicationPause and read in FreeRoutine to choose how long to wait after the
		/// ad returns.
		/// </summary>
		bool bPause;

		public void Show(RectTransform _parent, int _addCnt, int _cost, System.Action _onContinue, System.Action _onClose)
		{
			base.Show(_parent, _onClose);

			mOnContinue = _onContinue;
            mTextAddCnt.text = string.Format("x{0}", _addCnt.ToString());
			mTextCost.text = _cost.ToString("#,#0");
			mNeedGold = _cost;

			// Once a free continue has been used, the free button is disabled and its lock shown.
			if (User.UseFreeContinueCnt > 0)
			{
				mFreeButton.enabled = false;
				mFreeLock.SetActive(true);
			}
			else
			{
				mFreeButton.enabled = true;
				mFreeLock.SetActive(false);
			}
		}

		private void OnApplicationPause(bool _pause)
		{
			if (_pause)
				bPause = true;
			else
				bPause = false;
		}

		public void ClickContinue()
		{
			Sound.PlayEff(Sound.eType.FX_CLICK);

			// Without enough gold, the shop opens over this popup and nothing is spent.
			if (User.GOLD < mNeedGold)
			{
				PopupShop popup = Popup.Make<PopupShop>("PopupShop");
				popup.Show(this.GetComponent<RectTransform>(), true, ()=>{});
				return;
			}

			User.GOLD -= mNeedGold;
			User.Save();

			// 겹까지 사용한횟수 플러스하기.
			PopupGameOver.AddContiueCount();

			Analytics.CustomEvent("CONTINUE", new Dictionary<string, object>
			{
				{ "Stage", GlobalData.nCurrentLevel },
				{ "TYPE", "COIN" },
				{ "GOLD", mNeedGold }
			});
			FirebaseManager.SendEvent("CONTINUE", new Firebase.Analytics.Parameter[]
			{
				new Firebase.Analytics.Parameter("Stage", (long)GlobalData.nCurrentLevel),
				new Firebase.Analytics.Parameter("TYPE", "COIN"),
				new Firebase.Analytics.Parameter("GOLD", (long)mNeedGold)
			});

			// Because of this swap, closing runs the continue action instead of the close handler
			// passed to Show.
			mOnClose = mOnContinue;
			ClickBack();
		}

		public void ClickFree()
		{
			if (User.UseFreeContinueCnt > 0)
				return;

			if (NativeUtil.Instance.IsInternetConnected())
			{
				StartCoroutine(FreeRoutine());
			}
			else
			{
				ToastMsg.Instance.Show(PARENT, TextData.GetText(21), 1.0f);
			}

		}

		/// <summary>
		/// Rechecks the connection and that a rewarded video is loaded, showing a toast and
		/// stopping otherwise. It then polls each frame until the ad callback fires before counting
		/// the free continue.
		/// </summary>
		IEnumerator FreeRoutine()
		{
			if (!NativeUtil.Instance.IsInternetConnected())
			{
				NativeUtil.Instance.ShowToast(TextData.GetText(21));
				yield break;
			}

			if (!AdsManager.Instance.IsLoadedRewardVideo())
			{
				NativeUtil.Instance.ShowToast(TextData.GetText(236));
				yield break;
			}

			bool bAdsShow = false;
			AdsManager.Instance.ShowRewardVideo(()=>{
				//광고 끝나고 돌아옴
				bAdsShow = true;
			});

			while(!bAdsShow) 
				yield return null;

			// After the ad, a paused app waits one frame, otherwise 0.1 seconds.
			if(bPause)
				yield return null;
			else
				yield return new WaitForSeconds(0.1f);

			// 확인
			User.UseFreeContinueCnt++;

			Analytics.CustomEvent("CONTINUE", new Dictionary<string, object>
			{
				{ "Stage", GlobalData.nCurrentLevel },
				{ "TYPE", "ADS" },
				{ "GOLD", mNeedGold }
			});
			FirebaseManager.SendEvent("CONTINUE", new Firebase.Analytics.Parameter[]
			{
				new Firebase.Analytics.Parameter("Stage", (long)GlobalData.nCurrentLevel),
				new Firebase.Analytics.Parameter("TYPE", "ADS"),
				new Firebase.Analytics.Parameter("GOLD", (long)mNeedGold)
			});

			mOnClose = mOnContinue;
			ClickBack();
		}
	}
}
