// Purchases from the package popups, restore through the host, and the event popups in
// MainManager.OpenEventPopup's order. The store answers unpaid unless a test makes it pay.
using UnityEngine;
using Xunit;

/// <summary>
/// The store answers unpaid until HostActivity.SetStorePaysForTest(true) is called, and kids-lock
/// gates are passed with PassKidsLock before each store call.
/// </summary>
public class PurchaseTests
{
	/// <summary>
	/// Its screen dump lists the open popups; "ParentPopup\n" alone means none is open.
	/// </summary>
	const string Popups = "PopupManager/ParentPopup";
	/// <summary>
	/// Full package store ids, swapped with Unknown in catalog.json so the server refuses the
	/// recorded purchase, and swapped back later.
	/// </summary>
	const string FullV2 = "\"storeIapId\": \"letters_full_v2\", \"dcIapId\": \"letters_full_v2_dc\"";
	const string Unknown = "\"storeIapId\": \"a\", \"dcIapId\": \"b\"";

	[Fact]
	public void APurchaseIsLockedOrUnpaidUntilTheStorePaysAndUnlocksWhatTheServerAccepts()
	{
		using (AppRun app = new AppRun())
		{
			app.ToMain();
			// Turns the purchase lock on from the settings popup.
			Settings(app, "kidslockOn");
			app.Do("Consonant OnClick");
			app.Until(() => GameObject.Find("MainUIManager").GetComponent<MainUIManager>().IsRunnable());
			app.Do("03Contents(Clone) OnClick");
			// The regex expects three prices and then "36" on consecutive lines of the popup dump.
			Assert.Matches("packagePrice \\[label \"3,300원\".*\n.*\"12,100원\".*\n.*\"7,700원\".*\n.*\"36\"", app.Screen(Popups));
			app.Do("PackagePurchasePopup(Clone)/PackagePurchase OnClick");
			app.PassKidsLock();
			// With the purchase lock on, a notice appears and no purchase call reaches the host.
			Assert.Contains("[host] notice: 구매잠금 상태입니다.", app.Output);
			Assert.DoesNotContain("[host] purchase(", app.Output);

			Settings(app, "kidslockOff");
			app.Do("FullPackageButton OnClick", "FullPackagePurchasePopup(Clone)/FullPackagePurchase OnClick");
			app.PassKidsLock();
			// With the lock off but the store still unpaid, the host reports the full package as
			// not paid.
			Assert.Contains("[host] store: the purchase of letters_full_v2 was not paid", app.Output);

			HostActivity.SetStorePaysForTest(true);
			// The consonant package's store id is changed so the server answers status 1 and tile
			// 3 stays locked despite payment.
			StartupTests.Edit(app.DataDir, "catalog.json", "\"storeIapId\": \"letters_consonant\"", "\"storeIapId\": \"a\"");
			app.Do("03Contents(Clone) OnClick", "PackagePurchasePopup(Clone)/PackagePurchase OnClick");
			app.PassKidsLock();
			app.Until(() => app.Output.Contains("result : {\"status\":1}"));
			Assert.Contains("main_bi_lock", app.Screen("03Contents(Clone)"));

			app.Do("FullPackageButton OnClick", "FullPackagePurchasePopup(Clone)/FullPackagePurchase OnClick");
			app.PassKidsLock();
			app.Until(() => app.Output.Contains("result : {\"status\":0}"));
			// Status 0 sets the V2 flag, unlocks tile 3 to the download icon and switches the
			// banner to the app banner.
			Assert.True(AppData.Instance.FullPackageV2Purchased);
			Assert.Contains("main_bi_down", app.Screen("03Contents(Clone)"));
			Assert.Contains("Banner [texture banner_app.png]", app.Screen("ContentsGroupManager"));
		}
	}

	[Fact]
	public void RestoreBuysWhatTheStoreRecordedAtTheIntroAndFromSettingsAndSaysWhenNothingWas()
	{
		using (AppRun app = new AppRun())
		{
			app.ToMain();
			// At the intro the host is sent PurchaseRestore with an empty argument.
			Assert.Contains("[host] -> NativeManager PurchaseRestore(\"\")", app.Output);
			Settings(app, "Restore");
			app.Until(() => app.Output.Contains("[host] toast: 구매한 콘텐츠가 없습니다."));

			// The store records a purchase the server refuses: only a restore buys it.
			HostActivity.SetStorePaysForTest(true);
			StartupTests.Edit(app.DataDir, "catalog.json", FullV2, Unknown);
			app.Until(() => GameObject.Find("DcEventPopup(Clone)") != null);
			// Advances one frame after the popup appears and before it is tapped.
			EngineHost.Frame();
			app.Do("DcEventPopup(Clone)/Sprites/PackagePurchase OnClick");
			app.PassKidsLock();
			app.Until(() => app.Output.Contains("result : {\"status\":1}"));
			// The refused purchase (status 1) leaves the flag unset; only the restore that follows
			// sets it.
			Assert.False(AppData.Instance.FullPackageV2Purchased);
			Settings(app, "Restore");
			app.Until(() => app.Output.Contains("[host] toast: 구매복원이 완료되었습니다."));
			Assert.True(AppData.Instance.FullPackageV2Purchased);

			StartupTests.Edit(app.DataDir, "catalog.json", Unknown, FullV2);
			app.Start();
			app.ToMain();
			// After the ids are put back and the app restarts, the flag and package 11 both stay
			// bought.
			Assert.True(AppData.Instance.FullPackageV2Purchased);
			Assert.True(InstanceDB.Instance.GetPackage(11).Purchased);
		}
	}

