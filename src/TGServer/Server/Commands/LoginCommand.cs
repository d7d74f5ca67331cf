/*
 * Handles a client's login packet. It reads the fields in the client's write order and disconnects
 * clients whose version is not allowed. Otherwise it places a tank in the first free slot and
 * replies with what the client needs to start: the uid, the game settings as key/value pairs, the
 * level, tank and item tables, the map radius and the map JSON. The tank is registered with the
 * item manager only after the reply is sent.
 */
using System;
using Lidgren.Network;
using TGDataCommon;
using TGServer.Libary;
using TGServer.Server.Managers;
using TGServerCommon;

namespace TGServer.Server.Commands
{
    /// <summary>
    /// C_LOGIN: creates the sender's tank (with its saved progress on a continue) and answers S_LOGIN
    /// with its uid, the game data and the map.
    /// </summary>
    internal class LoginCommand : ICommand
    {
        public void Run(ManagerLogger logger, GameServer server, GameRoom room, NetIncomingMessage inc)
        {
            // The fields must be read in exactly this order. The optional resurrection block is
            // preceded by a boolean flag.
            string nickname = inc.ReadString();
            int tankDataIdx = inc.ReadByte();
            int startLevel = inc.ReadByte();
            int flag = inc.ReadByte();
            int skin = inc.ReadByte();
            TankResurrectionData res = null;
            if (inc.ReadBoolean())
            {
                res = new TankResurrectionData();
                inc.ReadAllFields(res);
            }
            int version = inc.ReadInt32();
            // The version is checked only after the whole message has been read. A version not in
            // ALLOW_CLIENT_VER closes the connection with the reason VERSION.
            if (Array.IndexOf(SERVERSETTING.ALLOW_CLIENT_VER, version) < 0)
            {
                inc.SenderConnection.Disconnect("VERSION");
                return;
            }
            int uid = room.FindEmptyEntitySlot();
            // A full room, or a sender that already has a tank, gets no reply at all.
            if (uid < 0 || room.FindTank(inc.SenderConnection) != null)
            {
                return;
            }
            TGDatacontainer data = server.GameDataContainer;
            // A continuing player's saved level wins over the requested one, clamped to 1 through
            // the number of levels. With 30 levels, 0 becomes 1 and 45 becomes 30.
            startLevel = Math.Clamp(res != null ? res.curLEVEL : startLevel, 1, data.levelNewData.Length);
            Tank tank = room.AddNewPlayer((uint)uid, tankDataIdx, skin, string.Empty, nickname, flag, inc.SenderConnection, false,
                startLevel, null, false, res, version);

            NetOutgoingMessage msg = server.NetServer.CreateMessage();
            msg.Write((byte)ToClientPacketID.S_LOGIN);
            msg.Write(tank.uid, MathUtils.MAX_UID_BIT);
            // The game-data block is marked by its own packet id, and each table is prefixed with
            // its count.
            msg.Write((byte)ToClientPacketID.GameServerData);
            msg.Write(data.gameSetting.key.Count);
            for (int i = 0; i < data.gameSetting.key.Count; i++)
            {
                msg.Write(data.gameSetting.key[i]);
                msg.Write(data.gameSetting.value[i]);
            }
            msg.Write(data.levelNewData.Length);
            foreach (LevelData2 level in data.levelNewData)
            {
                msg.WriteAllFields(level);
            }
            msg.Write(data.tankData.Length);
            foreach (TankData tankData in data.tankData)
            {
                msg.WriteAllFields(tankData);
            }
            msg.Write(data.itemData.Length);
            foreach (ItemData item in data.itemData)
            {
                msg.WriteAllFields(item);
            }
            msg.Write(server._mapRadius);
            msg.Write(server.mapJson);
            // Sent reliably and in order on the S_LOGIN channel.
            server.NetServer.SendMessage(msg, inc.SenderConnection, NetDeliveryMethod.ReliableOrdered, (int)ToClientPacketID.S_LOGIN);

            room._itemManager.AddPlayer(tank);
        }
    }
}
