/*
 * Welcome gift popup that grants its reward as soon as Show runs: three of each of three items,
 * 3000 gold and five puzzle pieces of costume 1. It then saves user and item data.
 */
using System.Collections.Generic;
using SOLVITIX;
using UnityEngine;
using UnityEngine.UI;

public class PopupWelcomeGift : Popup
{
    private int nItem1 = 3;
    private int nItem2 = 3;
    private int nItem3 = 3;
    private int nGold = 3000;
    private int nPiece = 5;

    private void OnDestroy()
    {
        mOnClose = null;
    }

    public override void Show(RectTransform _parent, System.Action _onClose)
    {
        base.Show(_parent, _onClose);

        // 아이템
        Item.AddCnt(Item.eItem.ITEM1, nItem1);
        Item.AddCnt(Item.eItem.ITEM2, nItem2);
        Item.AddCnt(Item.eItem.ITEM3, nItem3);
        User.GOLD += nGold;

        //퍼즐
        for(int i = 0; i < nPiece; i++)
        {
            //아직 구하지 못한 퍼즐 조각
            List<int> lstNotHave = new List<int>();
            // The list is rebuilt on every pass over the 12 pieces of costume 1, so each of the
            // five grants picks a still-missing piece. If none is missing, the list is empty and
            // indexing it throws.
            for (int j = 0; j < 12; ++j)
            {
                if(false == Costume.GetPuzzlePiece(1, j))
                {
                    lstNotHave.Add(j);
                }
            }

            //그 중 랜덤
            int n = lstNotHave[UnityEngine.Random.Range(0, lstNotHave.Count)];

            Costume.AddPuzzlePiece(1, n);
            Costume.SetNewCostume(1, true);
            Costume.SetNewPiece(1, n, true);
        }

        User.Save();
        Item.Save();
    }
    public override void ClickBack()
    {
        base.ClickBack();
    }
}
