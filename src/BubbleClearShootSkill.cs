/*
 * Acts as a clear-shoot bubble whose pop frees its grid cell and, after fPopTimer, spawns an
 * effect prefab chosen by colour and hides its own image. PopEffect then waits out the effect
 * animation's length, plays the skill-ready particle, adds ClearShootSkill score, plays a sound,
 * decrements BubbleManager.nClearShootCount and destroys the bubble together with its child
 * effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BubbleClearShootSkill : Bubble
{
    void Start()
    {
        InitBubble();
    }

    void InitBubble()
    {
        base.InitBubble();
    }

    public override void  BubblePop(BubblePopType _PopType)
    {
        tag = "PopBubble";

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

        // The destroy happens inside PopEffect, not at the end of this coroutine.
        StartCoroutine(PopEffect());
        ParticleManager.Instance.ParticleBubblePop(transform.position);
        myImage.color = new Color(1, 1, 1, 0);
        yield return new WaitForSeconds(fPopDelay);
    }

    IEnumerator PopEffect()
    {
        // The prefab path ends in the colour's integer value, so each BubbleColor used here needs
        // its own numbered prefab.
        GameObject objSkill_ = Instantiate(Resources.Load("Prefabs/Ingame_new/ef_clearshoot" + (int)eColor, typeof(GameObject))
                                            , transform) as GameObject;
        objSkill_.transform.localScale = Vector3.one;
        objSkill_.transform.SetParent(transform);
        objSkill_.transform.position = transform.position;

        Animator objAnimator_ = objSkill_.GetComponent<Animator>();
        objAnimator_.enabled = true;

        // Waits for the length of layer 0's current state, read right after the Animator is
        // enabled.
        yield return new WaitForSeconds(objAnimator_.GetCurrentAnimatorStateInfo(0).length);
        ParticleManager.Instance.ParticleSkillReady((SkillManager.SkillColor)(int)(eColor), transform.position);

        ScoreManager.Instance.AddScoreObject( ScoreManager.Instance.IncreaseScore(BubblePopType.ClearShootSkill), transform.position);

        SOLVITIX.Sound.PlayEff( SOLVITIX.Sound.eType.FX_FIRECRACKER, false);

        Destroy(myCollider);
        BubbleManager.nClearShootCount--;
        Destroy(gameObject);

    }
}
