/*
 * Tracks three daily quests, one picked at random from each of groups 1 to 3 in a CSV table. Each
 * slot stores its progress and a claimed flag in SAVE_DATA, and SAVE_DATA is saved as JSON in
 * PlayerPrefs. The static constructor builds fresh arrays and picks quests. Load then either
 * replaces them with saved data or saves the fresh picks on a first run. QuestComplet advances
 * matching slots, and QuestNewImage publishes whether any reward is waiting.
 */
using System.Collections.Generic;
using UnityEngine;
using SOLVITIX;

//===========================================
// 오늘의 도전 (하루 3개, 그룹별 1개)
//===========================================
public class QuestDaily
{
	private const string SAVE_KEY = "questdaily_save.dat";
	private const string FILE_NAME = "quest_daily_data.csv";

	public const int MAX_QUEST = 3;

	public enum DAILY_TYPE
	{
		CLEAR_STAGE,
		CLEAR_STAGE_SCORE3000,
		CLEAR_STAGE_SCORE5000,
		CLEAR_STAGE_STAR,
		OPEN_BOX,
		BUBBLE_ACCRUE1,
		BUBBLE_ACCRUE2,
		BUBBLE_ACCRUE3,
		BUBBLE_ACCRUE4,
		BUBBLE_ACCRUE5,
		USE_SKILL1,
		USE_SKILL2,
		USE_SKILL3,
		USE_SKILL4,
	}

	/// <summary>
	/// The three arrays are indexed by slot and sized MAX_QUEST. idx holds a QUEST_IDX from the
	/// table, not a list position.
	/// </summary>
	[System.Serializable] public struct Data
	{
		public int[] idx;
		public int[] value;
		public bool[] complete;
		public long quest_time;
	}
	public static Data SAVE_DATA;

	public struct Book
	{
		public int QUEST_IDX;
		public int GROUP_NUM;
		public DAILY_TYPE QUEST_TYPE;
		public int QUEST_VALUE;
		public string GIFT_TYPE;
		public int GIFT_QTY;
		public int TEXT_ID;
	}

	static List<Book> mBooks = new List<Book>();

	static QuestDaily()
	{
		SAVE_DATA = new Data();
		SAVE_DATA.idx = new int[MAX_QUEST];
		SAVE_DATA.value = new int[MAX_QUEST];
		SAVE_DATA.complete = new bool[MAX_QUEST];
		SAVE_DATA.quest_time = 0;
		// Quests are picked before Load, so a first run has real quests to save.
		PickQuest();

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
		// A null or empty string leaves the current data and the stored save untouched.
		if (!string.IsNullOrEmpty(_json))
		{
			SAVE_DATA = JsonUtility.FromJson<Data>(_json);
			Save();
		}
	}

	static List<Book> GetBooks()
	{
		// The table loads lazily on first use. An empty result is retried on the next call.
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
		// An unknown index returns a default Book whose fields are all zero or null.
		return new Book();
	}

	public static int GetQuestText(int _nIdx) { return GetBook(_nIdx).TEXT_ID; }
	public static int GetQuestValue(int _nIdx) { return GetBook(_nIdx).QUEST_VALUE; }
	public static string GetQuestGiftType(int _nIdx) { return GetBook(_nIdx).GIFT_TYPE; }
	public static int GetQuestGiftQty(int _nIdx) { return GetBook(_nIdx).GIFT_QTY; }
	public static int GetQuestGroupNum(int _nIdx) { return GetBook(_nIdx).GROUP_NUM; }

	// 그룹 1..3 에서 하나씩 고른다
	static void PickQuest()
	{
		for (int n = 0; n < MAX_QUEST; ++n)
		{
			List<Book> books = GetBooks().FindAll(book => book.GROUP_NUM == n + 1);
			// A group with no rows leaves its slot at index 0. Picking also resets that slot's
			// progress and claimed flag.
			SAVE_DATA.idx[n] = books.Count > 0 ? books[Random.Range(0, books.Count)].QUEST_IDX : 0;
			SAVE_DATA.value[n] = 0;
			SAVE_DATA.complete[n] = false;
		}
	}

	public static void QuestDailyReset()
	{
		// Neither step calls Save, so the new picks are persisted only by a later Save.
		PickQuest();
		QuestNewImage();
	}

	public static void QuestComplet(DAILY_TYPE _eType)
	{
		bool bChange = false;
		for (int n = 0; n < MAX_QUEST; ++n)
		{
			Book book = GetBook(SAVE_DATA.idx[n]);
			// Slots of another type, or slots already at their target, are skipped, so value never
			// passes QUEST_VALUE.
			if (book.QUEST_TYPE != _eType || SAVE_DATA.value[n] >= book.QUEST_VALUE)
				continue;

			SAVE_DATA.value[n]++;
			bChange = true;
			// The toast is queued only on the increment that reaches the target. For example, with
			// a target of 3, it is queued when value goes from 2 to 3.
			if (SAVE_DATA.value[n] >= book.QUEST_VALUE)
				QuestToastUpdater.listText.Add(TextData.GetText(book.TEXT_ID));
		}

		// Saves only when at least one slot actually changed.
		if (bChange)
			Save();
	}

	// 받을 수 있는 보상이 있으면 UPDATE_DAILY = 1
	public static void QuestNewImage()
	{
		int nNew = 0;
		for (int n = 0; n < MAX_QUEST; ++n)
		{
			// A reward is waiting when the target has been reached and the slot is not yet marked
			// complete.
			if (!SAVE_DATA.complete[n] && SAVE_DATA.value[n] >= GetQuestValue(SAVE_DATA.idx[n]))
				nNew = 1;
		}

		// The preference is written only when the flag changes.
		if (PlayerPrefs.GetInt("UPDATE_DAILY", 0) != nNew)
			PlayerPrefs.SetInt("UPDATE_DAILY", nNew);
	}
}
