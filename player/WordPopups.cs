// The word-card popups: WordPopup (consonant, consists and subject words: the title strip over four
// cards) and MyWordPopup (four cards of the user's own photos, and the camera screen that takes
// them). WordManager sits on the root; everything opens inside UIDummy, which it scales up.
using System.Collections.Generic;
using UnityEngine;

public static partial class Popups
{
	public const string TitleItemPrefab = "Prefab/WordTitleItem";

	static GameObject WordPopup(bool my)
	{
		GameObject go = Build.Obj(my ? "MyWordPopup" : "WordPopup");
		go.AddComponent<BoxCollider>().size = new Vector3(1280, 720, 0);
		go.AddComponent<AudioSource>();
		WordManager manager = go.AddComponent<WordManager>();
		manager.background = Build.Child<UITexture>(go.transform, "Background");
		manager.uiDummy = Build.Obj("UIDummy", go.transform);
		manager.uiDummy.transform.localScale = new Vector3(0, 0, 1);
		Transform dummy = manager.uiDummy.transform;

		// Home, back, trash and the arrows, drawn from the WordCommon atlas.
		manager.uiCommon = Build.Child<UIPanel>(dummy, "UICommon");
		Transform common = manager.uiCommon.transform;
		UIAtlas atlas = Asset<UIAtlas>("Image/Atlas/WordCommon");
		manager.home = WordButton(common, "Home", go, "GoToHome", "btn_home", atlas, -570, 300).transform;
		manager.back = WordButton(common, "Back", go, "BackButtonProcess", "btn_back", atlas, -450, 300).transform;
		UISprite trash = WordButton(common, "Trash", null, null, "btn_b02_on_895,11", atlas, 570, 300);
		trash.gameObject.AddComponent<TrashTemp>();
		manager.trash = trash.transform;
		manager.leftArrow = WordButton(common, "LeftArrow", go, "MoveLeft", "btn_left", atlas, -590, 0).gameObject;
		manager.rightArrow = WordButton(common, "RightArrow", go, "MoveRight", "btn_right", atlas, 590, 0).gameObject;

		if (my)
		{
			manager.uiMyWordCard = Build.Child<UIPanel>(dummy, "UIMyWordCard");
			MyWordCards(manager, trash);
			manager.camManager = CameraScreen(manager.uiMyWordCard.transform);
			manager.uiMyWordCard.gameObject.SetActive(false);
		}
		else
		{
			trash.gameObject.SetActive(false);
			manager.uiWordCard = Build.Child<UIPanel>(dummy, "UIWordCard");
			Transform cards = manager.uiWordCard.transform;
			manager.titleManager = Build.Child<WordTitleManager>(cards, "WordTitleManager");
			manager.titleManager.transform.localPosition = new Vector3(0, 230, 0);
			manager.titleManager.titleItem = Resources.Load<GameObject>(TitleItemPrefab);
			manager.cardManager = Build.Child<WordCardManager>(cards, "WordCardManager");
			manager.cardManager.cardList = Cards<WordCardItem>(manager.cardManager.transform, false);
			manager.uiWordCard.gameObject.SetActive(false);
		}

		// The yes/no popup for deleting a photo or saving one.
		manager.infoPopup = Build.Obj("WordInfoPopup", dummy).AddComponent<WordInfoPopup>();
		manager.infoPopup.background = Build.Child<UITexture>(manager.infoPopup.transform, "Background");
		Buttons(manager.infoPopup.transform, manager.infoPopup.gameObject, "ClickYes ClickNo");
		manager.infoPopup.gameObject.SetActive(false);
		return go;
	}

	static UISprite WordButton(Transform parent, string name, GameObject target, string handler, string sprite, UIAtlas atlas, float x, float y)
	{
		UISprite button = Button(parent, name, target, handler, sprite);
		button.atlas = atlas;
		button.transform.localPosition = new Vector3(x, y, 0);
		return button;
	}

	/// <summary>
	/// Four cards in a row, Card1..Card4 (cardList slot = Word.cardNumber - 1). A tap on a card runs
	/// ShowCard. A card has its WordCard (texture; a photo card also its name label and frame) and
	/// the effect sprite that flashes when it turns.
	/// </summary>
	static List<WordCardItem> Cards<T>(Transform parent, bool user) where T : WordCardItem
	{
		List<WordCardItem> list = new List<WordCardItem>();
		for (int i = 0; i < 4; i++)
		{
			GameObject go = Build.Obj("Card" + (i + 1), parent);
			go.transform.localPosition = new Vector3(-450 + 300 * i, -80, 0);
			TapRelay.On(go, go, "ShowCard");
			T item = go.AddComponent<T>();
			UITexture texture = Build.Child<UITexture>(go.transform, "Card");
			item.card = texture.gameObject.AddComponent<WordCard>();
			item.card.texture = texture;
			item.card.isUserCard = user;
			if (user)
			{
				item.card.cardBg = Build.Sprite(texture.transform, "CardBg", "card_bg");
				item.card.photoName = Text(texture.transform, "PhotoName");
				item.card.photoName.transform.localPosition = new Vector3(0, -130, 0);
			}
			UISprite effect = Build.Sprite(go.transform, "Effect", "card_effect");
			effect.alpha = 0;
			item.effect = effect.gameObject.AddComponent<WordCardEffect>();
			list.Add(item);
		}
		return list;
	}

