/*
 * Keeps a UI Text localized and in the shared OS font, in edit mode as well as play mode. OnEnable
 * takes the Text component, assigns CFont.FONT and loads the string for the stored text ID. Update
 * polls every frame to restore a missing font and to reload the string when the saved language
 * changes. Setting ID records the current language and reloads at once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLVITIX {
    [ExecuteInEditMode]
    public class UITextFont : MonoBehaviour {
        [SerializeField]
        private int         m_LocalizingTextID;
        private int         nLangageType;

        public int          ID
        {
            get { return m_LocalizingTextID;}
            set
            {
                nLangageType            = TextData.GetIDX(User.SAVE_DATA.language);
                m_LocalizingTextID      = value;
                Refresh();
            }
        }

        public string       TEXT
        {
            get{ return mText.text; }
            set{ mText.text = value; }
        }

        public float        WIDTH
        {
            get { return mText.preferredWidth; }
        }

        public float        HEIGHT
        {
            get { return mText.preferredHeight; }
        }

        public float        ALPHA
        {
            set
            {
                // Changes only the alpha channel and keeps the RGB values.
                var color = mText.color;
                color.a = value;
                mText.color = color;
            }
        }

        private Text        mText;

        private void OnDestroy()
        {
            mText = null;
        }

        private void OnEnable()
        {
            mText = GetComponent<Text>();

            if (mText != null && CFont.FONT != null)
                mText.font = CFont.FONT;

            Refresh();
        }

        public void Refresh()
        {
            // An ID of zero or less keeps whatever text is already set, so plain text written
            // through TEXT is not overwritten.
            if (m_LocalizingTextID <= 0) return;

            mText.text = TextData.GetText(m_LocalizingTextID);
        }

        private void Update()
        {
            if (mText != null && CFont.FONT != null && mText.font == null)
                mText.font = CFont.FONT;
            

            if (nLangageType != TextData.GetIDX(User.SAVE_DATA.language))
            {
                nLangageType = TextData.GetIDX(User.SAVE_DATA.language);
                Refresh();
            }
        }
    }
}
