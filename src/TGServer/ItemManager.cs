/*
 * Keeps track of every item lying on one game room's map and tells each player about the items
 * near them. Drops, random EXP scatter and timed RANDOM_ITEM spawns are queued through AddNewItem,
 * which reserves a slot in itemArray with a sentinel. Pickups found by CheckItemCollision are
 * queued through AddRemoveItem. At most every 0.1 of room.Now, UpdateItem generates new items,
 * flushes both queues into the room grid, and sends each tracked player full snapshots of newly
 * visible cells plus per-pass add and remove deltas for its 3x3 block of cells. All grid queries
 * share one 256-entry result buffer, so the query methods must not overlap.
 */
using Ether.WeightedSelector;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using TGDataCommon;
using TGServer.Libary;
using TGServer.Server;
using TGServer.Library.Utils;

namespace TGServer
{
    public class ItemManager : IDataUpdated
    {
        /// <summary>
        /// Slots 0 to MaxItemCount - 1 hold ordinary drops handed out by FindEmptySlot, and slots
        /// from MaxItemCount up are addressed directly by the special spawners. itemArray is sized
        /// from both counts in the constructor, so changing them afterwards does not resize it.
        /// </summary>
        public uint MaxItemCount = 2000;
        public uint MaxSpecialItemCount = 100;
        /// <summary>
        /// Target count of live EXP_RANDOM items. MakeRandomItem spawns fewer each pass as
        /// currentItemRandomCount approaches it, and the value is overwritten from gameSetting in
        /// the constructor and on every data update.
        /// </summary>
        public uint EXP_RANDOM = 256;
        internal int EXP_RANDOM_MIN;
        internal int EXP_RANDOM_MAX;
        private int ITEM_POSITION;
        private int ITEM_REPAIR;
        private int ITEM_CHANGE;
        private int ITEM_MAX;
        private int ITEM_MIN;
        private int ITEM_TIME;
        /// <summary>
        /// Incremented when MakeRandomItem queues an EXP_RANDOM item and decremented when
        /// RemoveItemFlush removes one.
        /// </summary>
        public uint currentItemRandomCount;

        /// <summary>
        /// Indexed by item uid. An entry is null when free, reservedItem between AddNewItem and
        /// AddItemFlush, and the live Item from then until RemoveItemFlush clears it.
        /// </summary>
        public Item[] itemArray;

        /// <summary>
        /// Maps a special slot to the room.Now at which its REPAIR_TANK or TANK_CHANGE item was
        /// last removed. MakeSpecialItem waits ITEM_REPAIR after that before refilling the slot.
        /// </summary>
        public Dictionary<uint, double> itemSpecialDict;
        public Random rand;

        public Action<List<Item>> OnItemDropped;

        public Action<List<Item>> OnItemRemoved;
        /// <summary>
        /// One entry per tracked player, holding the grid cell the player was last sent items for;
        /// -1 means no snapshot has been sent yet.
        /// </summary>
        public List<ItemManager.ItemEventData> itemEventData;
        public GameRoom room;

        /// <summary>
        /// Weighted pickers over itemData indices, rebuilt by ReciveDataUpdated; itemBossSelector
        /// uses the bossPercentage weights.
        /// </summary>
        public WeightedSelector<int> itemSelector;
        public WeightedSelector<int> itemBossSelector;

        /// <summary>
        /// Live RANDOM_ITEM items, added by MakeNewRandomItem and removed by RemoveItemFlush;
        /// GetItemList hands out this same list.
        /// </summary>
        public List<Item> newItemList = new List<Item>();
        /// <summary>
        /// Shared sentinel placed in itemArray for queued items, so FindEmptySlot treats the slot
        /// as taken before the flush; every query method skips it.
        /// </summary>
        private Item reservedItem = new Item();

        public ItemManager(GameRoom _room)
        {
            this.room = _room;
            this.EXP_RANDOM = (uint)_room._server.GameDataContainer.gameSetting.GetData("EXP_RANDOM");
            this.EXP_RANDOM_MIN = _room._server.GameDataContainer.gameSetting.GetData("EXP_RANDOM_MIN");
            this.EXP_RANDOM_MAX = _room._server.GameDataContainer.gameSetting.GetData("EXP_RANDOM_MAX");
            // With the default counts this gives 2100 slots: 2000 general plus 100 special.
            this.itemArray = new Item[MaxItemCount + MaxSpecialItemCount];
            this.itemSpecialDict = new Dictionary<uint, double>();
            this.rand = new Random();

            this.ReciveDataUpdated();

            ITEM_POSITION = _room._server.GameDataContainer.gameSetting.GetData("ITEM_POSITION");
            ITEM_REPAIR = _room._server.GameDataContainer.gameSetting.GetData("ITEM_REPAIR");
            ITEM_CHANGE = _room._server.GameDataContainer.gameSetting.GetData("ITEM_CHANGE");
            ITEM_MAX = _room._server.GameDataContainer.gameSetting.GetData("ITEM_MAX");
            ITEM_MIN = _room._server.GameDataContainer.gameSetting.GetData("ITEM_MIN");
            ITEM_TIME = _room._server.GameDataContainer.gameSetting.GetData("ITEM_TIME");
            itemEventData = new List<ItemManager.ItemEventData>();
            itemSelector = new WeightedSelector<int>(null);
            itemBossSelector = new WeightedSelector<int>(null);
            for (int i = 0; i < _room._server.GameDataContainer.itemData.Length; i++)
            {
                itemSelector.Add(new WeightedItem<int>(i, (int)_room._server.GameDataContainer.itemData[i].percentage));
                itemBossSelector.Add(new WeightedItem<int>(i, (int)_room._server.GameDataContainer.itemData[i].bossPercentage));
            }
        }


