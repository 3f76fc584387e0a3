/*
 * Opens the cross-promotion popup through XsSdkManager, one at a time. IsShowing is set before
 * opening and cleared by the popup's close callback. Init resets both flags and loads the game
 * list.
 */
using XsCommon;

// 크로스 프로모션 (더 많은 게임) 팝업
public class MoreGame
{
    public static bool bShowReady = false;
    public static bool IsShowing { get; private set; }

    public static void Init()
    {
        IsShowing = false;
        bShowReady = false;
        MoreGamePopupData.Instance.Init();
    }

    // _bForce: 소개할 게임이 없어도 띄운다
    public static void Show(bool _bForce)
    {
        if (IsShowing)
            return;
        // Without _bForce, the call does nothing when the loaded list is empty.
        if (!_bForce && MoreGamePopupData.GetBooks().Count <= 0)
            return;
        IsShowing = true;
        XsSdkManager.Instance.ShowMoreGamePopup(() =>
        {
            IsShowing = false;
        });
    }
}
