/*
 * Shows a discount-event package offer with its list price, discounted price and percentage off,
 * and sends the discounted product id to PopupManager.Purchase. Either SetInfos overload fills the
 * state, then a coroutine waits one frame before it looks up the products and fills the labels.
 * Close either closes at once when AppData is featured or hands off to the manager's
 * special-benefit popup, which later calls ForceClose.
 */
using UnityEngine;
using System.Collections;

public class DCEventPopup : CommonPopup, ForceClosePopup {
	public UILabel packagePrice;
	public UILabel packageDcPrice;
	public UILabel packageDcRate;
	
	private AppEvent dcEvent;
	private Products products;
	private bool fairytaleDCEvent;
	
	/// <summary>
	/// Used by the featured and fairytale discount paths. The fairytale path never reads AppData's
	/// event, so it leaves dcEvent null and keeps the popup's own background.
	/// </summary>
	public void SetInfos(PopupManager manager, bool fairytaleDCEvent) {
		isRemovablePopup = false;
		this.fairytaleDCEvent = fairytaleDCEvent;
		SetPopupManager(manager, packagePrice.font.material.mainTexture);
		if(!fairytaleDCEvent) dcEvent = AppData.Instance.dcevent;
		StartCoroutine(SetInfos());
	}
	
	/// <summary>
	/// In this overload fairytaleDCEvent keeps its default of false, so the coroutine takes the
	/// package-link path and needs a non-null dcEvent.
	/// </summary>
	public void SetInfos(PopupManager manager, AppEvent dcEvent) {
		isRemovablePopup = false;
		SetPopupManager(manager, packagePrice.font.material.mainTexture);
		this.dcEvent = dcEvent;
		StartCoroutine(SetInfos());
	}
	
	IEnumerator SetInfos() {
		if(dcEvent != null) SetBackground(dcEvent.image);
		yield return null;
		
		if(!fairytaleDCEvent) {
			// The event's link target names a package, and that package's Iap selects the
			// products.
			Packages package = InstanceDB.Instance.GetPackage(dcEvent.GetLinkTarget());
			products = InstanceDB.Instance.GetProducts(package.Iap);
		} else {
			products = InstanceDB.Instance.GetMainProducts(Word.PACKAGE_FULL_V2);
		}
		
		packagePrice.text = Util.GetUIPrice(products.OffPrice);
		packageDcPrice.text = Util.GetUIPrice(products.DcPrice);
		// The rate is the rounded percentage off: with OffPrice 10000 and DcPrice 7000,
		// 7000/10000*100 gives 70, so the label shows 30, with no percent sign.
		packageDcRate.text = (100 - Mathf.Round((float)products.DcPrice/(float)products.OffPrice*100)).ToString();
	}
	
	private void PackagePurchase() {
		Purchase(products.GetDcIAPInfo());
	}
	
	private void Purchase(string inAppId) {
		manager.Purchase(inAppId);
		ForceClose();
	}
	
	public override void Close() {
		if(AppData.Instance.Featured) ForceClose();
		else manager.OpenSpecialBenefitPopup(this);
	}
	
	public void ForceClose() {
		// The background texture is unloaded only on the fairytale path.
		if(fairytaleDCEvent) Resources.UnloadAsset(background.mainTexture);
		base.Close();
	}
}
