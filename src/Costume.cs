/*
 * Keeps costume puzzle progress in one static record saved to PlayerPrefs as JSON, and reads
 * costume definitions from a CSV on first request. The static constructor builds defaults in which
 * the first costume is complete, then Load replaces them with saved data or saves the defaults.
 * Piece flags live in flat arrays indexed by costume * MAX_PIECE + piece. Every setter goes
 * through Set, which saves only when a value changes.
 */
using System.Collections.Generic;
using UnityEngine;
using SOLVITIX;

//===========================================
// 코스튬 (퍼즐 조각 저장)
//===========================================
public class Costume
{
	private const string SAVE_KEY = "costume_save.dat";
	private const string FILE_NAME = "costume_data.csv";

	public const int MAX_CNT = 10;
	public const int MAX_PIECE = 12;

	[System.Serializable] public struct Data
	{
		public bool[] piece;			// [costume * MAX_PIECE + piece]
		/// <summary>
		/// Uses the same flat layout as piece.
		/// </summary>
		public bool[] new_piece;
		/// <summary>
		/// Holds one entry per costume.
		/// </summary>
		public bool[] complete;
		public bool[] new_costume;
	}
	public static Data SAVE_DATA;

	public struct Book
	{
		public int IDX;
		public int NAME_TXT_ID;
		public int DESC_TXT_ID;
		public int ADD_BUBBLE;
		public BubbleColor GAGE_COLOR;
		public int ADD_GAGE;
		public BubblePopType POP_TYPE;
		public int ADD_SCORE_PERCENT;
	}

	public struct Puzzle
	{
		public bool complete;
		public bool[] piece;
	}

	static List<Book> mBooks = new List<Book>();

	static Costume()
	{
		SAVE_DATA = new Data();
		// Has 10 * 12 = 120 flags.
		SAVE_DATA.piece = new bool[MAX_CNT * MAX_PIECE];
		SAVE_DATA.new_piece = new bool[MAX_CNT * MAX_PIECE];
		SAVE_DATA.complete = new bool[MAX_CNT];
		SAVE_DATA.new_costume = new bool[MAX_CNT];

		// 기본 고래는 처음부터 완성
		for (int i = 0; i < MAX_PIECE; ++i)
			SAVE_DATA.piece[i] = true;
		SAVE_DATA.complete[0] = true;

		// Runs after the defaults are built, so first launch stores the default state.
		Load();
	}

	public static void Save()
	{
		PlayerPrefs.SetString(SAVE_KEY, SaveDataToString());
	}

	public static void Load()
	{
		string strData = PlayerPrefs.GetString(SAVE_KEY, string.Empty);
		// Saves the defaults when nothing is stored yet.
		if (string.IsNullOrEmpty(strData))
			Save();
		else
			SAVE_DATA = JsonUtility.FromJson<Data>(strData);
	}

	public static string SaveDataToString()
	{
		return JsonUtility.ToJson(SAVE_DATA);
	}

	public static void StringToSaveData(string _json)
	{
		// An empty string leaves current progress untouched.
		if (!string.IsNullOrEmpty(_json))
		{
			SAVE_DATA = JsonUtility.FromJson<Data>(_json);
			Save();
		}
	}

	public static Book GetBook(int _nIdx)
	{
		// Loads on first call and reloads while the list is empty. Out-of-range indexes get a
		// default Book with zero fields.
		if (mBooks.Count <= 0)
			mBooks = CSVReader.MakeList<Book>(DataMgr.FileLoad(FILE_NAME), 1);

		if (_nIdx >= 0 && _nIdx < mBooks.Count)
			return mBooks[_nIdx];
		return new Book();
	}

	public static Puzzle GetPuzzle(int _nIdx)
	{
		Puzzle puzzle = new Puzzle();
		puzzle.complete = SAVE_DATA.complete[_nIdx];
		puzzle.piece = new bool[MAX_PIECE];
		// Copies the flags so the caller cannot change saved data. For example, index 2 copies
		// flags 24–35.
		System.Array.Copy(SAVE_DATA.piece, _nIdx * MAX_PIECE, puzzle.piece, 0, MAX_PIECE);
		return puzzle;
	}

	/// <summary>
	/// True only when every piece of every costume is owned.
	/// </summary>
	public static bool GetAllCostume()
	{
		for (int i = 0; i < SAVE_DATA.piece.Length; ++i)
		{
			if (!SAVE_DATA.piece[i])
				return false;
		}
		return true;
	}

	public static bool GetPuzzlePiece(int _nIdx, int _nPiece)
	{
		// No range check is made, so piece 12 of costume 1 reads index 24, which is piece 0 of
		// costume 2.
		return SAVE_DATA.piece[_nIdx * MAX_PIECE + _nPiece];
	}

	public static void AddPuzzlePiece(int _nIdx, int _nPiece)
	{
		Set(SAVE_DATA.piece, _nIdx * MAX_PIECE + _nPiece, true);
	}

	public static bool GetNewPice(int _nIdx, int _nPiece)
	{
		return SAVE_DATA.new_piece[_nIdx * MAX_PIECE + _nPiece];
	}

	public static void SetNewPiece(int _nIdx, int _nPiece, bool _bNew)
	{
		Set(SAVE_DATA.new_piece, _nIdx * MAX_PIECE + _nPiece, _bNew);
	}

	public static bool GetNewCostume(int _nIdx)
	{
		return SAVE_DATA.new_costume[_nIdx];
	}

	public static void SetNewCostume(int _nIdx, bool _bNew)
	{
		Set(SAVE_DATA.new_costume, _nIdx, _bNew);
	}

	public static void SetPuzzleComplete(int _nIdx, bool _bComplete)
	{
		Set(SAVE_DATA.complete, _nIdx, _bComplete);
	}

	// 바뀐 경우에만 저장
	static void Set(bool[] _array, int _nIndex, bool _bValue)
	{
		// Skips the PlayerPrefs write when nothing changes.
		if (_array[_nIndex] == _bValue)
			return;

		_array[_nIndex] = _bValue;
		Save();
	}
}
