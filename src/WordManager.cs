/*
 * Runs the word-card popup. SetInfos must be called first: it stores the MainManager and its
 * UIRoot, starts the opening scale animation and, based on the mode's word type, shows either the
 * camera-backed personal card panel ("myword") or the category title and card panels. Arrow
 * presses are routed to the sub-manager that mode set up. Opening resizes the root for the screen
 * aspect, and Close restores the height saved in SetInfos. The info-popup and camera-mode flags
 * decide what the back button closes first.
 */
using UnityEngine;
using System.Collections;

public class WordManager : CommonPopup
{
	/// <summary>
	/// Screen height/width ratios times 100 for 4:3, 3:2 and 16:10 displays, compared against the
	/// rounded ratio in SetResolution.
	/// </summary>
	private const int RESOLUTION_4_3 = 75;
	private const int RESOLUTION_3_2 = 66;
	private const int RESOLUTION_16_10 = 62;
	private const float ANIMATION_FRAME_ADJUST = 1f;

	private MainManager mainManager;

	private UIRoot root;

	public GameObject uiDummy;

	public WordTitleManager titleManager;

	public WordCardManager cardManager;

	public MyWordCardManager myCardManager;

	public CamManager camManager;

	public WordInfoPopup infoPopup;

	public UIPanel uiWordCard;

	public UIPanel uiMyWordCard;

	public UIPanel uiCommon;

	public WordMode wordMode;

	public Transform home;

	public Transform back;

	public Transform trash;

	public GameObject leftArrow;
	
	public GameObject rightArrow;

	private Category category;

	private bool isOpenInfoPopup = false;

	private bool isCameraMode = false;

	/// <summary>
	/// Stays -1 until SetWordCard runs; Refresh replays whatever index is stored here.
	/// </summary>
	private int curWordIdx = -1;

	private int orgHeight;

	private float resolution;

	/// <summary>
	/// Keeps the button shift in SetResolution to a single application even if the method runs
	/// again.
	/// </summary>
	private bool repositionEnd = false;

	public void SetInfos(MainManager mainManager, PopupManager popupManager, int mode)
	{
		this.mainManager = mainManager;
		this.root = mainManager.root;
		// Saved so that Close can restore the root height that SetResolution overrides.
		orgHeight = root.minimumHeight;
		SetPopupManager(popupManager, null);
		
		StartCoroutine(OpenPopup());

		// Puts the word-common texture on the home sprite's atlas material; GoToHome unloads it
		// again.
		home.GetComponent<UISprite>().atlas.spriteMaterial.mainTexture = ResourceLoader.GetWordCommon();
		leftArrow.SetActive(false);
		rightArrow.SetActive(true);
		
		this.wordMode = WordMode.GetWordMode(mode);
		uiCommon.gameObject.SetActive(true);
		// "myword" uses personal cards and the camera; every other mode loads the Category for the
		// mode id and drives the title and card managers.
		if (wordMode.wordType == "myword") {
			uiMyWordCard.gameObject.SetActive (true);
			myCardManager.SetManager (this, wordMode);
			camManager.SetManager (this);
		} else {
			uiWordCard.gameObject.SetActive (true);
			this.category = InstanceDB.Instance.GetCategory (mode);
			this.titleManager.SetManager (this, category, wordMode);
			this.cardManager.SetManager (this, wordMode);
		}
		background.mainTexture = ResourceLoader.GetWordBg(wordMode.wordType);
		background.alpha = 1f;

		Resources.UnloadUnusedAssets();
	}

	private IEnumerator OpenPopup()
	{
		// Grows by 0.05 per frame, so from scale 0 this takes 20 frames; the scale is then set to
		// exactly 1 to remove any float overshoot.
		while(uiDummy.transform.localScale.x < 1f)
		{
			yield return null;
			uiDummy.transform.localScale += new Vector3(0.05f, 0.05f, 0f)*ANIMATION_FRAME_ADJUST;
		}
		
		// Runs only after the animation, so the root size and button shifts apply once the popup
		// is full size.
		SetResolution ();
		
		uiDummy.transform.localScale = new Vector3(1f, 1f, 1f);

		//오프닝 애니메이션 처리 후 터치 충돌체를 0,0,0 밖으로 옮긴다.
		yield return new WaitForSeconds (1f);

		(this.GetComponent<Collider>() as BoxCollider).center = new Vector3(0f, 0f, -100f);
	}

