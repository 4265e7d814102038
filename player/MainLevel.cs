// Level 1 "Main" as the scene file would hold it, and the prefabs it loads: the main atlas, the
// three contents atlases and the lesson tile. Buttons are objects whose OnClick (the tap NGUI
// sends) reaches their handler, through a TapRelay where the handler lives on another object.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A button's message: a tap on this object sends functionName to target, as NGUI's
/// button message does in the scene files.</summary>
public class TapRelay : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		// The message name is a string, so a handler that is renamed elsewhere no longer matches.
		// The target must be set before the first tap, which On does.
		target.SendMessage(functionName);
	}

	public static TapRelay On(GameObject button, GameObject target, string functionName)
	{
		// A collider is added only when the button has none. Calling On twice on one object adds
		// two relays, and a tap then sends both messages.
		if (button.GetComponent<Collider>() == null) button.AddComponent<BoxCollider>();
		TapRelay relay = button.AddComponent<TapRelay>();
		relay.target = target;
		relay.functionName = functionName;
		return relay;
	}
}

public static class MainLevel
{
	/// <summary>
	/// The same path registers the tile factory and later loads it in Create, which ties the two
	/// together.
	/// </summary>
	public const string TilePrefab = "Prefab/Contents";

	public static void RegisterPrefabs()
	{
		// Build.Atlases names each atlas object after the last path segment. For example,
		// "ContentsAtlas/ContentsConsonant" becomes "ContentsConsonant".
		Build.Atlases("Image/Atlas/Main", "Image/Atlas/MainV2",
			"ContentsAtlas/ContentsConsonant", "ContentsAtlas/ContentsConsists", "ContentsAtlas/ContentsSubjectWord");
		EngineHost.RegisterPrefab(TilePrefab, Tile);
	}

	/// <summary>The lesson tile ContentsGroupManager adds for each lesson; a tap runs UiContents.Execute.</summary>
	static GameObject Tile()
	{
		GameObject go = Build.Obj("Contents");
		UiContents tile = go.AddComponent<UiContents>();
		// The tile relays a tap to itself, so the tap reaches UiContents.Execute on the same
		// object.
		TapRelay.On(go, go, "Execute");
		tile.spriteGroup = Build.Child<UIPanel>(go.transform, "SpriteGroup");
		Transform g = tile.spriteGroup.transform;

		tile.background = Build.Sprite(g, "Background", "main_bi_01_bg");
		AniCloud cloud = tile.background.gameObject.AddComponent<AniCloud>();
		cloud.rangeLimitType = true;
		cloud.widthDivideValue = 8f;
		cloud.moveStep = 0.2f;
		cloud.yRange = 4f;

		UISprite character = Build.Sprite(g, "Character", "main_bi_01_01");
		tile.character = character.gameObject.AddComponent<AniSpriteChanger>();
		tile.character.sprite = character;
		// The character's sprite list starts empty here.
		tile.character.spriteList = new List<string>();

		tile.lockCover = Build.Sprite(g, "LockCover", "main_bi_lock_cover");
		// The lock cover starts hidden.
		tile.lockCover.gameObject.SetActive(false);

		UISprite iconSprite = Build.Sprite(g, "StatusIcon", "main_bi_lock");
		tile.icon = iconSprite.gameObject.AddComponent<StatusIcon>();
		// Both icon tweens start disabled. When enabled, the bob ping-pongs the icon between y -78
		// and y -68 at x 135, a 10-unit swing, and the pulse scales it up to 1.1.
		TweenPosition bob = iconSprite.gameObject.AddComponent<TweenPosition>();
		bob.style = UITweener.Style.PingPong;
		bob.from = new Vector3(135, -78, 0);
		bob.to = new Vector3(135, -68, 0);
		bob.enabled = false;
		TweenScale pulse = iconSprite.gameObject.AddComponent<TweenScale>();
		pulse.style = UITweener.Style.PingPong;
		pulse.to = new Vector3(1.1f, 1.1f, 1f);
		pulse.enabled = false;
		// The delete mark is a child of the icon, so it follows the bob and the pulse. It is
		// hidden by disabling the sprite, not by deactivating its object.
		tile.icon.deleteMark = Build.Sprite(iconSprite.transform, "DeleteMark", "main_bi_delete");
		tile.icon.deleteMark.enabled = false;

		// The progress bar at y -110 and the "0 %" label at y -80 both start inactive.
		tile.progressBar = Build.Slider(g, "Progress", "main_bi_bar");
		tile.progressBar.transform.localPosition = new Vector3(0, -110, 0);
		tile.progressBar.gameObject.SetActive(false);
		tile.downloadStatusInfo = Build.Label(g, "StatusInfo", "0 %");
		tile.downloadStatusInfo.transform.localPosition = new Vector3(0, -80, 0);
		tile.downloadStatusInfo.gameObject.SetActive(false);
		return go;
	}

