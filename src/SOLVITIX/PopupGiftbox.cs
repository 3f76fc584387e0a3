/*
 * Opens a gift box that picks one weighted random reward from the Giftbox table, grants it and
 * shows its icon and amount. It then stamps gift_time, saves, and schedules a local reminder. Show
 * also picks one of two layouts by _bAdsType and stores the ad callback that ClickAds later
 * invokes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLVITIX
{
	public class PopupGiftbox : Popup
	{
		[SerializeField] private Text textCount = null;
		[SerializeField] private Image imgCoin = null;
		[SerializeField] private Image imgItem1 = null;
		[SerializeField] private Image imgItem2 = null;
		[SerializeField] private Image imgItem3 = null;
		[SerializeField] private Image imgPuzzle = null;

		[SerializeField] private GameObject objType1 = null;
		[SerializeField] private GameObject objType2 = null;

		/// <summary>
		/// Set in Show and invoked by ClickAds, so Show must run before ClickAds.
		/// </summary>
		private System.Action onAdsReward;

		private void OnDestroy()
		{
			mOnClose = null;
		}

		public void Show( RectTransform _parent, bool _bAdsType, System.Action _onClose, System.Action _onAds )
		{
			base.Show( _parent, _onClose );

			onAdsReward = _onAds;

			if ( _bAdsType )
			{
				objType1.SetActive( false );
				objType2.SetActive( true );
			}
			else
			{
				objType1.SetActive( true );
				objType2.SetActive( false );
			}


			// Weighted pick: with chances 50, 30 and 20 the total is 100. A roll of 65 leaves 15
			// after the first entry and -15 after the second, so index 1 is chosen.
			int nTotalChance = 0;
			for( int i = 0; i < Giftbox.MAX_CNT; i++ )
			{
				nTotalChance += Giftbox.GetBook( i ).GIFT_CHANCE;
			}

			int nRan = UnityEngine.Random.Range( 0, nTotalChance );
			int i_ = 0;

			for( i_ = 0; i_ < Giftbox.MAX_CNT; i_++ )
			{
				nRan -= Giftbox.GetBook( i_ ).GIFT_CHANCE;

				if ( nRan < 0 )
				{
					break;
				}
			}

			Giftbox.eType eGift = Giftbox.GetGiftType( i_ );
			int nQty = Giftbox.GetGiftQty( i_ );


			switch( eGift )
			{
			case Giftbox.eType.GOLD:
				User.GOLD += nQty;
				imgCoin.gameObject.SetActive( true );
				break;
			case Giftbox.eType.ITEM1:
				Item.AddCnt(Item.eItem.ITEM1, nQty);
				imgItem1.gameObject.SetActive( true );
				break;
			case Giftbox.eType.ITEM2:
				Item.AddCnt(Item.eItem.ITEM2, nQty);
				imgItem2.gameObject.SetActive( true );
				break;
			case Giftbox.eType.ITEM3:
				Item.AddCnt(Item.eItem.ITEM3, nQty);
				imgItem3.gameObject.SetActive( true );
				break;
			// If AddRandomPuzzlePiece returns false, the box pays COSTUME_MAX_COIN gold instead
			// and replaces nQty, so the label shows that coin amount.
			case Giftbox.eType.PIECE:
				if ( CostumeManager.AddRandomPuzzlePiece( Stage.GetCurrChapter() ) )
				{
					imgPuzzle.gameObject.SetActive( true );
				}
				else
				{
					imgCoin.gameObject.SetActive( true );
					nQty = (int)Balance.GetVaule( Balance.eType.COSTUME_MAX_COIN );
					User.GOLD += nQty;
				}
				break;
			}

			textCount.text = "x" + nQty.ToString();

			// Stores the local DateTime ticks of this gift.
			User.SAVE_DATA.gift_time = System.DateTime.Now.Ticks;
			User.Save();
			Item.Save();

			// The delay passed is TIMEEVENT_CNT multiplied by 60.
			NativeUtil.Instance.ScheduleLocalNotification(3, "Default", NativeUtil.Instance.GetAppName(), "ic_notify", TextData.GetText(1), TextData.GetText( 505 ), (int)Balance.GetVaule( Balance.eType.TIMEEVENT_CNT ) * 60, false );
		}

		public override void ClickBack()
		{
			base.ClickBack();
		}

		public void ClickAds()
		{
			onAdsReward.Invoke();
		}
	}
}
