// The lesson grid of a category as the player drives it: opening, download, play, update, delete mode
// and the next-category car.
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test drives one AppRun inside a using block and reads the grid back through the static
/// helpers at the end of the class, which look objects up by name in the running scene.
/// </summary>
public class LessonTests
{
	/// <summary>
	/// Written into catalog.json over c01's address by the third test, so the first free lesson's
	/// download is refused.
	/// </summary>
	const string Refused = "http://cdn.contents.example:8080/refused/lesson/c01.zip";

	[Fact]
	public void AMenuItemFallsOpensItsTilesAndBannerAndTheFreeLessonsDownloadOnceOnly()
	{
		using (AppRun app = new AppRun())
		{
			app.ToMain();
			app.Do("Consonant OnClick");
			// Right after the click the menu shows its falling sprite, and the balloon sprite
			// comes later, so the next step polls instead of asserting.
			Assert.Equal("main_menu_01_fall", Sprite("Consonant"));
			app.Until(() => Sprite("Consonant") == "main_menu_01_balloon");
			// Once the menu has settled, one character's collider is on and another's is off, so
			// only the first answers taps.
			Assert.True(GameObject.Find("AniMainPororo").GetComponent<Collider>().enabled);
			Assert.False(GameObject.Find("AniMainCrong").GetComponent<Collider>().enabled);
			Assert.Equal("banner_consonant.png", Banner());
			// The count of 16 is 1 banner + 14 tiles + 1 car, so child 0 is the banner and
			// children 1 to 14 are the tiles, which makes Tile(14) the last lesson.
			Assert.Equal(16, Grid().childCount); // the banner, the word table's 14 consonants, the car
			Assert.Equal("main_bi_14_bg", Tile(14).background.spriteName);
			// The third lesson is not free, so it starts with the lock icon.
			Assert.Equal("main_bi_lock", Icon(3));
			// The two free lessons download on their own, and each reaches the play icon only
			// after its download and unzip.
			app.Until(() => Icon(1) == "main_bi_play" && Icon(2) == "main_bi_play");
			Assert.True(File.Exists(AppAgent.ContentsFolder + "c02/lesson.txt"));

			// Delete mode is entered only after the grid reports it is runnable.
			app.Until(Runnable);
			app.Do("DeleteButton OnClick", "01Contents(Clone) OnClick");
			Assert.False(Directory.Exists(AppAgent.ContentsFolder + "c01"));
			// The restart shows the free download happens once only: the deleted lesson comes back
			// with the download icon and nothing is downloading.
			app.Start();
			app.ToMain();
			app.Do("Consonant OnClick");
			Assert.Equal("main_bi_down", Icon(1));
			Assert.False(DownloadManager.Instance.IsDownloading());
		}
	}

	[Fact]
	public void ALockedTileAsksToBuyABoughtOneDownloadsUnzipsAndPlaysAndASecondTapCancels()
	{
		using (AppRun app = new AppRun())
		{
			app.ToMain();
			Open(app, "Consists");
			Assert.Equal("banner_consists.png", Banner());
			// Tile 1 of this category is locked, so the tap opens the purchase popup instead of a
			// download.
			app.Do("01Contents(Clone) OnClick");
			Assert.NotNull(GameObject.Find("PackagePurchasePopup(Clone)"));

			HostActivity.SetStorePaysForTest(true);
			// The banner acts as the purchase button, and the kids lock is passed before the store
			// is asked.
			app.Do("ContentsGroupManager/Banner OnClick");
			app.PassKidsLock();
			app.Until(() => Icon(1) == "main_bi_down");
			// Once the package is bought, the tiles turn to the download icon and the banner
			// changes to banner_app.png.
			Assert.Equal("banner_app.png", Banner());

			// While a lesson downloads, its tile shows the progress bar and hides the icon.
			app.Do("01Contents(Clone) OnClick");
			Assert.True(Tile(1).progressBar.gameObject.activeSelf);
			Assert.Equal("hidden", Icon(1));
			app.Until(() => Icon(1) == "main_bi_play");
			// After the download the lesson is unzipped into its d01 folder, and the zip in the
			// root folder is removed.
			Assert.True(File.Exists(AppAgent.ContentsFolder + "d01/lesson.txt"));
			Assert.False(File.Exists(AppAgent.RootFolder + "d01.zip"));
			Assert.False(Tile(1).progressBar.gameObject.activeSelf);

			// The second tap on the same tile cancels the download the first tap started, so the
			// icon returns to the download sprite.
			app.Do("02Contents(Clone) OnClick", "02Contents(Clone) OnClick");
			Assert.Equal("main_bi_down", Icon(2));
			// Checking after 1.5 s shows the cancelled download leaves no folder later, not just
			// at the moment of the cancel.
			EngineHost.Wait(1.5f);
			Assert.False(Directory.Exists(AppAgent.ContentsFolder + "d02"));
			Assert.Equal("main_bi_down", Icon(2));
		}
	}

