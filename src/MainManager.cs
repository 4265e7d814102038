/*
 * Runs the main menu scene. Awake sizes the UI root and clip area to the device aspect ratio. When
 * the intro scene has not already done so, Start initializes the app agent, loads word data and
 * starts an ApiLoader with this object as its callback. It then starts the back-key and
 * background-music coroutines and schedules the event popup. Other components call back in to
 * start and end content playback, report purchases and restores, register push tokens, and confirm
 * dialogs; StopDownload or UpdateContents stores an executer that DialogYes runs once.
 */
using UnityEngine;
using System.Collections;

public class MainManager : MonoBehaviour , IApiLoader , KidsLockListener  {

	public UIRoot root;
	public UIPanel contentsGroup;
	bool reviewPopupFlag = true;

	public MainUIManager uiManager;
	public PopupManager popupManager;
	public WordManager wordPopup;
	public GameObject pororoTV;
	public GameObject header;
	public GameObject tails;

	/// <summary>
	/// Remembers the item passed to StartContentsPlay so EndContentsPlay can notify it; it stays
	/// null until the first play.
	/// </summary>
	private Single contentsInfo;
	
	void Awake () {
		if(!AppAgent.IsIntroStart){
			// Converts the real height into a 1280-wide coordinate space, for example
			// 1080*1280/1920 = 720, or 1200*1280/1920 = 800 on a taller screen.
			AppData.Instance.ScreenHeight = Screen.height*1280/Screen.width;
		}

		root.minimumHeight = AppData.Instance.ScreenHeight;
		root.maximumHeight = AppData.Instance.ScreenHeight;
		root.manualHeight = AppData.Instance.ScreenHeight;
		// The clip area keeps the fixed width, takes the full scaled height and is shifted down by
		// half of the height beyond Constants.SCREEN_HEIGHT.
		contentsGroup.clipRange = new Vector4(0f, -(AppData.Instance.ScreenHeight-Constants.SCREEN_HEIGHT)/2f, Constants.SCREEN_WIDTH, AppData.Instance.ScreenHeight);

		// Only screens taller than 750 move the header, proportionally to the height: at 800 it
		// sits at about 302*800/720*0.98, roughly 328.
		if(AppData.Instance.ScreenHeight > 750)
		{
			header.transform.localPosition = new Vector3(0,302*AppData.Instance.ScreenHeight/720*0.98f,0);
		}
		Util.Log(contentsGroup.clipRange);
		Util.Log(Screen.height+":"+Screen.width+":"+AppData.Instance.ScreenHeight);
	}

	void Start () {
		// When the intro scene already ran, agent setup, word loading and API loading are skipped
		// here.
		if(!AppAgent.IsIntroStart) {
			ExternalInterface _ei = ExternalInterface.Instance;
			AppAgent.Init(_ei.GetDeviceId(), _ei.GetMarket(), _ei.GetVersion(), _ei.GetLocale());

			if(AppAgent.IsDeviceTest){
				gameObject.AddComponent<Installer>();
			}

			InstanceDB.Instance.LoadWordInfos();
			
			gameObject.AddComponent<ApiLoader>().LoadStart(this);
		}
		NativeManager.Instance.introManager = null;
		RegisterGCM();
		uiManager.SetManager(this);
		StartCoroutine(CheckBackButton());

		PlayBGM();

		// A chargePopup value of "main" suppresses the delayed event popup for this scene.
		if(AppData.Instance.chargePopup != "main")
		{
			Invoke("OpenEventPopup", AppData.Instance.PopupDelay);
		}
		
		// In the editor the method returns before ResourceLoader.UnuseIntro runs.
		if(Application.isEditor){
			return;
		}
		ResourceLoader.UnuseIntro();
	}
	
	public void GoToContentsMenu () {
		
	}
	
	int eventPopupCnt = 0;

