/*
 * Maps eType members to Resources paths and plays them through SndMgr, honoring the user's music
 * and effect settings. CURR_BGM remembers the last music requested.
 */
using UnityEngine;

//===========================================
// 사운드 (SndMgr 로 재생, 경로: Resources/Sound/)
//===========================================
namespace SOLVITIX
{
	public class Sound
	{
		public enum eType
		{
			BG_TITLE,
			BG_TITLE_MAIN,
			BG_STAGE_SELECT,
			BG_GAME1,
			BG_GAME2,
			BG_RESULT_SUCCESS,
			BG_RESULT_FAILED,

			FX_CLICK,
			FX_ACTIVATE_SKILL,
			FX_BABYSHARK1,
			FX_BABYSHARK2,
			FX_BLUE_SKILL,
			FX_RED_SKILL,
			FX_YELLOW_SKILL,
			FX_BUBBLE_FIRE,
			FX_BUBBLE_SALUTE,
			FX_COSTUMECOMPLETE,
			FX_FIRECRACKER,
			FX_GET_DAILY,
			FX_GET_PIECE,
			FX_GIFTBOX,
			FX_MINUS_BUBBLE,
			FX_PLUS_BUBBLE,
			FX_OCTOPUS_INK,
			FX_SKILL_LOAD,
			FX_SWALLOW,
			FX_USE_ITEM,
			MISSION_STAR1,
			MISSION_STAR2,
			MISSION_STAR3,
		}

		public static eType CURR_BGM = eType.BG_TITLE_MAIN;

		// BG_TITLE -> "Sound/bgm_title", FX_CLICK -> "Sound/fx_click", MISSION_STAR1 -> "Sound/mission_star1"
		public static string GetPath(eType _type)
		{
			// Only the bg_ prefix is rewritten. Every other name is used as is, in lower case.
			string szName = _type.ToString().ToLower();
			if (szName.StartsWith("bg_"))
				szName = "bgm_" + szName.Substring(3);
			return "Sound/" + szName;
		}

		static string GetName(eType _type)
		{
			string szPath = GetPath(_type);
			// The name is the part after "Sound/". For example, BG_GAME1 gives "bgm_game1".
			return szPath.Substring(szPath.LastIndexOf('/') + 1);
		}

		public static void PlayBgm(eType _type, bool _loop = true)
		{
			// CURR_BGM is updated and the old music is stopped even when music is turned off,
			// which leaves silence.
			CURR_BGM = _type;
			Singleton<SndMgr>.Instance.StopBgm();
			if (User.SAVE_DATA.is_bgm)
				Singleton<SndMgr>.Instance.PlayBgm(GetPath(_type), _loop);
		}

		public static void PlayEff(eType _type, bool _loop = false)
		{
			if (User.SAVE_DATA.is_fx)
				Singleton<SndMgr>.Instance.PlayEff(GetPath(_type), _loop);
		}

		public static void PauseBgm(eType _type)
		{
			Singleton<SndMgr>.Instance.PauseBgm(GetName(_type));
		}

		public static void ResumeBgm(eType _type)
		{
			// When SndMgr reports that nothing was resumed, the music starts fresh through
			// PlayBgm. PlayBgm checks the music setting again.
			if (!Singleton<SndMgr>.Instance.ResumeBgm(GetName(_type)))
				PlayBgm(_type);
		}

		public static void StopBgm(eType _type)
		{
			Singleton<SndMgr>.Instance.StopBgm(GetName(_type));
		}
	}
}
