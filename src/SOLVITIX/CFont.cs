/*
 * Supplies one shared dynamic OS font for UI text. The FONT getter creates it lazily. Init
 * destroys any previous font, takes the first installed font whose lowercased name contains one of
 * three sans-serif substrings, and falls back to Arial, always at size 16.
 */
using UnityEngine;

namespace SOLVITIX {
    public class CFont : MonoBehaviour {
        private static Font mFont = null;

        public static Font FONT
        {
            get
            {
                if (mFont == null) Init();

                return mFont;
            }
        }

        public static void Init()
        {
            if (mFont != null) Destroy(mFont);

            mFont = null;

            string[] fonts = Font.GetOSInstalledFontNames();
            for (int i = 0; i < fonts.Length; ++i)
            {
                string font = fonts[i].ToLower();
                if (font.IndexOf("droid sans") >= 0 || font.IndexOf("sans-serif") >= 0 || font.IndexOf("noto") >= 0)
                {
                    mFont = Font.CreateDynamicFontFromOSFont(font, 16);
                    break;
                }
            }

            if (mFont == null)
                mFont = Font.CreateDynamicFontFromOSFont("Arial", 16);
        }
    }
}
