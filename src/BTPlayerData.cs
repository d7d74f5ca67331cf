using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The player's profile, kept with JsonUtility in persistentDataPath/playerdata.json and written whole
/// on every Save. A first run starts with one tank of the table's first kind, selected.
/// </summary>
[Serializable]
public class BTPlayerData
{
    private static BTPlayerData instance;
    public static BTPlayerData Intance
    {
        get
        {
            if (instance == null)
            {
                Load();
            }
            return instance;
        }
    }

    static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerdata.json"); } }

    [SerializeField] int coin;
    public int BestKill;
    public int TotalKill;
    /// <summary>
    /// Row of the highest rank reached in the rank reward table (0 = the first rank).
    /// </summary>
    public int currentRank;
    public string currentSelectedTank;
    public int PlayerFlag;
    public string PlayerNickName;
    public int lastUid;
    public List<BTInventoryData> inventory = new List<BTInventoryData>();
    public List<BTProperty> properties = new List<BTProperty>();

    /// <summary>
    /// Setting it refreshes the menu's user panel.
    /// </summary>
    public int Coin
    {
        get { return coin; }
        set
        {
            coin = value;
            if (BTMainUI.Instance)
            {
                BTMainUI.Instance.UserSet();
            }
        }
    }

    /// <summary>
    /// Reads the saved profile, or makes the first-run one.
    /// </summary>
    public static void Load()
    {
        if (File.Exists(FilePath))
        {
            instance = JsonUtility.FromJson<BTPlayerData>(File.ReadAllText(FilePath));
            return;
        }

        instance = new BTPlayerData();
        instance.coin = 1000;
        instance.PlayerNickName = "Player";
        var tank = BTMainUI.Instance.gamedata.data.tankData[0];
        BTInventoryData first = new BTInventoryData();
        first.tankID = tank.id;
        first.tankLevel = tank.start_level;
        instance.InventoryAdd(first);
        instance.currentSelectedTank = first.uid;
    }

    public static void Save()
    {
        File.WriteAllText(FilePath, JsonUtility.ToJson(Intance));
    }

    public void InventoryAdd(BTInventoryData data)
    {
        lastUid++;
        data.uid = lastUid.ToString();
        inventory.Add(data);
    }

    public void InventoryRemove(BTInventoryData data)
    {
        inventory.Remove(data);
    }

    public BTInventoryData GetByTankUID(string uid)
    {
        return inventory.Find(p => p.uid == uid);
    }

    public BTProperty GetProperty(string key)
    {
        return properties.Find(p => p.key == key);
    }

    public BTProperty GetProperty(string key, int defaultValue)
    {
        return GetProperty(key) ?? SetProperty(key, defaultValue);
    }

    public BTProperty SetProperty(string key, int value)
    {
        BTProperty property = GetOrAdd(key);
        property.intValue = value;
        return property;
    }

    public BTProperty SetProperty(string key, string value)
    {
        BTProperty property = GetOrAdd(key);
        property.stringValue = value;
        return property;
    }

    BTProperty GetOrAdd(string key)
    {
        BTProperty property = GetProperty(key);
        if (property == null)
        {
            property = new BTProperty();
            property.key = key;
            properties.Add(property);
        }
        return property;
    }
}
