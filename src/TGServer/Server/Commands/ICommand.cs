using Lidgren.Network;
using TGServer.Server.Managers;

namespace TGServer.Server.Commands
{
    /// <summary>
    /// Handles one client packet; inc is positioned after the packet id.
    /// </summary>
    internal interface ICommand
    {
        void Run(ManagerLogger logger, GameServer server, GameRoom room, NetIncomingMessage inc);
    }
}
