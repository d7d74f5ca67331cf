/*
 * Shows a seven-day reward track and lets the player claim the current day. The stored
 * "dailyRewardTime" property counts claimed days from 0 to 6, the current day is that count plus
 * one, and only that day's button is wired to OnGetClick. Claiming advances the count, records
 * today's date and saves. It then either grants tanks through the inventory's gacha flow or adds
 * gold.
 */
using System;
using Lean.Localization;
using UnityEngine;

public class BTDailyReward: MonoBehaviour
{
    public BTDailyRewardItem[] rewardItem;

    int today;

    bool isGet = false;

    BTProperty dailyRewardTime;

    void Start()
    {
        dailyRewardTime = BTPlayerData.Intance.GetProperty("dailyRewardTime");
        if (dailyRewardTime == null)
        {
            // 데이터 초기화
            // 0 부터 돔.
            dailyRewardTime = BTPlayerData.Intance.SetProperty("dailyRewardTime", 0);
        }

        // For example, a stored 2 gives today 3, so rewardItem[2], one gacha, is the claimable
        // tile.
        today = dailyRewardTime.intValue + 1;

        rewardItem[0].Setup(1, today, 1, DailyRewardType.GACHA);
        rewardItem[1].Setup(2, today, 300, DailyRewardType.GOLD);
        rewardItem[2].Setup(3, today, 1, DailyRewardType.GACHA);
        rewardItem[3].Setup(4, today, 600, DailyRewardType.GOLD);
        rewardItem[4].Setup(5, today, 2, DailyRewardType.GACHA);
        rewardItem[5].Setup(6, today, 900, DailyRewardType.GOLD);
        rewardItem[6].Setup(7, today, 3, DailyRewardType.GACHA);

        rewardItem[today - 1].btnGet.onClick.AddListener(OnGetClick);
    }

    private void OnGetClick()
    {

        // isGet blocks a second grant if the button is clicked again while this component lives.
        if (isGet)
        {
            return;
        }
        isGet = true;
        // After day 7 the count wraps: (6 + 1) % 7 = 0, so the next claim is day 1 again.
        dailyRewardTime.intValue = (dailyRewardTime.intValue + 1) % 7;
        BTPlayerData.Intance.SetProperty("lastDailyRewardDate", DateTime.Today.ToBinary().ToString());
        BTPlayerData.Save();
        if (rewardItem[today - 1].rewardType == DailyRewardType.GACHA)
        {
            BTMainUI.Instance.ClosePopup();

            int totalCount = rewardItem[today - 1].count;
            int current = 1;

            // Grants the tanks in a chain: the first GetFreeTank runs below, and each time the
            // gacha popup closes this callback grants another until current reaches totalCount,
            // then clears itself. For count 3: grant now, first close grants (current 1→2), second
            // close grants (2→3), third close clears.
            BTMainUI.Instance.popups[(int)BTPOPUP.GETGACHA].GetComponent<BTGachaPopup>().OnComplete = () =>
            {
                if (current < totalCount) {
                    BTMainUI.Instance.popups[(int)BTPOPUP.INVENTORY].GetComponent<BTInventory>().GetFreeTank();
                    current++;
                } else {
                    BTMainUI.Instance.popups[(int)BTPOPUP.GETGACHA].GetComponent<BTGachaPopup>().OnComplete = null;
                }
            };

            BTMainUI.Instance.popups[(int)BTPOPUP.INVENTORY].GetComponent<BTInventory>().GetFreeTank();
        }
        else
        {
            BTMainUI.Instance.ClosePopup();
            BTMainUI.Instance.BuyCoinBtn(rewardItem[today - 1].count);
        }
    }
}
