/*
 * Keeps the coupon table read from a CSV resource and the player's record of redeemed codes, which
 * is stored as JSON in PlayerPrefs. The static constructor sizes the redeemed-code array to the
 * table's row count and fills it with placeholders. It then lets Load replace that array with any
 * saved record. Redeeming takes two steps: InputCoupon checks a code against the table and the
 * record without changing anything, and UseCoupon appends the code and saves. The lookup helpers
 * read reward fields by COUPON_IDX.
 */
using UnityEngine;
using System.Collections.Generic;

// ----------------------------------------------------------------------

public class Coupon
{
    /// <summary>
    /// Within this class, InputCoupon returns only SUCCESS, USE_COUPON and NOTMATCH. NONE and
    /// FAILED are not produced here.
    /// </summary>
    public enum RESULT_CODE
    {
        NONE = 0,

        SUCCESS = 100,
        USE_COUPON = 200,
        FAILED = 300,

        NOTMATCH = 500

    }

    public struct Book
    {
        public int COUPON_IDX;
        public string COUPON_CODE;
        public int REWARD_GOLD;
        public int REWARD_ITEM1;
        public int REWARD_ITEM2;
        public int REWARD_ITEM3;
    }
    #region SAVE
    private const string SAVE_KEY = "coupon_save.dat";
    [System.Serializable]
    public struct Data
    {
        public string[] szCoupon;           // 입력한 쿠폰 코드!!
        /// <summary>
        /// Number of slots in szCoupon that already hold redeemed codes. The next redeemed code is
        /// written at this index.
        /// </summary>
        public int nInputCount;
    }

    public static Data SAVE_DATA;
    #endregion

    private const string FILE_NAME = "coupon_data.csv";
    private static List<Book> mBooks = new List<Book>();

    /// <summary>
    /// Runs before the first use of any static member. GetBooks reads the CSV here, before Load. A
    /// saved record then replaces the whole Data, including the array length.
    /// </summary>
    static Coupon()
    {
        // Save Data!!
        SAVE_DATA = new Data();
        SAVE_DATA.nInputCount = 0;
        SAVE_DATA.szCoupon = new string[GetBooks().Count];
        for (int i = 0; i < GetBooks().Count; ++i)
        {
            SAVE_DATA.szCoupon[i] = "dummy";
        }

        Load();
    }

    public static void Save()
    {
        PlayerPrefs.SetString(SAVE_KEY, SaveDataToString());
    }

    public static void Load()
    {
        string json = PlayerPrefs.GetString(SAVE_KEY, string.Empty);

        // When nothing is stored yet, the defaults built by the static constructor are written out
        // so later loads find a record.
        if (string.IsNullOrEmpty(json) == true)
        {
            Save();
        }
        else
        {
            SAVE_DATA = JsonUtility.FromJson<Data>(json);
        }
    }

    public static string SaveDataToString()
    {
        return JsonUtility.ToJson(SAVE_DATA); ;
    }

    /// <summary>
    /// Replaces the record with one parsed from JSON, such as the output of SaveDataToString, and
    /// writes it to PlayerPrefs at once. A null or empty string leaves the current record
    /// untouched.
    /// </summary>
    public static void StringToSaveData(string _json)
    {
        if (string.IsNullOrEmpty(_json) == false)
        {
            SAVE_DATA = JsonUtility.FromJson<Data>(_json);
            Save();
        }
    }

    private static List<Book> GetBooks()
    {
        // The table is loaded lazily and cached. A load that yields no rows is tried again on the
        // next call.
        if (mBooks.Count <= 0)
        {
            string szCsvData = SOLVITIX.DataMgr.FileLoad(FILE_NAME);
            mBooks = SOLVITIX.CSVReader.MakeList<Book>(szCsvData, 1);
        }
        return mBooks;
    }

    /// <summary>
    /// Treats _id as a position in the table, not as COUPON_IDX. An index at or past the row count
    /// returns a default Book with zero rewards and a null code.
    /// </summary>
    public static Book GetBook(int _id)
    {
        int nIndex = _id;
        if (nIndex < GetBooks().Count)
        {
            return GetBooks()[nIndex];
        }

        Book book = new Book();
        return book;
    }

