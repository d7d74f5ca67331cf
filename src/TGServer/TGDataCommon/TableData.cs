using System;

namespace TGDataCommon
{
    // Rows of the game tables. TankData, LevelData2 and ItemData travel with Lidgren's
    // WriteAllFields, so their fields keep to bool, int, float, double and string.

    [Serializable]
    public class TankData
    {
        public string id;
        public int order;
        public string t_type;
        public int tank_type;
        public string displayName;
        public string prefabName;
        public int package;
        public int start_level;
        public int gacha_weight;
        public double radius;
        public double hpRegenSpeed;
        public float moveSpeed;
        public float damage;
        public float turretSpeed;
        public float turrningSpeed;
        public float hp;
        public float reloadSpeed;
        public float firedelay;
        public int ammoclip;
        public float centerX;
        public float centerZ;
        public float sizeWidth;
        public float sizeHeight;
        public float firepointX;
        public float firepointY;
        public float firepointZ;
        public float splashSize;
    }

    [Serializable]
    public class LevelData2
    {
        public int needEXP;
        public float upgrade_delay;
        public int upgrade_dmg;
        public float upgrade_hp;
        public float upgrade_hpregen;
        public float upgrade_reload;
        public int upgrade_mask;
        public string iconName;
    }

    [Serializable]
    public class ItemData
    {
        public string type;
        public float value;
        public float time;
        public string languageId;
        public float percentage;
        public float bossPercentage;
    }

    /// <summary>
    /// Bot behaviour: AI_check is the decision period in quarter seconds, the rest are percent chances.
    /// </summary>
    [Serializable]
    public class AIData
    {
        public int AI_check;
        public float c_attack;
        public float c_booster;
        public float c_ignore;
        public float d_attack;
        public float d_booster;
        public float d_check;
        public float d_run;
        public float e_ignore;
        public float f_booster;
        public float f_ignore;
        public float f_run;
        public float m_ignore;
        public float t_ignore;
    }

    [Serializable]
    public class ProjectileData
    {
        public float delay;
        public string type;
    }

    [Serializable]
    public class ShopData
    {
        public string data_id;
    }

    [Serializable]
    public class AchivementData
    {
        public string id;
    }

    /// <summary>
    /// Item kinds as sent on the wire. The server's drop names alias the kinds the client draws:
    /// field and death EXP are pizzas, random items are gift boxes.
    /// </summary>
    public enum ItemType : byte
    {
        PIZZA = 0, EXP_RANDOM = PIZZA,
        PIZZA_BIG = 1, EXP = PIZZA_BIG,
        GIFTBOX_Class1 = 2, RANDOM_ITEM = GIFTBOX_Class1,
        GIFTBOX_Class2 = 3, REPAIR_TANK = GIFTBOX_Class2,
        GIFTBOX_Class3 = 4, TANK_CHANGE = GIFTBOX_Class3,
        health = 10, health75, life, ammox2, speedxHalf, range
    }
}
