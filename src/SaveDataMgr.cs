/*
 * Gathers every saved area of the game into one JSON string and spreads such a string back, so one
 * cloud value carries the whole save. SaveDataToCloudData puts each module's SaveDataToString
 * result into a CloudData field. CloudDataToSaveData passes each field to the same module's
 * StringToSaveData, in the same order.
 */
using UnityEngine;
using SOLVITIX;

//===========================================
// 클라우드 저장 (모든 저장 데이터를 문자열 하나로)
//===========================================
public class SaveDataMgr
{
	[System.Serializable] public struct CloudData
	{
		public string user;
		public string item;
		public string stage;
		public string costume;
		public string quest_daily;
		public string quest_mission;
		public string achievement;
		public string coupon;
		public string dailyads;
		public int use_costume;
	}

	public static string SaveDataToCloudData()
	{
		CloudData data = new CloudData();
		data.user = User.SaveDataToString();
		data.item = Item.SaveDataToString();
		data.stage = Stage.SaveDataToString();
		data.costume = Costume.SaveDataToString();
		data.quest_daily = QuestDaily.SaveDataToString();
		data.quest_mission = QuestMission.SaveDataToString();
		data.achievement = Achievement.SaveDataToString();
		data.coupon = Coupon.SaveDataToString();
		data.dailyads = DailyAds.SaveDataToString();
		// The costume in use comes from the PlayerPrefs key USE_COSTUME rather than from a module,
		// and reads as 0 when unset.
		data.use_costume = PlayerPrefs.GetInt("USE_COSTUME", 0);
		return JsonUtility.ToJson(data);
	}

	public static void CloudDataToSaveData(string _szCloud)
	{
		// A null or empty string returns before any module or PlayerPrefs value is touched.
		if (string.IsNullOrEmpty(_szCloud))
			return;

		CloudData data = JsonUtility.FromJson<CloudData>(_szCloud);
		User.StringToSaveData(data.user);
		Item.StringToSaveData(data.item);
		Stage.StringToSaveData(data.stage);
		Costume.StringToSaveData(data.costume);
		QuestDaily.StringToSaveData(data.quest_daily);
		QuestMission.StringToSaveData(data.quest_mission);
		Achievement.StringToSaveData(data.achievement);
		Coupon.StringToSaveData(data.coupon);
		DailyAds.StringToSaveData(data.dailyads);
		PlayerPrefs.SetInt("USE_COSTUME", data.use_costume);
	}
}
