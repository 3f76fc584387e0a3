using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SOLVITIX;

// 게임 씬 진행 : 스테이지 로드, 매니저 초기화, 게임 상태.
public class GameManager : MonoBehaviour
{
    public enum GameState
    {
        Loading,
        Ready,              // 조준, 발사 대기
        Shoot,              // 버블이 날아가는 중
        BubbleProcess,      // 터지고 떨어지는 중
        GameClearShoot,     // 클리어 : 남은 버블 정산
        GameClear,
        GameOver,
        SheetDownLoad,      // 씬을 떠나는 중
    }

    private static GameManager s_Instance = null;
    /// <summary>
    /// eGameState is static, so it outlives the scene. Awake sets it back to Loading, so a reloaded
    /// scene never starts in the last state of the previous one.
    /// </summary>
    private static GameState eGameState = GameState.Loading;

    public Sprite[] sprBackgroundImage = new Sprite[(int)BGNum.BGMax];

    [SerializeField] PlayerManager playerManager;
    [SerializeField] ScoreManager scoreManager;
    [SerializeField] SkillManager skillManager;
    [SerializeField] SkillProcess skillProcess;
    [SerializeField] ButtonManager buttonManager;
    [SerializeField] ParticleManager particleManager;
    [SerializeField] TutorialManager tutorialManager;
    [SerializeField] SharkBabyMananger sharkBabyManager;
    [SerializeField] BubbleManager bubbleManager;
    [SerializeField] Catapult catapult;

    public static GameManager Instance
    {
        get { return s_Instance; }
    }

    public static GameState GetGameState()
    {
        return eGameState;
    }

    public static void ChangeState(GameState _State)
    {
        eGameState = _State;
    }

    void Awake()
    {
        // Instance points at the GameManager that ran Awake last. Nothing here clears it when the
        // scene unloads.
        s_Instance = this;
        eGameState = GameState.Loading;
    }

    IEnumerator Start()
    {
        // 다른 매니저들의 Start (ButtonManager 의 아이템 버튼 찾기) 가 끝난 뒤.
        yield return null;

        // A stored OpenLevel below 1, or none at all, gives level 1.
        GlobalData.nCurrentLevel = Mathf.Max(1, PlayerPrefs.GetInt("OpenLevel", 1));
        // GameObject.Find sees only active objects, so a layer object that is missing or inactive
        // leaves its GlobalData field null.
        InitGlobalData();
        if (!LevelData.Load(GlobalData.nCurrentLevel))
        {
            // GameLoading is set on this failure path too, just as after a successful load, before
            // going back to the menu.
            PlayerPrefs.SetInt("GameLoading", 1);
            GoMenu();
            yield break;
        }

        BubbleOctopus.Init();
        BubbleOctopus.bOctopusProcess = false;
        BubbleRescue.ResetRescuePopCount();
        PopupGameOver.ResetContinueCount();

        // Each manager gets InitInstance before its Init.
        scoreManager.InitInstance();
        scoreManager.Init();
        playerManager.InitInstance();
        playerManager.Init();
        skillManager.InitInstance();
        skillManager.Init();
        skillProcess.InitInstance();
        skillProcess.Init();
        skillProcess.ResetSkillCount();
        particleManager.InitInstance();
        particleManager.Init();
        sharkBabyManager.InitInstance();
        sharkBabyManager.Init();
        tutorialManager.InitInstance();
        tutorialManager.Init();
        buttonManager.InitInstance();
        buttonManager.Init();

        // The UI updaters are optional: a scene without one skips it.
        UIUpdaterCatapult uiCatapult_ = FindObjectOfType<UIUpdaterCatapult>();
        if (uiCatapult_ != null)
        {
            uiCatapult_.InitInstance();
            uiCatapult_.Init();
        }
        UIUpdaterTop uiTop_ = FindObjectOfType<UIUpdaterTop>();
        if (uiTop_ != null)
            uiTop_.Init();
        UIUpdaterBottom uiBottom_ = FindObjectOfType<UIUpdaterBottom>();
        if (uiBottom_ != null)
            uiBottom_.Init();

        bubbleManager.InitInstance();
        bubbleManager.Init();
        playerManager.CheckRescueCount(true);
        catapult.InitInstance();
        catapult.Init();

        // A background index outside sprBackgroundImage leaves the scene's sprite unchanged.
        // Otherwise "-Map_Background" must exist and be active.
        int nBackground_ = Stage.GetStageBG(GlobalData.nCurrentLevel);
        if (nBackground_ >= 0 && nBackground_ < sprBackgroundImage.Length)
        {
            GameObject.Find("-Map_Background").GetComponent<Image>().sprite = sprBackgroundImage[nBackground_];
        }
        // The track is offset from BG_GAME1 by the stage's BGM value: a value of 2 plays BG_GAME1
        // + 2.
        Sound.PlayBgm(Sound.eType.BG_GAME1 + Stage.GetStageBGM(GlobalData.nCurrentLevel));

        PlayerPrefs.SetInt("GameLoading", 1);

        // The state stays Loading until every init above has run.
        ChangeState(GameState.Ready);
        CheckTutorial();
    }

