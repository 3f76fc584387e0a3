/*
 * Quest popup with a mission tab and a daily-challenge tab. Show first refreshes the new-quest
 * state through QuestMission and QuestDaily, fills the mission item and three daily items from
 * their save data, then opens the tab the caller chose. While it is open, Update polls two
 * PlayerPrefs flags every frame to show or hide the two pairs of new-quest icons. The tab buttons
 * only swap which tab object is active.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using SOLVITIX;

public class PopupQuest : SOLVITIX.Popup
{
	[SerializeField] GameObject objTapDaily;
	[SerializeField] GameObject objTapMission;

	[SerializeField] ItemQuestDaily objDaily1;
	[SerializeField] ItemQuestDaily objDaily2;
	[SerializeField] ItemQuestDaily objDaily3;

	[SerializeField] ItemQuestMission objMission;

	[SerializeField] GameObject objDailyNewIcon1;
	[SerializeField] GameObject objDailyNewIcon2;

	[SerializeField] GameObject objMissionNewIcon1;
	[SerializeField] GameObject objMissionNewIcon2;

	public void Show(RectTransform _parent, bool _bTapDaily, Action _onClose)
	{
		base.Show(_parent, _onClose);

		// 퀘스트의 신규정보 갱신
		QuestMission.QuestNewImage();
		QuestDaily.QuestNewImage();

		// 미션
		SetMission();
		// 오늘의 도전
		SetDaily();

		// 메뉴에서 어디서 출발 했는지에 따라서
		if (_bTapDaily)
		{
			//오늘의 도전으로 진입
			objTapDaily.SetActive(true);
			objTapMission.SetActive(false);
		}
		else
		{
			// 미션으로 진입
			objTapDaily.SetActive(false);
			objTapMission.SetActive(true);
		}

	}
	void Update()
	{
		// 새로운 퀘스트에 대한 알림
		if (PlayerPrefs.GetInt("UPDATE_MISSION", 0) == 1) // 미션 참
		{
			objMissionNewIcon1.SetActive(true);
			objMissionNewIcon2.SetActive(true);
		}
		else // 거짓
		{
			objMissionNewIcon1.SetActive(false);
			objMissionNewIcon2.SetActive(false);
		}
		if (PlayerPrefs.GetInt("UPDATE_DAILY", 0) == 1) // 오늘의 도전 참
		{
			objDailyNewIcon1.SetActive(true);
			objDailyNewIcon2.SetActive(true);
		}
		else // 거짓
		{
			objDailyNewIcon1.SetActive(false);
			objDailyNewIcon2.SetActive(false);
		}
	}

	void SetDaily()
	{
		// Each daily slot gets its position 0 to 2 and the matching entry of
		// QuestDaily.SAVE_DATA.idx, so that array must hold at least three entries; the close
		// callbacks do nothing.
		objDaily1.Set(0,QuestDaily.SAVE_DATA.idx[0],PARENT,()=>
		{
		});
		objDaily2.Set(1, QuestDaily.SAVE_DATA.idx[1], PARENT, () =>
		{
		});
		objDaily3.Set(2, QuestDaily.SAVE_DATA.idx[2], PARENT, () =>
		{
		});
	}
	void SetMission()
	{
		// SetMission passes itself as the callback, so whenever the item invokes it, the item is
		// set again from the current QuestMission.SAVE_DATA.idx.
		objMission.Set(QuestMission.SAVE_DATA.idx,PARENT,SetMission);
	}

	public void ButtonDaily()
	{
		Sound.PlayEff(Sound.eType.FX_CLICK);
		objTapDaily.SetActive(true);
		objTapMission.SetActive(false);
	}
	public void ButtonMission()
	{
		Sound.PlayEff(Sound.eType.FX_CLICK);
		objTapDaily.SetActive(false);
		objTapMission.SetActive(true);
		
	}

}
