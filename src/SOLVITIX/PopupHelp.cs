/*
 * Builds the help screen by cloning a prefab row for each text id and stacking the rows downward
 * below the story text. The separate help text block is placed after the first row. The scroll
 * content is then sized to fit the whole stack.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace SOLVITIX
{
    public class PopupHelp : Popup
    {
        private const float LINE_OFFSET_Y = 100f;

        /// <summary>
        /// Ids are looked up through TextData, and entry i pairs with mIcons[i], so mIcons needs at
        /// least as many entries.
        /// </summary>
        private readonly int[] TEXT_IDS = new int[]
        {
            83, 84, 85, 86, 87,	500, 88, 89,
            90, 91, 92, 93, 94,	95, 96, 97, 98, 99, 100, 101, 102, 103, 104, 105, 106,
            222, 223, 224, 225, 226
        };

        [SerializeField] private RectTransform[] mIcons = null;
        [SerializeField] private ScrollRect mScrollRect = null;
        [SerializeField] private RectTransform mPrefab = null;
        [SerializeField] private Text mTextStory = null;
        [SerializeField] private Text mTextHelp = null;

        private List<HelpItem> mHelpItems = new List<HelpItem>();

        private void OnDestroy()
        {
            if (mHelpItems != null) mHelpItems.Clear();
            mHelpItems = null;
        }

        public override void Show(RectTransform _parent)
        {
            base.Show(_parent);

            RectTransform instance = mPrefab;
            Transform p = mPrefab.parent;

            // y is the top of the next row in content space and grows more negative; with a story
            // height of 200 it starts at -205.
            float y = -mTextStory.preferredHeight - 5f;

            for (int i = 0; i < TEXT_IDS.Length; i++)
            {
                instance = GameObject.Instantiate<RectTransform>(mPrefab);
                instance.SetParent(p, false);
                instance.localScale = Vector3.one;
                instance.anchoredPosition = mPrefab.anchoredPosition;

                Vector3 pos = instance.anchoredPosition;
                pos.y = y;
                instance.anchoredPosition = pos;
                // mHelpItems[i] below reads the entry just added, so the list must be empty when
                // Show starts.
                mHelpItems.Add(instance.GetComponent<HelpItem>());

                string text = TextData.GetText(TEXT_IDS[i]);
                int idx = text.IndexOf(']');
                // For the first text, everything up to and including ']' is dropped; for the rest,
                // a line break is added after ']'.
                if (idx >= 0)
                {
                    if (i == 0) text = text.Substring(idx + 1);
                    else text = text.Insert(idx + 1, "\n");
                }

                // Set's return value is taken as the row height; with a height of 60 and y at
                // -205, y becomes -365.
                y -= (mHelpItems[i].Set(mIcons[i], text) + LINE_OFFSET_Y);

                if (i == 0)
                {
                    pos = mTextHelp.rectTransform.anchoredPosition;
                    pos.y = y;
                    mTextHelp.rectTransform.anchoredPosition = pos;
                    y -= mTextHelp.preferredHeight + LINE_OFFSET_Y;
                }
            }

            Vector2 s = mScrollRect.content.sizeDelta;
            // Content height is the stack depth plus one more gap, so a y of -1000 gives 1100.
            s.y = -y + LINE_OFFSET_Y;
            mScrollRect.content.sizeDelta = s;

            // Hidden only after cloning, so the clones, copied while it was active, stay visible
            // while the template takes no place in the list.
            mPrefab.gameObject.SetActive(false);
        }
    }
}