	public void OpenEventPopup () {
		// Nothing is shown while a download is running. Otherwise only the first matching branch
		// below opens a popup.
		if(DownloadManager.Instance.IsDownloading()) return;

		Util.LogError("USE_CATEGORY_SUBJECTWORD : " + AppAgent.USE_CATEGORY_SUBJECTWORD);
		Util.LogError("FullPackagePurchased : " + AppData.Instance.FullPackagePurchased);
		Util.LogError("FullPackageV2Purchased : " + AppData.Instance.FullPackageV2Purchased);
		Util.LogError("IsOpenThirdDCEvent : " + InstanceDB.Instance.IsOpenThirdDCEvent());
		Util.LogError("IsOpenDCEvent : " + InstanceDB.Instance.IsOpenDCEvent());

		if(InstanceDB.Instance.IsOpenDCEvent()&& AppAgent.USE_CATEGORY_SUBJECTWORD && AppData.Instance.eventList.Count>0){
			popupManager.OpenDCEventPopup(AppData.Instance.eventList[0]);
		}else if(AppAgent.USE_CATEGORY_SUBJECTWORD && AppData.Instance.FullPackagePurchased && !AppData.Instance.FullPackageV2Purchased && InstanceDB.Instance.IsOpenThirdDCEvent()&& AppData.Instance.eventList.Count>1){
			// This branch shows the last entry of eventList and needs at least two entries, while
			// the first branch uses entry 0.
			popupManager.OpenDCEventPopup(AppData.Instance.eventList[ AppData.Instance.eventList.Count - 1]);
		}else if(AppData.Instance.dualPopup!=null&&InstanceDB.Instance.IsOpenDCEvent()){
			popupManager.OpenDualEventPopup(DualEventPopup.DUAL_EVENT_START);
		} else if(AppData.Instance.dcevent!=null&&InstanceDB.Instance.IsOpenDCEvent()){
			popupManager.OpenDCEventPopup(false);
		} else if(AppData.Instance.appEvent!=null){
			// The counter advances only in this branch, so the general event popup appears on its
			// 1st, 5th, 9th… reach (counter 0, 4, 8).
			if(eventPopupCnt++%4 != 0)
				return;

			popupManager.OpenEventPopup();
		}
	}

	private void InitApp () {

	}
	
	public void StartContentsPlay (Single contentsInfo) {
		// Music stops before native playback begins; EndContentsPlay restarts it and forwards the
		// end only to items whose Immortal flag is set.
		StopBGM();
		this.contentsInfo = contentsInfo;
		ExternalInterface.Instance.PlayContents(contentsInfo.GetContentsPath());
	}

	public void EndContentsPlay () {
		PlayBGM();
		if(contentsInfo == null || !contentsInfo.Immortal) {
			return;
		}
		contentsInfo.EndContentsPlay();
	}

	public void ApiLoadEnd(){
		// On a device this callback does nothing, since Start already schedules OpenEventPopup
		// with a delay.
		if (!Application.isEditor) {
			return;
		}
		OpenEventPopup();
	}

	public void AddMaxProgress (float value) {
	}
	
	public void PurchaseSuccess (string receipt) {
		// In the editor the purchase is marked locally from the receipt string used as product id,
		// without contacting the server.
		if(Application.isEditor) {
			Packages _package = InstanceDB.Instance.GetPackageForIAP(receipt);
			_package.Purchased = true;
			PurchaseManager.SetFullPackagePurchase(_package.Id);

			uiManager.PurchaseSuccess();

			if(wordPopup != null)
				wordPopup.PurchaseSuccess();

			UnityPrefs.SetInt(_package.PurchaseKey, 1);
			Debug.LogError(_package.PurchaseKey+":"+UnityPrefs.GetInt(_package.PurchaseKey, 1));
		} else {
			JSONObject _receiptjson = null;
			Util.LogError(receipt);
			if(AppAgent.Market=="G"){
				_receiptjson = new JSONObject(receipt).GetField("receipt");
			}else if(AppAgent.Market=="T"){
				// For market "T", the text after the last colon is cut off before the receipt is
				// parsed as JSON.
				string replacereceipt = receipt.Substring(0,receipt.LastIndexOf(":"));
				Util.Log(replacereceipt);
				_receiptjson =new JSONObject(replacereceipt);
			}


			string productId = Util.ToStringJSon(_receiptjson, "productId");

			string _contentType = "application/json"; 
			Packages package = InstanceDB.Instance.GetPackageForIAP(productId);

			HttpInstance.Instance.GetPostHttpContent(
				ApiUtil.GetApiPurchasePackage(package.Id.ToString()), 
				receipt,
				_contentType, 
				false, 
				false,
				(string value)=> {
					Util.Log("result : " + value);
					if(value != "error" && value != string.Empty) {
						JSONObject _resultjson = new JSONObject(value);
		
						// Status 0 marks the package purchased, but the UI refresh runs for any
						// non-empty, non-"error" response.
						if(Util.ToIntJSon(_resultjson, "status") == 0) {
							package.Purchased = true;
							PurchaseManager.SetFullPackagePurchase(package.Id);
						} 
						uiManager.PurchaseSuccess();
					}
				}
			);
		}
	}

