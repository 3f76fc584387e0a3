/*
 * Lets the player pick one of nine languages from a two-column list, and applies the choice only
 * when the popup closes. Show lays out the items, ClickButton moves the selection and stores its
 * language, and ClickBack saves the choice and reloads the text if it changed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SOLVITIX
{
	public class PopupLanguage : Popup
	{
		private const float LIST_X = 135f;
		private const float LIST_SY = 180f;
		private const float LIST_OFFSET_Y = 120f;
		private const int langcount = 9;

		[SerializeField] private RectTransform mPrefab = null;
		private SystemLanguage mSystemLanguage = SystemLanguage.Unknown;

		private List<ItemLanguage> mLanguageItems = new List<ItemLanguage>();

		void OnDestroy()
		{
			if (mLanguageItems != null)
			{
				mLanguageItems.Clear();
			}

			mLanguageItems = null;
		}

		public override void Show(RectTransform _parent, System.Action _onClose)
		{
			base.Show(_parent, _onClose);

			// 원래 언어
			mSystemLanguage = User.SAVE_DATA.language;

			RectTransform insert = mPrefab;
			Transform parent = mPrefab.parent;

			// Item 0 reuses the prefab itself and later items are clones. Even indexes sit at x
			// -135 and odd ones at 135, stepping down 120 per row from y 180, so item 5 lands at
			// (135, -60).
			for (int i = 0; i < langcount; ++i)
			{
				if (i > 0)
				{
					insert = (RectTransform)GameObject.Instantiate(mPrefab);
				}

				insert.SetParent(parent);
				insert.localScale = mPrefab.localScale;
				insert.localPosition = new Vector3(i % 2 == 0 ? -135 : LIST_X, LIST_SY - ((i / 2) * LIST_OFFSET_Y), 0);

				mLanguageItems.Add(insert.GetComponent<ItemLanguage>());
				mLanguageItems[i].Set(TextData.GetIDX(User.SAVE_DATA.language) == i ? true : false, i, new System.Action<int>(ClickButton));
			}
		}

		public override void ClickBack()
		{
			// 언어 변경사항이 있는 경우 처리를 해줌
			if (User.SAVE_DATA.language != mSystemLanguage)
			{
				User.SAVE_DATA.language = mSystemLanguage;
				User.Save();

				TextData.Load(User.SAVE_DATA.language);
			}

			base.ClickBack();
		}

		void ClickButton(int _idx)
		{
			for (int i = 0; i < mLanguageItems.Count; ++i)
			{
				mLanguageItems[i].SetSelect(i == _idx ? true : false);
			}

			mSystemLanguage = TextData.GetSystemLanguage(_idx);
		}
	}
}
