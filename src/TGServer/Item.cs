using Microsoft.Xna.Framework;
using TGDataCommon;

namespace TGServer
{
    /// <summary>
    /// One item on the field: its slot in ItemManager.itemArray, kind, value and grid unit.
    /// </summary>
    public class Item
    {
        public uint uid;
        public FVector2 position;
        public ItemType itemType;
        public int value;
        public double createTime;
        public bool willBeDestroy;
        public Unit unit;
    }
}
