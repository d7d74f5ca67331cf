/*
 * Reward table asset; each entry holds a kill threshold, a reward type and an amount.
 */
using System;
using UnityEngine;

[Serializable]
public class RankRewardData
{
	public int value;
	public string rewardType;
	public int rewardValue;
}

public class RankRewardDataObject : ScriptableObject
{
	[SerializeField]
	public RankRewardData[] dataArray;
}
