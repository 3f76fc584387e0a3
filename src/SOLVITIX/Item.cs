/*
 * Keeps owned item counts in SAVE_DATA.cnt, indexed by eItem value, and saves them as JSON in
 * PlayerPrefs. The static constructor seeds each slot with START_CNT from the CSV table. Load then
 * replaces the seeds with saved data or, on a first run, saves them. Names and descriptions come
 * from TextData through the table's text ids.
 */
using System.Collections.Generic;
using UnityEngine;

//===========================================
// 아이템 (보유 개수 저장)
//===========================================
namespace SOLVITIX
{
	public class Item
	{
		private const string SAVE_KEY = "item_save.dat";
		private const string FILE_NAME = "item_data.csv";

		public enum eItem : byte
		{
			NONE = 0,
			ITEM1 = 1,
			ITEM2 = 2,
			ITEM3 = 3,
			MAX
		}

		[System.Serializable] public struct Data
		{
			public int[] cnt;
		}
		public static Data SAVE_DATA;

		public struct Book
		{
			public eItem ITEM_ID;
			public int NAME_TXT_ID;
			public int DESC_TXT_ID;
			public int START_CNT;
		}

		static List<Book> mBooks = new List<Book>();

		static Item()
		{
			SAVE_DATA = new Data();
			// The array has MAX slots, which is 4, including slot 0 for NONE.
			SAVE_DATA.cnt = new int[(int)eItem.MAX];
			for (int i = 0; i < SAVE_DATA.cnt.Length; ++i)
				SAVE_DATA.cnt[i] = GetBook((eItem)i).START_CNT;

			Load();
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
			// A null or empty string leaves the current counts and the stored save untouched.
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

		public static Book GetBook(eItem _eItem)
		{
			List<Book> books = GetBooks();
			for (int i = 0; i < books.Count; ++i)
			{
				if (books[i].ITEM_ID == _eItem)
					return books[i];
			}
			return new Book();
		}

		public static string GetName(eItem _eItem)
		{
			return TextData.GetText(GetBook(_eItem).NAME_TXT_ID);
		}

		public static string GetDescription(eItem _eItem)
		{
			return TextData.GetText(GetBook(_eItem).DESC_TXT_ID);
		}

		public static int GetCnt(eItem _eItem)
		{
			return SAVE_DATA.cnt[(int)_eItem];
		}

		public static void SetCnt(eItem _eItem, int _nCnt)
		{
			// Negative results are clamped to 0. For example, AddCnt(ITEM1, -5) with 3 owned
			// leaves 0.
			SAVE_DATA.cnt[(int)_eItem] = (_nCnt < 0 ? 0 : _nCnt);
		}

		public static void AddCnt(eItem _eItem, int _nCnt)
		{
			// Neither this nor SetCnt saves, so a change lasts only until Save is called.
			SetCnt(_eItem, GetCnt(_eItem) + _nCnt);
		}
	}
}
