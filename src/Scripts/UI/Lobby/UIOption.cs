/*
 * Runs the options screen. InitView applies the stored options to the sound settings and row
 * visuals and hooks the spin toggles, and ShowView refreshes the save date, the spin choice and
 * the version label. Each setting click flips its stored flag, saves local data and then redraws
 * that row, so the row matches user.option afterwards. Save and Load first check the network and
 * the Google Play login, then show a busy indicator that their callbacks stop on each result.
 */
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.UI;

public class UIOption : UIView
{
	/// <summary>
	/// One on/off row: one of the two images is shown and desc gets the matching localized text.
	/// </summary>
	[System.Serializable]
	public class Check
	{
		public Image on;    //ON 이미지
		public Image off;    //OFF 이미지
		public Text desc;    //설명
	}
	public Check bgm;
	public Check sfx;
	public Check vibration;
	public Check push;
	public Toggle spinTouch;
	public Toggle spinGyro;
	public Text saveDate;
	public Text ver;


	static System.Action<SavedGameRequestStatus, string> aff;


	public override void InitView()
	{
		User user = AppManager.Instance.User;

		SetBgm(user.option);
		SetSfx(user.option);
		SetVibration(user.option);
		SetPush(user.option);
		// Each toggle passes its new state, and OnSpinTypeChanged ignores the turn-off, so only
		// the toggle switched on is stored.
		spinTouch.onValueChanged.AddListener(changed => OnSpinTypeChanged(Option.SpinType.Touch, changed));
		spinGyro.onValueChanged.AddListener(changed => OnSpinTypeChanged(Option.SpinType.Gyro, changed));
	}

	public override void ShowView()
	{
		gameObject.SetActive(true);
		User user = AppManager.Instance.User;

		// The date label shows only for save dates from the year in this check onward, so a
		// DateTime.MinValue save date hides it.
		if (user.history.saveDate.Year >= 2018)
		{
			saveDate.gameObject.SetActive(true);
			saveDate.text = UtilLocal.Get(252, user.history.saveDate.Month, user.history.saveDate.Day);
		}
		else
		{
			saveDate.gameObject.SetActive(false);
		}

		// Setting isOn raises onValueChanged when the value changes, which runs OnSpinTypeChanged
		// and saves the same spin type again.
		if (user.option.spinType == Option.SpinType.Touch)
		{
			spinTouch.isOn = true;
		}
		else
		{
			spinGyro.isOn = true;
		}

		ver.text = "Ver " + Application.version;


	}

	public override void HideView()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// 닫기 클릭
	/// </summary>
	public void OnCloseClick()
	{
		UIViewManager.Instance.RemoveView(this);
	}

	/// <summary>
	/// BGM 클릭
	/// </summary>
	public void OnBgmClick()
	{
		User user = AppManager.Instance.User;
		user.option.bgmEnable = !user.option.bgmEnable;
		AppManager.Instance.SaveLocalData();
		SetBgm(user.option);
	}

	/// <summary>
	/// The BGM and SFX rows also switch the sound manager, while the vibration and push rows only
	/// change their visuals here.
	/// </summary>
	private void SetBgm(Option option)
	{
		SoundManager.Instance.EnableBgm(option.bgmEnable);

		if (option.bgmEnable)
		{
			bgm.on.gameObject.SetActive(true);
			bgm.off.gameObject.SetActive(false);
			bgm.desc.text = UtilLocal.Get(222);
		}
		else
		{
			bgm.on.gameObject.SetActive(false);
			bgm.off.gameObject.SetActive(true);
			bgm.desc.text = UtilLocal.Get(223);
		}
	}

	/// <summary>
	/// SFX 클릭
	/// </summary>
	public void OnSfxClick()
	{
		User user = AppManager.Instance.User;
		user.option.sfxEnable = !user.option.sfxEnable;
		AppManager.Instance.SaveLocalData();
		SetSfx(user.option);
	}

	private void SetSfx(Option option)
	{
		SoundManager.Instance.EnableSfx(option.sfxEnable);

		if (option.sfxEnable)
		{
			sfx.on.gameObject.SetActive(true);
			sfx.off.gameObject.SetActive(false);
			sfx.desc.text = UtilLocal.Get(222);
		}
		else
		{
			sfx.on.gameObject.SetActive(false);
			sfx.off.gameObject.SetActive(true);
			sfx.desc.text = UtilLocal.Get(223);
		}
	}

	/// <summary>
	/// 진동 클릭
	/// </summary>
	public void OnVibrationiClick()
	{
		User user = AppManager.Instance.User;
		user.option.vibrationEnable = !user.option.vibrationEnable;
		AppManager.Instance.SaveLocalData();
		SetVibration(user.option);
	}

