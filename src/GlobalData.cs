/*
 * Holds game-wide values as plain static fields: the current level, score amounts, jellyfish and
 * skill tuning numbers, and references to UI GameObjects. Nothing here computes anything. Other
 * classes read and write these fields directly. The numbers below are only starting values, and
 * any assignment lasts for the rest of the process.
 */
using UnityEngine;

// 인게임 공용 데이터. 수치는 여기서, UI 오브젝트는 GameManager가 Game 씬에서 채운다.
public class GlobalData
{
    //-------------------------
    // Stage
    //-------------------------
    public static int nCurrentLevel = 1;

    //-------------------------
    // Score
    //-------------------------
    public static int nBubblePopScore = 10;
    /// <summary>
    /// These score amounts are non-readonly statics, so a runtime change by any class affects every
    /// later reader.
    /// </summary>
    public static int nBubbleDropScore = 20;
    public static int nBubbleSettlingScore = 5;
    public static int nComboBonusScore = 50;
    public static int nSkillScore = 15;
    public static int nWhaleBonusScore = 500;

    //-------------------------
    // Jellyfish
    //-------------------------
    public static int nJellyfishMinBubble = 5;
    public static int nJellyfishProbability = 30;
    public static int nJellyfishAddBubble = 3;

    //-------------------------
    // Skill
    //-------------------------
    public static int nSkillGageMax = 20;
    /// <summary>
    /// These four fields are independent values: 2, 3, 4 and 3. Changing one leaves the others as
    /// they are.
    /// </summary>
    public static int nSkillRangeBomb = 2;
    public static int nSkillRangeEel = 3;
    public static int nSkillRangeMarlin = 4;
    public static int nSkillRangeMarlin2 = 3;

    /// <summary>
    /// All seven fields in this group start at 10, and all seven in the next group start at 3. Each
    /// is a separate static, so it must be changed on its own.
    /// </summary>
    public static int nSkillReflect10010 = 10;
    public static int nSkillReflect11010 = 10;
    public static int nSkillReflect10110 = 10;
    public static int nSkillReflect10011 = 10;
    public static int nSkillReflect11110 = 10;
    public static int nSkillReflect11011 = 10;
    public static int nSkillReflect10111 = 10;

    public static int nSkillReflectEffect10010 = 3;
    public static int nSkillReflectEffect11010 = 3;
    public static int nSkillReflectEffect10110 = 3;
    public static int nSkillReflectEffect10011 = 3;
    public static int nSkillReflectEffect11110 = 3;
    public static int nSkillReflectEffect11011 = 3;
    public static int nSkillReflectEffect10111 = 3;

    //-------------------------
    // UI
    //-------------------------
    public static GameObject canvasGameUI;
    /// <summary>
    /// These references start null. Because they are static, they keep pointing at the objects from
    /// the scene that assigned them until they are reassigned.
    /// </summary>
    public static GameObject objGameUIBubble;
    public static GameObject objGameUIBubbleBack;
    public static GameObject objGameUIBubbleFront;
    public static GameObject objGameUIBubbleTutorial;
    public static GameObject objGameUIBubbleEffect2;
    public static GameObject objGameUIPopBubble;
    public static GameObject objGameUICatapult;
    public static GameObject objGameUIMapFixed;
    public static GameObject objGameUIScoreEffect;
    public static GameObject objGameUISkillEffect;
    public static GameObject objJellyfishUI;
    public static GameObject objPlayerCharactor;
    public static GameObject objTutorialBoxUI;
}
