/*
 * Offers one category's package alongside the full package. SetInfos starts a coroutine that waits
 * one frame, then picks the background and products and fills the price labels. Both purchase
 * buttons send the chosen products' store id to PopupManager.Purchase and close.
 */
using UnityEngine;
using System.Collections;

public class PackagePurchasePopup : CommonPopup {

	public UILabel packagePrice;
	public UILabel fullPackagePrice;
	public UILabel fullPackageDcPrice;
	public UILabel fullPackageDcRate;
	public UISprite blind;
	
	private Products fullProducts;
	private Products products;
	
	public void SetInfos(PopupManager manager, Category category) {
		SetPopupManager(manager, fullPackagePrice.font.material.mainTexture);
		StartCoroutine(SetInfos(category));
	}
	
	IEnumerator SetInfos(Category category) {
		yield return null;
		
		// The blind sprite's atlas texture is swapped for the main atlas before anything is shown.
		blind.atlas.spriteMaterial.mainTexture = ResourceLoader.GetMainAtlas();

		// Only the category's first package is read, and only for its purchase image.
		Packages package = InstanceDB.Instance.GetPackage(category.Packages[0]);
		// This path sets the texture and alpha directly instead of calling SetBackground. The full
		// package is PACKAGE_FULL_V2's main products here and PACKAGE_FULL's otherwise.
		if(AppAgent.USE_CATEGORY_SUBJECTWORD) {
			background.mainTexture = ResourceLoader.GetFullPackageBackground(category);
			background.alpha = 1;
			fullProducts = InstanceDB.Instance.GetMainProducts(Word.PACKAGE_FULL_V2);
		}
		else {
			SetBackground(package.PurchaseImg);
			fullProducts = InstanceDB.Instance.GetMainProducts(Word.PACKAGE_FULL);
		}
		// The single-package products are looked up by the category's display order.
		products = InstanceDB.Instance.GetMainProducts(category.DisplayOrder);
		
		// The packagePrice label is optional; a prefab without it still gets the full-package
		// prices.
		if(packagePrice != null) packagePrice.text = Util.GetUIPrice(products.Price);
		fullPackagePrice.text = Util.GetUIPrice(fullProducts.OffPrice);
		// Here Price is shown as the discounted full-package price, and the stored Rate is used as
		// is instead of being computed.
		fullPackageDcPrice.text = Util.GetUIPrice(fullProducts.Price);
		fullPackageDcRate.text = fullProducts.Rate.ToString();
	}
	
	private void FullPackagePurchase() {
		Purchase(fullProducts.GetStoreIAPInfo());
	}
	
	private void PackagePurchase() {
		Purchase(products.GetStoreIAPInfo());
	}
	
	private void Purchase(string inAppId) {
		manager.Purchase(inAppId);
		Close();
	}
	
	public override void Close() {
		base.Close();
	}
}
