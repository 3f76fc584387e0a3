/*
 * Acts as a rescue bubble that plays a short sprite animation at random intervals of 2 to 4
 * seconds until it pops or drops. Popping reports a rescue success, frees the grid cell and, after
 * fPopTimer, spawns a baby shark at its position, scores, plays a baby shark sound and feeds the
 * skill gauge. A static counter shared by all rescue bubbles counts Pop-type pops, so the sound
 * plays for the first Pop only until ResetRescuePopCount runs, while every other pop type plays it
 * each time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BubbleRescue : Bubble
{
    /// <summary>
    /// Counts Pop-type rescue pops across all instances; only ResetRescuePopCount sets it back to
    /// zero.
    /// </summary>
    private static int s_nPopCount = 0;

    public Image            imgRecuse;

    float                   fRecusePlayTime = 3.0f;

    void Start()
    {
        InitBubble();
        // Each bubble draws its own first delay, so the animations do not all fire on the same
        // frame.
        fRecusePlayTime = Random.Range(2.0f, 4.0f);
    }

    private void Update()
    {
        if (bPopFlag || bDropFlag)
            return;

        // The timer counts down every frame, and each expiry starts a fresh animation coroutine
        // and draws a new 2 to 4 second delay.
        fRecusePlayTime -= Time.deltaTime;
        if (fRecusePlayTime < 0.0f)
        {
            StartCoroutine(RecuseSpriteAnimationRoutine(SABubble.BubbleRecuse, imgRecuse));
            fRecusePlayTime = Random.Range(2.0f, 4.0f);
        }
    }

    void InitBubble()
    {
        base.InitBubble();
    }

    public override void  BubblePop(BubblePopType _PopType)
    {
        tag = "PopBubble";

        PlayerManager.Instance.RescueSuccess();

        int nIndex_ = this.nRow * BubbleManager.nMaxCol + this.nCol;
        BubbleManager.listGrid[nIndex_] = null;
        BubbleManager.listAnchoredGrid[nIndex_] = false;
        BubbleManager.listColorGrid[nIndex_] = BubbleColor.NONE;
        transform.SetParent(GlobalData.objGameUIPopBubble.transform);
        StartCoroutine( StartBubblePopSpriteAnimation(_PopType));
    }

    private IEnumerator StartBubblePopSpriteAnimation( BubblePopType _PopType)
    {
        yield return new WaitForSeconds(fPopTimer);

        DeleteChild();

        SharkBabyMananger.Instance.AddSharkBaby(gameObject.transform.position);

        Destroy(myCollider);

        ScoreManager.Instance.AddScoreObject(ScoreManager.Instance.IncreaseScore(_PopType), transform.position);

        // The count is read before it is incremented: the first Pop sees 0 and plays the sound,
        // and later Pops see 1 or more and stay silent. Non-Pop types play it in the else branch
        // below.
        if (_PopType == BubblePopType.Pop && GetRescuePopCount() == 0)
            PlaySoundRescuePop();

        if (_PopType == BubblePopType.Pop)
        {
            AddRescuePopCount();
        }
        else
        {
            PlaySoundRescuePop();
        }
        if (_PopType != BubblePopType.ObjectPop && _PopType != BubblePopType.ClearShoot)
        {
            SkillManager.Instance.IncreaseSkillGage(eBubbleType);
        }
        if (_PopType == BubblePopType.Drop)
            PlayerManager.Instance.AddResultBoxGage(1);

        ParticleManager.Instance.ParticleBubblePop(transform.position);

        myImage.color = new Color(1, 1, 1, 0);

        yield return new WaitForSeconds(fPopDelay);

        Destroy(gameObject);
    }

    /// <summary>
    /// Frame 0 only seeds the loop; frames 1 onward are assigned to the image. With 5 frames the
    /// loop breaks when nFrame_ reaches 5, after four sprite changes. If frame 0 is null, the loop
    /// never runs.
    /// </summary>
    private IEnumerator RecuseSpriteAnimationRoutine( SABubble _eSpriteAnimationName, Image _Image)
    {
        if (bPopFlag || bDropFlag)
            yield break;

        SpriteChunk sprChunk_ = SADataTable.Instance.GetSpriteAnimation(_eSpriteAnimationName);

        float fTime_ = 0;
        int nFrame_ = 0;
        Sprite SprImage_ = sprChunk_.GetAnimationFrame(nFrame_);
        while (SprImage_ != null)
        {
            if (bPopFlag || bDropFlag)
                yield break;

            fTime_ += Time.deltaTime;
            if (fTime_ >= sprChunk_.DelayTime)
            {
                // Subtracting DelayTime keeps the leftover time, so the timing does not drift; at
                // most one frame advances per update.
                fTime_ -= sprChunk_.DelayTime;
                nFrame_++;
                if (sprChunk_.GetAnimationCount() == nFrame_)
                    break;
                SprImage_ = sprChunk_.GetAnimationFrame(nFrame_);
                _Image.sprite = SprImage_;
                _Image.SetNativeSize();
            }

            yield return null;
        }
    }

    public static int GetRescuePopCount()
    {
        return s_nPopCount;
    }
    public static void AddRescuePopCount()
    {
        s_nPopCount++;
    }
    public static void ResetRescuePopCount()
    {
        s_nPopCount = 0;
    }
    public static void PlaySoundRescuePop()
    {
        // With int bounds the upper bound is excluded, so nType_ is 0 or 1 with equal chance.
        int nType_ = Random.Range(0, 2);
        if (nType_ == 0)
            SOLVITIX.Sound.PlayEff(SOLVITIX.Sound.eType.FX_BABYSHARK1, false);
        else
            SOLVITIX.Sound.PlayEff(SOLVITIX.Sound.eType.FX_BABYSHARK2, false);
    }
}
