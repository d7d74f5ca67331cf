using System;
using System.Collections.Generic;

namespace TGDataCommon
{
    /// <summary>
    /// The game tables and settings, loaded from Resources/GameData and sent to clients in S_LOGIN.
    /// </summary>
    [Serializable]
    public class TGDatacontainer
    {
        public TGGameSetting gameSetting = new TGGameSetting();
        public TankData[] tankData;
        public LevelData2[] levelNewData;
        public ItemData[] itemData;
        public AIData[] aiData;
        public ShopData[] shopData;

        /// <summary>
        /// Index of the tank whose t_type is "boss", or -1.
        /// </summary>
        public int GetBossTankIDX()
        {
            return Array.FindIndex(tankData, t => t.t_type == "boss");
        }
    }

    /// <summary>
    /// Integer settings as parallel key and value lists; a missing key reads as 0.
    /// </summary>
    [Serializable]
    public class TGGameSetting
    {
        public List<string> key = new List<string>();
        public List<int> value = new List<int>();

        public int GetData(string k)
        {
            int i = key.IndexOf(k);
            return i < 0 ? 0 : value[i];
        }

        public void SetData(string k, int v)
        {
            int i = key.IndexOf(k);
            if (i < 0)
            {
                key.Add(k);
                value.Add(v);
            }
            else
            {
                value[i] = v;
            }
        }
    }
}
