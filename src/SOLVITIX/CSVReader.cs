/*
 * Turns CSV text into a list of T by reflection. It splits the text into lines, skips the given
 * number of header lines, splits each line on commas outside quotes, and assigns the tokens to T's
 * public instance fields by position.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;

//===========================================
// CSV 읽기 (Book 구조체의 필드를 순서대로 채움)
//===========================================
namespace SOLVITIX
{
	public class CSVReader
	{
		/// <summary>
		/// A comma splits only when an even number of quote marks follows it, meaning it lies
		/// outside a quoted field. For example, a,"b,c",d gives 3 tokens.
		/// </summary>
		public static string SPLIT_RE = @",(?=(?:[^""]*""[^""]*"")*(?![^""]*""))";
		/// <summary>
		/// A break splits only when text follows it, so blank lines and a trailing newline produce
		/// no extra rows.
		/// </summary>
		public static string LINE_SPLIT_RE = @"(?:\r\n|\n\r|\n|\r)(?=[^\r\n])";
		public static char[] TRIM_CHARS = { '\"', '\r', '\n' };

		public static List<T> MakeList<T>(string _src, int _nSkipLine)
		{
			List<T> list = new List<T>();
			if (string.IsNullOrEmpty(_src))
				return list;

			FieldInfo[] aField = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance);
			string[] aLine = Regex.Split(_src, LINE_SPLIT_RE);
			for (int i = _nSkipLine; i < aLine.Length; i++)
			{
				string szLine = aLine[i].Trim(TRIM_CHARS);
				if (szLine.Trim().Length == 0)
					continue;

				string[] aToken = Regex.Split(aLine[i], SPLIT_RE);
				// T is boxed into objRow, so SetValue changes this copy, and a struct T keeps the
				// assigned values.
				object objRow = Activator.CreateInstance(typeof(T));
				// Extra tokens are ignored, and fields with no token keep their default values.
				for (int j = 0; j < aField.Length && j < aToken.Length; j++)
				{
					string szValue = aToken[j].Trim().Trim(TRIM_CHARS).Replace("\"\"", "\"");
					aField[j].SetValue(objRow, Parse(aField[j].FieldType, szValue));
				}
				list.Add((T)objRow);
			}
			return list;
		}

		static object Parse(Type _type, string _szValue)
		{
			if (_type == typeof(string))
				return _szValue;
			// An empty cell gives the type's default, such as 0 for numbers or the first member of
			// an enum.
			if (_szValue.Length == 0)
				return Activator.CreateInstance(_type);
			if (_type.IsEnum)
				return Enum.Parse(_type, _szValue, true);
			// The invariant culture makes "1.5" parse the same way whatever the device locale is.
			return Convert.ChangeType(_szValue, _type, CultureInfo.InvariantCulture);
		}
	}
}
