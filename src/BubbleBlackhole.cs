/*
 * Acts as a black-hole grid bubble that spins without end and swallows the shot bubble that last
 * hits it, shrinking its own image one stage per swallow. BubbleLastCollisionProcess starts
 * BlackholeAbsorb, which pulls the shot bubble to the centre and then runs BlackholeScaleTo and
 * ScaleTo side by side. The type steps from Blackhole3 to Blackhole2 to Blackhole1, and a
 * Blackhole1 that swallows frees its grid cell and destroys itself. A normal pop frees the cell in
 * the three shared grid lists, then scores and removes the bubble after fPopTimer and fPopDelay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BubbleBlackhole : Bubble
{
    [SerializeField]
    GameObject  objBlackholeImage;

    /// <summary>
    /// Image scale targets per stage: a Blackhole3 shrinks to vScale2, a Blackhole2 to vScale1, and
    /// a Blackhole1 to vScale0.
    /// </summary>
    Vector3 vScale3 = new Vector3(1.0f, 1.0f, 1.0f);
    Vector3 vScale2 = new Vector3(0.8f, 0.8f, 0.8f);
    Vector3 vScale1 = new Vector3(0.6f, 0.6f, 0.6f);
    Vector3 vScale0 = new Vector3(0.0f, 0.0f, 0.0f);

    void Start()
    {
        InitBubble();
    }

    void InitBubble()
    {
        base.InitBubble();

        // Starts on the back bubble layer; BubblePop later moves it to the pop layer.
        transform.SetParent(GlobalData.objGameUIBubbleBack.transform);
        // The spin loop turns 100 degrees per second about the back axis and ends only when the
        // object is destroyed.
        StartCoroutine(BlackholeUpdateCoroutine());
    }

    IEnumerator BlackholeUpdateCoroutine()
    {
        while (true)
        {
            myRectTransform.Rotate(Vector3.back, Time.deltaTime * 100);
            yield return null;
        }
    }

    public override void  BubblePop(BubblePopType _PopType)
    {
        tag = "PopBubble";

        // The grid lists are flat and row-major, so row 2, column 3 with nMaxCol 10 gives index
        // 23. All three lists are cleared so the grid, anchor and colour views agree that the cell
        // is empty.
        int nIndex_ = this.nRow * BubbleManager.nMaxCol + this.nCol;
        BubbleManager.listGrid[nIndex_] = null;
        BubbleManager.listAnchoredGrid[nIndex_] = false;
        BubbleManager.listColorGrid[nIndex_] = BubbleColor.NONE;
        transform.SetParent(GlobalData.objGameUIPopBubble.transform);
        StartCoroutine( StartBubblePopSpriteAnimation(_PopType));
    }

    /// <summary>
    /// Waits fPopTimer, drops children and collider, adds score plus one result box gauge point on
    /// a Drop, plays the pop particle, hides the image by zeroing alpha, then destroys the object
    /// after fPopDelay.
    /// </summary>
    private IEnumerator StartBubblePopSpriteAnimation( BubblePopType _PopType)
    {
        yield return new WaitForSeconds(fPopTimer);

        DeleteChild();

        Destroy(myCollider);

        ScoreManager.Instance.AddScoreObject(ScoreManager.Instance.IncreaseScore(_PopType), transform.position);
        if (_PopType == BubblePopType.Drop)
            PlayerManager.Instance.AddResultBoxGage(1);

        ParticleManager.Instance.ParticleBubblePop(transform.position);

        myImage.color = new Color(1, 1, 1, 0);

        yield return new WaitForSeconds(fPopDelay);

        Destroy(gameObject);
    }

    public override bool  BubbleLastCollisionProcess(Bubble _CatapultBubble)
    {
        // Returns true at once; the absorb plays out over the following frames.
        StartCoroutine(BlackholeAbsorb(_CatapultBubble));

        return true;
    }

    IEnumerator BlackholeAbsorb(Bubble _CatapultBubble)
    {
        SOLVITIX.Sound.PlayEff(SOLVITIX.Sound.eType.FX_SWALLOW, false);

        float fDistance_ = Vector2.Distance(_CatapultBubble.transform.position, transform.position);
        while (fDistance_ > 0.05f)
        {
            fDistance_ = Vector2.Distance(_CatapultBubble.transform.position, transform.position);
            // The step is deltaTime * distance * 10, so the pull slows near the centre: at
            // distance 1 and 60 fps the first step is about 0.17. The loop stops once the distance
            // measured at the start of a frame is within 0.05.
            _CatapultBubble.transform.position = Vector2.MoveTowards(_CatapultBubble.transform.position, transform.position, Time.deltaTime * fDistance_ * 10);
            yield return null;
        }
        if (fDistance_ <= 0.05f)
        {
            // Snaps exactly to the centre so no leftover offset of up to 0.05 remains.
            _CatapultBubble.transform.position = transform.position;
        }

        // The black-hole shrink runs unawaited next to the shot bubble's shrink; this coroutine
        // ends when ScaleTo ends.
        StartCoroutine(BlackholeScaleTo(_CatapultBubble, 0.5f));
        yield return StartCoroutine(ScaleTo( _CatapultBubble, 0.5f));
    }

    /// <summary>
    /// Lerps the shot bubble toward zero scale over duration. With initial scale 1 and duration
    /// 0.5, x drops below 0.1 after about 0.45 seconds and the loop exits.
    /// </summary>
    IEnumerator ScaleTo( Bubble _CatapultBubble, float duration)
    {
        float timeThrough_ = 0f;

        Vector3 scale_ = new Vector3(0f, 0f, 0f);
        Vector3 initialScale_ = _CatapultBubble.transform.localScale;

        while (_CatapultBubble.transform.localScale.x >= 0.1)
        {
            timeThrough_ += Time.deltaTime;
            Vector3 target = Vector3.Lerp(initialScale_, scale_, timeThrough_ / duration);
            _CatapultBubble.transform.localScale = target;
            yield return null;
        }

        if (_CatapultBubble.transform.localScale.x <= 0.1)
        {
            // Only a last-stage black hole frees its own grid cell here, because BlackholeScaleTo
            // destroys that object as well.
            if (eBubbleType == BubbleType.Blackhole1)
            {
                int nIndex_ = this.nRow * BubbleManager.nMaxCol + this.nCol;
                BubbleManager.listGrid[nIndex_] = null;
                BubbleManager.listAnchoredGrid[nIndex_] = false;
                BubbleManager.listColorGrid[nIndex_] = BubbleColor.NONE;
            }
            _CatapultBubble.DestroyBubble();
        }
    }

    /// <summary>
    /// Shrinks the image to the next stage's scale over duration, snaps to it, then either destroys
    /// a Blackhole1 or steps the type down by one stage.
    /// </summary>
    IEnumerator BlackholeScaleTo(Bubble _CatapultBubble, float duration)
    {
        float timeThrough_ = 0f;

        // vScale0 stays as the target for Blackhole1 and for any other type.
        Vector3 scale_ = vScale0;
        if (eBubbleType == BubbleType.Blackhole3)
        {
            scale_ = vScale2;
        }
        else if (eBubbleType == BubbleType.Blackhole2)
        {
            scale_ = vScale1;
        }

        Vector3 initialScale_ = objBlackholeImage.transform.localScale;

        // Because the comparison is strict, an image already at or below the target skips the loop
        // and goes straight to the snap and the stage change.
        while (objBlackholeImage.transform.localScale.x > scale_.x)
        {
            timeThrough_ += Time.deltaTime;
            Vector3 target = Vector3.Lerp(initialScale_, scale_, timeThrough_ / duration);
            objBlackholeImage.transform.localScale = target;
            yield return null;
        }

        objBlackholeImage.transform.localScale = scale_;
        if (eBubbleType == BubbleType.Blackhole1)
        {
            Destroy(myCollider);
            Destroy(gameObject);
        }
        else if (eBubbleType == BubbleType.Blackhole2)
        {
            SetBubbleType(BubbleType.Blackhole1);
        }
        else if (eBubbleType == BubbleType.Blackhole3)
        {
            SetBubbleType(BubbleType.Blackhole2);
        }
    }
}
