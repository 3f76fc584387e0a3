/*
 * Marks one grid cell with its row and column and finds the bubble in it through
 * BubbleManager.listGrid at row * nMaxCol + col.
 */
using UnityEngine;

// 그리드 한 칸. 위치는 transform.position, 버블은 BubbleManager.listGrid 에 있다.
public class BubbleBox : MonoBehaviour
{
    public int nRow;
    public int nCol;

    public void InitBox(int _nRow, int _nCol)
    {
        nRow = _nRow;
        nCol = _nCol;
        name = "Box_" + _nRow + "_" + _nCol;
    }

    public int GetIndex()
    {
        return nRow * BubbleManager.nMaxCol + nCol;
    }

    public Bubble GetBubbleLink()
    {
        return BubbleManager.listGrid[GetIndex()];
    }
}
