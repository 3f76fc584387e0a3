/*
 * Loads localized strings from a CSV that holds one column per language, and caches the chosen
 * column's rows as a list indexed by text id. GetText loads lazily using the user's saved
 * language, and calling Load again replaces the cache with another language. GetIDX and
 * GetSystemLanguage convert between Unity's SystemLanguage and the column index.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;


//===========================================
// 텍스트 정보
//===========================================
namespace SOLVITIX
{
	public class TextData
	{
		private const string FILE_NAME = "text_data.csv";

		//---------------------
		// CONST
		//---------------------
		private const int LANGUAGE_ID = 16;

		//---------------------
		// STATIC VARIABLE
		//---------------------
		static List<string> mTexts = new List<string>();

		public static string GetText(int _id)
		{
			// First use loads the user's saved language.
			if(mTexts.Count <= 0)
				Load(User.SAVE_DATA.language);

			// Id 0 (the placeholder) and ids past the end both return an empty string.
			if(_id > 0 && _id < mTexts.Count)
				return mTexts[_id].Replace("\\n", "\n");

			return string.Empty;
		}

		/// <summary>
		/// Languages not listed fall back to 1; Chinese and ChineseSimplified share 5.
		/// </summary>
		public static	int	GetIDX(SystemLanguage _lang)
		{
			// 한국어, 영어, 일본어, 러시아어, 베트남어, 중국어 간체, 중국어 번체, 포르투갈어, 인도네시아어
			switch(_lang)
			{
			case SystemLanguage.Korean:
				return 0;
			case SystemLanguage.English:
				return 1;
			case SystemLanguage.Japanese:
				return 2;
			case SystemLanguage.Russian:
				return 3;
			case SystemLanguage.Vietnamese:
				return 4;
			case SystemLanguage.ChineseSimplified:
			case SystemLanguage.Chinese:
				return 5;
			case SystemLanguage.ChineseTraditional:
				return 6;
			case SystemLanguage.Portuguese:
				return 7;
			case SystemLanguage.Indonesian:
				return 8;
			}
			return 1;
		}

		public static SystemLanguage GetSystemLanguage(int _idx)
		{
			switch(_idx)
			{
			case 0:
				return SystemLanguage.Korean;
			case 1:
				return SystemLanguage.English;
			case 2:
				return SystemLanguage.Japanese;
			case 3:
				return SystemLanguage.Russian;
			case 4:
				return SystemLanguage.Vietnamese;
			case 5:
				return SystemLanguage.ChineseSimplified;
			case 6:
				return SystemLanguage.ChineseTraditional;
			case 7:
				return SystemLanguage.Portuguese;
			case 8:
				return SystemLanguage.Indonesian;
			}
			return SystemLanguage.English;
		}

		public static void Load(SystemLanguage _lang)
		{
			string strData = DataMgr.FileLoad(FILE_NAME);
			Load(strData, _lang);
		}
		private static void Load(string _src, SystemLanguage _lang)
		{
			// Column 0 is not a language, so Japanese (index 2) reads column 3.
			int nIndex = 1 + GetIDX(_lang);

			mTexts.Clear();
			mTexts.Add(string.Empty);

			string[] aLine = Regex.Split(_src, CSVReader.LINE_SPLIT_RE);
			// Starts at 2, skipping the first two lines.
			for (int i = 2; i < aLine.Length; i++)
			{ 
				string[] aToken = Regex.Split(aLine[i], CSVReader.SPLIT_RE);
				string strTemp = aToken[nIndex];
				// Converts literal \n before removing backslashes; in the other order "\n" would
				// turn into a plain "n".
				strTemp = strTemp.TrimStart(CSVReader.TRIM_CHARS).TrimEnd(CSVReader.TRIM_CHARS).Replace("\\n", "\n").Replace("\\", string.Empty).Replace("\"\"", "\"");

				mTexts.Add(strTemp);
			}
		}

	}
}
