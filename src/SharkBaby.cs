/*
 * Drives one wandering character inside a UI rect with a small state machine of Init, Idle and
 * Move. Callers set the target state with ChangeState. Each Proceses call, made once per frame by
 * SharkBabyMananger, runs the exit and enter handlers when the state changed and then the update
 * handler for the current state. Init swims straight to a random point and moves the object to the
 * back UI layer. Idle waits a random time, and Move follows a Bezier curve through a random
 * control point with eased speed before returning to Idle.
 */
using UnityEngine;
using SharkStateType = SharkBabyMananger.SharkState;

public class SharkBaby : MonoBehaviour {
	/// <summary>
	/// Starts at Init while PrevState defaults to the first enum value, None, so the first Proceses
	/// call sees a change and runs Init_Enter.
	/// </summary>
	private SharkStateType		CurrState	= SharkStateType.Init;
	private SharkStateType		PrevState;

	private RectTransform		myRectTransform;

	[SerializeField]	Animator	myAnimator;

	/// <summary>
	/// Half-width and half-height of the area that targets are drawn from, in local units.
	/// </summary>
	private int fMaxPositionX		= 310;
	private int fMaxPositionY		= 80;

	private float fIdleTime;
	/// <summary>
	/// Bounds in seconds for the random idle wait.
	/// </summary>
	private float fMinIdleTime		= 1f;
	private float fMaxIdleTime		= 10f;

	private float fCurrIdleTime;

	/// <summary>
	/// Curve parameter of the current move, from 0 at the start point to past 1 at the end.
	/// </summary>
	private float fMoveTime;

	private Vector2 vStartPosition;
	private Vector2 vBezierPosition;
	private Vector2 vNextPosotion;
	private Vector2 vPrevPosition;

	/// <summary>
	/// Peak speed of the current move in local units per second; Move_Enter draws a new value
	/// between 50 and 80.
	/// </summary>
	private float fWeight			= 70f;

	/// <summary>
	/// Multiplies the 180° yaw used for facing; with 1, the two facings are 180° and 360°.
	/// </summary>
	private float fDirection		= 1f;

	public void Init()
	{
		CurrState		= SharkStateType.Init;
		myRectTransform	= GetComponent<RectTransform>();
		myAnimator.enabled	= true;

		// The spawn position is the start point for the direction check in Init_Enter.
		vStartPosition		= myRectTransform.localPosition;

		vNextPosotion.x		= Random.Range( -fMaxPositionX, fMaxPositionX );
		vNextPosotion.y		= Random.Range( -fMaxPositionY, fMaxPositionY );

		// Picks the control point and the final target that Init_Enter and Init_Update use.
		SetNextPosition();
	}

	public void ChangeState(SharkStateType _State)
	{
		// Setting the current state again is ignored, so its enter handler does not re-run.
		if( CurrState != _State )
		{
			PrevState	= CurrState;
			CurrState	= _State;
		}
	}

	public void Proceses()
	{
		// The old state's exit runs before the new state's enter. PrevState is then synced so the
		// handlers run once per change.
		if( PrevState != CurrState )
		{
			StateExit( PrevState );
			StateEnter( CurrState );
			PrevState	= CurrState;
		}

		StateUpdate( CurrState );
	}

	private void StateEnter( SharkStateType _State )
	{
		switch( _State )
		{
		case SharkStateType.Init:
			Init_Enter();
			break;
		case SharkStateType.Idle:
			Idle_Enter();
			break;
		case SharkStateType.Move:
			Move_Enter();
			break;
		}
	}

	private void StateUpdate( SharkStateType _State )
	{
		switch( _State )
		{
		case SharkStateType.Init:
			Init_Update();
			break;
		case SharkStateType.Idle:
			Idle_Update();
			break;
		case SharkStateType.Move:
			Move_Update();
			break;
		}
	}

	private void StateExit( SharkStateType _State )
	{
		switch( _State )
		{
		case SharkStateType.Init:
			Init_Exit();
			break;
		case SharkStateType.Idle:
			Idle_Exit();
			break;
		case SharkStateType.Move:
			Move_Exit();
			break;
		}
	}

	#region Function
	private void Init_Enter()
	{
		// Faces toward the target: the yaw is 180° when the target lies to the left, otherwise
		// 360°.
		if( vStartPosition.x - vNextPosotion.x > 0f )
		{
			myRectTransform.rotation	= Quaternion.Euler( 0f, fDirection * 180f, 0f );
		}
		else
		{
			myRectTransform.rotation	= Quaternion.Euler( 0f, 180f + fDirection * 180f, 0f );
		}

		// Random animation speed so that several characters do not animate in step.
		myAnimator.speed	= Random.Range( 0.8f, 1.2f );
	}