	public void PurchaseRestore (JSONObject json) {
		PurchaseManager.PurchaseRestore(json);
	}

	public void PurchaseRestore(string value){
		PurchaseManager.PurchaseRestore(value);
		ExternalInterface.Instance.ShowToast("구매복원이 완료되었습니다. 콘텐츠를 재다운로드하여 이용하시길 바랍니다.");
	}
	
	public void OpenPurchasePopup (Category category) {
		popupManager.OpenPurchasePopup(category);
	}

	/// <summary>
	/// reviewPopupFlag flips on every call. On a flagged call, an open dual event takes priority
	/// over review info. On the other calls, or whenever "show_review_info" is stored, review info
	/// opens unless it was already shown before.
	/// </summary>
	public void OpenReviewPopup () {
		bool reviewInfo = UnityPrefs.GetInt("show_review_info", 0) != 0;
		bool dualPopup = AppData.Instance.dualPopup != null;

		if(reviewPopupFlag || reviewInfo )
		{
			if(dualPopup && InstanceDB.Instance.IsOpenDCEvent())
			{
				popupManager.OpenDualEventPopup(DualEventPopup.DUAL_EVENT_CONTENTS);
			}
			else
			{
				if(!reviewInfo)	popupManager.OpenReviewInfo();
			}
		}
		else
		{
			if(!reviewInfo)	popupManager.OpenReviewInfo();
		}
		reviewPopupFlag = !reviewPopupFlag;
	}

	public void OpenWordCardDownloadPopup (Category category, WordManager wordManager) {
		popupManager.OpenWordCardDownloadPopup(category, wordManager);
	}

	public void OpenFullPacakgePurchasePopup () {
		popupManager.OpenFullPacakgePurchasePopup();
	}

	public void OpenWordPopup (int mode) {
		// The word popup opens right away, and the main UI is hidden one second later by
		// MainUIOff; CloseWordPopup turns it back on.
		StartCoroutine(MainUIOff());
		wordPopup = popupManager.OpenWordPopup(this, mode);
	}
	
	IEnumerator MainUIOff () {
		yield return new WaitForSeconds(1);
		uiManager.Active(false);
	}

	public void CloseWordPopup () {
		uiManager.Active(true);
		ResourceLoader.DeleteMain();
	}

	public void GoToPororoTV () {
		// This object is passed as the kids-lock listener, so a successful unlock continues
		// through SuccessEvent.
		if(ExternalInterface.Instance.ShowKidslock())
			OpenKidslockPopup(this);
		else
			SuccessEvent();
	}

	public void SuccessEvent()
	{
		ExternalInterface.Instance.OpenPororoTV();
	}

	IEnumerator CheckBackButton () {
		// A closePopup value of "N" marks the event-popup step of the back-key chain as already
		// used.
		dualEventPopupCheck = AppData.Instance.closePopup == "N";

		// Each Escape press is handled by the first step that applies: word popup, open popups,
		// sub page to home, one-time review info, one-time event popup, then the native escape
		// handler. A short wait after each step keeps one press from being handled twice.
		while(true)	{
			if(Input.GetKeyDown(KeyCode.Escape)) {
				if(wordPopup != null && wordPopup.BackButtonProcess()) {
					yield return new WaitForSeconds(0.1f);
					continue;
				}
				
				Util.Log("PressBackButton 1");
				if(popupManager.CloseFirst()) {
					yield return new WaitForSeconds(0.1f);
					continue;
				}
				Util.Log("PressBackButton 2");
				if(uiManager.IsSubPage()) {
					uiManager.GoToHome();
					yield return new WaitForSeconds(0.5f);
					continue;
				}
				Util.Log("PressBackButton 3");

				// Review info is offered at most once per session through reviewCheck, and only
				// when no discount event is open and it was never shown before.
				if (!InstanceDB.Instance.IsOpenDCEvent() && !reviewCheck && UnityPrefs.GetInt("show_review_info", 0) == 0){
					popupManager.OpenReviewInfo();
					reviewCheck = true;
					yield return new WaitForSeconds(0.1f);
					continue;
				}

				Util.Log("PressBackButton 4 " + dualEventPopupCheck +":"+ InstanceDB.Instance.IsOpenDCEvent());

				if (!dualEventPopupCheck && InstanceDB.Instance.IsOpenDCEvent())
				{
					dualEventPopupCheck = true;
					OpenEventPopup();
					yield return new WaitForSeconds(0.1f);
					continue;
				}
				Util.Log("PressBackButton 5");
				ExternalInterface.Instance.EscapeKeyDown();
				yield return new WaitForSeconds(0.1f);
			}

			// With no key pressed, the loop checks again on the next frame.
			yield return null;
		}
	}

