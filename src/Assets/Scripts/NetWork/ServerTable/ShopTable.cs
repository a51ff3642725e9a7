/*
 * Shop entry linking an id to an item type and a Link_Id.
 */
using Newtonsoft.Json;
using System;

/// <summary>
/// 상점 
/// </summary>
public class ShopTable: object
{
	public int Id
    {
        get;
        set;
    }

    public ItemType Type
    {
        get;
        set;
    }

    public int Link_Id
    {
        get;
        set;
    }
}
