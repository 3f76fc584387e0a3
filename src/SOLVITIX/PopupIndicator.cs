/*
 * Shows a lazily created, single indicator popup with a spinning image that ignores back presses
 * for its first five seconds; IsShowing follows it across Show and Hide.
 */
using UnityEngine;

namespace SOLVITIX{
	public class PopupIndicator : Popup {
		[SerializeField] private Transform mImg;

		private static PopupIndicator mInst = null;
		public static PopupIndicator Instance
		{
			get
			{
				if (mInst == null)
				{
					mInst = Make<PopupIndicator>("PopupIndicator");
				}
				return mInst;
			}
		}


		int TermTime = 5;
		System.DateTime timePopup;

		[HideInInspector]
		private static bool mIsShow = false;
		public static bool IsShowing
		{
			get { return mIsShow; }
		}


		public override void Show(RectTransform _parent)
		{
			mIsShow = true;
			Show(_parent, null);
			timePopup = System.DateTime.Now;
		}

		void OnDestroy()
		{
			mInst = null;
		}

		public override void ClickBack()
		{
			// Whole seconds since Show, truncated: a popup shown 3.9 s ago gives 3, which is below
			// TermTime 5, so the back press is ignored.
			int timerTerm = (int)(System.DateTime.Now - timePopup).TotalSeconds;
			if (timerTerm >= TermTime)
			{
				base.ClickBack();
			}
			else
				return;
		}

		public override void Hide()
		{
			mIsShow = false;
			base.Hide();
		}

		private void Update()
		{
			mImg.Rotate(Vector3.back, 1);
		}
	}
}
