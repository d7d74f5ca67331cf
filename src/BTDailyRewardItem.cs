/*
 * Fills one reward tile from its day number relative to the current claimable day, and keeps count
 * and rewardType for the claim handler to read.
 */
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BTDailyRewardItem : MonoBehaviour
{
    public TextMeshProUGUI txtDay;
    public TextMeshProUGUI txtCount;
    public Image gacha;
    public Image gold;

    public Button btnGet;

    public int count;

    public DailyRewardType rewardType;

    public void Setup(int day, int today, int count, DailyRewardType rewardType)
    {
        this.count = count;
        this.rewardType = rewardType;

        txtDay.text = string.Format(LeanLocalization.GetTranslationText("DAILY_01"), day);
        // Today gets a highlighted label and an active button, earlier days keep a disabled
        // button, and later days hide it; with today 3, days 1–2 are greyed, day 3 is claimable
        // and days 4–7 show no button.
        if (day == today)
        {
            txtDay.text = "<color=yellow>" + LeanLocalization.GetTranslationText("DAILY_02") + "</color>";
            btnGet.gameObject.SetActive(true);
            btnGet.interactable = true;
        }
        else if (day < today)
        {
            btnGet.gameObject.SetActive(true);
            btnGet.interactable = false;
        }
        else if (day > today)
        {
            btnGet.gameObject.SetActive(false);
        }

        // Gacha rewards show "x " before the count, while gold rewards show the bare number.
        if (rewardType == DailyRewardType.GACHA)
        {
            gacha.enabled = true;
            gold.enabled = false;
            txtCount.text = "x " + count;
        }

        if (rewardType == DailyRewardType.GOLD)
        {
            gacha.enabled = false;
            gold.enabled = true;
            txtCount.text = string.Empty + count;
        }
    }
}
