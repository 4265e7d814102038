/*
 * Builds and refreshes a grid of content cells for one contents type ("consonant", "consists" or
 * "subjectword") and routes user actions from those cells to the MainUIManager. SetInfos sizes the
 * background, loads the matching atlas, and then creates, reuses or hides child cells, giving each
 * its package and single id. The cells sit at child indices 1 through the content count, and every
 * loop here walks that range, so the child count must stay above the content count. Delete mode,
 * purchase refresh and download cancel are applied to each cell in that range. Atlas textures are
 * unloaded on disable and loaded again on enable.
 */
using UnityEngine;
using System.Collections;

public class ContentsGroupManager : MonoBehaviour, KidsLockListener
{
	public Transform springPanel;
	public GameObject contents;
	public CategoryBanner banner;
	public MoveNextMenu nextMenu;
	public AniMainCrong aniCrong;
	public AniMainPororo aniPororo;
	public AniMainEdie aniEdie;
	public UISprite menuBackground;
	public Transform menuBottom;
	public Transform before;
	public Transform	after;	
	public UISprite deleteBtn;
	
	private MainUIManager uiManager;
	private string contentsType;
	private Category category;
	private Packages package;
	
	private UIAtlas preAtlas;
	
	private bool isDeleteMode = false;
	private bool purchased = false;
	private bool isEnable = true;
	
	/// <summary>
	/// Dev mode always reports 8 cells; otherwise the count is the size of the word dictionary for
	/// the type, and every cell loop relies on it.
	/// </summary>
	private int GetContentsCount(string contentsType)
	{
		if (AppAgent.IsDevMode)
		{
			return 8;
		}
		return InstanceDB.Instance.GetWordDic(contentsType).Count;
	}
	
	/// <summary>
	/// The manager is stored only on the first call, so ChangeContents can pass null and keep the
	/// existing one.
	/// </summary>
	public void SetInfos(MainUIManager uiManager, string contentsType, Category category) 
	{
		if (this.uiManager == null)
		{
			this.uiManager = uiManager;
		}
		isDeleteMode = false;
		
		this.contentsType = contentsType;
		this.category = category;
		int total = GetContentsCount (contentsType);
		// Three cells per row, with two extra slots counted in; for example, total 8 gives
		// ceil(10/3) = 4 rows, so 4*286+60 = 1204.
		menuBackground.height = (int)Mathf.Ceil((total + 2) / 3f) * 286 + 60;
		
		StartCoroutine(SetBottom());
		
		nextMenu.ChangeMenu(contentsType);
		// The next-menu object is moved out while cells are counted and indexed, so it is not
		// taken for a cell, and it is put back at the end.
		nextMenu.transform.parent = springPanel;
		
		GetComponent<UIGrid>().Reposition();
		
		// With no category or package list the id is -1, and the later code uses the package
		// without a null check.
		int packageID = category == null || category.Packages == null ? -1 : category.Packages[0];
		package = InstanceDB.Instance.GetPackage(packageID);
		
		UIAtlas atlas = null;
		if (AppAgent.USE_CATEGORY_SUBJECTWORD)
		{
			if (contentsType == "consonant") atlas = GetAtlas("ContentsConsonant");
			else if (contentsType == "consists") atlas = GetAtlas("ContentsConsists");
			else if (contentsType == "subjectword") atlas = GetAtlas("ContentsSubjectWord");
		}
		else
		{
			atlas = GetAtlas(contentsType == "consonant" ? "ContentsConsonant" : "ContentsConsists");
		}
		// The previous atlas texture is unloaded only when the atlas changes, so reloading the
		// same type keeps its texture.
		if (preAtlas != null && atlas.name != preAtlas.name)
		{
			Resources.UnloadAsset(preAtlas.spriteMaterial.mainTexture);
		}
		preAtlas = atlas;
		
		if (transform.childCount > 2)
		{
			// Reuse existing cells: add only the missing ones, hide surplus ones, or re-show all
			// when the count matches exactly; the lesson cells are shown again below.
			if (transform.childCount	< total + 1)
			{
				// Adds only the cells from the current child count up to the content count, each
				// named with its two-digit index prefix.
				for (int i = transform.childCount; i <= total; i++)
				{
					GameObject content = NGUITools.AddChild(gameObject, contents);
					content.GetComponent<UiContents>().SetManager(this);
					content.name = i.ToString("00.") + content.name;
				}
			}
			else if (transform.childCount > total + 1)
			{
				// Surplus cells are hidden rather than destroyed, so a later larger type can reuse
				// them.
				for (int i = total + 1; i < transform.childCount; i++)
				{
					transform.GetChild(i).gameObject.SetActive(false);
				}	
			}
			else
			{
				for (int i = 0; i < transform.childCount; i++)
				{
					transform.GetChild(i).gameObject.SetActive(true);
				}		
			}
			
			// Each cell gets the single at position i-1, or -1 past the end of Singles; for
			// example, 5 singles and 8 cells give -1 to cells 6 to 8.
			for (int i = 1; i <= total; i++)
			{
				GameObject go = transform.GetChild(i).gameObject;
				go.SetActive(true);
				if (package.Singles.Count >= i)
				{
					go.GetComponent<UiContents>().SetInfos(package, atlas, contentsType, i, package.Singles[i-1]);
				}
				else
				{
					go.GetComponent<UiContents>().SetInfos(package, atlas, contentsType, i, -1);
				}
			}
		}
		else
		{
			// First build: one new cell per content, with the manager set before its info.
			for (int i = 1; i <= total; i++)
			{
				GameObject content = NGUITools.AddChild(gameObject, contents);
				content.GetComponent<UiContents>().SetManager(this);
				if (package.Singles.Count >= i)
				{
					content.GetComponent<UiContents>().SetInfos(package, atlas, contentsType, i, package.Singles[i-1]);
				}
				else
				{
					content.GetComponent<UiContents>().SetInfos(package, atlas, contentsType, i, -1);
				}
				content.name = i.ToString("00.") + content.name;
			}
		}
		SetBanner(package.Purchased);
		
		SetDeleteButton();
		
		nextMenu.transform.parent = this.transform;
		GetComponent<UIGrid>().Reposition();
	}
	
