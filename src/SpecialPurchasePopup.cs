/*
 * Opened at the front of the list for a discount or dual event popup on close; OK force-closes
 * that popup through ForceClosePopup, then closes itself.
 */
using UnityEngine;

public class SpecialPurchasePopup : CommonPopup {
	
	private ForceClosePopup commonPopup;
	
	public void SetInfos(PopupManager manager, ForceClosePopup commonPopup) {
		this.commonPopup = commonPopup;
		SetPopupManager(manager, null);
		SetBackgroundForResource("Image/Popup/pop_info_bg");
	}
	
	void ClickOK() {
		commonPopup.ForceClose();
		Close();
	}
}
