using UnityEngine;
using UnityEngine.UI;

// 고래 캐릭터. 코스튬 번호에 맞는 스프라이트를 입힌다.
public class CharacterWhale : MonoBehaviour
{
    public Image imgCharacter;

    public void SetCostume(int _nCostume)
    {
        imgCharacter.sprite = (Sprite)Resources.Load("Sprites/Character/whale_" + _nCostume, typeof(Sprite));
    }
}
