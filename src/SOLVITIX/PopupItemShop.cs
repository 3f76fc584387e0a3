/*
 * Shows one consumable item for sale and lets the player get it by in-app purchase or by watching
 * a reward video. Show fills name, sprite, description and a price from the IAP book. ClickBuy
 * registers a success action and then starts the purchase, and ClickFree runs FreeRoutine to play
 * the ad. Both paths add to the item count through ApplyAddCnt, which also saves, and both close
 * the popup. The static bFreeUse limits the free ITEM3.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

namespace SOLVITIX{
	public class PopupItemShop : Popup {
		[SerializeField] private Sprite[] mSprites;
		[SerializeField] private Text mTextItemName;
		[SerializeField] private Image mImg;
		[SerializeField] private Text mTextGainCnt;
		[SerializeField] private Text mTextItemDesc;

		private Item.eItem mItemType;

		/// <summary>
		/// Static, so once FreeRoutine sets it after a free ITEM3, later shop popups show the dim
		/// over ITEM3 and ClickFree refuses it until something sets it back to false.
		/// </summary>
		public static bool bFreeUse = false;
		[SerializeField] GameObject objFreeDim;
		[SerializeField] Text textPrice;

		public void Show(RectTransform _parent, Item.eItem _eitem, System.Action _onClose)
		{
			base.Show(_parent, _onClose);

			mItemType = _eitem;

			Item.Book book = Item.GetBook(mItemType);
			mTextItemName.text = Item.GetName(_eitem);

			int temp = (byte)_eitem;
			// The enum's byte value minus one indexes mSprites, so the item whose value is 1 uses
			// the first sprite.
			mImg.sprite = mSprites[temp - 1];


			mTextItemDesc.text = Item.GetDescription(_eitem);


			// ITEM1 to ITEM3 map to IAP book ids 1 to 3; any other item keeps id 0.
			int IAPID = 0;
			if (mItemType == Item.eItem.ITEM1)
			{
				IAPID = 1;
			}
			else if (mItemType == Item.eItem.ITEM2)
			{
				IAPID = 2;
			}
			else if (mItemType == Item.eItem.ITEM3)
			{
				IAPID = 3;
			}

			// Korean shows the KRW price string, every other language the USD one.
			if (User.SAVE_DATA.language == SystemLanguage.Korean)
			{
				textPrice.text = IAPItem.GetBook(IAPID).IAP_PRICE_KRW;
			}
			else
			{
				textPrice.text = IAPItem.GetBook(IAPID).IAP_PRICE_USD;
			}


			if (mItemType == Item.eItem.ITEM3)
			{
				if(bFreeUse) objFreeDim.SetActive(true);
				else objFreeDim.SetActive(false);
			}
			else
				objFreeDim.SetActive(false);
		}

		private static bool bClickBuy = false;
		public void ClickBuy()
		{
			Sound.PlayEff(Sound.eType.FX_CLICK);

			Item.Book book = Item.GetBook(mItemType);
			ButtonManager.Instance.bPurchaseCheck = true;

			int IAPID = 0;
			if (mItemType == Item.eItem.ITEM1)
			{
				IAPID = 1;
			}
			else if (mItemType == Item.eItem.ITEM2)
			{
				IAPID = 2;
			}
			else if (mItemType == Item.eItem.ITEM3)
			{
				IAPID = 3;
			}

			// The success action is registered before Purchase starts, so it is in place when the
			// result comes back; it adds IAP_QTY1 of the item, sets bClickBuy, records analytics
			// and closes.
			Singleton<IAPManager>.Instance.SetPurchaseSuccessAction((_args) =>
			{
				ApplyAddCnt(IAPItem.GetBook(IAPID).IAP_QTY1);
				bClickBuy = true;

				var result = Analytics.Transaction(_args.purchasedProduct.definition.id,
					 (decimal)_args.purchasedProduct.metadata.localizedPrice,
					 _args.purchasedProduct.metadata.isoCurrencyCode,
					 _args.purchasedProduct.receipt,
					 null, true);
				Singleton<AdjustManager>.Instance.SendInappEvent(IAPItem.GetAdjustKey(IAPItem.GetBook(IAPID)), _args.purchasedProduct);
				Analytics.CustomEvent("INAPP", new Dictionary<string, object> { { "TYPE", "ITEM" }, { "ID", _args.purchasedProduct.definition.id } });
				FirebaseManager.SendEvent("INAPP", new Firebase.Analytics.Parameter("TYPE", "ITEM"),
					new Firebase.Analytics.Parameter("ID", _args.purchasedProduct.definition.id));

				DoClose();
			});

			Singleton<IAPManager>.Instance.Purchase(IAPItem.GetBillingCode(IAPItem.GetBook(IAPID)));
		}


		bool bPause = false;
		private void OnApplicationPause(bool _pause)
		{
			if (_pause)
			{
				bPause = true;
			}
			else
			{
				bPause = false;
			}
		}


		public void ClickFree()
		{
			// 아이템3은 무게임에서 한번만 사용
			if(mItemType == Item.eItem.ITEM3 && bFreeUse)
			{
				return;
			}

			Sound.PlayEff(Sound.eType.FX_CLICK);
			ButtonManager.Instance.bPurchaseCheck = true;
			if (NativeUtil.Instance.IsInternetConnected())
			{
				StartCoroutine(FreeRoutine());
			}
			else
			{

				ToastMsg.Instance.Show(PARENT, TextData.GetText(21));
			}
		}

		IEnumerator FreeRoutine()
		{
			if (!NativeUtil.Instance.IsInternetConnected())
			{
				NativeUtil.Instance.ShowToast(TextData.GetText(21));

				yield break;
			}
			if (!Singleton<AdsManager>.Instance.IsLoadedRewardVideo())
			{
				NativeUtil.Instance.ShowToast(TextData.GetText(236));
				yield break;
			}

			bool bAdsShow = false;
			Singleton<AdsManager>.Instance.ShowRewardVideo(() =>
			{
				bAdsShow = true;
			});

			// Waits frame by frame until the ad's callback sets bAdsShow; if that callback is
			// never called, the coroutine keeps waiting.
			while (!bAdsShow)
			{
				yield return null;
			}

			// After the ad, a paused app waits only one frame while a running one waits 0.1
			// seconds before granting.
			if (bPause)
			{
				yield return null;
			}
			else
			{
				yield return new WaitForSeconds(0.1f);
			}

			int id = (byte)mItemType;
			if (mItemType == Item.eItem.ITEM1)
			{
				// One item is added only when the player manager returns false here; the item
				// button is pressed either way.
				if (!PlayerManager.Instance.GetItemSuperGuide())
				{
					ApplyAddCnt(1);
				}

				Analytics.CustomEvent("ITEM1_ADS", new Dictionary<string, object> { { "Stage", GlobalData.nCurrentLevel } });
				FirebaseManager.SendEvent("ITEM1_ADS", "Stage", GlobalData.nCurrentLevel);
				ButtonManager.Instance.ButtonItem0();
			}
			else if (mItemType == Item.eItem.ITEM2)
			{
				if (!PlayerManager.Instance.GetItemExtraBubble())
				{
					ApplyAddCnt(1);
				}

				Analytics.CustomEvent("ITEM2_ADS", new Dictionary<string, object> { { "Stage", GlobalData.nCurrentLevel } });
				FirebaseManager.SendEvent("ITEM2_ADS", "Stage", GlobalData.nCurrentLevel);
				ButtonManager.Instance.ButtonItem1();
			}
			else if (mItemType == Item.eItem.ITEM3)
			{
				// The count is raised only when a SkillManager exists and its skill code differs
				// from 11111.
				if (SkillManager.Instance != null && SkillManager.Instance.GetSkillCode() != 11111)
				{
					ApplyAddCnt(1);
				}

				Analytics.CustomEvent("ITEM3_ADS", new Dictionary<string, object> { { "Stage", GlobalData.nCurrentLevel } });
				FirebaseManager.SendEvent("ITEM3_ADS", "Stage", GlobalData.nCurrentLevel);
				bFreeUse = true;

				ButtonManager.Instance.ButtonItem2();
			}

			ButtonManager.Instance.bPurchaseCheck = false;
			DoClose();
			yield break;
		}
		private void ApplyAddCnt(int _a)
		{
			Item.AddCnt(mItemType, _a);
			Item.Save();
		}

		/// <summary>
		/// bClickBuy is static, so the flag set by a purchase outlives this popup, and these
		/// accessors let other code read or reset it.
		/// </summary>
		public static void SetBuyClick(bool _b)
		{
			bClickBuy = _b;
		}
		public static bool GetBuyClick()
		{
			return bClickBuy;
		}

		void DoClose()
		{
			Hide();
		}
	}
}
