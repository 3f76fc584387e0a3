/*
 * Base component for one bubble: it holds the bubble type, the color derived from it and its grid
 * cell, and runs the pop or drop that removes it. Setting the type or color while on the grid
 * writes the color into BubbleManager.listColorGrid at row * nMaxCol + col. PopStarter starts
 * removal only once: drops begin falling, then BubblePop clears the grid slots and moves the
 * object to the pop layer. After fPopTimer it awards score and gauges, plays a particle and
 * destroys the object. Subclasses override BubblePop and BubbleLastCollisionProcess.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Bubble : MonoBehaviour
{
    // 스킬 범위: [Blue, Green) + [RedHard, RandomBlock). RandomBlock 부터는 스킬로 깨지지 않는다.
    public enum BubbleColor
    {
        NONE = -1,
        Blue = 0,
        Red,
        Yellow,
        Purple,
        RedHard,        // 색이 없지만 깨지는 버블 (gray, star, urchin, skill)
        Green,
        RandomBlock,    // 깨지지 않는 버블 (stone, blackhole, anchor)
    }

    protected BubbleType    eBubbleType = BubbleType.Red;
    protected BubbleColor   eColor = BubbleColor.Red;

    public int              nRow;
    public int              nCol;

    protected bool          bPopFlag = false;
    protected bool          bDropFlag = false;
    protected bool          bPopStart = false;
    protected bool          bOnGrid = false;

    protected float         fPopTimer = 0f;
    protected float         fPopDelay = 0.3f;

    protected Image         myImage;
    protected RectTransform myRectTransform;
    protected Collider2D    myCollider;

    void Awake()
    {
        myRectTransform = GetComponent<RectTransform>();
        myImage = GetComponent<Image>();
        myCollider = GetComponent<Collider2D>();
    }

    void Start()
    {
        InitBubble();
    }

    protected void InitBubble()
    {
        transform.localScale = Vector3.one;
    }

    public static BubbleColor TypeToColor(BubbleType _Type)
    {
        int nType_ = (int)_Type;
        // Checks run in order: anchor, stone and blackholes become RandomBlock; out-of-range
        // values and types from Gray up to AnchorRed become RedHard; rescue types shift back to
        // base numbering; then the last decimal digit picks the color, and a digit of 5 to 9 gives
        // RedHard.
        if (_Type == BubbleType.Anchor || _Type == BubbleType.Stone || (_Type >= BubbleType.Blackhole3 && _Type <= BubbleType.Blackhole1))
            return BubbleColor.RandomBlock;
        if (nType_ < 0 || nType_ > (int)BubbleType.Max || (_Type >= BubbleType.Gray && _Type < BubbleType.AnchorRed))
            return BubbleColor.RedHard;
        if (_Type >= BubbleType.RescueRed && _Type < BubbleType.RescueMax)
            nType_ -= (int)BubbleType.RescueRed;
        switch (nType_ % 10)
        {
            case 0: return BubbleColor.Red;
            case 1: return BubbleColor.Yellow;
            case 2: return BubbleColor.Green;
            case 3: return BubbleColor.Blue;
            case 4: return BubbleColor.Purple;
        }
        return BubbleColor.RedHard;
    }

    public static BubbleType ColorToType(BubbleColor _Color)
    {
        switch (_Color)
        {
            case BubbleColor.Yellow: return BubbleType.Yellow;
            case BubbleColor.Green: return BubbleType.Green;
            case BubbleColor.Blue: return BubbleType.Blue;
            case BubbleColor.Purple: return BubbleType.Purple;
        }
        // Red and every non-matching color map to BubbleType.Red.
        return BubbleType.Red;
    }

    public static bool IsMatchColor(BubbleColor _Color)
    {
        return _Color != BubbleColor.NONE && _Color != BubbleColor.RedHard && _Color != BubbleColor.RandomBlock;
    }

    public BubbleType GetBubbleType()
    {
        return eBubbleType;
    }

    public void SetBubbleType(BubbleType _Type)
    {
        eBubbleType = _Type;
        SetColor(TypeToColor(_Type));
        name = "Bubble_" + _Type;
    }

    public BubbleColor GetColor()
    {
        return eColor;
    }

    public void SetColor(BubbleColor _Color)
    {
        eColor = _Color;
        // The write is skipped while the grid list is too short for the index; a bubble at row 2
        // col 3 with nMaxCol 10 writes slot 23.
        if (bOnGrid && BubbleManager.listColorGrid.Count > nRow * BubbleManager.nMaxCol + nCol)
            BubbleManager.listColorGrid[nRow * BubbleManager.nMaxCol + nCol] = _Color;
    }

    public int GetRow()
    {
        return nRow;
    }

    public void SetOnGrid(bool _bOnGrid)
    {
        bOnGrid = _bOnGrid;
    }

    public bool GetOnGrid()
    {
        return bOnGrid;
    }

    public bool GetPopFlag()
    {
        return bPopFlag;
    }

    public bool GetPopStart()
    {
        return bPopStart;
    }

    public float GetPopTimer()
    {
        return fPopTimer;
    }

    /// <summary>
    /// The timer is the delay before the pop runs, and for drops it is also the fall time.
    /// </summary>
    public void SetPopFlag(bool _bFlag, float _fPopTimer = 0f)
    {
        bPopFlag = _bFlag;
        fPopTimer = _fPopTimer;
    }

    public void PopStarter(BubblePopType _PopType)
    {
        // A second call is ignored, so a bubble that is both matched and dropped is scored once.
        if (bPopStart)
            return;
        bPopStart = true;

        if (_PopType == BubblePopType.Drop)
        {
            bDropFlag = true;
            StartCoroutine(DropRoutine());
        }
        else
        {
            bPopFlag = true;
        }
        BubblePop(_PopType);
    }

    IEnumerator DropRoutine()
    {
        float fTime_ = 0f;
        float fSpeed_ = 0f;
        // Speed grows by 3000 units per second each second, so the fall accelerates: a 0.45 s drop
        // falls about 0.5 × 3000 × 0.45² ≈ 304 units.
        while (fTime_ < fPopTimer)
        {
            fTime_ += Time.deltaTime;
            fSpeed_ += Time.deltaTime * 3000f;
            transform.position = transform.position + new Vector3(0f, -fSpeed_ * Time.deltaTime, 0f);
            yield return null;
        }
    }

    public virtual void BubblePop(BubblePopType _PopType)
    {
        // WaitPopEnd and ClearShootRoutine keep waiting while any object carries this tag, and it
        // stays until the object is destroyed.
        tag = "PopBubble";

        int nIndex_ = this.nRow * BubbleManager.nMaxCol + this.nCol;
        // Slots are cleared only if the cell still points at this bubble, so a bubble already
        // replaced in its cell does not wipe the newcomer.
        if (bOnGrid && BubbleManager.listGrid[nIndex_] == this)
        {
            BubbleManager.listGrid[nIndex_] = null;
            BubbleManager.listAnchoredGrid[nIndex_] = false;
            BubbleManager.listColorGrid[nIndex_] = BubbleColor.NONE;
        }
        transform.SetParent(GlobalData.objGameUIPopBubble.transform);
        StartCoroutine(StartBubblePopSpriteAnimation(_PopType));
    }

    private IEnumerator StartBubblePopSpriteAnimation(BubblePopType _PopType)
    {
        yield return new WaitForSeconds(fPopTimer);

        DeleteChild();

        Destroy(myCollider);

        // ObjectPop and ClearShoot pops add no skill gauge; each dropped bubble adds 1 to the
        // result box gauge.
        ScoreManager.Instance.AddScoreObject(ScoreManager.Instance.IncreaseScore(_PopType), transform.position);
        if (_PopType != BubblePopType.ObjectPop && _PopType != BubblePopType.ClearShoot)
        {
            SkillManager.Instance.IncreaseSkillGage(eBubbleType);
        }
        if (_PopType == BubblePopType.Drop)
            PlayerManager.Instance.AddResultBoxGage(1);

        ParticleManager.Instance.ParticleBubblePop(transform.position);

        // The bubble vanishes at once but the object lives fPopDelay longer before it is
        // destroyed.
        myImage.color = new Color(1, 1, 1, 0);

        yield return new WaitForSeconds(fPopDelay);

        Destroy(gameObject);
    }

    /// <summary>
    /// The base returns false, so ShotProcess places the shot normally; an override returning true
    /// handles the hit itself.
    /// </summary>
    public virtual bool BubbleLastCollisionProcess(Bubble _CatapultBubble)
    {
        return false;
    }

    protected void DeleteChild()
    {
        for (int i = transform.childCount - 1; i >= 0; --i)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
    }

    public void DestroyBubble()
    {
        Destroy(gameObject);
    }
}
