/*
 * Static helpers that keep string values in PlayerPrefs by key, logging each write; GetItem
 * returns null when the key is absent.
 */
using System.Text;
using UnityEngine;

public class UserInventory
{
	public static void SetItem(string key,string value)
	{
		Debug.Log("set user data key : "+key+" data : "+value);

		PlayerPrefs.SetString(key, value);
	}
	public static string GetItem(string key)
	{


		return PlayerPrefs.GetString(key, null);
	}
	public static bool HasItem(string key)
	{

		// A null or empty key counts as absent without querying PlayerPrefs.
		if (string.IsNullOrEmpty(key))
			return false;
		
		return PlayerPrefs.HasKey(key);
	}
	public static void RemoveItem(string key)
	{
		if (PlayerPrefs.HasKey (key)) 
		{
			PlayerPrefs.DeleteKey (key);
		}
	}
}
