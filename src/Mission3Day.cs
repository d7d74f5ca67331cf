/*
 * Tracks a three-day kill mission and draws its panel. Mission3Day is a lazily created singleton
 * that keeps the start date, stored as a DateTime binary string, and a cumulative kill count in
 * player properties, creating both on first use. The current day is whole days since the start,
 * and AddKill caps the count at that day's cumulative target. BTMission3Day redraws on enable
 * through UpdateMission. If no branch matches, such as a missed target on an earlier day, it
 * resets the mission to today and redraws. Claiming resets the mission, bumps a reward counter,
 * saves, closes the popup and grants a tank.
 */
using Lean.Localization;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Mission3Day
{

	public static int[] missionTarget = { 10, 15, 20 };
	/// <summary>
	/// Cumulative targets, giving {10, 25, 45}.
	/// </summary>
	public static int[] missionTargetTotal = { missionTarget[0], missionTarget[0] + missionTarget[1], missionTarget[2] + missionTarget[1] + missionTarget[0] };

	public BTProperty missionStartDay;
	public BTProperty  missionKill;

	private static Mission3Day _Instance = null;
	public static Mission3Day Instance
	{
		get
		{
			if (_Instance == null)
			{
				_Instance = new Mission3Day();
			}
			return _Instance;
		}
	}
	private DateTime missionStartDateTime;
	public void Init()
	{
		
	}

	private Mission3Day()
	{
		// 오늘 날짜 읽기, missionStartDay의 결과가 null이면 처음 게임을 시작할 때이므로 새로운 날짜 생성
		missionStartDay = BTPlayerData.Intance.GetProperty("3dayMissionStartDay");
		// A null property means none is stored yet, so today's date is written.
		if (missionStartDay == null)
		{
			missionStartDay = BTPlayerData.Intance.SetProperty("3dayMissionStartDay", DateTime.Today.ToBinary().ToString());
		}
		missionKill = BTPlayerData.Intance.GetProperty("3dayMissionKill");
		if (missionKill == null)
		{
			missionKill = BTPlayerData.Intance.SetProperty("3dayMissionKill",0);
		}

		// Reads the stored binary string back into a DateTime.
		missionStartDateTime = DateTime.FromBinary(long.Parse(missionStartDay.stringValue));


	}

	/// <summary>
	/// Moves the start one day earlier, so GetCurrentDay advances by one.
	/// </summary>
	public void debugStartDay()
	{
		missionStartDay.stringValue = missionStartDateTime.AddDays(-1).ToBinary().ToString();
		missionStartDateTime = DateTime.FromBinary(long.Parse(missionStartDay.stringValue));
	}
	public int GetKill()
	{
		return missionKill.intValue;
	}

	public void AddKill(int kills = 1)
	{
		int index = GetCurrentDay();

		// Kills on days outside 0–2 are ignored. Example: day 1 with count 24, adding 3 gives
		// min(25, 27) = 25.
		if (index < 3 && index > -1)
		{
			missionKill.intValue = Mathf.Min(missionTargetTotal[index], missionKill.intValue + kills);
		}
	}

	public void Clear()
	{
		missionStartDateTime = DateTime.Today;
		missionStartDay.stringValue = missionStartDateTime.ToBinary().ToString();
		missionKill.intValue = 0;
	}

	public int GetCurrentDay()
	{
		// The .Date part drops the time of day. If today is before the start, the result is
		// negative and AddKill ignores kills.
		return (int)(DateTime.Today - missionStartDateTime.Date).TotalDays;
	}
}

	public class BTMission3Day : MonoBehaviour {

	public Image[] completeBG;
	public Image[] gauage;
	public TextMeshProUGUI[] textDay;
	public TextMeshProUGUI[] textMissionCount;
	public TextMeshProUGUI[] textComplete;
	public CanvasGroup[] bgAlpha;
	public Button btnGet;
	private bool isClick;
	private void Awake()
	{
		Mission3Day.Instance.Init();
	}
	private void OnEnable()
	{
		isClick = false;
		CheckMission();
	}

	private void CheckMission()
	{
		// UpdateMission returns false when an earlier day's cumulative target was missed. For
		// example, day 1 with count 8 (below 10) clears the mission and redraws as day 0.
		if (!UpdateMission())
		{
			Mission3Day.Instance.Clear();
			UpdateMission();
		}
	}

	private bool UpdateMission()
	{
		int currentDay = Mission3Day.Instance.GetCurrentDay();
		int kill = Mission3Day.Instance.GetKill();

		if (currentDay == 0)
		{
			btnGet.interactable = false;
			kill = Mathf.Min(kill, Mission3Day.missionTarget[0]);
			UpdateItem(0, Mission3Day.missionTarget[0], kill, true);
			UpdateItem(1, Mission3Day.missionTarget[1], 0, false, false);
			UpdateItem(2, Mission3Day.missionTarget[2], 0, false, false);

			return true;
		}
		else if (currentDay == 1 && Mission3Day.missionTargetTotal[0] <= kill)
		{
			btnGet.interactable = false;
			// Example: day 1 with count 18 gives min(18 - 10, 15) = 8, shown as "8/15".
			kill = Mathf.Min(kill - Mission3Day.missionTargetTotal[0], Mission3Day.missionTarget[1]);
			UpdateItem(0, Mission3Day.missionTarget[0], Mission3Day.missionTarget[0], false);
			UpdateItem(1, Mission3Day.missionTarget[1], kill, true);
			UpdateItem(2, Mission3Day.missionTarget[2], 0, false, false);

			return true;
		}
		else if (currentDay == 2 && Mission3Day.missionTargetTotal[1] <= kill)
		{
			kill = Mathf.Min(kill - Mission3Day.missionTargetTotal[1], Mission3Day.missionTarget[2]);
			UpdateItem(0, Mission3Day.missionTarget[0], Mission3Day.missionTarget[0], false);
			UpdateItem(1, Mission3Day.missionTarget[1], Mission3Day.missionTarget[1], false);
			UpdateItem(2, Mission3Day.missionTarget[2], kill, true);

			// On day 2 the claim button is enabled only when today's share reaches 20, i.e. a
			// count of 45.
			btnGet.interactable = kill >= Mission3Day.missionTarget[2];

			return true;
		}
		else if (currentDay > 2 && Mission3Day.missionTargetTotal[2] <= kill)
		{
			// This branch is entered only when the count is at least 45, so the button is always
			// enabled here.
			btnGet.interactable = kill >= Mission3Day.missionTargetTotal[2];

			UpdateItem(0, Mission3Day.missionTarget[0], Mission3Day.missionTarget[0], false);
			UpdateItem(1, Mission3Day.missionTarget[1], Mission3Day.missionTarget[1], false);
			UpdateItem(2, Mission3Day.missionTarget[2], Mission3Day.missionTarget[2], false);

			return true;
		}

		return false;
	}

	private void UpdateItem(int day, int target, int current, bool isToday, bool enable = true)
	{
		bool isComplete = target <= current;

		if (enable)
		{
			bgAlpha[day].alpha = 1;
			completeBG[day].enabled = isComplete;
			gauage[day].enabled = true;
			// The gauge fills by fraction, e.g. 8/15 ≈ 0.53.
			gauage[day].fillAmount = (float)current / target;
			textDay[day].text = string.Format(LeanLocalization.GetTranslationText("DAILY_01"), day + 1);
			textDay[day].color = isToday ? new Color(255f, 229f, 0f, 255f) : Color.white;
			textDay[day].fontStyle = isToday ? FontStyles.Bold : FontStyles.Normal;
			textMissionCount[day].enabled = true;
			textMissionCount[day].text = current + "/" + target;
			textComplete[day].enabled = isComplete;
		}
		else
		{
			
			// Locked days are dimmed to half opacity, with the gauge, count and completion text
			// hidden.
			bgAlpha[day].alpha = 0.5f;
			completeBG[day].enabled = false;
			gauage[day].enabled = false;
			textDay[day].text = string.Format(LeanLocalization.GetTranslationText("DAILY_01"), day + 1);
			textDay[day].color = isToday ? new Color(255f, 229f, 0f, 255f) : Color.white;
			textDay[day].fontStyle = isToday ? FontStyles.Bold : FontStyles.Normal;
			textMissionCount[day].enabled = false;
			textComplete[day].enabled = false;
		}
	}

	public void OnGetClick()
	{
		// Blocks repeat claims until the next OnEnable clears the flag.
		if (isClick)
		{
			return;
		}

		isClick = true;

		Mission3Day.Instance.Clear();
		// Bumps the 3dayMissionRewarded property through the object SetProperty returns, then
		// persists with Save.
		BTPlayerData.Intance.SetProperty("3dayMissionRewarded", 0).intValue++;
		BTPlayerData.Save();

		BTMainUI.Instance.ClosePopup();

		BTMainUI.Instance.popups[(int)BTPOPUP.INVENTORY].GetComponent<BTInventory>().GetFreeTank(5);
	}

	public void CloseMission()
	{
		BTMainUI.Instance.ClosePopup();
	}
}