	[Fact]
	public void ARefusedDownloadShowsTheNetworkMessageAndCancelsTheQueueAndAFailedUnzipCanBeTappedAgain()
	{
		// Both edits happen before boot: c01 points at the refused address, and c02's zip path is
		// replaced by a picture's path.
		using (AppRun app = new AppRun(data => {
			StartupTests.Edit(data, "catalog.json", "http://cdn.contents.example:8080/webdav/content/lesson/c01.zip", Refused);
			StartupTests.Edit(data, "catalog.json", "content/lesson/c02.zip", "content/img/c02.png");
		}))
		{
			app.ToMain();
			app.Do("Consonant OnClick");
			// The refused download cancels the whole queue, so lesson 2 also ends on the download
			// icon without being fetched.
			app.Until(() => Icon(2) == "main_bi_down");
			Assert.Contains("[host] notice: 네트워크에 연결할 수 없습니다", app.Output);
			// A free lesson whose download failed shows the download icon, not the tile's first sprite.
			Assert.Equal("main_bi_down", Icon(1));
			Assert.False(Directory.Exists(AppAgent.ContentsFolder + "c01"));
			Assert.False(Directory.Exists(AppAgent.ContentsFolder + "c02"));
			Assert.False(DownloadManager.Instance.IsDownloading());

			// c02's address answers a picture: it downloads, its unzip fails, and a tap tries again.
			app.Until(Runnable);
			// Tapping c02 now downloads the picture; its unzip fails, the icon goes back to
			// download and the progress bar hides.
			app.Do("02Contents(Clone) OnClick");
			app.Until(() => Icon(2) == "main_bi_down");
			Assert.False(Tile(2).progressBar.gameObject.activeSelf);
			// A further tap starts again, so the icon is hidden as during any download.
			app.Do("02Contents(Clone) OnClick");
			Assert.Equal("hidden", Icon(2));
		}
	}

	[Fact]
	public void PlayingAFreeLessonThenOpensTheReviewOrPurchasePopupUnlessFeatured()
	{
		// With the "dualPopup" key renamed in version.json, the test expects the single review
		// popup after play and the purchase popup after the second lesson.
		using (AppRun app = new AppRun(data => StartupTests.Edit(data, "version.json", "\"dualPopup\"", "\"noDualPopup\"")))
		{
			app.ToMain();
			Open(app, "Consonant");
			// The test waits for lesson 2's play icon, so both free lessons are on disk before
			// either is played.
			app.Until(() => Icon(2) == "main_bi_play");
			app.Do("01Contents(Clone) OnClick");
			Assert.Contains("[host] plays the lesson in " + AppAgent.ContentsFolder + "c01", app.Output);
			// The first play is followed by the review popup, not the purchase popup.
			app.Until(() => GameObject.Find("ReviewInfoPopup(Clone)") != null);
			Assert.Null(GameObject.Find("PackagePurchasePopup(Clone)"));
			app.Do("02Contents(Clone) OnClick");
			app.Until(() => GameObject.Find("PackagePurchasePopup(Clone)") != null);

			// Setting featured to 1 in settings.json and restarting shows that the purchase popup
			// no longer follows a play.
			StartupTests.Edit(app.DataDir, "settings.json", "\"featured\": \"0\"", "\"featured\": \"1\"");
			app.Start();
			app.ToMain();
			Open(app, "Consonant");
			app.Do("02Contents(Clone) OnClick", "wait 0.1");
			// Splitting and subtracting one counts the occurrences: two plays before the restart
			// plus this one give 3.
			Assert.Equal(3, app.Output.Split("NativeManager EndContentsPlay").Length - 1);
			Assert.Null(GameObject.Find("PackagePurchasePopup(Clone)"));
		}
	}

