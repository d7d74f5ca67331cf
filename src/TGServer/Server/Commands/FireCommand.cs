using Lidgren.Network;
using TGServer.Libary;
using TGServer.Server.Managers;
using TGServerCommon;

namespace TGServer.Server.Commands
{
    internal class FireCommand : ICommand
    {
        public void Run(ManagerLogger logger, GameServer server, GameRoom room, NetIncomingMessage inc)
        {
            uint uid = inc.ReadUInt32(MathUtils.MAX_UID_BIT);
            if (room.GetPlayerTank(uid, inc.SenderConnection) != null)
            {
                ProcFire(uid, server, room, false);
            }
        }

        /// <summary>
        /// Arms the tank's next shot and tells every client it fires. A player's shot must pass canFire
        /// (fire delay and spawn protection); the AI has checked it already.
        /// </summary>
        internal static void ProcFire(uint uid, GameServer server, GameRoom room, bool fromAI)
        {
            Tank tank = room.GetTank(uid);
            if (tank == null || tank.isDead || !(fromAI || tank.canFire()))
            {
                return;
            }
            tank.isFire = true;
            NetOutgoingMessage msg = server.NetServer.CreateMessage();
            msg.Write((byte)ToClientPacketID.S_FIRE);
            msg.Write(uid, MathUtils.MAX_UID_BIT);
            server.NetServer.SendToAll(msg, null, NetDeliveryMethod.ReliableOrdered, (int)ToClientPacketID.S_FIRE);
        }
    }
}
