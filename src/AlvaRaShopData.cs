/*
 * Serializable description of one shop entry: its kind, the reward granted, an icon path, product
 * keys for each store, and default price text.
 */
using UnityEngine;

[System.Serializable]
public class AlvaRaShopData
{
	public int index;
	public string id;
	public Type type;
	public RewardType rwdType;
	public string rwdID;
	public int rwdQuantity;
	public string iconpath;
	public string unitedStoreKey;
	public string googleStoreKey;
	public string appleStoreKey;
	public string defpriceLocale;
    public string defcurrCode;
	public string defprice;
	public string platformkey1;
	public string platformkey2;
	/// <summary>
	/// Unity stores enum fields by their integer value, so reordering these members changes what
	/// saved entries mean.
	/// </summary>
	public  enum RewardType
	{	
		GEM,
		GOLD
	}
	public enum Type
	{
		RWDADS, CURRENCY,EXCHANGE
	}
}
