/*
 * Acts as a skill bubble that starts a skill process chosen by colour at its grid cell, in two
 * ways. When a shot bubble lands on it, BubbleLastCollisionProcess pops the shot bubble as an
 * ObjectPop, starts the skill for ActionType and sets bBubbleCollision. When the bubble itself
 * pops with type Skill and the skill code is not 11111, it starts the same skill, unless a
 * collision has already started it. In both cases the pop then scores, adds one result box gauge
 * point on a Drop, and destroys the bubble after fPopDelay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BubbleSkill : Bubble
{
    public SkillBubbleActionType    ActionType;

    /// <summary>
    /// Set once a shot bubble has started the skill, so a later Skill pop does not start it a
    /// second time.
    /// </summary>
    bool                bBubbleCollision = false;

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

        // All three conditions must hold; drops and ordinary pops never start a skill here.
        if (SkillManager.Instance.GetSkillCode() != 11111 && _PopType == BubblePopType.Skill && bBubbleCollision == false)
        {
            switch (ActionType)
            {
                case SkillBubbleActionType.Red:
                    SkillProcess.StartSkillProcess(11000, nRow, nCol);
                    break;
                case SkillBubbleActionType.Yellow:
                    SkillProcess.StartSkillProcess(10100, nRow, nCol);
                    break;
                case SkillBubbleActionType.Blue:
                    SkillProcess.StartSkillProcess(10001, nRow, nCol); ;
                    break;
            }
        }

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
        _CatapultBubble.SetOnGrid(true);
        _CatapultBubble.SetPopFlag(true);
        _CatapultBubble.PopStarter(BubblePopType.ObjectPop);

        // Red, Yellow and Blue start 11000, 10100 and 10001 at this bubble's row and column; Max
        // or any other value starts nothing.
        switch (ActionType)
        {
            case SkillBubbleActionType.Red:
                SkillProcess.StartSkillProcess(11000, nRow, nCol);
                break;
            case SkillBubbleActionType.Yellow:
                SkillProcess.StartSkillProcess(10100, nRow, nCol);
                break;
            case SkillBubbleActionType.Blue:
                SkillProcess.StartSkillProcess(10001, nRow, nCol); ;
                break;
        }

        // Set after the skill starts, so only a pop that comes later sees it.
        bBubbleCollision = true;

        return true;
    }

    /// <summary>
    /// Max is handled by neither switch, so a bubble set to Max triggers no skill.
    /// </summary>
    public enum SkillBubbleActionType
    {
        Red = 0,
        Yellow,
        Blue,
        Max
    }
}
