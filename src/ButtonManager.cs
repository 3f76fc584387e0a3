/*
 * Runs the in-game button bar: pause, catapult swap, four colored skills and three consumable
 * items. InitInstance keeps one instance in s_Instance. Start finds the three item images by name
 * and hooks the Android back key to pause. Init needs those images, so it must run after Start; it
 * locks items by stage and loads the purchase effect prefab. Each handler checks game state and
 * the tutorial before acting. Item use either spends a saved count and reports analytics, or opens
 * the item shop, whose callback plays a purchase effect. Update keeps the third item image dimmed
 * while SkillManager reports code 11111.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using SOLVITIX;
using UnityEngine.Analytics;

public class ButtonManager : MonoBehaviour
{
	/// <summary>
	/// Set by InitInstance, not by Awake or Start, so Instance stays null until some caller runs
	/// InitInstance.
	/// </summary>
	private static ButtonManager s_Instance = null;

    //flag
    public bool bPurchaseCheck = false;

    //item
    public int nItemStage0 = 11;
    /// <summary>
    /// Each item unlocks once the current level reaches its stage number; see Init for how the lock
    /// is applied.
    /// </summary>
    public int nItemStage1 = 12;
    public int nItemStage2 = 13;
    /// <summary>
    /// Filled by Start from the scene objects named "-Item00", "-Item01" and "-Item02". Init,
    /// Update and every item handler use them, so none of these may run before Start.
    /// </summary>
    private Image imgItem00;
    private Image imgItem01;
    private Image imgItem02;
    /// <summary>
    /// Half-brightness tint, used both for locked items and for items whose effect is already
    /// active.
    /// </summary>
    Color colorDim = new Color(0.5f, 0.5f, 0.5f, 1);
    /// <summary>
    /// Loaded in Init and cloned in the item shop callbacks. If Init has not run, those callbacks
    /// have nothing to instantiate.
    /// </summary>
    GameObject objBuyItemEffect;

    //popup
    public PopupPause objPopupPause = null;

    public static ButtonManager Instance
    {
        get { return s_Instance; }
    }

    /// <summary>
    /// Goes through UnityEngine.Object's bool conversion, so an instance that Unity has destroyed
    /// also reports false.
    /// </summary>
    public static bool IsInstance()
    {
        return s_Instance ? true : false;
    }

    /// <summary>
    /// The first caller becomes the singleton. A later duplicate destroys its own GameObject, which
    /// Unity removes at the end of the frame, and the first instance stays in place.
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

    void Start()
    {
        // GameObject.Find only sees active objects. If an item object is missing or inactive,
        // GetComponent is called on null and Start throws before the back key is registered.
        imgItem00 = GameObject.Find("-Item00").GetComponent<Image>();
        imgItem01 = GameObject.Find("-Item01").GetComponent<Image>();
        imgItem02 = GameObject.Find("-Item02").GetComponent<Image>();

        // Clearing first drops back-key handlers left over from an earlier scene, so the back key
        // on this screen only opens pause.
        AndroidKeyMgr.Instance.Clear();
        AndroidKeyMgr.Instance.AddBackKeyEvent(ButtonPause);
    }

    /// <summary>
    /// For each item, a level from 1 up to one below its stage is locked. The image is dimmed, its
    /// Button disabled, the count hidden and the lock label shown with the unlock stage. Example
    /// with level 12: item0 (12 &lt; 11 false) and item1 (12 &lt; 12 false) stay open, while item2
    /// is locked and shows "13". Level 0 fails the "&gt; 0" test, so nothing is locked there.
    /// </summary>
    public void Init()
    {
        #region Item Lock Set
        if (GlobalData.nCurrentLevel < nItemStage0 && GlobalData.nCurrentLevel > 0)
        {
            imgItem00.color = colorDim;
            imgItem00.GetComponent<Button>().enabled = false;
            imgItem00.transform.Find("CountBoard").gameObject.SetActive(false);
            imgItem00.transform.Find("TextLock").gameObject.SetActive(true);
            imgItem00.transform.Find("TextLock").Find("TextNum").GetComponent<Text>().text = nItemStage0.ToString();
        }
        else
            imgItem00.transform.Find("TextLock").gameObject.SetActive(false);

        if (GlobalData.nCurrentLevel < nItemStage1 && GlobalData.nCurrentLevel > 0)
        {
            imgItem01.color = colorDim;
            imgItem01.GetComponent<Button>().enabled = false;
            imgItem01.transform.Find("CountBoard").gameObject.SetActive(false);
            imgItem01.transform.Find("TextLock").gameObject.SetActive(true);
            imgItem01.transform.Find("TextLock").Find("TextNum").GetComponent<Text>().text = nItemStage1.ToString();
        }
        else
            imgItem01.transform.Find("TextLock").gameObject.SetActive(false);

        if (GlobalData.nCurrentLevel < nItemStage2 && GlobalData.nCurrentLevel > 0)
        {
            imgItem02.color = colorDim;
            imgItem02.GetComponent<Button>().enabled = false;
            imgItem02.transform.Find("CountBoard").gameObject.SetActive(false);
            imgItem02.transform.Find("TextLock").gameObject.SetActive(true);
            imgItem02.transform.Find("TextLock").Find("TextNum").GetComponent<Text>().text = nItemStage2.ToString();
        }
        else
            imgItem02.transform.Find("TextLock").gameObject.SetActive(false);
        #endregion

        // Must load here because the shop callbacks in the item handlers instantiate this prefab.
        objBuyItemEffect = (GameObject)Resources.Load("Prefabs/Ingame/ef_plus_item", typeof(GameObject));
    }

    /// <summary>
    /// Runs only once the third item is unlocked, so the lock dimming set by Init is never
    /// overwritten. It dims the image while SkillManager reports skill code 11111 and restores
    /// white otherwise. ButtonItem2 rejects presses under the same condition.
    /// </summary>
    private void Update()
    {
        if (GlobalData.nCurrentLevel >= nItemStage2)
        {
            if (SkillManager.Instance != null && SkillManager.Instance.GetSkillCode() == 11111)
                imgItem02.color = colorDim;
            else
                imgItem02.color = new Color(1, 1, 1, 1);
        }
    }

    /// <summary>
    /// Both singletons must exist. During the tutorial the swap only starts on a step where
    /// IsTutorialSwap allows it.
    /// </summary>
    public void ButtonSwap()
    {
        if (Catapult.Instance != null && TutorialManager.Instance != null)
        {
            if (TutorialManager.Instance.IsTutorial() == false || 
                TutorialManager.Instance.IsTutorialSwap() == true)
                Catapult.Instance.SwapStart();
        }
    }

    /// <summary>
    /// Level 6 bypasses the tutorial skill check, so red stays usable there on every tutorial step.
    /// </summary>
    public void ButtonSkill0()
    {
        if (TutorialManager.Instance != null)
        {
            if (TutorialManager.Instance.IsTutorial() == false
                || TutorialManager.Instance.IsTutorialSkill(SkillManager.SkillColor.Red) == true
                || GlobalData.nCurrentLevel == 6) // 튜토리얼에서 스킬 항상켜짐
            {
                // On levels other than 6, the tutorial moves to its next step once the current
                // step reports complete.
                if(GlobalData.nCurrentLevel != 6)
                {
                    SkillManager.Instance.SetSkill(SkillManager.SkillColor.Red);

                    if (TutorialManager.Instance.IsTutorial() && TutorialManager.Instance.IsTutorialComplet())
                        TutorialManager.Instance.TutorialNext();
                }
                else if(GlobalData.nCurrentLevel == 6)
                {
                    // 항상켜짐
                    if (TutorialManager.Instance.IsTutorial())
                    {
                        // The extra true argument is passed only during the level 6 tutorial.
                        SkillManager.Instance.SetSkill(SkillManager.SkillColor.Red, true);
                    }
                    else
                    {
                        SkillManager.Instance.SetSkill(SkillManager.SkillColor.Red);
                    }


                    // On level 6, the tutorial also waits until the last text of the step is
                    // showing before it advances.
                    if (TutorialManager.Instance.IsTutorial() && TutorialManager.Instance.IsTutorialComplet() && TutorialManager.Instance.IsLastText())
                        TutorialManager.Instance.TutorialNext();
                }

            }
        }            
    }

    /// <summary>
    /// Yellow skill. It follows the same gate as the other non-red skills: always allowed outside
    /// the tutorial, and inside it only on a step that asks for this color.
    /// </summary>
    public void ButtonSkill1()
    {
        if (TutorialManager.Instance != null)
        {
            if (TutorialManager.Instance.IsTutorial() == false 
                || TutorialManager.Instance.IsTutorialSkill(SkillManager.SkillColor.Yellow) == true)
            {
                SkillManager.Instance.SetSkill(SkillManager.SkillColor.Yellow);

                if (TutorialManager.Instance.IsTutorial() && TutorialManager.Instance.IsTutorialComplet())
                    TutorialManager.Instance.TutorialNext();
            }
        }
    }

    /// <summary>
    /// Green skill, with the same tutorial gate and step advance as yellow.
    /// </summary>
    public void ButtonSkill2()
    {
        if (TutorialManager.Instance != null)
        {
            if (TutorialManager.Instance.IsTutorial() == false 
                || TutorialManager.Instance.IsTutorialSkill(SkillManager.SkillColor.Green) == true)
            {
                SkillManager.Instance.SetSkill(SkillManager.SkillColor.Green);

                if (TutorialManager.Instance.IsTutorial() && TutorialManager.Instance.IsTutorialComplet())
                    TutorialManager.Instance.TutorialNext();
            }
        }
    }

    /// <summary>
    /// Blue skill, with the same tutorial gate and step advance as yellow.
    /// </summary>
    public void ButtonSkill3()
    {
        if (TutorialManager.Instance != null)
        {
            if (TutorialManager.Instance.IsTutorial() == false
                || TutorialManager.Instance.IsTutorialSkill(SkillManager.SkillColor.Blue) == true)
            {
                SkillManager.Instance.SetSkill(SkillManager.SkillColor.Blue);

                if (TutorialManager.Instance.IsTutorial() && TutorialManager.Instance.IsTutorialComplet())
                    TutorialManager.Instance.TutorialNext();
            }
        }
    }

    /// <summary>
    /// Presses are ignored unless the game is in Ready state.
    /// </summary>
    public void ButtonItem0()
    {
        if (GameManager.GetGameState() != GameManager.GameState.Ready)
            return;
        // While the super guide effect is already on, a second press is rejected, so one count
        // buys one activation.
        if (PlayerManager.Instance.GetItemSuperGuide() == true)
            return;

        if (TutorialManager.Instance != null)
        {
            // Tutorial use costs no item and sends no analytics. It only works on the step that
            // asks for item0.
            if (TutorialManager.Instance.IsTutorial())
            {
                if (TutorialManager.Instance.IsTutorialItem0() == true)
                {
                    imgItem00.color = colorDim;
                    SkillProcess.Instance.ItemUseEffect00(Vector3.zero, GlobalData.objGameUISkillEffect.transform);
                    ParticleManager.Instance.ParticleSkillReady(SkillManager.SkillColor.Red, Vector3.zero);
                    PlayerManager.Instance.SetItemSuperGuide(true);
                    Sound.PlayEff(Sound.eType.FX_USE_ITEM);
                    if (TutorialManager.Instance.IsTutorial() && TutorialManager.Instance.IsTutorialComplet())
                        TutorialManager.Instance.TutorialNext();
                }
            }
            else
            {
                // Outside the tutorial, ITEM1 is spent only when the saved count is above zero.
                // The new count is saved at once, then the quest, effects and analytics follow.
                if (Item.GetCnt(Item.eItem.ITEM1) > 0)
                {
                    Item.SetCnt(Item.eItem.ITEM1, Item.GetCnt(Item.eItem.ITEM1) - 1);
                    Item.Save();

                    QuestMission.QuestComplet(QuestMission.MISSION_TYPE.USE_ITEM1);

                    imgItem00.color = colorDim;
                    SkillProcess.Instance.ItemUseEffect00(Vector3.zero, GlobalData.objGameUISkillEffect.transform);
                    ParticleManager.Instance.ParticleSkillReady(SkillManager.SkillColor.Red, Vector3.zero);
                    PlayerManager.Instance.SetItemSuperGuide(true);
                    Sound.PlayEff(Sound.eType.FX_USE_ITEM);

					// The same event name and stage value go to both Unity Analytics and Firebase.
					Analytics.CustomEvent ("ITEM1_USE", new Dictionary<string, object> { { "Stage", GlobalData.nCurrentLevel} });

					FirebaseManager.SendEvent ("ITEM1_USE", "Stage", GlobalData.nCurrentLevel);
                }
                else
                {
                    // With no ITEM1 left, the press opens the item shop on the game UI canvas
                    // instead.
                    Sound.PlayEff(Sound.eType.FX_CLICK);
                    Popup.Make<PopupItemShop>("PopupItemShop").
                        Show(GlobalData.canvasGameUI.GetComponent<RectTransform>(), Item.eItem.ITEM1, delegate () {

                            // The buy flag is checked and then cleared, so the effect plays once
                            // per purchase and not again on a later callback.
                            if (PopupItemShop.GetBuyClick() == true)
                            {
                                PopupItemShop.SetBuyClick(false);
                                GameObject objBuyItemEffectclone;
                                // The clone is created under the item image so it picks up that
                                // position. Its scale is then reset and it is moved to the fixed
                                // map UI layer.
                                objBuyItemEffectclone = (GameObject)Instantiate(objBuyItemEffect, imgItem00.transform);
                                objBuyItemEffectclone.transform.localScale = Vector3.one;
                                objBuyItemEffectclone.transform.SetParent(GlobalData.objGameUIMapFixed.transform);
                                Animator ani = objBuyItemEffectclone.transform.Find("ef_combo_text").GetComponent<Animator>();
                                ani.enabled = true;
                                // The clone is destroyed after the length of the layer 0 state its
                                // Animator is in right after being enabled.
                                Destroy(objBuyItemEffectclone, ani.GetCurrentAnimatorStateInfo(0).length);
                            }

                        });
                }
            }
        }
    }

    /// <summary>
    /// Same flow as ButtonItem0, for ITEM2 and the extra bubble effect. This handler reads
    /// TutorialManager.Instance without a null check, so that instance must exist before the button
    /// is pressed.
    /// </summary>
    public void ButtonItem1()
    {
        if (GameManager.GetGameState() != GameManager.GameState.Ready)
            return;
        if (PlayerManager.Instance.GetItemExtraBubble() == true)
            return;

        if (TutorialManager.Instance.IsTutorial())
        {            
            if (TutorialManager.Instance.IsTutorialItem1() == true)
            {
                imgItem01.color = colorDim;
                SkillProcess.Instance.ItemUseEffect01(Vector3.zero, GlobalData.objGameUISkillEffect.transform);
                ParticleManager.Instance.ParticleSkillReady(SkillManager.SkillColor.Yellow, Vector3.zero);
                PlayerManager.Instance.SetItemExtraBubble(true);
                Sound.PlayEff(Sound.eType.FX_USE_ITEM);
                if (TutorialManager.Instance.IsTutorial() && TutorialManager.Instance.IsTutorialComplet())
                    TutorialManager.Instance.TutorialNext();
            }
        }
        else
        {
            // Decrements and saves ITEM2 before any effect plays.
            if (Item.GetCnt(Item.eItem.ITEM2) > 0)
            {
                Item.SetCnt(Item.eItem.ITEM2, Item.GetCnt(Item.eItem.ITEM2) - 1);
                Item.Save();

                QuestMission.QuestComplet(QuestMission.MISSION_TYPE.USE_ITEM2);

                imgItem01.color = colorDim;
                SkillProcess.Instance.ItemUseEffect01(Vector3.zero, GlobalData.objGameUISkillEffect.transform);
                ParticleManager.Instance.ParticleSkillReady(SkillManager.SkillColor.Yellow, Vector3.zero);
                PlayerManager.Instance.SetItemExtraBubble(true);
                Sound.PlayEff(Sound.eType.FX_USE_ITEM);

				// Reports ITEM2 use with the current stage to both analytics services.
				Analytics.CustomEvent ("ITEM2_USE", new Dictionary<string, object> { { "Stage", GlobalData.nCurrentLevel} });
				FirebaseManager.SendEvent ("ITEM2_USE", "Stage", GlobalData.nCurrentLevel);
            }
            else
            {
                Sound.PlayEff(Sound.eType.FX_CLICK);
                Popup.Make<PopupItemShop>("PopupItemShop").
                    Show(GlobalData.canvasGameUI.GetComponent<RectTransform>(), Item.eItem.ITEM2, delegate () {

                        // One-shot purchase effect over the second item image, handled the same
                        // way as in ButtonItem0.
                        if (PopupItemShop.GetBuyClick() == true)
                        {
                            PopupItemShop.SetBuyClick(false);
                            GameObject objBuyItemEffectclone;
                            objBuyItemEffectclone = (GameObject)Instantiate(objBuyItemEffect, imgItem01.transform);
                            objBuyItemEffectclone.transform.localScale = Vector3.one;
                            objBuyItemEffectclone.transform.SetParent(GlobalData.objGameUIMapFixed.transform);
                            Animator ani = objBuyItemEffectclone.transform.Find("ef_combo_text").GetComponent<Animator>();
                            ani.enabled = true;
                            Destroy(objBuyItemEffectclone, ani.GetCurrentAnimatorStateInfo(0).length);
                        }
                        
                    });
            }
        }
    }

    /// <summary>
    /// Same structure as ButtonItem0, for ITEM3. Instead of a player flag, it is blocked by skill
    /// code 11111, and the image is not dimmed here; Update does that.
    /// </summary>
    public void ButtonItem2()
    {
        if (GameManager.GetGameState() != GameManager.GameState.Ready)
            return;
        if (SkillManager.Instance.GetSkillCode() == 11111)
            return;

        if (TutorialManager.Instance != null)
        {
            if (TutorialManager.Instance.IsTutorial())
            {            
                if (TutorialManager.Instance.IsTutorialItem2() == true)
                {
                    // Tutorial path: plays the whale effect and uses the item skill without
                    // spending a count.
                    SkillProcess.Instance.SkillEffectWhale(Vector3.zero, GlobalData.objGameUISkillEffect.transform);
                    ParticleManager.Instance.ParticleSkillReady(SkillManager.SkillColor.Blue, Vector3.zero);
                    SkillManager.Instance.UseItemSkill();
                    Sound.PlayEff(Sound.eType.FX_USE_ITEM);
                    if (TutorialManager.Instance.IsTutorial() && TutorialManager.Instance.IsTutorialComplet())
                        TutorialManager.Instance.TutorialNext();
                }
            }
            else
            {
                // Spends ITEM3 only when at least one is saved, then records the quest before the
                // effects play.
                if (Item.GetCnt(Item.eItem.ITEM3) > 0)
                {
                    Item.SetCnt(Item.eItem.ITEM3, Item.GetCnt(Item.eItem.ITEM3) - 1);
                    Item.Save();

                    QuestMission.QuestComplet(QuestMission.MISSION_TYPE.USE_ITEM3);

                    SkillProcess.Instance.SkillEffectWhale(Vector3.zero, GlobalData.objGameUISkillEffect.transform);
                    ParticleManager.Instance.ParticleSkillReady(SkillManager.SkillColor.Blue, Vector3.zero);
                    SkillManager.Instance.UseItemSkill();
                    Sound.PlayEff(Sound.eType.FX_USE_ITEM);

					// Reports ITEM3 use with the current stage to both analytics services.
					Analytics.CustomEvent ("ITEM3_USE", new Dictionary<string, object> { { "Stage", GlobalData.nCurrentLevel} });
					FirebaseManager.SendEvent ("ITEM3_USE", "Stage", GlobalData.nCurrentLevel);
                }
                else
                {
                    Sound.PlayEff(Sound.eType.FX_CLICK);
                    Popup.Make<PopupItemShop>("PopupItemShop").
                        Show(GlobalData.canvasGameUI.GetComponent<RectTransform>(), Item.eItem.ITEM3, delegate () {

                            // One-shot purchase effect over the third item image, handled the same
                            // way as in ButtonItem0.
                            if (PopupItemShop.GetBuyClick() == true)
                            {
                                PopupItemShop.SetBuyClick(false);
                                GameObject objBuyItemEffectclone;
                                objBuyItemEffectclone = (GameObject)Instantiate(objBuyItemEffect, imgItem02.transform);
                                objBuyItemEffectclone.transform.localScale = Vector3.one;
                                objBuyItemEffectclone.transform.SetParent(GlobalData.objGameUIMapFixed.transform);
                                Animator ani = objBuyItemEffectclone.transform.Find("ef_combo_text").GetComponent<Animator>();
                                ani.enabled = true;
                                Destroy(objBuyItemEffectclone, ani.GetCurrentAnimatorStateInfo(0).length);
                            }

                        });
                }
            }
        }
    }

    /// <summary>
    /// Also called by the Android back key, as registered in Start. It only works in Ready state.
    /// </summary>
    public void ButtonPause()
    {
        if (GameManager.GetGameState() != GameManager.GameState.Ready)
            return;

        // A new popup is made only while objPopupPause holds none, so repeated presses do not
        // stack pause popups.
        if (objPopupPause == null)
        {
            Sound.PlayEff(Sound.eType.FX_CLICK);
            objPopupPause = Popup.Make<PopupPause>("PopupPause");
            objPopupPause.Show(GlobalData.canvasGameUI.GetComponent<RectTransform>(),
                delegate () {
                    // The first callback leaves to the Menu scene. It clears shark babies first,
                    // starts the async load, and then switches the game state to SheetDownLoad.
                    // The second callback does nothing.
                    SharkBabyMananger.Instance.ClearSharkBaby();
                    SceneManager.LoadSceneAsync("Menu");
                    GameManager.ChangeState(GameManager.GameState.SheetDownLoad);
                },
                delegate () { });
        }
    }

    public void ButtonShellBox()
    {
        
    }
}
