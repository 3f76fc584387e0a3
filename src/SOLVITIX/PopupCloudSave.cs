/*
 * OK just runs the normal back close.
 */
using UnityEngine;

namespace SOLVITIX
{
	public class PopupCloudSave : Popup
	{
		public void ClickOK()
		{
			ClickBack();
		}
	}
}
