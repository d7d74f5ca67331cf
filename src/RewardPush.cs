/*
 * Parses a reward message from JSON into type, text and amount, and formats those fields as a
 * readable string.
 */
using UnityEngine;

[System.Serializable]
public class RewardPush
{
	public string type;
	public string msg;
	public int value;

	public static RewardPush CreateFromJSON(string jsonString)
	{
		return JsonUtility.FromJson<RewardPush>(jsonString);
	}

	public override string ToString(){
		return "RewardPush : " + type + " : value : " + value + "\nMsg : " +msg;
	}
}
