/*
 * Holds a daily-ad reward table read from a CSV resource and a small saved record of two time
 * values and a counter, stored as JSON in PlayerPrefs. The static constructor zeroes the record
 * and calls Load. On first run Load writes those zeros out; otherwise it replaces them with the
 * stored record. The text, type and quantity getters look up rows by REWARD_IDX.
 */
using UnityEngine;
using System.Collections.Generic;

// ----------------------------------------------------------------------

public class DailyAds
{
    public struct Book
    {
        public int REWARD_IDX;
        public string REWARD_TEXT1;
        public string REWARD_TEXT2;
        public string REWARD_TYPE;
        public int REWARD_QTY;
        public int WAIT_TIME;
    }
    #region SAVE
    private const string SAVE_KEY = "dailyads_save.dat";

    /// <summary>
    /// Serializable so that JsonUtility writes its public fields. All three fields stay at 0 until
    /// a saved record is loaded.
    /// </summary>
    [System.Serializable]
    public struct Data
    {
        public long daily_time;
        public long lastshow_time;
        public int currentAds;
    }

    public static Data SAVE_DATA;
    #endregion

    private const string FILE_NAME = "dailyads_data.csv";
    private static List<Book> mBooks = new List<Book>();

    static DailyAds()
    {
        // Save Data!!
        SAVE_DATA = new Data();
        SAVE_DATA.daily_time = 0;
        SAVE_DATA.lastshow_time = 0;
        SAVE_DATA.currentAds = 0;

        Load();
    }

    public static void Save()
    {
        PlayerPrefs.SetString(SAVE_KEY, SaveDataToString());
    }

    public static void Load()
    {
        string json = PlayerPrefs.GetString(SAVE_KEY, string.Empty);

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
    /// Replaces the record with one parsed from JSON and saves it immediately. Null or empty input
    /// is ignored.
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
        // The table is cached after the first read that returns rows. While it has no rows it is
        // read again on each call.
        if (mBooks.Count <= 0)
        {
            string szCsvData = SOLVITIX.DataMgr.FileLoad(FILE_NAME);
            mBooks = SOLVITIX.CSVReader.MakeList<Book>(szCsvData, 1);
        }
        return mBooks;
    }

    /// <summary>
    /// Indexes by list position, not by REWARD_IDX. A position at or past the end gives a default
    /// Book.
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

    public static void DailyReset()
    {
    }

    /// <summary>
    /// Returns the first row with a matching REWARD_IDX. This getter and the ones below fall back
    /// to an empty string or 0 when no row matches.
    /// </summary>
    public static string GetRewardText1(int _nIdx)
    {
        List<Book> tmpList = GetBooks();
        for (int i = 0; i < tmpList.Count; ++i)
        {
            if (tmpList[i].REWARD_IDX == _nIdx)
            {
                return tmpList[i].REWARD_TEXT1;
            }
        }
        return string.Empty;
    }

    public static string GetRewardText2(int _nIdx)
    {
        List<Book> tmpList = GetBooks();
        for (int i = 0; i < tmpList.Count; ++i)
        {
            if (tmpList[i].REWARD_IDX == _nIdx)
            {
                return tmpList[i].REWARD_TEXT2;
            }
        }
        return string.Empty;
    }

    public static string GetRewardType(int _nIdx)
    {
        List<Book> tmpList = GetBooks();
        for (int i = 0; i < tmpList.Count; ++i)
        {
            if (tmpList[i].REWARD_IDX == _nIdx)
            {
                return tmpList[i].REWARD_TYPE;
            }
        }
        return string.Empty;
    }

    public static int GetRewardQty(int _nIdx)
    {
        List<Book> tmpList = GetBooks();
        for (int i = 0; i < tmpList.Count; ++i)
        {
            if (tmpList[i].REWARD_IDX == _nIdx)
            {
                return tmpList[i].REWARD_QTY;
            }
        }
        return 0;
    }
}
