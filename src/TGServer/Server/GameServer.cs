using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Lidgren.Network;
using TGDataCommon;
using TGServer.Server.Managers;
using UnityEngine;

namespace TGServer.Server
{
    /// <summary>
    /// The embedded server: a Lidgren NetServer on 127.0.0.1:singleServerPort, the game data, the map,
    /// and one room that its own thread ticks.
    /// </summary>
    public class GameServer
    {
        public static int singleServerPort = 17613;

        public TGDatacontainer GameDataContainer;
        public List<string> botNames;
        public NetServer NetServer;
        public float _mapRadius;
        public string mapJson;
        public int maxPlayer;
        public GameRoom currentGameRoom;
        public ManagerLogger _logger;
        string serverName;
        Thread loopThread;
        volatile bool running;
        internal volatile bool paused;

        /// <summary>
        /// gameData and mapJson may be null: Init then reads Resources/GameData and ServerManager.MapJson.
        /// maxPlayer is the room's tank capacity that bots top up to.
        /// </summary>
        public GameServer(ManagerLogger logger, TGDatacontainer gameData, string mapJson, int maxPlayer, float mapRadius, string serverName)
        {
            _logger = logger;
            GameDataContainer = gameData;
            this.mapJson = mapJson;
            this.maxPlayer = maxPlayer;
            _mapRadius = mapRadius;
            this.serverName = serverName;
        }

        public void Init()
        {
            GameDataFile file = JsonUtility.FromJson<GameDataFile>(Resources.Load<TextAsset>("GameData").text);
            GameDataContainer = GameDataContainer ?? file.data;
            botNames = file.dummyName;
            mapJson = mapJson ?? ServerManager.MapJson;

            NetPeerConfiguration config = new NetPeerConfiguration("BattleTank");
            config.Port = singleServerPort;
            config.LocalAddress = IPAddress.Loopback;
            config.EnableMessageType(NetIncomingMessageType.ConnectionApproval);
            NetServer = new NetServer(config);
            NetServer.Start();

            currentGameRoom = new GameRoom(this, _logger);
            running = true;
            loopThread = new Thread(Loop);
            loopThread.IsBackground = true;
            loopThread.Name = serverName;
            loopThread.Start();
        }

        /// <summary>
        /// Ticks the room GameRoom.TICK apart in real time, catching up at most 0.1 s.
        /// </summary>
        void Loop()
        {
            System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
            double next = 0;
            while (running)
            {
                double now = clock.Elapsed.TotalSeconds;
                GameRoom room = currentGameRoom;
                if (now < next || room == null)
                {
                    Thread.Sleep(1);
                    continue;
                }
                next = Math.Max(next + GameRoom.TICK, now - 0.1);
                try
                {
                    room.UpdateUnityLoop();
                }
                catch (Exception e)
                {
                    _logger.AddLogError(e.ToString());
                    Debug.LogError(e);
                }
            }
        }

        void StopLoop()
        {
            running = false;
            if (loopThread != null && loopThread != Thread.CurrentThread)
            {
                loopThread.Join();
            }
        }

        /// <summary>
        /// Writes the bots' progress to persistentDataPath/ld, where the next server finds them.
        /// </summary>
        public void SaveBotData()
        {
            GameRoom room = currentGameRoom;
            if (room == null)
            {
                return;
            }
            Libary.SaveDataBotPlayerList list = room.GetBotSaveData();
            using (FileStream file = new FileStream(Application.persistentDataPath + "/ld", FileMode.Create))
            {
                new BinaryFormatter().Serialize(file, list);
            }
        }

        public void CancelRoom()
        {
            StopLoop();
            currentGameRoom = null;
        }

        public void Shutdown(string reason)
        {
            StopLoop();
            NetServer.Shutdown(reason);
        }

        public void SetPause(bool isPause)
        {
            paused = isPause;
        }
    }

    /// <summary>
    /// The server's view of Resources/GameData: the tables and the bot names.
    /// </summary>
    [Serializable]
    internal class GameDataFile
    {
        public TGDatacontainer data;
        public List<string> dummyName;
    }
}
