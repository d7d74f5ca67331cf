/*
 * Answers a nickname request. It echoes the requested count, then writes each asked uid followed
 * by that uid's nickname.
 */
using Lidgren.Network;
using TGServer.Server.Managers;
using TGServerCommon;

namespace TGServer.Server.Commands
{
    /// <summary>
    /// C_REQ_PLAYERNICK: answers the nicknames of the asked uids.
    /// </summary>
    internal class PlayerNameCommand : ICommand
    {
        public PlayerNameCommand(PacketType packetType)
        {
        }

        public void Run(ManagerLogger logger, GameServer server, GameRoom room, NetIncomingMessage inc)
        {
            uint count = inc.ReadUInt32();
            NetOutgoingMessage msg = server.NetServer.CreateMessage();
            msg.Write((byte)ToClientPacketID.S_REQ_PLAYERNICK);
            msg.Write(count);
            for (uint i = 0; i < count; i++)
            {
                uint uid = inc.ReadUInt32(MathUtils.MAX_UID_BIT);
                msg.Write(uid, MathUtils.MAX_UID_BIT);
                // A free slot answers with an empty name. A uid read in MAX_UID_BIT bits always
                // falls inside the name table.
                msg.Write(room.PlayerNameArray[uid] ?? string.Empty);
            }
            server.NetServer.SendMessage(msg, inc.SenderConnection, NetDeliveryMethod.ReliableOrdered, (int)ToClientPacketID.S_REQ_PLAYERNICK);
        }
    }
}