        /// <summary>
        /// Returns the live newItemList itself rather than a copy, so callers see later additions
        /// and removals.
        /// </summary>
        public List<Item> GetItemList()
        {
            return newItemList;
        }


        /// <summary>
        /// Reloads all item settings from gameSetting and replaces both selectors with new ones
        /// built from the current itemData, so weights match the data at the time of the call.
        /// </summary>
        public void ReciveDataUpdated()
        {
            EXP_RANDOM = (uint)room._server.GameDataContainer.gameSetting.GetData("EXP_RANDOM");
            EXP_RANDOM_MIN = room._server.GameDataContainer.gameSetting.GetData("EXP_RANDOM_MIN");
            EXP_RANDOM_MAX = room._server.GameDataContainer.gameSetting.GetData("EXP_RANDOM_MAX");
            ITEM_POSITION = room._server.GameDataContainer.gameSetting.GetData("ITEM_POSITION");
            ITEM_REPAIR = room._server.GameDataContainer.gameSetting.GetData("ITEM_REPAIR");
            ITEM_CHANGE = room._server.GameDataContainer.gameSetting.GetData("ITEM_CHANGE");
            ITEM_MAX = room._server.GameDataContainer.gameSetting.GetData("ITEM_MAX");
            ITEM_MIN = room._server.GameDataContainer.gameSetting.GetData("ITEM_MIN");
            ITEM_TIME = room._server.GameDataContainer.gameSetting.GetData("ITEM_TIME");
            itemSelector = new WeightedSelector<int>(null);
            itemBossSelector = new WeightedSelector<int>(null);
            // Each itemData index i is added with its percentage and bossPercentage weights cast
            // to int, so any fractional part of a weight is dropped.
            for (int i = 0; i < room._server.GameDataContainer.itemData.Length; i++)
            {
                itemSelector.Add(new WeightedItem<int>(i, (int)room._server.GameDataContainer.itemData[i].percentage));
                itemBossSelector.Add(new WeightedItem<int>(i, (int)room._server.GameDataContainer.itemData[i].bossPercentage));
            }
        }

        /// <summary>
        /// lastGridID -1 makes the next ItemEventHandle send this player the full 3x3 block around
        /// its cell instead of deltas.
        /// </summary>
        public void AddPlayer(Tank tank)
        {
            itemEventData.Add(new ItemManager.ItemEventData()
            {
                player = tank,
                lastGridID = -1
            });
        }


        /// <summary>
        /// Removes every entry whose player is this tank, compared by reference; no message is sent
        /// to the client.
        /// </summary>
        public void RemovePlayer(Tank tank)
        {
            itemEventData.RemoveAll((ItemManager.ItemEventData p) => p.player == tank);
        }


        /// <summary>
        /// Scatters three shares of value / 3 EXP around deadPosition: one item, five equal items,
        /// and as many items of 10 + playerLevel - 1 as fit, with integer remainders not dropped.
        /// Example: value 300 at level 9 gives expPart 100 and range 4, then one item of 100, five
        /// of 20 and five of 18, 290 EXP in all. The default value 10 gives expPart 3 and only one
        /// item of 3.
        /// </summary>
        public void ItemMakeOnDead(FVector2 deadPosition, int value = 10, int playerLevel = 1)
        {
            int expPart = value / 3;
            // The scatter radius grows only once playerLevel / 4 exceeds 3: any level up to 12
            // gives 4, and level 20 gives 6.
            float range = Math.Max(3f, playerLevel / 4f) + 1f;
            this.DropExpDivideItem(deadPosition, expPart, 1, range);
            this.DropExpDivideItem(deadPosition, expPart, 5, range);
            for (int i = 0; i < expPart / (10 + playerLevel - 1); i++)
            {
                this.DropItem(deadPosition, 10 + playerLevel - 1, ItemType.EXP, range, -1);
            }
        }


        /// <summary>
        /// Splits exp into divide equal integer items. When exp is smaller than divide each share
        /// is 0, so nothing is dropped.
        /// </summary>
        private void DropExpDivideItem(FVector2 pos, int exp, int divide, float range)
        {
            int expPerItem = exp / divide;
            if (expPerItem > 0)
            {
                for (int i = 0; i < divide; i++)
                {
                    this.DropItem(pos, expPerItem, ItemType.EXP, range, -1);
                }
            }
        }


