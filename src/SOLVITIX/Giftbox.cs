/*
 * Reads the gift-box table of reward type, quantity and chance from a CSV resource and maps each
 * row's type text to the eType enum. The table is loaded and cached when the class is first used.
 * MAX_CNT is the row count and is the upper bound for every index passed to the getters.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SOLVITIX
{
    public class Giftbox
    {
        public enum eType : byte
        {
            NONE,
            GOLD,
            ITEM1,
            ITEM2,
            ITEM3,
            PIECE,
            MAX
        }

        public struct Book
        {
            public string GIFT_TYPE;
            public int GIFT_QTY;
            public int GIFT_CHANCE;
        }

        private const string FILE_NAME = "giftbox_data.csv";
        private static List<Book> mBooks = new List<Book>();

        public static int MAX_CNT
        {
            get
            {
                int nCount = GetBooks().Count;
                return nCount;
            }
        }

        static Giftbox()
        {
            GetBooks();
        }

        public static List<Book> GetBooks()
        {
            if (mBooks.Count <= 0)
            {
                string szCsvData = DataMgr.FileLoad(FILE_NAME);
                mBooks = CSVReader.MakeList<Book>(szCsvData, 1);
            }
            return mBooks;
        }
        /// <summary>
        /// At or past the row count this returns a default Book. GetGiftType, GetGiftQty and
        /// GetGiftChance index the list directly and need an index below MAX_CNT.
        /// </summary>
        public static Book GetBook(int _nIdx)
        {
            List<Book> tmpList = GetBooks();
            if (_nIdx < tmpList.Count)
                return tmpList[_nIdx];

            Book book = new Book();
            return book;
        }

        /// <summary>
        /// Matches the type text exactly and case-sensitively. Any unrecognized type, including an
        /// empty one, maps to GOLD, so NONE and MAX are never returned.
        /// </summary>
        public static eType GetGiftType(int _nIndex)
        {
            Book book = GetBooks()[_nIndex];
            if (book.GIFT_TYPE == "GOLD")
            {
                return eType.GOLD;
            }
            else if (book.GIFT_TYPE == "ITEM1")
            {
                return eType.ITEM1;
            }
            else if (book.GIFT_TYPE == "ITEM2")
            {
                return eType.ITEM2;
            }
            else if (book.GIFT_TYPE == "ITEM3")
            {
                return eType.ITEM3;
            }
            else if (book.GIFT_TYPE == "PIECE")
            {
                return eType.PIECE;
            }
            return eType.GOLD;
        }
        public static int GetGiftQty(int _nIndex)
        {
            return GetBooks()[_nIndex].GIFT_QTY;
        }

        public static int GetGiftChance(int _nIndex)
        {
            return GetBooks()[_nIndex].GIFT_CHANCE;
        }
    }
}