	public void PlayBGM () {
		if(SettingPopup.IsUseBGM()) {
			// The coroutine is started by name so StopBGM can stop it with
			// StopCoroutine("StartBGM").
			StartCoroutine("StartBGM");
		}
	}
	
	IEnumerator StartBGM () {
		audio.panLevel = 0;
		audio.loop = true;
		
		while(true) {
			// The integer Random.Range excludes its maximum, so idx is 1 to 3, which loads bgm01,
			// bgm02 or bgm03.
			int idx = Random.Range(1,4);
			GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Mp3/Main/bgm"+idx.ToString("00"));
			GetComponent<AudioSource>().Play();

			// After the clip's length a new random track is picked, which may be the same one
			// again.
			yield return new WaitForSeconds(GetComponent<AudioSource>().clip.length);
		}
	}

	public void StopBGM () {
		GetComponent<AudioSource>().Stop();
		StopCoroutine("StartBGM");
	}
	private void RegisterGCM() {
		// A push registration is requested only when push is enabled and no token is stored yet.
		if(!SettingPopup.IsUsePush()) {
			return;
		}

		if(UnityPrefs.GetString("push_token", string.Empty) != string.Empty) {
			return;
		}
		
		ExternalInterface.Instance.RegPush();
	}

	public void RegisterPush(string token){
		// A null token falls back to the stored one, and an empty token stops here; the token is
		// stored only once the server replies.
		if(token == null)
		{
			token = UnityPrefs.GetString("push_token", string.Empty);
		}

		if(token == string.Empty){
			return;
		}

		HttpInstance.Instance.GetPostHttpContent(
			ApiUtil.GetApiRegisterPush(token),
			string.Empty, 
			false, 
			false,
			(string value) => {
				Util.Log(value);
				UnityPrefs.SetString("push_token", token);
			}
		);
	}
	
	private static System.Action<string> dr;
	
	private string GetHexString(byte[] inputBytes)
	{
		// BitConverter yields text such as "0A-1B", and removing the dashes gives "0A1B".
		return System.BitConverter.ToString(inputBytes).Replace("-","");
	} 
	
	public void UnregisterPush () {
		HttpInstance.Instance.GetPostHttpContent(
			ApiUtil.GetApiUnregisterPush(), 
			string.Empty, 
			false, 
			false,
			(string value) => {
				Util.Log(value);
			}
		);
	}
	////팝업
	
	public void OpenSettingPopup () {
		popupManager.OpenSettingPopup();
	}
	
	public void OpenKidslockPopup (KidsLockListener kidslockListener) {
		popupManager.OpenKidslockPopup(kidslockListener);
	}
	
	
	public void CancelAllDownload () {
		uiManager.CancelAllDownload();
	}
	
	/// <summary>
	/// Shared by StopDownload and UpdateContents; a newer request replaces an earlier one that was
	/// not yet confirmed.
	/// </summary>
	IInfoExecuter executer;
	
	public void StopDownload (IInfoExecuter executer) {
		this.executer = executer;
		ExternalInterface.Instance.ShowMessage("알림%콘텐츠 다운로드를 중지하고 이동하시겠습니까?%Y");
	}
	
	public void UpdateContents (IInfoExecuter executer) {
		this.executer = executer;
		ExternalInterface.Instance.ShowMessage("알림%콘텐츠가 새롭게 변경되었습니다. \n확인을 클릭하면 업데이트가 진행됩니다.");
	}
	
	public void DialogYes () {
		if(executer != null) {
			Util.Log("DialogYes");
			// The executer is cleared after it runs, so a repeated Yes does nothing.
			executer.ExecuteYes();
			executer = null;
		}
	}


	bool reviewCheck = false;
	bool dualEventPopupCheck = false;
	/// <summary>
	/// Each ShowWordPopup method sets a screen mode from 0 to 3 and then loads scene index 2.
	/// </summary>
	private void ShowWordPopup1()
	{
		AppAgent.ScreenMode = 0;
		Application.LoadLevel(2);
	}

	private void ShowWordPopup2()
	{
		AppAgent.ScreenMode = 1;Application.LoadLevel(2);
	}

	private void ShowWordPopup3()
	{
		AppAgent.ScreenMode = 2;Application.LoadLevel(2);
	}

	private void ShowWordPopup4()
	{
		AppAgent.ScreenMode = 3;Application.LoadLevel(2);
	}
}