	/// <summary>The user's cards: the arrows and trash are WordManager's; trash toggles delete mode.</summary>
	static void MyWordCards(WordManager manager, UISprite trash)
	{
		MyWordCardManager cards = Build.Child<MyWordCardManager>(manager.uiMyWordCard.transform, "MyWordCardManager");
		manager.myCardManager = cards;
		cards.leftArrow = manager.leftArrow;
		cards.rightArrow = manager.rightArrow;
		cards.deleteButton = trash;
		TapRelay.On(trash.gameObject, cards.gameObject, "DeleteMode");
		cards.label = Text(cards.transform, "Label", "나만의 낱말카드");
		cards.label.transform.localPosition = new Vector3(0, 230, 0);
		cards.cardList = Cards<MyWordCardItem>(cards.transform, true);
		foreach (MyWordCardItem item in cards.cardList)
		{
			Transform t = item.transform;
			item.defaultImg = Build.Sprite(t, "Default", "card_default").gameObject;
			item.customImg = Build.Sprite(t, "Custom", "card_custom").gameObject;
			item.customImg.SetActive(false);
			item.deleteBtn = Build.Sprite(t, "Delete", "btn_delete").gameObject;
			item.deleteBtn.transform.localPosition = new Vector3(110, 130, 0);
			item.deleteBtn.SetActive(false);
			UISprite camera = Build.Sprite(t, "CameraBtn", "btn_camera_n");
			item.cameraBtn = camera.gameObject.AddComponent<AniButtonPress>();
			item.cameraBtn.normalImage = "btn_camera_n";
			item.cameraBtn.pressImage = "btn_camera_p";
		}
	}

	/// <summary>
	/// The camera screen, shown in place of the cards. Shutter stops the live view into a snapshot,
	/// PictureName takes the name (OnInput, then Step3), Save (OnMouseDown, TakeSnapshot) asks to
	/// keep it; a tap on the view (OnMouseDown, ModeChanger) switches cameras.
	/// </summary>
	static CamManager CameraScreen(Transform parent)
	{
		GameObject go = Build.Obj("CamManager", parent);
		CamManager cam = go.AddComponent<CamManager>();
		Transform t = go.transform;
		cam.cameraView = Build.Child<UITexture>(t, "CameraView");
		cam.cameraView.material = Build.Material();
		cam.cameraView.gameObject.AddComponent<BoxCollider>();
		cam.cameraView.gameObject.AddComponent<ModeChanger>().camManager = cam;
		cam.viewCover = Build.Child<UITexture>(t, "ViewCover").gameObject;
		Buttons(t, go, "StopWebCam CameraOnOff CloseCameraMode");

		cam.save = Build.Sprite(t, "Save", "btn_save");
		cam.save.transform.localPosition = new Vector3(500, -250, 0);
		cam.save.gameObject.AddComponent<BoxCollider>();
		TakeSnapshot snapshot = cam.save.gameObject.AddComponent<TakeSnapshot>();
		snapshot.camManager = cam;
		snapshot.snapshotMode = true;
		cam.saveFocus = Build.Sprite(cam.save.transform, "SaveFocus", "btn_save_focus").gameObject;

		cam.keyboard = Build.Sprite(t, "Keyboard", "btn_keyboard");
		cam.keyboard.transform.localPosition = new Vector3(-500, -250, 0);
		cam.keyboardFocus = Build.Sprite(cam.keyboard.transform, "KeyboardFocus", "btn_keyboard_focus").gameObject;
		cam.textInfo = Build.Sprite(t, "TextInfo", "text_01");
		cam.textInfo.transform.localPosition = new Vector3(0, 300, 0);

		cam.pictureName = Build.Child<UIInput>(t, "PictureName");
		cam.pictureName.transform.localPosition = new Vector3(-250, -250, 0);
		cam.pictureName.gameObject.AddComponent<BoxCollider>();
		cam.pictureName.label = Text(cam.pictureName.transform, "Label");
		cam.pictureName.eventReceiver = go;
		cam.pictureName.functionName = "Step3";
		go.SetActive(false);
		return cam;
	}

	/// <summary>The word title WordTitleManager adds per word (renamed by SetInfo, e.g. c_t_01); a tap runs SetWord.</summary>
	static GameObject TitleItem()
	{
		GameObject go = Build.Obj("WordTitleItem");
		go.AddComponent<WordTitleItem>();
		UISprite sprite = Build.Child<UISprite>(go.transform, "Title");
		TapRelay.On(sprite.gameObject, go, "SetWord");
		return go;
	}
}