	/// <summary>
	/// Reloads the atlas that OnDisable unloaded and puts the main atlas texture back on the
	/// character sprite; a purchase that arrived while disabled is replayed here.
	/// </summary>
	void OnEnable()
	{
		isEnable = true;
		if (string.IsNullOrEmpty(contentsType)) return;
		
		if (AppAgent.USE_CATEGORY_SUBJECTWORD)
		{
			if (contentsType == "consonant") preAtlas = GetAtlas("ContentsConsonant");
			else if (contentsType == "consists") preAtlas = GetAtlas("ContentsConsists");
			else if (contentsType == "subjectword") preAtlas = GetAtlas("ContentsSubjectWord");
		}
		else
		{
			preAtlas = GetAtlas(contentsType == "consonant" ? "ContentsConsonant" : "ContentsConsists");
		}
		
		aniCrong.GetComponent<UISprite>().atlas.spriteMaterial.mainTexture = ResourceLoader.GetMainAtlas();
		
		if (purchased)
		{
			PurchaseSuccess();
		}
		purchased = false;
	}
	
	/// <summary>
	/// Frees the contents and character textures while hidden; OnEnable loads them again.
	/// </summary>
	void OnDisable()
	{
		isEnable = false;
		if (preAtlas != null)
		{
			Resources.UnloadAsset(preAtlas.spriteMaterial.mainTexture);
		}
		Resources.UnloadAsset(aniCrong.GetComponent<UISprite>().atlas.spriteMaterial.mainTexture);
	}
	
	private UIAtlas GetAtlas(string contentsType)
	{
		// The argument is an atlas name: it loads the prefab from "ContentsAtlas/" and assigns its
		// texture from ResourceLoader.
		UIAtlas atlas = (Resources.Load("ContentsAtlas/" + contentsType) as GameObject).GetComponent<UIAtlas>();
		atlas.spriteMaterial.mainTexture = ResourceLoader.GetContentsAtlas(contentsType);
		return atlas ;
	}
	
	/// <summary>
	/// Places the bottom piece 355 units below the background's lower edge under one parent, then
	/// moves it to the other parent a frame later; for example, y 0 and height 1204 give -1559.
	/// </summary>
	private IEnumerator SetBottom()
	{
		menuBottom.parent = before;
		menuBottom.localPosition = new Vector3(0f, menuBackground.transform.localPosition.y - menuBackground.height - 355f, 0f);
		yield return null;
		menuBottom.parent = after;
	}
	
