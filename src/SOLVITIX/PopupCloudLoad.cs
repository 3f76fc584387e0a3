/*
 * OK just runs the normal back close.
 */
using UnityEngine;

namespace SOLVITIX
{
	public class PopupCloudLoad : Popup
	{
		public void ClickOK()
		{
			ClickBack();
		}
	}
}
