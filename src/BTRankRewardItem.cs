/*
 * Renders one row of the rank reward list. SetData looks up the rank's entry in the reward table
 * and fills in the icon, kill target and reward text. It then picks one of three looks from the
 * player's total kills and a saved per-rank claim flag: not reached, claimable or already claimed.
 * The claim button hands the row back to the popup that SetData stored, so SetData must run before
 * any click.
 */
using EnhancedUI.EnhancedScroller;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BTRankRewardItem : EnhancedScrollerCellView
{
	public Image greenBG;
	public Image rankIcon;
	public TextMeshProUGUI targetKill;
	public Image rewardIconTank;
	public Image rewardIconGold;
	public TextMeshProUGUI rewardValue;
	public Button getReward;
	public Image nextArrow;
	public TextMeshProUGUI completeText;
	public int lastRankID;
	public RankRewardData rankdata;
	private BTRankRewardPopup popupInstance;

	private void Start()
	{
		getReward.onClick.AddListener(()=>
		{
			popupInstance.ButtonGet(this);
		});
	}

	public void SetData(int rankID, BTRankRewardPopup popup)
	{
		popupInstance = popup;
		lastRankID = rankID;
		rankdata = BTMainUI.Instance.rankrewarddata.dataArray[rankID];
		// The arrow is shown only for indices below 19, so rows from index 19 onward hide it.
		nextArrow.enabled = rankID < 19;
		rankIcon.sprite = BTMainUI.Instance.rankIcons[rankID];
		targetKill.text = (rankdata.value ).ToString();
		completeText.enabled = false;
		if (rankdata.rewardType == "gold")
		{
			rewardIconTank.enabled = false;
			rewardIconGold.enabled = true;
			rewardValue.text = rankdata.rewardValue.ToString();
		}
		else
		{
			rewardIconTank.enabled = true;
			rewardIconGold.enabled = false;
			// Non-gold rewards show as a level, e.g. rewardValue 3 gives "LV.3".
			rewardValue.text = "LV."+rankdata.rewardValue;
		}

		if (rankdata.value <= BTPlayerData.Intance.TotalKill)
		{
			targetKill.color = new Color(255f, 236f, 0f, 255f);
			targetKill.fontStyle = FontStyles.Bold;

			// The claim key is one-based: rankID 0 reads "RANK1". Value 0 means the reward has not
			// been claimed yet and the button is offered.
			if(BTPlayerData.Intance.GetProperty("RANK" + (rankID + 1), 0).intValue == 0)
			{
				getReward.gameObject.SetActive(true);
				greenBG.color = new Color32(0, 255, 7, 76);
				getReward.interactable = true;
			}
			else
			{
				// Claimed rows hide the button, fade the green background and show the completed
				// text.
				getReward.gameObject.SetActive(false);
				greenBG.color = new Color32(0, 255, 7, 26);
				getReward.interactable = false;
				completeText.enabled = true;
			}
		}
		else
		{
			targetKill.color = Color.white;
			targetKill.fontStyle = FontStyles.Normal;
			greenBG.color = Color.clear;
			getReward.gameObject.SetActive(false);
		}
	}
}
