/*
 * Creates every popup from a prefab under the Resources folder "Popup/", parents it under
 * parentPopup and tracks it in popupList. CloseFirst closes the first list entry, so the popups
 * inserted at the front (special benefit, package purchase) close before the ones appended. Popups
 * send purchases through Purchase, which stores the product id, opens a kids-lock popup with this
 * manager as its listener when required, and leaves SuccessEvent to start the store purchase. It
 * also forwards BGM and push settings to MainManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupManager : MonoBehaviour, KidsLockListener {

	private const string POPUP_DC_EVENT_POPUP = "DcEventPopup";
	private const string POPUP_THIRD_DC_EVENT_POPUP = "ThirdDcEventPopup";
	private const string POPUP_DUAL_EVENT_POPUP = "DualEventPopup";
	private const string POPUP_EVENT_POPUP = "EventPopup";
	private const string POPUP_SPECIAL_BENEFIT = "SpecialPurchasePopup";
	private const string POPUP_REVIEW_INFO = "ReviewInfoPopup";
	private const string POPUP_SETTINGS = "SettingPopup";
	private const string POPUP_KIDSLOCK = "KidsLockPopup";
	private const string POPUP_PACKAGE_PURCHASE = "PackagePurchasePopup";
	private const string POPUP_FULL_PACKAGE_PURCHASE = "FullPackagePurchasePopup";
	
	private const string POPUP_WORD_CARD_DOWNLOAD = "WordCardDownloadPopup";
	private const string POPUP_WORD_CARD = "WordPopup";
	private const string POPUP_MY_WORD_CARD = "MyWordPopup";
	
	public GameObject parentPopup;
	public MainManager mainManager;
	
	/// <summary>
	/// Index 0 is the popup CloseFirst acts on.
	/// </summary>
	public List<GameObject> popupList = new List<GameObject>();
	
	/// <summary>
	/// Kept between Purchase and SuccessEvent, because the kids-lock callback carries no id; a
	/// second Purchase before that callback replaces it.
	/// </summary>
	private string inAppId;
	
	private GameObject GetPopupObject(string popupName) {
		return GetPopupObject(popupName, false);
	}
	
	private GameObject GetPopupObject(string popupName, bool firstInsert) {
		GameObject popup = NGUITools.AddChild(parentPopup, Resources.Load<GameObject>("Popup/" + popupName));
		AddPopupList(popup, firstInsert);
		return popup;
	}
	
	private void AddPopupList(GameObject popup, bool firstInsert) {
		if(firstInsert)
			popupList.Insert(0, popup);
		else
			popupList.Add(popup);
	}
	
	/// <summary>
	/// A non-removable popup stays in the list but is still sent Close, so it can redirect, for
	/// example to the special-benefit popup. Returns false only when no popup is tracked.
	/// </summary>
	public bool CloseFirst() {
		if(popupList.Count == 0) return false;
		
		GameObject popup = popupList[0];
		if(popup.GetComponent<CommonPopup>().RemovablePopup()) popupList.RemoveAt(0);
		popup.SendMessage("Close", true);
		
		return true;
	}
	
	public void RemovePopup(GameObject popup) {
		RemovePopup(popup, true);
	}
	
	/// <summary>
	/// destroyObject chooses Util.DestroyGameObjects over a plain Destroy. With an empty list only
	/// a non-null popup is destroyed; otherwise it is first removed from the list, which does
	/// nothing if it is not there.
	/// </summary>
	public void RemovePopup(GameObject popup, bool destroyObject) {
		if(popupList.Count == 0) {
			if(popup != null && destroyObject) {
				Util.DestroyGameObjects(popup);
			} else if(popup != null) {
				Destroy(popup);
			}
			return;
		}
		
		popupList.Remove(popup);
		if(destroyObject) {
			Util.DestroyGameObjects(popup);
		} else {
			Destroy(popup);
		}
	}
	
	/// <summary>
	/// The my-word mode opens the personal word-card prefab. Every other mode opens the shared one.
	/// </summary>
	public WordManager OpenWordPopup(MainManager mainManager, int mode) {
		GameObject obj = null;
		if(mode != Word.WORD_MODE_MY_WORD)
			obj = GetPopupObject(POPUP_WORD_CARD);
		else
			obj = GetPopupObject(POPUP_MY_WORD_CARD);
			
		WordManager wordManager = obj.GetComponent<WordManager>();
		wordManager.SetInfos(mainManager, this, mode);
		
		return wordManager;
	}
	
	public void OpenDualEventPopup(int eventType) {
		GameObject popup = GetPopupObject(POPUP_DUAL_EVENT_POPUP);
		DualEventPopup dcEventPopup = popup.GetComponent<DualEventPopup>();
		dcEventPopup.SetInfos(this, eventType);
	}
	
	public void OpenDCEventPopup(bool fairyrtaleDCEvent) {
		GameObject popup = GetPopupObject(POPUP_DC_EVENT_POPUP);
		DCEventPopup dcEventPopup = popup.GetComponent<DCEventPopup>();
		dcEventPopup.SetInfos(this, fairyrtaleDCEvent);
	}
	
	public void OpenDCEventPopup(AppEvent dcEvent) {
		GameObject popup = GetPopupObject(POPUP_DC_EVENT_POPUP);
		DCEventPopup dcEventPopup = popup.GetComponent<DCEventPopup>();
		dcEventPopup.SetInfos(this, dcEvent);
	}
	
	public void OpenThirdDCEventPopup() {
		GameObject popup = GetPopupObject(POPUP_THIRD_DC_EVENT_POPUP);
		ThirdDcEventPopup dcEventPopup = popup.GetComponent<ThirdDcEventPopup>();
		dcEventPopup.SetInfos(this);
	}
	
	public void OpenSpecialBenefitPopup(ForceClosePopup commonPopup) {
		// Put at the front so that the next CloseFirst closes the benefit popup and not the popup
		// that opened it.
		GameObject popup = GetPopupObject(POPUP_SPECIAL_BENEFIT, true);
		popup.GetComponent<SpecialPurchasePopup>().SetInfos(this, commonPopup);
	}
	
	public void OpenEventPopup() {
		GameObject popup = GetPopupObject(POPUP_EVENT_POPUP);
		EventPopup eventPopup = popup.GetComponent<EventPopup>();
		eventPopup.SetInfos(this);
	}
	
	public void OpenSettingPopup() {
		GameObject popup = GetPopupObject(POPUP_SETTINGS);
		SettingPopup settingPopup = popup.GetComponent<SettingPopup>();
		settingPopup.SetInfos(this);
	}
	
	public void OpenKidslockPopup(KidsLockListener kidslockListener) {
		GameObject popup = GetPopupObject(POPUP_KIDSLOCK);
		KidslockManager kidsLockPopup = popup.GetComponent<KidslockManager>();
		kidsLockPopup.SetInfo(this, kidslockListener);
	}
	
	public void OpenPurchasePopup(Category category) {
		// Also put at the front, unlike the full-package variant.
		GameObject popup = GetPopupObject(POPUP_PACKAGE_PURCHASE, true);
		PackagePurchasePopup purchasePopup = popup.GetComponent<PackagePurchasePopup>();
		purchasePopup.SetInfos(this, category);
	}
	
	public void OpenWordCardDownloadPopup(Category category, WordManager wordManager) {
		GameObject popup = GetPopupObject(POPUP_WORD_CARD_DOWNLOAD);
		WordCardDownloadPopup wordCardDownloadPopup = popup.GetComponent<WordCardDownloadPopup>();
		wordCardDownloadPopup.SetInfos(this, category, wordManager);
	}
	
	/// <summary>
	/// The PACKAGE_FULL_V2 category is loaded into the full-package prefab, which uses PackagePurchasePopup too.
	/// </summary>
	public void OpenFullPacakgePurchasePopup() {
		// The category is looked up here and not passed in by the caller.
		Category category = InstanceDB.Instance.GetCategory(Word.PACKAGE_FULL_V2);
		GameObject popup = GetPopupObject(POPUP_FULL_PACKAGE_PURCHASE);
		PackagePurchasePopup purchasePopup = popup.GetComponent<PackagePurchasePopup>();
		purchasePopup.SetInfos(this, category);
	}
	
	public void OpenReviewInfo() {
		GameObject popup = GetPopupObject(POPUP_REVIEW_INFO);
		ReviewInfoPopip reviewInfoPopup = popup.GetComponent<ReviewInfoPopip>();
		reviewInfoPopup.SetInfos(this);
	}
	
	public void PlayBGM() {
		mainManager.PlayBGM();
	}
	
	public void StopBGM() {
		mainManager.StopBGM();
	}
	
	public void RegisterPush() {
		mainManager.RegisterPush(null);
	}
	
	public void UnregisterPush() {
		mainManager.UnregisterPush();
	}
	
	/// <summary>
	/// With kids lock required, this manager is the listener, so SuccessEvent runs only after the
	/// lock is solved; otherwise it runs at once.
	/// </summary>
	public void Purchase(string inAppId) {
		this.inAppId = inAppId;
		if(ExternalInterface.Instance.ShowKidslock())
			OpenKidslockPopup(this);
		else
			SuccessEvent();
	}
	
	public void SuccessEvent() {
		// Without an internet connection no purchase starts, and a toast message is shown.
		if(HttpInstance.Instance.CheckForInternetConnection())
			ExternalInterface.Instance.Purchase(inAppId);
		else
			ExternalInterface.Instance.ShowToast("네트워크에 연결할 수 없습니다. 네트워크 상태 확인 후 다시 시도해주세요.");
	}
}
