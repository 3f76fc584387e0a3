/*
 * Self-loading toast. Instance instantiates the ToastMsg prefab from Resources on first use. Show
 * places it as the top child of a parent with the message, and a coroutine fades it in over 0.1 s,
 * holds it, fades it out and deactivates it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SOLVITIX
{
    public class ToastMsg : MonoBehaviour
    {
        static ToastMsg mInst = null;
        public static ToastMsg Instance
        {
            get
            {
                if (null == mInst)
                {
                    Object o = Resources.Load("Prefabs/Popup/ToastMsg");
                    GameObject objScriptManager = (GameObject)Instantiate(o);
                    mInst = objScriptManager.GetComponent<ToastMsg>();
                }
                return mInst;
            }
        }

        private void Awake()
        {
            mInst = this;
        }

        /// <summary>
        /// Clearing the static reference lets the next Instance access load a fresh prefab copy.
        /// </summary>
        private void OnDestroy()
        {
            mInst = null;
        }

        private const float BG_MAX_ALPHA = 0.5f;
        [SerializeField]
        private Image mBG;
        [SerializeField]
        private UITextFont mUITextFont;

        public void Show(RectTransform _parent, string _msg, float _delay = 1f)
        {
            gameObject.SetActive(true);
            RectTransform oRT = GetComponent<RectTransform>();
            oRT.SetParent(_parent);
            oRT.localScale = Vector3.one;
            oRT.localPosition = Vector3.zero;
            oRT.SetAsLastSibling();
            mUITextFont.TEXT = _msg;
            // The background is padded 100 wide and 50 high around the measured text.
            mBG.rectTransform.sizeDelta = new Vector2(mUITextFont.WIDTH + 100, mUITextFont.HEIGHT + 50);
            // Stopping earlier fades restarts the timing, so a second Show during a fade never has
            // two coroutines writing alpha.
            StopAllCoroutines();
            StartCoroutine(UpdateShow(_delay));
        }

        private IEnumerator UpdateShow(float _delay)
        {
            SetAlpha(0);

            float fTime = 0.0f;
            float fMaxTime = 0.1f;

            // 색상을 0 -> 1로 변경
            Color color = Color.white;

            WaitForEndOfFrame oEOF = new WaitForEndOfFrame();

            // 0.1초 동안 0 -> 1로 변경
            while (fTime < fMaxTime)
            {
                yield return oEOF;

                // Unscaled time keeps the fade running while Time.timeScale is 0. Lerp clamps past
                // the end, so the last step lands exactly on 1.
                fTime += Time.unscaledDeltaTime;

                SetAlpha(Mathf.Lerp(0, 1.0f, fTime / fMaxTime));
            }

            // _delay초 대기
            yield return new WaitForSecondsRealtime(_delay);

            // 0.1초 동안 1 -> 0로 변경
            {
                fTime = 0.0f;
                while (fTime < fMaxTime)
                {
                    yield return oEOF;

                    fTime += Time.unscaledDeltaTime;

                    SetAlpha(Mathf.Lerp(1, 0, fTime / fMaxTime));
                }
            }

            gameObject.SetActive(false);
        }


        // 성공형 알림 알파채널 변경
        private void SetAlpha(float _a)
        {
            Color oBG = mBG.color;
            // The background alpha is capped at 0.5 while the text follows fully, e.g. 0.8 gives a
            // background of 0.5 and text of 0.8.
            oBG.a = _a < BG_MAX_ALPHA ? _a : BG_MAX_ALPHA;
            mBG.color = oBG;
            mUITextFont.ALPHA = _a;
        }
    }
}