	private void SetResolution() {
		float width = Screen.width;
		float height = Screen.height;

		// Height over width as a rounded percentage, for example 1024x768 gives 75 and 960x640
		// gives 67.
		resolution = Mathf.Round(height / width * 100);

		// Rounded ratios from 68 to 82 count as 4:3 and get a 760-unit root. This test runs first,
		// so 68, which also lies in the 3:2 window, is treated as 4:3.
		if(resolution-8f < RESOLUTION_4_3 && resolution+8f > RESOLUTION_4_3) {
			root.minimumHeight = 760;
			root.maximumHeight = 760;
			root.manualHeight = 760;
			
			if(repositionEnd)
				return;
			repositionEnd = true;
			// Home and back move right and trash moves left; with no back button the method
			// returns before trash is moved.
			home.localPosition = new Vector3(home.localPosition.x + 100, home.localPosition.y, home.localPosition.z);
			if(back == null)
				return;
			back.localPosition = new Vector3(back.localPosition.x + 100, back.localPosition.y, back.localPosition.z);
			trash.localPosition = new Vector3(trash.localPosition.x - 100, trash.localPosition.y, trash.localPosition.z);
		} else {
			root.minimumHeight = 720;
			root.maximumHeight = 720;
			root.manualHeight = 720;

			if(repositionEnd)
				return;
			repositionEnd = true;
			// In this branch, 64 to 67 get the 3:2 shift of 100, and 60 to 63 get the 16:10 shift
			// of 50. Any other ratio, such as 56 for 1280x720, leaves the buttons in place.
			if(resolution-3f < RESOLUTION_3_2 && resolution+3f > RESOLUTION_3_2) {
				home.localPosition = new Vector3(home.localPosition.x + 100, home.localPosition.y, home.localPosition.z);
				if(back == null)
					return;
				back.localPosition = new Vector3(back.localPosition.x + 100, back.localPosition.y, back.localPosition.z);
				trash.localPosition = new Vector3(trash.localPosition.x - 100, trash.localPosition.y, trash.localPosition.z);
			} else if(resolution-3f < RESOLUTION_16_10 && resolution+3f > RESOLUTION_16_10) {
				home.localPosition = new Vector3(home.localPosition.x + 50, home.localPosition.y, home.localPosition.z);
				if(back == null)
					return;
				back.localPosition = new Vector3(back.localPosition.x + 50, back.localPosition.y, back.localPosition.z);
				trash.localPosition = new Vector3(trash.localPosition.x - 50, trash.localPosition.y, trash.localPosition.z);
			}

		}

	}

	public override void Close()
	{
		root.minimumHeight = orgHeight;
		root.maximumHeight = orgHeight;
		root.manualHeight = orgHeight;
		
		// Releases the background texture loaded in SetInfos before the base popup closes.
		Resources.UnloadAsset (background.mainTexture);
		Resources.UnloadUnusedAssets();

		base.Close();
	}

	public void MoveLeft()
	{
		if (wordMode.wordType == "myword") {
			myCardManager.MoveLeft ();
		} else {
			titleManager.MoveLeft ();
		}
	}

	public void MoveRight()
	{
		if (wordMode.wordType == "myword") {
			myCardManager.MoveRight ();
		} else {
			titleManager.MoveRight ();
		}
	}

	public void SetWordCard(int wordIdx)
	{
		this.curWordIdx = wordIdx;
		this.cardManager.SetWordCard(wordIdx);
		// Sounds are looked up one-based, so card index 0 plays sound 1.
		PlaySound (wordMode.GetSound (wordIdx + 1));
	}

	public void Refresh()
	{
		SetWordCard (curWordIdx);
	}
	
	public void PlaySound(AudioClip sound)
	{
		if (sound == null) return;
		// A pan level of 0 plays the clip as 2D sound, independent of position.
		audio.panLevel = 0f;
		audio.clip = sound;
		audio.Play();
		Resources.UnloadUnusedAssets();
	}

	private void GoToHome()
	{
		// MainManager is told first, then the word-common and fairy textures are unloaded before
		// closing.
		mainManager.CloseWordPopup();

		Resources.UnloadAsset (home.GetComponent<UISprite>().atlas.spriteMaterial.mainTexture);
		Resources.UnloadAsset (ResourceLoader.GetWordFairy1());

		Close ();
	}

	public void OpenCameraMode(MyWordCardItem cardItem)
	{
		// This flag lets the back button leave camera mode before it closes the popup.
		isCameraMode = true;
		PlaySound (Resources.Load<AudioClip>("Mp3/Word/common/button"));
		uiCommon.gameObject.SetActive(false);
		myCardManager.SetActive (false);
		camManager.SetActive (true, cardItem);
	}

	public void CloseCameraMode(MyWordCardItem cardItem)
	{
		isCameraMode = false;
		uiCommon.gameObject.SetActive(true);
		myCardManager.SetActive (true);
		camManager.SetActive (false, cardItem);
	}

	public void OpenDeletePopup(MyWordCardItem cardItem)
	{
		PlaySound (Resources.Load<AudioClip>("Mp3/Word/common/button"));
		isOpenInfoPopup = true;
		// The same info popup serves deleting a card (true) and saving from the camera manager
		// (false).
		infoPopup.SetInfos(this, true, cardItem);
	}

	public void OpenSavePopup(CamManager camManager)
	{
		isOpenInfoPopup = true;
		infoPopup.SetInfos(this, false, camManager);
	}

	public void OpenPurchasePopup(Category category)
	{
		mainManager.OpenPurchasePopup (category);
	}

	public void PurchaseSuccess()
	{
		// Ignored while the popup is inactive.
		if (!gameObject.activeSelf){return;}
		
		titleManager.PurchaseSuccess ();
	}

	public void OpenWordCardDownloadPopup(Category category)
	{
		mainManager.OpenWordCardDownloadPopup (category, this);
	}

	public void CloseInfoPopup()
	{
		isOpenInfoPopup = false;
		infoPopup.gameObject.SetActive (false);
	}

	/// <summary>
	/// Handles the back button in priority order: when the popup manager holds more than one popup,
	/// it calls CloseFirst; otherwise it closes the info popup, then camera mode, then the whole
	/// word popup. Returns false only when the popup is inactive and nothing was closed.
	/// </summary>
	public bool BackButtonProcess()
	{
		if (manager.popupList.Count > 1) 
		{
			manager.CloseFirst ();
			return true;
		}

		if (isOpenInfoPopup) 
		{
			CloseInfoPopup ();
			return true;
		}

		if (isCameraMode) 
		{
			CloseCameraMode (null);
			return true;
		}

		if (gameObject.activeSelf) 
		{
			GoToHome ();
			return true;
		}

		return false;
	}
}
