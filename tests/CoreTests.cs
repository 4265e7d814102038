// The catalog's purchase rules and the unzip of bundles.
using System.IO;
using UnityEngine;
using Xunit;

public class CoreTests
{
	/// <summary>
	/// The same catalog JSON feeds both the product and the package loaders.
	/// </summary>
	static void LoadCatalog(AppRun app)
	{
		JSONObject json = new JSONObject(File.ReadAllText(Path.Combine(app.DataDir, "catalog.json")));
		InstanceDB.Instance.LoadApiProduct(json);
		InstanceDB.Instance.LoadApiPkg(json);
	}

	/// <summary>
	/// The first package of the category is flagged as purchased before SetFullPackagePurchase is
	/// told its id.
	/// </summary>
	static void Buy(int categoryId)
	{
		Packages package = InstanceDB.Instance.GetPackage(InstanceDB.Instance.GetCategory(categoryId).Packages[0]);
		package.Purchased = true;
		PurchaseManager.SetFullPackagePurchase(package.Id);
	}

	[Fact]
	public void PartsBoughtTogetherMakeTheFullPackageAndCloseTheDiscountEvent()
	{
		// Without booting, nothing runs but the setup below, so the catalog is loaded by hand
		// after AppAgent.Init.
		using (AppRun app = new AppRun(boot: false))
		{
			AppAgent.Init("device", "G", "1.0.0", "ko");
			LoadCatalog(app);
			// A freshly loaded catalog starts with both discount events open.
			Assert.True(InstanceDB.Instance.IsOpenDCEvent());
			Assert.True(InstanceDB.Instance.IsOpenThirdDCEvent());
			// One part alone leaves the event open and the full package unbought; the second part
			// closes the event and sets FullPackagePurchased.
			Buy(Word.PACKAGE_CONSONANT);
			Assert.True(InstanceDB.Instance.IsOpenDCEvent());
			Assert.False(AppData.Instance.FullPackagePurchased);
			Buy(Word.PACKAGE_CONSISTS);
			Assert.False(InstanceDB.Instance.IsOpenDCEvent());
			Assert.True(AppData.Instance.FullPackagePurchased);
			Assert.False(AppData.Instance.FullPackageV2Purchased);
			// FullPackageV2Purchased stays false after the three parts and becomes true only once
			// the full category is bought too.
			Buy(Word.PACKAGE_SUBJECTWORD);
			Assert.False(AppData.Instance.FullPackageV2Purchased);
			Buy(Word.PACKAGE_FULL);
			Assert.True(AppData.Instance.FullPackageV2Purchased);
		}
	}

	[Fact]
	public void BuyingAHiddenFullPackageClosesTheDiscountEventAndOpensItsCategories()
	{
		using (AppRun app = new AppRun(boot: false))
		{
			AppAgent.Init("device", "G", "1.0.0", "ko");
			LoadCatalog(app);
			// Buying the full package alone marks the consonant package purchased but leaves the
			// subjectword package unpurchased.
			Buy(Word.PACKAGE_FULL);
			Assert.False(InstanceDB.Instance.IsOpenDCEvent());
			Assert.True(AppData.Instance.FullPackagePurchased);
			Assert.True(InstanceDB.Instance.GetPackage(InstanceDB.Instance.GetCategory(Word.PACKAGE_CONSONANT).Packages[0]).Purchased);
			Assert.False(InstanceDB.Instance.GetPackage(InstanceDB.Instance.GetCategory(Word.PACKAGE_SUBJECTWORD).Packages[0]).Purchased);
		}
	}

	[Fact]
	public void TheInitBundleUnpacksOnceAndABrokenOneIsKeptForTheNextStart()
	{
		using (AppRun app = new AppRun())
		{
			// The first start has unpacked the bundle once a content image exists, and it is done
			// once the cached zip is gone.
			app.Until(() => File.Exists(AppAgent.ContentsFolder + "consonant/01/1.png"));
			app.Until(() => !File.Exists(AppAgent.CacheFolder + "init.zip"));

			app.EditResource("init.bytes", bytes => "not a zip");
			// Resetting the stored version makes the next start unpack again, this time from the
			// broken bundle, which must leave the zip in the cache.
			PlayerPrefs.SetInt(Installer.VERSION, 0);
			app.Start();
			app.Until(() => app.Output.Contains("failed"));
			Assert.True(File.Exists(AppAgent.CacheFolder + "init.zip"));
		}
	}
}
