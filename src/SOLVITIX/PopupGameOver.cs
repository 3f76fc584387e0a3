using SOLVITIX;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using System;
using System.Collections;
using System.Collections.Generic;

namespace SOLVITIX
{
	public class PopupGameOver : Popup
	{
		// ! Inspector Value
		[SerializeField] private GameObject objPanel = null;
		[SerializeField] private Image imgBGBack = null;
		[SerializeField] private Image imgBGFront = null;
		[SerializeField] private GameObject objBoss = null;
		[SerializeField] private GameObject objShark = null;
		[SerializeField] private GameObject objResultText = null;
		private float fFrontScale = 1.5f;

		private Action mOnMenu;
		private Action mOnRetry;
		private bool bSkipTouch;


		//------------------------------------------------------------------
		// Timeevent
		//------------------------------------------------------------------
		[SerializeField] Text textGiftTime;
		[SerializeField] Image imgGiftBox;
		[SerializeField] GameObject objGiftBoxReady;
	    bool bGiftOn;

		public void Show( RectTransform _parent, int _stage, int _score, Action _onMenu, Action _onRetry, Action _onContinue )
		{
			base.Show( _parent );

			QuestMission.QuestNewImage();
			QuestDaily.QuestNewImage();

			mOnMenu = _onMenu;
			mOnRetry = _onRetry;

			// 스테이지 체크
			if ( _stage < 1 )
			{
				_stage = 1;
			}
			else if ( _stage > Stage.MAX_CNT )
			{
				_stage = Stage.MAX_CNT;
			}

			// 스크립트가 paused 된후 와야 한다.
			gameObject.SetActive( false );

			// Price tiers by continue count: 0 uses the base value, 1 to 3 use their own values,
			// and 4 or more use GOLD4.
			int nNeedGold = (int)Balance.GetVaule( Balance.eType.CONTINUE_NEED_GOLD );

			if ( PopupGameOver.GetContinueCount() == 1 )
			{
				nNeedGold = (int)Balance.GetVaule( Balance.eType.CONTINUE_NEED_GOLD1 );
			}
			else if ( PopupGameOver.GetContinueCount() == 2 )
			{
				nNeedGold = (int)Balance.GetVaule( Balance.eType.CONTINUE_NEED_GOLD2 );
			}
			else if ( PopupGameOver.GetContinueCount() == 3 )
			{
				nNeedGold = (int)Balance.GetVaule( Balance.eType.CONTINUE_NEED_GOLD3 );
			}
			else if ( PopupGameOver.GetContinueCount() >= 4 )
			{
				nNeedGold = (int)Balance.GetVaule( Balance.eType.CONTINUE_NEED_GOLD4 );
			}

			// The first callback routes the close to _onContinue. The second resets free continues
			// and plays the result animation.
			Popup.Make<PopupContinue>( "PopupContinue" ).Show( PARENT, (int)Balance.GetVaule( Balance.eType.CONTINUE_TURN_QTY ), nNeedGold, () =>
			{
				mOnClose = _onContinue;
				// base.ClickBack is called because this class's ClickBack goes to the menu.
				base.ClickBack();
			},
			() =>
			{
				User.UseFreeContinueCnt = 0;

				gameObject.SetActive( true );
				StartCoroutine( ShowRoutine( _stage, _score ) );
			} );
		}

		/// <summary>
		/// Runs every frame: it updates the quest badge from PlayerPrefs flags and refreshes the
		/// gift countdown.
		/// </summary>
		void Update()
		{
			if ( PlayerPrefs.GetInt( "UPDATE_MISSION", 0 ) == 1 || PlayerPrefs.GetInt( "UPDATE_DAILY", 0 ) == 1 )
			{
				objQuestNew.SetActive(true);
			}
			else
			{
				objQuestNew.SetActive(false);
			}


			long lBeforeTime = User.SAVE_DATA.gift_time;
			long lCurrTime = DateTime.Now.Ticks;

			// Ticks are 100 ns, so /10000 gives milliseconds. TIMEEVENT_CNT is in minutes, so 30
			// becomes 1,800,000 ms.
			lBeforeTime /= 10000;
			lCurrTime /= 10000;

			// 현재
			long lTimeCheck = lCurrTime - lBeforeTime;

			// 타임이벤트 시간
			long lTimeEvent = (long)Balance.GetVaule( Balance.eType.TIMEEVENT_CNT ) * 60 * 1000;


			// The box is ready only once the elapsed time is strictly greater than the event time.
			if ( lTimeCheck > lTimeEvent )
			{
				textGiftTime.text = string.Empty;
				bGiftOn = true;

				imgGiftBox.gameObject.SetActive( false );
				objGiftBoxReady.SetActive( true );
			}
			else
			{
				objGiftBoxReady.SetActive( false );
				imgGiftBox.gameObject.SetActive( true );
	            imgGiftBox.color = new Color(0.35f, 0.35f, 0.35f, 1f);
	            
				// 분
				int	nTime;
				int nTimeMil;

				// Remaining ms split into minutes and seconds. For example, 3,725,000 ms gives 62
				// min and 5 s, shown as "1:02:05". Exactly 60 minutes still shows as "60:ss".
				nTime = (int)( ( lTimeEvent - lTimeCheck ) / 1000 / 60 );
				nTimeMil = (int)( ( lTimeEvent - lTimeCheck ) / 1000 % 60 );

				int nTimeHour = 0;

				if ( nTime > 60 )
				{
					nTimeHour = nTime / 60;
					nTime %= 60;
					textGiftTime.text = nTimeHour.ToString() + ":" + nTime.ToString("D2") + ":" + nTimeMil.ToString("D2");
				}
				else
				{
					textGiftTime.text = nTime.ToString() + ":" + nTimeMil.ToString("D2");
				}

				bGiftOn = false;
			}
	    }

