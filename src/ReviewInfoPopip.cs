/*
 * Shows a review prompt; OK opens the app's market page, sets "show_review_info" to 1 in
 * UnityPrefs and closes.
 */
using UnityEngine;

public class ReviewInfoPopip : CommonPopup {

	public void SetInfos(PopupManager manager) {
		SetPopupManager(manager, null);
		SetBackgroundForResource("Image/Popup/pop_review_bg");
	}
	
	private void ClickOK() {
		ExternalInterface.Instance.GoMarketLink(AppData.Instance.appDetail.GetLinkInfos());
		UnityPrefs.SetInt("show_review_info", 1);
		Close();
	}
}