    void InitGlobalData()
    {
        GlobalData.canvasGameUI = GameObject.Find("-GameUI");

        GlobalData.objGameUIMapFixed = GameObject.Find("-MapFixed");
        GlobalData.objGameUIBubbleBack = GameObject.Find("-BubbleBack");
        GlobalData.objGameUIBubble = GameObject.Find("-Bubble");
        GlobalData.objGameUIBubbleFront = GameObject.Find("-BubbleFront");
        GlobalData.objGameUIBubbleEffect2 = GameObject.Find("-BubbleEffect2");
        GlobalData.objGameUIPopBubble = GameObject.Find("-PopBubble");
        GlobalData.objGameUIScoreEffect = GameObject.Find("-ScoreEffect");
        GlobalData.objGameUISkillEffect = GameObject.Find("-SkillEffect");
        GlobalData.objJellyfishUI = GameObject.Find("-JellyfishUI");
        GlobalData.objGameUIBubbleTutorial = GameObject.Find("-BubbleTutorial");
        GlobalData.objTutorialBoxUI = GameObject.Find("-TutorialBoxUI");
        GlobalData.objPlayerCharactor = GameObject.Find("-PlayerCharactor");
        GlobalData.objGameUICatapult = GameObject.Find("-Catapult");
    }

    void CheckTutorial()
    {
        // The tutorial depends on level and shot count, so it is checked again after every turn.
        int nXMLID_ = tutorialManager.GetTutorialXMLID(GlobalData.nCurrentLevel, catapult.GetShotCount());
        // A tutorial starts only for a positive ID that has a TextAsset at
        // Resources/Parameters/Tutorial/{id}.
        if (nXMLID_ > 0 && Resources.Load("Parameters/Tutorial/" + nXMLID_, typeof(TextAsset)) != null)
        {
            tutorialManager.SetTutorialData(nXMLID_);
            tutorialManager.TutorialInit();
        }
    }

    #region Turn
    // 한 발의 처리가 끝났을 때 (BubbleManager 가 부른다)
    public void TurnEnd(bool _bPop)
    {
        StartCoroutine(TurnEndRoutine(_bPop));
    }

    IEnumerator TurnEndRoutine(bool _bPop)
    {
        playerManager.ShowPlusMinus();
        // The clear and game-over checks wait until the bubble manager's turn update has finished.
        yield return StartCoroutine(bubbleManager.TurnUpdate(_bPop));

        // Clear is checked before the shot count, so clearing on the last shot wins over game
        // over.
        if (IsStageClear())
        {
            StartCoroutine(GameClearRoutine());
            yield break;
        }

        if (playerManager.GetShootCount() <= 0)
        {
            GameOver();
            yield break;
        }

        // Hurry-up is shown once, when 5 or fewer remain. Continue resets the flag, so it can show
        // again.
        if (!playerManager.GetHurryUp() && playerManager.GetShowCount() <= 5)
            playerManager.ShowHurryUp();
        playerManager.CreateJellyfish();

        // Only a turn that neither clears nor ends the game reloads and returns to Ready.
        catapult.Reload();
        ChangeState(GameState.Ready);
        CheckTutorial();
    }

    // 구출 버블을 다 구하면 클리어 (구출 버블이 없는 판은 버블을 다 없애면).
    bool IsStageClear()
    {
        // With rescue bubbles, the bubbles left over don't matter. Without them, the stage needs
        // no active object tagged Bubble.
        if (playerManager.GetRescueMaxCount() > 0)
            return playerManager.CheckRescueCount() == 0;
        return GameObject.FindGameObjectsWithTag("Bubble").Length == 0;
    }

    IEnumerator GameClearRoutine()
    {
        ChangeState(GameState.GameClearShoot);
        // Half-second pauses come before and after the leftover bubbles are shot off.
        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(bubbleManager.ClearShootRoutine(Catapult.vShootPosition));
        yield return new WaitForSeconds(0.5f);

        ChangeState(GameState.GameClear);
        Popup.Make<PopupStageClear>("PopupStageClear").Show(GlobalData.canvasGameUI.GetComponent<RectTransform>(),
            GlobalData.nCurrentLevel, scoreManager.GetCurrentScore(), GoMenu, Retry, Next);
    }

    void GameOver()
    {
        ChangeState(GameState.GameOver);
        Popup.Make<PopupGameOver>("PopupGameOver").Show(GlobalData.canvasGameUI.GetComponent<RectTransform>(),
            GlobalData.nCurrentLevel, scoreManager.GetCurrentScore(), GoMenu, Retry, Continue);
    }

    void Continue()
    {
        // The balance value is cast to int, so a fractional turn count is truncated.
        playerManager.ShowContinuePlus((int)Balance.GetVaule(Balance.eType.CONTINUE_TURN_QTY));
        playerManager.SetHurryUp(false);
        catapult.Reload();
        ChangeState(GameState.Ready);
    }

    void GoMenu()
    {
        sharkBabyManager.ClearSharkBaby();
        ChangeState(GameState.SheetDownLoad);
        SceneManager.LoadScene("Menu");
    }

    void Retry()
    {
        OpenStage(GlobalData.nCurrentLevel);
    }

    void Next()
    {
        OpenStage(GlobalData.nCurrentLevel + 1);
    }

    void OpenStage(int _nStage)
    {
        sharkBabyManager.ClearSharkBaby();
        ChangeState(GameState.SheetDownLoad);
        // Retry and Next only store OpenLevel and reload the scene, and Start reads the value
        // there. A level with no file sends the player back to the menu.
        PlayerPrefs.SetInt("OpenLevel", _nStage);
        LoadingCanvas.LoadScene("Game", "Game");
    }
    #endregion
}
