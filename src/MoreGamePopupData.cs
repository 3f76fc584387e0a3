/*
 * Loads the promoted game list from a CSV file into a static list, which GetBooks exposes
 * directly. It also derives a local file name from an image URL.
 */
using System.Collections.Generic;
using SOLVITIX;

// 크로스 프로모션 게임 목록 (아이콘 이미지, 마켓 링크)
public class MoreGamePopupData
{
    public struct Book
    {
        public int id;
        public string img_url;
        public string link_url;
    }

    private const string FILE_NAME = "moregame_data.csv";
    private static List<Book> mBooks = new List<Book>();

    private static MoreGamePopupData s_Instance = null;
    public static MoreGamePopupData Instance
    {
        get
        {
            if (s_Instance == null)
                s_Instance = new MoreGamePopupData();
            return s_Instance;
        }
    }

    public void Init()
    {
        // The file is loaded only while the list is empty, so an empty or missing file is tried
        // again on every Init.
        if (mBooks.Count <= 0)
            mBooks = CSVReader.MakeList<Book>(DataMgr.FileLoad(FILE_NAME), 1);
    }

    public static List<Book> GetBooks()
    {
        return mBooks;
    }

    // 이미지 URL -> persistentDataPath 아래 저장 파일 이름
    public static string GetFileName(string _szUrl)
    {
        if (string.IsNullOrEmpty(_szUrl))
            return string.Empty;
        int nIdx = _szUrl.LastIndexOf('/');
        // The name is built from the text after the last slash. For example, "img/icon.png"
        // becomes "moregame_icon.png"; a string with no slash is prefixed whole.
        return "moregame_" + (nIdx >= 0 ? _szUrl.Substring(nIdx + 1) : _szUrl);
    }
}
