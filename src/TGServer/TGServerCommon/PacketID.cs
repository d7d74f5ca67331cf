namespace TGServerCommon
{
    /// <summary>
    /// Server to client packet ids. Item, death, kill and pickup ids equal the MessageType and
    /// NetMessageType values the server writes; 23 to 25 are the raw boss bytes.
    /// </summary>
    public enum ToClientPacketID : byte
    {
        S_LOGIN = 1, GameServerData = 2, S_POLLING = 3, S_DAMAGEINFO = 4, S_BULLET = 5, S_FIRE = 6,
        S_ROTATE_CANNON = 7, S_SYNCTIME = 8, S_REQ_PLAYERNICK = 9, S_MINIMAP_DATA = 10, S_ADD_ITEM = 11,
        S_REMOVE_ITEM = 12, S_READY_INIT_ITEM = 13, S_REQ_REMOVE_ITEM = 14, S_USE_ITEM = 15, S_TANKLEVEL = 16,
        S_REMOVE_UID = 17, S_CHAT = 18, S_RemovePlayerInfo = 19, S_MyTankDIE = 20,
        S_BOSSLOCATE = 23, S_BOSSTIME = 24, S_BOSSTIMEEND = 25, S_KILLINFO = 26
    }

    public enum ToServerPacketID : byte
    {
        C_LOGIN = 1, Polling = 2, RotateCannon = 3, FIRE = 4, BOOOSTER = 5, C_REQ_MINIMAP_DATA = 6,
        C_REQ_PLAYERNICK = 7, C_REQ_TANKUPGRADE_DMG = 8, C_REQ_TANKUPGRADE_RELOAD = 9, C_REQ_TANKUPGRADE_HP = 10
    }

    public static class MathUtils
    {
        public const int MAX_UID_BIT = 9;
        public const int ANGLE_BIT = 8;
        public const int POLLING_SEQUENCE = 1;
    }
}
