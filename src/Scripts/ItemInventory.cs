/*
 * Keeps the player's owned items, each with a collected piece count, plus one equip slot per item
 * type, and reads static item data through the TableManager singleton on every access. An item
 * counts as complete when its Piece equals its table entry's Piece; AddItem keeps the count from
 * going above that cap. The query methods filter owned items or the full item table by ownership,
 * completeness, quality, type and the box flag, and some sort the result with the private
 * comparers. Equipping needs a slot created earlier by AddSlot for the item's type and a complete
 * item. The stat totals add up the table values of whatever each slot currently holds.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

public class ItemInventory
{
    /// <summary>
    /// One slot per ItemType; ItemId stays -1 until EquipItem stores a complete item's id in it.
    /// </summary>
    public class ItemSlot
    {
        ItemType m_Type;
        int m_ItemId = -1;

        /// <summary>
        /// Writes the enum to JSON as its name rather than its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public ItemType Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public int ItemId
        {
            get { return m_ItemId; }
            set { m_ItemId = value; }
        }

        /// <summary>
        /// Looked up from the table on every read and left out of JSON, so only ItemId is saved.
        /// </summary>
        [JsonIgnore]
        public ItemTable ItemTable
        {
            get { return SingletonMonoBehaviour<TableManager>.Instance.GetItem(m_ItemId); }
        }
    }

    List<Item> m_Items = new List<Item>();
    List<ItemSlot> m_ItemSlots = new List<ItemSlot>();

    public ItemInventory()
    {
    }

    public List<ItemSlot> ItemSlots
    {
        get { return m_ItemSlots; }
        set { m_ItemSlots = value; }
    }

    public List<Item> Items
    {
        get { return m_Items; }
        set { m_Items = value; }
    }

    /// <summary>
    /// Returns true as soon as an owned non-box item of this quality is below its piece cap; if all
    /// are full, it compares how many were found with how many GetItemsInBox returns. Example: 3
    /// full owned items against 5 table entries gives true, while 5 against 5 gives false.
    /// </summary>
    public bool IsExistCollectItem(ItemQuality quality)
    {
        // 내가 가진 아이템 보유수량 찾기
        List<Item> ownItems = new List<Item>();
        for (int i = 0; i < m_Items.Count; i++)
        {
            if (m_Items[i].ItemTable.Quality == quality && m_Items[i].ItemTable.IsBox == YesOrNo.No)
            {
                ownItems.Add(m_Items[i]);
                if (m_Items[i].Piece < m_Items[i].ItemTable.Piece)
                {
                    return true;
                }
            }
        }

        List<ItemTable> items = SingletonMonoBehaviour<TableManager>.Instance.GetItemsInBox(quality);

        if(ownItems.Count < items.Count)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Keeps owned items whose table type matches, then sorts them with CompareDescending so the
    /// most complete items come first.
    /// </summary>
    public List<Item> GetOwnItem(ItemType slotType)
    {
        List<Item> items = new List<Item>();
        for (int i = 0; i < m_Items.Count; i++)
        {
            bool isFind = false;

            if (!isFind && m_Items[i].ItemTable.Type == slotType)
            {
                isFind = true;
            }

            if (isFind)
            {
                items.Add(m_Items[i]);
            }
        }

        items.Sort(CompareDescending);

        return items;
    }

    /// <summary>
    /// Requires exact equality with the table's Piece; AddItem's cap keeps counts from going above
    /// it.
    /// </summary>
    public List<Item> GetOwnCompleteAll()
    {
        List<Item> items = new List<Item>();
        for (int i = 0; i < m_Items.Count; i++)
        {
            if (m_Items[i].Piece == m_Items[i].ItemTable.Piece)
            {
                items.Add(m_Items[i]);
            }
        }

        return items;
    }

    /// <summary>
    /// Picks table entries with no matching Item in the inventory whose type is one of the given
    /// types, then sorts by type and then quality. With no types passed, the result is empty.
    /// </summary>
    public List<ItemTable> GetItemsUnOwn(params ItemType[] types)
    {
        List<ItemTable> items = new List<ItemTable>();

        List<ItemTable> allItems = SingletonMonoBehaviour<TableManager>.Instance.GetItems();
        for (int i = 0; i < allItems.Count; i++)
        {
            for (int j = 0; j < types.Length; j++)
            {
                // GetItem is a linear search, so this runs once for every table entry and type
                // pair.
                Item item = GetItem(allItems[i].Id);
                if (item == null && allItems[i].Type == types[j])
                {
                    items.Add(allItems[i]);
                }
            }
        }

        items.Sort(CompareUnOwn);

        return items;
    }

    /// <summary>
    /// Same selection as GetItemsUnOwn but drops box entries and sorts by quality first, then type.
    /// </summary>
    public List<ItemTable> GetItemsUnOwnInBox(params ItemType[] types)
    {
        List<ItemTable> items = new List<ItemTable>();

        List<ItemTable> allItems = SingletonMonoBehaviour<TableManager>.Instance.GetItems();
        for (int i = 0; i < allItems.Count; i++)
        {
            for (int j = 0; j < types.Length; j++)
            {
                Item item = GetItem(allItems[i].Id);
                if(item == null && allItems[i].Type == types[j] && allItems[i].IsBox == YesOrNo.No)
                {
                    items.Add(allItems[i]);
                }
            }
        }

        items.Sort(CompareAscending);

        return items;
    }

    /// <summary>
    /// Collects table entries of this quality that are either not owned, or owned but below their
    /// piece cap, leaving out box entries and any id found in exceptItems. The result is not sorted
    /// and keeps the table's order.
    /// </summary>
    public List<ItemTable> GetItemsUnOwnAndUnCompleteInBox(ItemQuality quality, List<ItemTable> exceptItems)
    {
        List<ItemTable> unOwnedItems = new List<ItemTable>();

        List<ItemTable> allItems = SingletonMonoBehaviour<TableManager>.Instance.GetItems();
        for (int i = 0; i < allItems.Count; i++)
        {
            bool isExist = false;
            // Items are excluded by Id, so a different ItemTable instance with the same Id still
            // counts.
            for (int j = 0; j < exceptItems.Count; j++)
            {
                if (allItems[i].Id == exceptItems[j].Id)
                {
                    isExist = true;
                    break;
                }
            }

            if (!isExist)
            {
                Item item = GetItem(allItems[i].Id);
                if (item == null)
                {
                    if(allItems[i].Quality == quality && allItems[i].IsBox == YesOrNo.No)
                    {
                        unOwnedItems.Add(allItems[i]);
                    }
                }
                else if(item.ItemTable.Quality == quality && item.Piece < item.ItemTable.Piece && item.ItemTable.IsBox == YesOrNo.No)
                {
                    // Adds the owned item's own table reference, which comes from TableManager
                    // just like allItems.
                    unOwnedItems.Add(item.ItemTable);
                }
            }
        }

        return unOwnedItems;
    }

    /// <summary>
    /// Same rule as the quality overload without the quality filter.
    /// </summary>
    public List<ItemTable> GetItemsUnOwnAndUnCompleteInBox(List<ItemTable> exceptItems)
    {
        List<ItemTable> unOwnedItems = new List<ItemTable>();

        List<ItemTable> allItems = SingletonMonoBehaviour<TableManager>.Instance.GetItems();
        for (int i = 0; i < allItems.Count; i++)
        {
            bool isExist = false;
            for (int j = 0; j < exceptItems.Count; j++)
            {
                if (allItems[i].Id == exceptItems[j].Id)
                {
                    isExist = true;
                    break;
                }
            }

            if (!isExist)
            {
                Item item = GetItem(allItems[i].Id);
                if (item == null)
                {
                    if (allItems[i].IsBox == YesOrNo.No)
                    {
                        unOwnedItems.Add(allItems[i]);
                    }
                }
                else if (item.Piece < item.ItemTable.Piece && item.ItemTable.IsBox == YesOrNo.No)
                {
                    unOwnedItems.Add(item.ItemTable);
                }
            }
        }

        return unOwnedItems;
    }

    /// <summary>
    /// Answers whether GetItemsUnOwnAndUnCompleteInBox would return anything when nothing is
    /// excluded, and stops at the first matching entry.
    /// </summary>
    public bool IsItemsUnOwnAndUnCompleteInBox()
    {
        List<ItemTable> unOwnedItems = new List<ItemTable>();

        List<ItemTable> allItems = SingletonMonoBehaviour<TableManager>.Instance.GetItems();
        for (int i = 0; i < allItems.Count; i++)
        {
            Item item = GetItem(allItems[i].Id);
            if (item == null)
            {
                if (allItems[i].IsBox == YesOrNo.No)
                {
                    return true;
                }
            }
            else if (item.Piece < item.ItemTable.Piece && item.ItemTable.IsBox == YesOrNo.No)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Table entries of one quality that are not owned and are not boxes, sorted by quality and
    /// then type.
    /// </summary>
    public List<ItemTable> GetItemsUnOwnInBox(ItemQuality quality)
    {
        List<ItemTable> items = new List<ItemTable>();

        List<ItemTable> allItems = SingletonMonoBehaviour<TableManager>.Instance.GetItems();
        for (int i = 0; i < allItems.Count; i++)
        {
            Item item = GetItem(allItems[i].Id);
            if (item == null && allItems[i].Quality == quality && allItems[i].IsBox == YesOrNo.No)
            {
                items.Add(allItems[i]);
            }
        }

        items.Sort(CompareAscending);

        return items;
    }

    /// <summary>
    /// Owned items of one quality that are not boxes and are still below their piece cap, in
    /// inventory order.
    /// </summary>
    public List<Item> GetItemsUnComplete(ItemQuality quality)
    {
        List<Item> items = new List<Item>();

        for (int i = 0; i < m_Items.Count; i++)
        {
            if (m_Items[i].Piece < m_Items[i].ItemTable.Piece && m_Items[i].ItemTable.Quality == quality && m_Items[i].ItemTable.IsBox == YesOrNo.No)
            {
                items.Add(m_Items[i]);
            }
        }

        return items;
    }

    /// <summary>
    /// Same filter as the single-quality overload, accepting any of the listed qualities.
    /// </summary>
    public List<Item> GetItemsUnComplete(params ItemQuality[] qualities)
    {
        List<Item> items = new List<Item>();

        for (int i = 0; i < m_Items.Count; i++)
        {
            for (int j = 0; j < qualities.Length; j++)
            {
                if (m_Items[i].Piece < m_Items[i].ItemTable.Piece && m_Items[i].ItemTable.Quality == qualities[j] && m_Items[i].ItemTable.IsBox == YesOrNo.No)
                {
                    items.Add(m_Items[i]);
                }
            }
        }

        return items;
    }

    /// <summary>
    /// Every owned non-box item below its piece cap, in inventory order.
    /// </summary>
    public List<Item> GetItemsUnCompleteAll()
    {
        List<Item> items = new List<Item>();

        for (int i = 0; i < m_Items.Count; i++)
        {
            if (m_Items[i].Piece < m_Items[i].ItemTable.Piece && m_Items[i].ItemTable.IsBox == YesOrNo.No)
            {
                items.Add(m_Items[i]);
            }
        }

        return items;
    }

    /// <summary>
    /// Orders by type number first and then quality number, both ascending. Equal type and quality
    /// compare as 0.
    /// </summary>
    int CompareUnOwn(ItemTable x, ItemTable y)
    {
        float xGrade = (int)x.Quality;
        float yGrade = (int)y.Quality;
        int xClass = (int)x.Type;
        int yClass = (int)y.Type;

        if (xClass < yClass)
        {
            return -1;
        }
        else if (xClass > yClass)
        {
            return 1;
        }

        if (xGrade < yGrade)
        {
            return -1;
        }
        else if (xGrade > yGrade)
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Orders by quality number first and then type number, both ascending.
    /// </summary>
    int CompareAscending(ItemTable x, ItemTable y)
    {
        float xGrade = (int)x.Quality;
        float yGrade = (int)y.Quality;
        int xClass = (int)x.Type;
        int yClass = (int)y.Type;

        if (xGrade < yGrade)
        {
            return -1;
        }
        else if (xGrade > yGrade)
        {
            return 1;
        }

        if (xClass < yClass)
        {
            return -1;
        }
        else if (xClass > yClass)
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Orders by completion ratio and then quality, both descending. Example: 3 of 5 pieces (0.6)
    /// sorts before 2 of 4 pieces (0.5), and two items at 1.0 are ordered by higher quality.
    /// </summary>
    int CompareDescending(Item x, Item y)
    {
        float xGrade = (int)x.ItemTable.Quality;
        float yGrade = (int)y.ItemTable.Quality;
        float xCompleted = ((float)x.Piece / (float)x.ItemTable.Piece);
        float yCompleted = ((float)y.Piece / (float)y.ItemTable.Piece);

        if (xCompleted > yCompleted)
        {
            return -1;
        }
        else if (xCompleted < yCompleted)
        {
            return 1;
        }

        if (xGrade > yGrade)
        {
            return -1;
        }
        else if (xGrade < yGrade)
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Ids with no table entry are ignored. An existing item gains the pieces. Otherwise a new Item
    /// is created with the pieces added to its initial count.
    /// </summary>
    public void AddItem(int id, int piece)
    {
        ItemTable itemTable = SingletonMonoBehaviour<TableManager>.Instance.GetItem(id);
        if (itemTable == null)
        {
            return;
        }

        Item item = GetItem(id);
        if (item != null)
        {
            item.Piece += piece;
        }
        else
        {
            item = new Item();
            item.Id = id;
            item.Piece += piece;

            m_Items.Add(item);
        }

        int remainedPiece = 0;
        // Pieces above the table cap are dropped. Example: cap 10, holding 8, adding 5 gives 13,
        // which is stored as 10.
        if (item.Piece > item.ItemTable.Piece)
        {
            remainedPiece = item.Piece - item.ItemTable.Piece;

            item.Piece = item.ItemTable.Piece;
        }
    }

    /// <summary>
    /// True only when the item is owned and has reached its piece cap; merely owning it is not
    /// enough.
    /// </summary>
    public bool IsExist(int id)
    {
        Item item = m_Items.Find(x => x.Id == id);
        if (item != null)
        {
            if (item.Piece >= item.ItemTable.Piece)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first owned item with this id, or null.
    /// </summary>
    public Item GetItem(int id)
    {
        return m_Items.Find(x => x.Id == id);
    }

    /// <summary>
    /// Counts complete items whose isNoticeLobby flag is not set.
    /// </summary>
    public int GetItemCompleteLobbyCount()
    {
        int count = 0;
        for (int i = 0; i < m_Items.Count; i++)
        {
            if (m_Items[i].Piece == m_Items[i].ItemTable.Piece && !m_Items[i].isNoticeLobby)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Counts complete items of one type whose isNoticeEquip flag is not set.
    /// </summary>
    public int GetItemCompleteCount(ItemType type)
    {
        int count = 0;
        for (int i = 0; i < m_Items.Count; i++)
        {
            if (m_Items[i].ItemTable.Type == type && m_Items[i].Piece == m_Items[i].ItemTable.Piece && !m_Items[i].isNoticeEquip)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Returns the id of the first owned item of the type, whatever its piece count, or -1 if none
    /// is owned.
    /// </summary>
    public int GetItem(ItemType type)
    {
        Item item = m_Items.Find(x => x.ItemTable.Type == type);
        if (item == null)
        {
            return -1;
        }

        return item.Id;
    }

    /// <summary>
    /// Allows one slot per type; a repeated type only logs a message and leaves the existing slot
    /// unchanged.
    /// </summary>
    public void AddSlot(ItemType type)
    {
        ItemSlot itemSlot = m_ItemSlots.Find(x => x.Type == type);
        if (itemSlot != null)
        {
            UnityEngine.Debug.Log("warning already exist itemSlot: " + type.ToString());
            return;
        }

        itemSlot = new ItemSlot();
        itemSlot.Type = type;

        m_ItemSlots.Add(itemSlot);
    }

    public ItemSlot GetSlot(ItemType type)
    {
        return m_ItemSlots.Find(x => x.Type == type);
    }

    /// <summary>
    /// Checks whether any slot holds this id.
    /// </summary>
    public bool IsEquip(int itemId)
    {
        for (int i = 0; i < m_ItemSlots.Count; i++)
        {
            if (m_ItemSlots[i].ItemId == itemId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Requires an owned item whose piece count exactly equals the table cap.
    /// </summary>
    public bool IsCanEquip(int itemId)
    {
        Item item = GetItem(itemId);
        if(item == null)
        {
            return false;
        }

        if(item.Piece == item.ItemTable.Piece)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Succeeds only for a complete owned item that has a table entry and a slot for its type. It
    /// replaces whatever the slot held before; on any failed check it returns false and changes
    /// nothing.
    /// </summary>
    public bool EquipItem(int itemId)
    {
        if (!IsExist(itemId))
        {
            return false;
        }

        ItemTable item = SingletonMonoBehaviour<TableManager>.Instance.GetItem(itemId);
        if (item == null)
        {
            return false;
        }

        ItemSlot itemSlot = GetSlot(item.Type);
        if (itemSlot == null)
        {
            return false;
        }

        itemSlot.ItemId = itemId;

        return true;
    }

    /// <summary>
    /// Sums GoldUp over slots whose ItemId resolves to a table entry, so unresolved slots add
    /// nothing.
    /// </summary>
    public float GetGoldUp()
    {
        float up = 0.0f;
        for (int i = 0; i < m_ItemSlots.Count; i++)
        {
            if (m_ItemSlots[i].ItemTable != null)
            {
                up += m_ItemSlots[i].ItemTable.GoldUp;
            }
        }

        return up;
    }

    /// <summary>
    /// Same sum over slots, using Power.
    /// </summary>
    public int GetPower()
    {
        int power = 0;
        for (int i = 0; i < m_ItemSlots.Count; i++)
        {
            if (m_ItemSlots[i].ItemTable != null)
            {
                power += m_ItemSlots[i].ItemTable.Power;
            }
        }

        return power;
    }

    /// <summary>
    /// Same sum over slots, using Spin.
    /// </summary>
    public int GetSpin()
    {
        int spin = 0;
        for (int i = 0; i < m_ItemSlots.Count; i++)
        {
            if (m_ItemSlots[i].ItemTable != null)
            {
                spin += m_ItemSlots[i].ItemTable.Spin;
            }
        }

        return spin;
    }
}
