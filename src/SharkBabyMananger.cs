/*
 * Spawns, updates and clears the wandering characters driven by SharkBaby. A single instance is
 * registered by InitInstance. Its Init finds the front and back UI layers by name, clears any
 * leftover characters and loads the prefab. AddSharkBaby spawns a character into the front layer
 * and adds it to a static list, and Update calls each listed character's Proceses once per frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class SharkBabyMananger : MonoBehaviour {
	/// <summary>
	/// State set shared with SharkBaby. None is the enum default that SharkBaby's PrevState starts
	/// at, and SharkBaby handles only Init, Idle and Move.
	/// </summary>
	public enum SharkState
	{
		None,

		Init,
		Idle,
		Move,

		Destroy,

		Max,
	}

	private static SharkBabyMananger s_Instance	= null;
	public static SharkBabyMananger Instance
	{
		get{ return s_Instance; }
	}
	public static bool IsInstance()
	{
		return ( s_Instance == null ) ? false : true;
	}

	//-------------------------------------------------------------

	private GameObject				objGameUISharkUIFront;
	private GameObject				objGameUISharkUIBack;

	private GameObject				objSharkBaby;

	/// <summary>
	/// Local scale applied to each spawned character after parenting.
	/// </summary>
	public static Vector3			vSharkBabySize	= new Vector3( 1f, 1f, 1f );

	/// <summary>
	/// Static, so it outlives any one manager instance; Init clears it before new characters are
	/// added.
	/// </summary>
	public static List< SharkBaby >	listSharkBaby	= new List<SharkBaby>();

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
		// Looked up by exact object name. SharkBaby's Init_Exit reparents each character to the
		// back layer through GetSharkUIBack.
		objGameUISharkUIFront		= GameObject.Find( "-SharkUIFront" );
		objGameUISharkUIBack		= GameObject.Find( "-SharkUIBack" );

		ClearSharkBaby();

		objSharkBaby				= Resources.Load( "Prefabs/Character_new/cha_starfish", typeof( GameObject ) ) as GameObject;
	}

	//-------------------------------------------------------------
	void Update()
	{
		for( int i = 0; i < listSharkBaby.Count; ++i )
		{
			listSharkBaby[i].Proceses();
		}
	}

	//-------------------------------------------------------------
	public void AddSharkBaby( Vector3 _vPosition )
	{
		// Parented to the front layer first and then scaled, so the scale is local to that layer.
		GameObject obj	= Instantiate( objSharkBaby, _vPosition, transform.rotation ) as GameObject;
		obj.transform.SetParent( objGameUISharkUIFront.transform );
		obj.transform.localScale	= vSharkBabySize;

		// Init runs before the character is listed, so the first Update sees a ready object.
		obj.GetComponent<SharkBaby>().Init();

		listSharkBaby.Add( obj.GetComponent<SharkBaby>() );
	}

	//-------------------------------------------------------------
	public void ClearSharkBaby()
	{
		for( int i = 0; i < listSharkBaby.Count; ++i )
		{
			listSharkBaby[i].SharkBabyDestroy();
		}

		// Cleared after destroying so the list holds no destroyed objects.
		listSharkBaby.Clear();
	}

	//-------------------------------------------------------------
	public GameObject GetSharkUIFront()
	{
		return objGameUISharkUIFront;
	}

	//-------------------------------------------------------------
	public GameObject GetSharkUIBack()
	{
		return objGameUISharkUIBack;
	}

}
