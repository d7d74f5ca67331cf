/*
 * Unity asset holding the array of shop entries, editable in the inspector.
 */
using UnityEngine;

public class AlvaRaShopDataObject : ScriptableObject 
{
	public AlvaRaShopData[] dataArray;
}
