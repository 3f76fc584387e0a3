/*
 * Pause popup that toggles music and sound effects and closes by resuming or by exiting. Show
 * stores the exit callback, and the resume callback becomes the normal close action. Every close
 * goes through ClickBack, which saves the sound settings.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLVITIX
{
	public class PopupPause : Popup
	{
		[SerializeField] private Image mBgm;
		[SerializeField] private Image mFx;

		private static Color ColorOn = new Color(1f, 1f, 1f, 1f);
		private static Color ColorOff = new Color(.35f, .35f, .35f, 1f);

		private System.Action mOnExit;

		void OnDestroy()
		{
			mOnExit = null;
		}

		public void Show(RectTransform _parent, System.Action _onExit, System.Action _onResume)
		{
			base.Show(_parent, _onResume);
			SetOnOff(User.SAVE_DATA.is_bgm, mBgm);
			SetOnOff(User.SAVE_DATA.is_fx, mFx);
			mOnExit = _onExit;
		}

		/// <summary>
		/// On shows the icon in white; off dims it to 35 percent grey.
		/// </summary>
		void SetOnOff(bool _b, Image _img)
		{
			if (_b)
			{
				_img.color = ColorOn;
			}
			else
			{
				_img.color = ColorOff;
			}
		}

		public void ClickBGM()
		{
			User.SAVE_DATA.is_bgm = !User.SAVE_DATA.is_bgm;
			SetOnOff(User.SAVE_DATA.is_bgm, mBgm);

			if (User.SAVE_DATA.is_bgm)
			{
				Sound.ResumeBgm(Sound.CURR_BGM);
			}
			else
			{
				Sound.PauseBgm(Sound.CURR_BGM);
			}
		}

		public void ClickFX()
		{
			User.SAVE_DATA.is_fx = !User.SAVE_DATA.is_fx;
			SetOnOff(User.SAVE_DATA.is_fx, mFx);

			if (User.SAVE_DATA.is_fx)
			{
				Sound.PlayEff(Sound.eType.FX_BUBBLE_FIRE);
			}
		}

		public override void ClickBack()
		{
			User.Save();
			base.ClickBack();
		}

		public void ClickExit()
		{
			// Swapping in the exit callback before ClickBack makes the close run it instead of
			// resume.
			mOnClose = mOnExit;
			PlayerPrefs.SetInt("StageMenuOn", 1);

			ClickBack();
		}

		public void ClickResume()
		{
			ClickBack();
		}
	}
}
