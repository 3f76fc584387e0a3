/*
 * Builds a list of ten ad-reward items from one prefab and shows a countdown to local midnight.
 * Each item gets its index, the popup's parent and a callback to ResetItem, so any item can
 * refresh all of them. Update also calls ResetItem when the saved daily time falls on an earlier
 * day than now.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace SOLVITIX
{
	public class PopupADS : Popup
	{
		private const float LIST_X = 0.0f;
		private const float LIST_SY = 304.0f;
		private const float LIST_OFFSET_Y = 86.0f;
		private const int nItemCount = 10;

		[SerializeField]
		private ItemADS			mPrefab;
		[SerializeField]
		private Text			textResetTime;

		private List<ItemADS>	listItem = new List<ItemADS>();

		public override void Show(RectTransform _parent, System.Action _onClose)
		{
			base.Show(_parent, _onClose);

			// The prefab itself serves as item 0; items 1 to 9 are clones under the same parent.
			ItemADS objItem = mPrefab;
			Transform parents = mPrefab.transform.parent;

			for(int i=0; i<nItemCount; i++)
			{
				if (i > 0)
				{
					objItem = GameObject.Instantiate(mPrefab) as ItemADS;
				}
				objItem.transform.SetParent(parents);
				objItem.GetComponent<RectTransform>().localScale = mPrefab.GetComponent<RectTransform>().localScale;
				// Rows step down 86 units from y 304, e.g. item 3 sits at 304 - 258 = 46; x takes
				// the sign of LIST_X by index parity.
				objItem.GetComponent<RectTransform>().localPosition = new Vector3((i % 2) == 0 ? -LIST_X : LIST_X, LIST_SY - LIST_OFFSET_Y * i, 0.0f);
				objItem.Set(i, PARENT, ()=>{ResetItem();});

				listItem.Add(objItem);
			}
		}

		public override void ClickBack()
		{
			base.ClickBack();
		}

		public void ResetItem()
		{
			for(int i=0; i<nItemCount; i++)
			{
				listItem[i].Set(i, PARENT, ()=>{ResetItem();});
			}
		}

		void Update()
		{
			// Splits the seconds left until midnight into h : mm : ss. At 22:30:15, 5385 s remain,
			// shown as 1 : 29 : 45; exactly at midnight it shows 24 : 00 : 00.
			int hour = System.DateTime.Now.Hour;
			int min = System.DateTime.Now.Minute;
			int sec = System.DateTime.Now.Second;
			int viewtime = 60 * 60 * 24;
			viewtime -= hour * 60 * 60;
			viewtime -= min * 60;
			viewtime -= sec;
			int viewhour = viewtime / (60 * 60);
			viewtime -= viewhour * 60 * 60;
			int viewmin = viewtime / (60);
			viewtime -= viewmin * 60;
			int viewsec = viewtime;
			textResetTime.text = viewhour.ToString() + " : " + viewmin.ToString("D2") + " : " + viewsec.ToString("D2");

			System.DateTime dateTime1 = new System.DateTime(DailyAds.SAVE_DATA.daily_time);
			System.DateTime dateTime2 = System.DateTime.Now;

			if (dateTime1.Ticks < dateTime2.Ticks)
			{
				if (dateTime1.Year != dateTime2.Year || dateTime1.Month != dateTime2.Month || dateTime1.Day != dateTime2.Day)
				{
					ResetItem();
				}
			}
		}
	}
}
