using SOLVITIX;
using UnityEngine;

public class PopupExit : Popup
{
    public override void Show(RectTransform _parent, System.Action _onClose)
    {
        Sound.PlayEff( Sound.eType.FX_CLICK );
        base.Show( _parent, _onClose );

		if ( User.SAVE_DATA.is_noads )
		{
			Singleton<AdsManager>.Instance.HideBanner( AdsManager.BANNERTYPE.TOP );
			Singleton<AdsManager>.Instance.HideBanner( AdsManager.BANNERTYPE.MIDDLE );
		}
		else
		{
			Singleton<AdsManager>.Instance.HideBanner( AdsManager.BANNERTYPE.TOP );
			Singleton<AdsManager>.Instance.ShowBanner( AdsManager.BANNERTYPE.MIDDLE );
		}
    }

    public override void ClickBack()
    {
		if ( User.SAVE_DATA.is_noads )
		{
			Singleton<AdsManager>.Instance.HideBanner( AdsManager.BANNERTYPE.TOP );
			Singleton<AdsManager>.Instance.HideBanner( AdsManager.BANNERTYPE.MIDDLE );
		}
		else
		{
			Singleton<AdsManager>.Instance.HideBanner( AdsManager.BANNERTYPE.MIDDLE );
		}
		
        base.ClickBack();
    }

    public void ClickYes()
    {
		SOLVITIX.Util.Exit();
    }

	public void ClickMoreGame()
	{
#if UNITY_ANDROID
		Application.OpenURL("https://play.google.com/store/apps/dev?id=1234567890123456789".Trim());
#elif UNITY_IOS
		Application.OpenURL("itms-apps://itunes.com/apps/exampledeveloper".Trim());
#endif
	}
}
