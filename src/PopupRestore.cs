/*
 * Popup that shows a given message in its text label, such as a restore result.
 */
using UnityEngine;
using UnityEngine.UI;
public class PopupRestore : SOLVITIX.Popup
{
	[SerializeField] Text textInfo;

	public PopupRestore() { }

	public void Show(RectTransform _parent, string _text, System.Action _onClose)
	{
		base.Show(_parent, _onClose);

		textInfo.text = _text;
	}
}
