#if IS_CROSS

using SOLVITIX;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XsCommon;

public class PopupADReward : Popup
{
	#region Public 변수

	private const int MAX_VIEW_COUNT = 1;
	private const string MARKET_DEV_URL = "https://play.google.com/store/apps/dev?id=0000000000000000000";
	private const string MARKET_APP_URL = "​market://details?id=";

	public const float ICON_HEIGHT = 616f;

	public static bool bShowReady = false;
	public static bool IsShowing { get; private set; }

	[SerializeField] private RectTransform mIconPrefab;
	[SerializeField] private Image imgButtonDelay;

    public static GameObject mMoreGame = null;

    #endregion Public 변수

    #region Private 변수

    private System.Action actionGetReward;

	private float fDelayTime;
	private float fCurrTime;

	private bool bButtonReady;

	#endregion Private 변수

	#region Public 함수

	public static void Init()
	{
        IsShowing = false;

        MoreGamePopupData.Instance.Init();
    }

	public void Show(RectTransform _parent, float _fDelayTime, System.Action _actionGetReward, System.Action _actionClose)
	{
		base.Show(_parent, _actionClose);

		fDelayTime = _fDelayTime;
		fCurrTime = _fDelayTime;

		bButtonReady = false;

		actionGetReward = _actionGetReward;

		// 광고팝업은 항상 하나의 광고만 내보낸다. 물론, 둘 이상의 광고가 존재할 때의 경우.

		RectTransform rt = mIconPrefab;
		RectTransform rt_parent = mIconPrefab.parent.GetComponent<RectTransform>();

		var books = MoreGamePopupData.GetBooks();
		List<int> outIdList = new List<int>();

		int total_cnt = books.Count < MAX_VIEW_COUNT ? books.Count : MAX_VIEW_COUNT;
		while(outIdList.Count < total_cnt)
		{
			int idx = Random.Range(0, books.Count);
			MoreGamePopupData.Book book = books[idx];
			if(!outIdList.Contains(book.id))
			{
				int currentCount = outIdList.Count;
				if(currentCount > 0)
				{
					rt = Instantiate(mIconPrefab, rt_parent);
				}

				rt.localScale = Vector3.one;
				rt.localPosition = new Vector3(0, -ICON_HEIGHT * currentCount, 0);
				rt.GetComponent<MoreGamePopupItem>().Set(Application.persistentDataPath + "/" + MoreGamePopupData.GetFileName(book.img_url), book.link_url);

				outIdList.Add(books[idx].id);
			}
		}

		Vector2 rt_size = GetPanel().sizeDelta;
		rt_size.y = 258 + total_cnt * ICON_HEIGHT;
		GetPanel().sizeDelta = rt_size;

		this.transform.SetAsLastSibling();
	}

	private void Update()
	{
		fCurrTime -= Time.deltaTime;
		imgButtonDelay.fillAmount = fCurrTime / fDelayTime;
		if (fCurrTime < 0)
			bButtonReady = true;
	}

	public void ButtonGetReward()
	{
		if (bButtonReady)
		{
			actionGetReward();
			ClickBack();
		}
	}

	public void ButtonMoreGame()
	{
		XsSdkManager.Instance.ShowMoreGamePopup();
    }
	#endregion
}
#endif