	/// <summary>
	/// The order of creation matters because each script field is given an object built before it.
	/// MainManager gets the root, header, tails, UI manager, contents panel and popup manager.
	/// </summary>
	public static void Create()
	{
		UIRoot root = Build.Obj("UIRoot").AddComponent<UIRoot>();
		Transform r = root.transform;
		Camera uiCamera = Build.Child<Camera>(r, "Camera");

		GameObject managerObject = Build.Obj("MainManager", r);
		managerObject.AddComponent<AudioSource>();
		MainManager main = managerObject.AddComponent<MainManager>();
		main.root = root;
		// wordPopup is set to null on purpose.
		main.wordPopup = null;

		// Header: settings and TV buttons.
		main.header = Build.Obj("Header", r);
		main.header.transform.localPosition = new Vector3(0, 302, 0);
		main.tails = Build.Obj("Tails", r);
		main.tails.transform.localPosition = new Vector3(0, -340, 0);
		Build.Sprite(main.tails.transform, "Grass", "main_tails");

		// The menu: sky with the three category items, and the contents page below it.
		GameObject uiObject = Build.Obj("MainUIManager", r);
		// MainUIManager lives on its own object. The settings and full-package buttons, the home
		// button and the category menus send their taps here or to its children.
		MainUIManager ui = uiObject.AddComponent<MainUIManager>();
		main.uiManager = ui;

		GameObject settings = Build.Sprite(main.header.transform, "SettingButton", "main_set").gameObject;
		settings.transform.localPosition = new Vector3(580, 0, 0);
		settings.AddComponent<AniButton>();
		// The settings button (x 580) and the full-package button (x 480) relay to the
		// MainUIManager object. The TV button (x -560) relays to MainManager.
		TapRelay.On(settings, uiObject, "OpenSettingPopup");
		GameObject fullPackage = Build.Sprite(main.header.transform, "FullPackageButton", "main_full").gameObject;
		fullPackage.transform.localPosition = new Vector3(480, 0, 0);
		fullPackage.AddComponent<AniButton>();
		TapRelay.On(fullPackage, uiObject, "OpenFullPacakgePurchasePopup");
		main.pororoTV = Build.Sprite(main.header.transform, "PororoTV", "main_tv").gameObject;
		main.pororoTV.transform.localPosition = new Vector3(-560, 0, 0);
		main.pororoTV.AddComponent<AniButton>();
		TapRelay.On(main.pororoTV, managerObject, "GoToPororoTV");

		ui.menuAnimator = Build.Obj("MenuAnimator", uiObject.transform);
		// The menu tween is disabled at first. Raising MenuAnimator by 1440 brings the contents
		// page, which sits at y -1440 under it, to -1440 + 1440 = 0, the centre of the screen.
		TweenPosition menuTween = ui.menuAnimator.AddComponent<TweenPosition>();
		menuTween.to = new Vector3(0, 1440, 0);
		menuTween.enabled = false;

		ui.spriteGroup = Build.Obj("SpriteGroup", ui.menuAnimator.transform).transform;
		Transform sky = ui.spriteGroup;
		ui.menuTop = Build.Child<UITexture>(sky, "MenuTop").transform;
		Decorations(sky);
		// The three category items fall to x -395, 9 and 403. Only Consonant has loopAniFlag off.
		ui.consonant = Menu(sky, ui, "Consonant", ContentsMenuType.Consonant, "OpenConsonant", "main_menu_01", -395).transform;
		ui.consists = Menu(sky, ui, "Consists", ContentsMenuType.Consists, "OpenConsists", "main_menu_02", 9).transform;
		ui.subjectword = Menu(sky, ui, "SubjectWord", ContentsMenuType.SubjectWord, "OpenSubjectWord", "main_menu_03", 403).transform;
		ui.menuBottom = Build.Sprite(sky, "MenuBottom", "main_bottom").transform;
		ui.menuBottom.localPosition = new Vector3(0, -300, 0);
		ui.contentsImages = Build.Child<UIPanel>(ui.menuAnimator.transform, "ContentsImages");

		// The contents page: a clipped panel 1440 below the sky, scrolled back by its spring.
		UIPanel page = Build.Child<UIPanel>(ui.menuAnimator.transform, "ContentsPanel");
		page.transform.localPosition = new Vector3(0, -1440, 0);
		main.contentsGroup = page;
		ui.reversePosition = page.transform;
		// The SpringPanel starts disabled. ui.reversePosition points at the same page transform.
		page.gameObject.AddComponent<SpringPanel>().enabled = false;

		UISprite menuBackground = Build.Sprite(page.transform, "MenuBackground", "main_list_bg");
		menuBackground.transform.localPosition = new Vector3(0, 200, 0);
		Transform before = Build.Obj("Before", page.transform).transform;
		Transform after = Build.Obj("After", page.transform).transform;

		GameObject groupObject = Build.Obj("ContentsGroupManager", page.transform);
		// With three cells per line, each 286 wide, starting at x -286, the columns land at -286,
		// 0 and 286.
		groupObject.transform.localPosition = new Vector3(-286, 300, 0);
		UIGrid grid = groupObject.AddComponent<UIGrid>();
		grid.maxPerLine = 3;
		grid.cellWidth = 286;
		grid.cellHeight = 286;
		ContentsGroupManager group = groupObject.AddComponent<ContentsGroupManager>();
		ui.contentsManager = group;
		group.springPanel = page.transform;
		// The tile template comes from the registered TilePrefab. RegisterPrefabs must already
		// have run, and Program.Register calls it before Boot loads any level.
		group.contents = Resources.Load<GameObject>(TilePrefab);
		group.menuBackground = menuBackground;
		group.before = before;
		group.after = after;
		// ContentsBottom is a child of After. It is also group.menuBottom, and the bottom buttons
		// below are placed under it.
		group.menuBottom = Build.Sprite(after, "ContentsBottom", "main_list_bottom").transform;

		// Child 0 of the grid, never a lesson: the category banner.
		UITexture bannerTexture = Build.Child<UITexture>(groupObject.transform, "Banner");
		group.banner = bannerTexture.gameObject.AddComponent<CategoryBanner>();
		// The banner relays its tap to itself, so the tap reaches CategoryBanner's ClickEvent.
		TapRelay.On(bannerTexture.gameObject, bannerTexture.gameObject, "ClickEvent");

		// The intro's car builder is reused here. The car gets a back-reference to the group so it
		// can report to it.
		group.nextMenu = IntroLevel.Car(page.transform, "NextMenu");
		group.nextMenu.contentManager = group;

		Transform buttons = group.menuBottom;
		group.deleteBtn = Build.Sprite(buttons, "DeleteButton", "main_delete_n");
		// AniButtonPress swaps the delete button between the "_n" and "_p" sprite names.
		AniButtonPress press = group.deleteBtn.gameObject.AddComponent<AniButtonPress>();
		press.normalImage = "main_delete_n";
		press.pressImage = "main_delete_p";
		TapRelay.On(group.deleteBtn.gameObject, groupObject, "SetDeleteMode");
		// The home button goes to MainUIManager. The word buttons, the camera button and the
		// delete button go to the ContentsGroupManager object.
		Button(buttons, "HomeButton", "main_home", uiObject, "GoToHome");
		Button(buttons, "WordButton", "main_word", groupObject, "OpenWordPopup");
		Button(buttons, "MyWordButton", "main_myword", groupObject, "OpenMyWordPopup");
		CameraButton(buttons, groupObject);

		// The three characters that jump in on the contents page.
		Transform cast = Build.Obj("Characters", page.transform).transform;
		// The three characters share y positions and stand at x -450, 0 and 450.
		ui.aniPororo = Character<AniMainPororo>(cast, "AniMainPororo", "main_char_01", -450);
		ui.aniCrong = Character<AniMainCrong>(cast, "AniMainCrong", "main_char_02", 0);
		ui.aniEdie = Character<AniMainEdie>(cast, "AniMainEdie", "main_char_03", 450);
		// Only Crong's sprite has its atlas set here, from AtlasManager.Instance.GetMainAtlas().
		ui.aniCrong.GetComponent<UISprite>().atlas = AtlasManager.Instance.GetMainAtlas();
		// The group holds the same three character instances as MainUIManager.
		group.aniPororo = ui.aniPororo;
		group.aniCrong = ui.aniCrong;
		group.aniEdie = ui.aniEdie;

		// A viewport camera over the contents page.
		GameObject viewport = Build.Obj("ViewportCamera", r);
		viewport.AddComponent<Camera>();
		UIViewport view = viewport.AddComponent<UIViewport>();
		view.sourceCamera = uiCamera;
		// The stand-in's UIRoot does not scale, so the cameras see 360 units above the centre.
		uiCamera.orthographicSize = 360;
		view.fullSize = 360;
		// The corners at (-640, 360) and (640, -360) are children of the page, so the viewport
		// spans 1280 by 720 and moves with the page.
		view.topLeft = Build.Obj("TopLeft", page.transform).transform;
		view.topLeft.localPosition = new Vector3(-640, 360, 0);
		view.bottomRight = Build.Obj("BottomRight", page.transform).transform;
		view.bottomRight.localPosition = new Vector3(640, -360, 0);

		GameObject popupObject = Build.Obj("PopupManager", r);
		PopupManager popups = popupObject.AddComponent<PopupManager>();
		popups.parentPopup = Build.Child<UIPanel>(popupObject.transform, "ParentPopup").gameObject;
		popups.mainManager = main;
		main.popupManager = popups;

		// This NativeManager gets only mainManager, unlike the intro's, which gets introManager.
		Build.Obj("NativeManager").AddComponent<NativeManager>().mainManager = main;
	}

