/*
 * Loads one lesson's tutorial data from an XML text resource and runs a step-by-step overlay from
 * it: a dark cover, a talk box showing successive texts, chosen bubbles moved to a tutorial layer,
 * and touch arrows for the current step. The shared counter nTextNum is the current step.
 * SetTutorialData loads the data, sets it to 0 and marks the tutorial active, TutorialInit shows
 * step 0, TutorialNext advances it, and TutorialExit runs after the last talk. Most queries only
 * report a required action while nTextNum equals EventText. Init must run before TutorialInit, and
 * SetTutorialData must run before any query that reads dataTutorial.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour
{
    #region private object
    private GameObject objTutorialCover = null; // 튜토리얼 커버 부모 오브젝트
    private GameObject objCover = null; // 튜토리얼 커버 객체
    private GameObject objTutorial = null; // 튜토리얼 객체
    private GameObject objTouch = null; // 터치 화살표 객체.

    /// <summary>
    /// Null until SetTutorialData runs; IsTutorialComplet is the only query here that checks for
    /// null.
    /// </summary>
    private TutorialDatas dataTutorial = null; // 튜토리얼 로드할 데이터.

    /// <summary>
    /// Index into dataTutorial.Talks of the talk now shown. It is also compared with EventText and
    /// with each arrow's ArrowTurn.
    /// </summary>
    private int nTextNum = 0; // 시작될 텍스트 번호.

    /// <summary>
    /// Set only by SetSwapTutorial; nothing in this class clears it, including SetTutorialData.
    /// </summary>
    private bool bSwapTutorial = false; // 스왑 튜토리얼 했는지.
    private bool bIsTutorial = false; // 현재 튜토리얼 중인지 아닌지.
    private bool bEndTutorial = false; // 튜토리얼이 끝났는지 판별.
    #endregion

    #region Static
    static private TutorialManager s_Instance = null;

    static public TutorialManager Instance
    {
        get
        {
            return s_Instance;
        }
    }

    static public bool IsInstance()
    {
        // A Unity object reads as false when it is null or destroyed, so this is false before
        // InitInstance and after the instance is destroyed.
        return (s_Instance) ? true : false;
    }

    /// <summary>
    /// The first caller becomes the instance. Any later caller destroys its own GameObject, so the
    /// first one is kept.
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
    #endregion

    /// <summary>
    /// Tutorial Init Func
    /// </summary>
    public void Init()
    {
        // TutorialInit creates the cover under this object, so Init must run first.
        objTutorialCover = GameObject.Find("-TutorialCover");
        // Only loads the prefab; SetArrow creates one copy per arrow entry.
        objTouch = (GameObject)Resources.Load("Prefabs/Ingame_new/tutorial_touch", typeof(GameObject));
    }

    /// <summary>
    /// XML lesson ID를 찾아주는 함수.
    /// </summary>
    /// <param name="_nStage"></param>
    /// <param name="_nMove"></param>
    /// <returns></returns>
    public int GetTutorialXMLID(int _nStage, int _nMove)
    {
        int nID = SOLVITIX.Tutorial.GetTutorialXMLID(_nStage, _nMove);
        return nID;
    }
    
    /// <summary>
    /// 튜토리얼 데이터를 세팅해주는 함수.
    /// </summary>
    /// <param name="_nXMLID"></param>
    public void SetTutorialData(int _nXMLID)
    {
        // The path is the lesson id appended to the folder, e.g. id 12 gives
        // "Parameters/Tutorial/12". If no such asset exists, textFileXML is null and reading .text
        // throws.
        TextAsset textFileXML = Resources.Load("Parameters/Tutorial/" + _nXMLID) as TextAsset;

        XmlSerializer serializer = new XmlSerializer(typeof(TutorialDatas));

        Byte[] bytes = Encoding.ASCII.GetBytes(textFileXML.text);
        MemoryStream memoryInMeasures = new MemoryStream(bytes);
        XmlReader reader = XmlReader.Create(memoryInMeasures);

        dataTutorial = serializer.Deserialize(reader) as TutorialDatas;

        // Restarting at step 0 lines the step-gated queries up with the first talk.
        bIsTutorial = true;
        nTextNum = 0;
    }

    /// <summary>
    /// 레슨을 조사하는 함수.
    /// </summary>
    /// <returns></returns>
    public bool IsTutorial()
    {
        return bIsTutorial;
    }

    /// <summary>
    /// 튜토리얼 색 바꾸기를 사용하는지.
    /// </summary>
    /// <returns></returns>
    public bool IsTutorialSwap()
    {
        // Only true on the event step. For example, with EventText 2 and Swap true, this is false
        // at step 1 and true at step 2. EventText defaults to -1, which never matches because
        // nTextNum starts at 0 and only increases.
        if (dataTutorial.Swap && dataTutorial.EventText == nTextNum)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 색깔을 판별해서 해당 스킬이 튜토리얼 사용중인지 아닌지 반환하는 함수.
    /// </summary>
    /// <param name="_SkillColor"></param>
    /// <returns></returns>
    public bool IsTutorialSkill(SkillManager.SkillColor _SkillColor)
    {
        // Red maps to Skill0, Yellow to Skill1, Green to Skill2 and Blue to Skill3. Any other
        // color, or any step other than the event step, returns false.
        if (dataTutorial.EventText == nTextNum)
        {
            switch (_SkillColor)
            {
                case SkillManager.SkillColor.Red:
                    if (dataTutorial.Skill0)
                    {
                        return true;
                    }
                    break;
                case SkillManager.SkillColor.Yellow:
                    if (dataTutorial.Skill1)
                    {
                        return true;
                    }
                    break;
                case SkillManager.SkillColor.Green:
                    if (dataTutorial.Skill2)
                    {
                        return true;
                    }
                    break;
                case SkillManager.SkillColor.Blue:
                    if (dataTutorial.Skill3)
                    {
                        return true;
                    }
                    break;
            }
        }
        return false;
    }

    /// <summary>
    /// 슈퍼가이드 아이템 사용 튜토리얼인지 아닌지.
    /// </summary>
    /// <returns></returns>
    public bool IsTutorialItem0()
    {
        // Same event-step gate as the swap and skill checks, here for the Item0 flag; the next two
        // methods do the same for Item1 and Item2.
        if (dataTutorial.EventText == nTextNum && dataTutorial.Item0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 추가버블 아이템 사용 튜토리얼인지 아닌지.
    /// </summary>
    /// <returns></returns>
    public bool IsTutorialItem1()
    {
        if (dataTutorial.EventText == nTextNum && dataTutorial.Item1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 별추가 아이템 사용 튜토리얼인지 아닌지.
    /// </summary>
    /// <returns></returns>
    public bool IsTutorialItem2()
    {
        if (dataTutorial.EventText == nTextNum && dataTutorial.Item2)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 튜토리얼 시작 세팅 함수.
    /// </summary>
    public void TutorialInit()
    {
        // 튜토리얼 커버 객체 세팅.
        objCover = Instantiate((GameObject)Resources.Load("Prefabs/Ingame_new/Cover", typeof(GameObject)), objTutorialCover.transform);
        // The cover starts fully transparent; CoverFadeIn then raises its alpha.
        objCover.transform.localScale = Vector3.one;
        objCover.transform.position = Vector3.zero;
        objCover.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
        objCover.SetActive(true);

        // 튜토리얼 커버 객체 체인지 코루틴 호출.
         StartCoroutine(CoverFadeIn());

        // 튜토리얼 객체 세팅.
        objTutorial = Instantiate((GameObject)Resources.Load("Prefabs/Ingame_new/tutorial_object", typeof(GameObject)), GlobalData.objTutorialBoxUI.transform);
        objTutorial.transform.localScale = Vector3.one;
        objTutorial.transform.localPosition = Vector3.zero;
        // Shows talk 0, so Talks must have at least one entry.
        objTutorial.transform.Find("text").GetComponent<Text>().text = SOLVITIX.TextData.GetText(dataTutorial.Talks[0]);

        // 튜토리얼 버블 보여주기(전체)
        if (dataTutorial.AllBubble)
        {
            // Every object tagged "Bubble" moves under the tutorial bubble layer. TutorialExit
            // later finds them by that parent.
            GameObject[] arrBubble = GameObject.FindGameObjectsWithTag("Bubble");

            for (int i = 0; i < arrBubble.Length; i++)
            {
                arrBubble[i].transform.SetParent(GlobalData.objGameUIBubbleTutorial.transform);
            }
        }
        else
        {
            // 튜토리얼 버블 보여주기(지정한 버블)
            for (int nTempBubble = 0; nTempBubble < dataTutorial.Bubbles.Count; nTempBubble++)
            {
                // Row-major cell index. For example, if nMaxCol were 10, Row 2 and Col 3 would
                // give 23. Cells with no linked bubble are skipped.
                int nTempIndex = dataTutorial.Bubbles[nTempBubble].Row * BubbleManager.nMaxCol + dataTutorial.Bubbles[nTempBubble].Col;
                if (BubbleManager.listBoxGrid[nTempIndex].GetBubbleLink() != null)
                {
                    BubbleManager.listBoxGrid[nTempIndex].GetBubbleLink().transform.SetParent(GlobalData.objGameUIBubbleTutorial.transform);
                }
            }
        }

        // 터치에 화살표 붙이는 함수. 예외시 화살표 Off 활성.
        if (SetArrow())
        {
            // The generic tutorial_arrow is hidden when at least one touch arrow was placed for
            // this step, and shown otherwise.
            objTutorial.transform.Find("tutorial_arrow").gameObject.SetActive(false);
        }
        else
        {
            objTutorial.transform.Find("tutorial_arrow").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 튜토리얼이 끝날 때 사용되는 함수.
    /// </summary>
    public void TutorialExit()
    {
        bIsTutorial = false;

        Destroy(objCover.gameObject);
        Destroy(objTutorial.gameObject);

        // Goes through the singleton rather than this object, so it marks the registered instance
        // as finished.
        Instance.SetEndTutorial(true);

        // 튜토리얼 버블 원래대로 돌려놓기.
        {
            // Only bubbles still under the tutorial layer are moved back.
            GameObject[] arrBubble = GameObject.FindGameObjectsWithTag("Bubble");

            for (int i = 0; i < arrBubble.Length; i++)
            {
                if (arrBubble[i].transform.parent == GlobalData.objGameUIBubbleTutorial.transform)
                {
                    BubbleType BType = arrBubble[i].GetComponent<Bubble>().GetBubbleType();
                    // The range test depends on BubbleType declaring LockKey through LockKeyEndRed
                    // in sequence. Those types and the three Blackhole types go to the back layer,
                    // Urchin goes to the front layer, and all others go to the normal layer.
                    if (BType >= BubbleType.LockKey && BType <= BubbleType.LockKeyEndRed || BType == BubbleType.Blackhole1 || BType == BubbleType.Blackhole2 || BType == BubbleType.Blackhole3)
                    {
                        arrBubble[i].transform.SetParent(GlobalData.objGameUIBubbleBack.transform);
                    }
                    else if (BType == BubbleType.Urchin)
                    {
                        arrBubble[i].transform.SetParent(GlobalData.objGameUIBubbleFront.transform);
                    }
                    else
                    {
                        arrBubble[i].transform.SetParent(GlobalData.objGameUIBubble.transform);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 튜토리얼 텍스트 다음으로 넘어가는 함수.
    /// </summary>
    public void TutorialNext()
    {
        // Increments before the arrows and text update, so SetArrow picks the arrows for the new
        // step.
        nTextNum++;

        // 화살표 있으면 리셋.
        ResetArrow();

        // With 3 talks, steps 0, 1 and 2 show text; the third call to this method makes the step 3
        // and exits.
        if (nTextNum < dataTutorial.Talks.Length)
        {
            objTutorial.transform.Find("text").GetComponent<Text>().text = SOLVITIX.TextData.GetText(dataTutorial.Talks[nTextNum]);

            // 터치에 화살표 붙이는 함수. 예외시 화살표 Off 활성.
            if (SetArrow())
            {
                objTutorial.transform.Find("tutorial_arrow").gameObject.SetActive(false);
            }
            else
            {
                objTutorial.transform.Find("tutorial_arrow").gameObject.SetActive(true);
            }
        }
        else
        {
            TutorialExit();
        }
    }

    /// <summary>
    /// 현재 텍스트가 마지막 텍스트인지 검사하는 함수.
    /// </summary>
    /// <returns></returns>
    public bool IsLastText()
    {
        // True on the final talk, e.g. step 2 when there are 3 talks.
        if (nTextNum == dataTutorial.Talks.Length - 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 터치에 화살표를 붙이는 함수.
    /// </summary>
    /// <returns></returns>
    public bool SetArrow()
    {
        bool bSelected = false;

        // Every entry whose ArrowTurn equals the current step is created, so one step can show
        // several arrows. Returns true if at least one was created.
        for (int i = 0; i < dataTutorial.Arrows.Count; i++)
        {
            if (dataTutorial.Arrows[i].ArrowTurn == nTextNum)
            {
                GameObject arrow = Instantiate(objTouch, GlobalData.objTutorialBoxUI.transform);
                arrow.transform.localScale = Vector3.one; 
                arrow.transform.localPosition = new Vector3(dataTutorial.Arrows[i].ArrowX, dataTutorial.Arrows[i].ArrowY, 0);
                // ResetArrow and IsTutorialComplet find arrows by this name.
                arrow.name = "TouchArrow";

                TutorialArrow touchArrow = arrow.GetComponent<TutorialArrow>();
                touchArrow.bSkillArrow0 = dataTutorial.Arrows[i].SkillArrow0;
                touchArrow.bSkillArrow1 = dataTutorial.Arrows[i].SkillArrow1;
                touchArrow.bSkillArrow2 = dataTutorial.Arrows[i].SkillArrow2;
                touchArrow.bSkillArrow3 = dataTutorial.Arrows[i].SkillArrow3;
                // Storing the step lets IsTutorialComplet match an arrow to the event step.
                touchArrow.nEventTurn = dataTutorial.Arrows[i].ArrowTurn;

                bSelected = true;
            }
        }

        return bSelected;
    }

    /// <summary>
    /// 튜토리얼 RectUI 안에 Touched Arrow가 있으면 지워주는 함수.
    /// </summary>
    public void ResetArrow()
    {
        for (int i = 0; i < GlobalData.objTutorialBoxUI.transform.childCount; i++)
        {
            if (GlobalData.objTutorialBoxUI.transform.GetChild(i).name == "TouchArrow")
            {
                // Destroy is deferred, so children do not shift while the loop runs. Arrows that
                // SetArrow creates afterwards in TutorialNext are not reached by this loop.
                Destroy(GlobalData.objTutorialBoxUI.transform.GetChild(i).gameObject, 0.01f);
            }
        }
    }

    /// <summary>
    /// 투명도 조절 코루틴.
    /// </summary>
    /// <returns></returns>
    private System.Collections.IEnumerator CoverFadeIn()
    {
        float alpha = 0f;

        // Alpha rises by the frame time, so reaching the 0.4 cap takes about 0.4 seconds. The
        // clamp keeps the last frame from overshooting.
        while (alpha < 0.4f)
        {
            alpha += Time.deltaTime;

            if (alpha > 0.4f)
            {
                alpha = 0.4f;
            }

            // TutorialExit can destroy the cover during the fade. A destroyed object compares
            // equal to null, so the loop just keeps running to the cap.
            if (objCover != null)
            {
                objCover.GetComponent<Image>().color = new Color(0f, 0f, 0f, alpha);
            }
            yield return null;
        }
    }

    /// <summary>
    /// 튜토리얼ui 사이즈조절 코루틴.
    /// </summary>
    /// <returns></returns>
    private System.Collections.IEnumerator TutorialFadeIn()
    {
        float Scale = 0;

        while (Scale < 1)
        {
            // At 2.5 per second the scale goes from 0 to 1 in about 0.4 seconds, clamped at 1.
            Scale += Time.deltaTime * 2.5f;

            if (Scale > 1)
            {
                Scale = 1;
            }

            if (objTutorial != null)
            {
                objTutorial.transform.localScale = new Vector3(Scale, Scale, Scale);
            }

            yield return null;
        }
    }

    /// <summary>
    /// 튜토리얼이 완료되었는지 검사하는 함수.
    /// </summary>
    /// <returns></returns>
    public bool IsTutorialComplet()
    {
        bool bComplet = true;

        // With no data loaded, the tutorial counts as complete.
        if(dataTutorial == null)
        {
            return bComplet;
        }

        // Outside the event step, the result is always true. On it, every enabled requirement is
        // checked and any unmet one makes the result false.
        if (dataTutorial.EventText == nTextNum)
        {
            if (dataTutorial.Swap && bSwapTutorial == false)
            {
                bComplet = false;
            }

            if (dataTutorial.Item0 && PlayerManager.Instance.GetItemSuperGuide() == false)
            {
                bComplet = false;
            }

            if (dataTutorial.Item1 && PlayerManager.Instance.GetItemExtraBubble() == false)
            {
                bComplet = false;
            }

            // Item2 counts as done only while the skill code equals 11111.
            if (dataTutorial.Item2 && SkillManager.Instance.GetSkillCode() != 11111)
            {
                bComplet = false;
            }

            // When the red skill reports ready, the first touch arrow flagged for it on the event
            // step is removed. The three blocks below do the same for the other colors.
            if (dataTutorial.Skill0)
            {
                if (SkillManager.Instance.GetIsSkillColor(SkillManager.SkillColor.Red) == false)
                {
                    bComplet = false;
                }
                else
                {
                    for (int i = 0; i < GlobalData.objTutorialBoxUI.transform.childCount; i++)
                    {
                        GameObject arrow = GlobalData.objTutorialBoxUI.transform.GetChild(i).gameObject;
                        if (arrow.name == "TouchArrow" && arrow.GetComponent<TutorialArrow>().bSkillArrow0 == true && arrow.GetComponent<TutorialArrow>().nEventTurn == dataTutorial.EventText)
                        {
                            Destroy(arrow);
                            break;
                        }
                    }
                }
            }

            if (dataTutorial.Skill1)
            {
                if (SkillManager.Instance.GetIsSkillColor(SkillManager.SkillColor.Yellow) == false)
                {
                    bComplet = false;
                }
                else
                {
                    for (int i = 0; i < GlobalData.objTutorialBoxUI.transform.childCount; i++)
                    {
                        GameObject arrow = GlobalData.objTutorialBoxUI.transform.GetChild(i).gameObject;
                        if (arrow.name == "TouchArrow" && arrow.GetComponent<TutorialArrow>().bSkillArrow1 == true && arrow.GetComponent<TutorialArrow>().nEventTurn == dataTutorial.EventText)
                        {
                            Destroy(arrow);
                            break;
                        }
                    }
                }
            }

            if (dataTutorial.Skill2)
            {
                if (SkillManager.Instance.GetIsSkillColor(SkillManager.SkillColor.Green) == false)
                {
                    bComplet = false;
                }
                else
                {
                    for (int i = 0; i < GlobalData.objTutorialBoxUI.transform.childCount; i++)
                    {
                        GameObject arrow = GlobalData.objTutorialBoxUI.transform.GetChild(i).gameObject;
                        if (arrow.name == "TouchArrow" && arrow.GetComponent<TutorialArrow>().bSkillArrow2 == true && arrow.GetComponent<TutorialArrow>().nEventTurn == dataTutorial.EventText)
                        {
                            Destroy(arrow);
                            break;
                        }
                    }
                }
            }

            if (dataTutorial.Skill3)
            {
                if (SkillManager.Instance.GetIsSkillColor(SkillManager.SkillColor.Blue) == false)
                {
                    bComplet = false;
                }
                else
                {
                    for (int i = 0; i < GlobalData.objTutorialBoxUI.transform.childCount; i++)
                    {
                        GameObject arrow = GlobalData.objTutorialBoxUI.transform.GetChild(i).gameObject;
                        if (arrow.name == "TouchArrow" && arrow.GetComponent<TutorialArrow>().bSkillArrow3 == true && arrow.GetComponent<TutorialArrow>().nEventTurn == dataTutorial.EventText)
                        {
                            Destroy(arrow);
                            break;
                        }
                    }
                }
            }
        }

        return bComplet;
    }

    /// <summary>
    /// 튜토리얼 슛이 필요한지 검사하는 함수.
    /// </summary>
    /// <returns></returns>
    public bool IsTutorialShoot()
    {
        // Unlike the other queries, this one is not gated by the current step.
        return dataTutorial.Shoot;
    }

    /// <summary>
    /// 스왑튜토리얼을 했다고 셋팅.
    /// </summary>
    public void SetSwapTutorial()
    {
        bSwapTutorial = true;
    }

    /// <summary>
    /// 튜토리얼이 끝났는지 세팅하는 함수.
    /// </summary>
    /// <param name="_bEnd"></param>
    public void SetEndTutorial(bool _bEnd)
    {
        bEndTutorial = _bEnd;
    }
    
    /// <summary>
    /// 튜토리얼이 끝났는지 반환하는 함수.
    /// 인게임은 밝아지고 팝업은 켜주는 용도..
    /// </summary>
    /// <returns></returns>
    public bool GetEndTutorial()
    {
        return bEndTutorial;
    }

    public bool IsTutorialTargetAllBubble()
    {
        return dataTutorial.TargetAllBubble;
    }

    /// <summary>
    /// Linear search for a matching row and column; an empty list gives false.
    /// </summary>
    public bool IsTutorialTargetBubble(int _nRow, int _nCol)
    {
        for (int i = 0; i < dataTutorial.TargetBubbles.Count; i++)
        {
            if(dataTutorial.TargetBubbles[i].Row == _nRow && dataTutorial.TargetBubbles[i].Col == _nCol)
            {
                return true;
            }
        }
        return false;
    }
}
