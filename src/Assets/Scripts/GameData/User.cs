/*
 * Holds one player's whole saved state as a serializable set of sub-objects (profile, inventory,
 * shop, stage progress, events, history, tutorial, options, plugin info), each exposed through a
 * plain get/set property. CreateFirst seeds a brand-new player from TableManager data, so the
 * tables must already be loaded before it runs. CreateBySaveData runs on restored data: it turns a
 * positive stage marker into stars, then saves, and does this at most once.
 */
using UnityEngine;
using System;

[Serializable]
public class User
{
    /// <summary>
    /// User Data
    /// </summary>
    string m_UniqueId = string.Empty;
    UserInfo m_UserInfo = new UserInfo();
    ItemInventory m_Inventory = new ItemInventory();
    StagePlay m_StagePlay = new StagePlay();
    Shop m_Shop = new Shop();
    EventDaily m_EventDaily = new EventDaily();
    EventPin100 m_EventPin100 = new EventPin100();
    EventRoulette m_EventRoulette = new EventRoulette();
    EventHotDeal m_EventHotDeal = new EventHotDeal();
    EventDaySale m_EventDaySale = new EventDaySale();
    EventDayMulti m_EventDayMulti = new EventDayMulti();
    History m_History = new History();
    Tutorial m_Tutorial = new Tutorial();
    Option m_Option = new Option();
    PluginInfo m_PluginInfo = new PluginInfo();

    public string uniqueId
    {
        get { return m_UniqueId; }
        set { m_UniqueId = value; }
    }
    public UserInfo info
    {
        get { return m_UserInfo; }
        set { m_UserInfo = value; }
    }

    // 아이템 관련
    public ItemInventory inventory
    {
        get { return m_Inventory; }
        set { m_Inventory = value; }
    }
    public Shop shop
    {
        get { return m_Shop;  }
        set { m_Shop = value; }
    }

    // Tutorial && Option
    public Tutorial tutorial
    {
        get { return m_Tutorial; }
        set { m_Tutorial = value; }
    }
    public Option option
    {
        get { return m_Option; }
        set { m_Option = value; }
    }

    // 멀티 관련
    public History history
    {
        get { return m_History; }
        set { m_History = value; }
    }
    public EventDaily eventDaily
    {
        get { return m_EventDaily; }
        set { m_EventDaily = value; }
    }
    public EventPin100 eventPin100
    {
        get { return m_EventPin100; }
        set { m_EventPin100 = value; }
    }
    public EventRoulette eventRoulette
    {
        get { return m_EventRoulette; }
        set { m_EventRoulette = value; }
    }
    public EventHotDeal eventHotDeal
    {
        get { return m_EventHotDeal; }
        set { m_EventHotDeal = value; }
    }
    public EventDaySale eventDaySale
    {
        get { return m_EventDaySale; }
        set { m_EventDaySale = value; }
    }
    public EventDayMulti eventDayMulti
    {
        get { return m_EventDayMulti; }
        set { m_EventDayMulti = value; }
    }
    
    // 스테이지 관련
    public StagePlay stagePlay
    {
        get { return m_StagePlay; }
        set { m_StagePlay = value; }
    }
    public PluginInfo pluginInfo
    {
        get { return m_PluginInfo; }
        set { m_PluginInfo = value; }
    }

    public void CreateFirst()
    {
        // The starting gold and play points come from the Common table, and GetCommon returns 0
        // for an id missing there, so a missing row starts the player with none.
        uniqueId = SystemInfo.deviceUniqueIdentifier;
        info.UserName = UtilGen.Name();
        info.Gold = (long)SingletonMonoBehaviour<TableManager>.Instance.GetCommon(CommonId.CreateUserGold);
        info.Level = 1;
        info.Country = "world";

        stagePlay.playPoint = (int)SingletonMonoBehaviour<TableManager>.Instance.GetCommon(CommonId.CreateStagePlayPoint);

        // One slot is opened for each of the four equipment types before any item is added or
        // equipped below.
        inventory.AddSlot(ItemType.Ball);
        inventory.AddSlot(ItemType.Shoes);
        inventory.AddSlot(ItemType.Glove);
        inventory.AddSlot(ItemType.Lane);

        // Every item row whose Default is 0 is granted with its Piece count and equipped at once.
        var items = TableManager.Instance.GetItems();
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].Default == 0)
            {
                inventory.AddItem(items[i].Id, items[i].Piece);
                inventory.EquipItem(items[i].Id);
            }
        }

        // Every owned complete item is flagged as a fresh notice for both the equip and lobby
        // screens.
        var completes = inventory.GetOwnCompleteAll();
        for (int i = 0; i < completes.Count; i++)
        {
            completes[i].isNoticeEquip = true;
            completes[i].isNoticeLobby = true;
        }

        // Only Box and GoldProduct shop rows create entries, and only when their Link_Id is found
        // in the matching table; rows of other types or with unmatched links are skipped.
        var shops = SingletonMonoBehaviour<TableManager>.Instance.GetShops();
        for (int i = 0; i < shops.Count; i++)
        {
            if(shops[i].Type == ItemType.Box)
            {
                var boxTable = TableManager.Instance.GetItemBox(shops[i].Link_Id);
                if(boxTable != null)
                {
                    ItemBox box = new ItemBox();
                    box.Id = shops[i].Link_Id;
                    shop.Boxes.Add(box);
                }
            }
            else if(shops[i].Type == ItemType.GoldProduct)
            {
                var productTable = TableManager.Instance.GetGoldProduct(shops[i].Link_Id);
                if(productTable != null)
                {
                    GoldProduct product = new GoldProduct();
                    product.id = shops[i].Link_Id;
                    shop.GoldProducts.Add(product);
                }
            }
        }

        // Starting history uses local time for the first start, and the multi average score begins
        // at 40.
        m_History.appFirstStartTime = DateTime.Now;
        m_History.multi.averageScore = 40;
    }
    public void CreateBySaveData()
    {
        // A positive playStage becomes one star for each earlier stage; e.g. playStage 4 gives
        // stages 1, 2 and 3 one star each and stage 4 none, while playStage 1 adds nothing.
        if (stagePlay.playStage > 0)
        {
            for (int i = 0; i < stagePlay.playStage - 1; i++)
            {
                stagePlay.AddStar(i + 1, 1);
            }

            // Setting -1 keeps the check above from firing again, and the save writes the
            // converted state out right away.
            stagePlay.playStage = -1;

            AppManager.Instance.SaveLocalData(null);
        }
    }
}
