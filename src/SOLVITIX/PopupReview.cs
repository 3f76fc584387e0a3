/*
 * Review prompt whose OK opens the game's store page, marks the review as done, saves and closes.
 */
using UnityEngine;

namespace SOLVITIX
{
	public class PopupReview : Popup
	{
		public PopupReview() { }

		public void ClickOK()
		{
			Application.OpenURL(("https://play.google.com/store/apps/details?id=com.example.whaleshooter").Trim());
			User.SAVE_DATA.is_review = true;
			User.Save();

			ClickBack();
		}
	}
}
