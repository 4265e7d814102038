// The popup prefabs src loads as Resources.Load<GameObject>("Popup/" + name) (PopupManager), built
// the way the prefab files hold them, and the assets only the popups use: the word atlases, the
// dual popup's atlas, the label font and the word title item. Labels are named after the script
// field they fill, buttons after the handler their tap (OnClick, through a TapRelay) reaches.
// The word-card popups are in WordPopups.cs.
using UnityEngine;

public static partial class Popups
{
	public const string FontPrefab = "Image/Font/NanumFont";
	public const string DualAtlas = "Image/Atlas/DualPopup";

	public static void Register()
	{
		Reg("DcEventPopup", () => Fill(Fade(Popup<DCEventPopup>("DcEventPopup")), "packagePrice packageDcPrice packageDcRate", "PackagePurchase Close"));
		Reg("ThirdDcEventPopup", () => Fill(Popup<ThirdDcEventPopup>("ThirdDcEventPopup"), "packagePrice packageDcPrice", "PackagePurchase Close"));
		Reg("DualEventPopup", Dual);
		Reg("EventPopup", () => Fill(Fade(Popup<EventPopup>("EventPopup")), "", "ClickOk Close"));
		Reg("SpecialPurchasePopup", () => Fill(Popup<SpecialPurchasePopup>("SpecialPurchasePopup"), "", "ClickOK Close"));
		Reg("ReviewInfoPopup", () => Fill(Popup<ReviewInfoPopip>("ReviewInfoPopup"), "", "ClickOK Close"));
		Reg("SettingPopup", Setting);
		Reg("KidsLockPopup", KidsLock);
		Reg("PackagePurchasePopup", () => Purchase("PackagePurchasePopup", "packagePrice fullPackagePrice fullPackageDcPrice fullPackageDcRate", "PackagePurchase FullPackagePurchase Close"));
		Reg("FullPackagePurchasePopup", () => Purchase("FullPackagePurchasePopup", "fullPackagePrice fullPackageDcPrice fullPackageDcRate", "FullPackagePurchase Close"));
		Reg("WordCardDownloadPopup", WordCardDownload);
		Reg("DuplicateWarningPopup", () => Popup<DuplicateWarningPopup>("DuplicateWarningPopup").gameObject);
		Reg("WordPopup", () => WordPopup(false));
		Reg("MyWordPopup", () => WordPopup(true));

		Build.Atlases("Image/Atlas/WordCommon", "Image/Atlas/WordFairy1", DualAtlas);
		EngineHost.RegisterPrefab(FontPrefab, () =>
		{
			GameObject go = Build.Obj("NanumFont");
			go.AddComponent<UIFont>().material = Build.Material();
			return go;
		});
		EngineHost.RegisterPrefab(TitleItemPrefab, TitleItem);
	}

	static void Reg(string name, System.Func<GameObject> build)
	{
		EngineHost.RegisterPrefab("Popup/" + name, build);
	}

	/// <summary>An asset component another prefab points at (an atlas, the font): the registered template.</summary>
	static T Asset<T>(string path) where T : Component
	{
		return Resources.Load<GameObject>(path).GetComponent<T>();
	}

	/// <summary>The popup's root: its script, a collider over the screen so taps stop there, the background.</summary>
	static T Popup<T>(string name) where T : CommonPopup
	{
		GameObject go = Build.Obj(name);
		go.AddComponent<BoxCollider>().size = new Vector3(1280, 720, 0);
		T popup = go.AddComponent<T>();
		popup.background = Build.Child<UITexture>(go.transform, "Background");
		return popup;
	}

	/// <summary>A "Sprites" panel, hidden until the background arrives (CommonPopup.FadeInSprites).</summary>
	static T Fade<T>(T popup) where T : CommonPopup
	{
		popup.sprites = Build.Child<UIPanel>(popup.transform, "Sprites");
		popup.sprites.alpha = 0;
		return popup;
	}

	/// <summary>Labels for the named fields and buttons for the named handlers, in the Sprites panel if any.</summary>
	static GameObject Fill<T>(T popup, string labels, string buttons) where T : CommonPopup
	{
		Transform parent = popup.sprites != null ? popup.sprites.transform : popup.transform;
		Fields(popup, parent, labels);
		Buttons(parent, popup.gameObject, buttons);
		return popup.gameObject;
	}