        /// <summary>
        /// Queues one item near pos and returns it. Returns null when no slot is free or TestPoint
        /// reports something at the chosen point, and failed drops are not retried. A customSlot
        /// other than -1 is used as the uid without checking that it is free.
        /// </summary>
        private Item DropItem(FVector2 pos, int exp, ItemType itemType, float range, int customSlot = -1)
        {
            FVector2 dropPos = pos;
            // A range of 0 or less drops exactly at pos; otherwise the offset is GetRandomCircle()
            // scaled by (GetRandomFloat() + 0.2) * range.
            if (range > 0f)
            {
                dropPos = pos + GeneralFunctions.GetRandomCircle() * (GeneralFunctions.GetRandomFloat() + 0.2f) * range;
            }
            int slot = (customSlot > -1) ? customSlot : this.FindEmptySlot();
            if (slot > -1 && room.world.TestPoint(dropPos) == null)
            {
                Item item = new Item();
                item.uid = (uint)slot;
                item.position = dropPos;
                item.itemType = itemType;
                item.value = exp;
                // createTime records room.Now at queueing; the item only becomes visible in the
                // grid at the next AddItemFlush.
                item.createTime = room.Now;
                this.AddNewItem(item);
                return item;
            }
            return null;
        }

        /// <summary>
        /// room.Now of the last UpdateItem pass; it starts at 0, so the first call with room.Now
        /// above 0.1 runs.
        /// </summary>
        private double lastUpdateTime;


        /// <summary>
        /// Runs at most once per 0.1 of room.Now. New items are generated and flushed into the grid
        /// before ItemEventHandle, so snapshots include them. Both queues are cleared only after
        /// ItemEventHandle has read them for the per-player deltas, and removals queued between
        /// passes wait for the next pass.
        /// </summary>
        public void UpdateItem(GameRoom _room)
        {
            if (lastUpdateTime + 0.1f < room.Now)
            {
                lastUpdateTime = room.Now;
                this.MakeRandomItem(_room._server._mapRadius);
                this.MakeNewRandomItem(_room._server);
                this.AddItemFlush();
                this.RemoveItemFlush();
                this.ItemEventHandle();

                removeItems.Clear();
                addNewItems.Clear();
            }
        }


