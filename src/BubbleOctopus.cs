/*
 * Acts as an octopus bubble that, when popped directly or by a skill, shows an octopus animation
 * and asks BubbleManager to spray ink from its row and column. Init must run before any pop,
 * because both prefabs are loaded into static fields shared by every octopus bubble;
 * ShowOctopusEffect instantiates the first, and GetGameObjectInkEffect hands out the second. Apart
 * from the spray, the pop frees the grid cell, scores, feeds the skill gauge except for object and
 * clear-shoot pops, and destroys the bubble after fPopDelay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BubbleOctopus : Bubble
{
    private static GameObject    objOctopusEffect;
    private static GameObject    objInkEffect;
    public static bool          bOctopusProcess = false;

    static public void Init()
    {
        // Resources.Load returns null for a missing path, and the cast then leaves the field null.
        objOctopusEffect  = (GameObject)Resources.Load("Prefabs/character/cha_octo2", typeof(GameObject));
        objInkEffect = (GameObject)Resources.Load("Prefabs/character/cha_octo_ef", typeof(GameObject));
    }

    static public  GameObject    GetGameObjectInkEffect()
    {
        return objInkEffect;
    }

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

        // Drops, object pops and clear shoots never spray, and skill code 11111 suppresses the
        // spray as well.
        if (_PopType == BubblePopType.Pop || _PopType == BubblePopType.Skill)
        {
            if (SkillManager.Instance.GetSkillCode() != 11111)
            {
                ShowOctopusEffect(transform.position);
                BubbleManager.Instance.OctopusPopSpray(nRow, nCol);

                SOLVITIX.Sound.PlayEff(SOLVITIX.Sound.eType.FX_OCTOPUS_INK, false);
            }
        }

        ScoreManager.Instance.AddScoreObject(ScoreManager.Instance.IncreaseScore(_PopType), transform.position);
        // Object pops and clear shoots give score without skill gauge.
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
    /// Spawns the octopus prefab on the second effect layer and destroys it after one play of its
    /// current animation state.
    /// </summary>
    private void ShowOctopusEffect(Vector3 _vPosition)
    {
        GameObject objOctopus_ = Instantiate(objOctopusEffect, _vPosition, transform.rotation);
        objOctopus_.transform.SetParent(GlobalData.objGameUIBubbleEffect2.transform);
        objOctopus_.transform.localScale = Vector3.one;

        // The Animator sits on the child named cha_octo; if that child is missing, Find returns
        // null and this line throws.
        GameObject objPet_ = objOctopus_.transform.Find("cha_octo").gameObject;
        Animator objAnimator_ = objPet_.GetComponent<Animator>();
        objAnimator_.enabled = true;

        Destroy(objOctopus_, objAnimator_.GetCurrentAnimatorStateInfo(0).length);
    }
}