	/// <summary>A category item in the sky: a tap opens it, its fall tween ends in EndPosition.</summary>
	static ContentsMenu Menu(Transform parent, MainUIManager ui, string name, ContentsMenuType type, string open, string sprite, float x)
	{
		// The image names derive from the sprite. For example, "main_menu_01" gives
		// "main_menu_01_fall" and "main_menu_01_balloon".
		GameObject go = Build.Sprite(parent, name, sprite).gameObject;
		ContentsMenu menu = go.AddComponent<ContentsMenu>();
		menu.manager = ui;
		menu.contentsType = type;
		menu.loopAniFlag = type != ContentsMenuType.Consonant;
		menu.normalImage = sprite;
		menu.fallImage = sprite + "_fall";
		menu.baloonImage = sprite + "_balloon";
		// The fall, grow and turn tweens share a duration of 0.8 and all start disabled. Only the
		// fall calls back, with EndPosition on the item itself. The fall ends at (x, -250), for
		// example (-395, -250) for Consonant.
		TweenPosition fall = go.AddComponent<TweenPosition>();
		fall.to = new Vector3(x, -250, 0);
		fall.duration = 0.8f;
		fall.eventReceiver = go;
		fall.callWhenFinished = "EndPosition";
		fall.enabled = false;
		TweenScale grow = go.AddComponent<TweenScale>();
		grow.to = new Vector3(1.3f, 1.3f, 1f);
		grow.duration = 0.8f;
		grow.enabled = false;
		TweenRotation turn = go.AddComponent<TweenRotation>();
		turn.to = new Vector3(0, 0, 15);
		turn.duration = 0.8f;
		turn.enabled = false;
		// The tap sends the open name, such as "OpenConsonant", to the item itself.
		TapRelay.On(go, go, open);
		return menu;
	}

