using System;
using System.Collections.Generic;

namespace TGServer.Libary
{
    /// <summary>
    /// A bot's progress, kept in the "ld" file so the bot comes back with it.
    /// </summary>
    [Serializable]
    public class SaveDataBotPlayer
    {
        public string nickname;
        public int flagidx;
        public int skinid;
        public float startHP;
        public int startKillCount;
        public int startLevel;
        public int tankid;
        public DateTime updatetime;
    }

    [Serializable]
    public class SaveDataBotPlayerList
    {
        public int total;
        public List<SaveDataBotPlayer> botPlayerList;
    }
}
