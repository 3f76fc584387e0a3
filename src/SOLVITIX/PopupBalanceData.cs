/*
 * Popup that back cannot close, showing a download message; WaitForHide swaps in another message
 * and hides after 3 unscaled seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace SOLVITIX
{
	public class PopupBalanceData : Popup
	{
		[SerializeField] Text mTextMsg;

		public override void Show(RectTransform _parent, System.Action _onClose)
		{
			base.Show(_parent, _onClose);
			mTextMsg.text = "데이터 다운로드 중";
		}

		IEnumerator WaitForHide(string _msg)
		{
			mTextMsg.text = _msg;

			yield return new WaitForSecondsRealtime(3.0f);

			Hide();
		}

		public override void ClickBack()
		{
			// nothing
		}
	}
}
