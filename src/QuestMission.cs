/*
 * Tracks one mission at a time. SAVE_DATA holds the current mission index and its progress, and is
 * saved as JSON in PlayerPrefs. The mission table loads lazily from CSV. QuestComplet counts
 * matching actions up to the target, queues a toast once and saves. QuestMissionReset moves on to
 * the next mission, and QuestNewImage publishes whether the current one is finished.
 */
using System.Collections.Generic;
using UnityEngine;
using SOLVITIX;

//===========================================
// 미션 (하나씩 차례로)
//===========================================
public class QuestMission
{
	private const string SAVE_KEY = "questmission_save.dat";
	private const string FILE_NAME = "quest_mission_data.csv";

	public enum MISSION_TYPE
	{
		CLEAR_STAGE,
		CLEAR_STAGE_SCORE,
		CLEAR_STAGE_STAR,
		BUBBLE_ACCRUE1,
		BUBBLE_ACCRUE2,
		BUBBLE_ACCRUE3,
		BUBBLE_ACCRUE4,
		BUBBLE_ACCRUE5,
		USE_ITEM1,
		USE_ITEM2,
		USE_ITEM3,
		USE_SKILL1,
		USE_SKILL2,
		USE_SKILL3,
		USE_SKILL4,
	}

	[System.Serializable] public struct Data
	{
		/// <summary>
		/// GetBook matches idx against QUEST_IDX, while QuestMissionReset steps idx by the table's
		/// row count.
		/// </summary>
		public int idx;
		public int value;
	}
	public static Data SAVE_DATA;

	public struct Book
	{
		public int QUEST_IDX;
		public MISSION_TYPE QUEST_TYPE;
		public int QUEST_VALUE;
		public string GIFT_TYPE;
		public int GIFT_QTY;
		public int TEXT_ID;
	}

	static List<Book> mBooks = new List<Book>();

	static QuestMission()
	{
		SAVE_DATA = new Data();
		SAVE_DATA.idx = 0;
		SAVE_DATA.value = 0;

		// Load either replaces the zero defaults with saved data or saves the zeros on a first
		// run.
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

	static Book GetBook(int _nIdx)
	{
		List<Book> books = GetBooks();
		for (int i = 0; i < books.Count; ++i)
		{
			if (books[i].QUEST_IDX == _nIdx)
				return books[i];
		}
		return new Book();
	}

	public static int GetQuestText(int _nIdx) { return GetBook(_nIdx).TEXT_ID; }
	public static int GetQuestValue(int _nIdx) { return GetBook(_nIdx).QUEST_VALUE; }
	public static string GetQuestGiftType(int _nIdx) { return GetBook(_nIdx).GIFT_TYPE; }
	public static int GetQuestGiftQty(int _nIdx) { return GetBook(_nIdx).GIFT_QTY; }

	public static void QuestComplet(MISSION_TYPE _eType)
	{
		Book book = GetBook(SAVE_DATA.idx);
		// Other mission types, or a mission already at its target, leave the state and the save
		// untouched.
		if (book.QUEST_TYPE != _eType || SAVE_DATA.value >= book.QUEST_VALUE)
			return;

		SAVE_DATA.value++;
		if (SAVE_DATA.value >= book.QUEST_VALUE)
			QuestToastUpdater.listText.Add(TextData.GetText(book.TEXT_ID));
		Save();
	}

	// 다음 미션으로 (마지막 다음은 처음)
	public static void QuestMissionReset()
	{
		// The table must have at least one row, because a count of zero makes the modulo throw.
		// For example, with 5 rows, idx 4 wraps to 0.
		SAVE_DATA.idx = (SAVE_DATA.idx + 1) % GetBooks().Count;
		// There is no Save here, so the new index is persisted only by a later Save.
		SAVE_DATA.value = 0;
	}

	// 받을 수 있는 보상이 있으면 UPDATE_MISSION = 1
	public static void QuestNewImage()
	{
		// There is no claimed flag, so the value stays 1 until the mission is reset.
		int nNew = SAVE_DATA.value >= GetQuestValue(SAVE_DATA.idx) ? 1 : 0;
		if (PlayerPrefs.GetInt("UPDATE_MISSION", 0) != nNew)
			PlayerPrefs.SetInt("UPDATE_MISSION", nNew);
	}
}
