using System;

/// <summary>
/// One owned tank. uid is a number handed out by BTPlayerData.InventoryAdd; tankLevel starts at 1.
/// </summary>
[Serializable]
public class BTInventoryData
{
    public string uid;
    public string tankID;
    public int tankLevel;
    public bool isNew;
}
