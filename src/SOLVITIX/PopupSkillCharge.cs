/*
 * Shows a skill's gold cost. On buy, it deducts the gold and closes with the caller's charge
 * callback, or it opens the coin shop when gold is short.
 */
using UnityEngine;
using UnityEngine.UI;


namespace SOLVITIX
{
	public class PopupSkillCharge : Popup 
	{
		[SerializeField] private Sprite[] mSprites = null;
		[SerializeField] private Image mImg = null;
		[SerializeField] private Text mTextCost = null;
		[SerializeField] private GameObject mObjTouchArrow = null;

		/// <summary>
		/// Static, so SetTutorial affects every later Show; tutorial mode makes the charge free and
		/// shows the arrow.
		/// </summary>
		private static bool bIsTutorial = false;

		private int mID;
		private int mNeedGold;

		private System.Action mOnCharge;


		public void Show(RectTransform _parent, 
						 int _id, 
						 System.Action _onCharge)
		{
			base.Show(_parent);

			mID = _id;
			mOnCharge = _onCharge;

			Skill.Book bookSkill = Skill.GetBook(_id);

			// Ids start at 1: id 1 uses mSprites[0].
			mImg.sprite = mSprites[_id - 1];
			mTextCost.text = bookSkill.NEED_GOLD.ToString("#,#0");
			mNeedGold = bookSkill.NEED_GOLD;

			if (bIsTutorial)
			{
				mTextCost.text = "0";
				mNeedGold = 0;
				mObjTouchArrow.SetActive(true);
			}
			else
			{
				mObjTouchArrow.SetActive(false);
			}
		}

		public void ClickBuy()
		{
			if(User.GOLD < mNeedGold)
			{
				PopupShop _POPUP = Popup.Make<PopupShop>("PopupShop");
				_POPUP.Show(GetComponent<RectTransform>(), true, () => {});
				return;
			}

			User.GOLD -= mNeedGold;
			User.Save();

			// Replaces the close callback with the charge callback only after gold is paid.
			mOnClose = mOnCharge;

			ClickBack();
		}

		public static void SetTutorial(bool _bIsTutorial)
		{
			bIsTutorial = _bIsTutorial;
		}
	}
}