	/// <summary>A main character: it jumps up by its tween and then idles (NeutralAnimation).</summary>
	static T Character<T>(Transform parent, string name, string sprite, float x) where T : AniMainCharacter
	{
		GameObject go = Build.Sprite(parent, name, sprite).gameObject;
		// The collider starts disabled, so PlayerCommands.Run ignores input aimed at the character
		// until something enables it.
		go.AddComponent<BoxCollider>().enabled = false;
		T character = go.AddComponent<T>();
		character.eyes = Build.Sprite(go.transform, "Eyes", sprite + "_eyes");
		character.mouth = Build.Sprite(go.transform, "Mouth", sprite + "_mouth");
		// The jump runs from (x, -700) to (x, -250) over 0.5, then calls NeutralAnimation. For
		// Pororo that is (-450, -700) to (-450, -250).
		TweenPosition jump = go.AddComponent<TweenPosition>();
		jump.from = new Vector3(x, -700, 0);
		jump.to = new Vector3(x, -250, 0);
		jump.duration = 0.5f;
		jump.eventReceiver = go;
		jump.callWhenFinished = "NeutralAnimation";
		jump.enabled = false;
		// The object is placed at the jump's start point, so it waits below the view before the
		// tween is enabled.
		go.transform.localPosition = jump.from;
		return character;
	}

