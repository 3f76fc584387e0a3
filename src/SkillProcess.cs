/*
 * Turns a numeric skill code and a target grid cell into timed bubble pops and visual effects on a
 * staggered bubble grid. StartSkillProcess picks a starter. Each pattern walks the grid with a
 * pair of mutually recursive methods: a visitor sets a bubble's pop flag with a delay, and a
 * recursion step picks the next cells until a step counter passes the range. Combined patterns
 * chain one walk into another, such as a spear whose last cell starts a bomb. Visitors only
 * schedule pops through Bubble.SetPopFlag and request particles from ParticleManager, while the
 * registered instance spawns the prefabs that Init loads, using coroutines that wait, instantiate,
 * and destroy after the animator clip length. The static nSkillCount rises when a counted effect
 * starts and falls near its end, and InitInstance and Init must run before any skill starts
 * because the static starters reach effects through Instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using SOLVITIX;



public class SkillProcess : MonoBehaviour
{
    #region Member Variable

    /// <summary>
    /// Returns the instance registered by InitInstance; every static skill starter calls effects
    /// through it, so it must be set before StartSkillProcess runs.
    /// </summary>
    public static SkillProcess Instance { get { return s_Instance; } }

    /// <summary>
    /// Effect prefabs filled by Init; they stay null until then, and the effect coroutines pass
    /// them straight to Instantiate.
    /// </summary>
    GameObject objSkillRed = null;
    GameObject objSkillYellow = null;
    GameObject objSkillBlue = null;
    GameObject objSkillWhaleMove1 = null;
    GameObject objSkillWhaleMove2 = null;
    GameObject objSkillWhaleMove3 = null;
    GameObject objSkillWhaleScore = null;
    GameObject objSkillWhalePop = null;
    GameObject objItemUse00 = null;
    GameObject objItemUse01 = null;
    /// <summary>
    /// Shared count of counted effect animations still pending: SkillEffectCoroutine and
    /// SkillEffectCoroutineGreen add one before their delay, and SetSkillProcessCount removes one
    /// later. Being static, it is not cleared when an instance registers; ResetSkillCount or
    /// SetSkillCount does that.
    /// </summary>
    static int nSkillCount;

    /// <summary>
    /// Backing field for Instance, set only by the first InitInstance call.
    /// </summary>
    private static SkillProcess s_Instance = null;

    #endregion



    #region Member Method

    #region Ready

    // Function - Instance
    public static bool IsInstance() { return (s_Instance) ? true : false; }
    /// <summary>
    /// Keeps the first caller as the instance and destroys the whole game object of any later
    /// caller, so a second copy never replaces the registered one.
    /// </summary>
    public void InitInstance()
    {
        if (s_Instance == null)
        {
            // Initialize
            s_Instance = this;
        }
        else
        {
            // Destory
            Destroy(gameObject);
        }
    }

    // Initialize
    public void Init()
    {
        // Each path is loaded once here; Resources.Load returns null for a path it cannot find,
        // and the cast keeps that null until the effect is instantiated.
        objSkillRed = Resources.Load("Prefabs/Character_new/skill_puffer", typeof(GameObject)) as GameObject;
        objSkillYellow = Resources.Load("Prefabs/Character_new/skill_dolphin_move_new", typeof(GameObject)) as GameObject;
        objSkillBlue = Resources.Load("Prefabs/Character_new/skill_squid_move", typeof(GameObject)) as GameObject;
        objSkillWhaleMove1 = Resources.Load("Prefabs/Character_new/skill_whale_back", typeof(GameObject)) as GameObject;
        objSkillWhaleMove2 = Resources.Load("Prefabs/Character_new/skill_whale_front", typeof(GameObject)) as GameObject;
        objSkillWhaleMove3 = Resources.Load("Prefabs/Ingame/ef_whale_wave", typeof(GameObject)) as GameObject;
        objSkillWhaleScore = Resources.Load("Prefabs/Ingame/ef_whale_score", typeof(GameObject)) as GameObject;
        objSkillWhalePop = Resources.Load("Prefabs/Ingame_new/ef_item_use_02", typeof(GameObject)) as GameObject;
        objItemUse00 = Resources.Load("Prefabs/Ingame_new/ef_item_use_00", typeof(GameObject)) as GameObject;
        objItemUse01 = Resources.Load("Prefabs/Ingame_new/ef_item_use_01", typeof(GameObject)) as GameObject;
    }

    #endregion



    #region Function

    // Function - Process
    public static void StartSkillProcess(int _nSkillCode, int _nRow, int _nCol)
    {
        // Codes not listed fall through with no effect.
        switch (_nSkillCode)
        {
            // Red
            case 11000:
                StartSkill11000(_nRow, _nCol);
                break;
            // Yellow
            case 10100:
                StartSkill10100(_nRow, _nCol);
                break;
            // Whale
            case 10010:
                // Code 10010 is accepted but starts nothing here.
                break;
            // Blue
            case 10001:
                StartSkill10001(_nRow, _nCol);
                break;
            // From here, a code with its fourth digit set runs the same starter as the code with
            // that digit cleared, e.g. 11010 runs StartSkill11000 and 10111 runs StartSkill10101.
            case 11010:
                StartSkill11000(_nRow, _nCol);
                break;
            case 10110:
                StartSkill10100(_nRow, _nCol);
                break;
            case 10011:
                StartSkill10001(_nRow, _nCol);
                break;
            case 11100:
                StartSkill11100(_nRow, _nCol);
                break;
            case 11001:
                StartSkill11001(_nRow, _nCol);
                break;
            case 10101:
                StartSkill10101(_nRow, _nCol);
                break;
            case 11101:
                StartSkill11101(_nRow, _nCol);
                break;
            case 11110:
                StartSkill11100(_nRow, _nCol);
                break;
            case 11011:
                StartSkill11001(_nRow, _nCol);
                break;
            case 10111:
                StartSkill10101(_nRow, _nCol);
                break;
            // Only the all-ones code runs the whale sweep.
            case 11111:
                StartSkill11111(_nRow, _nCol);
                break;
        }
    }

    /// <summary>
    /// Clears the counter; effects still running release their count afterwards, so clearing
    /// mid-effect can leave the value below zero.
    /// </summary>
    public void ResetSkillCount()
    {
        nSkillCount = 0;
    }

    public int GetSkillCount()
    {
        return nSkillCount;
    }

    /// <summary>
    /// Overwrites the counter; SetSkillProcessCount uses it to decrement through Instance.
    /// </summary>
    public void SetSkillCount(int _nCount)
    {
        nSkillCount = _nCount;
    }

    /// <summary>
    /// Waits about the effect's length, then releases one count. Lengths over 0.5 s are shortened
    /// by 0.5 s, so the count drops before the animation ends: 1.2 s waits 0.7 s, while 0.4 s waits
    /// the full 0.4 s.
    /// </summary>
    IEnumerator SetSkillProcessCount(float _fDelay)
    {
        if (_fDelay > 0.5f)
        {
            _fDelay -= 0.5f;
        }
        yield return new WaitForSeconds(_fDelay);
        Instance.SetSkillCount(Instance.GetSkillCount() - 1);
    }

    /// <summary>
    /// Plays any prefab at a world position after a delay and counts it in nSkillCount.
    /// </summary>
    public void SkillEffect(Vector3 _vPosition, GameObject _objSkillEffect, Transform _TransformParent, float _fDelay)
    {
        StartCoroutine(SkillEffectCoroutine(_vPosition, _objSkillEffect, _TransformParent, _fDelay));
    }

    /// <summary>
    /// Plays the whale pop prefab once after the delay without touching the counter.
    /// </summary>
    public void SkillEffectWhale(Vector3 _vPosition, Transform _TransformParent, float _fDelay = 0f)
    {
        StartCoroutine(SkillEffectCoroutine2(_vPosition, objSkillWhalePop, _TransformParent, _fDelay));
    }

    /// <summary>
    /// Schedules the whole whale sequence from one call: both whale sprites start 0.3 s after the
    /// delay, and the score popup and particle salute start 3.7 s after it, while the sprites are
    /// still crossing.
    /// </summary>
    public void SkillEffectWhaleMove(int _nScore, float _fDelay)
    {
        // Local coordinates inside each parent; the sprites travel horizontally from x = -1000 to
        // x = 1000 at y = 200.
        Vector3 vStart_ = new Vector3(-1000, 200, 0);
        Vector3 vEnd_ = new Vector3(1000, 200, 0);

        // The back sprite goes under a scene object found by the name "-Map_Background" on every
        // call, so that object must exist and be active for GameObject.Find to return it.
        StartCoroutine(WhaleSkillEffentRoutine(vStart_, vEnd_, objSkillWhaleMove1, GameObject.Find("-Map_Background").transform, _fDelay + 0.3f));
        // The front sprite goes under the UI skill-effect layer, so the two copies move in step on
        // different layers.
        StartCoroutine(WhaleSkillEffentRoutine(vStart_, vEnd_, objSkillWhaleMove2, GlobalData.objGameUISkillEffect.transform, _fDelay + 0.3f));
        StartCoroutine(SkillWhaleScore(_nScore, _fDelay + 3.7f));
        StartCoroutine(SkillWhaleParticle(_fDelay + 3.7f));
    }

    /// <summary>
    /// Moves a spawned sprite linearly from start to end over about five seconds: t grows by
    /// deltaTime * 0.2 per frame, reaching 1 after 1 / 0.2 = 5 s of frame time, and the object is
    /// destroyed once t reaches 1.
    /// </summary>
    IEnumerator WhaleSkillEffentRoutine(Vector3 _vStartPos, Vector3 _vEndPos, GameObject _objSkillEffect, Transform _TransformParent, float _fDelay)
    {
        yield return new WaitForSeconds(_fDelay);
        GameObject objSkill_ = (GameObject)Instantiate(_objSkillEffect, _TransformParent);
        // Scale is fixed at 1.5 whatever the prefab's own scale.
        objSkill_.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        objSkill_.transform.SetParent(_TransformParent);
        objSkill_.transform.localPosition = _vStartPos;

        float fTime_ = 0.0f;
        while (fTime_ < 1.0f)
        {
            fTime_ += Time.deltaTime * 0.2f;
            // Vector3.Lerp clamps t to 1, so the last frame lands on the end point even when t
            // overshoots.
            objSkill_.transform.localPosition = Vector3.Lerp(_vStartPos, _vEndPos, fTime_);
            yield return null;
        }
        Destroy(objSkill_.gameObject);
    }

    /// <summary>
    /// Item-use effects share SkillEffectCoroutine2, so they are not counted in nSkillCount.
    /// </summary>
    public void ItemUseEffect00(Vector3 _vPosition, Transform _TransformParent, float _fDelay = 0f)
    {
        StartCoroutine(SkillEffectCoroutine2(_vPosition, objItemUse00, _TransformParent, _fDelay));
    }

    public void ItemUseEffect01(Vector3 _vPosition, Transform _TransformParent, float _fDelay = 0f)
    {
        StartCoroutine(SkillEffectCoroutine2(_vPosition, objItemUse01, _TransformParent, _fDelay));
    }

    /// <summary>
    /// Plays the per-colour effect for a grid cell. Red, Yellow and Blue spawn their prefab at the
    /// cell's world position under the UI skill-effect layer and play the matching sound after the
    /// same delay. Green asks ParticleManager for its light at once, ignoring the delay and the
    /// counter. Other colours do nothing.
    /// </summary>
    public void SkillEffect(int _nRow, int _nCol, SkillManager.SkillColor _Color, float _fDelay)
    {
        Vector3 vPosition;
        int nIndex;

        vPosition = Vector3.zero;
        // Row-major index into BubbleManager.listBoxGrid: with nMaxCol = 10, row 3, column 4 gives
        // 3 * 10 + 4 = 34. Every grid visitor below uses the same formula.
        nIndex = (_nRow * BubbleManager.nMaxCol) + _nCol;

        if (_Color == SkillManager.SkillColor.Red)
        {
            vPosition = BubbleManager.listBoxGrid[nIndex].transform.position;
            StartCoroutine(SkillEffectCoroutine(vPosition, objSkillRed, GlobalData.objGameUISkillEffect.transform, _fDelay));
            StartCoroutine(SkillSoundCoroutine(SOLVITIX.Sound.eType.FX_RED_SKILL, _fDelay));
        }
        else if (_Color == SkillManager.SkillColor.Yellow)
        {
            vPosition = BubbleManager.listBoxGrid[nIndex].transform.position;
            StartCoroutine(SkillEffectCoroutine(vPosition, objSkillYellow, GlobalData.objGameUISkillEffect.transform, _fDelay));
            StartCoroutine(SkillSoundCoroutine(SOLVITIX.Sound.eType.FX_YELLOW_SKILL, _fDelay));
        }
        else if (_Color == SkillManager.SkillColor.Blue)
        {
            vPosition = BubbleManager.listBoxGrid[nIndex].transform.position;
            StartCoroutine(SkillEffectCoroutine(vPosition, objSkillBlue, GlobalData.objGameUISkillEffect.transform, _fDelay));
            StartCoroutine(SkillSoundCoroutine(SOLVITIX.Sound.eType.FX_BLUE_SKILL, _fDelay));
        }
        else if (_Color == SkillManager.SkillColor.Green)
        {
            ParticleManager.Instance.ParticleSkillGreenLight();
        }
    }

    /// <summary>
    /// Counted effect: the count rises before the delay, so a pending effect counts as active while
    /// it waits, not only while it plays.
    /// </summary>
    IEnumerator SkillEffectCoroutine(Vector3 _vPosition, GameObject _objSkillEffect, Transform _TransformParent, float _fDelay)
    {
        nSkillCount++;
        yield return new WaitForSeconds(_fDelay);
        // Instantiate already parents the copy; the world position is set afterwards so the copy
        // sits on the given point whatever the parent's transform.
        GameObject objSkill_ = (GameObject)Instantiate(_objSkillEffect, _TransformParent);
        objSkill_.transform.localScale = Vector3.one;
        objSkill_.transform.SetParent(_TransformParent);
        objSkill_.transform.position = _vPosition;

        // Needs an Animator on the prefab. The layer-0 clip length is read right after enabling it
        // and drives both the destroy time and the counter release.
        Animator objAnimator_ = objSkill_.GetComponent<Animator>();
        objAnimator_.enabled = true;
        // The object lives for the full clip length, while SetSkillProcessCount releases the count
        // up to 0.5 s earlier.
        Destroy(objSkill_.gameObject, objAnimator_.GetCurrentAnimatorStateInfo(0).length);
        StartCoroutine(SetSkillProcessCount(objAnimator_.GetCurrentAnimatorStateInfo(0).length));
    }

    /// <summary>
    /// Plays a one-shot sound after the delay so it lines up with an effect started with the same
    /// delay.
    /// </summary>
    IEnumerator SkillSoundCoroutine(SOLVITIX.Sound.eType _Type, float _fDelay)
    {
        yield return new WaitForSeconds(_fDelay);
        SOLVITIX.Sound.PlayEff(_Type, false);
    }

    /// <summary>
    /// Variant of SkillEffectCoroutine that places by local position and trims 0.2 s from the clip
    /// length for both destroy and release: a 1.0 s clip is destroyed at 0.8 s, and the count drops
    /// after 0.8 - 0.5 = 0.3 s.
    /// </summary>
    IEnumerator SkillEffectCoroutineGreen(Vector3 _vLocalPosition, GameObject _objSkillEffect, Transform _TransformParent, float _fDelay)
    {
        nSkillCount++;
        yield return new WaitForSeconds(_fDelay);
        GameObject objSkill_ = (GameObject)Instantiate(_objSkillEffect, _TransformParent);
        objSkill_.transform.localScale = Vector3.one;
        objSkill_.transform.SetParent(_TransformParent);
        objSkill_.transform.localPosition = _vLocalPosition;

        Animator objAnimator_ = objSkill_.GetComponent<Animator>();
        objAnimator_.enabled = true;
        Destroy(objSkill_.gameObject, objAnimator_.GetCurrentAnimatorStateInfo(0).length - 0.2f);
        StartCoroutine(SetSkillProcessCount(objAnimator_.GetCurrentAnimatorStateInfo(0).length - 0.2f));
    }

    /// <summary>
    /// Same spawn-and-destroy as SkillEffectCoroutine but never touches nSkillCount, so
    /// GetSkillCount does not reflect these effects.
    /// </summary>
    IEnumerator SkillEffectCoroutine2(Vector3 _vPosition, GameObject _objSkillEffect, Transform _TransformParent, float _fDelay)
    {
        yield return new WaitForSeconds(_fDelay);
        GameObject objSkill_ = (GameObject)Instantiate(_objSkillEffect, _TransformParent);
        objSkill_.transform.localScale = Vector3.one;
        objSkill_.transform.SetParent(_TransformParent);
        objSkill_.transform.position = _vPosition;

        Animator objAnimator_ = objSkill_.GetComponent<Animator>();
        objAnimator_.enabled = true;
        Destroy(objSkill_.gameObject, objAnimator_.GetCurrentAnimatorStateInfo(0).length);
    }

    /// <summary>
    /// Shows the whale score popup. The passed score is written to Text_Score1 and the bonus to
    /// Text_Score3, but only GlobalData.nWhaleBonusScore is added to the score here.
    /// </summary>
    IEnumerator SkillWhaleScore(int _nScore, float _fDelay)
    {
        yield return new WaitForSeconds(_fDelay);

        GameObject objSkill_ = (GameObject)Instantiate(objSkillWhaleScore, GlobalData.objGameUIScoreEffect.transform);
        objSkill_.transform.localScale = Vector3.one;

        Animator objAnimator_ = objSkill_.GetComponent<Animator>();
        objAnimator_.enabled = true;

        // Child names must match the prefab hierarchy; if a child is missing, Transform.Find
        // returns null and the chained call fails.
        GameObject objTextParent_ = objSkill_.transform.Find("Text_WhaleScore").gameObject;
        objTextParent_.transform.Find("Text_Score1").GetComponent<Text>().text = "" + _nScore;
        objTextParent_.transform.Find("Text_Score3").GetComponent<Text>().text = "+" + GlobalData.nWhaleBonusScore + " ";

        ScoreManager.Instance.IncreaseScore(GlobalData.nWhaleBonusScore);

        Destroy(objSkill_.gameObject, objAnimator_.GetCurrentAnimatorStateInfo(0).length);
    }

    /// <summary>
    /// Fires eight bursts 0.2 s apart, each with a sound and a ready particle; with the wait after
    /// the last burst, the loop takes about 1.6 s.
    /// </summary>
    IEnumerator SkillWhaleParticle(float _fDelay)
    {
        yield return new WaitForSeconds(_fDelay);
        float fRangeX = 2.0f, fRangeY = 2.0f, fOffestY = 1.5f, fTime = 0.2f;
        for (int i = 0; i < 8; ++i)
        {
            SOLVITIX.Sound.PlayEff(SOLVITIX.Sound.eType.FX_BUBBLE_SALUTE, false);
            // The integer Random.Range excludes its top value, so the colour cast covers
            // SkillColor values 0 to 3. The float ranges include both ends, giving x in [-2, 2], y
            // in [-0.5, 3.5] after the 1.5 offset, and a fixed z of -5.
            ParticleManager.Instance.ParticleSkillReady((SkillManager.SkillColor)Random.Range(0, 4), new Vector3(Random.Range(-fRangeX, fRangeX), Random.Range(-fRangeY, fRangeY) + fOffestY, -5.0f));
            yield return new WaitForSeconds(fTime);
        }
    }

    #endregion


    #region Skill Function

    // Spear
    static void StartSkill10001(int _nRow, int _nCol)
    {
        // Spear: pops a zig-zag line upward from the target, up to nSkillRangeMarlin steps long,
        // starting at 0 s with 0.1 s between cells. The blue sprite and slash play at time 0.
        SkillSpear_10001(_nRow, _nCol, GlobalData.nSkillRangeMarlin, 0, 0, 0.1f);
        Instance.SkillEffect(_nRow, _nCol, SkillManager.SkillColor.Blue, 0);
        ParticleManager.Instance.ParticleSkillBlueSlashStart(_nRow, _nCol, 0);
    }

    /// <summary>
    /// Visitor for one spear cell. The cell pops at _fTimeStart + _nCount * _fTimeGap, and its blue
    /// explosion follows 0.25 s later. Unlike the eel and bomb visitors, it does not compare with
    /// an existing pop time, so it always overwrites the timer. The recursion runs next with the
    /// count one higher, even when the cell is empty or cannot pop.
    /// </summary>
    static void SkillSpear_10001(int _nRow, int _nCol, int _nDepth, int _nCount, float _fTimeStart, float _fTimeGap)
    {
        // Guards the bottom edge of the grid; the upward walk never raises the row itself.
        if (_nRow >= BubbleManager.nMaxRow) return;

        int nIndex;
        nIndex = (_nRow * BubbleManager.nMaxCol) + _nCol;

        if (BubbleManager.listBoxGrid[nIndex].GetBubbleLink() != null)
        {
            Bubble myBubble = BubbleManager.listBoxGrid[nIndex].GetBubbleLink();

            // Only bubbles whose colour lies in [Blue, Green) or [RedHard, RandomBlock) of the
            // enum order can pop; each visitor below that pops cells repeats this test.
            if ((myBubble.GetColor() >= Bubble.BubbleColor.Blue && myBubble.GetColor() < Bubble.BubbleColor.Green) ||
                (myBubble.GetColor() >= Bubble.BubbleColor.RedHard && myBubble.GetColor() < Bubble.BubbleColor.RandomBlock))
            {
                // With start 0 and gap 0.1, the cell at count 3 pops at 0.3 s and its explosion
                // shows at 0.55 s.
                float fAnimationTime = _fTimeStart + (_nCount * _fTimeGap);
                myBubble.SetPopFlag(true, fAnimationTime);
                ParticleManager.Instance.ParticleSkillBlueExplosionStart(_nRow, _nCol, fAnimationTime + 0.25f);
            }
        }
        SkillSpearRecursion_10001(_nRow, _nCol, _nDepth, _nCount + 1, _fTimeStart, _fTimeGap);
    }

    /// <summary>
    /// Chooses the next spear cell, stopping at row 0 or once the count passes the depth, so depth
    /// d allows counts 0 to d, at most d + 1 cells. Even counts step to the upper-left neighbour
    /// and odd counts to the upper-right: an even row's upper neighbours are columns c - 1 and c,
    /// an odd row's c and c + 1. From (6, 3) the walk visits (5, 3), (4, 3), (3, 3); from (5, 3) it
    /// visits (4, 4), (3, 3), (2, 4).
    /// </summary>
    static void SkillSpearRecursion_10001(int _nRow, int _nCol, int _nDepth, int _nCount, float _fTimeStart, float _fTimeGap)
    {
        if (_nDepth < _nCount) return;
        if (_nRow == 0)
        {
            return;
        }

        if (_nRow % 2 == 0)
        {
            if (_nCount % 2 == 0)
            {
                SkillSpear_10001(_nRow - 1, _nCol - 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
            else
            {
                // On an even row's last column, the upper-right cell would be column nMaxCol - 1
                // of an odd row, past the nMaxCol - 2 limit those rows use. The walk instead jumps
                // two rows up, where an up-right and up-left pair would land, and adds one to the
                // count for the skipped step.
                if (_nCol == BubbleManager.nMaxCol - 1)
                {
                    SkillSpear_10001(_nRow - 2, _nCol, _nDepth, _nCount + 1, _fTimeStart, _fTimeGap);
                }
                else
                {
                    SkillSpear_10001(_nRow - 1, _nCol, _nDepth, _nCount, _fTimeStart, _fTimeGap);
                }
            }
        }
        else
        {
            if (_nCount % 2 == 0)
            {
                SkillSpear_10001(_nRow - 1, _nCol, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
            else
            {
                SkillSpear_10001(_nRow - 1, _nCol + 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
        }
    }


    // Eel
    static void StartSkill10100(int _nRow, int _nCol)
    {
        // Eel: two walks along the target's row, one leftward and one rightward, each up to
        // nSkillRangeEel steps, popping at 0.3 s plus 0.08 s per step. The yellow sprite and
        // lightning play at time 0.
        SkillEel_10100(_nRow, _nCol, true, GlobalData.nSkillRangeEel, 0, 0.3f, 0.08f);
        SkillEel_10100(_nRow, _nCol, false, GlobalData.nSkillRangeEel, 0, 0.3f, 0.08f);

        Instance.SkillEffect(_nRow, _nCol, SkillManager.SkillColor.Yellow, 0);
        ParticleManager.Instance.ParticleSkillYellowLightningStart(_nRow, _nCol, 0);
    }

    /// <summary>
    /// Visitor for one eel cell. An already flagged cell keeps its pop unless this time is earlier,
    /// so the target cell, reached at count 0 by both walks, pops and explodes only once, at 0.3 s.
    /// </summary>
    static void SkillEel_10100(int _nRow, int _nCol, bool _bLeft, int _nDepth, int _nCount, float _fTimeStart, float _fTimeGap)
    {
        if (_nRow >= BubbleManager.nMaxRow) return;

        int nIndex;
        nIndex = (_nRow * BubbleManager.nMaxCol) + _nCol;

        if (BubbleManager.listBoxGrid[nIndex].GetBubbleLink() != null)
        {
            Bubble myBubble = BubbleManager.listBoxGrid[nIndex].GetBubbleLink();

            if ((myBubble.GetColor() >= Bubble.BubbleColor.Blue && myBubble.GetColor() < Bubble.BubbleColor.Green) ||
                (myBubble.GetColor() >= Bubble.BubbleColor.RedHard && myBubble.GetColor() < Bubble.BubbleColor.RandomBlock))
            {
                // Three steps out, count 3 gives 0.3 + 3 * 0.08 = 0.54 s, and the explosion
                // follows 0.2 s later.
                float fAnimationTime = _fTimeStart + (_nCount * _fTimeGap);
                if (!myBubble.GetPopFlag() ||
                    fAnimationTime < myBubble.GetPopTimer())
                {
                    myBubble.SetPopFlag(true, fAnimationTime);
                    ParticleManager.Instance.ParticleSkillYellowExplosionStart(_nRow, _nCol, fAnimationTime + 0.2f);
                }
            }
        }
        SkillEelRecursion_10100(_nRow, _nCol, _bLeft, _nDepth, _nCount + 1, _fTimeStart, _fTimeGap);
    }

    /// <summary>
    /// Moves one column along the same row in the walk's direction. It stops at column 0 on the
    /// left, at nMaxCol - 1 on even rows or nMaxCol - 2 on odd rows on the right, or once the count
    /// passes the depth. Only one branch can fire for a given walk, so each walk is a straight
    /// line.
    /// </summary>
    static void SkillEelRecursion_10100(int _nRow, int _nCol, bool _bLeft, int _nDepth, int _nCount, float _fTimeStart, float _fTimeGap)
    {
        if (_nDepth < _nCount) return;

        if (_nRow % 2 == 0)
        {
            if (_nCol != 0 && _bLeft)
            {
                SkillEel_10100(_nRow, _nCol - 1, _bLeft, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }

            if (_nCol != BubbleManager.nMaxCol - 1 && !_bLeft)
            {
                SkillEel_10100(_nRow, _nCol + 1, _bLeft, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
        }
        else
        {
            if (_nCol != 0 && _bLeft)
            {
                SkillEel_10100(_nRow, _nCol - 1, _bLeft, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }

            if (_nCol != BubbleManager.nMaxCol - 2 && !_bLeft)
            {
                SkillEel_10100(_nRow, _nCol + 1, _bLeft, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
        }
    }

    // EelSpear
    static void StartSkill10101(int _nRow, int _nCol)
    {
        // EelSpear: the same two eel walks, but every other cell also launches a spear.
        SkillEel_10101(_nRow, _nCol, true, GlobalData.nSkillRangeEel, 0, 0.3f, 0.08f);
        SkillEel_10101(_nRow, _nCol, false, GlobalData.nSkillRangeEel, 0, 0.3f, 0.08f);

        Instance.SkillEffect(_nRow, _nCol, SkillManager.SkillColor.Yellow, 0);
        ParticleManager.Instance.ParticleSkillYellowLightningStart(_nRow, _nCol, 0);
    }

    /// <summary>
    /// Eel visitor as in SkillEel_10100. At even counts (0, 2, 4…) it also starts a spear of depth
    /// nSkillRangeMarlin2 and a blue slash, both timed from this cell's eel time. The launch sits
    /// outside the pop check, so it runs on empty cells too, and runs once per walk on the target
    /// cell.
    /// </summary>
    static void SkillEel_10101(int _nRow, int _nCol, bool _bLeft, int _nDepth, int _nCount, float _fTimeStart, float _fTimeGap)
    {
        if (_nRow >= BubbleManager.nMaxRow) return;

        int nIndex;
        nIndex = (_nRow * BubbleManager.nMaxCol) + _nCol;

        if (BubbleManager.listBoxGrid[nIndex].GetBubbleLink() != null)
        {
            Bubble myBubble = BubbleManager.listBoxGrid[nIndex].GetBubbleLink();

            if ((myBubble.GetColor() >= Bubble.BubbleColor.Blue && myBubble.GetColor() < Bubble.BubbleColor.Green) ||
                (myBubble.GetColor() >= Bubble.BubbleColor.RedHard && myBubble.GetColor() < Bubble.BubbleColor.RandomBlock))
            {
                float fAnimationTime = _fTimeStart + (_nCount * _fTimeGap);
                if (!myBubble.GetPopFlag() ||
                    fAnimationTime < myBubble.GetPopTimer())
                {
                    myBubble.SetPopFlag(true, fAnimationTime);
                    ParticleManager.Instance.ParticleSkillYellowExplosionStart(_nRow, _nCol, fAnimationTime + 0.2f);
                }
            }
        }

        if (_nCount % 2 == 0)
        {
            // At count 2, the spear starts at 0.3 + 2 * 0.08 = 0.46 s and advances 0.1 s per cell.
            SkillSpear_10101(_nRow, _nCol, GlobalData.nSkillRangeMarlin2, 0, _fTimeStart + (_nCount * _fTimeGap), 0.1f);
            ParticleManager.Instance.ParticleSkillBlueSlashStart(_nRow, _nCol, _fTimeStart + (_nCount * _fTimeGap));
        }

        SkillEelRecursion_10101(_nRow, _nCol, _bLeft, _nDepth, _nCount + 1, _fTimeStart, _fTimeGap);
    }

    /// <summary>
    /// Same row walk as SkillEelRecursion_10100, calling the 10101 visitor.
    /// </summary>
    static void SkillEelRecursion_10101(int _nRow, int _nCol, bool _bLeft, int _nDepth, int _nCount, float _fTimeStart, float _fTimeGap)
    {
        if (_nDepth < _nCount) return;

        if (_nRow % 2 == 0)
        {
            if (_nCol != 0 && _bLeft)
            {
                SkillEel_10101(_nRow, _nCol - 1, _bLeft, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }

            if (_nCol != BubbleManager.nMaxCol - 1 && !_bLeft)
            {
                SkillEel_10101(_nRow, _nCol + 1, _bLeft, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
        }
        else
        {
            if (_nCol != 0 && _bLeft)
            {
                SkillEel_10101(_nRow, _nCol - 1, _bLeft, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }

            if (_nCol != BubbleManager.nMaxCol - 2 && !_bLeft)
            {
                SkillEel_10101(_nRow, _nCol + 1, _bLeft, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
        }
    }

    /// <summary>
    /// Spear visitor for the combined skill. At count 0 it also plays the blue sprite at the
    /// spear's start time, because this pattern's starter plays only the yellow one.
    /// </summary>
    static void SkillSpear_10101(int _nRow, int _nCol, int _nDepth, int _nCount, float _fTimeStart, float _fTimeGap)
    {
        if (_nRow >= BubbleManager.nMaxRow) return;
        if (_nCount == 0)
        {
            Instance.SkillEffect(_nRow, _nCol, SkillManager.SkillColor.Blue, _fTimeStart);
        }

        int nIndex;
        nIndex = (_nRow * BubbleManager.nMaxCol) + _nCol;

        if (BubbleManager.listBoxGrid[nIndex].GetBubbleLink() != null)
        {
            Bubble myBubble = BubbleManager.listBoxGrid[nIndex].GetBubbleLink();

            if ((myBubble.GetColor() >= Bubble.BubbleColor.Blue && myBubble.GetColor() < Bubble.BubbleColor.Green) ||
                (myBubble.GetColor() >= Bubble.BubbleColor.RedHard && myBubble.GetColor() < Bubble.BubbleColor.RandomBlock))
            {
                float fAnimationTime = _fTimeStart + (_nCount * _fTimeGap);
                myBubble.SetPopFlag(true, fAnimationTime);
                ParticleManager.Instance.ParticleSkillBlueExplosionStart(_nRow, _nCol, fAnimationTime + 0.25f);
            }
        }
        SkillSpearRecursion_10101(_nRow, _nCol, _nDepth, _nCount + 1, _fTimeStart, _fTimeGap);
    }

    /// <summary>
    /// Same upward zig-zag and last-column two-row jump as SkillSpearRecursion_10001.
    /// </summary>
    static void SkillSpearRecursion_10101(int _nRow, int _nCol, int _nDepth, int _nCount, float _fTimeStart, float _fTimeGap)
    {
        if (_nDepth < _nCount) return;
        if (_nRow == 0)
        {
            return;
        }

        if (_nRow % 2 == 0)
        {
            if (_nCount % 2 == 0)
            {
                SkillSpear_10101(_nRow - 1, _nCol - 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
            else
            {
                if (_nCol == BubbleManager.nMaxCol - 1)
                {
                    SkillSpear_10101(_nRow - 2, _nCol, _nDepth, _nCount + 1, _fTimeStart, _fTimeGap);
                }
                else
                {
                    SkillSpear_10101(_nRow - 1, _nCol, _nDepth, _nCount, _fTimeStart, _fTimeGap);
                }
            }
        }
        else
        {
            if (_nCount % 2 == 0)
            {
                SkillSpear_10101(_nRow - 1, _nCol, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
            else
            {
                SkillSpear_10101(_nRow - 1, _nCol + 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
        }
    }


    // Bomb
    static void StartSkill11000(int _nRow, int _nCol)
    {
        // Bomb: pops every cell within nSkillRangeBomb neighbour steps of the target, at 1.3 s
        // plus 0.1 s per step. The red sprite starts at 0 and the red explosion particle at 1.5 s,
        // so the centre pops 0.2 s before its explosion shows.
        SkillBomb_11000(_nRow, _nCol, GlobalData.nSkillRangeBomb, 0, 1.3f, 0.1f);
        Instance.SkillEffect(_nRow, _nCol, SkillManager.SkillColor.Red, 0);
        ParticleManager.Instance.ParticleSkillRedExplosionStart(_nRow, _nCol, 1.5f);
    }

    /// <summary>
    /// Visitor for one bomb cell; when several paths reach a cell, the earliest time is kept. A
    /// cell two steps out pops at 1.3 + 2 * 0.1 = 1.5 s. No explosion particle is requested per
    /// cell, only the starter's single one.
    /// </summary>
    static void SkillBomb_11000(int _nRow, int _nCol, int _nDepth, int _nCount, float _fTimeStart, float _fTimeGap)
    {
        if (_nRow >= BubbleManager.nMaxRow) return;

        int nIndex;
        nIndex = (_nRow * BubbleManager.nMaxCol) + _nCol;

        if (BubbleManager.listBoxGrid[nIndex].GetBubbleLink() != null)
        {
            Bubble myBubble = BubbleManager.listBoxGrid[nIndex].GetBubbleLink();

            if ((myBubble.GetColor() >= Bubble.BubbleColor.Blue && myBubble.GetColor() < Bubble.BubbleColor.Green) ||
                (myBubble.GetColor() >= Bubble.BubbleColor.RedHard && myBubble.GetColor() < Bubble.BubbleColor.RandomBlock))
            {
                float fAnimationTime = _fTimeStart + (_nCount * _fTimeGap);
                if (!myBubble.GetPopFlag() ||
                    fAnimationTime < myBubble.GetPopTimer())
                {
                    myBubble.SetPopFlag(true, _fTimeStart + (_nCount * _fTimeGap));
                }
            }
        }
        SkillBombRecursion_11000(_nRow, _nCol, _nDepth, _nCount + 1, _fTimeStart, _fTimeGap);
    }

    /// <summary>
    /// Visits the cell's six neighbours without tracking visited cells. Every path up to the depth
    /// is walked, and each cell ends with the time of its fewest steps, so the number of calls
    /// grows about sixfold per depth level. Even rows reach columns c - 1 and c in the rows above
    /// and below, odd rows c and c + 1. Side neighbours obey the same column edges as the eel walk.
    /// </summary>
    static void SkillBombRecursion_11000(int _nRow, int _nCol, int _nDepth, int _nCount, float _fTimeStart, float _fTimeGap)
    {
        if (_nDepth < _nCount) return;

        if (_nRow % 2 == 0)
        {
            // Row 0 has no row above; odd rows need no such check because their row - 1 is at
            // least 0, and the visitor's row guard covers the bottom.
            if (_nRow != 0)
            {
                if (_nCol != 0)
                {
                    SkillBomb_11000(_nRow - 1, _nCol - 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
                }
                if (_nCol != BubbleManager.nMaxCol - 1)
                {
                    SkillBomb_11000(_nRow - 1, _nCol, _nDepth, _nCount, _fTimeStart, _fTimeGap);
                }
            }

            if (_nCol != 0)
            {
                SkillBomb_11000(_nRow, _nCol - 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
                SkillBomb_11000(_nRow + 1, _nCol - 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
            if (_nCol != BubbleManager.nMaxCol - 1)
            {
                SkillBomb_11000(_nRow, _nCol + 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
                SkillBomb_11000(_nRow + 1, _nCol, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
        }
        else
        {
            if (_nCol != 0)
            {
                SkillBomb_11000(_nRow, _nCol - 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
            if (_nCol != BubbleManager.nMaxCol - 2)
            {
                SkillBomb_11000(_nRow, _nCol + 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }

            SkillBomb_11000(_nRow - 1, _nCol, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            SkillBomb_11000(_nRow + 1, _nCol, _nDepth, _nCount, _fTimeStart, _fTimeGap);

            SkillBomb_11000(_nRow - 1, _nCol + 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            SkillBomb_11000(_nRow + 1, _nCol + 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
        }
    }


    // SpearBomb
    static void StartSkill11001(int _nRow, int _nCol)
    {
        // SpearBomb: a spear of depth nSkillRangeMarlin2 from the target whose final cell sets off
        // a bomb.
        SkillSpear_11001(_nRow, _nCol, GlobalData.nSkillRangeMarlin2, 0, 0, 0.1f);
        Instance.SkillEffect(_nRow, _nCol, SkillManager.SkillColor.Blue, 0);
        ParticleManager.Instance.ParticleSkillBlueSlashStart(_nRow, _nCol, 0);
    }

    static void SkillSpear_11001(int _nRow, int _nCol, int _nDepth, int _nCount, float _fTimeStart, float _fTimeGap)
    {
        if (_nRow >= BubbleManager.nMaxRow) return;

        int nIndex;
        nIndex = (_nRow * BubbleManager.nMaxCol) + _nCol;

        if (BubbleManager.listBoxGrid[nIndex].GetBubbleLink() != null)
        {
            Bubble myBubble = BubbleManager.listBoxGrid[nIndex].GetBubbleLink();

            if ((myBubble.GetColor() >= Bubble.BubbleColor.Blue && myBubble.GetColor() < Bubble.BubbleColor.Green) ||
                (myBubble.GetColor() >= Bubble.BubbleColor.RedHard && myBubble.GetColor() < Bubble.BubbleColor.RandomBlock))
            {
                float fAnimationTime = _fTimeStart + (_nCount * _fTimeGap);
                myBubble.SetPopFlag(true, fAnimationTime);
                ParticleManager.Instance.ParticleSkillBlueExplosionStart(_nRow, _nCol, fAnimationTime + 0.25f);
            }
        }
        SkillSpearRecursion_11001(_nRow, _nCol, _nDepth, _nCount + 1, _fTimeStart, _fTimeGap);
    }

    /// <summary>
    /// Ends the spear at the depth or at row 0 and starts a bomb on the current cell instead of
    /// just returning. With depth 4, the count 5 check ends the walk: the bomb's pops start at 5 *
    /// 0.1 + 1.3 = 1.8 s, the red sprite plays at 0.5 s and the red explosion at 2.0 s.
    /// </summary>
    static void SkillSpearRecursion_11001(int _nRow, int _nCol, int _nDepth, int _nCount, float _fTimeStart, float _fTimeGap)
    {
        if (_nDepth < _nCount || _nRow == 0)
        {
            SkillBomb_11001(_nRow, _nCol, GlobalData.nSkillRangeBomb, 0, _fTimeStart + (_fTimeGap * _nCount) + 1.3f, 0.1f);
            Instance.SkillEffect(_nRow, _nCol, SkillManager.SkillColor.Red, _fTimeStart + (_nCount * _fTimeGap));
            ParticleManager.Instance.ParticleSkillRedExplosionStart(_nRow, _nCol, _fTimeStart + (_fTimeGap * _nCount) + 1.5f);
            return;
        }

        // Past the end check, the walk matches SkillSpearRecursion_10001.
        if (_nRow % 2 == 0)
        {
            if (_nCount % 2 == 0)
            {
                SkillSpear_11001(_nRow - 1, _nCol - 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
            else
            {
                if (_nCol == BubbleManager.nMaxCol - 1)
                {
                    SkillSpear_11001(_nRow - 2, _nCol, _nDepth, _nCount + 1, _fTimeStart, _fTimeGap);
                }
                else
                {
                    SkillSpear_11001(_nRow - 1, _nCol, _nDepth, _nCount, _fTimeStart, _fTimeGap);
                }
            }
        }
        else
        {
            if (_nCount % 2 == 0)
            {
                SkillSpear_11001(_nRow - 1, _nCol, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
            else
            {
                SkillSpear_11001(_nRow - 1, _nCol + 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
        }
    }

    /// <summary>
    /// Bomb visitor and recursion with the same rules and timing as SkillBomb_11000 and
    /// SkillBombRecursion_11000.
    /// </summary>
    static void SkillBomb_11001(int _nRow, int _nCol, int _nDepth, int _nCount, float _fTimeStart, float _fTimeGap)
    {
        if (_nRow >= BubbleManager.nMaxRow) return;

        int nIndex;
        nIndex = (_nRow * BubbleManager.nMaxCol) + _nCol;

        if (BubbleManager.listBoxGrid[nIndex].GetBubbleLink() != null)
        {
            Bubble myBubble = BubbleManager.listBoxGrid[nIndex].GetBubbleLink();

            if ((myBubble.GetColor() >= Bubble.BubbleColor.Blue && myBubble.GetColor() < Bubble.BubbleColor.Green) ||
                (myBubble.GetColor() >= Bubble.BubbleColor.RedHard && myBubble.GetColor() < Bubble.BubbleColor.RandomBlock))
            {
                float fAnimationTime = _fTimeStart + (_nCount * _fTimeGap);
                if (!myBubble.GetPopFlag() ||
                    fAnimationTime < myBubble.GetPopTimer())
                {
                    myBubble.SetPopFlag(true, _fTimeStart + (_nCount * _fTimeGap));
                }
            }
        }
        SkillBombRecursion_11001(_nRow, _nCol, _nDepth, _nCount + 1, _fTimeStart, _fTimeGap);
    }

    static void SkillBombRecursion_11001(int _nRow, int _nCol, int _nDepth, int _nCount, float _fTimeStart, float _fTimeGap)
    {
        if (_nDepth < _nCount) return;

        if (_nRow % 2 == 0)
        {
            if (_nRow != 0)
            {
                if (_nCol != 0)
                {
                    SkillBomb_11001(_nRow - 1, _nCol - 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
                }
                if (_nCol != BubbleManager.nMaxCol - 1)
                {
                    SkillBomb_11001(_nRow - 1, _nCol, _nDepth, _nCount, _fTimeStart, _fTimeGap);
                }
            }

            if (_nCol != 0)
            {
                SkillBomb_11001(_nRow, _nCol - 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
                SkillBomb_11001(_nRow + 1, _nCol - 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
            if (_nCol != BubbleManager.nMaxCol - 1)
            {
                SkillBomb_11001(_nRow, _nCol + 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
                SkillBomb_11001(_nRow + 1, _nCol, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
        }
        else
        {
            if (_nCol != 0)
            {
                SkillBomb_11001(_nRow, _nCol - 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
            if (_nCol != BubbleManager.nMaxCol - 2)
            {
                SkillBomb_11001(_nRow, _nCol + 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }

            SkillBomb_11001(_nRow - 1, _nCol, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            SkillBomb_11001(_nRow + 1, _nCol, _nDepth, _nCount, _fTimeStart, _fTimeGap);

            SkillBomb_11001(_nRow - 1, _nCol + 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            SkillBomb_11001(_nRow + 1, _nCol + 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
        }
    }


    // EelBomb
    static void StartSkill11100(int _nRow, int _nCol)
    {
        // EelBomb: two eel walks from the target that pop nothing themselves but drop a bomb on
        // every other cell.
        SkillEel_11100(_nRow, _nCol, true, GlobalData.nSkillRangeEel, 0, 0.3f, 0.08f);
        SkillEel_11100(_nRow, _nCol, false, GlobalData.nSkillRangeEel, 0, 0.3f, 0.08f);

        Instance.SkillEffect(_nRow, _nCol, SkillManager.SkillColor.Yellow, 0);
        ParticleManager.Instance.ParticleSkillYellowLightningStart(_nRow, _nCol, 0);
    }

    /// <summary>
    /// No colour check: at even counts it starts a bomb of depth nSkillRangeBomb here whether or
    /// not a bubble is present. The bomb at count 2 pops its centre at 0.3 + 2 * 0.08 + 1.3 = 1.76
    /// s, after a red sprite at 0.46 s, and its explosion shows at 1.96 s. Both walks bomb the
    /// target cell: its pop times stay the same under the earliest-time rule, but its sprite and
    /// explosion are requested twice.
    /// </summary>
    static void SkillEel_11100(int _nRow, int _nCol, bool _bLeft, int _nDepth, int _nCount, float _fTimeStart, float _fTimeGap)
    {
        if (_nRow >= BubbleManager.nMaxRow) return;

        if (_nCount % 2 == 0)
        {
            SkillBomb_11100(_nRow, _nCol, GlobalData.nSkillRangeBomb, 0, _fTimeStart + (_fTimeGap * _nCount) + 1.3f, 0.1f);
            Instance.SkillEffect(_nRow, _nCol, SkillManager.SkillColor.Red, _fTimeStart + (_nCount * _fTimeGap));
            ParticleManager.Instance.ParticleSkillRedExplosionStart(_nRow, _nCol, _fTimeStart + (_fTimeGap * _nCount) + 1.5f);
        }

        SkillEelRecursion_11100(_nRow, _nCol, _bLeft, _nDepth, _nCount + 1, _fTimeStart, _fTimeGap);
    }

    /// <summary>
    /// Same row walk as SkillEelRecursion_10100, calling the 11100 visitor.
    /// </summary>
    static void SkillEelRecursion_11100(int _nRow, int _nCol, bool _bLeft, int _nDepth, int _nCount, float _fTimeStart, float _fTimeGap)
    {
        if (_nDepth < _nCount) return;

        if (_nRow % 2 == 0)
        {
            if (_nCol != 0 && _bLeft)
            {
                SkillEel_11100(_nRow, _nCol - 1, _bLeft, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }

            if (_nCol != BubbleManager.nMaxCol - 1 && !_bLeft)
            {
                SkillEel_11100(_nRow, _nCol + 1, _bLeft, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
        }
        else
        {
            if (_nCol != 0 && _bLeft)
            {
                SkillEel_11100(_nRow, _nCol - 1, _bLeft, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }

            if (_nCol != BubbleManager.nMaxCol - 2 && !_bLeft)
            {
                SkillEel_11100(_nRow, _nCol + 1, _bLeft, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
        }
    }

    /// <summary>
    /// Bomb visitor and recursion with the SkillBomb_11000 rules.
    /// </summary>
    static void SkillBomb_11100(int _nRow, int _nCol, int _nDepth, int _nCount, float _fTimeStart, float _fTimeGap)
    {
        if (_nRow >= BubbleManager.nMaxRow) return;

        int nIndex;
        nIndex = (_nRow * BubbleManager.nMaxCol) + _nCol;

        if (BubbleManager.listBoxGrid[nIndex].GetBubbleLink() != null)
        {
            Bubble myBubble = BubbleManager.listBoxGrid[nIndex].GetBubbleLink();

            if ((myBubble.GetColor() >= Bubble.BubbleColor.Blue && myBubble.GetColor() < Bubble.BubbleColor.Green) ||
                (myBubble.GetColor() >= Bubble.BubbleColor.RedHard && myBubble.GetColor() < Bubble.BubbleColor.RandomBlock))
            {
                float fAnimationTime = _fTimeStart + (_nCount * _fTimeGap);
                if (!myBubble.GetPopFlag() ||
                    fAnimationTime < myBubble.GetPopTimer())
                {
                    myBubble.SetPopFlag(true, fAnimationTime);
                }
            }
        }
        SkillBombRecursion_11100(_nRow, _nCol, _nDepth, _nCount + 1, _fTimeStart, _fTimeGap);
    }

    static void SkillBombRecursion_11100(int _nRow, int _nCol, int _nDepth, int _nCount, float _fTimeStart, float _fTimeGap)
    {
        if (_nDepth < _nCount) return;

        if (_nRow % 2 == 0)
        {
            if (_nRow != 0)
            {
                if (_nCol != 0)
                {
                    SkillBomb_11100(_nRow - 1, _nCol - 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
                }
                if (_nCol != BubbleManager.nMaxCol - 1)
                {
                    SkillBomb_11100(_nRow - 1, _nCol, _nDepth, _nCount, _fTimeStart, _fTimeGap);
                }
            }

            if (_nCol != 0)
            {
                SkillBomb_11100(_nRow, _nCol - 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
                SkillBomb_11100(_nRow + 1, _nCol - 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
            if (_nCol != BubbleManager.nMaxCol - 1)
            {
                SkillBomb_11100(_nRow, _nCol + 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
                SkillBomb_11100(_nRow + 1, _nCol, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
        }
        else
        {
            if (_nCol != 0)
            {
                SkillBomb_11100(_nRow, _nCol - 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
            if (_nCol != BubbleManager.nMaxCol - 2)
            {
                SkillBomb_11100(_nRow, _nCol + 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }

            SkillBomb_11100(_nRow - 1, _nCol, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            SkillBomb_11100(_nRow + 1, _nCol, _nDepth, _nCount, _fTimeStart, _fTimeGap);

            SkillBomb_11100(_nRow - 1, _nCol + 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            SkillBomb_11100(_nRow + 1, _nCol + 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
        }
    }


    // EelSpearBomb
    static void StartSkill11101(int _nRow, int _nCol)
    {
        // EelSpearBomb: eel walks that pop their own cells and launch a spear from every other
        // cell, each spear ending in a bomb.
        SkillEel_11101(_nRow, _nCol, true, GlobalData.nSkillRangeEel, 0, 0.3f, 0.08f);
        SkillEel_11101(_nRow, _nCol, false, GlobalData.nSkillRangeEel, 0, 0.3f, 0.08f);

        Instance.SkillEffect(_nRow, _nCol, SkillManager.SkillColor.Yellow, 0);
        ParticleManager.Instance.ParticleSkillYellowLightningStart(_nRow, _nCol, 0);
    }

    /// <summary>
    /// Eel visitor as in SkillEel_10101, except that it plays the blue sprite itself next to the
    /// slash, because SkillSpear_11101 has no count-0 effect.
    /// </summary>
    static void SkillEel_11101(int _nRow, int _nCol, bool _bLeft, int _nDepth, int _nCount, float _fTimeStart, float _fTimeGap)
    {
        if (_nRow >= BubbleManager.nMaxRow) return;

        int nIndex;
        nIndex = (_nRow * BubbleManager.nMaxCol) + _nCol;

        if (BubbleManager.listBoxGrid[nIndex].GetBubbleLink() != null)
        {
            Bubble myBubble = BubbleManager.listBoxGrid[nIndex].GetBubbleLink();

            if ((myBubble.GetColor() >= Bubble.BubbleColor.Blue && myBubble.GetColor() < Bubble.BubbleColor.Green) ||
                (myBubble.GetColor() >= Bubble.BubbleColor.RedHard && myBubble.GetColor() < Bubble.BubbleColor.RandomBlock))
            {
                float fAnimationTime = _fTimeStart + (_nCount * _fTimeGap);
                if (!myBubble.GetPopFlag() ||
                    fAnimationTime < myBubble.GetPopTimer())
                {
                    myBubble.SetPopFlag(true, fAnimationTime);
                    ParticleManager.Instance.ParticleSkillYellowExplosionStart(_nRow, _nCol, fAnimationTime + 0.2f);
                }
            }
        }

        if (_nCount % 2 == 0)
        {
            SkillSpear_11101(_nRow, _nCol, GlobalData.nSkillRangeMarlin2, 0, _fTimeStart + (_nCount * _fTimeGap), 0.1f);
            Instance.SkillEffect(_nRow, _nCol, SkillManager.SkillColor.Blue, _fTimeStart + (_nCount * _fTimeGap));
            ParticleManager.Instance.ParticleSkillBlueSlashStart(_nRow, _nCol, _fTimeStart + (_nCount * _fTimeGap));
        }

        SkillEelRecursion_11101(_nRow, _nCol, _bLeft, _nDepth, _nCount + 1, _fTimeStart, _fTimeGap);
    }

    static void SkillEelRecursion_11101(int _nRow, int _nCol, bool _bLeft, int _nDepth, int _nCount, float _fTimeStart, float _fTimeGap)
    {
        if (_nDepth < _nCount) return;

        if (_nRow % 2 == 0)
        {
            if (_nCol != 0 && _bLeft)
            {
                SkillEel_11101(_nRow, _nCol - 1, _bLeft, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }

            if (_nCol != BubbleManager.nMaxCol - 1 && !_bLeft)
            {
                SkillEel_11101(_nRow, _nCol + 1, _bLeft, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
        }
        else
        {
            if (_nCol != 0 && _bLeft)
            {
                SkillEel_11101(_nRow, _nCol - 1, _bLeft, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }

            if (_nCol != BubbleManager.nMaxCol - 2 && !_bLeft)
            {
                SkillEel_11101(_nRow, _nCol + 1, _bLeft, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
        }
    }

    /// <summary>
    /// Spear visitor whose recursion ends every spear in a bomb, as in the SpearBomb pattern.
    /// </summary>
    static void SkillSpear_11101(int _nRow, int _nCol, int _nDepth, int _nCount, float _fTimeStart, float _fTimeGap)
    {
        if (_nRow >= BubbleManager.nMaxRow) return;

        int nIndex;
        nIndex = (_nRow * BubbleManager.nMaxCol) + _nCol;

        if (BubbleManager.listBoxGrid[nIndex].GetBubbleLink() != null)
        {
            Bubble myBubble = BubbleManager.listBoxGrid[nIndex].GetBubbleLink();

            if ((myBubble.GetColor() >= Bubble.BubbleColor.Blue && myBubble.GetColor() < Bubble.BubbleColor.Green) ||
                (myBubble.GetColor() >= Bubble.BubbleColor.RedHard && myBubble.GetColor() < Bubble.BubbleColor.RandomBlock))
            {
                float fAnimationTime = _fTimeStart + (_nCount * _fTimeGap);
                myBubble.SetPopFlag(true, fAnimationTime);
                ParticleManager.Instance.ParticleSkillBlueExplosionStart(_nRow, _nCol, fAnimationTime + 0.25f);
            }
        }
        SkillSpearRecursion_11101(_nRow, _nCol, _nDepth, _nCount + 1, _fTimeStart, _fTimeGap);
    }

    /// <summary>
    /// End case as in SkillSpearRecursion_11001, timed from the spear's own start, which is the
    /// launching cell's eel time. A spear launched at 0.46 s with depth 3 ends at count 4, so its
    /// bomb pops start at 0.46 + 0.4 + 1.3 = 2.16 s.
    /// </summary>
    static void SkillSpearRecursion_11101(int _nRow, int _nCol, int _nDepth, int _nCount, float _fTimeStart, float _fTimeGap)
    {
        if (_nDepth < _nCount || _nRow == 0)
        {
            SkillBomb_11101(_nRow, _nCol, GlobalData.nSkillRangeBomb, 0, _fTimeStart + (_fTimeGap * _nCount) + 1.3f, 0.1f);
            Instance.SkillEffect(_nRow, _nCol, SkillManager.SkillColor.Red, _fTimeStart + (_nCount * _fTimeGap));
            ParticleManager.Instance.ParticleSkillRedExplosionStart(_nRow, _nCol, _fTimeStart + (_fTimeGap * _nCount) + 1.5f);
            return;
        }

        if (_nRow % 2 == 0)
        {
            if (_nCount % 2 == 0)
            {
                SkillSpear_11101(_nRow - 1, _nCol - 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
            else
            {
                if (_nCol == BubbleManager.nMaxCol - 1)
                {
                    SkillSpear_11101(_nRow - 2, _nCol, _nDepth, _nCount + 1, _fTimeStart, _fTimeGap);
                }
                else
                {
                    SkillSpear_11101(_nRow - 1, _nCol, _nDepth, _nCount, _fTimeStart, _fTimeGap);
                }
            }
        }
        else
        {
            if (_nCount % 2 == 0)
            {
                SkillSpear_11101(_nRow - 1, _nCol, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
            else
            {
                SkillSpear_11101(_nRow - 1, _nCol + 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
        }
    }

    /// <summary>
    /// Bomb visitor and recursion with the SkillBomb_11000 rules.
    /// </summary>
    static void SkillBomb_11101(int _nRow, int _nCol, int _nDepth, int _nCount, float _fTimeStart, float _fTimeGap)
    {
        if (_nRow >= BubbleManager.nMaxRow) return;

        int nIndex;
        nIndex = (_nRow * BubbleManager.nMaxCol) + _nCol;

        if (BubbleManager.listBoxGrid[nIndex].GetBubbleLink() != null)
        {
            Bubble myBubble = BubbleManager.listBoxGrid[nIndex].GetBubbleLink();

            if ((myBubble.GetColor() >= Bubble.BubbleColor.Blue && myBubble.GetColor() < Bubble.BubbleColor.Green) ||
                (myBubble.GetColor() >= Bubble.BubbleColor.RedHard && myBubble.GetColor() < Bubble.BubbleColor.RandomBlock))
            {
                float fAnimationTime = _fTimeStart + (_nCount * _fTimeGap);
                if (!myBubble.GetPopFlag() ||
                    fAnimationTime < myBubble.GetPopTimer())
                {
                    myBubble.SetPopFlag(true, _fTimeStart + (_nCount * _fTimeGap));
                }
            }
        }
        SkillBombRecursion_11101(_nRow, _nCol, _nDepth, _nCount + 1, _fTimeStart, _fTimeGap);
    }

    static void SkillBombRecursion_11101(int _nRow, int _nCol, int _nDepth, int _nCount, float _fTimeStart, float _fTimeGap)
    {
        if (_nDepth < _nCount) return;

        if (_nRow % 2 == 0)
        {
            if (_nRow != 0)
            {
                if (_nCol != 0)
                {
                    SkillBomb_11101(_nRow - 1, _nCol - 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
                }
                if (_nCol != BubbleManager.nMaxCol - 1)
                {
                    SkillBomb_11101(_nRow - 1, _nCol, _nDepth, _nCount, _fTimeStart, _fTimeGap);
                }
            }

            if (_nCol != 0)
            {
                SkillBomb_11101(_nRow, _nCol - 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
                SkillBomb_11101(_nRow + 1, _nCol - 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
            if (_nCol != BubbleManager.nMaxCol - 1)
            {
                SkillBomb_11101(_nRow, _nCol + 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
                SkillBomb_11101(_nRow + 1, _nCol, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
        }
        else
        {
            if (_nCol != 0)
            {
                SkillBomb_11101(_nRow, _nCol - 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }
            if (_nCol != BubbleManager.nMaxCol - 2)
            {
                SkillBomb_11101(_nRow, _nCol + 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            }

            SkillBomb_11101(_nRow - 1, _nCol, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            SkillBomb_11101(_nRow + 1, _nCol, _nDepth, _nCount, _fTimeStart, _fTimeGap);

            SkillBomb_11101(_nRow - 1, _nCol + 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
            SkillBomb_11101(_nRow + 1, _nCol + 1, _nDepth, _nCount, _fTimeStart, _fTimeGap);
        }
    }


    // SkillWhale
    static void StartSkill11111(int _nRow, int _nCol)
    {
        // Ignores the target cell; the whale sweep works on the whole board.
        Skill_11111();
    }

    /// <summary>
    /// Pops at time 0 every tagged bubble, of any colour, whose row number is at least
    /// CheckCurrentLastRow() - nLimitRow - 1, then runs the whale sequence with count *
    /// nBubblePopScore as the shown score. With a last row of 12 and nLimitRow 8, rows 3 and beyond
    /// pop; 20 such bubbles at a pop score of 10 show 200.
    /// </summary>
    static void Skill_11111()
    {
        // Collects bubbles by the "Bubble" tag rather than through the grid, so only active tagged
        // objects are seen, and each one needs a Bubble component.
        GameObject[] gameObjectBubbles = GameObject.FindGameObjectsWithTag("Bubble");

        int nHeightList = BubbleManager.Instance.CheckCurrentLastRow();
        int nCount = 0;
        for (int i = 0; i < gameObjectBubbles.Length; ++i)
        {
            Bubble scriptBubble = gameObjectBubbles[i].GetComponent<Bubble>();

            if (scriptBubble.GetRow() >= nHeightList - BubbleManager.nLimitRow - 1)
            {
                scriptBubble.SetPopFlag(true, 0);
                nCount++;
            }
        }
        // The displayed number is this count times the pop score; SkillWhaleScore adds only
        // GlobalData.nWhaleBonusScore to the actual score.
        Instance.SkillEffectWhaleMove(nCount * GlobalData.nBubblePopScore, 0);
    }

    #endregion

    #endregion
}
