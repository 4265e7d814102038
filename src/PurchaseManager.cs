/*
 * Restores in-app purchases: a product id, given as a raw string or read from a JSON "productId"
 * field, is matched to a package in InstanceDB and marked purchased. The app-wide full-package
 * flags are then recomputed. SetFullPackagePurchase reads the first package of fixed categories,
 * so those categories and their packages must already be loaded.
 */
using UnityEngine;

public class PurchaseManager {
	
	public static void PurchaseRestore(JSONObject json)
	{
		// A missing key is passed straight on to the lookup; an unknown id ends at the null check
		// below.
		string receipt = Util.ToStringJSon(json, "productId");

		Util.Log (json.ToString () +":"+receipt);
		Packages package = InstanceDB.Instance.GetPackageForIAP (receipt);
		if(package == null)return;
		
		Util.Log(package.Id+"");
		package.Purchased = true;
		
		SetFullPackagePurchase (package.Id);
	}
	
	public static void PurchaseRestore(string receipt)
	{
		Util.Log ("receipt : " + receipt);
		Packages package = InstanceDB.Instance.GetPackageForIAP (receipt);
		if(package == null)return;
		package.Purchased = true;
		// Unlike the JSON overload, this one also saves the purchase as 1 under the package's own
		// key.
		UnityPrefs.SetInt (package.PurchaseKey, 1);
		SetFullPackagePurchase (package.Id);
	}
	
	public static void SetFullPackagePurchase(int packageId)
	{
		//전체 패키지 구매 여부 (한글블럭 4단계, 자유단어 어휘력 UP, 자유단어 받아쓰기 UP)
		Packages fullPackage = GetPackage (Word.PACKAGE_FULL);
		// The full package's own state is copied only when it was the package just restored.
		if (fullPackage.Id == packageId) 
		{
			AppData.Instance.FullPackagePurchased = fullPackage.Purchased;
		}
		
		if (!AppData.Instance.FullPackagePurchased) 
		{
			Packages consistsPackage = GetPackage (Word.PACKAGE_CONSISTS);
			Packages consonantPackage = GetPackage (Word.PACKAGE_CONSONANT);
			// Buying both the consists and consonant packages separately counts as owning the full
			// package.
			AppData.Instance.FullPackagePurchased = consistsPackage.Purchased && consonantPackage.Purchased;
		}

		//완전 자유 단어 구매
		if(!AppAgent.USE_CATEGORY_SUBJECTWORD){return;}

		Packages fullV2Package = GetPackage (Word.PACKAGE_FULL_V2);
		
		if (fullV2Package.Id == packageId) 
		{
			AppData.Instance.FullPackageV2Purchased = fullV2Package.Purchased;
		}
		
		if (!AppData.Instance.FullPackageV2Purchased) 
		{
			Packages subjectWordPackage = GetPackage (Word.PACKAGE_SUBJECTWORD);
			// The V2 flag is granted by the subject-word package together with the original full
			// package; the consists-and-consonant route above does not set it.
			AppData.Instance.FullPackageV2Purchased = subjectWordPackage.Purchased && fullPackage.Purchased;
		}
	}

	private static Packages GetPackage(int categoryId)
	{
		Category category = InstanceDB.Instance.GetCategory (categoryId);
		// Takes index 0, so each category used here needs at least one package.
		return InstanceDB.Instance.GetPackage (category.Packages[0]);
	}
}
