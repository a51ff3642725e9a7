/*
 * Describes one purchasable package with up to four typed rewards, a price type, store ids and a
 * sale value. GetItems turns the numbered fields into a list of Item objects. Slots 3 and 4 carry
 * a linked id; slots 1 and 2 do not.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class PackageTable
{
    public int id
    {
        get;
        set;
    }

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public ItemType type1
    {
        get;
        set;
    }

    public int count1
    {
        get;
        set;
    }

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public ItemType type2
    {
        get;
        set;
    }

    public int count2
    {
        get;
        set;
    }

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public ItemType type3
    {
        get;
        set;
    }

    public int link_id3
    {
        get;
        set;
    }

    public int count3
    {
        get;
        set;
    }

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public ItemType type4
    {
        get;
        set;
    }

    public int link_Id4
    {
        get;
        set;
    }

    public int count4
    {
        get;
        set;
    }

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public PriceType priceType
    {
        get;
        set;
    }

    public string google_Id
    {
        get;
        set;
    }

    public string apple_Id
    {
        get;
        set;
    }

    public float sale
    {
        get;
        set;
    }

    /// <summary>
    /// Builds a new list on each call, in the order slot 2, 3, 4, then 1, so index 0 is type2, not
    /// type1. Slots 1 and 2 have no link field, so they get -1 as link_Id. Empty slots are not
    /// filtered out.
    /// </summary>
    public List<Item> GetItems()
    {
        return new List<Item>() { new Item(type2, -1, count2), new Item(type3, link_id3, count3), new Item(type4, link_Id4, count4), new Item(type1, -1, count1) };
    }

    /// <summary>
    /// Returns google_Id. This method does not use apple_Id.
    /// </summary>
    public string GetStoreId()
    {
        return google_Id;
    }

    /// <summary>
    /// Mutable holder for one reward slot. link_Id is -1 when it comes from slot 1 or 2.
    /// </summary>
    public class Item
    {
        public ItemType receiveType;
        public int link_Id;
        public int count;

        public Item(ItemType receiveType, int link_Id, int count)
        {
            this.receiveType = receiveType;
            this.link_Id = link_Id;
            this.count = count;
        }
    }
}
