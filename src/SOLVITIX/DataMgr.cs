/*
 * Loads text data from Unity Resources and builds the in-app purchase product tables for coin
 * packs and item bundles. FileLoad reads a TextAsset from the Resources Data folder, and every
 * table loader in these files reads its CSV through it. IAPCoin and IAPItem each parse their CSV
 * into a cached list of rows and load it eagerly in their static constructors. Each offers lookups
 * by IAP_ID and a list of Google billing codes. Both classes return only the Google billing code
 * and product type from a row.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SOLVITIX
{
	public class DataMgr 
	{		
        public const int REVIEW_STAGE = 15;

        public const string MARKET_URL = "https://play.google.com/store/apps/details?id=com.example.whaleshooter";
        public const string MORE_GAME_URL = "https://play.google.com/store/apps/dev?id=0000000000000000000";

        public const string APPLOVIN_SDK_KEY = "YOUR_APPLOVIN_SDK_KEY";

		/// <summary>
		/// Returns the asset's text, or an empty string when no TextAsset exists at "Data/" plus
		/// the given name. Once the text has been copied into a string, the asset is released with
		/// Resources.UnloadAsset; the returned string stays valid.
		/// </summary>
		public static string FileLoad(string _filename)
		{
			string szText = string.Empty;

			TextAsset txtAsset = (TextAsset)Resources.Load("Data/" + _filename, typeof(TextAsset));
			if (txtAsset != null)
			{
				szText = txtAsset.text;
                Resources.UnloadAsset(txtAsset);
			}
			return szText;
		}
	}
    // 인앱 결제 코인!!
    public class IAPCoin
    {
        /// <summary>
        /// One product row. IAP_ID is a byte, so ids are limited to the range 0 to 255.
        /// </summary>
        public struct Book
        {
            public byte IAP_ID;
            public string BILLING_CODE_GOOGLE;
            public string PRODUCT_TYPE_GOOGLE;
            public string BILLING_CODE_APPLE;
            public string PRODUCT_TYPE_APPLE;
            public string IAP_PRICE_KRW;
            public string IAP_PRICE_USD;
            public string IAP_ITEM_TYPE;
            public int IAP_QTY;
            public int BONUS;

            public string TAG_PERCENT;
            public string ADJUST_KEY;
            public string ADJUST_KEY_ONESTORE;
            public string ADJUST_KEY_SAMSUNG;
        }

        private const string FILE_NAME = "iap_coin_data.csv";
        private static List<Book> mBooks = new List<Book>();

        /// <summary>
        /// Reads the table on first use of the class, so later lookups are served from the cache.
        /// </summary>
        static IAPCoin()
        {
            GetBooks();
        }

        /// <summary>
        /// Returns the cached list itself, not a copy, so any change a caller makes is seen by
        /// every later lookup.
        /// </summary>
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
        /// Searches by the IAP_ID column. The int argument is compared with the byte field, so
        /// values above 255 or below 0 never match and yield a default Book whose strings are null.
        /// </summary>
        public static Book GetBook(int _id)
        {
            List<Book> tmpList = GetBooks();
            for (int i = 0; i < tmpList.Count; ++i)         // mBooks 리스트 수만큼 for문을 돌고
            {
                if (tmpList[i].IAP_ID == _id)     // id랑 같은 값을 찾으면
                {
                    return tmpList[i];          // return해줌
                }
            }

            Book book = new Book();
            return book;
        }

        public static string GetBillingCode(Book _book)
        {
            return _book.BILLING_CODE_GOOGLE;
        }
        public static string GetProductType(Book _book)
        {
            return _book.PRODUCT_TYPE_GOOGLE;
        }
        /// <summary>
        /// Collects the Google billing code of each row in table order, skipping rows where it is
        /// empty or "0". Example: codes "a", "0" and "" give a one-item list.
        /// </summary>
        public static List<string> GetBillingCodes()
        {
            List<string> lists = new List<string>();
            List<Book> Books = GetBooks();
            for (int i = 0; i < Books.Count; i++)
            {
                string szBilling = Books[i].BILLING_CODE_GOOGLE;
                if (string.IsNullOrEmpty(szBilling) == false && szBilling != "0")
                {
                    lists.Add(szBilling);
                }
            }
            return lists;
        }
        public static string GetAdjustKey(Book _book)
        {
            return _book.ADJUST_KEY;
        }
    }

    //인앱 결제 일반 아이템 결제?
    public class IAPItem
    {
        public struct Book
        {
            public byte IAP_ID;
            public string BILLING_CODE_GOOGLE;
            public string PRODUCT_TYPE_GOOGLE;
            public string BILLING_CODE_APPLE;
            public string PRODUCT_TYPE_APPLE;
            public string IAP_PRICE_USD;
            public string IAP_PRICE_KRW;
            public string IAP_ITEM_TYPE1;
            public int IAP_QTY1;
            public string IAP_ITEM_TYPE2;
            public int IAP_QTY2;
            public string IAP_ITEM_TYPE3;
            public int IAP_QTY3;
            public string IAP_ITEM_TYPE4;
            public int IAP_QTY4;

            public string ADJUST_KEY;
            public string ADJUST_KEY_ONESTORE;
            public string ADJUST_KEY_SAMSUNG;
        }

        private const string FILE_NAME = "iap_item_data.csv";
        private static List<Book> mBooks = new List<Book>();

        static IAPItem()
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
        /// Works the same way as IAPCoin.GetBook: it matches IAP_ID and returns a default Book when
        /// no row matches.
        /// </summary>
        public static Book GetBook(int _id)
        {
            List<Book> tmpList = GetBooks();
            for (int i = 0; i < tmpList.Count; ++i)         // mBooks 리스트 수만큼 for문을 돌고
            {
                if (tmpList[i].IAP_ID == _id)     // id랑 같은 값을 찾으면
                {
                    return tmpList[i];          // return해줌
                }
            }

            Book book = new Book();
            return book;
        }

        public static string GetBillingCode(Book _book)
        {
            return _book.BILLING_CODE_GOOGLE;
        }
        public static string GetProductType(Book _book)
        {
            return _book.PRODUCT_TYPE_GOOGLE;
        }
        /// <summary>
        /// Applies the same filter as IAPCoin.GetBillingCodes to the item table.
        /// </summary>
        public static List<string> GetBillingCodes()
        {
            List<string> lists = new List<string>();
            List<Book> Books = GetBooks();
            for (int i = 0; i < Books.Count; i++)
            {
                string szBilling = Books[i].BILLING_CODE_GOOGLE;
                if (string.IsNullOrEmpty(szBilling) == false && szBilling != "0")
                {
                    lists.Add(szBilling);
                }
            }
            return lists;
        }
        public static string GetAdjustKey(Book _book)
        {
            return _book.ADJUST_KEY;
        }
    }
}
