/*
 * Drives one row of the daily quest list. Set binds the row to a save slot (nQuestNum) and a quest
 * definition (nQuestIdx), fills in the name, progress bar, reward icon and quantity, then calls
 * CompleteUpdate to pick the button state. Progress and the claimed flag live in the shared
 * QuestDaily.SAVE_DATA arrays indexed by the slot, while target, reward type and quantity come
 * from QuestDaily lookups by the definition index. ButtonGet grants the reward once progress
 * reaches the target, marks the slot complete, saves, and calls CompleteUpdate so the row switches
 * to its claimed look. Set must run first, since both other methods read the indices it stores.
 */
using SOLVITIX;
using Firebase.Analytics;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class ItemQuestDaily : MonoBehaviour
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
    [SerializeField] GameObject objProgress;
    [SerializeField] GameObject objComplet;

    int nQuestNum;
    int nQuestIdx;
    RectTransform rtPARENT;
    System.Action actionReset;

    public void Set(int _nQuestNum, int _nQuestIdx, RectTransform _parent, System.Action _action)
    {
        nQuestNum = _nQuestNum;
        nQuestIdx = _nQuestIdx;
        rtPARENT = _parent;
        actionReset = _action;

        textQuestName.ID = QuestDaily.GetQuestText(nQuestIdx);

        // Fraction of the target reached: progress 3 with target 5 gives 0.6, and Image.fillAmount
        // clamps anything past the target to a full bar.
        imgProgressBar.fillAmount = (float)QuestDaily.SAVE_DATA.value[nQuestNum] / (float)QuestDaily.GetQuestValue(nQuestIdx);
        // Only these five gift-type strings pick a sprite; any other value leaves the prefab's
        // sprite unchanged.
        switch (QuestDaily.GetQuestGiftType(nQuestIdx)) {
            case "GOLD" : imgItemType.sprite = sprCoin; break;
            case "ITEM1" : imgItemType.sprite = sprItem1; break;
            case "ITEM2" : imgItemType.sprite = sprItem2; break;
            case "ITEM3" : imgItemType.sprite = sprItem3; break;
            case "PIECE" : imgItemType.sprite = sprPiece; break;
        }
        textItemQty.text = "x" + QuestDaily.GetQuestGiftQty(nQuestIdx).ToString();

        CompleteUpdate();
    }

    /// <summary>
    /// Three states. Below target, the row shows live progress with a grey, disabled Get button. At
    /// the target but unclaimed, the button is white and enabled. Once claimed, objComplet is shown
    /// and the button is greyed again.
    /// </summary>
    public void CompleteUpdate()
    {
        if(QuestDaily.SAVE_DATA.value [nQuestNum] >= QuestDaily.GetQuestValue(nQuestIdx)) {
            // Past the target the label is capped, so progress 7 with target 5 reads "5/5".
            textValue.text = QuestDaily.GetQuestValue(nQuestIdx).ToString() + "/" + QuestDaily.GetQuestValue(nQuestIdx).ToString();
            if (QuestDaily.SAVE_DATA.complete[nQuestNum] == true) {
                objComplet.SetActive(true);
                objProgress.SetActive(false);
                imgButtonGet.color = new Color(0.35f, 0.35f, 0.35f, 1.0f);
                textButtonGet.color = new Color(0.35f, 0.35f, 0.35f, 1.0f);
                imgButtonGet.GetComponent<Button>().enabled = false;
            } else {
                objComplet.SetActive(false);
                objProgress.SetActive(true);
                imgButtonGet.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                textButtonGet.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                imgButtonGet.GetComponent<Button>().enabled = true;
            }
            
        } else {
            objComplet.SetActive(false);
            objProgress.SetActive(true);
            imgButtonGet.color =new Color(0.35f, 0.35f, 0.35f, 1.0f);
            textButtonGet.color = new Color(0.35f, 0.35f, 0.35f, 1.0f);
            imgButtonGet.GetComponent<Button>().enabled = false;
            textValue.text = QuestDaily.SAVE_DATA.value[nQuestNum].ToString() + "/" + QuestDaily.GetQuestValue(nQuestIdx).ToString();
        }
    }
    
    public void ButtonGet()
    {
        Sound.PlayEff(Sound.eType.FX_CLICK);
        if (QuestDaily.SAVE_DATA.value[nQuestNum] >= QuestDaily.GetQuestValue(nQuestIdx)) {
            switch (QuestDaily.GetQuestGiftType(nQuestIdx)) {
                case "GOLD" : User.GOLD += QuestDaily.GetQuestGiftQty(nQuestIdx); break;
                case "ITEM1" : Item.AddCnt(Item.eItem.ITEM1, QuestDaily.GetQuestGiftQty(nQuestIdx)); break;
                case "ITEM2" : Item.AddCnt(Item.eItem.ITEM2, QuestDaily.GetQuestGiftQty(nQuestIdx)); break;
                case "ITEM3" : Item.AddCnt(Item.eItem.ITEM3, QuestDaily.GetQuestGiftQty(nQuestIdx)); break;
                // A puzzle piece ignores the quantity and adds one random piece for the current
                // chapter.
                case "PIECE" : CostumeManager.AddRandomPuzzlePiece(Stage.GetCurrChapter()); break;
            }

            // 완료
            QuestDaily.SAVE_DATA.complete[nQuestNum] = true;

            // 팝업 보상처리
            PopupQuestReward popup = Popup.Make<PopupQuestReward>("PopupQuestReward");
            popup.Show(rtPARENT, QuestDaily.GetQuestGiftType(nQuestIdx), QuestDaily.GetQuestGiftQty(nQuestIdx), () => {
            });

            User.Save();
            Item.Save();
            // Runs after complete is set, so the row redraws in its claimed state with the button
            // disabled.
            CompleteUpdate();

            // 저장
            QuestDaily.Save();

            QuestDaily.QuestNewImage();

            // The same completion is reported to Unity Analytics and to Firebase with the quest
            // index and its group.
            Analytics.CustomEvent("DAILY_COMPLETE", new Dictionary<string, object> {
                { "IDX", nQuestIdx },
                { "GROUP", QuestDaily.GetQuestGroupNum(nQuestIdx) }
            });

            FirebaseManager.SendEvent("DAILY_COMPLETE", new Parameter[2]
            {
                new Parameter("IDX", nQuestIdx),
                new Parameter("GROUP", QuestDaily.GetQuestGroupNum(nQuestIdx)),
            });
        }
    }
}
