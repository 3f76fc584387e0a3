/*
 * When closed by back or OK, opens the collection popup on the main canvas for the character index
 * it was given, then closes itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupCollectionTutorial : SOLVITIX.Popup
{
	int nIDX;

	public void Show(RectTransform _Parent, int _nIDX, System.Action _onClose)
	{
		base.Show(_Parent, _onClose);

		nIDX = _nIDX;
	}

	public override void ClickBack()
	{
		PopupCollection popup = SOLVITIX.Popup.Make<PopupCollection>("PopupCollection");
		popup.Show(MenuManager.rtMainCanvas, nIDX, () => { });

		base.ClickBack();
	}

	public void ClickOK()
	{
		PopupCollection popup = SOLVITIX.Popup.Make<PopupCollection>("PopupCollection");
		popup.Show(MenuManager.rtMainCanvas, nIDX, () => { });

		base.ClickBack();
	}
}
