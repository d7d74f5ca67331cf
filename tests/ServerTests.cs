/*
 * Tests the embedded tank server from end to end. Each test gets a fresh temporary data folder, a
 * started server with bot top-up set to 0, and TestClients that connect, log in and wait for
 * packets. The helpers reach into the live GameRoom, always under lock(room), to place tanks,
 * queue blasts and change settings. Packet readers decode S_MINIMAP_DATA and S_TANKLEVEL field by
 * field in the order the test expects the server to write them. The last tests call Grid, the item
 * draw and the bot top-up directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FarseerPhysics.Dynamics;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using TGDataCommon;
using TGServer;
using TGServer.Libary;
using TGServer.Server;
using TGServerCommon;
using UnityEngine;
using Xunit;

/// <summary>
/// The embedded server's jobs through ServerManager.ServerStart and a client speaking TankClient3's protocol,
/// then the rules they rest on. Each test has its own server and data folder; bots are off unless a test turns them on.
/// </summary>
public class ServerTests : IDisposable
{
    readonly List<TestClient> clients = new List<TestClient>();
    GameServer server;
    GameRoom room;

    public ServerTests()
    {
        // A unique folder per test, so saved bots and other files cannot carry over between tests.
        // Dispose deletes it.
        EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "tgserver-" + Guid.NewGuid().ToString("N"));
        Start();
    }

    public void Dispose()
    {
        clients.ForEach(c => c.Dispose());
        ServerManager.ServerStop();
        Directory.Delete(EngineHost.DataPath, true);
    }

    void Start()
    {
        ServerManager.ServerStart();
        server = ServerManager.currentServer;
        room = server.currentGameRoom;
        // With BOT_ADD_COUNT at 0, the room holds only the test's own clients.
        Set("BOT_ADD_COUNT", 0);
    }

    void Set(string key, int value)
    {
        lock (room)
        {
            // The setting changes under the room lock. ReciveDataUpdated then runs after the lock
            // is released.
            server.GameDataContainer.gameSetting.SetData(key, value);
        }
        room.ReciveDataUpdated();
    }

    /// <summary>
    /// Version 13 and this key are the defaults, and with them the server accepts the client.
    /// Approval_RefusesWrongVersionOrKey shows that version 12 or another key is refused.
    /// </summary>
    TestClient Connect(int version = 13, string key = "YOUR_SERVER_ACCESS_KEY")
    {
        TestClient c = new TestClient(version, key);
        clients.Add(c);
        return c;
    }

    TestClient Join(string nick)
    {
        TestClient c = Connect();
        c.Login(nick);
        return c;
    }

    Tank TankOf(TestClient c)
    {
        return room.GetTank(c.uid);
    }

    /// <summary>
    /// Puts a tank at (x, y) facing +X, still and open to hits, and waits until the client sees it there.
    /// </summary>
    void Place(TestClient c, float x, float y)
    {
        Assert.True(c.Until(() => room.Now > 0.5));
        lock (room)
        {
            Tank t = TankOf(c);
            // Angle 0 faces +X. Zero velocity and a target angle of 0 keep the tank still, and
            // invincibilityTime 0 removes its spawn shield.
            t.tankbody.SetTransform(new FVector2(x, y), 0);
            t.tankbody.LinearVelocity = FVector2.Zero;
            t.curTargetAngle = 0;
            t.invincibilityTime = 0;
        }
        // The tank counts as placed once the client sees it within 0.5 of the target on both axes.
        Assert.True(c.WaitMe(t => Math.Abs(t.x - x) < 0.5f && Math.Abs(t.y - y) < 0.5f));
    }

    /// <summary>
    /// True if no rock of the map ahead of (fromX, fromY) comes within a tank's reach of the line to (x, y):
    /// a tank put at (x, y) is not pushed off, one driving along the line is not stopped.
    /// </summary>
    bool Clear(float x, float y, float fromX, float fromY)
    {
        // a is the start point and d runs from it to the end point.
        FVector2 a = new FVector2(fromX, fromY), d = new FVector2(x, y) - a;
        lock (room)
        {
            return room.world.BodyList.All(o =>
            {
                // t is the rock centre's projection onto the segment, as a fraction of its length.
                // The 1e-6 floor avoids dividing by zero when both ends are the same point, as
                // when checking a single spot.
                float t = FVector2.Dot(o.Position - a, d) / Math.Max(d.LengthSquared(), 1e-6f);
                // Only static bodies count. A rock behind the start (t < 0) passes, and beyond the
                // end the end point is used. Otherwise a rock passes only if its centre is more
                // than its first fixture's radius plus 2 from the nearest point. For radius 3, a
                // distance of 4.9 blocks and 5.1 clears.
                return o.BodyType != BodyType.Static || t < 0 || FVector2.Distance(a + d * Math.Min(t, 1), o.Position) > o.FixtureList[0].Shape.Radius + 2;
            });
        }
    }

    /// <summary>
    /// An explosion of owner at (x, y), as a bullet queues it; waits until the room has dealt it.
    /// </summary>
    void Blast(Tank owner, float x, float y, float damage = 10)
    {
        lock (room)
        {
            // Queued with radius 2 and the current room time, as a bullet would queue it.
            room.fireList.Add(new ProjectileEvent { owner = owner, uid = owner.uid, createTime = room.Now, radius = 2, damage = damage, pos = new FVector2(x, y) });
        }
        // clients[0] serves only as a wait loop, so at least one client must exist. The blast
        // counts as dealt once fireList is empty.
        Assert.True(clients[0].Until(() => { lock (room) return room.fireList.Count == 0; }));
    }

    /// <summary>
    /// Fires until the shooter receives the packet.
    /// </summary>
    static NetIncomingMessage FireUntil(TestClient c, ToClientPacketID id)
    {
        NetIncomingMessage msg = null;
        Assert.True(c.Until(() =>
        {
            // FIRE is sent again after every 0.2-second wait that passes without the packet, for
            // up to 10 seconds.
            c.SendUid(ToServerPacketID.FIRE);
            return (msg = c.Wait(id, null, 0.2)) != null;
        }, 10));
        return msg;
    }

    static List<T> Rows<T>(NetBuffer m) where T : new()
    {
        // An Int32 count comes first, then that many rows, each filled by ReadAllFields.
        return Enumerable.Range(0, m.ReadInt32()).Select(_ =>
        {
            T row = new T();
            m.ReadAllFields(row);
            return row;
        }).ToList();
    }

    /// <summary>
    /// S_MINIMAP_DATA as (uid, nick, kills, flag) in rank order, and the asker's rank.
    /// </summary>
    static List<(uint uid, string nick, uint kills, int flag)> Ranking(TestClient c, out int myRank)
    {
        c.SendUid(ToServerPacketID.C_REQ_MINIMAP_DATA);
        NetIncomingMessage m = c.Wait(ToClientPacketID.S_MINIMAP_DATA);
        var list = Enumerable.Range(0, m.ReadInt32()).Select(_ =>
        {
            // Each row holds the uid in MAX_UID_BIT bits, the nick, the kills and an 8-bit flag.
            // Two 8-bit signed singles follow; they are read and dropped so the next row starts at
            // the right bit.
            var row = (m.ReadUInt32(MathUtils.MAX_UID_BIT), m.ReadString(), m.ReadUInt32(), m.ReadInt32(8));
            m.ReadSignedSingle(8);
            m.ReadSignedSingle(8);
            return row;
        }).ToList();
        // After the rows comes the asker's 0-based rank, so second place reads 1.
        myRank = m.ReadInt32();
        return list;
    }

    static (uint uid, uint level, uint dmg, uint reload, uint hp) ReadUpgrade(NetBuffer m)
    {
        // The uid, then level, dmg, reload and hp, 8 bits each. A trailing 16-bit value is read
        // and dropped.
        var r = (m.ReadUInt32(MathUtils.MAX_UID_BIT), m.ReadUInt32(8), m.ReadUInt32(8), m.ReadUInt32(8), m.ReadUInt32(8));
        m.ReadUInt32(16);
        return r;
    }

    [Fact]
    public void Join_LoginCarriesTablesAndMap()
    {
        NetIncomingMessage m = Connect().Login("alice");
        TGDatacontainer data = server.GameDataContainer;

        // The login reply holds a byte id, a count of setting pairs, the level, tank and item
        // tables, a float, and the map as JSON.
        Assert.Equal((byte)ToClientPacketID.GameServerData, m.ReadByte());
        TGGameSetting settings = new TGGameSetting();
        int n = m.ReadInt32();
        for (int i = 0; i < n; i++)
        {
            settings.SetData(m.ReadString(), m.ReadInt32());
        }
        Assert.Equal(data.gameSetting.key, settings.key);
        Assert.Equal(data.gameSetting.value, settings.value);
        Assert.Equal(data.levelNewData.Select(l => l.needEXP), Rows<LevelData2>(m).Select(l => l.needEXP));
        Assert.Equal(data.tankData.Select(t => t.id + t.moveSpeed), Rows<TankData>(m).Select(t => t.id + t.moveSpeed));
        Assert.Equal(data.itemData.Select(i => i.type), Rows<ItemData>(m).Select(i => i.type));
        // The float after the tables is expected to be 200.
        Assert.Equal(200f, m.ReadSingle());
        Assert.Equal("map_Floor_01", JsonUtility.FromJson<MapData>(m.ReadString()).sceneName);
    }

    [Serializable]
    public class MapData
    {
        public string sceneName;
    }

    [Fact]
    public void Drive_PollingMovesTank_BoosterDashes()
    {
        TestClient c = Join("alice");
        Place(c, 0, 0);
        // Drives toward x 100 until x passes 3, and y must stay within 0.5 of 0 along the way.
        Assert.True(c.DriveTo(100, 0, t => t.x > 3));
        Assert.InRange(c.Me.y, -0.5f, 0.5f);
        Assert.False(c.Me.dash);

        // Sends the booster request with a move each round, until the client sees a dash and
        // booster below 0.9.
        Assert.True(c.Until(() =>
        {
            c.SendUid(ToServerPacketID.BOOOSTER);
            c.Move(0);
            return c.Me.dash && c.Me.booster < 0.9f;
        }));
    }

    [Fact]
    public void Fire_HurtsThenKills_KillerCreditedVictimToldExpDropped()
    {
        TestClient a = Join("alice"), b = Join("bob");
        Place(a, 0, 0);
        Place(b, 6, 0);

        // The shooter's damage info starts with false and carries the damage: base plus upgrade.
        // The victim's copy starts with true. Client hp is a fraction, 1 when full, so any hit
        // brings it below 1.
        NetIncomingMessage hit = FireUntil(a, ToClientPacketID.S_DAMAGEINFO);
        Assert.False(hit.ReadBoolean());
        Assert.Equal((uint)(TankOf(a).curTankData.damage + TankOf(a).GetUpgradeDMG()), hit.ReadUInt32());
        Assert.True(b.Wait(ToClientPacketID.S_DAMAGEINFO).ReadBoolean());
        Assert.True(b.WaitMe(t => t.hp < 1f));

        lock (room)
        {
            // With server hp at 1, the next shot kills.
            TankOf(b).hp = 1;
        }
        NetIncomingMessage kill = FireUntil(a, ToClientPacketID.S_KILLINFO);
        // The kill info ends in false here. In the boss test it ends in true.
        Assert.Equal((1u, 1u, false), (kill.ReadUInt32(), kill.ReadUInt32(), kill.ReadBoolean()));
        NetIncomingMessage dead = b.Wait(ToClientPacketID.S_MyTankDIE);
        // The victim is told 0, 1 and the killer's name.
        Assert.Equal((0u, 1, "alice"), (dead.ReadUInt32(), dead.ReadInt32(), dead.ReadString()));
        // An EXP item must appear at x > 1, which is past the shooter at 0, toward where bob was.
        Assert.True(a.Until(() => a.items.Values.Any(i => i.type == (byte)ItemType.EXP && i.x > 1)));
    }

    [Fact]
    public void LevelUp_SendsTankLevel_UpgradeSpendsPoint()
    {
        TestClient c = Join("alice");
        // Level index 1 now needs 1 exp, so one pizza is enough to reach level 2.
        server.GameDataContainer.levelNewData[1].needEXP = 1;
        // A pizza with room for a tank to stand on it.
        Func<TestClient.ItemState, bool> free = i => i.type == (byte)ItemType.PIZZA && Clear(i.x, i.y, i.x, i.y);
        Assert.True(c.Until(() => c.items.Values.Any(free)));
        TestClient.ItemState pizza = c.items.Values.First(free);
        Place(c, pizza.x, pizza.y);

        NetIncomingMessage up = c.Wait(ToClientPacketID.S_TANKLEVEL);
        var level = ReadUpgrade(up);
        // Level 2 gives one upgrade point. Spending it on damage makes dmg 1 and leaves 0 points.
        Assert.Equal((c.uid, 2u, 0u), (level.uid, level.level, level.dmg));
        c.Send(ToServerPacketID.C_REQ_TANKUPGRADE_DMG, m => m.Write(c.uid));
        up = c.Wait(ToClientPacketID.S_TANKLEVEL);
        Assert.Equal((c.uid, 2u, 1u, 0u, 0u), ReadUpgrade(up));
        Assert.Equal(0, TankOf(c).GetUpgradePoint());
    }

    [Fact]
    public void NamesAndRanking()
    {
        TestClient a = Join("alice"), b = Join("bob");
        lock (room)
        {
            // With 5 kills, bob must rank above alice.
            TankOf(b).killCount = 5;
        }
        a.Send(ToServerPacketID.C_REQ_PLAYERNICK, m =>
        {
            // A count, then each uid in MAX_UID_BIT bits. The reply is read with 9-bit uids.
            m.Write(2u);
            m.Write(a.uid, MathUtils.MAX_UID_BIT);
            m.Write(b.uid, MathUtils.MAX_UID_BIT);
        });
        NetIncomingMessage names = a.Wait(ToClientPacketID.S_REQ_PLAYERNICK);
        Assert.Equal(2u, names.ReadUInt32());
        Assert.Equal((a.uid, "alice", b.uid, "bob"), (names.ReadUInt32(9), names.ReadString(), names.ReadUInt32(9), names.ReadString()));

        int myRank;
        var ranking = Ranking(a, out myRank);
        // Both rows carry flag 3, bob first on 5 kills, so alice's rank is 1.
        Assert.Equal(new[] { (b.uid, "bob", 5u, 3), (a.uid, "alice", 0u, 3) }, ranking);
        Assert.Equal(1, myRank);
    }

    [Fact]
    public void Continue_ResurrectionLoginKeepsLevelAndUpgrades()
    {
        TestClient c = Connect();
        // Comes back in tank 1 at level 5, with one point in each upgrade.
        c.Login("alice", 0, 3, new TankResurrectionData { tankDataIdx = 1, curLEVEL = 5, curUpgradLevel_DMG = 1, curUpgradLevel_HP = 1, curUpgradLevel_RELOAD = 1 });
        Assert.Equal((1, 5), (c.Me.tankIdx, c.Me.level));
        NetIncomingMessage info = c.Wait(ToClientPacketID.S_REMOVE_UID);
        Assert.Equal(1, info.ReadInt32());
        Assert.Equal((c.uid, 5u, 1u, 1u, 1u), ReadUpgrade(info));
        // Level 5 gives 4 points; 3 are already spent, which leaves 1.
        Assert.Equal(1, TankOf(c).GetUpgradePoint());
        // A reload upgrade outlasts the ticks that follow it.
        c.Send(ToServerPacketID.C_REQ_TANKUPGRADE_RELOAD, m => m.Write(c.uid));
        Assert.NotNull(c.Wait(ToClientPacketID.S_TANKLEVEL, m => ReadUpgrade(m).reload == 2));
        c.Wait(ToClientPacketID.S_POLLING);
        c.Wait(ToClientPacketID.S_POLLING);
        lock (room)
        {
            // Two polling ticks after the reload upgrade, reloadTime is still below the tank's
            // base reloadSpeed.
            Assert.True(TankOf(c).reloadTime < TankOf(c).curTankData.reloadSpeed);
        }

        // One who was the boss comes back in the tank it logs in with; only BossManager makes a boss.
        TestClient b = Connect();
        // bob logs in with the boss tank's index but must arrive in tank 2, and no tank may be a
        // boss.
        b.Login("bob", 2, 3, new TankResurrectionData { tankDataIdx = server.GameDataContainer.GetBossTankIDX(), curLEVEL = 65 });
        Assert.Equal(2, b.Me.tankIdx);
        lock (room)
        {
            Assert.DoesNotContain(room.tanks, t => t != null && t.isBoss);
        }
    }

    [Fact]
    public void PauseFreezes_StopDisconnectsAndFreesThePort()
    {
        TestClient c = Join("alice");
        // While paused, no polling arrives within 0.5 seconds and room time does not move.
        ServerManager.ServerPause(true);
        double now;
        lock (room)
        {
            now = room.Now;
        }
        Assert.Null(c.Wait(ToClientPacketID.S_POLLING, null, 0.5));
        Assert.Equal(now, room.Now);
        ServerManager.ServerPause(false);
        Assert.NotNull(c.Wait(ToClientPacketID.S_POLLING));

        // Stopping drops the client with reason "dead" and clears currentServer. Starting again
        // and joining shows the server can listen again.
        ServerManager.ServerStop();
        Assert.True(c.WaitStatus(NetConnectionStatus.Disconnected));
        Assert.Equal("dead", c.reason);
        Assert.Null(ServerManager.currentServer);
        Start();
        Join("bob");
    }

    [Fact]
    public void Items_SentAroundClient_DrivingOntoPizzaGivesExp()
    {
        TestClient c = Join("alice");
        Func<TestClient.ItemState, bool> ahead = i => i.type == (byte)ItemType.PIZZA && Clear(i.x, i.y, c.Me.x, c.Me.y);
        Assert.True(c.Until(() => c.items.Values.Any(ahead)));
        TestClient.TankState me = c.Me;
        TestClient.ItemState pizza = c.items.Values.Where(ahead)
            .OrderBy(i => (i.x - me.x) * (i.x - me.x) + (i.y - me.y) * (i.y - me.y)).First();
        Assert.True(c.DriveTo(pizza.x, pizza.y, t => t.exp > me.exp));

        // Moving right and up from cell (10, 10) to (11, 11) drops the old block's left column and bottom row.
        Place(c, 10, 10);
        double placed = room.Now;
        // At least 0.2 seconds of room time pass at cell (10, 10) before the jump.
        Assert.True(c.Until(() => room.Now > placed + 0.2));
        Place(c, 30, 30);
        // Waits for the removal packet holding cell 10 + 9 * 20, then reads its list of cells.
        NetIncomingMessage deleted = c.Wait(ToClientPacketID.S_REMOVE_ITEM, m => Enumerable.Range(0, m.ReadInt32()).Select(_ => m.ReadInt32()).Contains(10 + 9 * 20));
        Assert.Equal(new[] { 9 + 9 * 20, 10 + 9 * 20, 11 + 9 * 20, 9 + 10 * 20, 9 + 11 * 20 }, Enumerable.Range(0, deleted.ReadInt32()).Select(_ => deleted.ReadInt32()).Distinct().OrderBy(i => i));
    }

    [Fact]
    public void GiftBoxExpItem_GivesWhatTheNextLevelNeeds()
    {
        TestClient c = Connect();
        c.Login("alice", 0, 3, new TankResurrectionData { curLEVEL = 2 });
        lock (room)
        {
            // curEXP is set 5 past what level index 1 needs, and the last item is set to the exp
            // entry. From level 2, the tank must reach level 3.
            TankOf(c).curEXP = server.GameDataContainer.levelNewData[1].needEXP + 5;
            TankOf(c).lastItemIdx = Array.FindIndex(server.GameDataContainer.itemData, i => i.type == "exp");
        }
        Assert.True(c.WaitMe(t => t.level == 3));
    }

    [Fact]
    public void GiftBoxes_TakenFromLowSlot_RefillToItemMax()
    {
        TestClient c = Join("alice");
        Set("ITEM_TIME", 0);
        ItemManager items = room._itemManager;
        int max = server.GameDataContainer.gameSetting.GetData("ITEM_MAX");
        Item box = null;
        // Every slot but the top one is low; the first box with room for the tank is taken.
        Assert.True(c.Until(() =>
        {
            lock (room)
            {
                // Scans max - 1 slots starting at index MaxItemCount for a box with room for a
                // tank, and waits until newItemCount equals max.
                box = items.itemArray.Skip((int)items.MaxItemCount).Take(max - 1).FirstOrDefault(b => b != null && Clear(b.position.X, b.position.Y, b.position.X, b.position.Y));
                return box != null && items.newItemCount == max;
            }
        }));
        Place(c, box.position.X, box.position.Y);
        // The box is taken once its slot no longer holds it, and newItemCount must be back at max.
        Assert.True(c.Until(() => { lock (room) return items.itemArray[box.uid] != box && items.newItemCount == max; }));
    }

    [Fact]
    public void Bots_FillRoomAndMove_SavedBotsComeBack()
    {
        // A cap of 4 with 3 bots means alice fills the room.
        server.maxPlayer = 4;
        Set("BOT_ADD_COUNT", 3);
        TestClient c = Join("alice");
        Assert.True(c.Until(() => c.tanks.Count == 4));
        var start = c.tanks.Values.Where(t => t.uid != c.uid).ToList();
        // Each bot seen at the start has either left or moved more than 1, counting x and y
        // distance together.
        Assert.True(c.Until(() => start.All(s => !c.tanks.ContainsKey(s.uid) || Math.Abs(c.tanks[s.uid].x - s.x) + Math.Abs(c.tanks[s.uid].y - s.y) > 1)));

        string name;
        lock (room)
        {
            Tank bot = room.tanks.First(t => t != null && t.isBot);
            bot.killCount = 7;
            name = room.PlayerNameArray[bot.uid];
        }
        // Stopping writes the "ld" file. After a restart, the bot with 7 kills must come back
        // under the same name.
        ServerManager.ServerStop();
        Assert.True(File.Exists(Path.Combine(EngineHost.DataPath, "ld")));

        Start();
        server.maxPlayer = 4;
        Set("BOT_ADD_COUNT", 3);
        TestClient d = Join("bob");
        int rank;
        Assert.True(d.Until(() => Ranking(d, out rank).Any(r => r.nick == name && r.kills == 7)));
    }

    [Fact]
    public void Boss_ComesAndIsLocated_KillerBecomesBoss()
    {
        TestClient c = Join("alice");
        Set("BOSS_TIME", 0);
        // With BOSS_TIME at 0, S_BOSSTIME must arrive.
        Assert.NotNull(c.Wait(ToClientPacketID.S_BOSSTIME));
        Tank boss;
        lock (room)
        {
            boss = room.tanks.First(t => t != null && t.isBoss);
            // The boss is made still, unshielded and one shot from death.
            boss.tree = null;
            boss.invincibilityTime = 0;
            boss.hp = 1;
            boss.tankbody.LinearVelocity = FVector2.Zero;
            boss.lastMoveCommandTime = 0;
            // Clear of the rocks, with room for its killer 10 to the left.
            boss.tankbody.SetTransform(new FVector2(10, -100), 0);
        }
        // Waits for a locate packet within 0.1 of the boss's new position, counting both axes
        // together.
        Assert.NotNull(c.Wait(ToClientPacketID.S_BOSSLOCATE, m => Math.Abs(m.ReadFloat() - boss.tankbody.Position.X) + Math.Abs(m.ReadFloat() - boss.tankbody.Position.Y) < 0.1f));

        Place(c, boss.tankbody.Position.X - 10, boss.tankbody.Position.Y);
        NetIncomingMessage kill = FireUntil(c, ToClientPacketID.S_KILLINFO);
        Assert.Equal((1u, 1u, true), (kill.ReadUInt32(), kill.ReadUInt32(), kill.ReadBoolean()));
        // The killer is raised to level 65.
        Assert.NotNull(c.Wait(ToClientPacketID.S_TANKLEVEL, m => ReadUpgrade(m) is var u && u.uid == c.uid && u.level == 65));
        lock (room)
        {
            // The boss body keeps its strike plate.
            Assert.True(TankOf(c).tankbody.FixtureList[1].IsSensor);
        }
        // The locate now follows the killer, 10 to the left, so x falls below the old boss x minus
        // 5.
        Assert.NotNull(c.Wait(ToClientPacketID.S_BOSSLOCATE, m => m.ReadFloat() < boss.tankbody.Position.X - 5));
    }

    [Fact]
    public void Approval_RefusesWrongVersionOrKey()
    {
        // Version 12 is dropped with reason VERSION. The wrong key is dropped as well; its reason
        // is not checked.
        TestClient oldVersion = Connect(12), wrongKey = Connect(13, "KEY");
        Assert.True(oldVersion.WaitStatus(NetConnectionStatus.Disconnected));
        Assert.Equal("VERSION", oldVersion.reason);
        Assert.True(wrongKey.WaitStatus(NetConnectionStatus.Disconnected));
    }

    [Fact]
    public void TankRecord_Is22BytesAlignedAndMatchesTank()
    {
        TestClient c = Connect();
        c.Login("alice", 2, 5);
        Tank t = TankOf(c);
        // A polling packet is 13 bytes plus 22 for each tank.
        Assert.Equal(13 + 22 * c.tanks.Count, c.pollingBytes);
        // Tank 2, flag 5, level 1, effect -1, alive, and full hp of 1.
        Assert.Equal((2, 5, 1, -1, false, 1f), (c.Me.tankIdx, c.Me.flag, c.Me.level, c.Me.effect, c.Me.dead, c.Me.hp));
        // The client's position must equal the body's exactly.
        Assert.True(c.WaitMe(s => s.x == t.tankbody.Position.X && s.y == t.tankbody.Position.Y));
    }

    [Fact]
    public void DamageRadius_HitsWithinBlastPlusTankRadius_NotOwnerOrInvincible()
    {
        TestClient a = Join("alice"), b = Join("bob");
        Place(a, 50, 50);
        // Away from the centre, where random pizzas crowd and would level b up.
        Place(b, 0, -100);
        Tank ta = TankOf(a), tb = TankOf(b);
        // Reach is the blast radius 2 plus the tank's radius times its scale.
        float hp = tb.hp, reach = 2 + tb.radius * tb.lastScale;

        // A blast just outside the reach misses, and b's own blast does not hurt b.
        Blast(ta, reach + 0.05f, -100);
        Blast(tb, 0, -100);
        Assert.Equal(hp, tb.hp);
        lock (room)
        {
            tb.invincibilityTime = 5;
        }
        Assert.True(b.Until(() => tb.isInvincibility));
        // While the shield is up, a blast on b's centre does nothing.
        Blast(ta, 0, -100);
        Assert.Equal(hp, tb.hp);
        lock (room)
        {
            tb.invincibilityTime = 0;
        }
        Assert.True(b.Until(() => !tb.isInvincibility));
        // Just inside the reach, the default 10 damage lands.
        Blast(ta, reach - 0.05f, -100);
        Assert.Equal(hp - 10, tb.hp);
    }

    [Fact]
    public void Death_BotLeaves_PlayerStays_BossWithoutKillerEndsBossTime()
    {
        TestClient a = Join("alice"), b = Join("bob");
        Place(a, 50, 50);
        Place(b, 0, 0);
        Tank bot;
        lock (room)
        {
            // AddBot runs under the lock, and the new bot's shield is removed.
            room.AddBot();
            bot = room.tanks.First(t => t != null && t.isBot);
            bot.invincibilityTime = 0;
        }
        string name = room.PlayerNameArray[bot.uid];
        Assert.True(a.Until(() => !bot.isInvincibility));
        // 10000 damage kills the bot. Its removal is sent with count 1 and its uid, and its name
        // is freed.
        Blast(TankOf(a), bot.tankbody.Position.X, bot.tankbody.Position.Y, 10000);
        NetIncomingMessage removed = a.Wait(ToClientPacketID.S_RemovePlayerInfo);
        Assert.Equal((1, bot.uid), (removed.ReadInt32(), removed.ReadUInt32(9)));
        Assert.Null(room.GetTank(bot.uid));
        Assert.DoesNotContain(name, room.PlayerNameArray);

        // A player killed the same way stays listed and connected: no removal arrives within 0.5
        // seconds.
        Blast(TankOf(a), 0, 0, 10000);
        Assert.NotNull(b.Wait(ToClientPacketID.S_MyTankDIE));
        Assert.True(a.WaitMe(_ => a.tanks.TryGetValue(b.uid, out var s) && s.dead));
        Assert.Null(a.Wait(ToClientPacketID.S_RemovePlayerInfo, null, 0.5));
        Assert.Equal(NetConnectionStatus.Connected, b.net.ConnectionStatus);

        lock (room)
        {
            // The boss is created and moved to (300, 0). BOSSTIMEEND is expected even though
            // nobody kills it.
            room.bossManager.CreateBossBot();
            room.tanks.First(t => t != null && t.isBoss).tankbody.SetTransform(new FVector2(300, 0), 0);
        }
        Assert.NotNull(a.Wait(ToClientPacketID.S_BOSSTIMEEND));
    }

    [Fact]
    public void Grid_IdsAtEdges_FindsNearbyUpToBuffer()
    {
        // Grid(200) covers -200 to 200 in 20 cells per side, so (199.9, 199.9) is 19 + 19 * 20 =
        // 399. x 200, or y below -200, lies outside and gives -1. For id -1, GetGridX gives -1 and
        // GetGridY gives 0.
        Grid grid = new Grid(200);
        Assert.Equal(0, grid.GetGridID(new FVector2(-200, -200)));
        Assert.Equal(399, grid.GetGridID(new FVector2(199.9f, 199.9f)));
        Assert.Equal(-1, grid.GetGridID(new FVector2(200, 0)));
        Assert.Equal(-1, grid.GetGridID(new FVector2(0, -200.5f)));
        Assert.Equal((-1, 0), (grid.GetGridX(-1), grid.GetGridY(-1)));

        Item[] buffer = new Item[256];
        // 300 units at (199, 199), all in cell 399.
        Unit[] units = Enumerable.Range(0, 300).Select(i => new Unit(grid, 199, 199, 200, new Item())).ToArray();
        foreach (Unit u in units)
        {
            grid.Add(u);
        }
        FVector2 near = new FVector2(181, 181), far = new FVector2(150, 199);
        // (181, 181) is in the same cell, but the 256-slot buffer caps the result. (150, 199) is
        // in cell x 17 and finds none.
        Assert.Equal(256, grid.FastFindUnitByRect(ref near, buffer));
        Assert.Equal(0, grid.FastFindUnitByRect(ref far, buffer));
        foreach (Unit u in units.Skip(1))
        {
            grid.Remove(u);
        }
        // The cell-coordinate overload finds the one unit left, and buffer[0] is its UserData.
        Assert.Equal(1, grid.FastFindUnitByRect(19, 19, buffer));
        Assert.Same(units[0].UserData, buffer[0]);
    }

    [Fact]
    public void RandomItemDraw_FollowsWeights_BossTableApart()
    {
        ItemData[] items = server.GameDataContainer.itemData;
        int[] normal = new int[items.Length], boss = new int[items.Length];
        lock (room)
        {
            // 4000 draws from each table under the lock.
            for (int i = 0; i < 4000; i++)
            {
                normal[room._itemManager.GetRandomItem(false)]++;
                boss[room._itemManager.GetRandomItem(true)]++;
            }
        }
        float sum = items.Sum(i => i.percentage), bossSum = items.Sum(i => i.bossPercentage);
        for (int i = 0; i < items.Length; i++)
        {
            // Each share must be within 3 points of its weight share: a weight of 25 out of 100
            // allows 22% to 28%.
            Assert.InRange(normal[i] / 4000f, items[i].percentage / sum - 0.03f, items[i].percentage / sum + 0.03f);
            Assert.InRange(boss[i] / 4000f, items[i].bossPercentage / bossSum - 0.03f, items[i].bossPercentage / bossSum + 0.03f);
            // An item with zero boss weight must never come from the boss table.
            Assert.True(items[i].bossPercentage > 0 || boss[i] == 0);
        }
    }

    [Fact]
    public void BotTopUp_AddsUpToCountPerCheck_UntilRoomFull_DeadHoldSlots()
    {
        Join("alice");
        // Paused, so only the manual checks below add bots. Each check moves Now on by 1, equal to
        // BOT_CHECK.
        ServerManager.ServerPause(true);
        lock (room)
        {
            server.maxPlayer = 6;
            server.GameDataContainer.gameSetting.SetData("BOT_ADD_COUNT", 2);
            server.GameDataContainer.gameSetting.SetData("BOT_CHECK", 1);
            room.ReciveDataUpdated();
            Func<int> check = () =>
            {
                room.Now += 1;
                room.botManager.Update();
                return room.tanks.Count(t => t != null);
            };
            // 1 player plus 2 bots makes 3, then 5, then the cap of 6 allows only one more, and
            // the count stays at 6.
            Assert.Equal(new[] { 3, 5, 6, 6 }, new[] { check(), check(), check(), check() });
            // A bot killed through OnDead still holds its slot, so the count stays 6.
            room.tanks.First(t => t != null && t.isBot).OnDead("", null);
            Assert.Equal(6, check());
        }
    }
}