	static void Fields(Component owner, Transform parent, string labels)
	{
		foreach (string field in labels.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
			owner.GetType().GetField(field).SetValue(owner, Text(parent, field));
	}

	static void Buttons(Transform parent, GameObject target, string handlers)
	{
		foreach (string handler in handlers.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
			Button(parent, handler, target, handler);
	}

	/// <summary>A label with the font (the scripts read label.font.material).</summary>
	static UILabel Text(Transform parent, string name, string text = "")
	{
		UILabel label = Build.Label(parent, name, text);
		label.font = Asset<UIFont>(FontPrefab);
		return label;
	}

	/// <summary>A sprite button named name whose tap sends handler to target.</summary>
	static UISprite Button(Transform parent, string name, GameObject target, string handler, string sprite = null)
	{
		UISprite button = Build.Sprite(parent, name, sprite ?? "btn_" + name.ToLowerInvariant());
		if (target != null) TapRelay.On(button.gameObject, target, handler);
		return button;
	}

	static GameObject Dual()
	{
		DualEventPopup popup = Fade(Popup<DualEventPopup>("DualEventPopup"));
		popup.bottomBg = Build.Child<UITexture>(popup.transform, "BottomBg");
		popup.bottomBg.transform.localPosition = new Vector3(0, -180, 0);
		Fill(popup, "price dcPrice dcRate", "ClickTopOk ClickBottomOk Close");
		// The side bar of the close-time popup (shown for DUAL_EVENT_CLOSE) asks to quit the app.
		popup.sideBar = Build.Obj("SideBar", popup.transform);
		popup.sideBar.transform.localPosition = new Vector3(580, 0, 0);
		popup.side = Build.Sprite(popup.sideBar.transform, "Side", "pop_side");
		popup.side.atlas = Asset<UIAtlas>(DualAtlas);
		Button(popup.sideBar.transform, "QuitApp", popup.gameObject, "QuitApp");
		popup.sideBar.SetActive(false);
		return popup.gameObject;
	}

	static GameObject Setting()
	{
		SettingPopup popup = Popup<SettingPopup>("SettingPopup");
		// Everything sits on the background, which the scale tween opens and closes.
		Transform bg = popup.background.transform;
		TweenScale tween = bg.gameObject.AddComponent<TweenScale>();
		tween.from = new Vector3(0.1f, 0.1f, 1f);
		tween.duration = 0.3f;
		tween.enabled = false;
		bg.localScale = tween.from;
		Fields(popup, bg, "deviceId");
		string[,] toggles = { { "kidslock", "UseKidslock", "UnuseKidslock" }, { "push", "RegisterPush", "UnregisterPush" }, { "bgm", "PlayBGM", "StopBGM" } };
		for (int i = 0; i < 3; i++)
			for (int on = 0; on < 2; on++)
			{
				string field = toggles[i, 0] + (on == 0 ? "On" : "Off");
				UISprite sprite = Button(bg, field, popup.gameObject, toggles[i, 1 + on], on == 0 ? "set_on_n" : "set_off_n");
				sprite.transform.localPosition = new Vector3(on == 0 ? 100 : 220, 120 - 80 * i, 0);
				typeof(SettingPopup).GetField(field).SetValue(popup, sprite);
			}
		Buttons(bg, popup.gameObject, "Restore SendEmail Review Close");
		return popup.gameObject;
	}

	static GameObject KidsLock()
	{
		KidslockManager popup = Popup<KidslockManager>("KidsLockPopup");
		Transform t = popup.transform;
		popup.question = Build.Sprite(t, "Question", "q_red");
		popup.lockCount = Build.Sprite(t, "LockCount", "lock_count_1");
		popup.lockCount.gameObject.SetActive(false);
		// A ball is held (OnPress true) for three seconds to unlock.
		popup.balls = new KidslockBall[3];
		for (int i = 0; i < 3; i++)
		{
			KidslockBallType type = (KidslockBallType)i;
			UISprite ball = Build.Sprite(t, type.ToString(), "ball_" + type.ToString().ToLowerInvariant());
			ball.transform.localPosition = new Vector3(-250 + 250 * i, -120, 0);
			ball.gameObject.AddComponent<BoxCollider>();
			popup.balls[i] = ball.gameObject.AddComponent<KidslockBall>();
			popup.balls[i].ballType = type;
		}
		Buttons(t, popup.gameObject, "Close");
		return popup.gameObject;
	}

	/// <summary>The package popup and the full-package one (no single-package price or button).</summary>
	static GameObject Purchase(string name, string labels, string buttons)
	{
		PackagePurchasePopup popup = Popup<PackagePurchasePopup>(name);
		popup.blind = Build.Sprite(popup.transform, "Blind", "pop_blind");
		popup.blind.atlas = AtlasManager.Instance.GetMainAtlas();
		return Fill(popup, labels, buttons);
	}

	static GameObject WordCardDownload()
	{
		WordCardDownloadPopup popup = Popup<WordCardDownloadPopup>("WordCardDownloadPopup");
		popup.progress = Build.Slider(popup.transform, "Progress", "word_down_bar");
		popup.progress.foreground.GetComponent<UISprite>().atlas = AtlasManager.Instance.GetMainAtlas();
		popup.text = Text(popup.transform, "text", "낱말카드를 내려받고 있어요");
		popup.text.transform.localPosition = new Vector3(0, 60, 0);
		popup.text.alpha = 0;
		return popup.gameObject;
	}
}