	    /// <summary>
	    /// The back button acts as Menu.
	    /// </summary>
	    public override void ClickBack()
	    {
	        ClickMenu();
	    }

	    public void ClickMenu()
	    {
			// This flag is stored before the menu callback runs.
			PlayerPrefs.SetInt("StageMenuOn",1);

	        mOnClose = mOnMenu;
	        mOnClose();
	    }

	    public void ClickRetry()
	    {
	        mOnClose = mOnRetry;
	        mOnClose();
	    }

		/// <summary>
		/// Needs internet. When the box is not ready, a tap does nothing. Once the ad-reward popup
		/// completes, the box opens.
		/// </summary>
		public void ButtonGift()
		{
			if ( NativeUtil.Instance.IsInternetConnected() )
			{
				if ( bGiftOn )
				{
					PopupADReward popupReward = Make<PopupADReward>( "PopupADReward" );
					popupReward.Show( PARENT, Balance.GetVaule( Balance.eType.TIMEEVENT_ADS_DELAY ), () =>
					{
						StartCoroutine( OpenGiftRoutine() );
					},
					() => {} );
				}
			}
			else
			{
				NativeUtil.Instance.ShowToast( TextData.GetText( 21 ) );
			}
		}

		public void ButtonQuest()
		{
			Sound.PlayEff( Sound.eType.FX_CLICK );

			PopupQuest popupQuest = Make<PopupQuest>( "PopupQuest" );
			popupQuest.Show( PARENT, true, () => { } );
		}

		//! 애니메이션 진행
		private IEnumerator ShowRoutine( int _stage, int _score )
		{
			// 배경
			int nBackground = Stage.GetStageBG( GlobalData.nCurrentLevel );

			// An out-of-range background index falls back to 0.
			if ( nBackground < 0 || nBackground >= GameManager.Instance.sprBackgroundImage.Length )
			{
				nBackground = 0;
			}

			imgBGBack.sprite = GameManager.Instance.sprBackgroundImage[nBackground];

			imgBGBack.color = new Color( 1f, 1f, 1f, 0f );

			// The front image starts at scale 2.5 and FrontRoutine shrinks it to 1.
			float fScale = 1f + fFrontScale;
			imgBGFront.transform.localScale = new Vector3( fScale, fScale, fScale );

			// 애니메이션 시점까지 꺼줌
			objPanel.SetActive( false );

			// 거의 캡쳐 시점과 비슷해서 캡쳐 아이콘 보임
			yield return new WaitForSeconds( 0.2f );

			Sound.PlayBgm( Sound.eType.BG_RESULT_FAILED, false );

			// 스킵시 터치 여부 리셋
			ResetTouch();

			// The back image fades in fully before the front zoom starts.
			yield return StartCoroutine( BackRoutine( 0.5f ) );
			yield return StartCoroutine( FrontRoutine( 0.5f ) );

			GameObject.Instantiate( objResultText, objPanel.transform );

			yield return new WaitForSeconds(0.2f);

			GameObject.Instantiate( objShark, objBoss.transform );

			objPanel.SetActive( true );

			yield break;
		}

		private IEnumerator BackRoutine( float _fTime )
		{
			float fTime = 0f;

			while( _fTime > fTime )
			{
				fTime += Time.deltaTime;

				// The final deltaTime can push the ratio past 1, so it is clamped.
				float fAlpha = fTime / _fTime;

				if ( fAlpha >= 1f )
				{
					fAlpha = 1f;
				}

				imgBGBack.color = new Color( 1f, 1f, 1f, fAlpha );

				yield return null;
			}

			yield break;
		}

