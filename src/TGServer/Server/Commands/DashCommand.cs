using Lidgren.Network;
using TGServer.Libary;
using TGServer.Server.Managers;
using TGServerCommon;

namespace TGServer.Server.Commands
{
    /// <summary>
    /// BOOOSTER: holds the dash button of the sender's tank for the next tick.
    /// </summary>
    internal class DashCommand : ICommand
    {
        public void Run(ManagerLogger logger, GameServer server, GameRoom room, NetIncomingMessage inc)
        {
            Tank tank = room.GetPlayerTank(inc.ReadUInt32(MathUtils.MAX_UID_BIT), inc.SenderConnection);
            if (tank != null)
            {
                tank.isDashBtn = true;
            }
        }
    }
}