	private void Init_Update()
	{
		// Switches to Idle once within 10 units; the move below still runs on this frame.
		if( Vector2.Distance( myRectTransform.localPosition, vNextPosotion ) < 10f )
		{
			ChangeState( SharkStateType.Idle );
		}

		// Moves in a straight line at 200 local units per second.
		myRectTransform.localPosition	= Vector2.MoveTowards( myRectTransform.localPosition, vNextPosotion, Time.deltaTime * 200f );
	}

	private void Init_Exit()
	{
		// Leaving Init moves the object from the front UI layer, where it was spawned, to the back
		// layer.
		transform.SetParent( SharkBabyMananger.Instance.GetSharkUIBack().transform );
	}
	//-------------------------------------------------------------
	private void Idle_Enter()
	{
		// Random wait between 1 and 10 seconds.
		fIdleTime		= Random.Range( fMinIdleTime, fMaxIdleTime );
		fCurrIdleTime	= 0f;
	}

	private void Idle_Update()
	{
		// Time accumulates after the check, so the switch happens on the frame after the wait is
		// exceeded.
		if( fCurrIdleTime > fIdleTime )
		{
			ChangeState( SharkStateType.Move );
		}

		fCurrIdleTime	+= Time.deltaTime;
	}

	private void Idle_Exit()
	{

	}
	//-------------------------------------------------------------
	private void Move_Enter()
	{
		// Each move starts where the last one ended.
		vStartPosition		= myRectTransform.localPosition;
		SetNextPosition();

		fMoveTime			= 0f;

		// Zero marks the first frame, on which Move_Update skips the facing check because there is
		// no previous position yet.
		vPrevPosition		= Vector2.zero;

		fWeight				= Random.Range( 50f, 80f );
	}

	private void Move_Update()
	{
		if( vPrevPosition != Vector2.zero )
		{
			// Faces the direction of travel by comparing x with the previous frame's position.
			if( myRectTransform.localPosition.x - vPrevPosition.x > 0f )
			{
				myRectTransform.rotation	= Quaternion.Euler( 0f, 180f + fDirection * 180f, 0f );
			}
			else
			{
				myRectTransform.rotation	= Quaternion.Euler( 0f, fDirection * 180f, 0f );
			}
		}

		// Speed profile over the curve: it rises from 20 to fWeight over the first 0.3 and holds
		// 70 in the middle. It eases from fWeight toward 50 between 0.7 and 0.9, then from 50 down
		// to 20 at the end. The >0.9 test comes first so it wins over >0.7.
		float fWeight2		= 70f;
		if( fMoveTime < 0.3f )
		{
			float fWeightTime	= fMoveTime * 3.33f;
			fWeight2			= Mathf.Lerp( 20f, fWeight, fWeightTime );
		}
		else if( fMoveTime > 0.9f )
		{
			float fWeightTime	= (1f - fMoveTime) * (1f/0.1f);
			fWeight2			= Mathf.Lerp( 20f, 50f, fWeightTime );
		}
		else if( fMoveTime > 0.7f )
		{
			float fWeightTime	= (1f - fMoveTime) * 3.33f;
			fWeight2			= Mathf.Lerp( 50f, fWeight, fWeightTime );
		}

		// Divides by the length of the control polygon as an estimate of the curve length, so
		// speed is in local units per second. With 400 units and speed 70, the parameter grows by
		// 0.175 per second.
		fMoveTime		+= Time.deltaTime * fWeight2 / (Vector2.Distance( vStartPosition, vBezierPosition ) + Vector2.Distance( vBezierPosition, vNextPosotion ));

		vPrevPosition	= myRectTransform.localPosition;
		myRectTransform.localPosition	= MathHelper.MathVector2.BezierCurve( fMoveTime, vStartPosition, vBezierPosition, vNextPosotion );

		if( fMoveTime > 1f )
		{
			// Arrival returns to Idle, which draws a new wait before the next move.
			ChangeState( SharkStateType.Idle );
		}
	}

	private void Move_Exit()
	{

	}
	#endregion

	#region Method
	private void SetNextPosition()
	{
		// The control point and the target are drawn independently over the whole area.
		vBezierPosition.x	= Random.Range( -fMaxPositionX, fMaxPositionX );
		vBezierPosition.y	= Random.Range( -fMaxPositionY, fMaxPositionY );

		vNextPosotion.x		= Random.Range( -fMaxPositionX, fMaxPositionX );
		vNextPosotion.y		= Random.Range( -fMaxPositionY, fMaxPositionY );
	}

	public void SharkBabyDestroy()
	{
		// Children are detached before Destroy because Destroy is deferred. Without
		// SetParent(null), childCount would not drop and the loop would not end.
		if( transform.childCount > 0 )
		{
			while( transform.childCount > 0 )
			{
				Transform tfChild	= transform.GetChild( 0 );
				tfChild.SetParent( null );
				Destroy( tfChild.gameObject );
			}
		}

		Destroy( this.gameObject );
	}
	#endregion
}
