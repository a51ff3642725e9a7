/*
 * Shows an in-app package offer. ShowView reads "package_id" from InMessage, loads the
 * PackageTable, fetches the store title and price from InAppManager by the package's store id, and
 * fills one UI slot per package item with its icon and count. Create stores the OK and Cancel
 * callbacks. Each click runs its callback at most once and then removes the view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIShopPackage : UIView
{
    public Text salePercent;
    public Text title;
    public Text price;

    [Serializable]
    public class Item
    {
        public Text desc;
        public Image icon;
    }

    public List<Item> items;

    private System.Action OnOk;
    private System.Action OnCancel;

    private PackageTable m_PackageTable;

    public override void ShowView()
    {
        gameObject.SetActive(true);

        int packageId = 0;

        if (InMessage.ContainsKey("package_id"))
        {
            packageId = (int)InMessage["package_id"];

            m_PackageTable = SingletonMonoBehaviour<TableManager>.Instance.GetPackage(packageId);
            title.text = SingletonMonoBehaviour<InAppManager>.Instance.GetTitle(m_PackageTable.GetStoreId());
            price.text = SingletonMonoBehaviour<InAppManager>.Instance.GetPrice(m_PackageTable.GetStoreId());
            // The sale fraction becomes a floored percent; 0.456 gives 45.6, which floors to
            // "45%".
            salePercent.text = Mathf.FloorToInt(m_PackageTable.sale * 100.0f) + "%";

            List<PackageTable.Item> packageItems = m_PackageTable.GetItems();
            // Slots are filled by index, so items must have at least as many entries as the
            // package. Extra slots keep whatever they showed before.
            for (int i = 0; i < packageItems.Count; ++i)
            {
                Item ui = items[i];

                if (packageItems[i].receiveType == ItemType.Gold)
                {
                    ui.icon.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("Icon_Goldl_03");
                    ui.desc.text = UtilLocal.Get(6) + "\nx" + packageItems[i].count;
                }
                else if (packageItems[i].receiveType == ItemType.Item)
                {
                    ItemTable itemTable = SingletonMonoBehaviour<TableManager>.Instance.GetItem(packageItems[i].link_Id);

                    // An item id with no table entry leaves that slot's icon and text unchanged.
                    if (itemTable != null)
                    {
                        ui.icon.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(itemTable.IconName);
                        ui.desc.text = UtilLocal.Get(itemTable.ItemName) + "\nx" + packageItems[i].count;
                    }
                }
            }
        }
    }

    public override void HideView()
    {
        gameObject.SetActive(false);
    }

    public void Create(System.Action ok, System.Action cancel)
    {
        OnOk = ok;
        OnCancel = cancel;
    }

    public void OnOkClick()
    {
        if (OnOk != null)
        {
            OnOk();
            // The callback is cleared after it runs, so a second click only removes the view
            // again.
            OnOk = null;
        }

        SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(this);
    }

    public void OnCancelClick()
    {
        if (OnCancel != null)
        {
            OnCancel();
            OnCancel = null;
        }

        SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(this);
    }
}
