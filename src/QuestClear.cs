/*
 * Sets the text shown on a quest-completion toast.
 */
using UnityEngine;
using UnityEngine.UI;

// 퀘스트 완료 토스트
public class QuestClear : MonoBehaviour
{
    public Text textQuest;

    public void SetText(string _szText)
    {
        textQuest.text = _szText;
    }
}
