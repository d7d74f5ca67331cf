/*
 * Server-side enums and one callback interface. NetMessageType and MessageType give other names to
 * byte values taken from ToClientPacketID, so casting one of them to byte yields that packet id.
 * AISTATE and Direction are plain ordinals that start at 0.
 */
using TGServerCommon;

namespace TGServer
{
    internal interface IDataUpdated
    {
        void ReciveDataUpdated();
    }

    public enum NetMessageType : byte
    {
        SC_ReceiveDead = (byte)ToClientPacketID.S_MyTankDIE,
        SC_UpgradeKill = (byte)ToClientPacketID.S_KILLINFO,
        SC_PickupItem = (byte)ToClientPacketID.S_USE_ITEM
    }

    public enum MessageType : byte
    {
        S2C_ITEM_INFO = (byte)ToClientPacketID.S_ADD_ITEM,
        S2C_DELETE_GRID_ITEM = (byte)ToClientPacketID.S_REMOVE_ITEM,
        S2C_ALL_ITEM_INFO = (byte)ToClientPacketID.S_READY_INIT_ITEM
    }

    /// <summary>
    /// Bit flags of LevelData2.upgrade_mask.
    /// </summary>
    public enum LevelupState
    {
        /// <summary>
        /// Each value is a distinct power of two, so several upgrades fit in one mask. For example,
        /// HP plus reload is 1 | 4 = 5, and mask &amp; LevelUP_DMG is nonzero only when the damage
        /// bit is set.
        /// </summary>
        LevelUP_HP = 1, LevelUP_DMG = 2, LevelUP_RELOAD = 4, LevelUP_HPREGEN = 8
    }

    internal enum AISTATE
    {
        NORMAL, MINE_FIND, ENEMY_FIND, ITEM_FIND, HIT, ATTACK, ATTACK_HIT
    }

    /// <summary>
    /// Shells put their bullet type 1..5 into ProjectileEvent.type; a head-contact splash uses 0.
    /// </summary>
    public enum ProjectileEventType
    {
        TYPE_SPLASH = 0
    }

    public enum Direction
    {
        Left, Right, Up, Down
    }
}