	/// <summary>
	/// Before purchase, shows the category's own banner if it has an image; after purchase, shows
	/// the global banner list if it is not empty.
	/// </summary>
	private void SetBanner(bool isPurchase)
	{
		if(isPurchase == false) {
			if(category == null || category.BannerImg==string.Empty) {
				Util.SetActive(banner, false);
			}	else {
				Util.SetActive(banner, true);
				banner.SetInfo(this, category);
			}
		} else {
			if(AppData.Instance.bannerList == null || AppData.Instance.bannerList.Count == 0) {
				Util.SetActive(banner, false);
			}	else {
				Util.SetActive(banner, true);
				banner.SetInfo(this, AppData.Instance.bannerList);
			}
		}
	}
	
	/// <summary>
	/// With nothing left to delete, it shows a toast and flips delete mode again.
	/// </summary>
	public void DeleteContents()
	{
		if (ExistDeleteContents() == false)
		{
			ExternalInterface.Instance.ShowToast("삭제할 콘텐츠가 없습니다.");
			ResetDeleteMode();
		}
	}
	
	private void SetDeleteButton()
	{
		deleteBtn.spriteName = isDeleteMode ? "main_delete_dim" : "main_delete_n";
		deleteBtn.GetComponent<AniButtonPress>().enabled = !isDeleteMode;
	}
	
	/// <summary>
	/// Any running download or unzip is cancelled in the download manager and in each cell before
	/// delete mode is toggled.
	/// </summary>
	void SetDeleteMode()
	{
		if (DownloadManager.Instance.IsDownloading() || IsUnzipping())
		{
			DownloadManager.Instance.CancelAllDownload();
			CancelAllDownload();
		}
		
		SetDeleteModeForExecuter();
	}
	
	/// <summary>
	/// Delete mode changes only when at least one cell has content; otherwise only a toast is
	/// shown.
	/// </summary>
	public void SetDeleteModeForExecuter()
	{
		if (ExistDeleteContents() == false)
		{
			ExternalInterface.Instance.ShowToast("삭제할 콘텐츠가 없습니다.");
		}
		else
		{
			ResetDeleteMode();
		}
	}
	
	private void ResetDeleteMode()
	{
		// Flips the mode, then updates the button and every cell, so the button and cells stay in
		// step.
		isDeleteMode = !isDeleteMode;
		SetDeleteButton();
		
		int total = GetContentsCount(contentsType);
		for (int i = 1; i <= total; i++)
		{
			GameObject go = transform.GetChild(i).gameObject;
			go.GetComponent<UiContents>().SetDeleteMode(isDeleteMode);
		}
	}
	
