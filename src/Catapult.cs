/*
 * Runs the player's launcher: it keeps a loaded and a next bubble, turns mouse input into a
 * clamped aim direction, and fires the loaded bubble along a traced path. Update checks game
 * state, the tutorial step and any open popup. Pressing or dragging calls SetDirection, which asks
 * BubbleManager to trace the guide line, and releasing starts ShootRoutine. ShootRoutine moves the
 * bubble through each traced point and then hands it to BubbleManager.ShotProcess. After a normal
 * shot the loaded slot stays null, and Update ignores input until Reload fills it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Catapult : MonoBehaviour
{
    /// <summary>
    /// SetDirection compares this directly with Input.mousePosition, so it is in the same
    /// screen-pixel space as the mouse.
    /// </summary>
    public static readonly Vector3 vShootPosition = new Vector3(360f, 230f, 0f);
    public static readonly Vector3 vNextPosition = new Vector3(250f, 175f, 0f);

    /// <summary>
    /// Distance per second, scaled by Time.deltaTime inside Vector2.MoveTowards.
    /// </summary>
    const float SHOOT_SPEED = 2400f;
    /// <summary>
    /// Lowest allowed y of the normalized aim, which is roughly 6.9 degrees above horizontal.
    /// </summary>
    const float MIN_DIRECTION_Y = 0.12f;
    const int EXTRA_BUBBLE = 5;

    private static Catapult s_Instance = null;

    private Bubble bubLoaded = null;
    private Bubble bubNext = null;
    private Bubble bubStash = null;     // 스킬 버블을 올리면 원래 버블을 잠시 숨겨 둔다.
    /// <summary>
    /// True while a skill bubble sits in bubLoaded and the real bubble waits in bubStash. It blocks
    /// swapping and loading a second skill.
    /// </summary>
    private bool bSkillLoaded = false;
    /// <summary>
    /// Latch so the extra-bubble bonus is granted once per Init, not every frame.
    /// </summary>
    private bool bExtraBubble = false;

    private bool bDrawLine = false;
    private Vector2 vGuideDirection = Vector2.up;
    private List<Vector3> listLinePosition = new List<Vector3>();
    /// <summary>
    /// Kept apart from listLinePosition so the long firing trace does not overwrite the short guide
    /// line.
    /// </summary>
    private List<Vector3> listPath = new List<Vector3>();
    /// <summary>
    /// Contact cell from the guide trace, read as row * nMaxCol + col by the tutorial check; -1
    /// until a trace sets it.
    /// </summary>
    private int nGuideContact = -1;
    private int nShotCount = 0;

    public static Catapult Instance
    {
        get { return s_Instance; }
    }

    /// <summary>
    /// The first caller becomes the singleton, and any later instance destroys its own GameObject.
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

    /// <summary>
    /// Clears flags but keeps existing bubbles; Reload only creates bubbles for empty slots.
    /// </summary>
    public void Init()
    {
        bDrawLine = false;
        bSkillLoaded = false;
        bExtraBubble = false;
        nShotCount = 0;
        Reload();
    }

    public int GetShotCount()
    {
        return nShotCount;
    }

    #region Bubble
    /// <summary>
    /// Picks a random color among those on the board, so the board must have at least one color.
    /// The tag stays Untagged until ShootRoutine sets it to Bubble at launch.
    /// </summary>
    Bubble NewBubble()
    {
        List<Bubble.BubbleColor> listColor_ = BubbleManager.Instance.GetBoardColors();
        Bubble bubble_ = BubbleManager.Instance.MakeBubble(Bubble.ColorToType(listColor_[Random.Range(0, listColor_.Count)]), GlobalData.objGameUICatapult.transform, vNextPosition);
        bubble_.tag = "Untagged";
        return bubble_;
    }

    // 장전 : 다음 버블을 올리고 새 다음 버블을 만든다. 판에 없는 색은 바꾼다.
    public void Reload()
    {
        List<Bubble.BubbleColor> listColor_ = BubbleManager.Instance.GetBoardColors();
        // Promotes next into the empty loaded slot, then refills next.
        if (bubLoaded == null)
        {
            bubLoaded = bubNext != null ? bubNext : NewBubble();
            bubNext = null;
        }
        if (bubNext == null)
            bubNext = NewBubble();

        foreach (Bubble bubble_ in new Bubble[] { bubLoaded, bubNext })
        {
            // A loaded skill bubble keeps its type, while the next bubble is always checked. For
            // example, with only red and blue on the board, a green next bubble is recolored to
            // red or blue.
            if (bubble_ != bubLoaded || !bSkillLoaded)
            {
                if (!listColor_.Contains(bubble_.GetColor()))
                    bubble_.SetBubbleType(Bubble.ColorToType(listColor_[Random.Range(0, listColor_.Count)]));
            }
        }

        bubLoaded.gameObject.SetActive(true);
        bubLoaded.transform.position = vShootPosition;
        bubNext.transform.position = vNextPosition;
        // The next bubble is shown only when more than one shot remains.
        bubNext.gameObject.SetActive(PlayerManager.Instance.GetShootCount() > 1);

        if (UIUpdaterCatapult.Instance != null)
            UIUpdaterCatapult.Instance.ReadyBubbleAnimation();
    }

    public Bubble GetCatapultBubble()
    {
        return bubLoaded;
    }

    public void SwapStart()
    {
        // Swapping is refused outside Ready, while a skill bubble is loaded, or when next is
        // hidden, as on the last shot.
        if (GameManager.GetGameState() != GameManager.GameState.Ready || bSkillLoaded || bubNext == null || !bubNext.gameObject.activeSelf)
            return;

        Bubble bubTemp_ = bubLoaded;
        bubLoaded = bubNext;
        bubNext = bubTemp_;
        bubLoaded.transform.position = vShootPosition;
        bubNext.transform.position = vNextPosition;
        SOLVITIX.Sound.PlayEff(SOLVITIX.Sound.eType.FX_CLICK);

        if (TutorialManager.Instance != null && TutorialManager.Instance.IsTutorial())
        {
            TutorialManager.Instance.SetSwapTutorial();
            if (TutorialManager.Instance.IsTutorialComplet())
                TutorialManager.Instance.TutorialNext();
        }
    }

    // 스킬 사용 : 장전된 버블을 스킬 버블로 바꾼다. (초록 스킬만이면 가이드만 길어진다)
    public void ReloadSkillBubble()
    {
        int nCode_ = SkillManager.Instance.GetSkillCode();
        // Two skill codes return without loading anything, and a second load is refused so
        // bubStash is not overwritten.
        if (nCode_ == 10000 || nCode_ == 10010 || bSkillLoaded)
            return;

        // The real bubble is hidden, not destroyed; ShootRoutine restores it after the skill shot.
        bubStash = bubLoaded;
        bubStash.gameObject.SetActive(false);

        bubLoaded = BubbleManager.Instance.MakeBubble(BubbleType.NONE, GlobalData.objGameUICatapult.transform, vShootPosition);
        bubLoaded.tag = "Untagged";
        bubLoaded.name = "Bubble_Skill";
        bSkillLoaded = true;
    }
    #endregion

    #region Guide
    public bool GetDrawLine()
    {
        return bDrawLine;
    }

    public List<Vector3> GetListLinePosition()
    {
        return listLinePosition;
    }

    public Vector2 GetGuideNorDirection()
    {
        return vGuideDirection;
    }

    /// <summary>
    /// Guide bounce count: a green skill uses its own count, the super guide item gives 4, and
    /// otherwise 1.
    /// </summary>
    int GetGuideReflect()
    {
        if (SkillManager.Instance.GetIsSkillColor(SkillManager.SkillColor.Green))
            return SkillManager.Instance.GetSkillReflect(SkillManager.Instance.GetSkillCode());
        if (PlayerManager.Instance.GetItemSuperGuide())
            return 4;
        return 1;
    }

    bool SetDirection(Vector3 _vTouch)
    {
        Vector2 vDir_ = new Vector2(_vTouch.x - vShootPosition.x, _vTouch.y - vShootPosition.y);
        // Rejects touches less than 50 pixels above the shooter and zero-length vectors. For
        // example, with the shooter at y 230, a touch at y 270 is ignored.
        if (_vTouch.y < vShootPosition.y + 50f || vDir_.magnitude < 1f)
            return false;

        vDir_ = vDir_.normalized;
        // Clamps flat aims but keeps unit length. For example, (0.995, 0.0995) becomes (0.9928,
        // 0.12), with the sign of x kept.
        if (vDir_.y < MIN_DIRECTION_Y)
            vDir_ = new Vector2(Mathf.Sign(vDir_.x) * Mathf.Sqrt(1f - MIN_DIRECTION_Y * MIN_DIRECTION_Y), MIN_DIRECTION_Y);
        vGuideDirection = vDir_;
        // Fills listLinePosition and nGuideContact for the drawn guide.
        BubbleManager.Instance.TracePath(vShootPosition, vGuideDirection, GetGuideReflect(), listLinePosition, out nGuideContact);
        return true;
    }
    #endregion

    #region Input
    void Update()
    {
        if (PlayerManager.Instance == null || BubbleManager.Instance == null)
            return;

        // Grants EXTRA_BUBBLE once and reveals the next bubble that Reload may have hidden on the
        // last shot.
        if (PlayerManager.Instance.GetItemExtraBubble() && !bExtraBubble)
        {
            bExtraBubble = true;
            PlayerManager.Instance.AddPlusMinusCount(EXTRA_BUBBLE);
            PlayerManager.Instance.ShowPlusMinus();
            if (bubNext != null)
                bubNext.gameObject.SetActive(true);
        }

        // Clearing bDrawLine here hides the guide whenever input is blocked.
        if (GameManager.GetGameState() != GameManager.GameState.Ready || bubLoaded == null || FindObjectOfType<SOLVITIX.Popup>() != null)
        {
            bDrawLine = false;
            return;
        }

        TutorialManager tutorial_ = TutorialManager.Instance;
        bool bTutorial_ = tutorial_ != null && tutorial_.IsTutorial();
        // During a tutorial, aiming is allowed only on the shooting step once its last text is
        // showing.
        bool bTutorialShoot_ = bTutorial_ && tutorial_.IsTutorialShoot() && tutorial_.IsLastText();

        // Holding keeps updating only while already aiming, so a drag that dips below the limit
        // stops aiming until the next press.
        if (Input.GetMouseButtonDown(0) || (Input.GetMouseButton(0) && bDrawLine))
        {
            bDrawLine = (!bTutorial_ || bTutorialShoot_) && SetDirection(Input.mousePosition);
        }

        if (Input.GetMouseButtonUp(0))
        {
            // A tap without a valid drag still aims at the release point.
            bool bAim_ = bDrawLine || ((!bTutorial_ || bTutorialShoot_) && SetDirection(Input.mousePosition));
            bDrawLine = false;

            // On non-shooting tutorial steps, a release only advances the tutorial.
            if (bTutorial_ && !bTutorialShoot_)
            {
                if (tutorial_.IsTutorialComplet())
                    tutorial_.TutorialNext();
                return;
            }
            if (!bAim_)
                return;
            // Decodes the contact into row and column. For example, if nMaxCol were 11, contact 25
            // gives row 2, col 3. The shot is refused unless it hits the tutorial's target.
            if (bTutorialShoot_ && !tutorial_.IsTutorialTargetAllBubble() && nGuideContact >= 0
                && !tutorial_.IsTutorialTargetBubble(nGuideContact / BubbleManager.nMaxCol, nGuideContact % BubbleManager.nMaxCol))
                return;

            if (bTutorialShoot_)
                tutorial_.TutorialNext();
            StartCoroutine(ShootRoutine());
        }
    }

    IEnumerator ShootRoutine()
    {
        // The Shoot state makes Update drop input while the bubble flies.
        GameManager.ChangeState(GameManager.GameState.Shoot);

        Bubble bubShot_ = bubLoaded;
        // Read before bSkillLoaded is cleared below.
        int nSkillCode_ = bSkillLoaded ? SkillManager.Instance.GetSkillCode() : 0;
        nShotCount++;

        int nContact_;
        // Traces up to 30 bounces instead of the guide's 1–4. More than two points means at least
        // one wall bounce, which counts as a move.
        int nSnap_ = BubbleManager.Instance.TracePath(vShootPosition, vGuideDirection, 30, listPath, out nContact_);
        if (listPath.Count > 2)
            PlayerManager.Instance.AddMoveCount();

        if (UIUpdaterCatapult.Instance != null)
            UIUpdaterCatapult.Instance.ShootBubbleAnimation();
        bubShot_.tag = "Bubble";
        SOLVITIX.Sound.PlayEff(SOLVITIX.Sound.eType.FX_BUBBLE_FIRE);

        // A skill shot uses no shot count and puts the stashed bubble back. A normal shot empties
        // the slot until Reload.
        if (bSkillLoaded)
        {
            bSkillLoaded = false;
            bubLoaded = bubStash;
            bubStash = null;
            bubLoaded.gameObject.SetActive(true);
        }
        else
        {
            bubLoaded = null;
            PlayerManager.Instance.DecreaseShootCount();
            PlayerManager.Instance.DecreaseShowCount();
        }

        // Index 0 is the start point. MoveTowards never overshoots, so each target is reached and
        // the 0.5 test ends the loop.
        for (int i = 1; i < listPath.Count; ++i)
        {
            while (Vector2.Distance(bubShot_.transform.position, listPath[i]) > 0.5f)
            {
                bubShot_.transform.position = Vector2.MoveTowards(bubShot_.transform.position, listPath[i], Time.deltaTime * SHOOT_SPEED);
                yield return null;
            }
        }

        GameManager.ChangeState(GameManager.GameState.BubbleProcess);
        // The skill is reset only after ShotProcess finishes.
        yield return StartCoroutine(BubbleManager.Instance.ShotProcess(bubShot_, nSnap_, nContact_, nSkillCode_));

        if (SkillManager.Instance.GetIsSkill())
            SkillManager.Instance.ResetSkill();
    }
    #endregion
}
