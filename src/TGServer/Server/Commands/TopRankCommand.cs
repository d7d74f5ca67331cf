/*
 * Builds the minimap reply. It lists the live tanks sorted by kills, each with uid, name, kills,
 * flag and scaled position. It then writes the asker's index in that order and the positions of
 * the first items, capped at MAX_ITEM_DOTS.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lidgren.Network;
using TGServer.Libary;
using TGServer.Server.Managers;
using TGServerCommon;

namespace TGServer.Server.Commands
{
    /// <summary>
    /// C_REQ_MINIMAP_DATA: the live tanks ranked by kills with their minimap spots, the asker's rank,
    /// and up to 20 gift boxes.
    /// </summary>
    internal class TopRankCommand : ICommand
    {
        const int MAX_ITEM_DOTS = 20;

        public TopRankCommand(PacketType packetType)
        {
        }

        public void Run(ManagerLogger logger, GameServer server, GameRoom room, NetIncomingMessage inc)
        {
            // Maps positions in [-mapRadius, mapRadius] to [-0.5, 0.5] for the signed 8-bit
            // fields. With a radius of 100, x = 60 is sent as 0.3.
            float scale = 0.5f / server._mapRadius;
            // Dead tanks and tanks leaving the room are excluded. OrderByDescending is stable, so
            // tanks with equal kill counts keep their slot order.
            List<Tank> ranking = room.tanks.Where(t => t != null && !t.isDead && !t.willbedestroy).OrderByDescending(t => t.killCount).ToList();
            NetOutgoingMessage msg = server.NetServer.CreateMessage();
            msg.Write((byte)ToClientPacketID.S_MINIMAP_DATA);
            msg.Write(ranking.Count);
            foreach (Tank t in ranking)
            {
                msg.Write(t.uid, MathUtils.MAX_UID_BIT);
                msg.Write(room.PlayerNameArray[t.uid] ?? string.Empty);
                msg.Write(t.killCount);
                msg.Write(t.flagidx, 8);
                msg.WriteSignedSingle(t.tankbody.Position.X * scale, 8);
                msg.WriteSignedSingle(t.tankbody.Position.Y * scale, 8);
            }
            // This is -1 when the asker has no live tank in the ranking.
            msg.Write(ranking.IndexOf(room.FindTank(inc.SenderConnection)));
            List<Item> items = room._itemManager.GetItemList();
            // Only the first MAX_ITEM_DOTS items of the manager's list are sent; with fewer items,
            // all of them are.
            int count = Math.Min(items.Count, MAX_ITEM_DOTS);
            msg.Write(count);
            for (int i = 0; i < count; i++)
            {
                msg.WriteSignedSingle(items[i].position.X * scale, 8);
                msg.WriteSignedSingle(items[i].position.Y * scale, 8);
            }
            server.NetServer.SendMessage(msg, inc.SenderConnection, NetDeliveryMethod.ReliableOrdered, (int)ToClientPacketID.S_MINIMAP_DATA);
        }
    }
}