	private void SetVibration(Option option)
	{
		if (option.vibrationEnable)
		{
			vibration.on.gameObject.SetActive(true);
			vibration.off.gameObject.SetActive(false);
			vibration.desc.text = UtilLocal.Get(222);
		}
		else
		{
			vibration.on.gameObject.SetActive(false);
			vibration.off.gameObject.SetActive(true);
			vibration.desc.text = UtilLocal.Get(223);
		}
	}

	/// <summary>
	/// Push 클릭
	/// </summary>
	public void OnPushClick()
	{
		User user = AppManager.Instance.User;
		user.option.pushEnable = !user.option.pushEnable;
		AppManager.Instance.SaveLocalData();
		SetPush(user.option);
	}
	private void SetPush(Option option)
	{
		if (option.pushEnable)
		{
			push.on.gameObject.SetActive(true);
			push.off.gameObject.SetActive(false);
			push.desc.text = UtilLocal.Get(222);
		}
		else
		{
			push.on.gameObject.SetActive(false);
			push.off.gameObject.SetActive(true);
			push.desc.text = UtilLocal.Get(223);
		}
	}


	/// <summary>
	/// Persists the choice and reports it as an analytics user property.
	/// </summary>
	private void OnSpinTypeChanged(Option.SpinType spinType, bool changed)
	{
		if (changed)
		{
			User user = AppManager.Instance.User;
			user.option.spinType = spinType;
			AppManager.Instance.SaveLocalData();
			UtilAnalytics.UserPropertySpinType(spinType);
		}
	}

	public void OnSaveClick()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(220));
			return;
		}

		if (GooglePlayManager.Instance.IsAuth == false)
		{
			// The indicator starts before login. The failure branch stops it here, and the success
			// branch hands off to SaveData, which stops it in its own callback.
			UIViewManager.Instance.ShowIndicator();

			GooglePlayManager.Instance.Login(success =>
			{
				if (success)
					SaveData();
				else
				{
					UIViewManager.Instance.StopIndicator();
					UIViewManager.Instance.Common.ShowTextNotice("GooglePlay login fail");
					return;
				}
			});
		}
		else
			SaveData();
	}

	void SaveData()
	{
		UIViewManager.Instance.ShowIndicator();

		var curData = AppManager.Instance.GetCurData();
		// Play time is measured from the stored first start of the app up to now.
		var playTime = System.DateTime.Now - AppManager.Instance.User.history.appFirstStartTime;

		GooglePlayManager.Instance.SaveGame(curData, playTime, status =>
		{
			if (status == SavedGameRequestStatus.Success)
			{
				UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(36));

				// Only the in-memory save date is updated here; ShowView is called again to redraw
				// the date label with it.
				AppManager.Instance.User.history.saveDate = System.DateTime.Now;
				ShowView();
			}
			else
			{
				UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(37));
			}

			UIViewManager.Instance.StopIndicator();
		});
	}

	public void OnLoadClick()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(220));
			return;
		}

		if (GooglePlayManager.Instance.IsAuth == false)
		{
			UIViewManager.Instance.ShowIndicator();
			GooglePlayManager.Instance.Login(success =>
			{
				if (success)
					LoadData();
				else
				{
					UIViewManager.Instance.StopIndicator();
					UIViewManager.Instance.Common.ShowTextNotice("GooglePlay login fail");
					return;
				}
			});
		}
		else
			LoadData();
	}

	void LoadData()
	{
		UIViewManager.Instance.ShowIndicator();

		GooglePlayManager.Instance.LoadGame((status, data) =>
		{
			if (status == SavedGameRequestStatus.Success)
			{
				// An empty payload counts as no saved game and shows a separate notice without
				// touching the current data.
				if (string.IsNullOrEmpty(data) == false)
				{
					// After the data is replaced, the views showing the old user are refreshed:
					// the top bar, the shop if it is registered, and every active view.
					AppManager.Instance.SetCurData(data);

					User user = AppManager.Instance.User;
					UIViewManager.Instance.Top.SetUser(user);
					var shop = (UIShop)UIViewManager.Instance.GetRegistered(typeof(UIShop));
					if (shop != null)
						shop.InitView();

					UIViewManager.Instance.UpdateActiveViewAll();

					UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(38));
				}
				else
				{
					UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(43));
				}
			}
			else
			{
				UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(258));
			}

			// Reached on every branch, so the indicator shown at the start of LoadData is stopped
			// whatever the status.
			UIViewManager.Instance.StopIndicator();
		});
	}

	public void OnTermsClick()
	{
		Application.OpenURL("https://studio.example/Privacy");
	}

	public void OnFacebookGood()
	{
		Application.OpenURL("https://www.facebook.com/examplestudio");
	}
}
