/*
 * Shows the icon for one reward type with its count; closing runs the close callback before the
 * base close.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLVITIX
{
	public class PopupCouponReward : Popup
	{
		[SerializeField] Text textCount;
		[SerializeField] Image imgCoin;
		[SerializeField] Image imgItem1;
		[SerializeField] Image imgItem2;
		[SerializeField] Image imgItem3;
		[SerializeField] Image imgPuzzle;

		private void OnDestroy()
		{
			// Drops the callback when the object is destroyed.
			mOnClose = null;
		}

		public void Show (RectTransform _parent, string _szType, int _nQty, System.Action _onClose)
		{
			base.Show(_parent, _onClose);

			// Only a known type name enables an icon; an unknown name leaves all icons as they
			// were, while the count still shows, e.g. "x5".
			switch(_szType)
			{
				case "GOLD":
					imgCoin.gameObject.SetActive(true);
					break;

				case "ITEM1":
					imgItem1.gameObject.SetActive(true);
					break;

				case "ITEM2":
					imgItem2.gameObject.SetActive(true);
					break;

				case "ITEM3":
					imgItem3.gameObject.SetActive(true);
					break;
			}

			textCount.text = "x" + _nQty.ToString();
		}

		public override void ClickBack()
		{
			mOnClose();
			base.ClickBack();
		}
	}

}
