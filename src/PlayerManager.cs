/*
 * Tracks per-stage player counters: shots left, the displayed bubble count, wall-bounce moves,
 * rescue bubbles, a pending plus/minus amount, a hurry flag and a result-box gauge. InitInstance
 * sets the static instance, and Init resets the counters and loads effect prefabs each time a
 * stage is entered. Shot and display counts are kept separately. Gains from plus/minus, continue
 * and jellyfish rewards raise both together and show a floating +N or -N built from digit sprites.
 * Jellyfish spawning is gated by the displayed count and a random roll.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerManager : MonoBehaviour
{
    //-------------------------
    // Variable
    //-------------------------
    private int nShootCount;    //발사 할 수 있는 총 횟수
    /// <summary>
    /// The displayed count may go below zero, but GetShowCount clamps it to 0.
    /// </summary>
    private int nShowBubbleCount; //자연스러운 연출
    private int nMoveCount;     //벽을 튕겨서 날아간 버블 수

    private int nRescueMaxCount;
    private int nRescueCount;    //rescue버블의 갯수

    private static PlayerManager s_Instance = null;

    //item
    private bool bItemSuperGuide;
    private bool bItemExtraBubble;

    //Plus minus
    private int nPlusMinusCount;
    private GameObject objPlusMinus;
    private GameObject objPlusMinusParent;

    public Sprite sprPlus;
    public Sprite sprMinus;

    //-------------------------
    // Function
    //-------------------------
    public static PlayerManager Instance
    {
        get { return s_Instance; }
    }

    public static bool IsInstance()
    {
        return s_Instance ? true : false;
    }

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

    // 스테이지 입장할 때 호출 한다.
    public void Init()
    {
        // The shot limit is the level's limit plus a bonus from the costume saved under
        // USE_COSTUME, which defaults to costume 0.
        nShootCount = LevelData.GetLimitCount() + CostumeManager.AddBubble(PlayerPrefs.GetInt("USE_COSTUME", 0));
        nShowBubbleCount = nShootCount;

        //아이템
        bItemSuperGuide = false;
        bItemExtraBubble = false;

        nMoveCount = 0;

        objPlusMinus = (GameObject)Resources.Load("Prefabs/Ingame/ef_plusminus2");
        objPlusMinusParent = GameObject.Find("Img_Count");

        // objHurryUp, objJellyfish, bHurry and nResultBoxGage are declared further down but are
        // reset here with the rest.
        objHurryUp = (GameObject)Resources.Load("Prefabs/Ingame/ef_hurryup");
        objJellyfish = (GameObject)Resources.Load("Prefabs/Character_new/cha_shrimp");

        bHurry = false;
        nResultBoxGage = 0;
    }

    public int CheckRescueCount(bool _bMaxCount = false)
    {
        nRescueCount = 0;
        // Counts by scanning every object tagged Bubble. Each one must carry a Bubble component,
        // or the type check on the null result throws.
        GameObject[] objBubbleArray = GameObject.FindGameObjectsWithTag("Bubble");

        foreach (GameObject obj in objBubbleArray)
        {
            Bubble _Bubble = obj.GetComponent<Bubble>();
            // Rescue types are the contiguous enum range from RescueRed up to, but not including,
            // RescueMax.
            if (_Bubble.GetBubbleType() >= BubbleType.RescueRed && _Bubble.GetBubbleType() < BubbleType.RescueMax)
            {
                nRescueCount++;
            }
        }
        if (_bMaxCount)
        {
            // Passing true records this count as the total that GetRescueMaxCount returns.
            nRescueMaxCount = nRescueCount;
        }
        return nRescueCount;
    }

    public void RescueSuccess()
    {
        // Only decrements the cached count without re-scanning, so it can go negative if called
        // more often than rescue bubbles were counted.
        nRescueCount--;
    }

    public void ShowPlusMinus()
    {
        if (GetPlusMinusCount() != 0)
        {
            // A pending delta of -3 lowers both counts by 3 and shows -3. A delta of zero shows
            // nothing, and the pending amount is cleared either way.
            IncreaseShowCount(GetPlusMinusCount());
            IncreaseShootCount(GetPlusMinusCount());
            ShowPlusMinusEffect(GetPlusMinusCount());
        }
        ResetPlusMinus();
    }

    private void ShowPlusMinusEffect(int _nCount)
    {
        GameObject objParticle = Instantiate(objPlusMinus, objPlusMinusParent.transform);
        // The prefab must contain ef_plusminus with base and number00 to number02 children, or
        // Find returns null and the method throws.
        GameObject objAnim = objParticle.transform.Find("ef_plusminus").gameObject;
        GameObject objImg00 = objAnim.transform.Find("number00").gameObject;
        GameObject objImg01 = objAnim.transform.Find("number01").gameObject;
        GameObject objImg02 = objAnim.transform.Find("number02").gameObject;

        objImg00.SetActive(false);
        objImg01.SetActive(false);
        objImg02.SetActive(false);

        if (_nCount > 0)
        {
            objAnim.transform.Find("base").GetComponent<Image>().sprite = sprPlus;
            SOLVITIX.Sound.PlayEff(SOLVITIX.Sound.eType.FX_PLUS_BUBBLE);
        }
        else if (_nCount < 0)
        {
            objAnim.transform.Find("base").GetComponent<Image>().sprite = sprMinus;
            SOLVITIX.Sound.PlayEff(SOLVITIX.Sound.eType.FX_MINUS_BUBBLE);
        }

        _nCount = Mathf.Abs(_nCount);
        // One digit uses number00; two digits are split, so 14 shows 1 in number01 and 4 in
        // number02.
        if (_nCount < 10)
        {
            objImg00.SetActive(true);
            objImg00.GetComponent<Image>().sprite = ScoreManager.Instance.GetScoreSprite(_nCount);
        }
        else
        {
            objImg01.SetActive(true);
            objImg01.GetComponent<Image>().sprite = ScoreManager.Instance.GetScoreSprite(_nCount / 10);
            objImg02.SetActive(true);
            objImg02.GetComponent<Image>().sprite = ScoreManager.Instance.GetScoreSprite(_nCount % 10);
        }

        Animator anim = objParticle.transform.GetChild(0).GetComponent<Animator>();
        anim.enabled = true;
        Destroy(objParticle, anim.GetCurrentAnimatorStateInfo(0).length);
    }

    //continuePopup에서 10버블 주고 해당 버블 추가해주기용
    public void ShowContinuePlus(int _nPlusBubble)
    {
        // Shot counts below -1 are first raised to -1. A shot count of -4 gains 3 to reach -1, and
        // 10 bonus bubbles then leave it at 9; the show count gets the same increments.
        while (GetShootCount() < -1)
        {
            IncreaseShowCount(1);
            IncreaseShootCount(1);
        }

        IncreaseShowCount(_nPlusBubble);
        IncreaseShootCount(_nPlusBubble);
        ShowPlusMinusEffect(_nPlusBubble);
    }

    //-------------------------
    // Hurry up
    //-------------------------
    private bool bHurry;

    private GameObject objHurryUp;

    public void ShowHurryUp()
    {
        // bHurry stays true until SetHurryUp or Init clears it, which is what GetHurryUp reports.
        bHurry = true;

        GameObject objParticle = Instantiate(objHurryUp, GlobalData.objGameUICatapult.transform);
        objParticle.transform.localScale = Vector3.one;
        objParticle.transform.SetParent(GlobalData.objGameUICatapult.transform);

        Animator anim = objParticle.transform.Find("ef_hurry").GetComponent<Animator>();
        anim.enabled = true;
        Destroy(objParticle.gameObject, anim.GetCurrentAnimatorStateInfo(0).length);
    }

    //-------------------------
    // Jellyfish
    //-------------------------
    private GameObject objJellyfish;

    public void CreateJellyfish()
    {
        // A jellyfish can appear only when the displayed count is above 1 and at most
        // nJellyfishMinBubble.
        if (GetShowCount() > GlobalData.nJellyfishMinBubble || GetShowCount() <= 1)
        {
            return;
        }

        int nPercent = 0;
        // Range(0, 100) returns 0 to 99, and a roll equal to the probability passes, so a
        // probability of 30 lets 31 of 100 rolls through.
        nPercent = Random.Range(0, 100);
        if (nPercent > GlobalData.nJellyfishProbability)
        {
            return;
        }

        GameObject objClone = Instantiate(objJellyfish, GlobalData.objJellyfishUI.transform);
        bool bRight = false;
        // Range(0, 2) returns 0 or 1, so each side is chosen half the time.
        if (Random.Range(0, 2) == 0)
        {
            bRight = true;
        }
        objClone.GetComponent<Jellyfish>().InitJellyfish(bRight);
    }

    public void AddBubble_Jellyfish(Vector3 _vPosition)
    {
        // The reward is 1 to nJellyfishAddBubble inclusive; with a value of 3 it is 1, 2 or 3.
        int nRandom = Random.Range(0, GlobalData.nJellyfishAddBubble) + 1;
        IncreaseShowCount(nRandom);
        IncreaseShootCount(nRandom);

        ShowJellyfishPlusEffect(nRandom, _vPosition);
    }

    public void ShowJellyfishPlusEffect(int _nCount, Vector3 _vPosition)
    {
        GameObject objParticle = Instantiate(objPlusMinus, objPlusMinusParent.transform);
        // Unlike ShowPlusMinusEffect, this effect is moved to the given world position raised by
        // 0.7, and it always uses the plus sprite and sound.
        objParticle.transform.position = _vPosition + new Vector3(0, 0.7f, 0);

        GameObject objAnim = objParticle.transform.Find("ef_plusminus").gameObject;
        GameObject objImg00 = objAnim.transform.Find("number00").gameObject;
        GameObject objImg01 = objAnim.transform.Find("number01").gameObject;
        GameObject objImg02 = objAnim.transform.Find("number02").gameObject;

        objImg00.SetActive(false);
        objImg01.SetActive(false);
        objImg02.SetActive(false);

        objAnim.transform.Find("base").GetComponent<Image>().sprite = sprPlus;
        SOLVITIX.Sound.PlayEff(SOLVITIX.Sound.eType.FX_PLUS_BUBBLE);

        _nCount = Mathf.Abs(_nCount);
        if (_nCount < 10)
        {
            objImg00.SetActive(true);
            objImg00.GetComponent<Image>().sprite = ScoreManager.Instance.GetScoreSprite(_nCount);
        }
        else
        {
            objImg01.SetActive(true);
            objImg01.GetComponent<Image>().sprite = ScoreManager.Instance.GetScoreSprite(_nCount / 10);
            objImg02.SetActive(true);
            objImg02.GetComponent<Image>().sprite = ScoreManager.Instance.GetScoreSprite(_nCount % 10);
        }

        Animator anim = objParticle.transform.GetChild(0).GetComponent<Animator>();
        anim.enabled = true;
        Destroy(objParticle, anim.GetCurrentAnimatorStateInfo(0).length);
    }


    public int GetRescueCount()
    {
        return nRescueCount;
    }

    public int GetRescueMaxCount()
    {
        return nRescueMaxCount;
    }

    public int GetShootCount()
    {
        return nShootCount;
    }

    public int GetShowCount()
    {
        // Negative counts read as 0, so callers never get a negative value.
        if (nShowBubbleCount < 0)
        {
            return 0;
        }
        return nShowBubbleCount;
    }

    /// <summary>
    /// There is no lower bound, so the shot count may go negative, which ShowContinuePlus later
    /// handles.
    /// </summary>
    public void DecreaseShootCount(int _nSpend = 1)
    {
        nShootCount -= _nSpend;
    }

    public void IncreaseShootCount(int _nIncrease = 1)
    {
        nShootCount += _nIncrease;
    }

    public void DecreaseShowCount(int _nSpend = 1)
    {
        nShowBubbleCount -= _nSpend;
    }

    public void IncreaseShowCount(int _nIncrease = 1)
    {
        nShowBubbleCount += _nIncrease;
    }

    public void SetItemSuperGuide(bool _bUseItem)
    {
        bItemSuperGuide = _bUseItem;
        // Also updates the catapult UI, so UIUpdaterCatapult.Instance must exist when this is
        // called.
        UIUpdaterCatapult.Instance.CatapultChangeSuperGuide(bItemSuperGuide);
    }

    public bool GetItemSuperGuide()
    {
        return bItemSuperGuide;
    }

    public void SetItemExtraBubble(bool _bUseItem)
    {
        bItemExtraBubble = _bUseItem;
    }

    public bool GetItemExtraBubble()
    {
        return bItemExtraBubble;
    }

    public int GetMoveCount()
    {
        return nMoveCount;
    }

    public void AddMoveCount()
    {
        nMoveCount++;
    }

    public void ResetPlusMinus()
    {
        nPlusMinusCount = 0;
    }

    public void AddPlusMinusCount(int _nCount)
    {
        nPlusMinusCount += _nCount;
    }

    public int GetPlusMinusCount()
    {
        return nPlusMinusCount;
    }

    public void SetHurryUp(bool _bool)
    {
        bHurry = _bool;
    }

    public bool GetHurryUp()
    {
        return bHurry;
    }

    //result box save value
    private int nResultBoxGage;

    public void AddResultBoxGage(int _nGage = 1)
    {
        nResultBoxGage += _nGage;
    }

    public int GetResultBoxGage()
    {
        return nResultBoxGage;
    }
}