	[Fact]
	public void AChangedLessonAsksThenDropsTheOldFolderAndKeepsTheNewVersionAfterTheUnzip()
	{
		using (AppRun app = new AppRun())
		{
			// Prefs key holding lesson 101's stored version, ending in ":" and the catalog
			// version.
			string key = "package_version_101";
			app.ToMain();
			string folder = AppAgent.ContentsFolder + "c01";
			app.Do("Consonant OnClick");
			app.Until(() => UnityPrefs.GetString(key) == "1430000000000:1");
			// Marker file whose disappearance shows the old folder was removed rather than
			// overwritten.
			File.WriteAllText(AppAgent.ContentsFolder + "c01/old.txt", "");

			StartupTests.Edit(app.DataDir, "catalog.json", "\"id\": 101, \"title\": \"ㄱ\", \"version\": 1", "\"id\": 101, \"title\": \"ㄱ\", \"version\": 2");
			app.Start();
			app.ToMain();
			Open(app, "Consonant");
			// With a changed version, a tap opens a dialog and does not play the lesson.
			app.Do("01Contents(Clone) OnClick");
			Assert.Contains("[host] dialog \"알림\": 콘텐츠가 새롭게 변경되었습니다", app.Output);
			Assert.DoesNotContain("plays the lesson", app.Output);
			// The Yes answer deletes the old folder and starts the download at once, but the
			// stored version keeps ":1" until the unzip ends.
			app.Do("NativeManager DialogYes");
			Assert.False(File.Exists(folder + "/old.txt"));
			Assert.Equal("hidden", Icon(1));
			Assert.Equal("1430000000000:1", UnityPrefs.GetString(key));
			app.Until(() => Icon(1) == "main_bi_play");
			Assert.True(File.Exists(folder + "/lesson.txt"));
			Assert.Equal("1430000000000:2", UnityPrefs.GetString(key));
		}
	}

	[Fact]
	public void DeleteModeMarksEveryTileDeletesATappedLessonAndEndsWhenNothingIsLeft()
	{
		using (AppRun app = new AppRun())
		{
			app.ToMain();
			// This category's tiles use story_bi sprites, as the next check shows.
			Open(app, "SubjectWord");
			app.Until(() => Icon(1) == "main_bi_play");
			Assert.Equal("story_bi_01_bg", Tile(1).background.spriteName);
			// Entering delete mode dims the delete button; a downloaded tile shows its delete mark
			// and hides its icon, while a locked tile keeps the lock icon.
			app.Do("DeleteButton OnClick");
			Assert.Equal("main_delete_dim", Sprite("DeleteButton"));
			Assert.True(Tile(1).icon.deleteMark.enabled);
			Assert.Equal("hidden", Icon(1));
			Assert.Equal("main_bi_lock", Icon(2));

			// Deleting the only downloaded lesson leaves nothing to delete, so the toast appears
			// and delete mode ends by itself.
			app.Do("01Contents(Clone) OnClick");
			Assert.False(Directory.Exists(AppAgent.ContentsFolder + "t01"));
			Assert.Contains("[host] toast: 삭제할 콘텐츠가 없습니다.", app.Output);
			// When delete mode ends, the button sprite, the tile's download icon and the cleared
			// delete mark are all restored.
			Assert.Equal("main_delete_n", Sprite("DeleteButton"));
			Assert.Equal("main_bi_down", Icon(1));
			Assert.False(Tile(1).icon.deleteMark.enabled);
		}
	}

