/*
 * Runs one match on a fixed 1/60 s tick under a lock on the room. Each tick drains network
 * messages, updates the boss, bots and tanks, steps physics, resolves head contacts, bullets and
 * due explosions, updates items, removes leaving tanks, and periodically polls state out to
 * players. Tanks live in a uid-indexed array whose null slots are free, and PlayerNameArray is
 * kept parallel to it. Every death goes through AfterDeath. A tank flagged willbedestroy keeps its
 * slot until RemoveTanks frees it and notifies every client.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Factories;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using TGDataCommon;
using TGServer.Libary;
using TGServer.Library.Utils;
using TGServer.Server.Managers;
using TGServerCommon;

namespace TGServer.Server
{
    /// <summary>
    /// One match: the physics world with the map, the tanks by uid, bullets, items, bots and the boss.
    /// UpdateUnityLoop is one tick; GameServer's thread calls it.
    /// </summary>
    public class GameRoom : IDataUpdated
    {
        /// <summary>
        /// This is the capacity of every uid-indexed array here. A uid written with MAX_UID_BIT
        /// bits always indexes within it.
        /// </summary>
        public const int MAX_UID = 1 << MathUtils.MAX_UID_BIT;
        /// <summary>
        /// A connection is approved only when its first string equals this key and its version is
        /// allowed.
        /// </summary>
        const string ACCESS_KEY = "YOUR_SERVER_ACCESS_KEY";
        // One tick of room time; GameServer ticks the room this often.
        public const float TICK = 1f / 60f;
        /// <summary>
        /// Polling interval in room-time seconds. At 60 ticks a second, a poll goes out about every
        /// third tick.
        /// </summary>
        const double POLLING_INTERVAL = 0.05;
        // Seconds after a hit before HP regenerates again.
        const double HIT_REGEN_DELAY = 3;
        // A death drops this much EXP per level of the dead tank.
        const int DROP_EXP_PER_LEVEL = 30;
        /// <summary>
        /// Bots without saved data get a random flag index drawn with this bound.
        /// </summary>
        const int FLAG_COUNT = 119;
        // NetTransform command codes of S_BULLET.
        public const uint REQ_CREATE = 0, REQ_DESTROY = 1, REQ_DESTROY_BY_HIT_BULLET = 2;

        public GameServer _server;
        public ManagerLogger _logger;
        /// <summary>
        /// Room time in seconds, advanced by TICK only on ticks that run, so it stands still while
        /// the server is paused. Explosion delays, polling and turret commands are timed against
        /// it.
        /// </summary>
        public double Now;
        public World world;
        public Grid grid;
        public ItemManager _itemManager;
        public BossManager bossManager;
        public BotManager botManager;
        /// <summary>
        /// Pending explosions. ProcessFireList puts back those not yet due and consumes the rest.
        /// </summary>
        public List<ProjectileEvent> fireList = new List<ProjectileEvent>();
        /// <summary>
        /// One slot per uid, where null means free. A tank flagged willbedestroy still holds its
        /// slot until RemoveTanks runs.
        /// </summary>
        public Tank[] tanks = new Tank[MAX_UID];
        /// <summary>
        /// Nickname per uid, set together with the tank and cleared together with it. Readers use
        /// ?? string.Empty for free slots.
        /// </summary>
        public string[] PlayerNameArray = new string[MAX_UID];

        /// <summary>
        /// Values from the game settings, read at construction and again on every data update.
        /// </summary>
        public int TANK_SIZE_MAX;
        public int DASH_TOTAL;
        public int DASH_TOTAL_DOWN;
        public int DASH_TIME;
        public int DASH_RECOVER;
        public int DASH_SPEED;
        public int DASH_SPEED_DOWN;

        List<Bullet> bullets = new List<Bullet>();
        /// <summary>
        /// Marks which bullet uids are in use. Bullets share the 0 to MAX_UID-1 range with tanks
        /// but have their own table.
        /// </summary>
        bool[] bulletUsed = new bool[MAX_UID];
        /// <summary>
        /// The index where AddBullet's circular search for a free uid starts.
        /// </summary>
        int nextBulletUid;
        /// <summary>
        /// Saved bot progress keyed by nickname. Entries are removed only through UnuseBot.
        /// </summary>
        Dictionary<string, SaveDataBotPlayer> savedBots;
        /// <summary>
        /// Names of bots in play. Saved and fresh bots share this set, so no name is used twice.
        /// </summary>
        HashSet<string> botsInUse = new HashSet<string>();
        double lastPollingTime;

        /// <summary>
        /// Settings are read first. Then the static world is built from the map JSON, the managers
        /// are created with this room, and saved bots are loaded last.
        /// </summary>
        public GameRoom(GameServer server, ManagerLogger logger)
        {
            _server = server;
            _logger = logger;
            Now = 0;
            ReadSettings();
            world = new World(FVector2.Zero);
            foreach (MapShape shape in UnityEngine.JsonUtility.FromJson<MapData>(server.mapJson).mapdata)
            {
                foreach (MapPoint p in shape.shape)
                {
                    // Every map point becomes a static circle of density 1 in Cat2, placed at the
                    // point's x and y.
                    BodyFactory.CreateCircle(world, p.radius, 1f, new FVector2(p.x, p.y), BodyType.Static, null).CollisionCategories = Category.Cat2;
                }
            }
            grid = new Grid(server._mapRadius);
            _itemManager = new ItemManager(this);
            bossManager = new BossManager(this);
            botManager = new BotManager(this);
            savedBots = LoadBotData();
        }

        void ReadSettings()
        {
            TGGameSetting setting = _server.GameDataContainer.gameSetting;
            TANK_SIZE_MAX = setting.GetData("TANK_SIZE_MAX");
            DASH_TOTAL = setting.GetData("DASH_TOTAL");
            DASH_TOTAL_DOWN = setting.GetData("DASH_TOTAL_DOWN");
            DASH_TIME = setting.GetData("DASH_TIME");
            DASH_RECOVER = setting.GetData("DASH_RECOVER");
            DASH_SPEED = setting.GetData("DASH_SPEED");
            DASH_SPEED_DOWN = setting.GetData("DASH_SPEED_DOWN");
        }

        /// <summary>
        /// Re-reads the settings here and in the managers after the game data changed.
        /// </summary>
        public void ReciveDataUpdated()
        {
            // Takes the same lock as the tick, so settings never change in the middle of a tick.
            lock (this)
            {
                ReadSettings();
                _itemManager.ReciveDataUpdated();
                bossManager.ReciveDataUpdated();
                botManager.ReciveDataUpdated();
            }
        }

        public void UpdateUnityLoop()
        {
            // The lock also keeps GetBotSaveData and ReciveDataUpdated from running in the middle
            // of a tick.
            lock (this)
            {
                // While the server is paused, neither messages nor room time advance.
                if (_server.paused)
                {
                    return;
                }
                float dt = TICK;
                Now += dt;

                // Messages are handled first, so logins, disconnects and commands take effect on
                // this tick.
                ReadMessages();
                bossManager.Update();
                botManager.Update();
                foreach (Tank tank in tanks)
                {
                    if (tank == null)
                    {
                        continue;
                    }
                    tank.BotUpdate(dt, this);
                    // A death caused inside Tank.Update shows up as a change of isDead and is
                    // finished with no killer.
                    bool wasDead = tank.isDead;
                    tank.Update(dt, this);
                    if (!wasDead && tank.isDead)
                    {
                        AfterDeath(tank, null);
                    }
                }
                // CheckHeadContact reads the contacts produced by this step, so it must come after
                // it.
                world.Step(dt);
                CheckHeadContact();
                UpdateBullets(dt);
                ProcessFireList();
                _itemManager.UpdateItem(this);
                // Removal runs after everything that can flag a tank this tick, including bot
                // deaths, so the poll below never includes a tank flagged this tick.
                RemoveTanks();
                // Example: lastPollingTime 0.10 means the poll fires on the first tick that
                // reaches Now 0.15.
                if (lastPollingTime + POLLING_INTERVAL <= Now)
                {
                    lastPollingTime = Now;
                    SendPolling();
                }
            }
        }

        #region network in

        void ReadMessages()
        {
            NetIncomingMessage inc;
            // Drains every queued message. Each one is recycled after handling, even if handling
            // threw. An exception is only logged, so the rest of the queue and the tick carry on.
            while ((inc = _server.NetServer.ReadMessage()) != null)
            {
                try
                {
                    switch (inc.MessageType)
                    {
                        case NetIncomingMessageType.ConnectionApproval:
                            string key = inc.ReadString();
                            int version = inc.ReadInt32();
                            // Approval needs both the access key and a version listed in
                            // ALLOW_CLIENT_VER. Anything else is denied with the reason VERSION.
                            if (key == ACCESS_KEY && Array.IndexOf(SERVERSETTING.ALLOW_CLIENT_VER, version) >= 0)
                            {
                                inc.SenderConnection.Approve();
                            }
                            else
                            {
                                inc.SenderConnection.Deny("VERSION");
                            }
                            break;
                        case NetIncomingMessageType.StatusChanged:
                            // Only the change to Disconnected is acted on.
                            if ((NetConnectionStatus)inc.ReadByte() == NetConnectionStatus.Disconnected)
                            {
                                OnDisconnect(inc.SenderConnection);
                            }
                            break;
                        case NetIncomingMessageType.Data:
                            OnData(inc);
                            break;
                    }
                }
                catch (Exception e)
                {
                    _logger.AddLogError(e.ToString());
                }
                _server.NetServer.Recycle(inc);
            }
        }

        void OnData(NetIncomingMessage inc)
        {
            byte id = inc.ReadByte();
            // Packet ids below C_REQ_TANKUPGRADE_DMG go to their command object, which reads the
            // rest of the message itself.
            if (id < (byte)ToServerPacketID.C_REQ_TANKUPGRADE_DMG)
            {
                PacketFactory.GetCommand((PacketType)id).Run(_logger, _server, this, inc);
                return;
            }
            // Upgrade requests carry the tank uid as a full 32-bit value. The tank must belong to
            // the sender, be alive and have an upgrade point left, or the request is dropped.
            Tank tank = GetPlayerTank(inc.ReadUInt32(), inc.SenderConnection);
            if (tank == null || tank.isDead || tank.GetUpgradePoint() <= 0)
            {
                return;
            }
            switch ((ToServerPacketID)id)
            {
                case ToServerPacketID.C_REQ_TANKUPGRADE_DMG:
                    tank.DoUpgradeDMG();
                    break;
                case ToServerPacketID.C_REQ_TANKUPGRADE_RELOAD:
                    tank.DoUpgradeRELOAD();
                    break;
                case ToServerPacketID.C_REQ_TANKUPGRADE_HP:
                    tank.DoUpgradeHP();
                    break;
                // Unknown ids at or above the upgrade range are ignored without a broadcast.
                default:
                    return;
            }
            // Every accepted upgrade is broadcast to all clients as S_TANKLEVEL.
            OnUpgadeInfo(tank);
        }

        void OnDisconnect(NetConnection connection)
        {
            Tank tank = FindTank(connection);
            if (tank == null)
            {
                return;
            }
            // The tank is only flagged here. RemoveTanks frees its body and slot at the end of the
            // tick.
            tank.willbedestroy = true;
            _itemManager.RemovePlayer(tank);
            // A living boss that disconnects is handed to BossManager as a boss death with no
            // killer.
            if (tank.isBoss && !tank.isDead)
            {
                bossManager.OnBossDead(null);
            }
        }

        #endregion

        #region tanks

        public Tank GetTank(uint uid)
        {
            // Any uid at or beyond MAX_UID yields null instead of an index error.
            return uid < MAX_UID ? tanks[uid] : null;
        }

        /// <summary>
        /// The tank of uid if it belongs to that connection.
        /// </summary>
        internal Tank GetPlayerTank(uint uid, NetConnection connection)
        {
            Tank tank = GetTank(uid);
            // Commands use this so a client can act only on its own tank.
            return tank != null && tank.peerConnection == connection ? tank : null;
        }

        internal Tank FindTank(NetConnection connection)
        {
            // Leaving tanks are skipped, so a connection whose tank is flagged counts as having no
            // tank.
            return tanks.FirstOrDefault(t => t != null && t.peerConnection == connection && !t.willbedestroy);
        }

        public int FindEmptyEntitySlot()
        {
            // Returns the lowest free slot, or -1 when all MAX_UID slots are taken. Flagged tanks
            // still block their slots.
            return Array.IndexOf(tanks, null);
        }

        /// <summary>
        /// all is the room's capacity; takeup counts the tanks in play, notused the dead ones still held.
        /// </summary>
        public void GetEntityCountAll(out int takeup, out int notused, out int all)
        {
            // Each tank is counted once: in takeup if it is alive and staying, otherwise in
            // notused.
            takeup = tanks.Count(t => t != null && !t.isDead && !t.willbedestroy);
            notused = tanks.Count(t => t != null) - takeup;
            // all is the server's maxPlayer setting, not the size of the array.
            all = _server.maxPlayer;
        }

        /// <summary>
        /// Creates a tank at a free spot. res restores a continuing player's tank, level and upgrades; one that
        /// was the boss comes back in tankDataIdx, as only BossManager makes a boss.
        /// startHP and startKillCount a saved bot's progress.
        /// </summary>
        public Tank AddNewPlayer(uint uid, int tankDataIdx, int skinIdx, string muid, string nickname, int flagIdx, NetConnection peer,
            bool isBot, int startLevel, AIData aiData, bool isLoadBot, TankResurrectionData res, int ver, float startHP = -1, int startKillCount = 0)
        {
            // The saved skin always replaces skinIdx. The DMG, HP, RELOAD and HPREGEN upgrade
            // levels also come from res, and start at zero without it.
            if (res != null)
            {
                if (IsNormalTank(res.tankDataIdx))
                {
                    tankDataIdx = res.tankDataIdx;
                }
                skinIdx = res.skinIdx;
            }
            // The tank spawns at a free spot, facing a random angle wrapped into [-π, π].
            Tank tank = new Tank(tankDataIdx, skinIdx, world, SpawnPosition(), MathHelper.WrapAngle(GeneralFunctions.GetRandomFloat() * MathHelper.TwoPi),
                muid, uid, isBot, this, aiData, startLevel, startKillCount, startHP,
                res != null ? res.curUpgradLevel_DMG : 0, res != null ? res.curUpgradLevel_HP : 0,
                res != null ? res.curUpgradLevel_RELOAD : 0, res != null ? res.curUpgradLevel_HPREGEN : 0, isLoadBot);
            tank.peerConnection = peer;
            tank.flagidx = flagIdx;
            tank.ver = ver;
            // Name and slot are set together so the two parallel arrays stay in step.
            PlayerNameArray[uid] = nickname;
            tanks[uid] = tank;
            // A boss is reshaped and registered with BossManager as soon as it is created.
            if (tank.isBoss)
            {
                tank.SetBodyChange();
                bossManager.OnBossCreate(tank);
            }
            return tank;
        }

        FVector2 SpawnPosition()
        {
            FVector2 pos = FVector2.Zero;
            // Makes up to 20 tries at a random point in the square from -90 to 90 on both axes; a
            // null result from TestPoint means no fixture is there. If every try hits a fixture,
            // the last point is used anyway. Random values 0.25 and 0.75 give (45, -45).
            for (int i = 0; i < 20; i++)
            {
                pos = new FVector2(90f - GeneralFunctions.GetRandomFloat() * 180f, 90f - GeneralFunctions.GetRandomFloat() * 180f);
                if (world.TestPoint(pos) == null)
                {
                    break;
                }
            }
            return pos;
        }

        /// <summary>
        /// A random normal tank other than current, for a tank-change pickup.
        /// </summary>
        public int GetChangeTankData(int current)
        {
            TankData[] tankData = _server.GameDataContainer.tankData;
            // The candidates are all normal tanks except current. With no candidates, current is
            // returned unchanged.
            List<int> others = Enumerable.Range(0, tankData.Length).Where(i => i != current && tankData[i].t_type == "normal").ToList();
            return others.Count == 0 ? current : others[GeneralFunctions.GetRandomInt(others.Count)];
        }

        bool IsNormalTank(int idx)
        {
            // Bounds-checked, so out-of-range indexes from saved or client data count as not
            // normal.
            return idx >= 0 && idx < _server.GameDataContainer.tankData.Length && _server.GameDataContainer.tankData[idx].t_type == "normal";
        }

        /// <summary>
        /// Broadcasts the tank's level and upgrades (S_TANKLEVEL). Also called from the Tank constructor.
        /// </summary>
        public void OnUpgadeInfo(Tank tank)
        {
            NetOutgoingMessage msg = _server.NetServer.CreateMessage();
            msg.Write((byte)ToClientPacketID.S_TANKLEVEL);
            WriteUpgradeInfo(msg, tank);
            _server.NetServer.SendToAll(msg, null, NetDeliveryMethod.ReliableOrdered, (int)ToClientPacketID.S_TANKLEVEL);
        }

        /// <summary>
        /// Writes one per-tank record: the uid, then the level and the DMG, RELOAD and HP upgrade
        /// levels in 8 bits each, then two 8-bit zero fields. S_TANKLEVEL and S_REMOVE_UID both use
        /// this layout.
        /// </summary>
        static void WriteUpgradeInfo(NetOutgoingMessage msg, Tank tank)
        {
            msg.Write(tank.uid, MathUtils.MAX_UID_BIT);
            msg.Write((uint)tank.curLEVEL, 8);
            msg.Write((uint)tank.curUpgradLevel_DMG, 8);
            msg.Write((uint)tank.curUpgradLevel_RELOAD, 8);
            msg.Write((uint)tank.curUpgradLevel_HP, 8);
            msg.Write(0u, 8);
            msg.Write(0u, 8);
        }

        void RemoveTanks()
        {
            // Collects the uids freed this tick so that one S_RemovePlayerInfo message lists them
            // all.
            List<uint> removed = new List<uint>();
            foreach (Tank tank in tanks)
            {
                if (tank == null || !tank.willbedestroy)
                {
                    continue;
                }
                // Body, item tracking, slot and name are released together, so the slot is free
                // for the next FindEmptyEntitySlot.
                world.RemoveBody(tank.tankbody);
                _itemManager.RemovePlayer(tank);
                tanks[tank.uid] = null;
                PlayerNameArray[tank.uid] = null;
                removed.Add(tank.uid);
            }
            if (removed.Count > 0)
            {
                NetOutgoingMessage msg = _server.NetServer.CreateMessage();
                msg.Write((byte)ToClientPacketID.S_RemovePlayerInfo);
                msg.Write(removed.Count);
                foreach (uint uid in removed)
                {
                    msg.Write(uid, MathUtils.MAX_UID_BIT);
                }
                _server.NetServer.SendToAll(msg, null, NetDeliveryMethod.ReliableOrdered, (int)ToClientPacketID.S_RemovePlayerInfo);
            }
        }

        #endregion

        #region bots

        /// <summary>
        /// Adds a bot: a saved one not in play, else a free name with a random normal tank.
        /// </summary>
        public void AddBot()
        {
            // With no free slot, no bot is added.
            int uid = FindEmptyEntitySlot();
            if (uid < 0)
            {
                return;
            }
            AIData[] aiData = _server.GameDataContainer.aiData;
            // Every bot gets a random AI profile, whether it comes from saved data or not.
            AIData ai = aiData[GeneralFunctions.GetRandomInt(aiData.Length)];
            // The first saved bot whose name is not in play returns with its saved tank, skin,
            // flag, level, HP and kill count.
            SaveDataBotPlayer save = savedBots.Values.FirstOrDefault(b => !botsInUse.Contains(b.nickname));
            if (save != null)
            {
                botsInUse.Add(save.nickname);
                AddNewPlayer((uint)uid, save.tankid, save.skinid, string.Empty, save.nickname, save.flagidx, null, true,
                    save.startLevel, ai, true, null, 0, save.startHP, save.startKillCount);
                return;
            }
            List<string> names = _server.botNames.Where(n => !botsInUse.Contains(n)).ToList();
            List<int> normal = Enumerable.Range(0, _server.GameDataContainer.tankData.Length).Where(IsNormalTank).ToList();
            // When every bot name is already in play, no bot is added even though a slot was free.
            if (names.Count == 0)
            {
                return;
            }
            string name = names[GeneralFunctions.GetRandomInt(names.Count)];
            botsInUse.Add(name);
            // A fresh bot starts at level 1 with skin 0, a random normal tank and a random flag.
            AddNewPlayer((uint)uid, normal[GeneralFunctions.GetRandomInt(normal.Count)], 0, string.Empty, name,
                GeneralFunctions.GetRandomInt(FLAG_COUNT), null, true, 1, ai, false, null, 0);
        }

        /// <summary>
        /// Returns a dead bot's name to the pool; its saved progress is gone.
        /// </summary>
        public void UnuseBot(string name)
        {
            // Because the name is also dropped from savedBots, a bot that died cannot come back
            // with its old progress.
            if (name != null)
            {
                botsInUse.Remove(name);
                savedBots.Remove(name);
            }
        }

        Dictionary<string, SaveDataBotPlayer> LoadBotData()
        {
            Dictionary<string, SaveDataBotPlayer> saved = new Dictionary<string, SaveDataBotPlayer>();
            // Saved bots live in the file "ld" in Unity's persistent data folder. A missing file
            // means there are no saved bots.
            string path = UnityEngine.Application.persistentDataPath + "/ld";
            if (!File.Exists(path))
            {
                return saved;
            }
            try
            {
                using (FileStream file = new FileStream(path, FileMode.Open))
                {
                    SaveDataBotPlayerList list = (SaveDataBotPlayerList)new BinaryFormatter().Deserialize(file);
                    foreach (SaveDataBotPlayer bot in list.botPlayerList)
                    {
                        // A record needs a name, a normal tank and a level within the level table.
                        // A later record with the same name replaces an earlier one. With 30
                        // levels, startLevel 0 or 31 is skipped.
                        if (bot.nickname != null && IsNormalTank(bot.tankid) && bot.startLevel >= 1 && bot.startLevel <= _server.GameDataContainer.levelNewData.Length)
                        {
                            saved[bot.nickname] = bot;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A read failure is logged, and the records accepted before it are kept.
                _logger.AddLogError("bot data: " + e.Message);
            }
            return saved;
        }

        /// <summary>
        /// The bots in play and the saved ones not yet back, as the "ld" file keeps them.
        /// </summary>
        internal SaveDataBotPlayerList GetBotSaveData()
        {
            // Locked like the tick, because this reads the tanks and the name table.
            lock (this)
            {
                // Saved bots that are not back in play keep their stored records unchanged.
                List<SaveDataBotPlayer> list = savedBots.Values.Where(b => !botsInUse.Contains(b.nickname)).ToList();
                foreach (Tank t in tanks)
                {
                    // Live bots are recorded with their current state. Bosses, dead bots and
                    // leaving bots are left out.
                    if (t != null && t.isBot && !t.isBoss && !t.isDead && !t.willbedestroy)
                    {
                        list.Add(new SaveDataBotPlayer
                        {
                            nickname = PlayerNameArray[t.uid],
                            flagidx = t.flagidx,
                            skinid = t.skinIdx,
                            startHP = t.hp,
                            startKillCount = (int)t.killCount,
                            startLevel = t.curLEVEL,
                            tankid = t.tankDataIdx,
                            updatetime = DateTime.Now
                        });
                    }
                }
                return new SaveDataBotPlayerList { total = list.Count, botPlayerList = list };
            }
        }

        #endregion

        #region combat

        /// <summary>
        /// Sets isHeadContact on each tank whose Cat10 strike plate touches another tank.
        /// </summary>
        void CheckHeadContact()
        {
            // Each contact is checked in both orders, because either fixture may be the plate.
            foreach (Contact c in world.ContactList)
            {
                HeadContact(c.FixtureA, c.FixtureB);
                HeadContact(c.FixtureB, c.FixtureA);
            }
        }

        static void HeadContact(Fixture plate, Fixture other)
        {
            Tank tank = plate.Body.UserData as Tank;
            // The plate must be in Cat10 and the other fixture in Cat1, on a different body whose
            // user data is a Tank. This method only ever sets the flag.
            if (tank != null && plate.CollisionCategories == Category.Cat10 && other.CollisionCategories == Category.Cat1
                && other.Body != plate.Body && other.Body.UserData is Tank)
            {
                tank.isHeadContact = true;
            }
        }

        public void AddBullet(Bullet bullet)
        {
            // A circular search from nextBulletUid. With nextBulletUid 5, where 5 is taken but 6
            // is free, the bullet gets 6 and the next search starts at 7. The search wraps from
            // MAX_UID-1 back to 0.
            for (int i = 0; i < MAX_UID; i++)
            {
                int id = (nextBulletUid + i) % MAX_UID;
                if (!bulletUsed[id])
                {
                    bulletUsed[id] = true;
                    nextBulletUid = id + 1;
                    bullet.uid = (uint)id;
                    bullets.Add(bullet);
                    return;
                }
            }
            // With every uid taken, the bullet is not tracked and its body is removed from the
            // world, so clients never hear of it.
            if (bullet.body != null)
            {
                world.RemoveBody(bullet.body);
            }
        }

        void UpdateBullets(float dt)
        {
            // Iterates over a copy because FreeBullet removes bullets from the list.
            foreach (Bullet bullet in bullets.ToArray())
            {
                // A bullet with ownerType 90 is announced as destroyed at its explosionPosition
                // and freed at once, with no create message and no update.
                if (bullet.ownerType == 90)
                {
                    SendBullet(REQ_DESTROY_BY_HIT_BULLET, bullet, bullet.explosionPosition);
                    FreeBullet(bullet);
                    continue;
                }
                // Creation is announced once, just before the bullet's first update.
                if (!bullet.sendCreate)
                {
                    SendBullet(REQ_CREATE, bullet, bullet.body.Position);
                    bullet.sendCreate = true;
                }
                bullet.Update(dt);
                if (bullet.willBeDestrory)
                {
                    // The body's position is read for the message before Destroy runs. Only then
                    // is the uid returned to the pool.
                    SendBullet(REQ_DESTROY_BY_HIT_BULLET, bullet, bullet.body.Position);
                    bullet.Destroy();
                    FreeBullet(bullet);
                }
            }
        }

        void FreeBullet(Bullet bullet)
        {
            bullets.Remove(bullet);
            bulletUsed[bullet.uid] = false;
        }

        void SendBullet(uint command, Bullet bullet, FVector2 pos)
        {
            NetOutgoingMessage msg = _server.NetServer.CreateMessage();
            msg.Write((byte)ToClientPacketID.S_BULLET);
            // Message layout: 4-bit command, uid, x, positionY, y, 8-bit bullet type and owner
            // type, then the angle and the level.
            msg.Write(command, 4);
            msg.Write(bullet.uid, MathUtils.MAX_UID_BIT);
            msg.Write(pos.X);
            msg.Write(bullet.positionY);
            msg.Write(pos.Y);
            msg.Write(bullet.bullettype, 8);
            msg.Write(bullet.ownerType, 8);
            // The angle is wrapped into [-π, π] and sent as degrees divided by 180, a value in
            // [-1, 1]. An angle of 3π/2 wraps to -π/2, which is -90° and is sent as -0.5.
            msg.WriteSignedSingle(MathHelper.ToDegrees(MathHelper.WrapAngle(bullet.angle)) / 180f, MathUtils.ANGLE_BIT);
            msg.Write(bullet.level);
            _server.NetServer.SendToAll(msg, null, NetDeliveryMethod.ReliableOrdered, (int)ToClientPacketID.S_BULLET);
        }

        /// <summary>
        /// Turns due explosions into damage on every other tank within the blast radius plus its own.
        /// </summary>
        void ProcessFireList()
        {
            // The list is copied and cleared first, and any event not yet due is put back. This
            // way, re-adding events cannot disturb the loop.
            ProjectileEvent[] events = fireList.ToArray();
            fireList.Clear();
            foreach (ProjectileEvent pe in events)
            {
                // An event is due once createTime plus delay is at most Now. A due event is
                // applied once and then dropped.
                if (pe.createTime + pe.delay > Now)
                {
                    fireList.Add(pe);
                    continue;
                }
                // Kill credit and damage reports go to the owner only if it still holds its slot.
                Tank attacker = tanks[pe.owner.uid] == pe.owner ? pe.owner : null;
                foreach (Tank t in tanks)
                {
                    // The owner, dead, leaving and invincible tanks are skipped, as are tanks
                    // whose HitSet already holds this event's uid. A blast of radius 3 reaches a
                    // tank of radius 1 at lastScale 2 up to a distance of 5.
                    if (t == null || t == pe.owner || t.isDead || t.willbedestroy || t.isInvincibility || t.HitSet.Contains(pe.uid)
                        || FVector2.Distance(t.tankbody.Position, pe.pos) > pe.radius + t.radius * t.lastScale)
                    {
                        continue;
                    }
                    t.HitFromPlayer(pe.owner, pe.damage);
                    // Restarts the delay before HP regenerates.
                    t.hitTime = HIT_REGEN_DELAY;
                    // The attacker gets the hit as outgoing and the victim as incoming. Bots and a
                    // vanished attacker get no message.
                    SendDamage(attacker, false, pe.damage, t);
                    SendDamage(t, true, pe.damage, t);
                    // A kill here is finished at once, with the attacker's name or an empty name.
                    if (t.hp <= 0)
                    {
                        t.OnDead(attacker != null ? PlayerNameArray[attacker.uid] : string.Empty, attacker);
                        AfterDeath(t, attacker);
                    }
                }
            }
        }

        void SendDamage(Tank to, bool isMe, float damage, Tank victim)
        {
            if (to == null || to.isBot)
            {
                return;
            }
            NetOutgoingMessage msg = _server.NetServer.CreateMessage();
            msg.Write((byte)ToClientPacketID.S_DAMAGEINFO);
            msg.Write(isMe);
            // Damage is sent truncated to a whole number, so 12.7 becomes 12.
            msg.Write((uint)damage);
            msg.Write(victim.tankbody.Position.X);
            msg.Write(victim.tankbody.Position.Y);
            _server.NetServer.SendMessage(msg, to.peerConnection, NetDeliveryMethod.ReliableOrdered, (int)ToClientPacketID.S_DAMAGEINFO);
        }

        /// <summary>
        /// What follows OnDead: the kill, the EXP drop, the boss hand-over, and a dead bot leaves.
        /// A dead player stays until its client disconnects.
        /// </summary>
        void AfterDeath(Tank victim, Tank killer)
        {
            if (killer != null)
            {
                killer.AddKill(1, victim.isBoss);
            }
            // A level 5 tank drops 150 EXP where it died.
            _itemManager.ItemMakeOnDead(victim.tankbody.Position, DROP_EXP_PER_LEVEL * victim.curLEVEL, victim.curLEVEL);
            if (victim.isBoss)
            {
                // The boss is handed over to the killer only while the killer is alive.
                bossManager.OnBossDead(killer != null && !killer.isDead ? killer : null);
            }
            if (victim.isBot)
            {
                // A bot is flagged for RemoveTanks; a player tank is not.
                victim.willbedestroy = true;
            }
        }

        #endregion

        /// <summary>
        /// Sends each player S_POLLING: its last input sequence and every tank's record, each tank written once.
        /// A new player first gets every tank's upgrades (S_REMOVE_UID).
        /// </summary>
        void SendPolling()
        {
            // Every tank's record is written once into one buffer, which is then copied into each
            // player's message.
            NetOutgoingMessage records = _server.NetServer.CreateMessage();
            int count = 0;
            foreach (Tank tank in tanks)
            {
                if (tank != null)
                {
                    tank.NetWrite(ref records);
                    count++;
                }
            }
            foreach (Tank player in tanks)
            {
                // Bots and leaving players have no client to send to.
                if (player == null || player.isBot || player.willbedestroy)
                {
                    continue;
                }
                NetOutgoingMessage msg = _server.NetServer.CreateMessage();
                msg.Write((byte)ToClientPacketID.S_POLLING);
                msg.Write(player.lastInputSequence);
                msg.Write(count);
                msg.Write(records);
                // Sent unreliable-sequenced, so a poll that arrives after a newer one is dropped.
                _server.NetServer.SendMessage(msg, player.peerConnection, NetDeliveryMethod.UnreliableSequenced, (int)ToClientPacketID.S_POLLING);
                // The flag is set on the first poll, so each player gets the full upgrade list
                // exactly once. Its count matches because the same null test picks the tanks.
                if (!player.firstUpgradeInfo)
                {
                    player.firstUpgradeInfo = true;
                    msg = _server.NetServer.CreateMessage();
                    msg.Write((byte)ToClientPacketID.S_REMOVE_UID);
                    msg.Write(count);
                    foreach (Tank tank in tanks)
                    {
                        if (tank != null)
                        {
                            WriteUpgradeInfo(msg, tank);
                        }
                    }
                    _server.NetServer.SendMessage(msg, player.peerConnection, NetDeliveryMethod.ReliableOrdered, (int)ToClientPacketID.S_REMOVE_UID);
                }
            }
        }
    }

    // The map obstacles of a MapDataBase JSON: every point is a static circle of its radius.
    [Serializable]
    internal class MapData
    {
        public MapShape[] mapdata;
    }

    [Serializable]
    internal class MapShape
    {
        public int type;
        public MapPoint[] shape;
    }

    [Serializable]
    internal class MapPoint
    {
        /// <summary>
        /// Position and radius in physics world units, as passed to BodyFactory.CreateCircle.
        /// </summary>
        public float x;
        public float y;
        public float radius;
    }
}
