/*
 * Shows two events in one popup: a top event with a discounted package and its prices, and a
 * bottom event shown as an image. Each button acts on its event's link type, opening an app,
 * opening a URL or buying the discounted package, and then force-closes. The event type sets the
 * layout and the close behaviour: the close variant shows a side bar, shrinks and shifts the popup
 * and stays removable, while the start variant sends Close through the special-benefit popup.
 */
using UnityEngine;

public class DualEventPopup : CommonPopup, ForceClosePopup {
	public const int DUAL_EVENT_START = 0;
	public const int DUAL_EVENT_CONTENTS = 1;
	public const int DUAL_EVENT_CLOSE = 2;

	public UILabel price;
	public UILabel dcPrice;
	public UILabel dcRate;
	public UITexture bottomBg;
	public GameObject sideBar;
	public UISprite side;
	
	private DualPopup dualPopup;
	private DualEvent topEvent;
	private DualEvent bottomEvent;
	private Products products;
	private int eventType;
	
	public void SetInfos(PopupManager manager, int eventType) {
		dualPopup = AppData.Instance.dualPopup;
		SetPopupManager(manager, null);
		this.eventType = eventType;
		
		// When a discount event is open, the top slot shows the configured top event; otherwise it
		// shows a random one.
		topEvent = InstanceDB.Instance.IsOpenDCEvent() ? dualPopup.GetTopEvent() : dualPopup.GetRandomEvent();
		
		if(eventType == DUAL_EVENT_CLOSE) {
			bottomEvent = dualPopup.GetRandomEvent();
			sideBar.SetActive(true);
			transform.localPosition = new Vector3(-64, 0, 0);
			transform.localScale *= 0.8f;
			side.atlas.spriteMaterial.mainTexture = ResourceLoader.GetDualPopupAtlas();
		} else {
			isRemovablePopup = false;
			bottomEvent = dualPopup.GetBottomEvent();
			sideBar.SetActive(false);
		}
		
		// The products always come from the top event's package, so a "DC" link on either button
		// buys that package.
		Packages package = InstanceDB.Instance.GetPackage(topEvent.GetLinkTarget());
		products = InstanceDB.Instance.GetProducts(package.Iap);
		
		SetBackground(topEvent.image);
		price.text = Util.GetUIPrice(products.OffPrice);
		dcPrice.text = Util.GetUIPrice(products.DcPrice);
		// Same percentage-off calculation as the discount popup, with a percent sign added.
		dcRate.text = (100 - Mathf.Round((float)products.DcPrice/(float)products.OffPrice*100)).ToString() + "%";
		
		SetTexture(bottomBg, bottomEvent.image);
	}
	
	private void ClickTopOk() {
		ClickOk(topEvent);
	}
	
	private void ClickBottomOk() {
		ClickOk(bottomEvent);
	}
	
	/// <summary>
	/// Any other link type only closes the popup.
	/// </summary>
	private void ClickOk(DualEvent dualEvent) {
		if(dualEvent.linkType == "APP") {
			ExternalInterface.Instance.OpenApp(dualEvent.appDetail.GetLinkInfos());
		} else if(dualEvent.linkType == "URL") {
			Util.OpenUrl(dualEvent.linkTarget);
		} else if(dualEvent.linkType == "DC") {
			manager.Purchase(products.GetDcIAPInfo());
		}
		ForceClose();
	}
	
	/// <summary>
	/// Only DUAL_EVENT_START goes through the special-benefit popup; the other types close
	/// directly.
	/// </summary>
	public override void Close() {
		if(eventType == DUAL_EVENT_START)
			manager.OpenSpecialBenefitPopup(this);
		else 
			ForceClose();
	}
	
	public void ForceClose() {
		// The side atlas texture is unloaded on every forced close, whatever the event type.
		Resources.UnloadAsset(side.atlas.spriteMaterial.mainTexture);
		base.Close();
	}
	
	void QuitApp() {
		ExternalInterface.Instance.Quit();
	}
}
