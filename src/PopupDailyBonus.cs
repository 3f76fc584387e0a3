/*
 * Shows a seven-day bonus calendar and grants the reward for the current day. Awake fills each
 * day's icon and count label from the paired type and amount fields. Show then marks the claimed
 * days, animates today's check mark, adds today's reward to gold, items or puzzle pieces, and
 * saves User and Item data. The day-7 slot grants several gifts. Its last gift is coins or a
 * puzzle piece depending on Costume.GetAllCostume(), which both Awake and Show test, so the icon
 * and the grant follow the same rule.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SOLVITIX;

public class PopupDailyBonus : SOLVITIX.Popup
{
	/// <summary>
	/// SetGift maps each kind to a sprite and UserAddItem maps it to a reward; Coin and CoinDay7
	/// grant gold the same way and differ only in sprite.
	/// </summary>
	private enum GiftType
	{
		Coin,
		Item1,
		Item2,
		Item3,
		Puzzle,
		CoinDay7,
	}

	[SerializeField] private Image[] imgIcon;
	[SerializeField] private Text[] textCount;

	/// <summary>
	/// Days 1, 3 and 6 have no initializer, so they take the enum's first value, Coin, and grant
	/// 500, 1000 and 1500 gold.
	/// </summary>
	private GiftType		eGiftDay1;
	private int nCountDay1 = 500;
	private GiftType		eGiftDay2 = GiftType.Item1;
	private int nCountDay2 = 3;
	private GiftType		eGiftDay3;
	private int nCountDay3 = 1000;
	private GiftType		eGiftDay4 = GiftType.Item3;
	private int nCountDay4 = 5;
	private GiftType		eGiftDay5 = GiftType.Item2;
	private int nCountDay5 = 5;
	private GiftType		eGiftDay6;
	private int nCountDay6 = 1500;

	[SerializeField] private Image[] imgIconDay7;
	[SerializeField] private Text[] textCountDay7;

	private GiftType		eGiftDay7_1 = GiftType.Item1;
	private int nCountDay7_1 = 3;
	private GiftType		eGiftDay7_2 = GiftType.Item2;
	private int nCountDay7_2 = 3;
	private GiftType		eGiftDay7_3 = GiftType.Item3;
	private int nCountDay7_3 = 3;
	private GiftType		eGiftDay7_4 = GiftType.Puzzle;
	private int nCountDay7_4 = 1;
	private GiftType		eGiftDay7_Coin = GiftType.CoinDay7;
	private int nGiftDay7_Coin = 1000;

	[SerializeField] private Image[] imgCheck;

	[SerializeField] private Sprite sprCoin;
	[SerializeField] private Sprite sprItem1;
	[SerializeField] private Sprite sprItem2;
	[SerializeField] private Sprite sprItem3;
	[SerializeField] private Sprite sprPuzzle;
	[SerializeField] private Sprite sprGoldDay7;

	/// <summary>
	/// ColorOff dims the icons of days claimed before today.
	/// </summary>
	private static Color ColorOn = new Color( 1f, 1f, 1f, 1f );
	private static Color ColorOff = new Color( 0.35f, 0.35f, 0.35f, 1f );

	/// <summary>
	/// FadeCheck shrinks today's check from this scale, and fFadeSpeed is in scale units per
	/// second.
	/// </summary>
	private static float fFadeStartScale = 7f;
	private static float fFadeSpeed = 13f;

	/// <summary>
	/// Indexes imgIcon and textCount up to 5 and the day-7 arrays up to 3, so those arrays need at
	/// least six and four entries.
	/// </summary>
	private void Awake()
	{
		SetGift( imgIcon[0], textCount[0], eGiftDay1, nCountDay1 );
		SetGift( imgIcon[1], textCount[1], eGiftDay2, nCountDay2 );
		SetGift( imgIcon[2], textCount[2], eGiftDay3, nCountDay3 );
		SetGift( imgIcon[3], textCount[3], eGiftDay4, nCountDay4 );
		SetGift( imgIcon[4], textCount[4], eGiftDay5, nCountDay5 );
		SetGift( imgIcon[5], textCount[5], eGiftDay6, nCountDay6 );
		SetGift( imgIconDay7[0], textCountDay7[0], eGiftDay7_1, nCountDay7_1 );
		SetGift( imgIconDay7[1], textCountDay7[1], eGiftDay7_2, nCountDay7_2 );
		SetGift( imgIconDay7[2], textCountDay7[2], eGiftDay7_3, nCountDay7_3 );

		if ( Costume.GetAllCostume() )
		{
			SetGift( imgIconDay7[3], textCountDay7[3], eGiftDay7_Coin, nGiftDay7_Coin );
		}
		else
		{
			SetGift( imgIconDay7[3], textCountDay7[3], eGiftDay7_4, nCountDay7_4 );
		}
	}

	/// <summary>
	/// _nDay is the 1-based day being claimed, 1 to 7, because it selects the switch case and
	/// today's check is imgCheck[_nDay - 1].
	/// </summary>
	public void Show( RectTransform _Parent, int _nDay, Action _onClose )
	{
		for( int i = 0; i < _nDay; i++ )
		{
			imgCheck[i].gameObject.SetActive( true );
		}

		// Stops one short so today's icon stays bright while earlier days go dim.
		for( int i = 0; i < _nDay - 1; i++ )
		{
			imgIcon[i].color = ColorOff;
		}

		base.Show( _Parent, _onClose );

		StartCoroutine( FadeCheck( imgCheck[_nDay - 1] ) );

		switch( _nDay )
		{
			case 1:	UserAddItem( eGiftDay1, nCountDay1 );	break;
			case 2:	UserAddItem( eGiftDay2, nCountDay2 );	break;
			case 3:	UserAddItem( eGiftDay3, nCountDay3 );	break;
			case 4:	UserAddItem( eGiftDay4, nCountDay4 );	break;
			case 5:	UserAddItem( eGiftDay5, nCountDay5 );	break;
			case 6:	UserAddItem( eGiftDay6, nCountDay6 );	break;
			case 7:
				UserAddItem( eGiftDay7_1, nCountDay7_1 );
				UserAddItem( eGiftDay7_2, nCountDay7_2 );
				UserAddItem( eGiftDay7_3, nCountDay7_3 );

				if ( Costume.GetAllCostume() )
				{
					UserAddItem( eGiftDay7_Coin, nGiftDay7_Coin );
				}
				else
				{
					UserAddItem( eGiftDay7_4, nCountDay7_4 );
				}
			break;
		}

		// The grants above only change in-memory data, and these two saves persist gold and item
		// counts.
		SOLVITIX.User.Save();
		SOLVITIX.Item.Save();
	}

	/// <summary>
	/// Runs in two phases: the check fades in while shrinking from 7 to 0.7, then grows back to 1.
	/// At 13 units per second the first phase takes about 6.3 / 13 ≈ 0.48 s, and the second takes
	/// about 0.3 / 13 ≈ 0.02 s, so it ends within one or two frames.
	/// </summary>
	private System.Collections.IEnumerator FadeCheck( Image _imgCheck )
	{
		Sound.PlayEff( Sound.eType.FX_GET_DAILY );

		// 반짝이는 이펙트
		_imgCheck.color = new Color( 1f, 1f, 1f, 0f );
		float fScale = fFadeStartScale;
		float fAlpha = 0f;

		while( fScale > 0.7f )
		{
			// Alpha reaches 1 when the scale reaches 1: at scale 7 it is 0 and at 4 it is 3 / 6 =
			// 0.5. Below scale 1 the result exceeds 1 and is clamped.
			fAlpha = ( fFadeStartScale - fScale ) / ( fFadeStartScale - 1f );

			if ( fAlpha > 1f )
			{
				fAlpha = 1f;
			}

			_imgCheck.color = new Color( 1f, 1f, 1f, fAlpha );
			_imgCheck.transform.localScale = new Vector3( fScale, fScale, 1f );
			fScale -= fFadeSpeed * Time.deltaTime;
			yield return null;
		}

		// Snaps to exact values because the last frame's step can carry the scale below 0.7.
		_imgCheck.color = new Color( 1f, 1f, 1f, 1f );
		fScale = 0.7f;
		_imgCheck.transform.localScale = new Vector3( fScale, fScale, 1f );
		yield return null;

		while( fScale < 1f )
		{
			_imgCheck.transform.localScale = new Vector3( fScale, fScale, 1f );
			fScale += fFadeSpeed * Time.deltaTime;
			yield return null;
		}

		// The growing loop can overshoot past 1, so the final scale is set exactly.
		fScale = 1f;
		_imgCheck.transform.localScale = new Vector3( fScale, fScale, 1f );

		yield break;
	}

	/// <summary>
	/// Uses sprCoin for any type without a case. SetNativeSize resizes the icon to the sprite, and
	/// the label reads like "x500".
	/// </summary>
	private void SetGift( Image _imgIcon, Text _textCount, GiftType _eGift, int _nCount )
	{
		Sprite	sprGift = sprCoin;

		switch( _eGift )
		{
			case GiftType.Coin:		sprGift = sprCoin;		break;
			case GiftType.Item1:	sprGift = sprItem1;		break;
			case GiftType.Item2:	sprGift = sprItem2;		break;
			case GiftType.Item3:	sprGift = sprItem3;		break;
			case GiftType.Puzzle:	sprGift = sprPuzzle;	break;
			case GiftType.CoinDay7:	sprGift = sprGoldDay7;	break;
		}

		_imgIcon.sprite = sprGift;
		_imgIcon.SetNativeSize();

		_textCount.text = "x" + _nCount.ToString();
	}

	private void UserAddItem( GiftType _eGift, int _nCount )
	{
		switch( _eGift )
		{
			case GiftType.Coin:
			case GiftType.CoinDay7:
				User.SAVE_DATA.gold += _nCount;
				break;
			case GiftType.Item1:	Item.AddCnt( Item.eItem.ITEM1,	_nCount );	break;
			case GiftType.Item2:	Item.AddCnt( Item.eItem.ITEM2,	_nCount );	break;
			case GiftType.Item3:	Item.AddCnt( Item.eItem.ITEM3,	_nCount );	break;

			case GiftType.Puzzle:
				// Gives the first unowned piece, scanning chapters 0 to 9 and pieces 0 to 11 in
				// order, and flags both its costume and the piece as new. bFind stops both loops
				// after one piece. If every piece is owned, nothing is granted.
				bool bFind = false;
				for( int chap = 0; chap < 10; chap++ )
				{
					for( int piece = 0; piece < 12; piece++ )
					{
						if ( Costume.GetPuzzlePiece( chap, piece ) == false )
						{
							Costume.AddPuzzlePiece( chap, piece );
							Costume.SetNewCostume( chap, true );
							Costume.SetNewPiece( chap, piece, true );

							bFind = true;
						}

						if ( bFind )
						{
							break;
						}
					}

					if ( bFind )
					{
						break;
					}
				}
				break;
		}
	}
}
