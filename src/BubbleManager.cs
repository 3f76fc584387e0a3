/*
 * Runs the bubble board for a stage. Init builds a BubbleBox for every cell and fills the board
 * from LevelData.listRows. TracePath predicts where a shot stops, ShotProcess attaches it and pops
 * matches and unlinked bubbles, and TurnUpdate advances special bubbles and scrolls. Board state
 * lives in four static lists indexed by row * nMaxCol + col: the bubble, whether it is anchored,
 * its color and its cell box. The board layers, boxes included, move together by fScrollY, so cell
 * positions read from boxes already include the scroll. Init must run after the level data is
 * loaded and before any other board call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 육각 그리드 : 짝수 줄 nMaxCol 칸, 홀수 줄 nMaxCol-1 칸 (반 칸 오른쪽). index = row * nMaxCol + col
public class BubbleManager : MonoBehaviour
{
    public const float BUBBLE_SIZE = 72f;
    public const float ROW_HEIGHT = 62.35f;
    public const float LEFT_X = 36f;
    public const float TOP_Y = 1104f;
    public const float SCREEN_W = 720f;
    /// <summary>
    /// A trace step touches a bubble when its center is within 57.6 units of that bubble's cell
    /// center.
    /// </summary>
    public const float HIT_DISTANCE = BUBBLE_SIZE * 0.8f;
    /// <summary>
    /// Distance per trace step; with the 4000-step cap a path runs at most 24000 units.
    /// </summary>
    const float TRACE_STEP = 6f;

    /// <summary>
    /// Reset in Init to the level's row count plus 20, and never below 30.
    /// </summary>
    public static int nMaxRow = 30;
    public static int nMaxCol = 10;
    /// <summary>
    /// Rows allowed above the deepest bubble row before the board scrolls up.
    /// </summary>
    public static int nLimitRow = 11;
    /// <summary>
    /// Set to the number of clear shots in ClearShootRoutine, which waits until it is back to zero.
    /// </summary>
    public static int nClearShootCount = 0;

    public static List<Bubble> listGrid = new List<Bubble>();
    /// <summary>
    /// True for anchors and blackholes, which DropProcess treats like the ceiling.
    /// </summary>
    public static List<bool> listAnchoredGrid = new List<bool>();
    public static List<Bubble.BubbleColor> listColorGrid = new List<Bubble.BubbleColor>();
    public static List<BubbleBox> listBoxGrid = new List<BubbleBox>();

    private static BubbleManager s_Instance = null;

    private GameObject objBoxParent;
    private List<Transform> listMoveLayer = new List<Transform>();
    /// <summary>
    /// Each layer's unscrolled local position, so SetScroll sets an offset from it instead of
    /// adding up.
    /// </summary>
    private List<Vector3> listLayerBase = new List<Vector3>();
    /// <summary>
    /// Upward offset of the whole board in units; GetRowY and the layer positions both add it.
    /// </summary>
    private float fScrollY = 0f;
    private int nCombo = 0;
    private List<Bubble.BubbleColor> listLevelColor = new List<Bubble.BubbleColor>();
    /// <summary>
    /// Shared buffer for GetNeighbors results: every call clears and refills it, so one result must
    /// be used up before the next call.
    /// </summary>
    private List<int> listNeighbor = new List<int>();

    public static BubbleManager Instance
    {
        get { return s_Instance; }
    }

    /// <summary>
    /// The first caller becomes the instance; any later one destroys its own object.
    /// </summary>
    public void InitInstance()
    {
        if (s_Instance == null)
        {
            s_Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    // 스테이지 입장할 때 호출 한다. LevelData.Load 후에.
    public void Init()
    {
        // 12 level rows give max(32, 30) = 32 rows; 5 rows give 30.
        nMaxRow = Mathf.Max(LevelData.listRows.Count + 20, 30);
        nClearShootCount = 0;
        nCombo = 0;
        fScrollY = 0f;

        objBoxParent = new GameObject("-BubbleBox");
        objBoxParent.transform.SetParent(GlobalData.canvasGameUI.transform, false);
        // The box parent stays inactive: boxes are never drawn, only their positions are read.
        objBoxParent.SetActive(false);

        listMoveLayer.Clear();
        listLayerBase.Clear();
        foreach (GameObject obj in new GameObject[] { objBoxParent, GlobalData.objGameUIBubbleBack, GlobalData.objGameUIBubble,
            GlobalData.objGameUIBubbleFront, GlobalData.objGameUIBubbleEffect2, GlobalData.objGameUIBubbleTutorial })
        {
            listMoveLayer.Add(obj.transform);
            listLayerBase.Add(obj.transform.localPosition);
        }

        listGrid.Clear();
        listAnchoredGrid.Clear();
        listColorGrid.Clear();
        listBoxGrid.Clear();
        for (int nRow = 0; nRow < nMaxRow; ++nRow)
        {
            for (int nCol = 0; nCol < nMaxCol; ++nCol)
            {
                GameObject objBox_ = new GameObject("Box");
                objBox_.transform.SetParent(objBoxParent.transform, false);
                // Odd rows shift half a cell right: row 1 col 2 sits at x = 36 + 144 + 36 = 216, y
                // = 1104 − 62.35 = 1041.65. Boxes also exist for the invalid last column of odd
                // rows, so index math stays row * nMaxCol + col.
                objBox_.transform.position = new Vector3(LEFT_X + nCol * BUBBLE_SIZE + (nRow % 2) * BUBBLE_SIZE * 0.5f, TOP_Y - nRow * ROW_HEIGHT, 0f);
                BubbleBox box_ = objBox_.AddComponent<BubbleBox>();
                box_.InitBox(nRow, nCol);
                listBoxGrid.Add(box_);
                listGrid.Add(null);
                listAnchoredGrid.Add(false);
                listColorGrid.Add(Bubble.BubbleColor.NONE);
            }
        }

        // Matching colors used by the level; Change bubbles start with one of them and
        // GetBoardColors falls back to them.
        listLevelColor.Clear();
        for (int nRow = 0; nRow < LevelData.listRows.Count; ++nRow)
        {
            BubbleType[] arrRow_ = LevelData.listRows[nRow];
            for (int nCol = 0; nCol < arrRow_.Length; ++nCol)
            {
                Bubble.BubbleColor eColor_ = Bubble.TypeToColor(arrRow_[nCol]);
                if (arrRow_[nCol] != BubbleType.NONE && Bubble.IsMatchColor(eColor_) && !listLevelColor.Contains(eColor_))
                    listLevelColor.Add(eColor_);
            }
        }
        // The Red fallback keeps Random.Range over this list from ever working on an empty list.
        if (listLevelColor.Count == 0)
            listLevelColor.Add(Bubble.BubbleColor.Red);

        for (int nRow = 0; nRow < LevelData.listRows.Count; ++nRow)
        {
            BubbleType[] arrRow_ = LevelData.listRows[nRow];
            for (int nCol = 0; nCol < arrRow_.Length; ++nCol)
            {
                // Cells past a row's valid width, such as col 9 on an odd row, are skipped.
                if (arrRow_[nCol] != BubbleType.NONE && IsValidCell(nRow, nCol))
                    CreateBubble(arrRow_[nCol], nRow * nMaxCol + nCol);
            }
        }

        // Starts scrolled so the deepest bubble row is no more than nLimitRow rows down.
        SetScroll(GetScrollTarget());
    }

    #region Grid
    public static bool IsValidCell(int _nRow, int _nCol)
    {
        return _nRow >= 0 && _nRow < nMaxRow && _nCol >= 0 && _nCol < nMaxCol - (_nRow % 2);
    }

    public static void GetNeighbors(int _nIndex, List<int> _list)
    {
        _list.Clear();
        int nRow_ = _nIndex / nMaxCol, nCol_ = _nIndex % nMaxCol;
        // Even rows sit half a cell left of odd rows, so the cells above and below an even-row
        // cell are col−1 and col, and those of an odd-row cell are col and col+1. Index 23 (row 2,
        // col 3) gives 12, 13, 22, 24, 32, 33; invalid cells are dropped, so edge cells have fewer
        // neighbors.
        int nOff_ = (nRow_ % 2 == 0) ? -1 : 0;
        int[] arrRow_ = { nRow_ - 1, nRow_ - 1, nRow_, nRow_, nRow_ + 1, nRow_ + 1 };
        int[] arrCol_ = { nCol_ + nOff_, nCol_ + nOff_ + 1, nCol_ - 1, nCol_ + 1, nCol_ + nOff_, nCol_ + nOff_ + 1 };
        for (int i = 0; i < 6; ++i)
        {
            if (IsValidCell(arrRow_[i], arrCol_[i]))
                _list.Add(arrRow_[i] * nMaxCol + arrCol_[i]);
        }
    }

    public static Vector3 GetCellPosition(int _nIndex)
    {
        return listBoxGrid[_nIndex].transform.position;
    }

    float GetRowY(int _nRow)
    {
        // World y of a row's center including scroll; TracePath works in world coordinates.
        return TOP_Y + fScrollY - _nRow * ROW_HEIGHT;
    }

    /// <summary>
    /// 1-based number of the deepest row holding a bubble, 0 when empty: a last bubble at index 57
    /// is row 5 and returns 6.
    /// </summary>
    public int CheckCurrentLastRow()
    {
        for (int i = listGrid.Count - 1; i >= 0; --i)
        {
            if (listGrid[i] != null)
                return i / nMaxCol + 1;
        }
        return 0;
    }

    /// <summary>
    /// Distinct matching colors on the board in index order, or the level colors when none remain,
    /// so callers always get a non-empty list.
    /// </summary>
    public List<Bubble.BubbleColor> GetBoardColors()
    {
        List<Bubble.BubbleColor> list_ = new List<Bubble.BubbleColor>();
        for (int i = 0; i < listGrid.Count; ++i)
        {
            if (listGrid[i] != null && Bubble.IsMatchColor(listColorGrid[i]) && !list_.Contains(listColorGrid[i]))
                list_.Add(listColorGrid[i]);
        }
        if (list_.Count == 0)
            list_.AddRange(listLevelColor);
        return list_;
    }
    #endregion

    #region Create
    public static string GetPrefabPath(BubbleType _Type)
    {
        // Checked in order, rescue ranges first; any type no range claims uses the plain bubble
        // prefab.
        if (_Type >= BubbleType.RescueRed && _Type < BubbleType.RescueMax) return "Prefabs/Bubble/bubble_rescue";
        if (_Type == BubbleType.Gray) return "Prefabs/Bubble/bubble_gray";
        if (_Type == BubbleType.Change) return "Prefabs/Bubble/bubble_change";
        if (_Type >= BubbleType.Blackhole3 && _Type <= BubbleType.Blackhole1) return "Prefabs/Bubble/bubble_blackhole";
        if (_Type >= BubbleType.SkillRed && _Type <= BubbleType.SkillBlue) return "Prefabs/Bubble/bubble_skill";
        if (_Type >= BubbleType.InkRed && _Type < BubbleType.InkMax) return "Prefabs/Bubble/bubble_ink";
        if (_Type >= BubbleType.OctopusRed && _Type < BubbleType.OctopusMax) return "Prefabs/Bubble/bubble_octopus";
        if (_Type >= BubbleType.PlusRed && _Type < BubbleType.PlusMax) return "Prefabs/Bubble/bubble_plus";
        if (_Type >= BubbleType.MinusRed && _Type < BubbleType.MinusMax) return "Prefabs/Bubble/bubble_minus";
        return "Prefabs/Bubble/bubble";
    }

    // 그리드 밖 버블 (캐터펄트, 클리어슛). prefab 경로를 주면 그것으로 만든다.
    public Bubble MakeBubble(BubbleType _Type, Transform _Parent, Vector3 _vPosition, string _szPath = null)
    {
        GameObject obj_ = (GameObject)Instantiate(Resources.Load(_szPath ?? GetPrefabPath(_Type)), _Parent);
        obj_.SetActive(true);
        Bubble bubble_ = obj_.GetComponent<Bubble>();
        obj_.transform.localScale = Vector3.one;
        obj_.transform.position = _vPosition;
        // The type is set before the bubble is on the grid, so its color is not yet written to
        // listColorGrid; PlaceBubble copies it.
        bubble_.SetBubbleType(_Type);

        if (bubble_ is BubbleSkill)
            ((BubbleSkill)bubble_).ActionType = (BubbleSkill.SkillBubbleActionType)(_Type - BubbleType.SkillRed);
        // Change bubbles replace the color from their type with a random level color.
        if (_Type == BubbleType.Change)
            bubble_.SetColor(listLevelColor[Random.Range(0, listLevelColor.Count)]);
        return bubble_;
    }

    public Bubble CreateBubble(BubbleType _Type, int _nIndex)
    {
        Bubble bubble_ = MakeBubble(_Type, GetLayer(_Type), GetCellPosition(_nIndex));
        PlaceBubble(bubble_, _nIndex);
        return bubble_;
    }

    Transform GetLayer(BubbleType _Type)
    {
        if (_Type >= BubbleType.Blackhole3 && _Type <= BubbleType.Blackhole1)
            return GlobalData.objGameUIBubbleBack.transform;
        if (_Type == BubbleType.Urchin)
            return GlobalData.objGameUIBubbleFront.transform;
        return GlobalData.objGameUIBubble.transform;
    }

    public void PlaceBubble(Bubble _Bubble, int _nIndex)
    {
        BubbleType eType_ = _Bubble.GetBubbleType();
        _Bubble.nRow = _nIndex / nMaxCol;
        _Bubble.nCol = _nIndex % nMaxCol;
        _Bubble.SetOnGrid(true);
        _Bubble.tag = "Bubble";
        // Blackholes go to the back layer and urchins to the front one, and the bubble snaps to
        // its cell center.
        _Bubble.transform.SetParent(GetLayer(eType_));
        _Bubble.transform.position = GetCellPosition(_nIndex);

        listGrid[_nIndex] = _Bubble;
        listColorGrid[_nIndex] = _Bubble.GetColor();
        listAnchoredGrid[_nIndex] = (eType_ >= BubbleType.Anchor && eType_ < BubbleType.AnchorMax) || (eType_ >= BubbleType.Blackhole3 && eType_ <= BubbleType.Blackhole1);
    }
    #endregion

    #region Trace
    // 발사 경로. 벽에서 반사, 버블이나 천장에 닿으면 멈춘다. 반환: 붙을 칸 (-1 없음, -2 반사 횟수 초과)
    public int TracePath(Vector3 _vStart, Vector2 _vDirection, int _nMaxReflect, List<Vector3> _listPoint, out int _nContact)
    {
        // The point list holds the start, each wall bounce and the end point. _nContact is the hit
        // bubble's cell, or −1 when the ceiling or the step cap stops the trace.
        _listPoint.Clear();
        _listPoint.Add(_vStart);
        _nContact = -1;

        float fRadius_ = BUBBLE_SIZE * 0.5f;
        Vector2 vPos_ = _vStart;
        Vector2 vDir_ = _vDirection.normalized;
        int nReflect_ = 0;

        for (int i = 0; i < 4000; ++i)
        {
            // Steps of 6 units cannot skip past a bubble whose hit radius is 57.6.
            vPos_ += vDir_ * TRACE_STEP;
            if (vPos_.x < fRadius_ || vPos_.x > SCREEN_W - fRadius_)
            {
                // The overshoot mirrors back inside: x = 30 against a 36 radius becomes 42, and x
                // = 700 on the right becomes 2 × 684 − 700 = 668.
                vPos_.x = vPos_.x < fRadius_ ? 2f * fRadius_ - vPos_.x : 2f * (SCREEN_W - fRadius_) - vPos_.x;
                vDir_.x = -vDir_.x;
                _listPoint.Add(vPos_);
                // The bounce that goes past _nMaxReflect ends the trace with −2: with a limit of
                // 1, the second bounce returns −2.
                if (++nReflect_ > _nMaxReflect)
                    return -2;
            }

            // The ceiling is row 0's y, so it moves with the scroll; the end point is clamped onto
            // it.
            if (vPos_.y >= GetRowY(0))
            {
                vPos_.y = GetRowY(0);
                _listPoint.Add(vPos_);
                return FindSnapCell(vPos_);
            }

            int nHit_ = FindHitCell(vPos_);
            if (nHit_ >= 0)
            {
                _nContact = nHit_;
                _listPoint.Add(vPos_);
                return FindSnapCell(vPos_);
            }
        }
        // 4000 steps without hitting anything return −1.
        _listPoint.Add(vPos_);
        return -1;
    }

    int FindHitCell(Vector2 _vPos)
    {
        // Searches from one row above to one row below the row estimated from the position.
        return FindNearestCell(_vPos, 1, HIT_DISTANCE, n => listGrid[n] != null);
    }

    // 닿은 곳에서 가장 가까운 빈 칸 (0번 줄이거나 이웃에 버블이 있는 칸)
    int FindSnapCell(Vector2 _vPos)
    {
        return FindNearestCell(_vPos, 2, float.MaxValue, n =>
        {
            if (listGrid[n] != null)
                return false;
            GetNeighbors(n, listNeighbor);
            // Row 0 cells always qualify; any other cell needs an occupied neighbor, so a shot
            // never snaps to a floating cell.
            return n < nMaxCol || listNeighbor.Exists(m => listGrid[m] != null);
        });
    }

    // 위치 근처 줄 (한 줄 위부터 _nRowsBelow 줄 아래까지) 에서 조건에 맞는 가장 가까운 칸
    int FindNearestCell(Vector2 _vPos, int _nRowsBelow, float _fMaxDistance, System.Predicate<int> _IsCandidate)
    {
        // Estimates the row from the distance below row 0: 40 units below gives 40 / 62.35 ≈ 0.64,
        // which rounds to row 1, so rows 0 to 1 + _nRowsBelow are searched.
        int nRow_ = Mathf.RoundToInt((GetRowY(0) - _vPos.y) / ROW_HEIGHT);
        int nBest_ = -1;
        float fBest_ = _fMaxDistance;
        for (int nRow = nRow_ - 1; nRow <= nRow_ + _nRowsBelow; ++nRow)
        {
            for (int nCol = 0; nCol < nMaxCol; ++nCol)
            {
                int nIndex_ = nRow * nMaxCol + nCol;
                // IsValidCell rejects the negative row searched when the estimate is row 0.
                if (!IsValidCell(nRow, nCol) || !_IsCandidate(nIndex_))
                    continue;
                float fDist_ = Vector2.Distance(_vPos, GetCellPosition(nIndex_));
                // Strict less-than keeps the earlier, upper-left cell on a tie and excludes a cell
                // exactly at _fMaxDistance.
                if (fDist_ < fBest_)
                {
                    fBest_ = fDist_;
                    nBest_ = nIndex_;
                }
            }
        }
        return nBest_;
    }
    #endregion

    #region Shot
    // 발사된 버블이 멈춘 뒤 : 붙이기, 특수 버블, 터뜨리기, 떨어뜨리기.
    public IEnumerator ShotProcess(Bubble _Shot, int _nSnap, int _nContact, int _nSkillCode)
    {
        bool bPop_ = false;
        // The contact bubble is read before anything on the board changes.
        Bubble bubContact_ = _nContact >= 0 ? listGrid[_nContact] : null;

        // With no snap cell (−1 or −2) the shot is destroyed; pops, drops and TurnEnd still run,
        // and the turn counts as no pop.
        if (_nSnap < 0)
        {
            _Shot.DestroyBubble();
        }
        else
        {
            _Shot.nRow = _nSnap / nMaxCol;
            _Shot.nCol = _nSnap % nMaxCol;

            // A skill shot runs its skill at the snap cell and pops itself; the turn counts as a
            // pop.
            if (_nSkillCode > 0)
            {
                SkillProcess.StartSkillProcess(_nSkillCode, _Shot.nRow, _Shot.nCol);
                _Shot.PopStarter(BubblePopType.ObjectPop);
                bPop_ = true;
            }
            else if (bubContact_ != null && bubContact_.BubbleLastCollisionProcess(_Shot))
            {
                // The contact bubble handled the hit, and only a BubbleSkill contact counts as a
                // pop; waits up to 3 s for the shot to start popping or be destroyed.
                bPop_ = bubContact_ is BubbleSkill;
                float fTime_ = 0f;
                while (_Shot != null && !_Shot.GetPopStart() && fTime_ < 3f)
                {
                    fTime_ += Time.deltaTime;
                    yield return null;
                }
            }
            else if (bubContact_ != null && bubContact_.GetBubbleType() == BubbleType.Urchin)
            {
                // An urchin destroys the shot without placing it, and the turn counts as no pop.
                _Shot.PopStarter(BubblePopType.ObjectPop);
            }
            else
            {
                PlaceBubble(_Shot, _nSnap);
                bPop_ = MatchProcess(_nSnap);
            }
        }

        // Pops what skills flagged first, then drops bubbles left unlinked by any pop.
        PopFlagged();
        DropProcess();

        if (bPop_)
        {
            // Counts consecutive popping turns: the second in a row scores combo 2, the third
            // combo 3, and a turn without a pop resets to 0.
            nCombo++;
            if (nCombo >= 2)
                ScoreManager.Instance.IncreaseComboScore(nCombo);
        }
        else
        {
            nCombo = 0;
        }

        yield return StartCoroutine(WaitPopEnd());

        // TurnEnd is called only once every pop and drop started this turn has finished or timed
        // out.
        GameManager.Instance.TurnEnd(bPop_);
    }

    public IEnumerator WaitPopEnd()
    {
        float fTime_ = 0f;
        // Pops and drops run again each frame, because cells empty as pops finish and can leave
        // more bubbles unlinked.
        do
        {
            PopFlagged();
            DropProcess();
            fTime_ += Time.deltaTime;
            yield return null;
        }
        // Ends when no PopBubble is left, no octopus spray is running and, only during the first 2
        // s, no skill is pending; 6 s is the hard cap.
        while (fTime_ < 6f && (GameObject.FindGameObjectsWithTag("PopBubble").Length > 0 || BubbleOctopus.bOctopusProcess
            || (fTime_ < 2f && SkillProcess.Instance.GetSkillCount() > 0)));
        SkillProcess.Instance.ResetSkillCount();
    }

    bool MatchProcess(int _nIndex)
    {
        // Non-matching colors (RedHard, RandomBlock, NONE) never form groups.
        Bubble.BubbleColor eColor_ = listColorGrid[_nIndex];
        if (!Bubble.IsMatchColor(eColor_))
            return false;

        List<int> listGroup_ = new List<int>();
        listGroup_.Add(_nIndex);
        // Breadth-first flood fill over same-colored neighbors; the list serves as both queue and
        // visited set.
        for (int i = 0; i < listGroup_.Count; ++i)
        {
            GetNeighbors(listGroup_[i], listNeighbor);
            foreach (int nNext_ in listNeighbor)
            {
                if (listGrid[nNext_] != null && listColorGrid[nNext_] == eColor_ && !listGroup_.Contains(nNext_))
                    listGroup_.Add(nNext_);
            }
        }
        // With fewer than 3 nothing pops and the shot simply stays placed.
        if (listGroup_.Count < 3)
            return false;

        // Gray and star bubbles next to any group member pop along with the group.
        List<Bubble> listObject_ = new List<Bubble>();
        foreach (int nIndex_ in listGroup_)
        {
            GetNeighbors(nIndex_, listNeighbor);
            foreach (int nNext_ in listNeighbor)
            {
                Bubble bubble_ = listGrid[nNext_];
                if (bubble_ != null && (bubble_.GetBubbleType() == BubbleType.Gray || bubble_.GetBubbleType() == BubbleType.Star) && !listObject_.Contains(bubble_))
                    listObject_.Add(bubble_);
            }
        }

        for (int i = 0; i < listGroup_.Count; ++i)
        {
            Bubble bubble_ = listGrid[listGroup_[i]];
            // Pops are staggered 0.04 s apart in fill order: a group of 5 pops at 0, 0.04 … 0.16,
            // and the adjacent objects all pop at 5 × 0.04 = 0.2.
            bubble_.SetPopFlag(true, i * 0.04f);
            bubble_.PopStarter(BubblePopType.Pop);
        }
        for (int i = 0; i < listObject_.Count; ++i)
        {
            listObject_[i].SetPopFlag(true, listGroup_.Count * 0.04f);
            listObject_[i].PopStarter(BubblePopType.ObjectPop);
        }
        return true;
    }

    // 스킬 등으로 SetPopFlag 된 버블을 터뜨린다.
    public void PopFlagged()
    {
        // Bubbles already popping have left listGrid in BubblePop, so each flagged bubble is
        // started once.
        for (int i = 0; i < listGrid.Count; ++i)
        {
            Bubble bubble_ = listGrid[i];
            if (bubble_ != null && bubble_.GetPopFlag() && !bubble_.GetPopStart())
                bubble_.PopStarter(BubblePopType.Skill);
        }
    }

    // 천장(0번 줄)이나 닻에 이어지지 않은 버블을 떨어뜨린다.
    public void DropProcess()
    {
        bool[] arrLink_ = new bool[listGrid.Count];
        List<int> listOpen_ = new List<int>();
        for (int i = 0; i < listGrid.Count; ++i)
        {
            // Seeds are row 0 cells and anchored cells.
            if (listGrid[i] != null && (i < nMaxCol || listAnchoredGrid[i]))
            {
                arrLink_[i] = true;
                listOpen_.Add(i);
            }
        }
        // Flood fill through occupied neighbors marks every bubble hanging from a seed.
        for (int i = 0; i < listOpen_.Count; ++i)
        {
            GetNeighbors(listOpen_[i], listNeighbor);
            foreach (int nNext_ in listNeighbor)
            {
                if (!arrLink_[nNext_] && listGrid[nNext_] != null)
                {
                    arrLink_[nNext_] = true;
                    listOpen_.Add(nNext_);
                }
            }
        }

        int nDrop_ = 0;
        for (int i = 0; i < listGrid.Count; ++i)
        {
            if (!arrLink_[i] && listGrid[i] != null)
            {
                Bubble bubble_ = listGrid[i];
                // Drop delays ripple in groups of five: 0.45, 0.48 … 0.57, then back to 0.45 for
                // the sixth. The flag is cleared so PopFlagged does not also pop a dropped bubble.
                bubble_.SetPopFlag(false, 0.45f + (nDrop_++ % 5) * 0.03f);
                bubble_.PopStarter(BubblePopType.Drop);
            }
        }
    }
    #endregion

    #region Turn
    // 한 턴이 끝날 때 : 체인지 버블 색 변경, 불가사리 번식, 화면 스크롤.
    public IEnumerator TurnUpdate(bool _bPop)
    {
        List<Bubble.BubbleColor> listColor_ = GetBoardColors();
        List<int> listStar_ = new List<int>();
        for (int i = 0; i < listGrid.Count; ++i)
        {
            Bubble bubble_ = listGrid[i];
            if (bubble_ == null)
                continue;
            if (bubble_.GetBubbleType() == BubbleType.Change)
            {
                // Change bubbles step to the next board color: with [Blue, Red], Red moves from
                // index 1 to (1 + 1) % 2 = 0, Blue. A color not on the board gives IndexOf −1, so
                // it becomes the first color.
                int nNext_ = (listColor_.IndexOf(bubble_.GetColor()) + 1) % listColor_.Count;
                bubble_.SetColor(listColor_[nNext_]);
                listColorGrid[i] = listColor_[nNext_];
            }
            else if (bubble_.GetBubbleType() == BubbleType.Star)
            {
                listStar_.Add(i);
            }
        }

        // Stars spread only after a turn without a pop: one random star grows a bubble of a random
        // board color in one of its empty neighbor cells.
        if (!_bPop && listStar_.Count > 0)
        {
            GetNeighbors(listStar_[Random.Range(0, listStar_.Count)], listNeighbor);
            List<int> listEmpty_ = listNeighbor.FindAll(n => listGrid[n] == null);
            if (listEmpty_.Count > 0)
                CreateBubble(Bubble.ColorToType(listColor_[Random.Range(0, listColor_.Count)]), listEmpty_[Random.Range(0, listEmpty_.Count)]);
        }

        // Eases the scroll over 0.3 s, skips the loop when the target is unchanged and sets the
        // exact target at the end.
        float fFrom_ = fScrollY, fTo_ = GetScrollTarget(), fTime_ = 0f;
        while (fTime_ < 0.3f && fFrom_ != fTo_)
        {
            fTime_ += Time.deltaTime;
            SetScroll(Mathf.Lerp(fFrom_, fTo_, fTime_ / 0.3f));
            yield return null;
        }
        SetScroll(fTo_);
    }

    float GetScrollTarget()
    {
        // A deepest row of 14 with nLimitRow 11 scrolls 3 rows, 3 × 62.35 = 187.05 units up.
        return Mathf.Max(0, CheckCurrentLastRow() - nLimitRow) * ROW_HEIGHT;
    }

    void SetScroll(float _fScrollY)
    {
        fScrollY = _fScrollY;
        for (int i = 0; i < listMoveLayer.Count; ++i)
        {
            // Skips a layer whose object has been destroyed.
            if (listMoveLayer[i] != null)
                listMoveLayer[i].localPosition = listLayerBase[i] + new Vector3(0f, fScrollY, 0f);
        }
    }

    // 문어가 터지면 주변 버블에 먹물을 뿌린다 : 일반 색 버블이 먹물 버블이 된다.
    public void OctopusPopSpray(int _nRow, int _nCol)
    {
        // The flag is set before the coroutine starts, so WaitPopEnd keeps waiting through its 0.3
        // s delay.
        BubbleOctopus.bOctopusProcess = true;
        StartCoroutine(OctopusSprayRoutine(_nRow * nMaxCol + _nCol));
    }

    IEnumerator OctopusSprayRoutine(int _nIndex)
    {
        List<int> listArea_ = new List<int>();
        listArea_.Add(_nIndex);
        // Collects two rings around the center cell; nStart to nEnd_ is the frontier added by the
        // previous ring.
        for (int nDepth = 0, nStart = 0; nDepth < 2; ++nDepth)
        {
            int nEnd_ = listArea_.Count;
            for (int i = nStart; i < nEnd_; ++i)
            {
                GetNeighbors(listArea_[i], listNeighbor);
                foreach (int n in listNeighbor)
                    if (!listArea_.Contains(n))
                        listArea_.Add(n);
            }
            nStart = nEnd_;
        }

        yield return new WaitForSeconds(0.3f);

        foreach (int nIndex_ in listArea_)
        {
            Bubble bubble_ = listGrid[nIndex_];
            // Only plain types Red to Purple that are not already popping turn into ink.
            if (bubble_ == null || bubble_.GetPopStart() || bubble_.GetBubbleType() < BubbleType.Red || bubble_.GetBubbleType() > BubbleType.Purple)
                continue;

            // The tag is cleared so WaitPopEnd does not count the destroyed bubble, and the slot
            // is emptied before the ink bubble is placed there.
            bubble_.tag = "Untagged";
            bubble_.DestroyBubble();
            listGrid[nIndex_] = null;
            // The ink type is InkRed offset by the plain type's numeric value.
            Bubble bubInk_ = CreateBubble(BubbleType.InkRed + (int)bubble_.GetBubbleType(), nIndex_);

            GameObject objInk_ = BubbleOctopus.GetGameObjectInkEffect();
            if (objInk_ != null)
            {
                GameObject objEffect_ = Instantiate(objInk_, GlobalData.objGameUIBubbleEffect2.transform);
                objEffect_.transform.position = bubInk_.transform.position;
                Destroy(objEffect_, 1f);
            }
        }
        BubbleOctopus.bOctopusProcess = false;
    }

    // 스테이지 클리어 : 남은 버블 정산, 남은 발사 수 만큼 클리어슛.
    public IEnumerator ClearShootRoutine(Vector3 _vStart)
    {
        // Every remaining bubble pops, each 0.03 s after the one before.
        int nPop_ = 0;
        for (int i = 0; i < listGrid.Count; ++i)
        {
            if (listGrid[i] != null)
            {
                listGrid[i].SetPopFlag(true, 0.03f * nPop_++);
                listGrid[i].PopStarter(BubblePopType.ClearShoot);
            }
        }

        // Remaining shots, at most 30 and never negative.
        int nShoot_ = Mathf.Clamp(PlayerManager.Instance.GetShootCount(), 0, 30);
        nClearShootCount = nShoot_;
        for (int i = 0; i < nShoot_; ++i)
        {
            // Random.Range(0, 4) on ints excludes 4, so the color is Blue, Red, Yellow or Purple
            // and never Green.
            Bubble.BubbleColor eColor_ = (Bubble.BubbleColor)Random.Range(0, 4);
            Bubble bubble_ = MakeBubble(Bubble.ColorToType(eColor_), GlobalData.objGameUIBubbleFront.transform, _vStart, "Prefabs/Bubble/bubble_clearshoot");
            bubble_.SetColor(eColor_);
            bubble_.tag = "Untagged";
            bubble_.name = "ClearShoot";
            int nRow_ = Random.Range(0, 6);
            // Each target is a random cell in the top six rows, within that row's valid width.
            int nIndex_ = nRow_ * nMaxCol + Random.Range(0, nMaxCol - nRow_ % 2);
            bubble_.nRow = nRow_;
            bubble_.nCol = nIndex_ % nMaxCol;

            PlayerManager.Instance.DecreaseShootCount();
            PlayerManager.Instance.DecreaseShowCount();
            StartCoroutine(ClearShootFly(bubble_, GetCellPosition(nIndex_)));
            // Shots launch 0.15 s apart, and each one lowers both shot counters.
            yield return new WaitForSeconds(0.15f);
        }

        float fTime_ = 0f;
        // Waits until nClearShootCount is back to zero and no PopBubble remains, for at most 8 s.
        while (fTime_ < 8f && (nClearShootCount > 0 || GameObject.FindGameObjectsWithTag("PopBubble").Length > 0))
        {
            fTime_ += Time.deltaTime;
            yield return null;
        }
    }

    IEnumerator ClearShootFly(Bubble _Bubble, Vector3 _vTarget)
    {
        // Flies at 2400 units per second and stops within 1 unit of the target; a bubble destroyed
        // mid-flight never pops.
        while (_Bubble != null && Vector2.Distance(_Bubble.transform.position, _vTarget) > 1f)
        {
            _Bubble.transform.position = Vector2.MoveTowards(_Bubble.transform.position, _vTarget, Time.deltaTime * 2400f);
            yield return null;
        }
        if (_Bubble != null)
            _Bubble.PopStarter(BubblePopType.ClearShootSkill);
    }
    #endregion
}
