/*
 * Tracks four colored skill gauges and which skills are active during a level. Init sets every
 * gauge to 0 and takes its maximum from the level data, and IncreaseSkillGage fills the gauge of a
 * popped bubble's color. SetSkill offers a charge popup while the gauge is short; once the gauge
 * is full, it activates the skill and empties the gauge. Active skills stay flagged until
 * ResetSkill. GetSkillCode encodes them into one number that the reflect lookups and ScoreManager
 * read.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using SOLVITIX;

public class SkillManager : MonoBehaviour {
	/// <summary>
	/// Index of each skill in the gauge and flag arrays; Max is the count, 4.
	/// </summary>
	public enum SkillColor
	{
		Red,
		Yellow,
		Green,
		Blue,
		Max,
	}

	private static SkillManager s_Instance	= null;
	public static SkillManager Instance
	{
		get{ return s_Instance; }
	}
	public static bool IsInstance()
	{
		return ( s_Instance == null ) ? false : true;
	}

	//-------------------------------------------------------------

	private int[]					nCurrentSkillGage = new int[4];	// 스킬 현재량
	/// <summary>
	/// The arrays are sized 4 to match SkillColor.Max.
	/// </summary>
	private bool[]					bCurrentSkill	= new bool[4];	// 스킬 사용중 여부

	private int[]					nMaxSkillGage	= new int[4];	// 스킬 최대량

	//-------------------------------------------------------------
	public void InitInstance()
	{
		// foolprof initialize. If s_Instance isn't this then delete this!
		if ( s_Instance == null ) {
			// save this instance
			s_Instance	= this;
		}
		else {
			// THIS IS IMPORTANT !!
			// WE ONLY WANT ONE OF EACH MANAGER TO EXIST THEREFORE DELETE THIS
			Destroy( gameObject );
		}
	}

	//-------------------------------------------------------------
	public void Init()
	{
		for( int i = 0; i < (int)SkillColor.Max; ++i )
		{
			nCurrentSkillGage[i]	= 0;

			// A level gauge of 0 means none is set, so the global maximum is used instead.
			if( LevelData.GetSkillGage(i) == 0 )
			{
				nMaxSkillGage[i]	= GlobalData.nSkillGageMax;
			}
			else
			{
				nMaxSkillGage[i]	= LevelData.GetSkillGage(i);
			}
		}
	}

	//-------------------------------------------------------------
	public void IncreaseSkillGage( BubbleType _Type )
	{
		switch( _Type )
		{
			case BubbleType.InkRed:
			case BubbleType.OctopusRed:
			case BubbleType.StarfishRed:
			case BubbleType.PlusRed:
			case BubbleType.MinusRed:
			case BubbleType.Red:
			case BubbleType.RescueRed:
				// Each bubble of a skill color adds 10 plus the costume's gauge bonus. There is no
				// cap, so the gauge can pass its maximum.
				nCurrentSkillGage[0]	+= 10 + CostumeManager.AddGageUp( PlayerPrefs.GetInt("USE_COSTUME"), BubbleColor.ColorRed );
				
				QuestMission.QuestComplet( QuestMission.MISSION_TYPE.BUBBLE_ACCRUE1 );
				QuestDaily.QuestComplet( QuestDaily.DAILY_TYPE.BUBBLE_ACCRUE1 );
				break;
			case BubbleType.InkYellow:
			case BubbleType.OctopusYellow:
			case BubbleType.StarfishYellow:
			case BubbleType.PlusYellow:
			case BubbleType.MinusYellow:
			case BubbleType.Yellow:
			case BubbleType.RescueYellow:
				nCurrentSkillGage[1]	+= 10 + CostumeManager.AddGageUp( PlayerPrefs.GetInt("USE_COSTUME"), BubbleColor.ColorYellow );

				QuestMission.QuestComplet( QuestMission.MISSION_TYPE.BUBBLE_ACCRUE2 );
				QuestDaily.QuestComplet( QuestDaily.DAILY_TYPE.BUBBLE_ACCRUE2 );
				break;
			case BubbleType.InkGreen:
			case BubbleType.OctopusGreen:
			case BubbleType.StarfishGreen:
			case BubbleType.PlusGreen:
			case BubbleType.MinusGreen:
			case BubbleType.Green:
			case BubbleType.RescueGreen:
				nCurrentSkillGage[2]	+= 10 + CostumeManager.AddGageUp( PlayerPrefs.GetInt("USE_COSTUME"), BubbleColor.ColorGreen );

				QuestMission.QuestComplet( QuestMission.MISSION_TYPE.BUBBLE_ACCRUE3 );
				QuestDaily.QuestComplet( QuestDaily.DAILY_TYPE.BUBBLE_ACCRUE3 );
				break;
			case BubbleType.InkBlue:
			case BubbleType.OctopusBlue:
			case BubbleType.StarfishBlue:
			case BubbleType.PlusBlue:
			case BubbleType.MinusBlue:
			case BubbleType.Blue:
			case BubbleType.RescueBlue:
				nCurrentSkillGage[3]	+= 10 + CostumeManager.AddGageUp( PlayerPrefs.GetInt("USE_COSTUME"), BubbleColor.ColorBlue );
				
				QuestMission.QuestComplet( QuestMission.MISSION_TYPE.BUBBLE_ACCRUE4 );
				QuestDaily.QuestComplet( QuestDaily.DAILY_TYPE.BUBBLE_ACCRUE4 );
				break;
			case BubbleType.InkPurple:
			case BubbleType.OctopusPurple:
			case BubbleType.StarfishPurple:
			case BubbleType.PlusPurple:
			case BubbleType.MinusPurple:
			case BubbleType.Purple:
			case BubbleType.RescuePurple:
				// Purple bubbles only count toward quests; there is no purple gauge.
				QuestMission.QuestComplet( QuestMission.MISSION_TYPE.BUBBLE_ACCRUE5 );
				QuestDaily.QuestComplet( QuestDaily.DAILY_TYPE.BUBBLE_ACCRUE5 );
				break;
		}
	}

	//-------------------------------------------------------------
	public void UseItemSkill()
	{
		// Activates all four skills at once without touching the gauges, which gives skill code
		// 11111.
		bCurrentSkill[0]	= true;
		bCurrentSkill[1]	= true;
		bCurrentSkill[2]	= true;
		bCurrentSkill[3]	= true;

		Catapult.Instance.ReloadSkillBubble();
	}

	//-------------------------------------------------------------
	public int GetSkillGage( SkillColor _eSkillColor )
	{
		// No range check is made here; only 0 to 3 are valid indexes.
		return nCurrentSkillGage[(int)_eSkillColor];
	}

	public int GetSkillGage( int _nSkillColor )
	{
		return GetSkillGage( (SkillColor)_nSkillColor );
	}

	//-------------------------------------------------------------
	public int GetSkillGageMax( SkillColor _eSkillColor )
	{
		return nMaxSkillGage[(int)_eSkillColor];
	}

	public int GetSkillGageMax( int _nSkillColor )
	{
		return GetSkillGageMax( (SkillColor)_nSkillColor );
	}

	//-------------------------------------------------------------
	public void ResetSkillGage( SkillColor _eSkillColor )
	{
		nCurrentSkillGage[(int)_eSkillColor]	= 0;
	}

	public void ResetSkillGage( int _nSkillColor )
	{
		ResetSkillGage( (SkillColor)_nSkillColor );
	}

	//-------------------------------------------------------------
	public void SetSkill( SkillColor _eSkillColor, bool bIsTutorial = false )
	{
		// 준비IDLE 상태가 아니면 사용할수 없다
		if ( GameManager.GetGameState() != GameManager.GameState.Ready )
		{
			return;
		}

		// 0 Red, 1 Yellow, 2 Green, 3 Blue
		int nSkillColor_	= (int)_eSkillColor;

		if( bCurrentSkill[nSkillColor_]  == true )
		{ 
			return;
		}

		if( nCurrentSkillGage[nSkillColor_] < nMaxSkillGage[nSkillColor_] )
		{
			PopupSkillCharge.SetTutorial( bIsTutorial );
			Sound.PlayEff( Sound.eType.FX_CLICK );
			// The popup gets a 1-based skill number. Its callback fills the gauge to the maximum
			// but does not activate the skill; activation happens only in the else branch below.
			Popup.Make<PopupSkillCharge>("PopupSkillCharge").Show( GlobalData.canvasGameUI.GetComponent<RectTransform>(), nSkillColor_ + 1, () => {
				nCurrentSkillGage[nSkillColor_]		= nMaxSkillGage[nSkillColor_];
				// Sends the charge event under a per-color name to both analytics services.
				if( nSkillColor_ == 0 )
				{
					Analytics.CustomEvent( "SKILL_CHARGE_PUFFER", new Dictionary< string, object >{
						{ "Stage", GlobalData.nCurrentLevel}
						} );
					FirebaseManager.SendEvent( "SKILL_CHARGE_PUFFER", "Stage", GlobalData.nCurrentLevel );
				}
				else if( nSkillColor_ == 1 )
				{
					Analytics.CustomEvent( "SKILL_CHARGE_DOLPHIN", new Dictionary< string, object >{
						{ "Stage", GlobalData.nCurrentLevel}
						} );
					FirebaseManager.SendEvent( "SKILL_CHARGE_DOLPHIN", "Stage", GlobalData.nCurrentLevel );
				}
				else if( nSkillColor_ == 2 )
				{
					Analytics.CustomEvent( "SKILL_CHARGE_TURTLE", new Dictionary< string, object >{
						{ "Stage", GlobalData.nCurrentLevel}
						} );
					FirebaseManager.SendEvent( "SKILL_CHARGE_TURTLE", "Stage", GlobalData.nCurrentLevel );
				}
				else if( nSkillColor_ == 3 )
				{
					Analytics.CustomEvent( "SKILL_CHARGE_SQUID", new Dictionary< string, object >{
						{ "Stage", GlobalData.nCurrentLevel}
						} );
					FirebaseManager.SendEvent( "SKILL_CHARGE_SQUID", "Stage", GlobalData.nCurrentLevel );
				}

				ParticleManager.Instance.ParticleSkillUse( _eSkillColor );

				// During the tutorial on level 6, charging a skill advances the tutorial.
				if( GlobalData.nCurrentLevel == 6
					&& TutorialManager.Instance != null && TutorialManager.Instance.IsTutorial() )
				{
					TutorialManager.Instance.TutorialNext();
				}
			} );
		}
		else
		{
			// Activation empties the gauge; the flag stays set until ResetSkill.
			bCurrentSkill[nSkillColor_]			= true;
			nCurrentSkillGage[nSkillColor_]		= 0;

			Sound.PlayEff( Sound.eType.FX_SKILL_LOAD );

			GameObject.Find("-BottomUI").GetComponent<UIUpdaterBottom>().ClickSkill( _eSkillColor );

			Catapult.Instance.ReloadSkillBubble();

			ParticleManager.Instance.ParticleSkillUse( _eSkillColor );

			// Quest numbering does not follow color order: Yellow counts as skill 3 and Blue as
			// skill 2.
			switch( _eSkillColor )
			{
			case SkillColor.Red:
				QuestMission.QuestComplet( QuestMission.MISSION_TYPE.USE_SKILL1 );
				QuestDaily.QuestComplet( QuestDaily.DAILY_TYPE.USE_SKILL1 );
				break;
			case SkillColor.Yellow:
				QuestMission.QuestComplet( QuestMission.MISSION_TYPE.USE_SKILL3 );
				QuestDaily.QuestComplet( QuestDaily.DAILY_TYPE.USE_SKILL3 );
				break;
			case SkillColor.Green:
				QuestMission.QuestComplet( QuestMission.MISSION_TYPE.USE_SKILL4 );
				QuestDaily.QuestComplet( QuestDaily.DAILY_TYPE.USE_SKILL4 );
				break;
			case SkillColor.Blue:
				QuestMission.QuestComplet( QuestMission.MISSION_TYPE.USE_SKILL2 );
				QuestDaily.QuestComplet( QuestDaily.DAILY_TYPE.USE_SKILL2 );
				break;
			}
		}
	}

	//-------------------------------------------------------------
	public void ResetSkill()
	{
		// Clears the active flags only; the gauges keep their values.
		for( int i = 0; i < 4; ++i )
		{
			bCurrentSkill[i]	= false;
		}
	}

	//-------------------------------------------------------------
	// 사용중인 스킬이 있는지 체크
	public bool GetIsSkill()
	{
		for( int i = 0; i < 4; ++i )
		{
			if( bCurrentSkill[i] )
			{
				return true;
			}
		}

		return false;
	}
	public bool GetIsSkillColor( SkillColor _Color )
	{
		// Values outside Red to Blue, such as Max, return false instead of indexing the array.
		if( SkillColor.Red <= _Color && _Color <= SkillColor.Blue )
		{
			return bCurrentSkill[(int)_Color];	
		}
		return false;
	}
	public bool GetIsSkillColor( int _nSkillColor )
	{
		return GetIsSkillColor( (SkillColor)_nSkillColor );
	}


	//-------------------------------------------------------------
	// 각 색상별 스킬 사용 여부를 반환 
	public int GetSkillCode()
	{
		// The 10000 base keeps the code at five digits, with one digit per color. For example, Red
		// and Green active gives 10000 + 1000 + 10 = 11010.
		int nCode	= 10000;

		if( bCurrentSkill[0] )
		{
			nCode	+= 1000;
		}
		if( bCurrentSkill[1] )
		{
			nCode	+= 100;
		}
		if( bCurrentSkill[2] )
		{
			nCode	+= 10;
		}
		if( bCurrentSkill[3] )
		{
			nCode	+= 1;
		}

		return nCode;
	}

	// 최대 반사 횟수 
	public int GetSkillReflect( int _nSkillCode )
	{
		int nReflect		= 10;	// 반사횟수
		// Codes not listed, including no skill (10000) and all four (11111), keep the default of
		// 10.
		switch( _nSkillCode )
		{
		case 10010:
			nReflect		= GlobalData.nSkillReflect10010;
			break;
		case 11010:
			nReflect		= GlobalData.nSkillReflect11010;
			break;
		case 10110:
			nReflect		= GlobalData.nSkillReflect10110;
			break;
		case 10011:
			nReflect		= GlobalData.nSkillReflect10011;
			break;
		case 11110:
			nReflect		= GlobalData.nSkillReflect11110;
			break;
		case 11011:
			nReflect		= GlobalData.nSkillReflect11011;
			break;
		case 10111:
			nReflect		= GlobalData.nSkillReflect10111;
			break;
		}

		return nReflect;
	}

	public int GetSkillReflectEffect( int _nSkillCode )
	{
		int nReflect		= 3;	// 반사횟수
		// Uses the same code table as GetSkillReflect, with a default of 3.
		switch( _nSkillCode )
		{
		case 10010:
			nReflect		= GlobalData.nSkillReflectEffect10010;
			break;
		case 11010:
			nReflect		= GlobalData.nSkillReflectEffect11010;
			break;
		case 10110:
			nReflect		= GlobalData.nSkillReflectEffect10110;
			break;
		case 10011:
			nReflect		= GlobalData.nSkillReflectEffect10011;
			break;
		case 11110:
			nReflect		= GlobalData.nSkillReflectEffect11110;
			break;
		case 11011:
			nReflect		= GlobalData.nSkillReflectEffect11011;
			break;
		case 10111:
			nReflect		= GlobalData.nSkillReflectEffect10111;
			break;
		}
		return nReflect;
	}
}
