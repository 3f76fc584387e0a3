/*
 * Serves gift rows for each box number from a CSV table loaded once. Rows that share a BOX_NUM are
 * addressed by their position in file order. Each getter filters the table again.
 */
using System.Collections.Generic;
using SOLVITIX;

//===========================================
// 결과 상자 (상자 번호별 선물 테이블)
//===========================================
public class Resultbox
{
	private const string FILE_NAME = "resultbox_data.csv";

	public enum eType : byte
	{
		NONE,
		GOLD,
		ITEM1,
		ITEM2,
		ITEM3,
		PIECE,
	}

	public struct Book
	{
		public int BOX_NUM;
		public eType GIFT_TYPE;
		public int GIFT_QTY;
		public int GIFT_CHANCE;
	}

	static List<Book> mBooks = new List<Book>();

	static List<Book> GetBooks(int _nBoxNum)
	{
		if (mBooks.Count <= 0)
			mBooks = CSVReader.MakeList<Book>(DataMgr.FileLoad(FILE_NAME), 1);

		// FindAll builds a new list on every getter call.
		return mBooks.FindAll(book => book.BOX_NUM == _nBoxNum);
	}

	static Book GetBook(int _nBoxNum, int _nIndex)
	{
		List<Book> books = GetBooks(_nBoxNum);
		// An out-of-range index returns a default Book: type NONE, with zero quantity and zero
		// chance. For example, a box with 3 rows returns the default for index 3.
		if (_nIndex >= 0 && _nIndex < books.Count)
			return books[_nIndex];
		return new Book();
	}

	public static int GetBookCount(int _nBoxNum)
	{
		return GetBooks(_nBoxNum).Count;
	}

	public static int GetGiftChance(int _nBoxNum, int _nIndex)
	{
		return GetBook(_nBoxNum, _nIndex).GIFT_CHANCE;
	}

	public static eType GetGiftType(int _nBoxNum, int _nIndex)
	{
		return GetBook(_nBoxNum, _nIndex).GIFT_TYPE;
	}

	public static int GetGiftQty(int _nBoxNum, int _nIndex)
	{
		return GetBook(_nBoxNum, _nIndex).GIFT_QTY;
	}
}
