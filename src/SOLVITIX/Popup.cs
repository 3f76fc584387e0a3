/*
 * Provides the base for in-game popups. Make instantiates a named prefab from
 * Resources/Prefabs/Popup and returns its component of type T, and Show attaches the popup to a
 * parent. Show stretches the popup to the parent's size, registers ClickBack with AndroidKeyMgr so
 * the back key closes it, and plays a scale bounce on the panel when IsAni is set and a panel
 * exists. Hide (directly or through ClickBack) unregisters that back-key handler, destroys the
 * object, and then fires the close callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

namespace SOLVITIX
{
    public class Popup : MonoBehaviour
    {
        [SerializeField] RectTransform mPanel;

        protected Action mOnClose;

        /// <summary>
        /// Index of the current animation segment; it starts at 0 and is never reset.
        /// </summary>
        int State;
        public bool IsAni = true;
        Vector3 SrcScale = new Vector3(1, 1, 1);

        RectTransform mRectTransformPanel;

        public RectTransform PARENT { get; private set; }

        static public T Make<T>(string _name)
        {
            GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/Popup/" + _name));
            go.name = _name;
            return go.GetComponent<T>();
        }

        public virtual void Show(RectTransform _parent)
        {
            Show(_parent, null);
        }

        public virtual void Show(RectTransform _parent, Action _onClose)
        {
            gameObject.SetActive(true);

            if (mPanel != null) {
                mRectTransformPanel = mPanel;
                // Remembers the panel's prefab scale so the bounce ends at that scale rather than
                // at one.
                SrcScale = mRectTransformPanel.localScale;
            }

            mOnClose = _onClose; 
            PARENT = _parent;
            RectTransform go_rt = GetComponent<RectTransform>();
            go_rt.SetParent(_parent);

            go_rt.localScale = Vector3.one;
            go_rt.localPosition = Vector3.zero;
            go_rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _parent.sizeDelta.x);
            // Sized to the parent's sizeDelta on both axes so the popup covers the parent.
            go_rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _parent.sizeDelta.y);

            AndroidKeyMgr.Instance.AddBackKeyEvent(ClickBack);

            if (IsAni && mPanel != null) {
                StartCoroutine(UpdateShow());
            }

        }

        public virtual void Hide()
        {
            AndroidKeyMgr.Instance.RemoveBackKeyEvent(ClickBack);

            // The close callback runs after the object is destroyed, so it must not touch this
            // popup.
            DestroyImmediate(gameObject);

            if (mOnClose != null) {
                mOnClose();
            }

            mOnClose = null;
        }

        public virtual void ClickBack()
        {
            Sound.PlayEff(Sound.eType.FX_CLICK);
            Hide();
        }

        IEnumerator UpdateShow()
        {
            WaitForEndOfFrame e = new WaitForEndOfFrame();
            // Four key scales give three segments of 0.5/4 = 0.125 s each, about 0.375 s in all.
            // Because it uses unscaledDeltaTime, it keeps running when Time.timeScale is 0, and
            // Slerp clamps t/max_t at 1.
            Vector3[] arr_scales = new Vector3[]{SrcScale*0.8f,SrcScale*1.05f,SrcScale*0.95f,SrcScale};
            float t = 0;
            float max_t = 0.5f/arr_scales.Length;
            while(true){
                yield return e;
                mRectTransformPanel.localScale = Vector3.Slerp(arr_scales[State],arr_scales[State+1],t/max_t);
                t+=Time.unscaledDeltaTime;
                if(t>max_t){
                    t=0;
                    State++;
                    // Stops once State reaches 3, the index of the last key scale.
                    if(State>=arr_scales.Length-1){
                        break;
                    }
                }
            }

            mRectTransformPanel.localScale = SrcScale;
        }

        public RectTransform GetPanel()
        {
            return mPanel;
        }
    }
}