	[Fact]
	public void TheCarDrivesToTheNextCategoryInTurnAndHomeGoesBackAskingFirstWhileDownloading()
	{
		// With boot false, the resource can be edited before Start boots the app.
		using (AppRun app = new AppRun(boot: false))
		{
			// Five combined letters: fewer lessons than the groups before and after them.
			app.EditResource("card.txt", words => Regex.Replace(words, "consists,([6-9]|10),.\n", ""));
			app.Start();
			app.ToMain();
			// Opening SubjectWord starts its free download, so moving on with the car first asks
			// whether to stop it.
			app.Do("SubjectWord OnClick", "NextMenu OnClick");
			Assert.Contains("[host] dialog \"알림\": 콘텐츠 다운로드를 중지하고 이동하시겠습니까?", app.Output);
			app.Do("NativeManager DialogYes");
			// After Yes, the next category's first tile uses main_bi_01_bg, and the SubjectWord
			// download leaves no t01 folder.
			app.Until(() => Tile(1).background.spriteName == "main_bi_01_bg");
			Assert.False(Directory.Exists(AppAgent.ContentsFolder + "t01"));
			// Waiting for the free lessons to finish means the next moves cause no stop-download
			// dialog.
			app.Until(() => Icon(2) == "main_bi_play");
			app.Do("NextMenu OnClick", "NextMenu OnClick");
			// Two more moves reach the page whose first tile uses main_bi_16_bg, and its sixth
			// tile is hidden because of the removed rows.
			app.Until(() => Tile(1).background.spriteName == "main_bi_16_bg");
			Assert.False(Tile(6).gameObject.activeSelf);
			app.Do("NextMenu OnClick");
			// One more move comes back to the page that starts with story_bi_01_bg, which has ten
			// tiles active.
			app.Until(() => Tile(1).background.spriteName == "story_bi_01_bg");
			Assert.True(Tile(10).gameObject.activeSelf);

			app.Until(Runnable);
			app.Do("01Contents(Clone) OnClick", "HomeButton OnClick");
			// Splitting on "[host] dialog" yields 3 pieces, meaning exactly two dialogs: the car's
			// earlier one and this one from Home.
			Assert.Equal(3, app.Output.Split("[host] dialog").Length);
			app.Do("NativeManager DialogYes");
			Assert.False(DownloadManager.Instance.IsDownloading());
			// Back on the main screen the menu's collider is on, a character's collider is off,
			// and the grid shows no StatusInfo.
			Assert.True(GameObject.Find("Consists").GetComponent<Collider>().enabled);
			Assert.False(GameObject.Find("AniMainEdie").GetComponent<Collider>().enabled);
			Assert.DoesNotContain("StatusInfo", app.Screen("ContentsGroupManager"));
			EngineHost.Wait(1.5f);
			// The cancelled download has still left no t01 folder after 1.5 s.
			Assert.False(Directory.Exists(AppAgent.ContentsFolder + "t01"));
		}
	}

	/// <summary>
	/// Clicks a menu and waits until the grid is runnable.
	/// </summary>
	static void Open(AppRun app, string menu)
	{
		app.Do(menu + " OnClick");
		app.Until(Runnable);
	}

	static bool Runnable()
	{
		return GameObject.Find("MainUIManager").GetComponent<MainUIManager>().IsRunnable();
	}

	/// <summary>
	/// The grid's children are ordered banner, tiles, car.
	/// </summary>
	static Transform Grid()
	{
		return GameObject.Find("ContentsGroupManager").transform;
	}

	/// <summary>
	/// Child 0 is the banner, so tile numbers start at 1.
	/// </summary>
	static UiContents Tile(int i)
	{
		return Grid().GetChild(i).GetComponent<UiContents>();
	}

	/// <summary>
	/// Returns "hidden" when the icon sprite is disabled, so a hidden icon is told apart from a
	/// named sprite.
	/// </summary>
	static string Icon(int i)
	{
		UISprite sprite = Tile(i).icon.GetComponent<UISprite>();
		return sprite.enabled ? sprite.spriteName : "hidden";
	}

	static string Sprite(string obj)
	{
		return GameObject.Find(obj).GetComponent<UISprite>().spriteName;
	}

	static string Banner()
	{
		// Returns the name of the texture on child 0, the banner.
		return Grid().GetChild(0).GetComponent<UITexture>().mainTexture.name;
	}
}
