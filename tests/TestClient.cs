/*
 * Drives a game-server connection over Lidgren from a test, acting as a player client on the local
 * machine. The constructor starts connecting, and `Login` waits for the connection, sends
 * `C_LOGIN` and waits for the player's own tank to appear. All inbound traffic flows through
 * `Wait`, which pumps the network queue, records status changes and, through `Track`, keeps
 * `tanks` and `items` up to date before queuing other packets in `backlog`. The helpers `Until`,
 * `WaitMe`, `WaitStatus` and `DriveTo` poll their conditions by calling `Wait` repeatedly, so
 * every method runs on the caller's thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Lidgren.Network;
using TGServer.Libary;
using TGServer.Server;
using TGServerCommon;

/// <summary>
/// A client that sends what TankClient3 sends and reads the server's packets as it does.
/// </summary>
class TestClient : IDisposable
{
    public struct TankState
    {
        public uint uid;
        public int tankIdx, level, flag, effect;
        public float x, y, hp, exp, booster;
        public bool dead, dash;
    }

    public struct ItemState
    {
        public byte type;
        public float x, y;
    }

    public NetClient net;
    public uint uid;
    public string reason;
    public NetConnectionStatus status;
    /// <summary>
    /// Data packets other than `S_POLLING` are held here with their id and the read position just
    /// after the id, so `Wait` can rewind each one before `match` or the caller reads it.
    /// </summary>
    List<(byte id, NetIncomingMessage msg, long start)> backlog = new List<(byte, NetIncomingMessage, long)>();
    /// <summary>
    /// Rebuilt from scratch by every `S_POLLING`, so it only ever holds the tanks of the latest
    /// snapshot.
    /// </summary>
    public Dictionary<uint, TankState> tanks = new Dictionary<uint, TankState>();
    public Dictionary<uint, ItemState> items = new Dictionary<uint, ItemState>();
    public int pollingBytes;
    /// <summary>
    /// Incremented once per `Polling` packet in `Move`, giving each stick update its own number.
    /// </summary>
    ulong sequence;

    public TestClient(int version = 13, string key = "YOUR_SERVER_ACCESS_KEY")
    {
        net = new NetClient(new NetPeerConfiguration("BattleTank"));
        net.Start();
        NetOutgoingMessage hail = net.CreateMessage();
        hail.Write(key);
        hail.Write(version);
        // `Connect` does not block; the hail carries the key and then the version, and the
        // connection status arrives later as a `StatusChanged` message handled in `Wait`.
        net.Connect("127.0.0.1", GameServer.singleServerPort, hail);
    }

    /// <summary>
    /// The dictionary indexer throws `KeyNotFoundException` when the latest snapshot has no tank
    /// with `uid`; `WaitMe` checks `ContainsKey` before calling this.
    /// </summary>
    public TankState Me { get { return tanks[uid]; } }

    /// <summary>
    /// Logs in as PacketConnected does and returns S_LOGIN positioned after the uid.
    /// </summary>
    public NetIncomingMessage Login(string nick, byte tankIdx = 0, byte flag = 3, TankResurrectionData res = null)
    {
        // The connection must be up within five seconds; otherwise the exception carries the
        // reason from the last status change.
        if (!WaitStatus(NetConnectionStatus.Connected))
        {
            throw new Exception("not connected: " + reason);
        }
        Send(ToServerPacketID.C_LOGIN, m =>
        {
            m.Write(nick);
            m.Write(tankIdx);
            m.Write((byte)1);
            m.Write(flag);
            m.Write((byte)0);
            m.Write(res != null);
            if (res != null)
            {
                m.WriteAllFields(res);
            }
            m.Write(13);
        });
        NetIncomingMessage login = Wait(ToClientPacketID.S_LOGIN);
        // The uid is read before `WaitMe`, which looks for this uid in the tank snapshots.
        uid = login.ReadUInt32(MathUtils.MAX_UID_BIT);
        // Blocks until an `S_POLLING` snapshot contains this client's tank, so `Me` is usable once
        // `Login` returns.
        WaitMe(t => true);
        return login;
    }

    public void Send(ToServerPacketID id, Action<NetOutgoingMessage> write)
    {
        NetOutgoingMessage m = net.CreateMessage();
        // The packet id is always the first byte, and the body written by `write` follows it.
        m.Write((byte)id);
        write(m);
        net.SendMessage(m, NetDeliveryMethod.ReliableOrdered);
    }

    public void SendUid(ToServerPacketID id)
    {
        Send(id, m => m.Write(uid, MathUtils.MAX_UID_BIT));
    }

    /// <summary>
    /// Polling: the stick toward a world direction in degrees, full throttle.
    /// </summary>
    public void Move(double degrees)
    {
        Send(ToServerPacketID.Polling, m =>
        {
            m.Write(uid, MathUtils.MAX_UID_BIT);
            // The angle is folded into [-180, 180] and divided by 180 to get [-1, 1]: 270 gives an
            // IEEERemainder of -90 and is sent as -0.5.
            m.WriteSignedSingle((float)(Math.IEEERemainder(degrees, 360) / 180), MathUtils.ANGLE_BIT);
            m.WriteUnitSingle(1f, MathUtils.ANGLE_BIT);
            m.Write(sequence++);
        });
    }

    /// <summary>
    /// Steers toward (x, y) until the test holds, as a player holding the stick.
    /// </summary>
    public bool DriveTo(float x, float y, Func<TankState, bool> until, double seconds = 15)
    {
        Stopwatch sw = Stopwatch.StartNew();
        while (sw.Elapsed.TotalSeconds < seconds)
        {
            if (until(Me))
            {
                return true;
            }
            // The heading is recomputed from the latest snapshot on every step, so the tank keeps
            // turning toward (x, y) as it moves.
            Move(Math.Atan2(y - Me.y, x - Me.x) * 180 / Math.PI);
            // Waits at most 0.1 s for a fresh snapshot before checking `until` again.
            Wait(ToClientPacketID.S_POLLING, null, 0.1);
        }
        return false;
    }

    public bool WaitStatus(NetConnectionStatus status, double seconds = 5)
    {
        return Until(() => this.status == status, seconds);
    }

    public bool WaitMe(Func<TankState, bool> test, double seconds = 5)
    {
        return Until(() => tanks.ContainsKey(uid) && test(Me), seconds);
    }

    public bool Until(Func<bool> test, double seconds = 5)
    {
        Stopwatch sw = Stopwatch.StartNew();
        while (!test())
        {
            if (sw.Elapsed.TotalSeconds > seconds)
            {
                return false;
            }
            // Pumps the queue for about 20 ms, updating `status`, `tanks` and `items`, before the
            // test is checked again.
            Wait((ToClientPacketID)0, null, 0.02);
        }
        return true;
    }

    /// <summary>
    /// The first packet with this id, received or still to come, that passes match; positioned after
    /// the id, or null. S_POLLING is only tracked, so waiting for it waits for a new one.
    /// </summary>
    public NetIncomingMessage Wait(ToClientPacketID id, Func<NetIncomingMessage, bool> match = null, double seconds = 5)
    {
        Stopwatch sw = Stopwatch.StartNew();
        int seen = 0;
        // The do-while makes at least one pass even when `seconds` is zero.
        do
        {
            NetIncomingMessage msg, polling = null;
            while ((msg = net.ReadMessage()) != null)
            {
                if (msg.MessageType == NetIncomingMessageType.StatusChanged)
                {
                    status = (NetConnectionStatus)msg.ReadByte();
                    reason = msg.ReadString();
                }
                else if (msg.MessageType == NetIncomingMessageType.Data)
                {
                    byte b = msg.ReadByte();
                    long start = msg.Position;
                    // `Track` reads the body to update state, then the position is reset so the
                    // body can be read again.
                    Track(b, msg);
                    msg.Position = start;
                    if (b == (byte)ToClientPacketID.S_POLLING)
                    {
                        // Only the last `S_POLLING` of this batch is kept, and it is returned only
                        // when `S_POLLING` is the id being waited for; otherwise it is dropped
                        // after tracking.
                        polling = msg;
                    }
                    else
                    {
                        backlog.Add((b, msg, start));
                    }
                }
            }
            if (polling != null && id == ToClientPacketID.S_POLLING)
            {
                return polling;
            }
            // `seen` persists across passes, so each queued packet is checked against `match` only
            // once per call.
            for (; seen < backlog.Count; seen++)
            {
                var e = backlog[seen];
                e.msg.Position = e.start;
                if (e.id == (byte)id && (match == null || match(e.msg)))
                {
                    backlog.RemoveAt(seen);
                    e.msg.Position = e.start;
                    return e.msg;
                }
            }
            Thread.Sleep(2);
        } while (sw.Elapsed.TotalSeconds < seconds);
        return null;
    }

    void Track(byte id, NetIncomingMessage msg)
    {
        switch ((ToClientPacketID)id)
        {
            case ToClientPacketID.S_POLLING:
                pollingBytes = msg.LengthBytes;
                msg.ReadUInt64();
                // The `ulong` read first is discarded, and this count gives the number of tank
                // records that follow.
                int n = msg.ReadInt32();
                tanks.Clear();
                for (int i = 0; i < n; i++)
                {
                    TankState t = ReadTank(msg);
                    tanks[t.uid] = t;
                }
                break;
            case ToClientPacketID.S_READY_INIT_ITEM:
                ReadItems(msg);
                break;
            case ToClientPacketID.S_ADD_ITEM:
                ReadItems(msg);
                int removed = msg.ReadInt32();
                for (int i = 0; i < removed; i++)
                {
                    items.Remove(msg.ReadUInt32());
                }
                break;
        }
    }

    void ReadItems(NetIncomingMessage msg)
    {
        int n = msg.ReadInt32();
        for (int i = 0; i < n; i++)
        {
            uint slot = msg.ReadUInt32();
            uint grid = msg.ReadUInt32();
            // The key combines grid and slot: grid 2 with slot 5 becomes 2 << 16 | 5 = 131077.
            items[grid << 16 | slot] = new ItemState { type = msg.ReadByte(), x = msg.ReadFloat(), y = msg.ReadFloat() };
            // This 11-bit value is read only to keep the buffer aligned with the next record.
            msg.ReadUInt32(11);
        }
    }

    /// <summary>
    /// One 22-byte tank record of S_POLLING, as TankPlayer2.NetRead reads it.
    /// </summary>
    static TankState ReadTank(NetBuffer m)
    {
        TankState t = new TankState();
        t.uid = m.ReadUInt32(MathUtils.MAX_UID_BIT);
        t.tankIdx = m.ReadInt32(8);
        // The discarded reads consume fields in the server's order so that the fields after them
        // line up.
        m.ReadInt32(8);
        m.ReadSignedSingle(8);
        m.ReadSignedSingle(8);
        m.ReadSignedSingle(8);
        t.x = m.ReadSingle();
        t.y = m.ReadSingle();
        t.hp = m.ReadUnitSingle(8);
        t.exp = m.ReadUnitSingle(8);
        t.dead = m.ReadBoolean();
        m.ReadBoolean();
        m.ReadBoolean();
        m.ReadBoolean();
        m.ReadBoolean();
        t.effect = m.ReadInt32(8);
        m.ReadBoolean();
        t.dash = m.ReadBoolean();
        t.booster = m.ReadUnitSingle(8);
        t.level = m.ReadInt32(8);
        t.flag = (int)m.ReadUInt32(8);
        m.ReadUnitSingle(8);
        return t;
    }

    public void Dispose()
    {
        net.Shutdown("bye");
    }
}
