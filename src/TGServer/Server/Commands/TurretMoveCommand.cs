/*
 * Sets the sender's turret target from a value in [-1, 1] times 180 degrees and records the room
 * time of the command. A value of 0.5 means 90°, stored as π/2 radians.
 */
using Lidgren.Network;
using Microsoft.Xna.Framework;
using TGServer.Libary;
using TGServer.Server.Managers;
using TGServerCommon;

namespace TGServer.Server.Commands
{
    internal class TurretMoveCommand : ICommand
    {
        public void Run(ManagerLogger logger, GameServer server, GameRoom room, NetIncomingMessage inc)
        {
            Tank tank = room.GetPlayerTank(inc.ReadUInt32(MathUtils.MAX_UID_BIT), inc.SenderConnection);
            float angle = inc.ReadSignedSingle(MathUtils.ANGLE_BIT);
            if (tank == null)
            {
                return;
            }
            tank.curTurretTargetAngle = MathHelper.ToRadians(angle * 180f);
            tank.lastTurretMoveCommandTime = room.Now;
        }
    }
}
