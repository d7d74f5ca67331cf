using System;

/// <summary>
/// One named value of the player data; callers change it in place and then call BTPlayerData.Save.
/// </summary>
[Serializable]
public class BTProperty
{
    public string key;
    public int intValue;
    public string stringValue;
}
