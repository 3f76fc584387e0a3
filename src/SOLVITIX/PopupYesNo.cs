/*
 * Yes/no confirmation popup: the no action becomes the base close callback, and the yes action is
 * kept separately.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLVITIX
{
    public class PopupYesNo : Popup
    {
        [SerializeField]
        private Text mTextMsg;

        private bool mIsClickYesHide = false;
        private System.Action mOnYes = null;

        private void OnDestroy()
        {
            mOnYes = null;
        }

        public void Show(RectTransform _parent, bool _clickYesHide, string _title, string _msg, System.Action _onYes, System.Action _onNo = null)
        {
            base.Show(_parent, _onNo);
            mIsClickYesHide = _clickYesHide;
            mTextMsg.text = _msg;
            mOnYes = _onYes;
        }

        public void ClickYes()
        {
            // When set, the yes action replaces the close callback before base.ClickBack.
            // Otherwise the popup stays open and each click runs the yes action again.
            if(mIsClickYesHide)
            {
                mOnClose = mOnYes;
                base.ClickBack();
            }
            else
            {
                if (mOnYes != null)
                    mOnYes();
            }
        }
    }
}
