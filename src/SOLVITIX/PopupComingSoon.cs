/*
 * Back does nothing; OK invokes the close callback once and clears it, so later clicks do nothing.
 */
using UnityEngine;

namespace SOLVITIX
{
	public class PopupComingSoon : Popup
	{
		public override void ClickBack()
		{
			// nothing
		}

		public void ClickOK()
		{
			if(mOnClose != null)
				mOnClose();
			
			mOnClose = null;
		}
	}
}
