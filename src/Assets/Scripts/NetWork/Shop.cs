/*
 * Rolls the contents of item boxes against a player's inventory, and looks up the boxes and gold
 * products the shop holds. OpenBox copies the player's non-box items into OwnItem records and
 * draws against that copy, so repeated draws in one call see pieces already won without touching
 * the real inventory. Each draw picks either a piece of an owned, unfinished item or an item the
 * player lacks, with the odds set by the box table's getMyItem and getNoItem weights. The result
 * is a list of PickItem records, where a piece of an already finished item is turned into gold.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Shop
{
    private List<ItemBox> m_ItemBoxes = new List<ItemBox>();
    private List<GoldProduct> m_GoldProducts = new List<GoldProduct>();

    public Shop()
    {
    }

    public List<ItemBox> Boxes
    {
        get
        {
            return m_ItemBoxes;
        }

        set
        {
            m_ItemBoxes = value;
        }
    }

    public List<GoldProduct> GoldProducts
    {
        get
        {
            return m_GoldProducts;
        }

        set
        {
            m_GoldProducts = value;
        }
    }

    /// <summary>
    /// Linear search that returns the first box with a matching Id, or null when none matches;
    /// OpenBox and OpenBoxInOwn both use it.
    /// </summary>
    public ItemBox GetBox(int id)
    {
        for (int i = 0; i < m_ItemBoxes.Count; ++i)
        {
            if (m_ItemBoxes[i].Id == id)
            {
                return m_ItemBoxes[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Counts only boxes priced by PriceType.RealTime whose timer has run out (zero or negative
    /// time left); boxes with other price types are never counted.
    /// </summary>
    public int GetOpenBoxCount()
    {
        int openCount = 0;
        for (int i = 0; i < m_ItemBoxes.Count; ++i)
        {
            if (m_ItemBoxes[i].BoxTable.priceType == PriceType.RealTime)
            {
                if (m_ItemBoxes[i].GetTimeLeft().TotalSeconds <= 0)
                {
                    openCount += 1;
                }
            }
        }

        return openCount;
    }

    public GoldProduct GetGoldProduct(int id)
    {
        for (int i = 0; i < m_GoldProducts.Count; ++i)
        {
            if (m_GoldProducts[i].id == id)
            {
                return m_GoldProducts[i];
            }
        }

        return null;
    }

    public List<GoldProduct> GetGoldProducts()
    {
        return m_GoldProducts;
    }

    /// <summary>
    /// Only the first gold product decides the result, so list order matters; a null or empty list
    /// reports false.
    /// </summary>
    public bool IsOpenFreeGold()
    {
        if (m_GoldProducts == null)
        {
            return false;
        }

        if (m_GoldProducts.Count == 0)
        {
            return false;
        }

        return m_GoldProducts[0].IsOpen();
    }

    /// <summary>
    /// Working copy of one owned item during OpenBox: its table row and the piece count as it
    /// changes across the draws of one call.
    /// </summary>
    public class OwnItem
    {
        public ItemTable table;
        public int curPiece;
    }

    /// <summary>
    /// Returns at most one pick: a single piece of the first item from the inventory's
    /// GetItemsUnCompleteAll list. The box id only checks that the box exists, and the inventory
    /// itself is not changed here.
    /// </summary>
    public List<PickItem> OpenBoxInOwn(int id, User user)
    {
        List<PickItem> results = new List<PickItem>();
        ItemBox box = GetBox(id);

        if (box == null)
        {
            return results;
        }

        List<Item> items = user.inventory.GetItemsUnCompleteAll();
        
        if(items.Count > 0)
        {
            PickItem pick = new PickItem();
            pick.itemType = ItemType.Item;
            pick.id = items[0].Id;
            pick.receiveCount = 1;
            pick.oldCount = items[0].Piece;
            pick.quality = items[0].ItemTable.Quality;
            pick.table = items[0].ItemTable;
            results.Add(pick);
        }

        return results;
    }

    /// <summary>
    /// Draws total pieces from box id and returns one PickItem per draw; an unknown box id returns
    /// an empty list.
    /// </summary>
    public List<PickItem> OpenBox(int id, User user, int total)
    {
        List<PickItem> results = new List<PickItem>();
        List<OwnItem> ownItems = new List<OwnItem>();

        // Items whose table marks them as boxes are left out, so boxes are never counted as owned
        // items.
        for (int i = 0; i < user.inventory.Items.Count; ++i)
        {
            if (user.inventory.Items[i].ItemTable.IsBox == YesOrNo.No)
            {
                OwnItem ownItem = new OwnItem();
                ownItem.table = user.inventory.Items[i].ItemTable;
                ownItem.curPiece = user.inventory.Items[i].Piece;
                ownItems.Add(ownItem);
            }
        }

        ItemBox box = GetBox(id);
        if (box != null)
        {
            float normal = box.BoxTable.normal;
            float rare = box.BoxTable.rare;
            float epic = box.BoxTable.epic;
            float legend = box.BoxTable.legend;
            // A quality with a positive weight is allowed in the draw; the size of the weight is
            // not used here beyond that check.
            List<ItemQuality> qualities = new List<ItemQuality>();
            if (normal > 0)
            {
                qualities.Add(ItemQuality.Normal);
            }

            if (rare > 0)
            {
                qualities.Add(ItemQuality.Rare);
            }

            if (epic > 0)
            {
                qualities.Add(ItemQuality.Epic);
            }

            if (legend > 0)
            {
                qualities.Add(ItemQuality.Legend);
            }

            // The remain list is rebuilt on every draw, because earlier draws in this loop may
            // have completed an item or added a new one to ownItems.
            for (int i = 0; i < total; ++i)
            {
                //갖고 있으며 완성하지 못한 아이템을 찾는다
                List<OwnItem> remain = new List<OwnItem>();
                foreach (OwnItem own in ownItems)
                {
                    foreach (ItemQuality quality in qualities)
                    {
                        // Each item is added at most once, since its single quality can match only
                        // one entry of the distinct qualities list.
                        if (own.curPiece < own.table.Piece)
                        {
                            if (own.table.Quality == quality)
                            {
                                remain.Add(own);
                            }
                        }
                    }
                }

                // For example, getMyItem 70 and getNoItem 30 give a roll in the range 0 to 100, so
                // about 70 percent of rolls land in the owned-item branch below.
                float prob = UnityEngine.Random.Range(0.0f, box.BoxTable.getMyItem + box.BoxTable.getNoItem);
                ItemTable pick = null;

                if (prob <= box.BoxTable.getMyItem)
                {
                    if (remain.Count > 0)
                    {
                        int rand = UnityEngine.Random.Range(0, remain.Count);
                        pick = remain[rand].table;
                    }
                    else
                    {
                        // With no unfinished owned item left, this falls back to an unowned item
                        // of the allowed qualities, and then to any item of those qualities.
                        List<ItemTable> items = SingletonMonoBehaviour<TableManager>.Instance.GetItemsInBox(qualities);
                        List<ItemTable> itemNotOwns = new List<ItemTable>();
                        //갖고 있지 않은 아이템을 찾는다
                        foreach (ItemTable item in items)
                        {
                            bool isOwned = false;
                            foreach (OwnItem own in ownItems)
                            {
                                if (own.table.Id == item.Id)
                                {
                                    isOwned = true;
                                }
                            }

                            if (isOwned == false)
                            {
                                itemNotOwns.Add(item);
                            }
                        }

                        if (itemNotOwns.Count > 0)
                        {
                            int rand = UnityEngine.Random.Range(0, itemNotOwns.Count);
                            pick = itemNotOwns[rand];
                        }
                        else
                        {
                            int rand = UnityEngine.Random.Range(0, items.Count);
                            pick = items[rand];
                        }
                    }
                }
                else
                {
                    List<ItemTable> items = SingletonMonoBehaviour<TableManager>.Instance.GetItemsInBox(qualities);
                    List<ItemTable> itemNotOwns = new List<ItemTable>();
                    //갖고 있지 않은 아이템을 찾는다
                    foreach (ItemTable item in items)
                    {
                        bool isOwned = false;
                        foreach (OwnItem own in ownItems)
                        {
                            if (own.table.Id == item.Id)
                            {
                                isOwned = true;
                            }
                        }

                        if (isOwned == false)
                        {
                            itemNotOwns.Add(item);
                        }
                    }

                    // In this branch an unowned item comes first, then an unfinished owned one,
                    // then any item of the allowed qualities.
                    if (itemNotOwns.Count > 0)
                    {
                        int rand = UnityEngine.Random.Range(0, itemNotOwns.Count);
                        pick = itemNotOwns[rand];
                    }
                    else if (remain.Count > 0)
                    {
                        int rand = UnityEngine.Random.Range(0, remain.Count);
                        pick = remain[rand].table;
                    }
                    else
                    {
                        int rand = UnityEngine.Random.Range(0, items.Count);
                        pick = items[rand];
                    }
                }

                PickItem pickItem = new PickItem();
                pickItem.itemType = ItemType.Item;
                pickItem.id = pick.Id;
                pickItem.table = pick;
                pickItem.receiveCount = 1;
                pickItem.quality = pick.Quality;
                // The PickItem is added before the checks below; it is a reference, so the changes
                // below still show up in results.
                results.Add(pickItem);

                OwnItem ownedPick = ownItems.Find(x => { return x.table.Id == pick.Id; });
                if (ownedPick != null)
                {
                    // A piece of an item already at its full piece count pays the item's Price in
                    // gold instead. For example, Piece 10 with curPiece 10 gives a Gold pick with
                    // receiveCount equal to Price.
                    if (ownedPick.curPiece == ownedPick.table.Piece)
                    {
                        //골드로 돌려준다.
                        pickItem.itemType = ItemType.Gold;
                        pickItem.receiveCount = ownedPick.table.Price;
                        pickItem.quality = ItemQuality.Normal;
                    }
                    else
                    {
                        // oldCount records the count before this piece, and curPiece is raised so
                        // that later draws in this call see the new total.
                        pickItem.oldCount = ownedPick.curPiece;
                        ownedPick.curPiece += 1;
                    }
                }
                else
                {
                    // A newly drawn item joins ownItems with one piece, so later draws in the same
                    // call treat it as owned.
                    OwnItem newItem = new OwnItem();
                    newItem.table = pick;
                    newItem.curPiece = 1;
                    ownItems.Add(newItem);
                    pickItem.oldCount = 0;
                }
            }
        }

        return results;
    }

    /// <summary>
    /// One drawn result: the item, its quality, the count held before the draw, and how many pieces
    /// or how much gold was received.
    /// </summary>
    public class PickItem
    {
        public ItemType itemType;
        public ItemQuality quality;
        public ItemTable table;
        public int id;
        public int oldCount;
        public int receiveCount;
    }
}
