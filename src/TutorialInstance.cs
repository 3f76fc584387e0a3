using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Purchasing.MiniJSON;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Root of a lesson file. TutorialManager.SetTutorialData deserializes it from a Resources text
/// asset.
/// </summary>
[XmlRoot("TutorialDatas")]
public class TutorialDatas
{
    /// <summary>
    /// Text ids shown one per step, indexed by the step counter. The first entry is shown as soon
    /// as the tutorial starts, so the list must not be empty.
    /// </summary>
    [XmlArrayItem("Talk")]
    public int[] Talks;

    /// <summary>
    /// Step index at which the Swap, Item and Skill checks apply. The default -1 never matches,
    /// because steps start at 0.
    /// </summary>
    [XmlElement("EventText")]
    public int EventText = -1;

    // Swap 튜토리얼 쓰는지 판별해주는 변수
    [XmlElement("Swap")]
    public bool Swap = false;

    // Item 튜토리얼 쓰는지 판별해주는 변수
    [XmlElement("Item0")]
    public bool Item0 = false;
    
    // Item 튜토리얼 쓰는지 판별해주는 변수
    [XmlElement("Item1")]
    public bool Item1 = false;

    // Item 튜토리얼 쓰는지 판별해주는 변수
    [XmlElement("Item2")]
    public bool Item2 = false;

    // Skill 튜토리얼 쓰는지 판별해주는 변수
    [XmlElement("Skill0")]
    public bool Skill0 = false;

    // Skill 튜토리얼 쓰는지 판별해주는 변수
    [XmlElement("Skill1")]
    public bool Skill1 = false;

    // Skill 튜토리얼 쓰는지 판별해주는 변수
    [XmlElement("Skill2")]
    public bool Skill2 = false;

    // Skill 튜토리얼 쓰는지 판별해주는 변수
    [XmlElement("Skill3")]
    public bool Skill3 = false;
    
    // 화살표 사용할 데이터들 리스트.
    [XmlArrayItem("Arrow")]
    public List<UseArrow> Arrows;

    // Shoot 튜토리얼 쓰는지 판별해주는 변수
    [XmlElement("Shoot")]
    public bool Shoot = false;

    [XmlElement("AllBubble")]
    public bool AllBubble = false;

    /// <summary>
    /// Cells raised to the tutorial layer when AllBubble is false. They are ignored when AllBubble
    /// is true.
    /// </summary>
    [XmlArrayItem("Bubble")]
    public List<FocusBubble> Bubbles;

    [XmlElement("TargetAllBubble")]
    public bool TargetAllBubble = false;

    [XmlArrayItem("TargetBubble")]
    public List<FocusBubble> TargetBubbles;
}

public class FocusBubble
{
    [XmlElement("Row")]
    public int Row;

    [XmlElement("Col")]
    public int Col;
}

public class UseArrow
{
    [XmlElement("SkillArrow0")]
    public bool SkillArrow0 = false;
    
    [XmlElement("SkillArrow1")]
    public bool SkillArrow1 = false;

    [XmlElement("SkillArrow2")]
    public bool SkillArrow2 = false;

    [XmlElement("SkillArrow3")]
    public bool SkillArrow3 = false;

    /// <summary>
    /// Step index at which this arrow is spawned. ArrowX and ArrowY are its local position inside
    /// the tutorial box.
    /// </summary>
    [XmlElement("ArrowTurn")]
    public int ArrowTurn;

    [XmlElement("ArrowX")]
    public int ArrowX;

    [XmlElement("ArrowY")]
    public int ArrowY;
}
