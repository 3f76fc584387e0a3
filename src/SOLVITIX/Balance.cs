/*
 * Returns float tuning values keyed by eType from a CSV table loaded lazily. GetVaule scans the
 * table in order and returns the first matching row's VALUE.
 */
using System.Collections.Generic;

//===========================================
// 밸런스 값
//===========================================
namespace SOLVITIX
{
	public class Balance
	{
		private const string FILE_NAME = "balance_data.csv";

		public enum eType
		{
			START_GOLD,
			CONTINUE_NEED_GOLD,
			CONTINUE_NEED_GOLD1,
			CONTINUE_NEED_GOLD2,
			CONTINUE_NEED_GOLD3,
			CONTINUE_NEED_GOLD4,
			CONTINUE_TURN_QTY,
			COSTUME_PRICE,
			COSTUME_MAX_COIN,
			GAGE_BALL_MAX,
			RESULTBOX_OPEN1,
			RESULTBOX_OPEN2,
			RESULTBOX_OPEN3,
			RETRY_RESULTBOX,
			TIMEEVENT_CNT,
			TIMEEVENT_ADS_DELAY,
			ADS_FREE_COIN,
			ADS_FREE_ITEM,
		}

		public struct Book
		{
			public eType TYPE;
			public float VALUE;
		}

		static List<Book> mBooks = new List<Book>();

		static List<Book> GetBooks()
		{
			if (mBooks.Count <= 0)
				mBooks = CSVReader.MakeList<Book>(DataMgr.FileLoad(FILE_NAME), 1);
			return mBooks;
		}

		public static float GetVaule(eType _type)
		{
			List<Book> books = GetBooks();
			for (int i = 0; i < books.Count; ++i)
			{
				if (books[i].TYPE == _type)
					return books[i].VALUE;
			}
			// A missing type returns 0, which cannot be told apart from a stored 0.
			return 0f;
		}
	}
}
