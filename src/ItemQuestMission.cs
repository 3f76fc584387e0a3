/*
 * Drives one row of the mission list. Unlike the daily list, it tracks a single shared counter,
 * QuestMission.SAVE_DATA.value, against the target of the quest definition nQuestIdx. Set stores
 * the index, parent and reset callback, fills in the name, progress bar, reward icon and quantity,
 * and enables the Get button only when the counter reaches the target. ButtonGet grants the
 * reward, shows the reward popup, saves, resets and saves mission progress, and finally invokes
 * the reset callback. The row never redraws itself, so any refresh after a claim is left to that
 * callback.
 */
using SOLVITIX;
using Firebase.Analytics;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class ItemQuestMission : MonoBehaviour
{
    [SerializeField] Sprite sprCoin;
    [SerializeField] Sprite sprItem1;
    [SerializeField] Sprite sprItem2;
    [SerializeField] Sprite sprItem3;
    [SerializeField] Sprite sprPiece;
    [SerializeField] UITextFont textQuestName;
    [SerializeField] Text textValue;
    [SerializeField] Image imgProgressBar;
    [SerializeField] Image imgItemType;
    [SerializeField] Text textItemQty;
    [SerializeField] Image imgButtonGet;
    [SerializeField] Text textButtonGet;

    int nQuestIdx;
    RectTransform rtPARENT;
    System.Action actionReset;

    public void Set(int _nQuestIdx, RectTransform _parent, System.Action _action)
    {
        nQuestIdx = _nQuestIdx;
        rtPARENT = _parent;
        actionReset = _action;

        textQuestName.ID = QuestMission.GetQuestText(nQuestIdx);

        // Fraction of the target reached from the shared counter: counter 2 with target 5 fills
        // 0.4 of the bar.
        imgProgressBar.fillAmount = (float)QuestMission.SAVE_DATA.value / (float)QuestMission.GetQuestValue(nQuestIdx);
        switch (QuestMission.GetQuestGiftType(nQuestIdx)) {
            case "GOLD" : imgItemType.sprite = sprCoin; break;
            case "ITEM1" : imgItemType.sprite = sprItem1; break;
            case "ITEM2" : imgItemType.sprite = sprItem2; break;
            case "ITEM3" : imgItemType.sprite = sprItem3; break;
            case "PIECE" : imgItemType.sprite = sprPiece; break;
        }
        textItemQty.text = "x" + QuestMission.GetQuestGiftQty(nQuestIdx).ToString();

        // At or past the target, the label is capped to read e.g. "5/5" and the button is white
        // and clickable; otherwise it is grey and disabled and the label reads e.g. "2/5".
        if (QuestMission.SAVE_DATA.value >= QuestMission.GetQuestValue(nQuestIdx)) {
            imgButtonGet.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            textButtonGet.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            imgButtonGet.GetComponent<Button>().enabled = true;

            textValue.text = QuestMission.GetQuestValue(nQuestIdx).ToString() + "/" + QuestMission.GetQuestValue(nQuestIdx).ToString();
        } else {
            imgButtonGet.color = new Color(0.35f, 0.35f, 0.35f, 1.0f);
            textButtonGet.color = new Color(0.35f, 0.35f, 0.35f, 1.0f);
            imgButtonGet.GetComponent<Button>().enabled = false;
            textValue.text = QuestMission.SAVE_DATA.value.ToString() + "/" + QuestMission.GetQuestValue(nQuestIdx).ToString();
        }
    }
    
    public void ButtonGet()
    {
        Sound.PlayEff(Sound.eType.FX_CLICK);
        if (QuestMission.SAVE_DATA.value >= QuestMission.GetQuestValue(nQuestIdx)) {
            switch (QuestMission.GetQuestGiftType(nQuestIdx)) {
                case "GOLD" : User.GOLD += QuestMission.GetQuestGiftQty(nQuestIdx); break;
                case "ITEM1" : Item.AddCnt(Item.eItem.ITEM1, QuestMission.GetQuestGiftQty(nQuestIdx)); break;
                case "ITEM2" : Item.AddCnt(Item.eItem.ITEM2, QuestMission.GetQuestGiftQty(nQuestIdx)); break;
                case "ITEM3" : Item.AddCnt(Item.eItem.ITEM3, QuestMission.GetQuestGiftQty(nQuestIdx)); break;
                // A puzzle piece ignores the quantity and adds one random piece for the current
                // chapter.
                case "PIECE" : CostumeManager.AddRandomPuzzlePiece(Stage.GetCurrChapter()); break;
            }
            PopupQuestReward popup = Popup.Make<PopupQuestReward>("PopupQuestReward");
            popup.Show(rtPARENT, QuestMission.GetQuestGiftType(nQuestIdx), QuestMission.GetQuestGiftQty(nQuestIdx), () => {
                
            });

            User.Save();
            Item.Save();
            // 미션현황 리셋 및 저장

            QuestMission.QuestMissionReset();
            // Runs after QuestMissionReset, so the saved mission state reflects that reset.
            QuestMission.Save();

            QuestMission.QuestNewImage();

            Analytics.CustomEvent("MISSION_COMPLETE", new Dictionary<string, object> {{ "IDX", nQuestIdx }});
            FirebaseManager.SendEvent("MISSION_COMPLETE", "IDX", nQuestIdx);

            // Null-checked so a caller may pass no callback; it runs last, after every save and
            // analytics call.
            if (actionReset != null) {
                actionReset();
            }
        }
    }
}
