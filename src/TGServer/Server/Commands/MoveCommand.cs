/*
 * Applies a client's move packet to the sender's tank, storing stick direction, acceleration,
 * input sequence and the room time it arrived.
 */
using Lidgren.Network;
using Microsoft.Xna.Framework;
using TGServer.Libary;
using TGServer.Server.Managers;
using TGServerCommon;

namespace TGServer.Server.Commands
{
    /// <summary>
    /// Polling: the stick angle and acceleration of the sender's tank; the tank drives for 0.4 s after it.
    /// </summary>
    internal class MoveCommand : ICommand
    {
        public void Run(ManagerLogger logger, GameServer server, GameRoom room, NetIncomingMessage inc)
        {
            Tank tank = room.GetPlayerTank(inc.ReadUInt32(MathUtils.MAX_UID_BIT), inc.SenderConnection);
            float angle = inc.ReadSignedSingle(MathUtils.ANGLE_BIT);
            // Acceleration arrives as a unit value, 0 to 1.
            float accel = inc.ReadUnitSingle(MathUtils.ANGLE_BIT);
            ulong sequence = inc.ReadUInt64();
            if (tank == null)
            {
                return;
            }
            // The signed value in -1..1 is a half-turn fraction; 0.5 gives 90 degrees, stored as
            // about 1.571 radians.
            tank.curTargetAngle = MathHelper.ToRadians(angle * 180f);
            tank.curAccel = accel;
            tank.lastInputSequence = sequence;
            tank.lastMoveCommandTime = room.Now;
        }
    }
}
