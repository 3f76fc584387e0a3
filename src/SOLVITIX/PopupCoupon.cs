/*
 * Takes a typed coupon code. On success it grants the coupon's gold and item rewards and saves
 * them. It then shows one reward popup per nonzero reward, waiting for each to close before the
 * next, and finally hides. Other result codes open the error popup.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace SOLVITIX
{
	public class PopupCoupon : Popup
	{
		[SerializeField] InputField fieldText;

		public void ClickOK()
		{
			Sound.PlayEff(Sound.eType.FX_CLICK);

			// Only SUCCESS grants anything; USE_COUPON, FAILED and NOTMATCH all show the same
			// error popup, and any other code does nothing.
			switch (Coupon.InputCoupon(fieldText.text))
			{
				case Coupon.RESULT_CODE.SUCCESS:
					StartCoroutine(CouponRoutine());
					break;

				case Coupon.RESULT_CODE.USE_COUPON:
				case Coupon.RESULT_CODE.FAILED:
				case Coupon.RESULT_CODE.NOTMATCH:
					{
						PopupCouponError popup = Popup.Make<PopupCouponError>("PopupCouponError");
						popup.Show(this.PARENT);
					}
					break;
			}
		}

		IEnumerator CouponRoutine()
		{
			// The rewards are applied and the user, item and coupon data all saved before any
			// popup appears.
			Coupon.UseCoupon(fieldText.text);
			Coupon.Book book = Coupon.GetBookToCouponCode(fieldText.text);

			// 보상을 실제로 얻는 처리.
			User.GOLD += book.REWARD_GOLD;
			User.Save();

			Item.AddCnt(Item.eItem.ITEM1, book.REWARD_ITEM1);
			Item.AddCnt(Item.eItem.ITEM2, book.REWARD_ITEM2);
			Item.AddCnt(Item.eItem.ITEM3, book.REWARD_ITEM3);
			Item.Save();

			Coupon.Save();

			// 보상에 대한 표현.
			bool bRewardDelay = false;
			// Each reward popup's close callback sets bRewardDelay, the loop polls it once per
			// frame, and it is reset before the next reward, giving the order gold, item 1, item
			// 2, item 3.
			if(book.REWARD_GOLD > 0)
			{
				PopupCouponReward popup = Popup.Make<PopupCouponReward>("PopupCouponReward");
				popup.Show(this.PARENT, "GOLD", book.REWARD_GOLD, () => { bRewardDelay = true; });
				while (!bRewardDelay) yield return null;
			}

			bRewardDelay = false;
			if(book.REWARD_ITEM1 > 0)
			{
				PopupCouponReward popup = Popup.Make<PopupCouponReward>("PopupCouponReward");
				popup.Show(this.PARENT, "ITEM1", book.REWARD_ITEM1, () => { bRewardDelay = true; });
				while (!bRewardDelay) yield return null;
			}

			bRewardDelay = false;
			if(book.REWARD_ITEM2 > 0)
			{
				PopupCouponReward popup = Popup.Make<PopupCouponReward>("PopupCouponReward");
				popup.Show(this.PARENT, "ITEM2", book.REWARD_ITEM2, () => { bRewardDelay = true; });
				while (!bRewardDelay) yield return null;
			}

			bRewardDelay = false;
			if (book.REWARD_ITEM3 > 0)
			{
				PopupCouponReward popup = Popup.Make<PopupCouponReward>("PopupCouponReward");
				popup.Show(this.PARENT, "ITEM3", book.REWARD_ITEM3, () => { bRewardDelay = true; });
				while (!bRewardDelay) yield return null;
			}

			bRewardDelay = false;

			Hide();

			yield break;
		}
	}

	/// <summary>
	/// Error popup with nothing beyond the base Popup.
	/// </summary>
	public class PopupCouponError : Popup
	{

	}
}
