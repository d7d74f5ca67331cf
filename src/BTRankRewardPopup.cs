/*
 * Drives the scrolling rank reward list and its claim dialog. As the scroller's delegate it
 * reports one 260-unit cell per reward table entry and fills each cell through
 * BTRankRewardItem.SetData. A row's button calls ButtonGet, which remembers that row, fills the
 * dialog and opens it. ButtonRankRewardGet or ButtonRankRewardDoubleGet then set the saved claim
 * flag and grant the reward, the latter only after a rewarded video. The isPopupOpened flag makes
 * the next reload keep the scroll position instead of jumping back to the player's rank.
 */
using EnhancedUI.EnhancedScroller;
using Unity.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using UnityEngine.Purchasing.Extension;

public class BTRankRewardPopup : MonoBehaviour, IEnhancedScrollerDelegate
{
	public EnhancedScroller scroller;
	public EnhancedScrollerCellView rankPrefab;
	public TextMeshProUGUI totalKill;
	private int totalRankCount;

	[Header("Rank Reward Popup")]
	public Image rewardIconTank;
	public Image rewardIconGold;
	public TextMeshProUGUI rewardValue;
	/// <summary>
	/// The row last clicked; both grant methods read it, so ButtonGet must have run first.
	/// </summary>
	private BTRankRewardItem rewardItem;

	private bool isPopupOpened;
	private bool isInit;

	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
	{
		BTRankRewardItem rankItem = scroller.GetCellView(rankPrefab) as BTRankRewardItem;
		rankItem.SetData(dataIndex, this);
		return rankItem;
	}

	public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
	{
		return 260;
	}

	public int GetNumberOfCells(EnhancedScroller scroller)
	{
		return totalRankCount;
	}

	private void Start()
	{
		// The count is read in Start; until then GetNumberOfCells returns 0.
		totalRankCount = BTMainUI.Instance.rankrewarddata.dataArray.Length;
		scroller.Delegate = this;
	}

	private void OnEnable()
	{
		// 열었을때 이미 계급장 아이콘 업데이트 됬으므로 false해준다.
		BTMainUI.isRankIconDirty = false;

		totalKill.text = string.Format(Lean.Localization.LeanLocalization.GetTranslationText("ACHIVE_SCR_01"),BTPlayerData.Intance.TotalKill);

		UpdateScroll();
	}

	public void UpdateScroll()
	{
		// The reload is queued through LateUpdaterLastOrder rather than run at once.
		LateUpdaterLastOrder.AddAction(() =>
		{

			// Returning from the claim dialog reloads at the saved normalized position and clears
			// the flag. A fresh open resets to the top and jumps to index currentRank - 1.
			if (isPopupOpened)
			{
				isPopupOpened = false;
				scroller.ReloadData(scroller.NormalizedScrollPosition);
				return;
			}
			else
			{
				scroller.ReloadData(0);
				
				scroller.JumpToDataIndex(BTPlayerData.Intance.currentRank - 1, 0, 0); // 계급 낮을때엔 보상창 위치를 위쪽으로, 계급 높을때엔 보상창 위치가 아래쪽으로.
			}
		});
	}

	public void ButtonGet(BTRankRewardItem rankCell)
	{
		rewardItem = rankCell;

		//랭크 팝업창의 보상정보에 버튼 클릭한 보상 정보를 가진 아이템으로 팝업창 수정.
		SetRankRewardADPopup(rewardItem.rankdata);

		BTMainUI.Instance.OpenPopup(BTPOPUP.RANK_REWARD);

		isPopupOpened = true;

	}


	private void SetRankRewardADPopup(RankRewardData rewardData)
	{
		if (rewardData.rewardType == "gold")
		{
			rewardIconTank.enabled = false;
			rewardIconGold.enabled = true;
			rewardValue.text = rewardData.rewardValue.ToString();

		}
		else
		{
			rewardIconTank.enabled = true;
			rewardIconGold.enabled = false;
			rewardValue.text = "LV."+rewardData.rewardValue;

		}
	}

	public void ButtonRankRewardGet()
	{
		// Sets the same one-based key that SetData reads, e.g. lastRankID 4 writes "RANK5", before
		// closing and granting.
		BTPlayerData.Intance.GetProperty("RANK" + (rewardItem.lastRankID + 1),0).intValue = 1;
		BTMainUI.Instance.ClosePopup();
		
			if (rewardItem.rankdata.rewardType == "gold")
			{
				BTMainUI.Instance.BuyCoinBtn(rewardItem.rankdata.rewardValue);
			}
			else
			{
				BTMainUI.Instance.popups[(int)BTPOPUP.INVENTORY].GetComponent<BTInventory>().GetFreeTank(rewardItem.rankdata.rewardValue);
			}
	}

	public void ButtonRankRewardDoubleGet()
	{
		// Nothing happens unless a rewarded video is already loaded.
		if (GoogleMobileAdsDemoScript.AD_IsRewardBasedLoaded())
		{
			GoogleMobileAdsDemoScript.OnRewardComplete = () =>
			{
				BTPlayerData.Intance.GetProperty("RANK" + (rewardItem.lastRankID + 1), 0).intValue = 1;
				BTMainUI.Instance.ClosePopup();
				// The callback clears itself so a later video does not grant this reward again.
				GoogleMobileAdsDemoScript.OnRewardComplete = null;
				if (rewardItem.rankdata.rewardType == "gold")
				{
					// Gold is doubled, e.g. rewardValue 500 passes 1000.
					BTMainUI.Instance.BuyCoinBtn(rewardItem.rankdata.rewardValue * 2);
				}
				else
				{
					
					BTInventory inventory = BTMainUI.Instance.popups[(int)BTPOPUP.INVENTORY].GetComponent<BTInventory>();
					BTGachaPopup gachapopup = BTMainUI.Instance.popups[(int)BTPOPUP.GETGACHA].GetComponent<BTGachaPopup>();
					// current counts completions of the gacha popup. The first completion grants
					// GetFreeTank(rewardValue) and raises current to 2; the next completion
					// removes the handler.
					int current = 1;
					gachapopup.OnComplete = () =>
					{

						if (current < 2)
						{
							inventory.GetFreeTank(rewardItem.rankdata.rewardValue);
							current += 1;
						}
						else
						{
							gachapopup.OnComplete = null;

							
						}
					};
					inventory.GetFreeTank(0); // 가챠팝업창 열기
					
				}
			};
			GoogleMobileAdsDemoScript.AD_ShowRewardBasedVideo();
		}

	}
}