	[Fact]
	public void TheFirstDcEventComesFirstThenForFirstFullPackageOwnersTheLastEvent()
	{
		using (AppRun app = new AppRun())
		{
			app.Until(() => GameObject.Find("DcEventPopup(Clone)") != null);
			EngineHost.Frame();
			// The first DC event is the full V2 popup, with two prices and "45".
			Assert.Matches("event_dc_full_v2.png(.*\n)+.*\"12,100원\".*\n.*\"6,600원\".*\n.*\"45\"", app.Screen(Popups));
			app.Do("DcEventPopup(Clone)/Sprites/Close OnClick");
			// Closing a DC event popup opens SpecialPurchasePopup, and its OK leaves no popup
			// open.
			Assert.Contains("SpecialPurchasePopup(Clone)", app.Screen(Popups));
			app.Do("SpecialPurchasePopup(Clone)/ClickOK OnClick");
			Assert.Equal("ParentPopup\n", app.Screen(Popups));

			app.Send("PopupManager", "OpenThirdDCEventPopup");
			app.Do("ThirdDcEventPopup(Clone)/Close OnClick");
			Assert.Matches("\"5,500원\".*\n.*\"3,300원\"(.*\n)+.*SpecialPurchasePopup", app.Screen(Popups));
			app.Do("SpecialPurchasePopup(Clone)/ClickOK OnClick");
			app.Send("PopupManager", "OpenThirdDCEventPopup");
			// Buying from the third DC event sends the host the subjectword DC id with a suffix
			// between % signs.
			app.Do("ThirdDcEventPopup(Clone)/PackagePurchase OnClick");
			app.PassKidsLock();
			Assert.Contains("[host] purchase(\"letters_subjectword_dc%4271%\")", app.Output);
			// The true argument reopens the full V2 DC popup with the same prices as at start.
			app.Send("PopupManager", "OpenDCEventPopup", true);
			Assert.Matches("\"12,100원\".*\n.*\"6,600원\".*\n.*\"45\"", app.Screen(Popups));
			app.Do("DcEventPopup(Clone)/Sprites/Close OnClick", "SpecialPurchasePopup(Clone)/ClickOK OnClick");

			// The first full package, bought from the single DC event's popup.
			BuyFirstFullPackage(app);
			app.Send("MainManager", "OpenEventPopup");
			// Once the first full package is bought, OpenEventPopup shows the subjectword DC event
			// instead.
			Assert.Matches("event_dc_subjectword.png(.*\n)+.*\"5,500원\".*\n.*\"3,300원\".*\n.*\"40\"", app.Screen(Popups));
		}
	}

