/*
 * Keeps per-type achievement progress as a JSON string in PlayerPrefs and reads achievement
 * definitions from a CSV table on first use. The static constructor sizes the progress array to
 * eAcvType.MAX, then Load replaces it with the saved data or writes the defaults when nothing is
 * saved. SetProgress and GetProgress work in memory only; Save persists them.
 */
using System.Collections.Generic;
using UnityEngine;
using SOLVITIX;

//===========================================
// 업적 (진행도 저장)
//===========================================
public class Achievement
{
	private const string SAVE_KEY = "achievement_save.dat";
	private const string FILE_NAME = "achievement_data.csv";

	public enum eAcvType
	{
		PERFECT_EASY,
		MAX
	}

	[System.Serializable] public struct Data
	{
		public int[] progress;
	}
	public static Data SAVE_DATA;

	public struct Book
	{
		public int Acv_ID;
		public eAcvType Acv_Type;
		public int Acv_Num;
		public string Acv_GPGS;
	}

	static List<Book> mBooks = new List<Book>();

	static Achievement()
	{
		SAVE_DATA = new Data();
		SAVE_DATA.progress = new int[(int)eAcvType.MAX];

		Load();
	}

	public static int MAX_CNT
	{
		get { return GetBooks().Count; }
	}

	public static void Save()
	{
		PlayerPrefs.SetString(SAVE_KEY, SaveDataToString());
	}

	public static void Load()
	{
		string strData = PlayerPrefs.GetString(SAVE_KEY, string.Empty);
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
		if (!string.IsNullOrEmpty(_json))
		{
			SAVE_DATA = JsonUtility.FromJson<Data>(_json);
			Save();
		}
	}

	static List<Book> GetBooks()
	{
		if (mBooks.Count <= 0)
			mBooks = CSVReader.MakeList<Book>(DataMgr.FileLoad(FILE_NAME), 1);
		return mBooks;
	}

	public static Book GetBook(int _id)
	{
		// Ids are 1-based: id 1 is row 0. Out of range gives a default Book whose Acv_Type is the
		// first enum value, so GetProgress then reads progress[0].
		int nIndex = _id - 1;
		List<Book> books = GetBooks();
		if (nIndex >= 0 && nIndex < books.Count)
			return books[nIndex];
		return new Book();
	}

	public static int GetProgress(int _id)
	{
		return SAVE_DATA.progress[(int)GetBook(_id).Acv_Type];
	}

	public static bool SetProgress(eAcvType _type, int _nValue)
	{
		// Returns whether the value changed, so callers can skip saving when it did not.
		if (SAVE_DATA.progress[(int)_type] == _nValue)
			return false;

		SAVE_DATA.progress[(int)_type] = _nValue;
		return true;
	}
}
