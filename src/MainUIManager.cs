/*
 * Drives the main menu screen, where three buttons each open a content menu with their own
 * character animation. The runnable flag turns false in OpenContentsMenu and true again in
 * InitContentsMenu. While it is false, the open, play, home and word actions are ignored. Most
 * actions forward to the MainManager from SetManager, so SetManager has to be called before any of
 * them. menuTop and menuBottom are moved between spriteGroup and contentsImages as the screen is
 * activated, deactivated or reset.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class MainUIManager : MonoBehaviour, KidsLockListener {
	
	public Transform consonant;
	public Transform consists;
	public Transform subjectword;
	
	public Transform spriteGroup;
	
	public GameObject menuAnimator;
	
	public Transform reversePosition;
	
	public Transform menuTop;
	public Transform menuBottom;
	
	public ContentsGroupManager contentsManager;
	public UIPanel contentsImages;
	public AniMainPororo aniPororo;
	public AniMainCrong aniCrong;
	public AniMainEdie aniEdie;
	
	/// <summary>
	/// Set by the Open method that was pressed and used by MenuOpenEnd, so MenuOpenEnd expects one
	/// of those methods to have run first.
	/// </summary>
	AniMainCharacter aniCharacter;
	
	MainManager manager;
	
	bool isSubPage = false;
	
	bool runnable = true;
	
	void OnEnable(){
		// The background loads only when none is set, so the texture that OnDisable unloads and
		// clears is reloaded on the next enable.
		if (menuTop.gameObject.GetComponent<UITexture>().mainTexture == null) {
			menuTop.gameObject.GetComponent<UITexture>().mainTexture = ResourceLoader.GetMainBg();
		}
	}
	
	void OnDisable(){
		Resources.UnloadAsset(menuTop.gameObject.GetComponent<UITexture>().mainTexture);
		menuTop.gameObject.GetComponent<UITexture>().mainTexture = null;
	}
	
	public bool IsSubPage () {
		return isSubPage;
	}
	
	public void SetManager (MainManager manager) {
		this.manager = manager;
	}
	
	public void Active (bool isActive) {
		gameObject.SetActive(isActive);
		if (isActive) {
			// The object is activated first because a coroutine cannot start on an inactive
			// object, and the reparenting then waits one frame.
			StartCoroutine(SetUIForActive());
		} else {
			menuTop.parent = contentsImages.transform;
			menuBottom.parent = contentsImages.transform;
		}
	}
	
	IEnumerator SetUIForActive () {
		yield return null;
		menuTop.parent = spriteGroup;
		menuBottom.parent = spriteGroup;
	}
	
	public void OpenConsonant () {
		if (runnable == false) {
			return;
		}
		// The pressed button is taken out of spriteGroup, and GoToHomeForDownload puts it back.
		consonant.parent = gameObject.transform;
		aniCharacter = aniPororo;
		OpenContentsMenu("consonant", Word.PACKAGE_CONSONANT);
	}
	
	public void OpenConsists () {
		if (runnable == false) {
			return;
		}
		consists.parent = gameObject.transform;
		aniCharacter = aniCrong;
		OpenContentsMenu("consists", Word.PACKAGE_CONSISTS);
	}
	
	public void OpenSubjectWord () {
		if (runnable == false) {
			return;
		}
		subjectword.parent = gameObject.transform;
		aniCharacter = aniEdie;
		OpenContentsMenu("subjectword", Word.PACKAGE_SUBJECTWORD);
	}
	
	public Category GetCategory (int categoryId) {
		return InstanceDB.Instance.GetCategory(categoryId);
	}
	
	void OpenContentsMenu (string contentsType, int categoryId) {
		
		manager.GoToContentsMenu();
		
		runnable = false;
		isSubPage = true;
		
		consonant.GetComponent<Collider>().enabled = false;
		consists.GetComponent<Collider>().enabled = false;
		subjectword.GetComponent<Collider>().enabled = false;
		
		// The tween target Y is 1440 plus half the extra screen height, e.g. a ScreenHeight of 720
		// gives 1440 and 900 gives 1530.
		menuAnimator.GetComponent<TweenPosition>().to = new Vector3(0, 1440 + (AppData.Instance.ScreenHeight - 720) / 2, 0);
		menuAnimator.GetComponent<TweenPosition>().Play(true);
		
		contentsManager.SetInfos(this, contentsType, GetCategory(categoryId));
	}
	
	public void MenuOpenEnd () {
		menuTop.parent = spriteGroup;
		
		aniCharacter.Appear();
		
		// chargePopup is the value stored by ApiLoader's A/B test step.
		if (AppData.Instance.chargePopup == "main") {
			manager.OpenEventPopup();
		}
	}
	
	public void InitContentsMenu (ContentsMenu contentsMenu) {
		contentsMenu.transform.parent = spriteGroup;
		runnable = true;
	}
	
	public void PurchaseSuccess () {
		contentsManager.PurchaseSuccess();
	}
	
	public void PlayContents (Single contentsInfo) {
		
		if (runnable == false) {
			return;
		}
		
		manager.StartContentsPlay(contentsInfo);
	}
	
	
	public void GoToHome () {
		
		if (runnable == false) {
			return;
		}
		
		// While a download or unzip is running, the home transition is not done here but passed to
		// StopDownload inside a HomeExecuter.
		if (DownloadManager.Instance.IsDownloading() || contentsManager.IsUnzipping()) {
			StopDownload(new HomeExecuter(this));
			return;
		}
		
		GoToHomeForDownload();
	}
	
	/// <summary>
	/// Undoes OpenContentsMenu: it puts the buttons back, turns their colliders on, hides all three
	/// characters and plays the menu tween backward. The SpringPanel is moved only when that
	/// component exists.
	/// </summary>
	public void GoToHomeForDownload () {
		isSubPage = false;
		consists.parent = spriteGroup;
		consonant.parent = spriteGroup;
		subjectword.parent = spriteGroup;
		
		consists.GetComponent<Collider>().enabled = true;
		consonant.GetComponent<Collider>().enabled = true;
		subjectword.GetComponent<Collider>().enabled = true;
		
		aniPororo.Disappear();
		aniCrong.Disappear();
		aniEdie.Disappear();
		
		if (reversePosition.GetComponent<SpringPanel>() != null) {
			reversePosition.GetComponent<SpringPanel>().target = new Vector3(0, -1440, 0);
			reversePosition.GetComponent<SpringPanel>().enabled = true;
		}
		
		menuAnimator.GetComponent<TweenPosition>().Play(false);
	}
	
	public void ResetUISky () {
		menuTop.parent = contentsImages.transform;
	}
	
	public bool IsRunnable () {
		return runnable;
	}
	
	public void OpenWordPopup (int mode) {
		
		if (runnable == false) {
			return;
		}
		
		// As in GoToHome, an active download or unzip sends the request to StopDownload, wrapped
		// in a WordExecuter.
		if (DownloadManager.Instance.IsDownloading() || contentsManager.IsUnzipping()) {
			StopDownload(new WordExecuter(manager, mode));
			return;
		}
		
		manager.OpenWordPopup(mode);
	}
	
	public void OpenPurchasePopup (Category category) {
		manager.OpenPurchasePopup(category);
	}
	
	void OpenFullPacakgePurchasePopup () {
		manager.OpenFullPacakgePurchasePopup();
	}
	
	public void OpenKidslockPopup (KidsLockListener kidslockListener) {
		manager.OpenKidslockPopup(kidslockListener);
	}
	
	/// <summary>
	/// When ShowKidslock returns true, the kids lock popup opens with this object as its listener,
	/// and SuccessEvent then opens the settings.
	/// </summary>
	void OpenSettingPopup () {
		if(ExternalInterface.Instance.ShowKidslock())
			OpenKidslockPopup(this);
		else
			SuccessEvent();
	}
	
	public void SuccessEvent () {
		manager.OpenSettingPopup();
	}
	
	public void CancelAllDownload () {
		contentsManager.CancelAllDownload();
	}
	
	public void StopDownload (IInfoExecuter executer) {
		manager.StopDownload(executer);
	}
	
	public void UpdateContents (UpdateExecuter updateExecuter) {
		manager.UpdateContents(updateExecuter);
	}
	
	public void OpenReviewPopup () {
		manager.OpenReviewPopup();
	}
}
