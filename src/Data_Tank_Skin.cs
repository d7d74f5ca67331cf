/*
 * Serializable tank skin records, held as an array in a ScriptableObject asset.
 */
using UnityEngine;

[System.Serializable]
public class TankSkinData
{
    public string id;
    public int index;
    public int viewIndex;
    public string texturePath;
    public string shopIconPath;
    public PayType type;
    public bool isNew;
    public int price;
    /// <summary>
    /// Nested inside TankSkinData, so other code refers to it as TankSkinData.PayType.
    /// </summary>
    public enum PayType
    {
        FREE,
        PAY,
        PAYGEM
    }
}
public class TankSkinDataObject : ScriptableObject
{
    public TankSkinData[] dataArray;

    public int[] dataIDByViewID;
}