		private IEnumerator FrontRoutine( float _fTime )
		{
			float fTime = 0f;

			while( _fTime > fTime )
			{
				fTime += Time.deltaTime;

				// Scale is 1 + 1.5 * (1 - t/T). At half time that is 1.75, and it is floored at 1.
				float fScale = 1f + fFrontScale * ( 1f - ( fTime / _fTime ) );

				if ( fScale < 1f )
				{
					fScale = 1f;
				}

				imgBGFront.transform.localScale = new Vector3( fScale, fScale, fScale );

				yield return null;
			}
			yield break;
		}

		public void SkipTouch()
		{
			bSkipTouch = true;
		}

		private void ResetTouch()
		{
			bSkipTouch = false;
		}


		/// <summary>
		/// The count is static, so it is shared across instances and outlives the popup until
		/// ResetContinueCount.
		/// </summary>
		private static int s_nContinueCount;
		public static void ResetContinueCount()
		{
			s_nContinueCount = 0;
		}
		public static void AddContiueCount()
		{
			s_nContinueCount++;
		}
		public static int GetContinueCount()
		{
			return s_nContinueCount;
		}


		[SerializeField] private GameObject objQuestNew;


		/// <summary>
		/// Plays the box effect under a cover for 2 s, then shows an ad-type PopupGiftbox. It waits
		/// until that popup is closed or its ad button is used with internet.
		/// </summary>
		private IEnumerator OpenGiftRoutine()
		{
			bool bAdsShow = false;
			bool bPopupOn = true;



			Analytics.CustomEvent( "TIME_BOX_OPEN", new Dictionary<string, object> { { "OPEN", 1 } } );
			FirebaseManager.SendEvent( "TIME_BOX_OPEN", "OPEN", 1 );



			GameObject objCover = GameObject.Instantiate( (GameObject)Resources.Load("Prefabs/Popup/PopupCover", typeof(GameObject) ), PARENT );
			GameObject objGiftBox = GameObject.Instantiate( (GameObject)Resources.Load("Prefabs/Effect/ef_giftbox02", typeof(GameObject) ), PARENT );

			Sound.PlayEff( Sound.eType.FX_GIFTBOX );

			// The effect outlives the cover, which is removed at 2 s, by 0.1 s.
			GameObject.Destroy( objGiftBox, 2.1f );

			yield return new WaitForSeconds( 2f );

			GameObject.Destroy( objCover );

			PopupGiftbox popupGiftbox = Make<PopupGiftbox>( "PopupGiftbox" );
			popupGiftbox.Show( PARENT, true, () =>
			{
				bPopupOn = false;
			},
			() =>
			{
				if ( NativeUtil.Instance.IsInternetConnected() )
				{
					popupGiftbox.Hide();
					bAdsShow = true;
					bPopupOn = false;
				}
				else
				{
					NativeUtil.Instance.ShowToast( TextData.GetText( 21 ) );
				}
			} );

			while( bPopupOn )
			{
				yield return null;
			}

			if ( bAdsShow )
			{
				StartCoroutine( ADSRoutine() );
			}

			yield break;
		}

		/// <summary>
		/// Requires internet and a loaded video. After the video callback it opens a second, non-ad
		/// box, and that Show grants another reward.
		/// </summary>
		private IEnumerator ADSRoutine()
		{
			if ( NativeUtil.Instance.IsInternetConnected() == false )
			{
				NativeUtil.Instance.ShowToast( TextData.GetText( 21 ) );
				yield break;
			}

			if ( Singleton<AdsManager>.Instance.IsLoadedRewardVideo() == false )
			{
				NativeUtil.Instance.ShowToast( TextData.GetText( 236 ) );
				yield break;
			}


			bool bAdsShow = true;
			Singleton<AdsManager>.Instance.ShowRewardVideo( () =>
			{
				bAdsShow = false;
			});

			while( bAdsShow )
			{
				yield return null;
			}

			yield return new WaitForSeconds( 0.1f );



			Analytics.CustomEvent( "TIME_BOX_OPEN", new Dictionary<string, object> { { "ADS", 1 } } );
			FirebaseManager.SendEvent( "TIME_BOX_OPEN", "ADS", 1 );



			GameObject objCover = GameObject.Instantiate( (GameObject)Resources.Load("Prefabs/Popup/PopupCover", typeof(GameObject) ), PARENT );
			GameObject objGiftBox = GameObject.Instantiate( (GameObject)Resources.Load("Prefabs/Effect/ef_giftbox02", typeof(GameObject) ), PARENT );

			GameObject.Destroy( objGiftBox, 2.1f );

			Sound.PlayEff( Sound.eType.FX_GIFTBOX );

			yield return new WaitForSeconds( 2f );

			GameObject.Destroy( objCover );

			PopupGiftbox popupGiftbox = Make<PopupGiftbox>( "PopupGiftbox" );
			popupGiftbox.Show( PARENT, false, () =>
			{
			},
			() =>
			{
			});

			yield break;
		}
	}
}
