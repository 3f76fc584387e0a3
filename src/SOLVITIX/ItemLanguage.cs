/*
 * One button in a language picker. Set stores the button's index and click callback, highlights
 * the button when selected, and points its localized label at text ID 22 plus the index (index 3
 * gives 25). Click plays the click sound and reports the index back, while SetSelect swaps the
 * image and label between full white and dimmed grey.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLVITIX {
    public class ItemLanguage : MonoBehaviour {
        [SerializeField]
        private UITextFont                      mUITextFont;
        [SerializeField]
        private Text                            textLanguage;

        private static Color ButtonOn           = new Color(1.00f, 1.00f, 1.00f, 1.00f);
        private static Color ButtonOff          = new Color(0.35f, 0.35f, 0.35f, 1.00f);

        private int                             mIDX;
        private System.Action<int>              mOnClick;
        private bool                            bEnable;

        void OnDestroy()
        {
            mOnClick                            = null;
        }

        public void Set(bool _select, int _idx, System.Action<int> _onClick)
        {
            SetSelect(_select);

            mIDX                                = _idx;
            mOnClick                            = _onClick;

            // Assigning ID makes UITextFont reload the label immediately.
            mUITextFont.ID                      = 22 + _idx;
        }

        public void Click()
        {
            Sound.PlayEff(Sound.eType.FX_CLICK, false);
            // Requires Set to have run first; the callback is null before that and again after
            // OnDestroy.
            mOnClick(mIDX);
        }

        public void SetSelect(bool _bEnable)
        {
            bEnable                             = _bEnable;

            if (_bEnable)
            {
                GetComponent<Image>().color     = ButtonOn;
                textLanguage.color              = ButtonOn; 
            }
            else
            {
                GetComponent<Image>().color     = ButtonOff;
                textLanguage.color              = ButtonOff;
            }
        }
    }
}
