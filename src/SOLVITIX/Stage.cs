/*
 * Keeps each stage's best score in a static save record stored as JSON in PlayerPrefs, and reads
 * stage definitions (background, music, star thresholds) from a CSV loaded once on demand. The
 * static constructor sizes the score array to MAX_CNT before calling Load, which either adopts the
 * saved record or writes the empty one. Stage numbers are 1-based, so stage n uses score slot n-1
 * and CSV row n-1. SetScore changes only memory, and Save must be called to persist it.
 */
using System.Collections.Generic;
using UnityEngine;

//===========================================
// 스테이지
//===========================================
namespace SOLVITIX
{
	//--------------------------------
	// 스테이지 데이터 구조체
	//--------------------------------
	public class Stage
	{
		//---------------------
		// CONST
		//---------------------
		private const string SAVE_KEY = "stage_save.dat";
		private const string FILE_NAME = "stage_data.csv";

		//---------------------
		// 저장데이터
		//---------------------
		[System.Serializable] public struct Data
		{
			public int[] save_score;
		}
		/// <summary>
		/// Shared best-score record, where a value of 0 or less means the stage is unplayed (see
		/// GetCurrStage).
		/// </summary>
		public static Data SAVE_DATA;

		public struct Book
		{
			public int IDX;
			public int STAGE_ID;
			public int BG_ID;
			public int BGM_ID;
			public int STAR1_SCORE;
			public int STAR2_SCORE;
			public int STAR3_SCORE;
			public byte REWARD;
		};

		static List<Book> mBooks = new List<Book>();

		//---------------------
		// 생성자
		static Stage()
		{
			SAVE_DATA = new Data();

			// Allocated before Load, so a first run saves MAX_CNT zeros.
			SAVE_DATA.save_score = new int[MAX_CNT];

			Load();
		}

		public static int MAX_CNT
		{
			// Gives at least 500 slots: 320 CSV rows gives 500, and 640 rows gives 640.
			get{int nCount = GetBooks().Count; return (nCount >= 500 ? nCount : 500); }
		}

		public static void Save()
		{
			PlayerPrefs.SetString(SAVE_KEY, SaveDataToString());
		}

		public static void Load()
		{
			string strData = PlayerPrefs.GetString(SAVE_KEY, string.Empty);
			if(string.IsNullOrEmpty(strData))
				Save();
			else
				SAVE_DATA = JsonUtility.FromJson<Data>(strData);
			// Grows shorter saved arrays, and the new slots start at 0.
			if(SAVE_DATA.save_score.Length < MAX_CNT)
				System.Array.Resize(ref SAVE_DATA.save_score, MAX_CNT);
		}

		public static string SaveDataToString()
		{
			return JsonUtility.ToJson(SAVE_DATA);
		}

		/// <summary>
		/// Replaces the save with external JSON and persists it immediately; null or empty input
		/// leaves everything unchanged.
		/// </summary>
		public static void StringToSaveData(string _json)
		{
			if(!string.IsNullOrEmpty(_json))
			{
				SAVE_DATA = JsonUtility.FromJson<Data>(_json);
				if(SAVE_DATA.save_score.Length < MAX_CNT)
					System.Array.Resize(ref SAVE_DATA.save_score, MAX_CNT);
				Save();
			}
		}

		static List<Book> GetBooks()
		{
			// Retries the file load on every call while the list stays empty.
			if(mBooks.Count <= 0)
			{
				string strData = DataMgr.FileLoad(FILE_NAME);
				mBooks = CSVReader.MakeList<Book>(strData, 1);
			}
			return mBooks;
		}

		public static Book GetBook(int _id)
		{
			// An id past the last row returns a default Book with every field 0.
			int nIndex = _id - 1;
			List<Book> books = GetBooks();
			if(nIndex < books.Count)
			{
				return books[nIndex];
			}
			return new Book();
		}

		public static int GetScore(int _stage)
		{
			return SAVE_DATA.save_score[_stage-1];
		}

		public static void SetScore(int _stage, int _score)
		{
			int nScore = SAVE_DATA.save_score[_stage-1];
			// Keeps only improvements, so lower scores are ignored.
			if(_score > nScore)
			{
				SAVE_DATA.save_score[_stage-1] = _score;
			}
		}

		public static int GetStar(int _stage)
		{
			int nScore = GetScore(_stage);
			return GetStarByScore(_stage, nScore);
		}

		public static int GetStarByScore(int _stage, int _score)
		{
			// Tests the highest threshold first: with thresholds 100/200/300, a score of 250 gives
			// 2.
			if(_score > 0)
			{
				Book book = GetBook(_stage);
				if(_score >= book.STAR3_SCORE)
					return 3;
				else if(_score >= book.STAR2_SCORE)
					return 2;
				else if(_score >= book.STAR1_SCORE)
					return 1;
			}
			return 0;
		}

		public static int GetCurrStage()
		{
			// Returns the first stage without a positive score, or MAX_CNT if every slot has one.
			for(int i = 0; i < MAX_CNT; ++i)
			{
				if(GetScore(i + 1) <= 0)
					return i + 1;
			}
			return MAX_CNT;
		}

		public static int GetCurrChapter()
		{
			int nStage = GetCurrStage();
			// Ten stages per chapter, counted from zero: stages 1–10 give 0 and stage 11 gives 1.
			return (nStage - 1) / 10;
		}

		public static int GetStageIndex(int _nIndex)
		{
			return GetBook(_nIndex).STAGE_ID;
		}


		public static int GetStageBG(int _nIndex)
		{
			if(_nIndex <= 0 || _nIndex > MAX_CNT)
				return 0;

			return GetBook(_nIndex).BG_ID;
		}

		public static int GetStageBGM(int _nIndex)
		{
			if(_nIndex <= 0 || _nIndex > MAX_CNT)
				return 0;

			return GetBook(_nIndex).BGM_ID;
		}

		public static int GetStageStarScore(int _nIndex, int _nStar)
		{
			// An out-of-range stage returns the star argument itself.
			if(_nIndex <= 0 || _nIndex > MAX_CNT)
				return _nStar;

			Book book = GetBook(_nIndex);
			// Zero-based star: 0 gives STAR1_SCORE, 1 gives STAR2_SCORE, and any other value gives
			// STAR3_SCORE.
			if(_nStar == 0)
				return book.STAR1_SCORE;
			if(_nStar == 1)
				return book.STAR2_SCORE;

			return book.STAR3_SCORE;
		}

	}
}