	private bool ExistDeleteContents()
	{
		int total = GetContentsCount(contentsType);	
		for (int i = 1; i <= total; i++)
		{
			GameObject go = transform.GetChild(i).gameObject;
			if (go.GetComponent<UiContents>().ExistContents())
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// The flag is always set; with no type yet or while disabled, the refresh waits for OnEnable.
	/// </summary>
	public void PurchaseSuccess()
	{
		purchased = true;
		if (contentsType == null || contentsType == string.Empty || isEnable == false)
		{
			return;
		}
		
		int total = GetContentsCount(contentsType);
		for (int i = 1; i <= total; i++)
		{
			transform.GetChild(i).GetComponent<UiContents>().RefreshStatus();
		}
		
		SetBanner(true);
		
		GetComponent<UIGrid>().Reposition();
	}
	
	public void PlayContents(Single contentsInfo)
	{
		uiManager.PlayContents(contentsInfo);
	}
	
	public bool IsRunnable()
	{
		return uiManager.IsRunnable();
	}
	
	/// <summary>
	/// Cycles consonant → consists → subjectword → consonant when subject words are on, or
	/// consonant ↔ consists when they are off, switching which character appears; then it scrolls
	/// the spring panel to y -1440, adding the panel if it is missing.
	/// </summary>
	public void ChangeContents()
	{
		if (contentsType == "consonant")
		{
			aniCrong.Appear();
			aniPororo.Disappear();
			aniEdie.Disappear();
			SetInfos(null, "consists", uiManager.GetCategory(Word.PACKAGE_CONSISTS));
		}
		else if (AppAgent.USE_CATEGORY_SUBJECTWORD && contentsType == "consists")
		{
			aniPororo.Disappear();
			aniCrong.Disappear();
			aniEdie.Appear();
			SetInfos(null, "subjectword", uiManager.GetCategory(Word.PACKAGE_SUBJECTWORD));
		}
		else if (AppAgent.USE_CATEGORY_SUBJECTWORD && contentsType == "subjectword" ||
				(AppAgent.USE_CATEGORY_SUBJECTWORD == false && contentsType == "consists"))
		{
			aniPororo.Appear();
			aniCrong.Disappear();
			aniEdie.Disappear();
			SetInfos(null, "consonant", uiManager.GetCategory(Word.PACKAGE_CONSONANT));
		}
		
		SpringPanel sp = springPanel.GetComponent<SpringPanel>();
		if (sp == null)
		{
			sp = springPanel.gameObject.AddComponent<SpringPanel>();
		}
		sp.target = new Vector3(0f, -1440f, 0f);
		sp.enabled = true;
	}
	
	public void OpenPurchasePopup()
	{
		// An already purchased package never opens the popup.
		if(package.Purchased == true) {
			return;
		}
		uiManager.OpenPurchasePopup(category);
	}
	
	/// <summary>
	/// When the kids lock is on, this object is passed as listener and the purchase continues
	/// through SuccessEvent.
	/// </summary>
	public void PurchaseCategory()
	{
		if(ExternalInterface.Instance.ShowKidslock())
			uiManager.OpenKidslockPopup(this);
		else
			SuccessEvent();
	}

	/// <summary>
	/// The product is looked up by the category's display order; without a connection only a toast
	/// is shown.
	/// </summary>
	public void SuccessEvent()
	{
		if(HttpInstance.Instance.CheckForInternetConnection())
		{
			Products productInfo = InstanceDB.Instance.GetMainProducts(category.DisplayOrder);
			ExternalInterface.Instance.Purchase(productInfo.GetStoreIAPInfo(), category.Name);
		}
		else
		{
			ExternalInterface.Instance.ShowToast("네트워크에 연결할 수 없습니다. 네트워크 상태 확인 후 다시 시도해주세요.");
		}	
	}
	
	public void OpenWordPopup()
	{
		if (contentsType == "consonant")
		{
			uiManager.OpenWordPopup(Word.WORD_MODE_CONSONANT);
		}
		else if (contentsType == "consists")
		{
			// Consists words need a purchase first; otherwise the purchase popup opens.
			if (package.Purchased)
			{
				uiManager.OpenWordPopup(Word.WORD_MODE_CONSISTS);
			}
			else
			{
				OpenPurchasePopup();
			}
		}
		else if (contentsType == "subjectword")
		{
			uiManager.OpenWordPopup(Word.WORD_MODE_SUBJECTWORD);
		}
	}
	
	public void OpenMyWordPopup()
	{
		uiManager.OpenWordPopup(Word.WORD_MODE_MY_WORD);
	}
	
	public void CancelAllDownload()
	{
		int total = GetContentsCount(contentsType);
		for (int i = 1; i <= total; i++)
		{
			GameObject go = transform.GetChild(i).gameObject;
			go.GetComponent<UiContents>().CancelAllDownload();
		}	
	}
	
	public void StopDownload(IInfoExecuter executer)
	{
		uiManager.StopDownload(executer);
	}
	
	public void UpdateContents(UpdateExecuter updateExecuter)
	{
		uiManager.UpdateContents(updateExecuter);
	}
	
	public void OpenReviewPopup()
	{
		uiManager.OpenReviewPopup();
	}
	
	/// <summary>
	/// True as soon as any cell reports an unzip in progress.
	/// </summary>
	public bool IsUnzipping()
	{
		int total = GetContentsCount(contentsType);
		for (int i = 1; i <= total; i++)
		{
			GameObject go = transform.GetChild(i).gameObject;
			if (go.GetComponent<UiContents>().IsUnzipping())
			{
				return true;
			}
		}
		return false;
	}
}