	[Fact]
	public void WithoutAnEventListTheDualPopupOpensAndEachKindClosesAndActs()
	{
		// Renaming the "eventList" key leaves version.json without an event list, so the dual
		// popup opens instead.
		using (AppRun app = new AppRun(data => StartupTests.Edit(data, "version.json", "\"eventList\"", "\"x\"")))
		{
			app.Until(() => GameObject.Find("DualEventPopup(Clone)") != null);
			// The dual popup shows a DC offer at the top and the app offer at the bottom.
			Assert.Matches("dual_top_dc.png(.*\n)+.*\"12,100원\".*\n.*\"6,600원\".*\n.*\"45%\"(.*\n)+.*dual_bottom_app.png", app.Screen(Popups));
			app.Do("DualEventPopup(Clone)/Sprites/Close OnClick", "SpecialPurchasePopup(Clone)/ClickOK OnClick");
			Assert.Equal("ParentPopup\n", app.Screen(Popups));
			app.Send("MainManager", "OpenEventPopup");
			app.Do("DualEventPopup(Clone)/Sprites/ClickTopOk OnClick");
			app.PassKidsLock();
			// The top OK buys the full V2 DC item through the host.
			Assert.Contains("[host] purchase(\"letters_full_v2_dc%4272%\")", app.Output);

			// CONTENTS (the review popup's turn) and CLOSE close at once.
			app.Send("MainManager", "OpenReviewPopup");
			// The bottom OK opens the app's store entry through the host.
			app.Do("DualEventPopup(Clone)/Sprites/ClickBottomOk OnClick");
			Assert.Contains("[host] openApp(\"com.example.words%market://details?id=com.example.words\")", app.Output);
			app.Send("MainManager", "OpenReviewPopup");
			app.Send("MainManager", "OpenReviewPopup");
			// After two more sends a single Close leaves no dual popup open.
			app.Do("DualEventPopup(Clone)/Sprites/Close OnClick");
			Assert.DoesNotContain("DualEventPopup", app.Screen(Popups));
			PopupManager popups = GameObject.Find("PopupManager").GetComponent<PopupManager>();
			// A dual popup opened with the DUAL_EVENT_CLOSE kind also goes away on Close.
			popups.OpenDualEventPopup(DualEventPopup.DUAL_EVENT_CLOSE);
			app.Do("DualEventPopup(Clone)/Sprites/Close OnClick");
			Assert.DoesNotContain("DualEventPopup", app.Screen(Popups));
			popups.OpenDualEventPopup(DualEventPopup.DUAL_EVENT_CLOSE);
			Assert.Contains("Side [sprite pop_side]", app.Screen(Popups));
			// The CLOSE kind shows a side bar whose QuitApp button quits the app.
			app.Do("DualEventPopup(Clone)/SideBar/QuitApp OnClick");
			Assert.True(EngineHost.Quitting);
		}
	}

	[Fact]
	public void FeaturedSingleDcEventClosesAtOnceAndWithoutDcEventsTheAppEventComesEveryFourthCall()
	{
		using (AppRun app = new AppRun(data =>
		{
			// Featured on, no event list, no dualPopup key, and the app link turned into a URL
			// link.
			StartupTests.Edit(data, "settings.json", "\"featured\": \"0\"", "\"featured\": \"1\"");
			StartupTests.Edit(data, "version.json", "\"eventList\"", "\"x\"");
			StartupTests.Edit(data, "version.json", "\"dualPopup\"", "\"y\"");
			StartupTests.Edit(data, "version.json", "\"APP\", \"linkTarget\": \"com.example.words\"}", "\"URL\", \"linkTarget\": \"http://www.example.com/app\"}");
		}))
		{
			app.Until(() => GameObject.Find("DcEventPopup(Clone)") != null);
			EngineHost.Frame();
			// When featured, the DC event shows the first full package with two prices and "41".
			Assert.Matches("event_dc_full.png(.*\n)+.*\"6,600원\".*\n.*\"3,900원\".*\n.*\"41\"", app.Screen(Popups));
			app.Do("DcEventPopup(Clone)/Sprites/Close OnClick");
			// Here Close leaves nothing open, with no SpecialPurchasePopup after it.
			Assert.Equal("ParentPopup\n", app.Screen(Popups));

			// Once the first full package is bought no DC event is open.
			BuyFirstFullPackage(app);
			app.Send("MainManager", "OpenEventPopup");
			app.Do("EventPopup(Clone)/Sprites/ClickOk OnClick");
			// The event popup's OK opens the URL link through the host.
			Assert.Contains("OpenURL: http://www.example.com/app", app.Output);
			// The next three calls open nothing, and the fourth opens the event popup again.
			for (int i = 0; i < 3; i++) app.Send("MainManager", "OpenEventPopup");
			Assert.Equal("ParentPopup\n", app.Screen(Popups));
			app.Send("MainManager", "OpenEventPopup");
			Assert.Contains("EventPopup(Clone)", app.Screen(Popups));
		}
	}

	/// <summary>The store pays; the first full package is bought from the single DC event's popup.</summary>
	static void BuyFirstFullPackage(AppRun app)
	{
		HostActivity.SetStorePaysForTest(true);
		app.Send("PopupManager", "OpenDCEventPopup", false);
		app.Do("DcEventPopup(Clone)/Sprites/PackagePurchase OnClick");
		app.PassKidsLock();
		// Waits on FullPackagePurchased, not the V2 flag.
		app.Until(() => AppData.Instance.FullPackagePurchased);
	}

	/// <summary>
	/// Opens settings past the kids lock, taps the button, closes the popup and waits 0.4 s.
	/// </summary>
	static void Settings(AppRun app, string button)
	{
		app.Do("SettingButton OnClick");
		app.PassKidsLock();
		app.Do("SettingPopup(Clone)/Background/" + button + " OnClick", "SettingPopup(Clone)/Background/Close OnClick", "wait 0.4");
	}
}
