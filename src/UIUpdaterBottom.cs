/*
 * Drives the bottom in-game bar. Each frame it refreshes the three item counts, eases each of the
 * four skill gauges toward SkillManager's gauge ratio, and plays a one-time ready effect when a
 * gauge fills. It also greys one item button depending on the skill code. Init caches the slot
 * transforms and gauge images, and Update skips any slot whose gauge image is still null.
 * ClickSkill clears a slot's ready state so the slot can fill and fire again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIUpdaterBottom : MonoBehaviour
{
    /// <summary>
    /// Per-slot character prefabs; a copy is created the first time a slot with a skill is updated.
    /// </summary>
    [SerializeField]
    private GameObject[] objSkill = new GameObject[4];

    [SerializeField]
    private GameObject[] objItem = new GameObject[3];

    public Text txtStage;

    private GameObject objReady = null;

    private GameObject[] objSkillParent = new GameObject[4];
    private Image[] imgSkillGage = new Image[4];

    private Animator[] objSkillAnimation = new Animator[4];
    /// <summary>
    /// Guards the ready effect so it fires once per fill until ClickSkill clears it.
    /// </summary>
    private bool[] bSkillReady = new bool[4];

    private GameObject[] objReadyOn = new GameObject[4];

    private static Color ButtonOn = new Color(1f, 1f, 1f, 1f);
    private static Color ButtonOff = new Color(0.35f, 0.35f, 0.35f, 1f);

    private Text[] objItemText = new Text[3];

    public void Init()
    {
        for (int i = 0; i < 4; i++)
        {
            // Slots are looked up by child name, e.g. slot 2 is "-Skill02".
            objSkillParent[i] = transform.Find("-Skill0" + i).gameObject;
            // Hides the slots the current level does not give.
            objSkillParent[i].SetActive(LevelData.GetSkill(i));
            imgSkillGage[i] = objSkillParent[i].transform.Find("-Button").transform.Find("-SkillGage").GetComponent<Image>();
            imgSkillGage[i].fillAmount = 0f;

        }

        objReady = (GameObject)Resources.Load("Prefabs/Ingame/ef_skillready_text", typeof(GameObject));

        txtStage.text = GlobalData.nCurrentLevel.ToString();

        objItemText[0] = transform.Find("-Item00").Find("CountBoard").Find("Text").GetComponent<Text>();
        objItemText[1] = transform.Find("-Item01").Find("CountBoard").Find("Text").GetComponent<Text>();
        objItemText[2] = transform.Find("-Item02").Find("CountBoard").Find("Text").GetComponent<Text>();
    }
    
    void Update()
    {
        // These labels are null until Init runs.
        if (objItemText[0] != null)
            objItemText[0].text = SOLVITIX.Item.GetCnt(SOLVITIX.Item.eItem.ITEM1).ToString();

        if (objItemText[1] != null)
            objItemText[1].text = SOLVITIX.Item.GetCnt(SOLVITIX.Item.eItem.ITEM2).ToString();

        if (objItemText[2] != null)
            objItemText[2].text = SOLVITIX.Item.GetCnt(SOLVITIX.Item.eItem.ITEM3).ToString();

        for (int i = 0; i < 4; i++)
        {
            // 게임 되기 전에는 스킬매니저가 안만들어져있으므로 건더뜀.
            if (imgSkillGage[i] == null)
            {
                continue;
            }

            // 스킬이 있으면.
            if (LevelData.GetSkill(i))
            {
                // Target ratio, e.g. a gauge of 30 out of 60 gives 0.5. The bar moves toward it at
                // 1 per second and is clamped so it never passes the target; going from 0 to 0.5
                // takes about half a second.
                float fImageFillAmount = (float)SkillManager.Instance.GetSkillGage(i) / (float)SkillManager.Instance.GetSkillGageMax(i);

                if (fImageFillAmount > imgSkillGage[i].fillAmount)
                {
                    imgSkillGage[i].fillAmount +=  Time.deltaTime;

                    if (fImageFillAmount < imgSkillGage[i].fillAmount)
                    {
                        imgSkillGage[i].fillAmount = fImageFillAmount;
                    }
                }
                else if (fImageFillAmount < imgSkillGage[i].fillAmount)
                {
                    imgSkillGage[i].fillAmount -=  Time.deltaTime;

                    if (fImageFillAmount > imgSkillGage[i].fillAmount)
                    {
                        imgSkillGage[i].fillAmount = fImageFillAmount;
                    }
                }
                // Also recreates the animator after ClickSkill destroys it, because a destroyed
                // object compares equal to null.
                if (objSkillAnimation[i] == null)
                {
                    objSkillAnimation[i] = Instantiate(objSkill[i], objSkillParent[i].transform.Find("-Character").transform).GetComponent<Animator>();
                    objSkillAnimation[i].gameObject.SetActive(false);
                }
                // Ready is judged by the displayed fill, not the raw gauge, so the effect plays
                // when the bar visibly reaches full.
                if (bSkillReady[i] == false && imgSkillGage[i].fillAmount >= 1f)
                {
                    bSkillReady[i] = true;
                    objSkillParent[i].transform.Find("-Button").gameObject.SetActive(false);
                    objSkillAnimation[i].gameObject.SetActive(true);
                    objSkillAnimation[i].enabled = true;
                    objSkillAnimation[i].SetBool("UseSkill", false);

                    objReadyOn[i] = Instantiate(objReady, objSkillParent[i].transform.Find("-Ready").transform);
                    objReadyOn[i].GetComponent<Animator>().enabled = true;

                    SOLVITIX.Sound.PlayEff(SOLVITIX.Sound.eType.FX_ACTIVATE_SKILL, false);

                    ParticleManager.Instance.ParticleSkillReady((SkillManager.SkillColor)i, objSkillParent[i].transform.position);
                }
            }
        }

        // Only from the stage set by nItemStage2 onward. Item button 2 is greyed while the skill
        // code equals 11111.
        if (SkillManager.Instance != null && GlobalData.nCurrentLevel >= ButtonManager.Instance.nItemStage2)
        {
            if (SkillManager.Instance.GetSkillCode() == 11111)
            {
                objItem[2].GetComponent<Image>().color = ButtonOff;
            }
            else
            {
                objItem[2].GetComponent<Image>().color = ButtonOn;
            }
        }
    }

    /// <summary>
    /// 스킬 버튼 클릭하면 되는 함수.
    /// </summary>
    /// <param name="_eSkillColor"></param>
    public void ClickSkill(SkillManager.SkillColor _eSkillColor)
    {
        int nSkillColor = (int)_eSkillColor;

        bSkillReady[nSkillColor] = false;
        objSkillAnimation[nSkillColor].SetBool("UseSkill", true);
        objSkillParent[nSkillColor].transform.Find("-Button").gameObject.SetActive(true);

        // The character is destroyed once its current animation state ends; Update creates a new
        // one on a later frame.
        Destroy(objSkillAnimation[nSkillColor].gameObject, objSkillAnimation[nSkillColor].GetCurrentAnimatorStateInfo(0).length);

        Destroy(objReadyOn[nSkillColor], 0f);
    }
}