    /// <summary>
    /// Only checks and changes nothing. SUCCESS means the code is in the table and not yet in the
    /// record; USE_COUPON means it was already redeemed; NOTMATCH means it is not in the table. The
    /// comparison is exact and case-sensitive. After SUCCESS the caller must call UseCoupon for the
    /// code to count as used.
    /// </summary>
    public static RESULT_CODE InputCoupon(string _szCouponCode)
    {
        bool bMatchCoupon = false;
        for (int i = 0; i < GetBooks().Count; ++i)
        {
            if (string.Equals(GetBooks()[i].COUPON_CODE, _szCouponCode) == true)
            {
                bMatchCoupon = true;
            }
        }

        if (bMatchCoupon == true)
        {
            for (int i = 0; i < SAVE_DATA.szCoupon.Length; ++i)
            {
                if (string.Equals(SAVE_DATA.szCoupon[i], _szCouponCode) == true)
                {
                    return RESULT_CODE.USE_COUPON;
                }
            }

            return RESULT_CODE.SUCCESS;
        }
        return RESULT_CODE.NOTMATCH;
    }

    public static void UseCoupon(string _szCouponCode)
    {
        // The array grows by one slot only when it is full. Example: a 3-row table gives 3 slots,
        // so the fourth redemption finds nInputCount at 3 and resizes the array to 4.
        if (SAVE_DATA.nInputCount >= SAVE_DATA.szCoupon.Length)
            System.Array.Resize(ref SAVE_DATA.szCoupon, SAVE_DATA.nInputCount + 1);
        SAVE_DATA.szCoupon[SAVE_DATA.nInputCount] = _szCouponCode;
        SAVE_DATA.nInputCount++;

        Save();
    }

    /// <summary>
    /// Returns the first row whose code matches exactly, or a default Book when none does.
    /// </summary>
    public static Book GetBookToCouponCode(string _szCouponCode)
    {
        for (int i = 0; i < GetBooks().Count; ++i)
        {
            if ( string.Equals(GetBooks()[i].COUPON_CODE, _szCouponCode) == true )
            {
                return GetBooks()[i];
            }
        }

        Book book = new Book();
        return book;
    }

    /// <summary>
    /// Unlike GetBook, this getter and the reward getters below search by the COUPON_IDX column.
    /// They return an empty string or 0 when no row matches.
    /// </summary>
    public static string GetCouponCode(int _nIdx)
    {
        List<Book> tmpList = GetBooks();
        for (int i = 0; i < tmpList.Count; ++i)
        {
            if ( tmpList[i].COUPON_IDX == _nIdx )
            {
                return tmpList[i].COUPON_CODE;
            }
        }
        return string.Empty;
    }

    public static int GetCouponRewardGold(int _nIdx)
    {
        List<Book> tmpList = GetBooks();
        for (int i = 0; i < tmpList.Count; ++i)
        {
            if (tmpList[i].COUPON_IDX == _nIdx)
            {
                return tmpList[i].REWARD_GOLD;
            }
        }

        return 0;
    }

    public static int GetCouponRewardItem1(int _nIdx)
    {
        List<Book> tmpList = GetBooks();
        for (int i = 0; i < tmpList.Count; ++i)
        {
            if (tmpList[i].COUPON_IDX == _nIdx)
            {
                return tmpList[i].REWARD_ITEM1;
            }
        }

        return 0;
    }

    public static int GetCouponRewardItem2(int _nIdx)
    {
        List<Book> tmpList = GetBooks();
        for (int i = 0; i < tmpList.Count; ++i)
        {
            if (tmpList[i].COUPON_IDX == _nIdx)
            {
                return tmpList[i].REWARD_ITEM2;
            }
        }

        return 0;
    }

    public static int GetCouponRewardItem3(int _nIdx)
    {
        List<Book> tmpList = GetBooks();
        for (int i = 0; i < tmpList.Count; ++i)
        {
            if (tmpList[i].COUPON_IDX == _nIdx)
            {
                return tmpList[i].REWARD_ITEM3;
            }
        }

        return 0;
    }
}