	/// <summary>
	/// Button makes a sprite with AniButton whose tap relays functionName to target.
	/// </summary>
	static GameObject Button(Transform parent, string name, string sprite, GameObject target, string functionName)
	{
		GameObject go = Build.Sprite(parent, name, sprite).gameObject;
		go.AddComponent<AniButton>();
		TapRelay.On(go, target, functionName);
		return go;
	}

	/// <summary>The camera button beside the word buttons, with its blinking lens; a tap opens the
	/// my-word-card popup, as MyWordButton does.</summary>
	static void CameraButton(Transform parent, GameObject target)
	{
		// The camera button sends the same OpenMyWordPopup as MyWordButton, to the same group
		// object.
		GameObject go = Build.Child<UITexture>(parent, "CameraButton").gameObject;
		TapRelay.On(go, target, "OpenMyWordPopup");
		CameraAnimator animator = go.AddComponent<CameraAnimator>();
		// Lens and CameraOn use the same sprite name. Only CameraOn gets CameraOnAnimation.
		animator.sprite = Build.Sprite(go.transform, "Lens", "ani_camera_01_242,225");
		Build.Sprite(go.transform, "CameraOn", "ani_camera_01_242,225").gameObject.AddComponent<CameraOnAnimation>();
		// The camera animator is switched on right away, while the level is built.
		animator.SetActive(true);
	}

	/// <summary>The sky's moving decorations, one of each.</summary>
	static void Decorations(Transform sky)
	{
		// Star is a texture, and the other decorations are sprites. Each object gets its own
		// animation script.
		Build.Child<UITexture>(sky, "Star").gameObject.AddComponent<AniStar>();
		Build.Sprite(sky, "Balloon", "main_balloon").gameObject.AddComponent<AniBalloon>();
		Build.Sprite(sky, "Butterfly", "main_butterfly").gameObject.AddComponent<AniButterfly>();
		Build.Sprite(sky, "Cloud", "main_cloud").gameObject.AddComponent<AniCloud>();
		// The swing's fixDirectioin is set to false.
		Build.Sprite(sky, "Swing", "main_swing").gameObject.AddComponent<AniDanglingly>().fixDirectioin = false;
		Build.Sprite(sky, "Logo", "main_logo").gameObject.AddComponent<AniPongPong>();
	}
}
