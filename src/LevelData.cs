using System.Collections.Generic;
using UnityEngine;

//===========================================
// 레벨 데이터 : Resources/Levels/{STAGE_ID}.txt
//   limit N          발사 가능 횟수
//   skill 1 1 1 1    스킬 버튼 (Red Yellow Green Blue)
//   gage 0 0 0 0     스킬 게이지 최대치 (0 = GlobalData.nSkillGageMax)
//   그 외 줄은 버블 한 줄 : BubbleType 이름, '.' = 빈칸 (짝수 줄 10칸, 홀수 줄 9칸)
//===========================================
public static class LevelData
{
    public const string PATH = "Levels/";

    static int nLimitCount;
    /// <summary>
    /// Parse never resets nLimitCount or bSkill, so a file without a "limit" or "skill" line keeps
    /// the previous level's values. Gage values are reset to 0.
    /// </summary>
    static bool[] bSkill = new bool[(int)SkillManager.SkillColor.Max];
    static int[] nSkillGage = new int[(int)SkillManager.SkillColor.Max];

    public static List<BubbleType[]> listRows = new List<BubbleType[]>();

    public static bool Load(int _nStage)
    {
        TextAsset text_ = Resources.Load(PATH + SOLVITIX.Stage.GetStageIndex(_nStage), typeof(TextAsset)) as TextAsset;
        if (text_ == null)
            return false;

        Parse(text_.text);
        return true;
    }

    public static void Parse(string _szText)
    {
        for (int i = 0; i < (int)SkillManager.SkillColor.Max; ++i)
            nSkillGage[i] = 0;
        listRows.Clear();

        foreach (string szLine_ in _szText.Split('\n'))
        {
            string szTrim_ = szLine_.Trim();
            // Trim also removes the \r of CRLF files. Blank lines and lines starting with # are
            // skipped.
            if (szTrim_.Length == 0 || szTrim_.StartsWith("#"))
                continue;

            // The split is on single spaces: two spaces in a row make an empty token, which
            // Enum.Parse rejects in a bubble row.
            string[] arrToken_ = szTrim_.Split(' ');
            switch (arrToken_[0])
            {
                case "limit":
                    nLimitCount = int.Parse(arrToken_[1]);
                    break;
                case "skill":
                    // skill and gage lines need one value per SkillColor, or indexing throws.
                    for (int i = 0; i < (int)SkillManager.SkillColor.Max; ++i)
                        bSkill[i] = arrToken_[i + 1] != "0";
                    break;
                case "gage":
                    for (int i = 0; i < (int)SkillManager.SkillColor.Max; ++i)
                        nSkillGage[i] = int.Parse(arrToken_[i + 1]);
                    break;
                default:
                    BubbleType[] arrRow_ = new BubbleType[arrToken_.Length];
                    for (int i = 0; i < arrToken_.Length; ++i)
                        arrRow_[i] = arrToken_[i] == "." ? BubbleType.NONE : (BubbleType)System.Enum.Parse(typeof(BubbleType), arrToken_[i]);
                    listRows.Add(arrRow_);
                    break;
            }
        }
    }

    public static int GetLimitCount()
    {
        return nLimitCount;
    }

    public static bool GetSkill(int _nSkill)
    {
        return bSkill[_nSkill];
    }

    public static int GetSkillGage(int _nSkill)
    {
        return nSkillGage[_nSkill];
    }

    public static int GetStarScore(int _nStar)
    {
        return SOLVITIX.Stage.GetStageStarScore(GlobalData.nCurrentLevel, _nStar);
    }
}
