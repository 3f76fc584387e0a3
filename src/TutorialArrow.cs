using UnityEngine;

// 튜토리얼 화살표. 스킬 버튼 화살표와 표시할 이벤트 턴
public class TutorialArrow : MonoBehaviour
{
    public bool bSkillArrow0;
    public bool bSkillArrow1;
    public bool bSkillArrow2;
    public bool bSkillArrow3;
    public int nEventTurn;
}
