/*
 * Gives the gold needed to charge a skill. GetBook fills mBooks from skill_data.csv on its first
 * call, then scans for a matching SKILL_ID; no match gives a Book of zeros.
 */
using System.Collections.Generic;
using SOLVITIX;

//===========================================
// 스킬 충전 비용
//===========================================
public class Skill
{
	private const string FILE_NAME = "skill_data.csv";

	public struct Book
	{
		public int SKILL_ID;
		public int NEED_GOLD;
	}

	static List<Book> mBooks = new List<Book>();

	public static Book GetBook(int _id)
	{
		if (mBooks.Count <= 0)
			mBooks = CSVReader.MakeList<Book>(DataMgr.FileLoad(FILE_NAME), 1);

		for (int i = 0; i < mBooks.Count; ++i)
		{
			if (mBooks[i].SKILL_ID == _id)
				return mBooks[i];
		}
		return new Book();
	}
}
