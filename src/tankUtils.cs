/*
 * Per-player scoreboard entry and item-spawn record.
 */
using UnityEngine;

public class PlayerScoreData
{
	public uint uid;
	public string nickName;
	public uint killCount;
	public int flag_idx;
	public int level;
	public Vector2 position;
}

public class AddItemData
{
	public uint uid;
	public uint gridid;
	public TGDataCommon.ItemType itemType;
	public float x;
	public float y;
	public uint value;

	/// <summary>
	/// Packs gridid above the low 16 bits: gridid 3, uid 5 gives 196613; uid must stay below 65536.
	/// </summary>
	public uint GetUID()
	{
		return (gridid << 16 | uid);
	}
}
