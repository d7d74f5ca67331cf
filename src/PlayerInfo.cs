/*
 * Plain holder pairing a nickname with a rank number.
 */
using UnityEngine;


public class PlayerInfo
{
	public string nickname;
	public int rank;

	public PlayerInfo(string nick , int rank)
	{
		nickname = nick;
		this.rank = rank;
	}
}
