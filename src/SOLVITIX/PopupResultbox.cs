/*
 * Opens a reward box, grants its prize at once and shows it. Show draws a gift by weighted chance
 * from the Resultbox table for the given box. An ad reward from box 3 instead gives a piece of
 * costume 1 that the player lacks, if there is one. The reward is added to gold or item counts and
 * saved, and ClickAds hands control to the ad callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SOLVITIX
{
	public class PopupResultbox : Popup
	{
		[SerializeField] private Text textCount;
		[SerializeField] private Image imgCoin;
		[SerializeField] private Image imgItem1;
		[SerializeField] private Image imgItem2;
		[SerializeField] private Image imgItem3;
		[SerializeField] private Image imgPuzzle;

		[SerializeField] private GameObject objType1;
		[SerializeField] private GameObject objType2;

		private System.Action onAdsReward;

		void OnDestroy()
		{
			mOnClose = null;
		}

		public void Show(RectTransform _parent, int _nBoxNum, bool _bAdsType, System.Action _onClose, System.Action _onAds)
		{
			base.Show(_parent, _onClose);

			onAdsReward = _onAds;

			if (!_bAdsType)
			{
				objType1.SetActive(true);
				objType2.SetActive(false);
			}
			else
			{
				objType1.SetActive(false);
				objType2.SetActive(true);
			}

			// 전체 확률의 합
			int num = 0;
			for (int i = 0; i < Resultbox.GetBookCount(_nBoxNum); ++i)
			{
				num += Resultbox.GetGiftChance(_nBoxNum, i);
			}

			// Weighted draw: with chances 50, 30 and 20 the total is 100 and Random.Range returns
			// 0 to 99; a roll of 65 drops to 15, then to -15, stopping at gift 1.
			int idx = UnityEngine.Random.Range(0, num);
			int i1 = 0;
			for (i1 = 0; i1 < Resultbox.GetBookCount(_nBoxNum); ++i1)
			{
				idx -= Resultbox.GetGiftChance(_nBoxNum, i1);
				
				if (idx < 0)
				{
					break;
				}
			}

			// 보석상자의 광고보상은 무조건 말조각
			if (_nBoxNum == 3 && _bAdsType)
			{
				bool _NoData = false;
				List<int> noGetData = new List<int>();
				// Collects the indexes of the 12 pieces of costume 1 that are not owned yet; when
				// all are owned, the weighted gift below is used instead.
				for (int i = 0; i < 12; i++)
				{
					if(!Costume.GetPuzzlePiece(1, i))
					{
						noGetData.Add(i);
						_NoData = true;
					}
				}

				if (_NoData)
				{
					int piece = noGetData[UnityEngine.Random.Range(0, noGetData.Count)];

					Costume.AddPuzzlePiece(1, piece);
					imgPuzzle.gameObject.SetActive(true);

					Costume.SetNewCostume(1, true);
					Costume.SetNewPiece(1, piece,true);

					textCount.text = "x1";
					
					return;
				}
			}

			Resultbox.eType gift = Resultbox.GetGiftType(_nBoxNum, i1);
			int qty = Resultbox.GetGiftQty(_nBoxNum, i1);

			switch (gift)
			{
				case Resultbox.eType.GOLD:
					User.GOLD += qty;
					imgCoin.gameObject.SetActive(true);
					break;
				case Resultbox.eType.ITEM1:
					Item.AddCnt(Item.eItem.ITEM1, qty);
					imgItem1.gameObject.SetActive(true);
					break;
				case Resultbox.eType.ITEM2:
					Item.AddCnt(Item.eItem.ITEM2, qty);
					imgItem2.gameObject.SetActive(true);
					break;
				case Resultbox.eType.ITEM3:
					Item.AddCnt(Item.eItem.ITEM3, qty);
					imgItem3.gameObject.SetActive(true);
					break;
				case Resultbox.eType.PIECE:
					// If no new piece can be added for the current chapter, the box pays
					// COSTUME_MAX_COIN gold instead and the label shows that amount.
					if (CostumeManager.AddRandomPuzzlePiece(Stage.GetCurrChapter()))
					{
						imgPuzzle.gameObject.SetActive(true);
					}
					else
					{
						imgCoin.gameObject.SetActive(true);
						qty = (int)Balance.GetVaule(Balance.eType.COSTUME_MAX_COIN);
						User.GOLD += qty;
					}
					break;
			}

			textCount.text = "x" + qty.ToString();

			User.Save();
			Item.Save();
		}
		public override void ClickBack()
		{
			mOnClose.Invoke();

			base.ClickBack();
		}

		public void ClickAds()
		{
			onAdsReward.Invoke();
		}
	}
}
