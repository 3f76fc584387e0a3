/*
 * Static helpers that show the loading indicator popup under a given parent. The hide call runs
 * only while the popup is showing.
 */
using UnityEngine;
using SOLVITIX;

//===========================================
// 메뉴 공용 (로딩 표시)
//===========================================
public class Menu
{
	public static void ShowActivityIndicator(RectTransform _parent)
	{
		PopupIndicator.Instance.Show(_parent);
	}

	public static void HideActivityIndicator()
	{
		if (PopupIndicator.IsShowing)
			PopupIndicator.Instance.Hide();
	}
}
