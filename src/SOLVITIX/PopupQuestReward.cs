/*
 * Shows a quest reward: the reward type string switches on one matching icon, and the count label
 * shows the amount with an x prefix.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLVITIX
{
	public class PopupQuestReward : Popup
	{
		[SerializeField] private Text textCount;
		[SerializeField] private Image imgCoin;
		[SerializeField] private Image imgItem1;
		[SerializeField] private Image imgItem2;
		[SerializeField] private Image imgItem3;
		[SerializeField] private Image imgPuzzle;

		void OnDestroy()
		{
			mOnClose = null;
		}

		public void Show(RectTransform _parent, string _szRewardType, int _nRewardCount, System.Action _onClose)
		{
			base.Show(_parent, _onClose);

			// Only the five listed types light an icon; any other string leaves all icons as they
			// are, and nothing here hides them.
			switch (_szRewardType)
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
				case "PIECE":
					imgPuzzle.gameObject.SetActive(true);
					break;
			}

			textCount.text = "x" + _nRewardCount.ToString();
		}
		public override void ClickBack()
		{
			base.ClickBack();
		}
	}
}
