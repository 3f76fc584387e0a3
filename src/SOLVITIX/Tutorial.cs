/*
 * Loads tutorial definitions from a CSV once and finds the tutorial XML id for a given stage and
 * move. The static constructor and Init both trigger the load through GetBooks.
 */
using System.Collections.Generic;
using UnityEngine;

//===========================================
// 튜토리얼
//===========================================
namespace SOLVITIX
{
	public class Tutorial
	{
		//---------------------
		// CONST
		//---------------------
		private const string FILE_NAME = "tutorial_data.csv";

		public struct Book
		{
			public byte TUTORIAL_ID;
			public int STAGE_NUM;
			public int MOVE_NUM;
			public int XML_ID;
		};

		/// <summary>
		/// Cache that stays empty until GetBooks fills it.
		/// </summary>
		static List<Book> mBooks = new List<Book>();

		//---------------------
		// 생성자
		static Tutorial()
		{
			GetBooks();
		}

		static List<Book> GetBooks()
		{
			if(mBooks.Count <= 0)
			{
				string strData = DataMgr.FileLoad(FILE_NAME);
				mBooks = CSVReader.MakeList<Book>(strData, 1);
			}
			return mBooks;
		}

		public static Book GetBook(int _id)
		{
			// The id is 1-based, and an id past the end returns a default Book.
			int nIndex = _id - 1;
			List<Book> books = GetBooks();
			if(nIndex < books.Count)
			{
				return books[nIndex];
			}
			return new Book();
		}

		public static void Init()
		{
			GetBooks();
		}

		public static int GetTutorialXMLID(int _nStageNum, int _nMoveNum)
		{
			List<Book> books = GetBooks();
			// Linear scan in which the first row matching both stage and move wins; 0 means no
			// tutorial.
			for(int i = 0; i < books.Count; ++i)
			{
				if(books[i].STAGE_NUM == _nStageNum)
				{
					if(books[i].MOVE_NUM == _nMoveNum)
						return books[i].XML_ID;
				}
			}
			return 0;

		}

	}
}
