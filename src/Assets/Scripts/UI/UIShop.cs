/*
 * Drives the shop screen. It binds the user's shop boxes and gold products to prefab slots, fills
 * in titles, prices and package ownership when shown, and sends clicks to box opening, timed or
 * ad-rewarded gold, or in-app purchases. InitView wires the buttons. ShowView fills in the text
 * and is run again after each successful purchase to refresh it. Update polls the first box and
 * the first gold slot every frame to switch between their countdown and open states. Every grant
 * changes AppManager.Instance.User and is then saved with SaveLocalData.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class UIShop : UIView
{
	/// <summary>
	/// Widgets for one box slot, assigned in the inspector; InitView fills in itemBox from the shop
	/// data at the same index.
	/// </summary>
	[Serializable]
	public class Box
	{
		public ItemBox itemBox;
		public Button button;
		public Image boxIcon;
		public Text boxName;
		public Animator boxAnim;
		public GameObject remainTimeRoot;
		public Text remainTime;
		public Text open;
		public GameObject adsRoot;
		public Text goldValue;
	}

	/// <summary>
	/// Widgets for one gold slot; InitView fills in goldProduct from the shop's gold product at the
	/// same index.
	/// </summary>
	[Serializable]
	public class GoldListItem
	{
		public GoldProduct goldProduct;
		public Button button;
		public Text title;
		public Text price;
		public Text receive;
		public GameObject leftTimeRoot;
		public Text leftTime;
		public GameObject open;
		public GameObject adsRoot;
		public GameObject noAdsRoot;
	}

	/// <summary>
	/// Slots are matched to shop data by index, so these lists need at least as many entries as
	/// shop.Boxes and GetGoldProducts(). Update and the gold timer checks look only at element 0.
	/// </summary>
	public List<Box> boxes;
	public List<GoldListItem> goldItems;
	public UIShopHotDeal hotDeal;
	public UIEventDaySale daySale;
	public GameObject packageRoot;
	public GameObject noAdsRoot;
	public Text noAdsTitle;
	public Text noAdsPrice;
	public GameObject startPackageRoot;
	public Text startPackageTitle;
	public Text startPackagePrice;

	/// <summary>
	/// Cycles 0, 1, 2, 3 across Gold-price gold clicks. When it is 0, the payout is drawn from the
	/// top 200 of the range.
	/// </summary>
	private int m_GetGoldCount;
	public ScrollRectEnsureVisible ensureVisible;
	public GameObject restoreBtn;

	public override void InitView()
	{
		Shop shop = AppManager.Instance.User.shop;

		for (int i = 0; i < shop.Boxes.Count; i++)
		{
			// Copied into a per-iteration local so that each lambda captures its own id instead of
			// the shared loop variable.
			int boxId = shop.Boxes[i].Id;
			boxes[i].itemBox = shop.Boxes[i];
			boxes[i].boxIcon.sprite = ResourceManager.Instance.GetSprite(shop.Boxes[i].BoxTable.iconName);
			boxes[i].boxName.text = UtilLocal.Get(shop.Boxes[i].BoxTable.boxName);

			if (boxes[i].itemBox.BoxTable.priceType == PriceType.Gold)
			{
				boxes[i].goldValue.text = UtilString.GetComma(boxes[i].itemBox.BoxTable.count);
			}

			// Clearing the listeners first stops repeated InitView calls from stacking duplicate
			// handlers on the same button.
			boxes[i].button.onClick.RemoveAllListeners();
			boxes[i].button.onClick.AddListener(() => { OnBoxClick(boxId); });
		}

		List<GoldProduct> goldProducts = shop.GetGoldProducts();
		for (int i = 0; i < goldProducts.Count; i++)
		{
			int n = goldProducts[i].id;
			goldItems[i].goldProduct = goldProducts[i];
			goldItems[i].button.onClick.RemoveAllListeners();
			goldItems[i].button.onClick.AddListener(() => { OnGoldClick(n); });
		}
	}

	public override void ShowView()
	{
		gameObject.SetActive(true);
		UIViewManager.Instance.Top.gameObject.SetActive(true);
		TutorialManager.Instance.CheckOpenBox();

		Shop shop = AppManager.Instance.User.shop;
		List<GoldProduct> goldProducts = shop.GetGoldProducts();
		for (int i = 0; i < goldProducts.Count; i++)
		{
			// Gold-price products show a min ~ max range, because their payout is random. In-app
			// products show the fixed minCount1 they grant.
			if (goldProducts[i].goldProductTable.priceType == PriceType.Gold)
			{
				goldItems[i].title.text = UtilLocal.Get(goldProducts[i].goldProductTable.goldName);
				goldItems[i].receive.text = UtilString.GetComma(goldProducts[i].goldProductTable.minCount1) + " ~ " + UtilString.GetComma(goldProducts[i].goldProductTable.maxCount1);

			}
			else if (goldProducts[i].goldProductTable.priceType == PriceType.InApp)
			{
				goldItems[i].title.text = UtilLocal.Get(goldProducts[i].goldProductTable.goldName);
				goldItems[i].receive.text = UtilString.GetComma(goldProducts[i].goldProductTable.minCount1);

				// The store title from InAppManager replaces the localized title set just above.
				// The price text also comes from the store.
				goldItems[i].title.text = InAppManager.Instance.GetTitle(goldProducts[i].goldProductTable.GetStoreId());
				goldItems[i].price.text = InAppManager.Instance.GetPrice(goldProducts[i].goldProductTable.GetStoreId());

				// The no-ads badge shows only when the second reward is exactly one RemoveAds,
				// which is the same test OnGoldClick uses to grant package 1.
				if (goldProducts[i].goldProductTable.receiveType2 == ItemType.RemoveAds && goldProducts[i].goldProductTable.count2 == 1)
				{
					goldItems[i].noAdsRoot.SetActive(true);
				}
				else
				{
					goldItems[i].noAdsRoot.SetActive(false);
				}
			}
		}

		// Throughout this class, package 1 is handled as the no-ads offer and package 2 as the
		// start package. If a table is missing, its section is left as it was.
		PackageTable noAdsTable = TableManager.Instance.GetPackage(1);
		PackageTable startPackageTable = TableManager.Instance.GetPackage(2);

		if (noAdsTable != null)
		{
			noAdsTitle.text = InAppManager.Instance.GetTitle(noAdsTable.GetStoreId());
			noAdsPrice.text = InAppManager.Instance.GetPrice(noAdsTable.GetStoreId());

            History history = AppManager.Instance.User.history;
            // Once a package is owned, its offer is hidden, so the ShowView refresh after a
            // purchase removes it.
            if (history.IsOwnPackage(1))
            {
                noAdsRoot.gameObject.SetActive(false);
            }
            else
            {
                noAdsRoot.gameObject.SetActive(true);
            }
        }

		if (startPackageTable != null)
		{
			startPackageTitle.text = InAppManager.Instance.GetTitle(startPackageTable.GetStoreId());
			startPackagePrice.text = InAppManager.Instance.GetPrice(startPackageTable.GetStoreId());

            History history = AppManager.Instance.User.history;
            if (history.IsOwnPackage(2))
            {
                packageRoot.SetActive(false);
            }
            else
            {
                packageRoot.SetActive(true);
            }
        }

        User user = AppManager.Instance.User;
        // This method only switches the day sale on. It needs at least one opened box and box
        // items still unowned or incomplete in the inventory.
        if (user.history.openBoxCount >= 1 && user.inventory.IsItemsUnOwnAndUnCompleteInBox())
        {
            daySale.gameObject.SetActive(true);
        }

		restoreBtn.SetActive(false);
	}

	public override void ShowViewFirst()
	{
		if (gameObject.activeSelf == false)
		{
			gameObject.SetActive(true);
		}

		// The badge centering runs as a coroutine, so it waits without blocking the view's
		// activation.
		StartCoroutine(CoBadgePositionUpdate());
	}

	/// <summary>
	/// Reads a keychain value stored under Global.GetKeyRestore(), decrypts it into a User and
	/// copies only its inventory and package history onto the current user. If the stored value is
	/// empty, notice 43 is shown instead.
	/// </summary>
	public void OnRestoreClick()
	{
        string encrypted = FSG.iOSKeychain.Keychain.GetValue(Global.GetKeyRestore());
		if (string.IsNullOrEmpty(encrypted) == false)
		{
			string decrypted = UtilCryption.Decrypt(encrypted);
			User user = JsonConvert.DeserializeObject<User>(decrypted);

			User beforeUser = AppManager.Instance.User;
			beforeUser.inventory = user.inventory;
			beforeUser.history.packages = user.history.packages;
			UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(38));
		}
		else
		{
			UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(43));
		}
	}

	private IEnumerator CoBadgePositionUpdate()
	{
		// After 0.1 s, scrolls to the first gold slot if its timer has run out, otherwise to the
		// first box if that one is ready. If neither is ready, nothing moves.
		yield return new WaitForSeconds(0.1f);

		if (goldItems[0].goldProduct.GetTimeLeft().TotalSeconds <= 0.0)
		{
			ensureVisible.CenterOnItem(goldItems[0].button.transform as RectTransform);
		}
		else if (boxes[0].itemBox.GetTimeLeft().TotalSeconds <= 0.0)
		{
			ensureVisible.CenterOnItem(boxes[0].button.transform as RectTransform);
		}

		yield return null;
	}

	public override void HideView()
	{
		gameObject.SetActive(false);
	}

	public override void RemoveView()
	{
		// Leaving the shop during the shop tutorial step moves the tutorial straight to its end
		// state.
		if (TutorialManager.Instance.IsShop())
		{
			TutorialManager.Instance.ChangeState(TutorialManager.State.TutorialEnd);
		}
	}

	/// <summary>
	/// Each frame, box 0 and gold slot 0 show either a countdown with its text or the open state.
	/// The box animator plays only while the box is ready.
	/// </summary>
	void Update()
	{
		// box.
		if (boxes[0].itemBox.GetTimeLeft().TotalSeconds > 0.0)
		{
			boxes[0].open.gameObject.SetActive(false);
			boxes[0].remainTimeRoot.SetActive(true);
			boxes[0].boxAnim.enabled = false;
			boxes[0].remainTime.text = boxes[0].itemBox.GetTimeLeftString();

			// The ad shortcut appears only while the box still has ads left, as IsLeftAd reports.
			if (boxes[0].itemBox.IsLeftAd() == true)
			{
				boxes[0].adsRoot.SetActive(true);
			}
			else
			{
				boxes[0].adsRoot.SetActive(false);
			}
		}
		else
		{
			boxes[0].open.gameObject.SetActive(true);
			boxes[0].remainTimeRoot.SetActive(false);
			boxes[0].adsRoot.SetActive(false);
			boxes[0].boxAnim.enabled = true;
		}

		// gold.
		if (goldItems[0].goldProduct.GetTimeLeft().TotalSeconds > 0.0)
		{
			goldItems[0].open.gameObject.SetActive(false);
			goldItems[0].leftTimeRoot.SetActive(true);
			goldItems[0].leftTime.text = goldItems[0].goldProduct.GetTimeLeftString();
			goldItems[0].adsRoot.SetActive(true);
		}
		else
		{
			goldItems[0].open.gameObject.SetActive(true);
			goldItems[0].leftTimeRoot.SetActive(false);
			goldItems[0].adsRoot.SetActive(false);
		}

		// The hot deal panel is only ever activated here, once the event reports Open, and it is
		// not hidden again by this loop.
		EventHotDeal eventHotDeal = AppManager.Instance.User.eventHotDeal;
		if (eventHotDeal.GetState() == EventHotDeal.State.Open)
		{
			if (hotDeal.gameObject.activeSelf == false)
			{
				hotDeal.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// An expired Gold-price box has its lock reset and saved before UIBoxOpen is pushed, so the
	/// next countdown starts now. Still-locked boxes and other price types go to UIShopCheckBox
	/// with the same box_id. An unknown id does nothing.
	/// </summary>
	public void OnBoxClick(int id)
	{
		User user = AppManager.Instance.User;
		ItemBox itemBox = user.shop.GetBox(id);

		if (itemBox != null)
		{
            TutorialManager.Instance.ChangeState(TutorialManager.State.ShopNoticeEnd);

			if (itemBox.BoxTable.priceType == PriceType.Gold)
			{
				if (itemBox.GetTimeLeft().TotalSeconds <= 0.0)
				{
					itemBox.ResetLockTime();
					AppManager.Instance.SaveLocalData();

					Dictionary<string, object> parameters = new Dictionary<string, object>();
					parameters.Add("box_id", id);
					UIViewManager.Instance.PushView(typeof(UIBoxOpen), parameters);
				}
				else
				{
					Dictionary<string, object> parameters = new Dictionary<string, object>();
					parameters.Add("box_id", id);
					UIViewManager.Instance.PushView(typeof(UIShopCheckBox), parameters);
				}
			}
			else
			{
				Dictionary<string, object> parameters = new Dictionary<string, object>();
				parameters.Add("box_id", id);
				UIViewManager.Instance.PushView(typeof(UIShopCheckBox), parameters);
			}
		}
	}

	public void OnGoldClick(int id)
	{
		User user = AppManager.Instance.User;
		GoldProduct goldProduct = user.shop.GetGoldProduct(id);

		if (goldProduct != null)
		{
			if (goldProduct.goldProductTable.priceType == PriceType.Gold)
			{
				// The timer checked belongs to gold slot 0, not to the clicked product. While it
				// runs, gold comes from a rewarded video. Once it has expired, gold is paid at
				// once and the lock restarts.
				if (goldItems[0].goldProduct.GetTimeLeft().TotalSeconds > 0f)
				{
					if (AdMobManager.Instance.IsRewardVideoLoaded() == true)
					{
						AdMobManager.Instance.ShowRewardVideo(isSuccess =>
						{
							if (isSuccess == true)
							{
								int count = 0;
								if (m_GetGoldCount == 0)
								{
									// Integer Random.Range excludes its upper bound, hence the +1.
									// For example, with minCount1 100 and maxCount1 1000, the
									// first of every four clicks pays 800..1000 and the others pay
									// 100..1000.
									count = UnityEngine.Random.Range(goldProduct.goldProductTable.maxCount1 - 200, goldProduct.goldProductTable.maxCount1 + 1);
								}
								else
								{
									count = UnityEngine.Random.Range(goldProduct.goldProductTable.minCount1, goldProduct.goldProductTable.maxCount1 + 1);
								}

								user.info.Gold += count;
								AppManager.Instance.SaveLocalData();
								UIViewManager.Instance.Top.ShowGoldMove(count, goldItems[0].button.transform.position);
							}
						}, "shop_gold");
					}
					else
					{
						AdMobManager.Instance.ShowRewardVideoError();
					}
				}
				else
				{
					int count = 0;
					if (m_GetGoldCount == 0)
					{
						count = UnityEngine.Random.Range(goldProduct.goldProductTable.maxCount1 - 200, goldProduct.goldProductTable.maxCount1 + 1);
					}
					else
					{
						count = UnityEngine.Random.Range(goldProduct.goldProductTable.minCount1, goldProduct.goldProductTable.maxCount1 + 1);
					}

					user.info.Gold += count;
					goldItems[0].goldProduct.ResetLockTime();
					AppManager.Instance.SaveLocalData();
					UIViewManager.Instance.Top.ShowGoldMove(count, goldItems[0].button.transform.position);
				}

				// The counter advances as soon as the request is made, even when no video is
				// loaded and before the video callback runs. After reaching 3 it wraps to 0.
				m_GetGoldCount++;
				if (m_GetGoldCount >= 4)
				{
					m_GetGoldCount = 0;
				}
			}
			else if (goldProduct.goldProductTable.priceType == PriceType.InApp)
			{
				// On success, grants the fixed minCount1 gold, records package 1 if the product
				// bundles exactly one RemoveAds, then saves and re-runs ShowView. A failed
				// purchase changes nothing.
				InAppManager.Instance.BuyProduct(goldProduct.goldProductTable.GetStoreId(), (success, inappId, reason) =>
				{
					if (success == true)
					{
						user.info.Gold += goldProduct.goldProductTable.minCount1;
						UIViewManager.Instance.Top.SetGold(user.info.Gold, true);

						if (goldProduct.goldProductTable.receiveType2 == ItemType.RemoveAds && goldProduct.goldProductTable.count2 == 1)
						{
							user.history.AddOwnPackage(1);
						}

						AppManager.Instance.SaveLocalData();
						ShowView();
						UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(22, InAppManager.Instance.GetTitle(goldProduct.goldProductTable.GetStoreId())));
					}
				});
			}
		}
	}

	/// <summary>
	/// On success, stores the table's own id as an owned package, then saves and refreshes so that
	/// the no-ads offer hides.
	/// </summary>
	public void OnRemoveAdsClick()
	{
		PackageTable noAdsTable = TableManager.Instance.GetPackage(1);
		if (noAdsTable != null)
		{
			InAppManager.Instance.BuyProduct(noAdsTable.GetStoreId(), (success, inappId, reason) =>
			{
				if (success == true)
				{
					History history = AppManager.Instance.User.history;
					history.AddOwnPackage(noAdsTable.id);

					AppManager.Instance.SaveLocalData();
					ShowView();
					UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(22, InAppManager.Instance.GetTitle(noAdsTable.GetStoreId())));
				}
			});
		}
	}

	/// <summary>
	/// Pushes UIShopPackage with package_id 2 and hands it the ok and cancel actions. The store
	/// purchase starts only when that view calls ok.
	/// </summary>
	public void OnStartPackageClick()
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("package_id", 2);

		Action ok = () =>
		{
			PackageTable startPackageTable = TableManager.Instance.GetPackage(2);
			InAppManager.Instance.BuyProduct(startPackageTable.GetStoreId(), (success, inappId, reason) =>
			{
				if (success == true)
				{
					List<PackageTable.Item> items = startPackageTable.GetItems();
					User user = AppManager.Instance.User;
					// Each item is granted by its type. Gold goes to the balance and the top bar,
					// items with a link_Id other than -1 go to the inventory, hearts add
					// playPoint, and RemoveAds records package 1.
					for (int i = 0; i < items.Count; i++)
					{
						if (items[i].receiveType == ItemType.Gold)
						{
							user.info.Gold += items[i].count;
							UIViewManager.Instance.Top.SetGold(user.info.Gold, false);
						}
						else if (items[i].receiveType == ItemType.Item)
						{
							if (items[i].link_Id != -1)
							{
								user.inventory.AddItem(items[i].link_Id, items[i].count);
							}
						}
						else if (items[i].receiveType == ItemType.Heart)
						{
							user.stagePlay.playPoint += items[i].count;
						}
						else if (items[i].receiveType == ItemType.RemoveAds)
						{
							user.history.AddOwnPackage(1);
						}
					}

					// Package 2 is recorded after its contents, so the ShowView refresh below
					// hides the start-package offer.
					user.history.AddOwnPackage(2);

					AppManager.Instance.SaveLocalData();
					ShowView();
					UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(22, InAppManager.Instance.GetTitle(startPackageTable.GetStoreId())));
				}
			});
		};

		Action cancel = () =>
		{
		};

		UIShopPackage uI = (UIShopPackage)UIViewManager.Instance.PushView(typeof(UIShopPackage), parameters);
		uI.Create(ok, cancel);
	}
}
