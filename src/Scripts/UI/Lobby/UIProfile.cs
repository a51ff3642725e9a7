/*
 * Shows the player profile. ShowView fills it through SetUser and shows a Facebook login button
 * when the user has not logged in with Facebook. SetUser writes name, level, experience, portrait,
 * flag, stats and equipped items, then rebuilds the record list from a pool created in InitView,
 * so InitView must run before any SetUser. A successful first Facebook login from this screen sets
 * the stored flag, saves it, opens a box view and refreshes the profile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;




public class UIProfile : UIView
{
	[Serializable]
	public class EquipSlot
	{
		public Image Bg;
		public Image Icon;
		public Text ItemName;

	}

	public Image UserImage;
	public Image Flag;
	public Text UserName;
	public Text Level;
	public Image ExpGauage;

	public Text statPower;
	public Text statSpin;
	public Text statUtil;

	public List<EquipSlot> EquipSlots = new List<EquipSlot>();
	
	public GameObject RecordItemPrefab;
	public Transform RecordItemParent;

	private PoolContainer m_ItemPool;

	public GameObject facebook;
	public GameObject facebookReward;

	public override void InitView()
	{
		// Pool of record rows used by AddRecord, created with 10 as its size argument.
		m_ItemPool = PoolContainer.CreatePool("Record", gameObject, RecordItemPrefab, transform, 10);
	}

	public override void ShowView()
	{
		gameObject.SetActive(true);

		var user = AppManager.Instance.User;
		SetUser(user);

		if(user.pluginInfo.isFacebookLogin)
		{
			facebook.SetActive(false);
		}
		else
		{
			// OnLoginIn is registered only while the button is shown, and it clears itself again
			// after one call.
			FacebookManager.Instance.OnLoginIn = OnLoginIn;
			facebook.SetActive(true);
		}
	}

	public override void HideView()
	{
		gameObject.SetActive(false);
	}

	public void OnCloseClick()
	{
		UIViewManager.Instance.RemoveView(this);
	}

	public void SetName(string name)
	{
		UserName.text = name;
	}

	public void SetLevel(long level)
	{
		Level.text = "Lv." + level;
	}	
	public void SetExp(long curExp, long needExp)
	{
		// A zero requirement skips the update and keeps the previous fill; otherwise, for example,
		// 30 of 120 gives 0.25.
		if (needExp == 0)
			return;

		ExpGauage.fillAmount = (float)curExp / needExp;
	}

	public void SetUser(User user)
	{
		SetName(user.info.UserName);
		SetLevel(user.info.Level);
		
		var level = TableManager.Instance.GetLevel(user.info.Level);
		if(level!=null)
		{
			//경험치바 적용
			SetExp(user.info.Exp, level.NeedExp);
		}

		//프로필 이미지 적용
		ResourceManager.Instance.RequestUserImage(UserImage, user.info.Image);

		//프로필 국기 적용
		Flag.sprite = ResourceManager.Instance.GetFlag(user.info.Country);

		//파워, 스핀, 골드요구량 적용
		statPower.text = user.inventory.GetPower().ToString();
		statSpin.text = user.inventory.GetSpin().ToString();
		// The gold bonus is shown as a floored percent, so 0.157 becomes "15 %".
		statUtil.text = Mathf.FloorToInt(user.inventory.GetGoldUp() * 100).ToString() + " %";

		//아이템 장착정보 적용
		var items = user.inventory.ItemSlots;
		for (var i = 0; i < items.Count; ++i)
		{
			// A slot counts as filled only when it has an item id other than -1 and a table row;
			// EquipSlots needs an entry for each inventory slot.
			if (items[i].ItemId != -1 && items[i].ItemTable != null)
			{
				EquipSlots[i].Bg.enabled = false;
				EquipSlots[i].Icon.gameObject.SetActive(true);
				EquipSlots[i].ItemName.gameObject.SetActive(true);

				EquipSlots[i].Icon.sprite = ResourceManager.Instance.GetSprite(items[i].ItemTable.IconName);
				EquipSlots[i].ItemName.text = UtilLocal.Get(items[i].ItemTable.ItemName);
			}
			else
			{
				EquipSlots[i].Bg.enabled = true;
				EquipSlots[i].Icon.gameObject.SetActive(false);
				EquipSlots[i].ItemName.gameObject.SetActive(false);
			}
		}

		//기록 적용
		var history = user.history;
		//현재 등록된 아이템 삭제
		var removeItems = GetComponentsInChildren<IPoolObject>();
		// Every pooled row under this object goes back to the pool first, so repeated SetUser
		// calls don't stack duplicate records.
		for(var i=0;i<removeItems.Length;++i)
		{
			m_ItemPool.Despawn(removeItems[i]);
		}		

		var multi = history.multi;
		var stage = history.stage;

		//총 획득 머니
		AddRecord(UtilLocal.Get(69), multi.rewardTotal.ToString());
		//대전 승률
		float totalGame = multi.win + multi.lose;
		// The ratio stays zero when no games were played; otherwise, for example, 7 wins and 3
		// losses give 70.0%.
		float ratio = 0;
		if(totalGame!=0.0f)
		{
			ratio = multi.win / totalGame;
		}
		ratio *= 100;
		AddRecord(UtilLocal.Get(70), UtilLocal.Get(75, multi.win + multi.lose, multi.win) + "(" + ratio.ToString("N1")+ "%)");
		//최다연승
		AddRecord(UtilLocal.Get(71), multi.winStreak.ToString());
		//총 스트라이크
		AddRecord(UtilLocal.Get(72), (multi.strikeCount + stage.strikeCount).ToString());
		//총 스페어
		AddRecord(UtilLocal.Get(73), (multi.spareCount + stage.spareCount).ToString());
		//최고 도달 층
		AddRecord(UtilLocal.Get(74), (user.stagePlay.GetPlayStage()-1).ToString());
	}

	void AddRecord(string desc, string value)
	{
		var item = m_ItemPool.Spawn();
		var descText = UtilFind.GetComponentInChildren<Text>(item, "Desc");
		var valueText = UtilFind.GetComponentInChildren<Text>(item, "Value");

		descText.text = desc;
		valueText.text = value;

		// Spawned rows are moved under RecordItemParent so they appear in the record list.
		item.transform.SetParent(RecordItemParent);
	}

	public void OnFacebookLogin()
	{
		FacebookManager.Instance.OnLoginIn = OnLoginIn;
		FacebookManager.Instance.Login();
	}

	void OnLoginIn(bool success)
	{
		// Cleared first so the handler runs only once per registration.
		FacebookManager.Instance.OnLoginIn = null;

		if(success)
		{
			var user = AppManager.Instance.User;
			// The box view opens only on the first linked login, because the flag is set and saved
			// before it opens.
			if(user.pluginInfo.isFacebookLogin == false)
			{
				user.pluginInfo.isFacebookLogin = true;
				AppManager.Instance.SaveLocalData();

				//박스오픈
				var param = new Dictionary<string, object>();
				param.Add("box_id", 4);

				UIViewManager.Instance.PushView(typeof(UIBoxOpen), param);
			}
            ShowView();
			//common top 유저
			UIViewManager.Instance.Top.SetUser(user);
            //showview 에서 이미 유저 셋팅 호출.
            //profile유저
            SetUser(user);
        }
	}


}