        /// <summary>
        /// For each tracked player inside the grid, the first pass sends every item in the clipped
        /// 3x3 block of cells. On a cell change it sends the cells that entered the block in full
        /// and tells the client which cells left. If a snapshot existed before this pass, it then
        /// sends this pass's added and removed items in the block. Grid ids are x + y *
        /// Grid.NUM_CELLS, and 19 is used as the highest cell index on each axis.
        /// </summary>
        private void ItemEventHandle()
        {
            foreach (ItemManager.ItemEventData itemEventData in this.itemEventData)
            {
                // A player whose cell is outside the grid gets no messages this pass and keeps its
                // lastGridID.
                int gridID = room.grid.GetGridID(itemEventData.player.tankbody.Position);
                int gridX = room.grid.GetGridX(gridID);
                int gridY = room.grid.GetGridY(gridID);
                if (gridX >= 0 && gridX < Grid.NUM_CELLS && gridY >= 0 && gridY < Grid.NUM_CELLS)
                {
                    int lastGridX = room.grid.GetGridX(itemEventData.lastGridID);
                    int lastGridY = room.grid.GetGridY(itemEventData.lastGridID);
                    // This copy of lastGridID is taken before the value is updated below. As a
                    // result the delta step at the end is skipped on the pass that sent the first
                    // snapshot, whose cells already contain this pass's new items.
                    int lastGridID = itemEventData.lastGridID;
                    // First pass for this player: send the player's cell and each of its eight
                    // neighbours that lies within 0..19 on both axes. Setting lastGridID
                    // afterwards makes the cell-change check below false.
                    if (itemEventData.lastGridID == -1)
                    {
                        this.ItemGridAllNetWrite(gridX, gridY, itemEventData.player.peerConnection);
                        if (gridX > 0 && gridY > 0)
                        {
                            this.ItemGridAllNetWrite(gridX - 1, gridY - 1, itemEventData.player.peerConnection);
                        }
                        if (gridX > 0)
                        {
                            this.ItemGridAllNetWrite(gridX - 1, gridY, itemEventData.player.peerConnection);
                        }
                        if (gridY > 0)
                        {
                            this.ItemGridAllNetWrite(gridX, gridY - 1, itemEventData.player.peerConnection);
                        }
                        if (gridX > 0 && gridY < 19)
                        {
                            this.ItemGridAllNetWrite(gridX - 1, gridY + 1, itemEventData.player.peerConnection);
                        }
                        if (gridX < 19 && gridY < 19)
                        {
                            this.ItemGridAllNetWrite(gridX + 1, gridY + 1, itemEventData.player.peerConnection);
                        }
                        if (gridX < 19)
                        {
                            this.ItemGridAllNetWrite(gridX + 1, gridY, itemEventData.player.peerConnection);
                        }
                        if (gridY < 19)
                        {
                            this.ItemGridAllNetWrite(gridX, gridY + 1, itemEventData.player.peerConnection);
                        }
                        if (gridX < 19 && gridY > 0)
                        {
                            this.ItemGridAllNetWrite(gridX + 1, gridY - 1, itemEventData.player.peerConnection);
                        }
                        itemEventData.lastGridID = gridID;
                    }
                    // writeGridID lists cells sent in full this pass, whose items are left out of
                    // the delta so they are not sent again; deleteGridID lists cells the client
                    // should drop.
                    List<int> deleteGridID = new List<int>();
                    List<int> writeGridID = new List<int>();
                    if (itemEventData.lastGridID != gridID)
                    {
                        // Moved toward higher x: send the new column at gridX + 1 and drop the old
                        // column at lastGridX - 1. Example: a move from (5,5) to (6,5) sends cells
                        // (7,4) to (7,6) and drops cells (4,4) to (4,6).
                        if (lastGridX < gridX && 19 > gridX)
                        {
                            this.ItemGridAllNetWrite(gridX + 1, gridY, itemEventData.player.peerConnection);
                            writeGridID.Add(gridX + 1 + gridY * Grid.NUM_CELLS);
                            deleteGridID.Add(lastGridX - 1 + lastGridY * Grid.NUM_CELLS);
                            if (19 > gridY)
                            {
                                this.ItemGridAllNetWrite(gridX + 1, gridY + 1, itemEventData.player.peerConnection);
                                writeGridID.Add(gridX + 1 + (gridY + 1) * Grid.NUM_CELLS);
                                deleteGridID.Add(lastGridX - 1 + (lastGridY + 1) * Grid.NUM_CELLS);
                            }
                            if (0 < gridY)
                            {
                                this.ItemGridAllNetWrite(gridX + 1, gridY - 1, itemEventData.player.peerConnection);
                                writeGridID.Add(gridX + 1 + (gridY - 1) * Grid.NUM_CELLS);
                                deleteGridID.Add(lastGridX - 1 + (lastGridY - 1) * Grid.NUM_CELLS);
                            }
                        }
                        // Moved toward higher y: send the row at gridY + 1 and drop the row at
                        // lastGridY - 1. A diagonal move runs both this branch and an x branch.
                        if (lastGridY < gridY && 19 > gridY)
                        {
                            this.ItemGridAllNetWrite(gridX, gridY + 1, itemEventData.player.peerConnection);
                            writeGridID.Add(gridX + (gridY + 1) * Grid.NUM_CELLS);
                            deleteGridID.Add(lastGridX + (lastGridY - 1) * Grid.NUM_CELLS);
                            if (19 > gridX)
                            {
                                this.ItemGridAllNetWrite(gridX + 1, gridY + 1, itemEventData.player.peerConnection);
                                writeGridID.Add(gridX + 1 + (gridY + 1) * Grid.NUM_CELLS);
                                deleteGridID.Add(lastGridX + 1 + (lastGridY - 1) * Grid.NUM_CELLS);
                            }
                            if (0 < gridX)
                            {
                                this.ItemGridAllNetWrite(gridX - 1, gridY + 1, itemEventData.player.peerConnection);
                                writeGridID.Add(gridX - 1 + (gridY + 1) * Grid.NUM_CELLS);
                                deleteGridID.Add(lastGridX - 1 + (lastGridY - 1) * Grid.NUM_CELLS);
                            }
                        }
                        // Moved toward lower x: send the column at gridX - 1 and drop the column
                        // at lastGridX + 1.
                        if (lastGridX > gridX && 0 < gridX)
                        {
                            this.ItemGridAllNetWrite(gridX - 1, gridY, itemEventData.player.peerConnection);
                            writeGridID.Add(gridX - 1 + gridY * Grid.NUM_CELLS);
                            deleteGridID.Add(lastGridX + 1 + lastGridY * Grid.NUM_CELLS);
                            if (19 > gridY)
                            {
                                this.ItemGridAllNetWrite(gridX - 1, gridY + 1, itemEventData.player.peerConnection);
                                writeGridID.Add(gridX - 1 + (gridY + 1) * Grid.NUM_CELLS);
                                deleteGridID.Add(lastGridX + 1 + (lastGridY + 1) * Grid.NUM_CELLS);
                            }
                            if (0 < gridY)
                            {
                                this.ItemGridAllNetWrite(gridX - 1, gridY - 1, itemEventData.player.peerConnection);
                                writeGridID.Add(gridX - 1 + (gridY - 1) * Grid.NUM_CELLS);
                                deleteGridID.Add(lastGridX + 1 + (lastGridY - 1) * Grid.NUM_CELLS);
                            }
                        }
                        // Moved toward lower y: send the row at gridY - 1 and drop the row at
                        // lastGridY + 1.
                        if (lastGridY > gridY && 0 < gridY)
                        {
                            this.ItemGridAllNetWrite(gridX, gridY - 1, itemEventData.player.peerConnection);
                            writeGridID.Add(gridX + (gridY - 1) * Grid.NUM_CELLS);
                            deleteGridID.Add(lastGridX + (lastGridY + 1) * Grid.NUM_CELLS);
                            if (19 > gridX)
                            {
                                this.ItemGridAllNetWrite(gridX + 1, gridY - 1, itemEventData.player.peerConnection);
                                writeGridID.Add(gridX + 1 + (gridY - 1) * Grid.NUM_CELLS);
                                deleteGridID.Add(lastGridX + 1 + (lastGridY + 1) * Grid.NUM_CELLS);
                            }
                            if (0 < gridX)
                            {
                                this.ItemGridAllNetWrite(gridX - 1, gridY - 1, itemEventData.player.peerConnection);
                                writeGridID.Add(gridX - 1 + (gridY - 1) * Grid.NUM_CELLS);
                                deleteGridID.Add(lastGridX - 1 + (lastGridY + 1) * Grid.NUM_CELLS);
                            }
                        }
                        // S2C_DELETE_GRID_ITEM layout is a message type byte, a 32-bit count, then
                        // one 32-bit grid id per dropped cell, sent reliable and ordered on
                        // channel 12.
                        int deleteCount = deleteGridID.Count;
                        if (deleteCount > 0)
                        {
                            NetOutgoingMessage deleteMessage = room._server.NetServer.CreateMessage();
                            deleteMessage.Write((byte)MessageType.S2C_DELETE_GRID_ITEM);
                            deleteMessage.Write(deleteCount);
                            foreach (int id in deleteGridID)
                            {
                                deleteMessage.Write(id);
                            }
                            room._server.NetServer.SendMessage(deleteMessage, itemEventData.player.peerConnection, NetDeliveryMethod.ReliableOrdered, 12);
                        }
                        itemEventData.lastGridID = gridID;
                    }
                    // Delta for players that already had a snapshot, with the block clipped to
                    // 0..19. For each cell, items added or removed this pass are encoded unless
                    // their cell is in writeGridID. The local itemData buffer here hides the
                    // shared field of the same name, which ItemGridAllNetWrite resets.
                    if (lastGridID != -1)
                    {
                        int right = Math.Min(gridX + 1, 19);
                        int left = Math.Max(gridX - 1, 0);
                        int top = Math.Min(gridY + 1, 19);
                        int down = Math.Max(gridY - 1, 0);

                        NetBuffer itemData = new NetBuffer();
                        NetBuffer removeData = new NetBuffer();
                        int addCount = 0;
                        int removeCount = 0;
                        for (int x = left; x < right + 1; x++)
                        {
                            for (int y = down; y < top + 1; y++)
                            {
                                foreach (Item aitem in this.addNewItems)
                                {
                                    int item_grid_id = room.grid.GetGridID(aitem.position);
                                    if (writeGridID.FindIndex((int i) => i == item_grid_id) <= -1)
                                    {
                                        if (item_grid_id == x + y * Grid.NUM_CELLS)
                                        {
                                            addCount++;
                                            itemData.Write(aitem.uid);
                                            itemData.Write(Convert.ToUInt32(item_grid_id));
                                            itemData.Write((byte)aitem.itemType);
                                            itemData.Write(aitem.position.X);
                                            itemData.Write(aitem.position.Y);
                                            // Add records match ItemGridAllNetWrite: uid, grid id,
                                            // type byte, X, Y, then the value in 11 bits, so only
                                            // values 0 to 2047 arrive intact.
                                            itemData.Write(Convert.ToUInt32(aitem.value), 11);
                                        }
                                    }
                                }
                                foreach (Item ritem in this.removeItems)
                                {
                                    int item_grid_id = room.grid.GetGridID(ritem.position);
                                    if (writeGridID.FindIndex((int i) => i == item_grid_id) <= -1)
                                    {
                                        if (item_grid_id == x + y * Grid.NUM_CELLS)
                                        {
                                            removeCount++;
                                            // A removal record packs the grid id into the high 16
                                            // bits and the uid into the low 16; with the default
                                            // counts uids stay below 2100 and fit. Example: grid
                                            // id 5 and uid 7 give 5 * 65536 + 7 = 327687.
                                            removeData.Write((uint)((item_grid_id << 16) | (int)ritem.uid));
                                        }
                                    }
                                }
                            }
                        }
                        // S2C_ITEM_INFO carries the add count, add records, remove count and
                        // removal records, reliable and ordered on channel 11. Nothing is sent
                        // when both counts are 0.
                        if (addCount > 0 || removeCount > 0)
                        {
                            NetOutgoingMessage itemMessage = room._server.NetServer.CreateMessage();
                            itemMessage.Write((byte)MessageType.S2C_ITEM_INFO);
                            itemMessage.Write(addCount);
                            if (addCount > 0)
                            {
                                itemMessage.Write(itemData);
                            }
                            itemMessage.Write(removeCount);
                            if (removeCount > 0)
                            {
                                itemMessage.Write(removeData);
                            }
                            room._server.NetServer.SendMessage(itemMessage, itemEventData.player.peerConnection, NetDeliveryMethod.ReliableOrdered, 11);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the empty special slots MaxItemCount to MaxItemCount + ITEM_MAX with RANDOM_ITEM drops,
        /// one per ITEM_TIME unless fewer than ITEM_MIN exist.
        /// </summary>
        private void MakeNewRandomItem(GameServer server)
        {
            // The scan runs only while fewer than ITEM_MAX RANDOM_ITEM items are live.
            if (this.newItemCount < ITEM_MAX)
            {
                for (uint i = 0; i < ITEM_MAX; i++)
                {
                    uint slot = MaxItemCount + i;
                    if (this.itemArray[slot] == null)
                    {
                        // Each success stamps lastNewItemCreateTime, so later slots in the same
                        // pass fail the timer test unless ITEM_TIME is 0 or less. While
                        // newItemCount is below ITEM_MIN, every empty slot in the pass is tried.
                        if (lastNewItemCreateTime + ITEM_TIME <= room.Now || newItemCount < ITEM_MIN)
                        {
                            // The spawn point is within 60 units of the map centre, with value
                            // 100. If TestPoint rejects the point, the slot stays empty and is
                            // tried again next pass.
                            Item item = this.DropItem(FVector2.Zero, 100, ItemType.RANDOM_ITEM, 60f, Convert.ToInt32(slot));
                            if (item != null)
                            {
                                lastNewItemCreateTime = room.Now;
                                newItemCount++;
                                newItemList.Add(item);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Live RANDOM_ITEM count, incremented in MakeNewRandomItem and decremented in
        /// RemoveItemFlush.
        /// </summary>
        public int newItemCount;
        private double lastNewItemCreateTime;

        /// <summary>
        /// Keeps five REPAIR_TANK items in slots MaxItemCount to MaxItemCount + 4. Slots 0 to 3 sit
        /// at 45, 135, 225 and 315 degrees, ITEM_POSITION percent of the map radius from the
        /// centre, and slot 4 sits at the centre. Example: ITEM_POSITION 50 with map radius 200
        /// gives a distance of 100. A slot is refilled once ITEM_REPAIR has passed since the
        /// removal recorded in itemSpecialDict, or at once if none is recorded.
        /// </summary>
        private void MakeSpecialItem(GameServer server)
        {
            float itemDistance = ITEM_POSITION / 100f * server._mapRadius;
            double repairDelay = ITEM_REPAIR;
            double changeDelay = ITEM_CHANGE;
            for (uint i = 0; i < 5; i++)
            {
                uint slot = MaxItemCount + i;
                if (this.itemArray[slot] == null)
                {
                    double lastSpecialCreateTime = 0.0;
                    if (this.itemSpecialDict.ContainsKey(slot))
                    {
                        lastSpecialCreateTime = this.itemSpecialDict[slot] + repairDelay;
                    }
                    if (lastSpecialCreateTime <= room.Now)
                    {
                        if (i == 4u)
                        {
                            this.DropItem(FVector2.Zero, 100, ItemType.REPAIR_TANK, -1f, Convert.ToInt32(slot));
                        }
                        else
                        {
                            this.DropItem(ItemManager.RotateVector2(FVector2.UnitX, MathHelper.ToRadians(45f + i * 90f)) * itemDistance, 100, ItemType.REPAIR_TANK, -1f, Convert.ToInt32(slot));
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Attempts (1 - currentItemRandomCount / EXP_RANDOM) * 50 new EXP_RANDOM items, so refills
        /// are fastest when few exist. Example: EXP_RANDOM 256 with 128 live gives 25 attempts, and
        /// at 256 or more live the count is 0 or less and nothing spawns. Each attempt picks a
        /// point up to about 0.9 of mapRadius from the centre. The attempt is dropped if no general
        /// slot is free or TestPoint reports something there.
        /// </summary>
        private void MakeRandomItem(float mapRadius)
        {
            int count = (int)((1f - (float)this.currentItemRandomCount / this.EXP_RANDOM) * 50f);
            for (int i = 0; i < count; i++)
            {
                double distance = (1.0 - this.rand.NextDouble()) * mapRadius * 0.899999976158142;
                double angle = this.rand.NextDouble() * MathHelper.TwoPi;
                double x = Math.Sin(angle) * distance;
                double y = Math.Cos(angle) * distance;
                FVector2 pos = new FVector2((float)x, (float)y);
                int slot = this.FindEmptySlot();
                if (slot > -1 && room.world.TestPoint(pos) == null)
                {
                    this.currentItemRandomCount += 1u;
                    Item item = new Item();
                    item.uid = (uint)slot;
                    item.position = pos;
                    item.itemType = ItemType.EXP_RANDOM;
                    // Random.Next excludes its upper bound, so values run from EXP_RANDOM_MIN to
                    // EXP_RANDOM_MAX - 1.
                    item.value = this.rand.Next(this.EXP_RANDOM_MIN, this.EXP_RANDOM_MAX);
                    item.createTime = room.Now;
                    this.AddNewItem(item);
                }
            }
        }


        /// <summary>
        /// Reserves the item's slot with the sentinel at once, so FindEmptySlot skips it during the
        /// same pass; AddItemFlush stores the real item later.
        /// </summary>
        public void AddNewItem(Item item)
        {
            this.itemArray[item.uid] = this.reservedItem;
            this.addNewItems.Add(item);
        }


        /// <summary>
        /// willBeDestroy is set at once, so the pickup and search methods ignore the item until
        /// RemoveItemFlush frees its slot.
        /// </summary>
        public void AddRemoveItem(Item item)
        {
            item.willBeDestroy = true;
            removeItems.Add(item);
        }


        public void AddItemFlush()
        {
            if (addNewItems.Count > 0)
            {
                foreach (Item item in addNewItems)
                {
                    // The reserved slot is freed first; items whose cell is off the grid are
                    // skipped and leave it free.
                    this.itemArray[item.uid] = null;
                    // The cell index is the offset from the map edge divided by CELL_SIZE. For
                    // example, with mapRadius 100 and CELL_SIZE 10, X = -95 gives column 0 and X =
                    // 95 gives column 19.
                    int cellX = (int)((item.position.X + room.grid.mapRadius) / Grid.CELL_SIZE);
                    int cellY = (int)((item.position.Y + room.grid.mapRadius) / Grid.CELL_SIZE);
                    if (cellX < 0 || cellX >= Grid.NUM_CELLS)
                    {
                        continue;
                    }
                    if (cellY < 0 || cellY >= Grid.NUM_CELLS)
                    {
                        continue;
                    }
                    // The grid unit keeps a link back to the item, and RemoveItemFlush later calls
                    // its Remove.
                    item.unit = new Unit(room.grid, item.position.X, item.position.Y, room._server._mapRadius, item);
                    room.grid.Add(item.unit);
                    this.itemArray[item.uid] = item;
                }
            }
        }


        /// <summary>
        /// Applies queued pickups. It adjusts the EXP_RANDOM and RANDOM_ITEM counters and stamps
        /// the removal time of REPAIR_TANK and TANK_CHANGE slots in itemSpecialDict. It then takes
        /// the unit out of the grid and frees the slot so it can be reused.
        /// </summary>
        public void RemoveItemFlush()
        {
            if (removeItems.Count > 0)
            {
                foreach (Item item in removeItems)
                {
                    int gridID = room.grid.GetGridID(item.position);
                    int gridX = room.grid.GetGridX(gridID);
                    int gridY = room.grid.GetGridY(gridID);
                    if (item.itemType == ItemType.EXP_RANDOM)
                    {
                        this.currentItemRandomCount -= 1u;
                    }
                    if (item.itemType == ItemType.REPAIR_TANK || item.itemType == ItemType.TANK_CHANGE)
                    {
                        this.itemSpecialDict[item.uid] = room.Now;
                    }

                    if (item.itemType == ItemType.RANDOM_ITEM)
                    {
                        newItemList.Remove(item);
                        newItemCount--;
                    }
                    item.unit.Remove();
                    this.itemArray[item.uid] = null;
                }
            }
        }


        /// <summary>
        /// Collects at most one item per call around pos. EXP and EXP_RANDOM count within radius +
        /// 0.5, and REPAIR_TANK, TANK_CHANGE and RANDOM_ITEM within radius + 1, compared as squared
        /// distances (radius 2 gives 6.25 and 9). The item is queued for removal and its value
        /// returned through totalExp or totalHP, or a flag is set. Items already queued are
        /// skipped, so one item is not counted twice before the flush.
        /// </summary>
        public void CheckItemCollision(ref FVector2 pos, float radius, out int totalExp, out int totalHP, out bool tankChanger, out bool randomItem)
        {
            // The underscored fields are also read by OnFoundItem, so they are set before the grid
            // query.
            _radius = radius;
            _pos = pos;
            _totalExp = 0;
            _totalHP = 0;
            _tankChanger = false;
            totalExp = 0;
            totalHP = 0;
            tankChanger = false;
            randomItem = false;
            // FastFindUnitByRect fills foundBuffer and returns how many entries to read.
            int count = room.grid.FastFindUnitByRect(ref pos, foundBuffer);
            for (int i = 0; i < count; i++)
            {
                if (foundBuffer[i] != null && foundBuffer[i] != reservedItem)
                {
                    float distSq;
                    float expRange = _radius + 0.5f;
                    float pickupRange = _radius + 1f;
                    expRange *= expRange;
                    pickupRange *= pickupRange;
                    FVector2.DistanceSquared(ref foundBuffer[i].position, ref _pos, out distSq);
                    if (!foundBuffer[i].willBeDestroy)
                    {
                        if (distSq <= expRange)
                        {
                            if (foundBuffer[i].itemType == ItemType.EXP_RANDOM || foundBuffer[i].itemType == ItemType.EXP)
                            {
                                _totalExp += foundBuffer[i].value;
                                this.AddRemoveItem(foundBuffer[i]);
                                break;
                            }
                        }
                        if (distSq <= pickupRange && foundBuffer[i].itemType == ItemType.REPAIR_TANK)
                        {
                            _totalHP += foundBuffer[i].value;
                            this.AddRemoveItem(foundBuffer[i]);
                            break;
                        }
                        if (distSq <= pickupRange && foundBuffer[i].itemType == ItemType.TANK_CHANGE)
                        {
                            _tankChanger = true;
                            this.AddRemoveItem(foundBuffer[i]);
                            break;
                        }
                        if (distSq <= pickupRange && foundBuffer[i].itemType == ItemType.RANDOM_ITEM)
                        {
                            randomItem = true;
                            this.AddRemoveItem(foundBuffer[i]);
                            break;
                        }
                    }
                }
            }
            // foundBuffer is shared by every query, so it is cleared before returning to drop the
            // item references it holds.
            this.ResetFoundBuffer();
            totalExp = _totalExp;
            totalHP = _totalHP;
            tankChanger = _tankChanger;
        }


        /// <summary>
        /// Returns an index into itemData chosen by weight, using the bossPercentage weights when
        /// isBoss is true.
        /// </summary>
        public int GetRandomItem(bool isBoss)
        {
            if(isBoss)
            {
                return this.itemBossSelector.Select();
            }
            return this.itemSelector.Select();
        }

        /// <summary>
        /// Scratch state shared between CheckItemCollision and OnFoundItem.
        /// </summary>
        private int _totalExp;
        private int _totalHP;
        private bool _tankChanger;
        private float _radius;
        private FVector2 _pos;

        public void ResetFoundBuffer()
        {
            for (int i = 0; i < foundBuffer.Length; i++)
            {
                foundBuffer[i] = null;
            }
        }

        /// <summary>
        /// Uses _pos and _radius from the last CheckItemCollision. Any item within radius + 0.5
        /// that is not already queued is queued for removal. EXP types add to _totalExp,
        /// REPAIR_TANK adds to _totalHP, TANK_CHANGE sets _tankChanger, and other types add
        /// nothing. The return value is true for every input.
        /// </summary>
        public bool OnFoundItem(Item item)
        {
            if (item != null && item != this.reservedItem)
            {
                float distance;
                FVector2.Distance(ref item.position, ref _pos, out distance);
                if (distance < _radius + 0.5f && !item.willBeDestroy)
                {
                    if (item.itemType == ItemType.EXP_RANDOM || item.itemType == ItemType.EXP)
                    {
                        _totalExp += item.value;
                    }
                    else if (item.itemType == ItemType.REPAIR_TANK)
                    {
                        _totalHP += item.value;
                    }
                    else if (item.itemType == ItemType.TANK_CHANGE)
                    {
                        _tankChanger = true;
                    }
                    this.AddRemoveItem(item);
                }
            }
            return true;

        }
        /// <summary>
        /// Returns the first item in foundBuffer order whose distance from center lies between
        /// minDistance and maxDistance inclusive and that is not queued for removal, or null when
        /// none does.
        /// </summary>
        public Item FindNearItem(FVector2 center, float maxDistance, float minDistance)
        {
            float nearest = float.MaxValue;
            Item result = null;
            int count = room.grid.FastFindUnitByRect(ref center, foundBuffer);
            for (int i = 0; i < count; i++)
            {
                if (foundBuffer[i] != null && foundBuffer[i] != this.reservedItem)
                {
                    float distance = FVector2.Distance(foundBuffer[i].position, center);
                    if (distance <= maxDistance && distance >= minDistance && distance < nearest && !foundBuffer[i].willBeDestroy)
                    {
                        result = foundBuffer[i];
                        nearest = distance;
                        break;
                    }
                }
            }
            this.ResetFoundBuffer();
            return result;
        }


        /// <summary>
        /// Sends peer every item in cell (x, y) as S2C_ALL_ITEM_INFO on channel 13: a type byte, a
        /// 32-bit count and one record per item. Nothing is sent when the query finds no units, and
        /// the count excludes null entries and the sentinel.
        /// </summary>
        public void ItemGridAllNetWrite(int x, int y, NetConnection peer)
        {
            int count = room.grid.FastFindUnitByRect(x, y, foundBuffer);
            if (count <= 0)
            {
                return;
            }
            int itemCount = 0;
            // Reuses the shared itemData buffer by clearing its storage, length and position, so
            // the message holds only this cell's records.
            itemData.Data = null;
            itemData.LengthBits = 0;
            itemData.Position = 0L;
            for (int i = 0; i < count; i++)
            {
                if (foundBuffer[i] != null && foundBuffer[i] != this.reservedItem)
                {
                    itemCount++;
                    itemData.Write(foundBuffer[i].uid);
                    itemData.Write(Convert.ToUInt32(x + y * Grid.NUM_CELLS));
                    itemData.Write((byte)foundBuffer[i].itemType);
                    itemData.Write(foundBuffer[i].position.X);
                    itemData.Write(foundBuffer[i].position.Y);
                    itemData.Write(Convert.ToUInt32(foundBuffer[i].value), 11);
                }
            }
            this.ResetFoundBuffer();
            NetOutgoingMessage message = room._server.NetServer.CreateMessage();
            message.Write((byte)MessageType.S2C_ALL_ITEM_INFO);
            message.Write(itemCount);
            message.Write(itemData);
            room._server.NetServer.SendMessage(message, peer, NetDeliveryMethod.ReliableOrdered, 13);
        }

        /// <summary>
        /// Shared result buffer for FastFindUnitByRect with 256 entries, cleared after each query.
        /// </summary>
        private Item[] foundBuffer = new Item[256];
        private NetBuffer itemData = new NetBuffer();
        /// <summary>
        /// Pending removals and additions for the current pass; UpdateItem clears both after
        /// ItemEventHandle.
        /// </summary>
        private List<Item> removeItems = new List<Item>();
        private List<Item> addNewItems = new List<Item>();


        /// <summary>
        /// Linear scan of the general slots only. Returns the lowest free index, or -1 when all
        /// MaxItemCount slots are taken; reserved slots count as taken.
        /// </summary>
        private int FindEmptySlot()
        {
            for (uint i = 0; i < this.MaxItemCount; i++)
            {
                if (this.itemArray[i] == null)
                {
                    return (int)i;
                }
            }
            return -1;
        }



        /// <summary>
        /// Rotates point counter-clockwise by radians about the origin; for example, UnitX rotated
        /// by 90 degrees gives about (0, 1).
        /// </summary>
        public static FVector2 RotateVector2(FVector2 point, float radians)
        {
            float cos = (float)Math.Cos(radians);
            float sin = (float)Math.Sin(radians);
            return new FVector2(point.X * cos - point.Y * sin, point.X * sin + point.Y * cos);
        }


        /// <summary>
        /// Per-player tracking record, updated in place by ItemEventHandle.
        /// </summary>
        public class ItemEventData
        {
            public Tank player;
            public int lastGridID;
        }
    }
}
