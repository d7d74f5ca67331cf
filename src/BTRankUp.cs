/*
 * Plays the rank-up animation comparing the previous and current rank icons, taken from rankIcons
 * at currentRank - 1 and currentRank, so currentRank must be at least 1. OK closes it and opens
 * the rank list.
 */
using UnityEngine;
using UnityEngine.UI;

public class BTRankUp : MonoBehaviour
{
	public Animator rootAnimator;
	public Image rankicon1;
	public Image rankicon2;
	public Button buttonOK;

	private void Awake()
	{
		buttonOK.onClick.AddListener(()=>
		{
			BTMainUI.Instance.ClosePopup();
			BTMainUI.Instance.OpenPopup(BTPOPUP.RANK_POPUP);
		});
	}

	private void OnEnable()
	{
		// 오픈되면서 애니메이션 나올것이니까 업데이트 필요 없다고 선언.
		BTMainUI.isRankUpDirty = false;

		rootAnimator.SetTrigger("rankup");

		int rank = BTPlayerData.Intance.currentRank;
		rankicon1.sprite = BTMainUI.Instance.rankIcons[rank -1];
		rankicon2.sprite = BTMainUI.Instance.rankIcons[rank ];
	}
}
