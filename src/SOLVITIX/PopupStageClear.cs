/*
 * Runs the stage-clear result popup. Show saves the score, pays first-clear gold, reports quests,
 * analytics and achievements, sets up the result-box gauge and then starts ShowRoutine.
 * ShowRoutine plays the background intro, reveals the stars, animates the gauge and opens each box
 * whose threshold this clear crossed. The bNoTouch flag and the bBoxOpen and bBoxOpenAds flags are
 * shared between that coroutine and the popup callbacks: the coroutine waits on them, and the
 * callbacks clear or set them. Update runs every frame alongside, refreshing the quest and costume
 * badges and the timed gift countdown. The click handlers return at once while bNoTouch is set, so
 * they only act after ShowRoutine finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using System.Collections;

namespace SOLVITIX
{
    public class PopupStageClear : Popup
    {
        /// <summary>
        /// Paired by index with mSuccessStars for the three stars; ShowRoutine turns on exactly one
        /// object of each pair per index.
        /// </summary>
        [SerializeField] GameObject[] mFailStars;
        [SerializeField] GameObject[] mSuccessStars;
        /// <summary>
        /// Three result boxes, indexed 0 to 2 against the RESULTBOX_OPEN1, OPEN2 and OPEN3
        /// thresholds; child 0 of each box is switched on once the gauge has reached that box's
        /// threshold.
        /// </summary>
        [SerializeField] Image[] imgResultBox;
        /// <summary>
        /// Fill of the whole gauge track, computed as a gauge value divided by the RESULTBOX_OPEN3
        /// threshold.
        /// </summary>
        [SerializeField] Image imgResultBoxGage;
        /// <summary>
        /// Shows the gauge still to be added in this clear, relative to GAGE_BALL_MAX and capped at
        /// full.
        /// </summary>
        [SerializeField] Image imgGageBall;
        [SerializeField] Text mTextScore;
        [SerializeField] GameObject mGoldGroup;
        [SerializeField] Text mTextGold;
        [SerializeField] GameObject objPanel;
        [SerializeField] Image imgBGBack;
        [SerializeField] Image imgBGFront;
        [SerializeField] GameObject objResultText;
        [SerializeField] Text textGiftTime;
        [SerializeField] Image imgGiftBox;
        [SerializeField] GameObject objGiftBoxReady;
        /// <summary>
        /// Set by Update when the gift timer has run out; ButtonGift opens the gift flow only while
        /// it is true.
        /// </summary>
        bool bGiftOn = false;
        [SerializeField] GameObject objQuestNew;
        [SerializeField] GameObject objButtonMenu;
        [SerializeField] GameObject objButtonRetry;
        [SerializeField] GameObject objButtonNext;         
        [SerializeField] GameObject objCostumeNew;        
        System.Action mOnMenu;
        System.Action mOnRetry;
        System.Action mOnNext;
        bool bParticleOn = false;
        bool bSkipTouch = false;
        int nSharkWave = 0;
        /// <summary>
        /// Keeps the stage number exactly as passed to Show, before the 1 to MAX_CNT clamp;
        /// ClickNext compares this raw value with Stage.MAX_CNT.
        /// </summary>
        int mStage;
        /// <summary>
        /// Set during the gauge animation when this clear pushes the gauge across a box's
        /// threshold; a box popup callback clears it, which releases the matching wait loop in
        /// ShowRoutine.
        /// </summary>
        bool bBoxOpen1 = false;
        bool bBoxOpen2 = false;
        bool bBoxOpen3 = false;
        /// <summary>
        /// Set only from a reward-video completion callback; ShowRoutine then hides the box popup
        /// and plays OpenAdsBoxRoutine for the same box.
        /// </summary>
        bool bBoxOpenAds1 = false;
        bool bBoxOpenAds2 = false;
        bool bBoxOpenAds3 = false;
        /// <summary>
        /// True for the whole of ShowRoutine; the click handlers return immediately while it is
        /// set.
        /// </summary>
        bool bNoTouch = false;
        /// <summary>
        /// True when the stage already had a score before this clear: no gold is paid, and the
        /// gauge gain is scaled by RETRY_RESULTBOX when nCurrentLevel is above zero.
        /// </summary>
        bool bRetryClear = false;

        /// <summary>
        /// Extra scale the front background starts with: it begins at 1 plus this value (2.5), and
        /// FrontRoutine shrinks it back to 1.
        /// </summary>
        float fFrontScale = 1.5f;
        /// <summary>
        /// Largest number of gauge units moved in one step of the ShowRoutine gauge animation.
        /// </summary>
        int nGageupPerFrame = 3;

        /// <summary>
        /// The three actions are kept here and are later copied into mOnClose by the matching click
        /// handler.
        /// </summary>
        public void Show(RectTransform _parent, int _stage, int _score, System.Action _onMenu, System.Action _onRetry, System.Action _onNext)
        {
            base.Show(_parent);

            mStage = _stage;

            // Resets the count of free continues used, on every clear.
            User.UseFreeContinueCnt = 0;

            mOnMenu = _onMenu;
            mOnRetry = _onRetry;
            mOnNext = _onNext;

            // Only the local _stage is clamped to 1..MAX_CNT; every later Stage lookup uses the
            // clamped value, while mStage keeps the raw one.
            if (_stage < 1)
            {
                _stage = 1;
            }
            else if(_stage > Stage.MAX_CNT)
            {
                _stage = Stage.MAX_CNT;
            }

            // The stage's saved best before this clear; it decides both whether the new score is
            // saved and whether this counts as a first clear.
            int befoerScore = Stage.GetScore(_stage);
            mTextScore.text = _score.ToString("#,#0");

            // The stored score only rises: a lower or equal score leaves the saved best untouched
            // and skips Stage.Save.
            if (_score > befoerScore)
            {
                Stage.SetScore(_stage, _score);
                Stage.Save();
            }
            
            // A zero score hides the gold group; a positive score pays gold only when the stage
            // had no earlier score.
            if (_score > 0)
            {
                // Repeat clear: the label reads x0 and no gold is added.
                if(befoerScore > 0)
                {
                    int nAdd = 0;
                    mTextGold.text = string.Format("x{0}", nAdd.ToString());
                    bRetryClear = true;
                }
                else
                {
                    // First clear: the stage's REWARD is added to User.GOLD and saved at once.
                    mGoldGroup.SetActive(true);
                    int nAdd = Stage.GetBook(_stage).REWARD;
                    mTextGold.text = string.Format("x{0}", nAdd.ToString());
                    bRetryClear = false;
                    User.GOLD = User.GOLD + nAdd;
                    User.Save();
                }
  
            }
            else
            {
                mGoldGroup.SetActive(false);
            }
                
            // Places each box along a 450-unit track from -225 to 225, by its threshold as a share
            // of RESULTBOX_OPEN3. With OPEN1 at 30 and OPEN3 at 100, box 0 sits at -225 + 0.3 *
            // 450 = -90; box 2 always lands at 225.
            imgResultBox[0].rectTransform.transform.localPosition = new Vector3(-225 + Balance.GetVaule(Balance.eType.RESULTBOX_OPEN1) / Balance.GetVaule(Balance.eType.RESULTBOX_OPEN3) *  450, imgResultBox[0].rectTransform.localPosition.y, imgResultBox[0].rectTransform.localPosition.z);
            imgResultBox[1].rectTransform.transform.localPosition = new Vector3(-225 + Balance.GetVaule(Balance.eType.RESULTBOX_OPEN2) / Balance.GetVaule(Balance.eType.RESULTBOX_OPEN3) * 450, imgResultBox[1].rectTransform.localPosition.y, imgResultBox[1].rectTransform.localPosition.z);
            imgResultBox[2].rectTransform.transform.localPosition = new Vector3(-225 + Balance.GetVaule(Balance.eType.RESULTBOX_OPEN3) / Balance.GetVaule(Balance.eType.RESULTBOX_OPEN3) * 450, imgResultBox[2].rectTransform.localPosition.y, imgResultBox[2].rectTransform.localPosition.z);
            // Uses the saved gauge from before this clear's gain.
            imgResultBoxGage.fillAmount = User.SAVE_DATA.nResultBoxGage / Balance.GetVaule(Balance.eType.RESULTBOX_OPEN3);

            // Preview of this clear's gain for the ball; ShowRoutine computes the same value again
            // as an int for the real update.
            float fGageAdd = PlayerManager.Instance.GetResultBoxGage();
            if (bRetryClear && GlobalData.nCurrentLevel > 0)
            {
                // RETRY_RESULTBOX is read as a percentage: a gain of 20 with 50 there becomes 10.
                fGageAdd *= Balance.GetVaule(Balance.eType.RETRY_RESULTBOX) * 0.01f;
            }

            if (fGageAdd >= Balance.GetVaule(Balance.eType.GAGE_BALL_MAX))
            {
                imgGageBall.fillAmount = 1;
            }
            else
            {
                imgGageBall.fillAmount = fGageAdd / Balance.GetVaule(Balance.eType.GAGE_BALL_MAX);
            }

            // The lids show the saved state before the animation: a box's child is on only if the
            // saved gauge already reached that box's threshold.
            if (Balance.GetVaule(Balance.eType.RESULTBOX_OPEN1) > User.SAVE_DATA.nResultBoxGage)
            {
                imgResultBox[0].transform.GetChild(0).gameObject.SetActive(false);
            }
            else
            {
                imgResultBox[0].transform.GetChild(0).gameObject.SetActive(true);
            }
            if (Balance.GetVaule(Balance.eType.RESULTBOX_OPEN2) > User.SAVE_DATA.nResultBoxGage)
            {
                imgResultBox[1].transform.GetChild(0).gameObject.SetActive(false);
            }
            else
            {
                imgResultBox[1].transform.GetChild(0).gameObject.SetActive(true);
            }
            if (Balance.GetVaule(Balance.eType.RESULTBOX_OPEN3) > User.SAVE_DATA.nResultBoxGage)
            {
                imgResultBox[2].transform.GetChild(0).gameObject.SetActive(false);
            }
            else
            {
                imgResultBox[2].transform.GetChild(0).gameObject.SetActive(true);
            }

            // Reset so that a box opens only when this run's gauge animation crosses its
            // threshold.
            bBoxOpen1 = false;
            bBoxOpen2 = false;
            bBoxOpen3 = false;

            // The buttons stay hidden until ShowRoutine ends.
            objButtonMenu.SetActive(false);
            objButtonRetry.SetActive(false);
            objButtonNext.SetActive(false);

            Analytics.CustomEvent("STAGE_CLEAR", new System.Collections.Generic.Dictionary<string, object>
            {
                { "Stage", _stage },
                { "Star",  Stage.GetStarByScore(_stage, _score) }
            });

            FirebaseManager.SendEvent("STAGE_CLEAR",
                                        new Firebase.Analytics.Parameter("Stage", _stage),
                                        new Firebase.Analytics.Parameter("Star", Stage.GetStarByScore(_stage, _score)));            
           
            // Sums the stars of every stage below the current one, as progress for the
            // PERFECT_EASY achievement.
            var nStage = Stage.GetCurrStage();
            var nStarSum = 0;
            for (int i = 1; i < nStage; ++i)
            {
                nStarSum += Stage.GetStar(i);
            }

            QuestMission.QuestComplet(QuestMission.MISSION_TYPE.CLEAR_STAGE);
            QuestDaily.QuestComplet(QuestDaily.DAILY_TYPE.CLEAR_STAGE);
            // A score of 5000 or more completes both the 5000 and the 3000 daily quests, as well
            // as the score mission.
            if (_score >= 5000)
            {
                QuestMission.QuestComplet(QuestMission.MISSION_TYPE.CLEAR_STAGE_SCORE);
                QuestDaily.QuestComplet(QuestDaily.DAILY_TYPE.CLEAR_STAGE_SCORE5000);
            }
            if (_score >= 3000)
            {
                QuestDaily.QuestComplet(QuestDaily.DAILY_TYPE.CLEAR_STAGE_SCORE3000);
            }
            if (Stage.GetStarByScore(_stage, _score) == 3)
            {
                QuestMission.QuestComplet(QuestMission.MISSION_TYPE.CLEAR_STAGE_STAR);
                QuestDaily.QuestComplet(QuestDaily.DAILY_TYPE.CLEAR_STAGE_STAR);
            }

            QuestMission.QuestNewImage();
            QuestDaily.QuestNewImage();

            // The achievement is saved only when SetProgress reports a change.
            if (Achievement.SetProgress(Achievement.eAcvType.PERFECT_EASY, nStarSum))
            {
                Achievement.Save();
            }

            User.ReportLeaderboard();
            User.ReportAchievements();

            // The middle banner is always hidden; the top banner shows unless the player has the
            // no-ads flag.
            if (User.SAVE_DATA.is_noads)
            {
                AdsManager.Instance.HideBanner(AdsManager.BANNERTYPE.TOP);
                AdsManager.Instance.HideBanner(AdsManager.BANNERTYPE.MIDDLE);
            }
            else
            {
                AdsManager.Instance.ShowBanner(AdsManager.BANNERTYPE.TOP);
                AdsManager.Instance.HideBanner(AdsManager.BANNERTYPE.MIDDLE);
            }

            // Passes the clamped stage, not mStage.
            StartCoroutine(ShowRoutine(_stage, _score));            
        }

        void Update()
        {
            // Polled every frame, so the quest badge follows the PlayerPrefs flags as soon as any
            // other popup changes them.
            if (PlayerPrefs.GetInt("UPDATE_MISSION", 0) == 1 || PlayerPrefs.GetInt("UPDATE_DAILY", 0) == 1)
            {
                objQuestNew.SetActive(true);
            }
            else
            {
                objQuestNew.SetActive(false);
            }

            var bNew = false;
            // Costume indices 0 to 9 are checked; the first one flagged new lights the badge.
            for (int i = 0; i < 10; ++i)
            {
                if (Costume.GetNewCostume(i))
                {
                    bNew = true;
                    break;
                }
            }

            if (bNew)
            {
                objCostumeNew.SetActive(true);
            }
            else
            {
                objCostumeNew.SetActive(false);
            }
            

            long rawTime = User.SAVE_DATA.gift_time;
            long rawCur = System.DateTime.Now.Ticks;

            // DateTime ticks are 100 ns, so dividing by 10000 turns both values into milliseconds.
            rawTime /= 10000;
            rawCur /= 10000;

            long diff = rawCur - rawTime;
            // TIMEEVENT_CNT is taken as minutes and converted to milliseconds.
            long giftTime = (long)Balance.GetVaule(Balance.eType.TIMEEVENT_CNT) * 60 * 1000;

            // Once the wait has passed, the box shows as ready and bGiftOn allows ButtonGift.
            // Otherwise a dimmed box shows the time remaining.
            if (diff > giftTime)
            {
                textGiftTime.text = string.Empty;
                bGiftOn = true;
                imgGiftBox.gameObject.SetActive(false);
                objGiftBoxReady.SetActive(true);
            }
            else
            {
                objGiftBoxReady.SetActive(false);
                imgGiftBox.gameObject.SetActive(true);
                imgGiftBox.color = new Color(0.35f, 0.35f, 0.35f, 1f);

                // The remaining time is shown as h:mm:ss past an hour, else as m:ss. For example,
                // 3,725,000 ms left is 62 minutes, shown as 1:02:05, while 1,200,000 ms shows
                // 20:00.
                long interval = giftTime - diff;
                int minutes = (int)(interval / 1000 / 60);
                int seconds = (int)(interval / 1000 % 60);
                int hours = 0;

                if (minutes >= 60)
                {
                    hours = minutes / 60;
                    minutes %= 60;
                    textGiftTime.text = hours.ToString() + ":" + minutes.ToString("D2") + ":" + seconds.ToString("D2");
                }
                else
                {
                    textGiftTime.text = minutes.ToString() + ":" + seconds.ToString("D2");
                }
                
                bGiftOn = false;
            }
        }
        
        /// <summary>
        /// Back behaves exactly as the menu button, including the bNoTouch block.
        /// </summary>
        public override void ClickBack()
        {
            ClickMenu();
        }

        public void ClickMenu()
        {
            if (bNoTouch)
                return;

            bParticleOn = false;
            // Sets the StageMenuOn PlayerPrefs flag before the menu callback runs.
            PlayerPrefs.SetInt("StageMenuOn", 1);

            // The chosen action is stored in the base Popup's mOnClose before it is invoked.
            mOnClose = mOnMenu;
            mOnClose();
        }

        public void ClickRetry()
        {
            if (bNoTouch)
                return;

            bParticleOn = false;

            mOnClose = mOnRetry;
            mOnClose();
        }
        
        public void ClickNext()
        {
            if (bNoTouch)
                return;

            // Compares the unclamped mStage. At or past MAX_CNT, this popup hides and a
            // coming-soon popup opens with the menu action as its callback.
            if (mStage < Stage.MAX_CNT)
            {
                bParticleOn = false;

                mOnClose = mOnNext;
                mOnClose();
            }
            else
            {
                bParticleOn = false;

                Hide();

                var objPopupComingSoon = Make<PopupComingSoon>("PopupComingSoon");
                objPopupComingSoon.Show(PARENT, mOnMenu);
            }
        }

        /// <summary>
        /// Runs once per Show. Each step waits for the one before it, so the popup stays blocked
        /// until every box popup and ad flow has finished.
        /// </summary>
        IEnumerator ShowRoutine(int _stage, int _score)
        {
            bNoTouch = true;

            var nBackground = Stage.GetStageBG(GlobalData.nCurrentLevel);
            // A background index outside the sprite array falls back to sprite 0.
            if (nBackground < 0 || nBackground >= GameManager.Instance.sprBackgroundImage.Length)
            {
                nBackground = 0;
            }
            imgBGBack.sprite = GameManager.Instance.sprBackgroundImage[nBackground];

            // Starts the back image transparent and the front image enlarged, so BackRoutine and
            // FrontRoutine animate from these values.
            imgBGBack.color = new Color(1f, 1f, 1f, 0);
            float fScale = 1 + fFrontScale;
            imgBGFront.transform.localScale = new Vector3(fScale, fScale, fScale);

            objPanel.SetActive(false);
            yield return new WaitForSeconds(0.2f);

            Sound.PlayBgm(Sound.eType.BG_RESULT_SUCCESS);
            ResetTouch();
            // The fade-in and the shrink run one after the other, 0.5 s each, not together.
            yield return StartCoroutine(BackRoutine(0.5f));
            yield return StartCoroutine(FrontRoutine(0.5f));

            Instantiate(objResultText, objPanel.transform);

            yield return new WaitForSeconds(0.2f);
            objPanel.SetActive(true);
            yield return new WaitForSeconds(0.5f);


            // Each star shows for 0.5 s before the next. A lit star plays MISSION_STAR1 plus its
            // index, so the three star sounds rely on consecutive enum values.
            int nStar = Stage.GetStarByScore(_stage, _score);
            for (int i = 0; i < 3; ++i)
            {
                if (i < nStar)
                {
                    mFailStars[i].SetActive(false);
                    mSuccessStars[i].SetActive(true);
                    Sound.PlayEff((Sound.eType)((int)Sound.eType.MISSION_STAR1 + i));
                }
                else
                {
                    mFailStars[i].SetActive(true);
                    mSuccessStars[i].SetActive(false);
                }

                float delayTime = 0.0f;
                while (delayTime < 0.5f)
                {
                    delayTime += Time.deltaTime;
                    if (bSkipTouch)
                        break;
                    yield return null;
                }                

                // When bSkipTouch is set, the waiting stops and all three stars jump to their
                // final state at once.
                if (bSkipTouch)
                {
                    for (int j = 0; j < 3; ++j)
                    {
                        if (j < nStar)
                        {
                            mFailStars[j].SetActive(false);
                            mSuccessStars[j].SetActive(true);
                            Sound.PlayEff(Sound.eType.FX_PLUS_BUBBLE);
                        }
                        else
                        {
                            mFailStars[j].SetActive(true);
                            mSuccessStars[j].SetActive(false);
                        }
                    }

                    break;
                }
            }

            // The same gain as the preview in Show, recomputed as an int; the retry scaling
            // truncates, so 15 at 50 percent gives 7.
            int nAddGage = PlayerManager.Instance.GetResultBoxGage();
            if (bRetryClear && GlobalData.nCurrentLevel > 0)
            {
                nAddGage = (int)(nAddGage * Balance.GetVaule(Balance.eType.RETRY_RESULTBOX) / 100.0f);
            }

            int nStartGage = User.SAVE_DATA.nResultBoxGage;
            int nShowGage = User.SAVE_DATA.nResultBoxGage;

            // The new total is saved before the animation. Reaching RESULTBOX_OPEN3 wraps the
            // saved gauge to 0, while the animation keeps counting upward in nShowGage.
            User.SAVE_DATA.nResultBoxGage = nStartGage + nAddGage;

            if (User.SAVE_DATA.nResultBoxGage >= Balance.GetVaule(Balance.eType.RESULTBOX_OPEN3))
            {
                User.SAVE_DATA.nResultBoxGage = 0;
            }
            User.Save();

            // nDelayCount only changes inside the if, so the extra waited frame happens only on
            // the first pass.
            int nDelayCount = 0;

            while (true)
            {
                if (nDelayCount % 2 == 0)
                {
                    nDelayCount++;
                    yield return null;
                }
                // Moves up to nGageupPerFrame units per pass, so a gain of 7 goes 3, 3, 1. A gain
                // of 0 runs one pass and stops.
                var nUp = nGageupPerFrame;
                if (nAddGage < nGageupPerFrame)
                    nUp = nAddGage;

                nAddGage -= nUp;
                nShowGage += nUp;

                if (nAddGage >= Balance.GetVaule(Balance.eType.GAGE_BALL_MAX))
                {
                    imgGageBall.fillAmount = 1;
                }
                else
                {
                    imgGageBall.fillAmount = nAddGage / Balance.GetVaule(Balance.eType.GAGE_BALL_MAX);
                }

                imgResultBoxGage.fillAmount = nShowGage / Balance.GetVaule(Balance.eType.RESULTBOX_OPEN3);

                // A box opens only if this clear crosses its threshold: the shown gauge has
                // reached it and the starting gauge was below it. A box reached in an earlier
                // clear is not opened again.
                if (Balance.GetVaule(Balance.eType.RESULTBOX_OPEN1) <= nShowGage)
                {
                    if (nStartGage < Balance.GetVaule(Balance.eType.RESULTBOX_OPEN1))
                    {
                        imgResultBox[0].transform.GetChild(0).gameObject.SetActive(true);
         
                        bBoxOpen1 = true;
                    }
                }

                if (Balance.GetVaule(Balance.eType.RESULTBOX_OPEN2) <= nShowGage)
                {
                    if (nStartGage < Balance.GetVaule(Balance.eType.RESULTBOX_OPEN2))
                    {
                        imgResultBox[1].transform.GetChild(0).gameObject.SetActive(true);
                 
                        bBoxOpen2 = true;
                    }
                }

                if (Balance.GetVaule(Balance.eType.RESULTBOX_OPEN3) <= nShowGage)
                {
                    if (nStartGage < Balance.GetVaule(Balance.eType.RESULTBOX_OPEN3))
                    {
                        imgResultBox[2].transform.GetChild(0).gameObject.SetActive(true);
                   
                        bBoxOpen3 = true;
                    }
                }

                if (nAddGage <= 0)
                    break;

                yield return null;
            }


            // Boxes are handled in the order 1, 2, 3. Each box finishes, including its ad
            // follow-up, before the next one starts.
            yield return new WaitForSeconds(0.5f);

            if (bBoxOpen1)
            {
                // The cover is created before the effect. The effect is destroyed after 2.1 s,
                // just after the 2 s wait ends.
                GameObject objCover = (GameObject)Instantiate(Resources.Load("Prefabs/Popup/PopupCover", typeof(GameObject)), GlobalData.canvasGameUI.GetComponent<RectTransform>());
                GameObject objGiftBox = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/ef_giftbox00", typeof(GameObject)), GlobalData.canvasGameUI.GetComponent<RectTransform>());

                Destroy(objGiftBox, 2.1f);
                Sound.PlayEff(Sound.eType.FX_GIFTBOX);
                yield return new WaitForSeconds(2f);

                Analytics.CustomEvent("RESULT_BOX_OPEN", new System.Collections.Generic.Dictionary<string, object>
                {
                    { "OPEN", 1 }
                });

                FirebaseManager.SendEvent("RESULT_BOX_OPEN", "OPEN", 1);

                var objPopupResultbox1 = Popup.Make<PopupResultbox>("PopupResultbox");
                // The first callback closes the box normally. The second offers a reward video;
                // only when the video completes does it mark the ad box and release the wait. With
                // no internet or no loaded video, it shows a toast and leaves the popup open.
                objPopupResultbox1.Show(GlobalData.canvasGameUI.GetComponent<RectTransform>(), 1, true, () =>
                {
                    bBoxOpen1 = false;
                }, () =>
                {
                    if (NativeUtil.Instance.IsInternetConnected())
                    {
                        if (AdsManager.Instance.IsLoadedRewardVideo())
                        {
                            AdsManager.Instance.ShowRewardVideo(() =>
                            {
                                bBoxOpenAds1 = true;
                                bBoxOpen1 = false;
                            });
                        }
                        else
                        {
                            NativeUtil.Instance.ShowToast(TextData.GetText(236));
                        }
                    }
                    else
                    {
                        NativeUtil.Instance.ShowToast(TextData.GetText(21));
                    }
                });

                // The cover is removed as soon as the box popup is shown.
                Destroy(objCover);

                QuestDaily.QuestComplet(QuestDaily.DAILY_TYPE.OPEN_BOX);
                QuestDaily.QuestNewImage();
                QuestMission.QuestNewImage();

                // Holds the sequence until one of the popup callbacks clears bBoxOpen1.
                while (bBoxOpen1)
                {
                    yield return null;
                }

                // After a completed video the box popup is still open, so it is hidden here before
                // the ad box plays.
                if (bBoxOpenAds1)
                {
                    objPopupResultbox1.Hide();
                }
            }

            if (bBoxOpenAds1)
            {
                yield return new WaitForSeconds(0.1f);
                yield return StartCoroutine(OpenAdsBoxRoutine(1));
            }

            // Same flow as box 1, with the ef_giftbox03 effect and index 2.
            if (bBoxOpen2)
            {
                GameObject objCover = (GameObject)Instantiate(Resources.Load("Prefabs/Popup/PopupCover", typeof(GameObject)), GlobalData.canvasGameUI.GetComponent<RectTransform>());
                GameObject objGiftBox = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/ef_giftbox03", typeof(GameObject)), GlobalData.canvasGameUI.GetComponent<RectTransform>());

                Destroy(objGiftBox, 2.1f);
                Sound.PlayEff(Sound.eType.FX_GIFTBOX);
                yield return new WaitForSeconds(2f);

                Analytics.CustomEvent("RESULT_BOX_OPEN", new System.Collections.Generic.Dictionary<string, object>
                {
                    { "OPEN", 2 }
                });

                FirebaseManager.SendEvent("RESULT_BOX_OPEN", "OPEN", 2);

                var objPopupResultbox2 = Popup.Make<PopupResultbox>("PopupResultbox");
                objPopupResultbox2.Show(GlobalData.canvasGameUI.GetComponent<RectTransform>(), 2, true, () =>
                {
                    bBoxOpen2 = false;
                }, () =>
                {
                    if (NativeUtil.Instance.IsInternetConnected())
                    {
                        if (AdsManager.Instance.IsLoadedRewardVideo())
                        {
                            AdsManager.Instance.ShowRewardVideo(() =>
                            {
                                bBoxOpenAds2 = true;
                                bBoxOpen2 = false;                                
                            });
                        }
                        else
                        {
                            NativeUtil.Instance.ShowToast(TextData.GetText(236));
                        }
                    }
                    else
                    {
                        NativeUtil.Instance.ShowToast(TextData.GetText(21));
                    }
                });

                Destroy(objCover);

                QuestDaily.QuestComplet(QuestDaily.DAILY_TYPE.OPEN_BOX);
                QuestDaily.QuestNewImage();
                QuestMission.QuestNewImage();

                while (bBoxOpen2)
                {
                    yield return null;
                }

                if (bBoxOpenAds2)
                {
                    objPopupResultbox2.Hide();
                }
            }

            if (bBoxOpenAds2)
            {
                yield return new WaitForSeconds(0.1f);
                yield return StartCoroutine(OpenAdsBoxRoutine(2));
            }

            // Same flow as box 1, with the ef_giftbox01 effect and index 3.
            if (bBoxOpen3)
            {
                GameObject objCover = (GameObject)Instantiate(Resources.Load("Prefabs/Popup/PopupCover", typeof(GameObject)), GlobalData.canvasGameUI.GetComponent<RectTransform>());
                GameObject objGiftBox = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/ef_giftbox01", typeof(GameObject)), GlobalData.canvasGameUI.GetComponent<RectTransform>());

                Destroy(objGiftBox, 2.1f);
                Sound.PlayEff(Sound.eType.FX_GIFTBOX);
                yield return new WaitForSeconds(2f);

                Analytics.CustomEvent("RESULT_BOX_OPEN", new System.Collections.Generic.Dictionary<string, object>
                {
                    { "OPEN", 3 }
                });

                FirebaseManager.SendEvent("RESULT_BOX_OPEN", "OPEN", 3);

                var objPopupResultbox3 = Popup.Make<PopupResultbox>("PopupResultbox");
                objPopupResultbox3.Show(GlobalData.canvasGameUI.GetComponent<RectTransform>(), 3, true, () =>
                {
                    bBoxOpen3 = false;
                }, () =>
                {
                    if (NativeUtil.Instance.IsInternetConnected())
                    {
                        if (AdsManager.Instance.IsLoadedRewardVideo())
                        {
                            AdsManager.Instance.ShowRewardVideo(() =>
                            {
                                bBoxOpenAds3 = true;
                                bBoxOpen3 = false;
                            });
                        }
                        else
                        {
                            NativeUtil.Instance.ShowToast(TextData.GetText(236));
                        }
                    }
                    else
                    {
                        NativeUtil.Instance.ShowToast(TextData.GetText(21));
                    }
                });

                Destroy(objCover);

                QuestDaily.QuestComplet(QuestDaily.DAILY_TYPE.OPEN_BOX);
                QuestDaily.QuestNewImage();
                QuestMission.QuestNewImage();

                while (bBoxOpen3)
                {
                    yield return null;
                }

                if (bBoxOpenAds3)
                {
                    objPopupResultbox3.Hide();
                }
            }

            if (bBoxOpenAds3)
            {
                yield return new WaitForSeconds(0.1f);
                yield return StartCoroutine(OpenAdsBoxRoutine(3));
            }

            User.Save();

            // At stage 15 a review popup opens, unless the saved is_review flag is set.
            if (_stage == 15 && !User.SAVE_DATA.is_review)
            {
                Popup.Make<PopupReview>("PopupReview").Show(PARENT);
            }

            // Unblocks input and shows the result buttons only after every box flow has ended.
            bNoTouch = false;

            objButtonMenu.SetActive(true);
            objButtonRetry.SetActive(true);
            objButtonNext.SetActive(true);
        }

        /// <summary>
        /// Plays the extra box granted by a reward video: the same effect as the normal box, then a
        /// PopupResultbox with false as its third argument. The routine waits until that popup's
        /// first callback fires.
        /// </summary>
        IEnumerator OpenAdsBoxRoutine(int _nBoxNum)
        {
            bool bBoxOpen = false;
            int nBoxColor = 0;
            // Maps the box number to an effect prefab suffix matching ShowRoutine: 1 gives
            // ef_giftbox00, 2 gives 03 and 3 gives 01. Any other number uses 00.
            if (_nBoxNum == 1)
            {
                nBoxColor = 0;
            }
            else if (_nBoxNum == 2)
            {
                nBoxColor = 3;
            }
            else if (_nBoxNum == 3)
            {
                nBoxColor = 1;
            }

            Analytics.CustomEvent("RESULT_BOX_OPEN", new System.Collections.Generic.Dictionary<string, object>
            {
                { "ADS", _nBoxNum }
            });

            FirebaseManager.SendEvent("RESULT_BOX_OPEN", "ADS", _nBoxNum);

            GameObject objCover = (GameObject)Instantiate(Resources.Load("Prefabs/Popup/PopupCover", typeof(GameObject)), GlobalData.canvasGameUI.GetComponent<RectTransform>());
            GameObject objGiftBox = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/ef_giftbox0" + nBoxColor, typeof(GameObject)), GlobalData.canvasGameUI.GetComponent<RectTransform>());

            Destroy(objGiftBox, 2.1f);
            Sound.PlayEff(Sound.eType.FX_GIFTBOX);
            yield return new WaitForSeconds(2f);

            var objPopupResultbox = Popup.Make<PopupResultbox>("PopupResultbox");
            objPopupResultbox.Show(GlobalData.canvasGameUI.GetComponent<RectTransform>(), _nBoxNum, false, () =>
            {
                bBoxOpen = true;
            }, () =>
            {
                
            });

            Destroy(objCover);

            // Only the first callback ends this wait; the second does nothing.
            while (!bBoxOpen)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Fades every Image under cha_shark by multiplying alpha by 0.96 per frame. fProgress
        /// tracks 0.96 raised to the frame count and drops below 0.1 on the 57th frame. On that
        /// frame the factor becomes 0, which clears alpha fully before the object is deactivated.
        /// </summary>
        IEnumerator PlayerCharactorFadeout()
        {
            var objCharactorParent = GlobalData.objPlayerCharactor.transform.Find("cha_shark");

            float fProgress = 1.0f;
            float fAlphaPer = 0.96f;

            while (fProgress > 0.1f)
            {
                fProgress *= fAlphaPer;

                if (fProgress < 0.1f)
                {
                    fAlphaPer = 0.0f;
                }

                for (int i = 0; i < objCharactorParent.childCount; ++i)
                {
                    // Each direct child's Image alpha is scaled by the current factor, so the fade
                    // compounds frame by frame.
                    var img = objCharactorParent.GetChild(i).GetComponent<Image>();
                    img.color = new Color(img.color.r, img.color.g, img.color.b, img.color.a * fAlphaPer);
                }

                yield return null;
            }

            objCharactorParent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Fades imgBGBack's alpha from 0 to 1 over _fTime seconds of frame time; the clamp makes
        /// the last frame land exactly on 1.
        /// </summary>
        IEnumerator BackRoutine(float _fTime)
        {            
            float fTime = 0.0f;
            while (_fTime > fTime)
            {
                fTime += Time.deltaTime;

                float fAlpha = fTime / _fTime;
                if (fAlpha >= 1f)
                {
                    fAlpha = 1f;
                }

                imgBGBack.color = new Color(1f, 1f, 1f, fAlpha);

                yield return null;
            }
        }

        /// <summary>
        /// Shrinks imgBGFront from 1 + fFrontScale down to 1 over _fTime seconds. Halfway through
        /// it is at 1.75, and the clamp stops it at exactly 1 on the final frame.
        /// </summary>
        IEnumerator FrontRoutine(float _fTime)
        {
            float fTime = 0.0f;
            while (_fTime > fTime)
            {
                fTime += Time.deltaTime;

                float fScale = 1 + fFrontScale * (1.0f - fTime / _fTime);
                if (fScale < 1)
                {
                    fScale = 1;
                }

                imgBGFront.transform.localScale = new Vector3(fScale, fScale, fScale);

                yield return null;
            }
        }
        

        public void SkipTouch()
        {
        }

        void ResetTouch()
        {
        }

        /// <summary>
        /// Acts only after ShowRoutine, with a connection and with bGiftOn set. The first callback
        /// of the ad reward popup starts OpenGiftRoutine; when offline, a toast is shown instead.
        /// </summary>
        public void ButtonGift()
        {
            if (bNoTouch)
                return;

            Sound.PlayEff(Sound.eType.FX_CLICK);

            if (NativeUtil.Instance.IsInternetConnected())
            {
                if (bGiftOn)
                {
                    PopupADReward objPopupADReward = Popup.Make<PopupADReward>("PopupADReward");
                    objPopupADReward.Show(GlobalData.canvasGameUI.GetComponent<RectTransform>(), Balance.GetVaule(Balance.eType.TIMEEVENT_ADS_DELAY), () =>
                    {
                        StartCoroutine(OpenGiftRoutine());
                    }, () =>
                    {

                    });
                }
            }
            else
            {
                NativeUtil.Instance.ShowToast(TextData.GetText(21));
            }
        }

        /// <summary>
        /// Opens the quest popup on this popup's parent, blocked while ShowRoutine runs.
        /// </summary>
        public void ButtonQuest()
        {
            if(bNoTouch)
                return;

            Sound.PlayEff(Sound.eType.FX_CLICK);

            PopupQuest objPopupQuest = Popup.Make<PopupQuest>("PopupQuest");
            objPopupQuest.Show(PARENT, true ,() => {

            });
        }

        /// <summary>
        /// Plays the timed gift: the effect, then a PopupGiftbox. Closing it ends the flow. The
        /// second callback, when online, hides the popup and chains ADSRoutine for a further gift.
        /// </summary>
        IEnumerator OpenGiftRoutine()
        {
            bool bAdsShow = false;
            bool bPopupOn = true;

            Analytics.CustomEvent("TIME_BOX_OPEN", new System.Collections.Generic.Dictionary<string, object>
            {
                { "OPEN", 1 }
            });

            FirebaseManager.SendEvent("TIME_BOX_OPEN", "OPEN", 1);

            GameObject objCover = (GameObject)Instantiate(Resources.Load("Prefabs/Popup/PopupCover", typeof(GameObject)), PARENT);
            GameObject objGiftBox = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/ef_giftbox02", typeof(GameObject)), PARENT);

            Destroy(objGiftBox, 2.1f);
            Sound.PlayEff(Sound.eType.FX_GIFTBOX);
            yield return new WaitForSeconds(2f);
            Destroy(objCover);


            PopupGiftbox objPopupGiftbox = Popup.Make<PopupGiftbox>("PopupGiftbox");
            objPopupGiftbox.Show(PARENT, true, () =>
            {
                bPopupOn = false;
            }, () =>
            {
                if (NativeUtil.Instance.IsInternetConnected())
                {
                    objPopupGiftbox.Hide();
                    bAdsShow = true;
                    bPopupOn = false;
                }
                else
                {
                    NativeUtil.Instance.ShowToast(TextData.GetText(21));
                }
            });


            // Waits for either popup callback; a tap on the second while offline only shows a
            // toast and keeps waiting.
            while (bPopupOn)
            {
                yield return null;
            }

            if (bAdsShow)
            {
                StartCoroutine(ADSRoutine());
            }
        }

        /// <summary>
        /// Checks the connection again, waits for the reward-video completion callback, then plays
        /// the gift effect and a PopupGiftbox with false whose callbacks do nothing.
        /// </summary>
        IEnumerator ADSRoutine()
        {
            if (!NativeUtil.Instance.IsInternetConnected())
            {
                NativeUtil.Instance.ShowToast(TextData.GetText(21));
                yield break;
            }

            bool bAdsShow = true;
            AdsManager.Instance.ShowRewardVideo(() =>
            {
                bAdsShow = false;
            });

            // If the video never reports completion, this coroutine keeps waiting.
            while (bAdsShow)
            {
                yield return null;
            }            

            yield return new WaitForSeconds(0.1f);

            Analytics.CustomEvent("TIME_BOX_OPEN", new System.Collections.Generic.Dictionary<string, object>
            {
                { "ADS", 1 }
            });

            FirebaseManager.SendEvent("TIME_BOX_OPEN", "ADS", 1);

            GameObject objCover = (GameObject)Instantiate(Resources.Load("Prefabs/Popup/PopupCover", typeof(GameObject)), PARENT);
            GameObject objGiftBox = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/ef_giftbox02", typeof(GameObject)), PARENT);

            Destroy(objGiftBox, 2.1f);
            Sound.PlayEff(Sound.eType.FX_GIFTBOX);
            yield return new WaitForSeconds(2f);
            Destroy(objCover);


            PopupGiftbox objPopupGiftbox = Popup.Make<PopupGiftbox>("PopupGiftbox");
            objPopupGiftbox.Show(PARENT, false, () =>
            {

            }, () =>
            {

            });
        }

    }
}
