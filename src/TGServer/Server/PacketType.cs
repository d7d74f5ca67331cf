using TGServerCommon;

namespace TGServer.Server
{
    /// <summary>
    /// Client packet ids that PacketFactory maps to commands; each equals its ToServerPacketID.
    /// </summary>
    internal enum PacketType : byte
    {
        Login = (byte)ToServerPacketID.C_LOGIN,
        Move = (byte)ToServerPacketID.Polling,
        TurretMove = (byte)ToServerPacketID.RotateCannon,
        Fire = (byte)ToServerPacketID.FIRE,
        Dash = (byte)ToServerPacketID.BOOOSTER,
        TOPRANK = (byte)ToServerPacketID.C_REQ_MINIMAP_DATA,
        PLAYERNAME = (byte)ToServerPacketID.C_REQ_PLAYERNICK
    }
}
