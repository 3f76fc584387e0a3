/*
 * Acts as a plus bubble that frees its grid cell when popped and, after fPopTimer, raises the
 * skill gauge for any pop type and adds 3 to the player's plus/minus count for a direct Pop. It
 * also scores, adds one result box gauge point on a Drop, plays the pop particle, hides the image
 * and destroys itself after fPopDelay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BubblePlus : Bubble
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

    private IEnumerator StartBubblePopSpriteAnimation(BubblePopType _PopType)
    {
        yield return new WaitForSeconds(fPopTimer);

        DeleteChild();

        Destroy(myCollider);

        SkillManager.Instance.IncreaseSkillGage(eBubbleType);

        if (_PopType == BubblePopType.Pop)
        {
            // Drops and skill pops leave the plus/minus count unchanged.
            PlayerManager.Instance.AddPlusMinusCount(3);
        }

        ScoreManager.Instance.AddScoreObject(ScoreManager.Instance.IncreaseScore(_PopType), transform.position);
        if (_PopType == BubblePopType.Drop)
            PlayerManager.Instance.AddResultBoxGage(1);

        ParticleManager.Instance.ParticleBubblePop(transform.position);

		myImage.color = new Color(1, 1, 1, 0);

		yield return new WaitForSeconds(fPopDelay);

		Destroy(gameObject);
    }
}
