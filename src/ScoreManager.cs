/*
 * Keeps the running score for a game session and spawns the floating number effects that show
 * points earned. A single instance is registered by InitInstance and reached through Instance.
 * Init must run before any scoring or effect, since it zeroes the total and loads the two effect
 * prefabs. Scoring calls turn a bubble event into points through the costume bonus and add them to
 * the total. AddScoreObject separately starts a coroutine that builds, places and later destroys a
 * two- or three-digit number effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SOLVITIX;

public class ScoreManager : MonoBehaviour {
	/// <summary>
	/// Null until InitInstance runs; IsInstance reports whether it has been set.
	/// </summary>
	private static ScoreManager s_Instance	= null;
	public static ScoreManager Instance
	{
		get{ return s_Instance; }
	}
	public static bool IsInstance()
	{
		return ( s_Instance == null ) ? false : true;
	}

	//-------------------------------------------------------------

	private int						nCurrentScore;

	/// <summary>
	/// Prefab for scores below 100, which shows two digits; objScore3 is the three-digit prefab
	/// used from 100 up. Both are loaded in Init.
	/// </summary>
	private GameObject				objScore;
	private GameObject				objScore3;
	public	Sprite					imgPlus;

	/// <summary>
	/// Local scale applied to the two-digit effect after it is parented to the score effect layer;
	/// the three-digit effect uses vObjScoreSize3.
	/// </summary>
	private Vector3					vObjScoreSize = new Vector3( 0.75f, 0.75f, 0.75f );
	private Vector3					vObjScoreSize3 = new Vector3( 1f, 1f, 1f );

	/// <summary>
	/// Digit sprites indexed by a single digit, 0 to 9, through ChangeImage and GetScoreSprite.
	/// </summary>
	public Sprite[]					imgScore = new Sprite[10];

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
		// Resets the total, so calling Init again starts a new score.
		nCurrentScore	= 0;
		objScore		= Resources.Load( "Prefabs/Ingame/ef_combo_string_new2", typeof( GameObject ) ) as GameObject;
		objScore3		= Resources.Load( "Prefabs/Ingame/ef_combo_string2", typeof( GameObject ) ) as GameObject;
	}

	//-------------------------------------------------------------
	public void IncreaseScore( int _nScore )
	{
		// No bound or sign check is made, so a negative value lowers the total.
		nCurrentScore	+= _nScore;
	}

	//-------------------------------------------------------------
	public int IncreaseScore( BubblePopType _Type )
	{
		// Stays 0 for types with no case; those types leave the total unchanged.
		int nReturn		= 0;
		switch( _Type )
		{
		case BubblePopType.Pop:
			// Each case takes a base score from GlobalData (pop, drop, settling or skill score)
			// and lets CostumeManager adjust it for the costume id saved under USE_COSTUME. It
			// then adds the result to the total and returns it so the caller can display it.
			nReturn			= CostumeManager.AddPopScore( PlayerPrefs.GetInt("USE_COSTUME"), BubblePopType.Pop, GlobalData.nBubblePopScore );
			IncreaseScore( nReturn );
			return nReturn;
		case BubblePopType.Skill:
			nReturn			= CostumeManager.AddPopScore( PlayerPrefs.GetInt("USE_COSTUME"), BubblePopType.Skill, GlobalData.nBubblePopScore );
			IncreaseScore(  nReturn );
			return nReturn;
		case BubblePopType.Drop:
			nReturn			= CostumeManager.AddPopScore( PlayerPrefs.GetInt("USE_COSTUME"), BubblePopType.Drop, GlobalData.nBubbleDropScore );
			IncreaseScore(  nReturn );
			return nReturn;
		case BubblePopType.ClearShoot:
			nReturn			= CostumeManager.AddPopScore( PlayerPrefs.GetInt("USE_COSTUME"), BubblePopType.ClearShoot, GlobalData.nBubbleSettlingScore );
			IncreaseScore( nReturn );
			return nReturn;
		case BubblePopType.ClearShootSkill:
			nReturn			= CostumeManager.AddPopScore( PlayerPrefs.GetInt("USE_COSTUME"), BubblePopType.ClearShootSkill, GlobalData.nSkillScore );
			IncreaseScore( nReturn );
			return nReturn;
		default:
			return nReturn;
		}
	}

	//-------------------------------------------------------------
	public void IncreaseComboScore( int _nCombo )
	{
		int nCombo	= _nCombo;

		// Caps the combo at 10, so the bonus grows no further. Combo 4 gives 3 × nComboBonusScore,
		// combo 15 gives 9 ×, and combo 1 gives nothing.
		if( nCombo > 10 )
		{
			nCombo	= 10;
		}

		IncreaseScore( (nCombo-1) * GlobalData.nComboBonusScore );
	}

	//-------------------------------------------------------------
	public int GetCurrentScore()
	{
		return nCurrentScore;
	}

	//-------------------------------------------------------------
	public void AddScoreObject( int _nScore, Vector3 _vPosition, float _fDelay = 0 )
	{
		// Code 11111 is what GetSkillCode returns when all four skills are active (10000 + 1000 +
		// 100 + 10 + 1); no number effect is shown then.
		if( SkillManager.Instance.GetSkillCode() == 11111 )
		{
			return;
		}

		StartCoroutine( ShowScoreEffect( _nScore, _vPosition, _fDelay ) );
	}

	IEnumerator ShowScoreEffect( int _nScore, Vector3 _vPosition, float _fDelay )
	{
		// Waits the requested delay first, so that several effects can be staggered.
		yield return new WaitForSeconds( _fDelay );

		// Picks the prefab by digit count. For example, 47 sets the tens sprite to 4 and the ones
		// sprite to 7 on the two-digit effect.
		if( _nScore < 100 )
		{
			GameObject objScoreCurrent		= Instantiate( objScore, _vPosition, transform.rotation ) as GameObject;
			GameObject objScore2		= objScoreCurrent.transform.Find( "ef_combo_string_new" ).gameObject;
			ChangeImage( objScore2.transform.Find( "ef_combo_string02" ).gameObject, _nScore/10);
			ChangeImage( objScore2.transform.Find( "ef_combo_string01" ).gameObject, _nScore%10);
			// Parented under the shared score-effect object before the scale is set, so the scale
			// is local to that parent.
			objScoreCurrent.transform.SetParent( GlobalData.objGameUIScoreEffect.transform );
			objScoreCurrent.transform.localScale	= vObjScoreSize;

			Animator anim = objScore2.GetComponent< Animator >();
			anim.enabled	= true;
			// The object is destroyed after the length of the animator's current state, read right
			// after the animator is enabled.
			Destroy( objScoreCurrent, anim.GetCurrentAnimatorStateInfo(0).length );
		}
		else
		{
			GameObject objScoreCurrent		= Instantiate( objScore3, _vPosition, transform.rotation ) as GameObject;
			GameObject objScore2		= objScoreCurrent.transform.Find( "ef_combo_string" ).gameObject;
			// Hundreds, tens and ones digits: 352 gives 352 / 100 = 3, (352 % 100) / 10 = 5 and
			// 352 % 10 = 2.
			int nNumberPlace2	= _nScore/100;
			ChangeImage( objScore2.transform.Find( "ef_combo_string02" ).gameObject, nNumberPlace2);
			int nNumberPlace1	= ( _nScore%100 )/10;
			ChangeImage( objScore2.transform.Find( "ef_combo_string01" ).gameObject, nNumberPlace1);
			ChangeImage( objScore2.transform.Find( "ef_combo_string00" ).gameObject, _nScore%10);
			objScoreCurrent.transform.SetParent( GlobalData.objGameUIScoreEffect.transform );
			objScoreCurrent.transform.localScale	= vObjScoreSize3;

			Animator anim = objScore2.GetComponent< Animator >();
			anim.enabled	= true;
			Destroy( objScoreCurrent, anim.GetCurrentAnimatorStateInfo(0).length );
		}

		yield break;
	}

	//-------------------------------------------------------------
	void ChangeImage(GameObject _objImage, int _nNum )
	{
		// Assumes the target object has an Image component.
		_objImage.GetComponent<Image>().sprite	= imgScore[_nNum];
	}

	void ChangeImagePlus(GameObject _objImage )
	{
		// SetNativeSize resizes the image to the plus sprite's own pixel size.
		_objImage.GetComponent<Image>().sprite	= imgPlus;
		_objImage.GetComponent<Image>().SetNativeSize();
	}

	//-------------------------------------------------------------
	public Sprite GetScoreSprite( int _nNumber )
	{
		// Exposes the same digit sprites for other UI; _nNumber must be a valid index into
		// imgScore.
		return imgScore[_nNumber];
	}

	//-------------------------------------------------------------
	public Sprite GetScoreSpritePlus()
	{
		return imgPlus;
	}
}
