/// <summary>
/// Game-wide enumerations for music and background slots, bubble colors and kinds, pop causes,
/// combo state, star ratings and a SABubble value set. A trailing Max member marks one past the
/// last real value, so BGMMax = 2 equals the count of BGM01 and BGM02.
/// </summary>
public enum BGMNum
{
    BGM01 = 0,
    BGM02 = 1,
    BGMMax = 2,
}

public enum BGNum
{
    BG00 = 0,
    BG01 = 1,
    BG02 = 2,
    BG03 = 3,
    BG04 = 4,
    BG05 = 5,
    BG06 = 6,
    BG07 = 7,
    BG08 = 8,
    BG09 = 9,
    BGMax = 10,
}

/// <summary>
/// Breakable colors sit exactly 20 above the plain colors and unbreakable ones 30 above, so
/// ColorBreakableBlue 23 = ColorBlue 3 + 20. NONE is -1.
/// </summary>
public enum BubbleColor
{
    NONE = -1,
    ColorRed = 0,
    ColorYellow = 1,
    ColorGreen = 2,
    ColorBlue = 3,
    ColorPurple = 4,
    ColorMax = 5,
    ColorBreakable = 19,
    ColorBreakableRed = 20,
    ColorBreakableYellow = 21,
    ColorBreakableGreen = 22,
    ColorBreakableBlue = 23,
    ColorBreakablePurple = 24,
    ColorBreakableMax = 25,
    ColorUnbreakable = 29,
    ColorUnbreakableRed = 30,
    ColorUnbreakableYellow = 31,
    ColorUnbreakableGreen = 32,
    ColorUnbreakableBlue = 33,
    ColorUnbreakablePurple = 34,
    ColorUnbreakableMax = 35,
    ColorRandom = 50,
    ColorAllRandom = 51,
}

public enum BubblePopType
{
    Pop = 0,
    Drop = 1,
    ClearShoot = 2,
    Skill = 3,
    ObjectPop = 4,
    ClearShootSkill = 5,
}

/// <summary>
/// Colored kinds come in blocks of five that keep the plain color order, e.g. AnchorRed 40 through
/// AnchorPurple 44, with AnchorMax 45. LockKey 100 and LockKeyEndRed 101 lie above Max 96.
/// </summary>
public enum BubbleType
{
    NONE = -1,
    Red = 0,
    Yellow = 1,
    Green = 2,
    Blue = 3,
    Purple = 4,
    ColorMax = 5,
    RescueRed = 11,
    RescueYellow = 12,
    RescueGreen = 13,
    RescueBlue = 14,
    RescuePurple = 15,
    RescueMax = 16,
    Gray = 21,
    Stone = 25,
    Change = 30,
    Blackhole3 = 31,
    Blackhole2 = 32,
    Blackhole1 = 33,
    Star = 34,
    Urchin = 35,
    SkillRed = 36,
    SkillYellow = 37,
    SkillBlue = 38,
    Anchor = 39,
    AnchorRed = 40,
    AnchorYellow = 41,
    AnchorGreen = 42,
    AnchorBlue = 43,
    AnchorPurple = 44,
    AnchorMax = 45,
    InkRed = 50,
    InkYellow = 51,
    InkGreen = 52,
    InkBlue = 53,
    InkPurple = 54,
    InkMax = 55,
    OctopusRed = 60,
    OctopusYellow = 61,
    OctopusGreen = 62,
    OctopusBlue = 63,
    OctopusPurple = 64,
    OctopusMax = 65,
    StarfishRed = 70,
    StarfishYellow = 71,
    StarfishGreen = 72,
    StarfishBlue = 73,
    StarfishPurple = 74,
    StarfishMax = 75,
    PlusRed = 80,
    PlusYellow = 81,
    PlusGreen = 82,
    PlusBlue = 83,
    PlusPurple = 84,
    PlusMax = 85,
    MinusRed = 90,
    MinusYellow = 91,
    MinusGreen = 92,
    MinusBlue = 93,
    MinusPurple = 94,
    MinusMax = 95,
    Max = 96,
    LockKey = 100,
    LockKeyEndRed = 101,
}

/// <summary>
/// FALSE and TRUE keep the numeric values of a boolean, with CONTINUE as a third state.
/// </summary>
public enum ComboType
{
    FALSE = 0,
    TRUE = 1,
    CONTINUE = 2,
}

public enum SABubble
{
    BubblePop = 10,
    BubbleRecuse = 20,
    BreedStar = 50,
    UrchinCollision = 55,
}

public enum StarNum
{
    Star1 = 0,
    Star2 = 1,
    Star3 = 2,
    Max = 3,
}
