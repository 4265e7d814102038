// The word-card popups from a category page: the words' cards (title strip, free, locked and
// downloaded words, the flip) and the user's own cards made with the camera.
using System.IO;
using UnityEngine;
using Xunit;

public class WordCardTests
{
	/// <summary>
	/// Path prefix of the word popup's parts.
	/// </summary>
	const string W = "WordPopup(Clone)/UIDummy/";
	/// <summary>
	/// Path prefix of the my-word popup's parts.
	/// </summary>
	const string M = "MyWordPopup(Clone)/UIDummy/";

	[Fact]
	public void WordCardsScrollTheTitlesShowAFreeWordSellALockedOneDownloadABoughtOneFlipAndGoHome()
	{
		using (AppRun app = new AppRun())
		{
			Open(app, "WordButton", "WordPopup(Clone)");
			WordCardManager cards = Find(W + "UIWordCard/WordCardManager").GetComponent<WordCardManager>();
			// Each card loads two images, and the flip later shows the second one.
			app.Until(() => cards.cardList.TrueForAll(c => c.card.LoadEnd && c.card.imgList.Count == 2));
			Assert.Contains("WordPopup(Clone): play 01", app.Output);

			// The arrows and a tap on a title centre it; a tap on the centred title opens its word.
			Transform strip = Find(W + "UIWordCard/WordTitleManager").transform;
			app.Do(W + "UICommon/RightArrow OnClick", "c_t_03/Title OnClick", "wait 0.1");
			// The arrow and a tap on title 03 move the strip to x -156.
			Assert.Equal(-156f, strip.localPosition.x);
			Assert.NotNull(Find(W + "UICommon/LeftArrow"));
			Assert.Null(Find("PackagePurchasePopup(Clone)"));
			app.Do("c_t_03/Title OnClick", "wait 0.1");
			// The first tap only centres the title; a tap on the centred locked word opens the
			// purchase popup.
			Assert.NotNull(Find("PackagePurchasePopup(Clone)"));

			HostActivity.SetStorePaysForTest(true);
			app.Do("PackagePurchasePopup(Clone)/PackagePurchase OnClick");
			app.PassKidsLock();
			app.Until(() => InstanceDB.Instance.GetPackage(11).Purchased);
			app.Do("c_t_03/Title OnClick", "wait 0.1");
			Assert.NotNull(Find("WordCardDownloadPopup(Clone)"));
			// A bought word opens a download popup, which closes once the files are on disk and
			// the cards reload.
			app.Until(() => Find("WordCardDownloadPopup(Clone)") == null && cards.cardList.TrueForAll(c => c.card.LoadEnd));
			Assert.True(File.Exists(AppAgent.ContentsFolder + "consonant/03/1b.png"));
			Assert.Contains("WordPopup(Clone): play 03", app.Output);

			WordCard card = cards.cardList[0].card;
			int mark = app.Output.Length;
			app.Do(W + "UIWordCard/WordCardManager/Card1 OnClick", "wait 0.1");
			Assert.True(cards.cardList[0].effect.GetComponent<UISprite>().alpha > 0);
			// A tapped card lights its effect, switches to imgList[1], and plays the reverse sound
			// before word 01.
			app.Until(() => card.texture.mainTexture == card.imgList[1] && app.Output.Substring(mark).Contains("play 01"), 3);
			Assert.Matches("(?s)play card_reverse.*play 01", app.Output.Substring(mark));

			app.Do(W + "UICommon/Home OnClick", "wait 0.1");
			Assert.Null(Find("WordPopup(Clone)"));
			Assert.NotNull(Find("MainUIManager/MenuAnimator/ContentsPanel"));
		}
	}

	[Fact]
	public void MyWordCardsTakeAPhotoRefuseAJamoNameSaveItKeepItOverARestartDeleteItAndSwitchCameras()
	{
		using (AppRun app = new AppRun())
		{
			Open(app, "MyWordButton", "MyWordPopup(Clone)");
			app.Do(M + "UICommon/RightArrow OnClick");
			Assert.NotNull(Find(M + "UICommon/LeftArrow"));
			// After one move right, the right arrow is gone and the left arrow shows.
			Assert.Null(Find(M + "UICommon/RightArrow"));
			app.Do(M + "UICommon/LeftArrow OnClick", "Card1 OnClick", "wait 0.1");
			Assert.NotNull(Find("CamManager/ViewCover"));
			Assert.Contains("[device] camera front on", app.Output);
			// The camera starts on the front, and a tap on the view switches it to the back.
			app.Do("CameraView OnMouseDown", "wait 0.1");
			Assert.Contains("[device] camera back on", app.Output);
			app.Until(() => Find("CamManager/ViewCover") == null, 4);

			app.Do("CamManager/StopWebCam OnClick", "PictureName OnInput ㄱ");
			Assert.Contains("[host] notice: 인식할 수 없는 문자가 포함되어있습니다.", app.Output);
			// A name of a single jamo is refused with a notice, and Save stays disabled.
			Assert.False(Find("CamManager/Save").GetComponent<Collider>().enabled);
			app.Do("PictureName OnInput 고양이", "Save OnMouseDown", "WordInfoPopup/ClickYes OnClick");
			// The saved prefs value starts with the picture's path before the first comma.
			string png = UnityPrefs.GetString("my_word_card0101").Split(',')[0];
			Assert.StartsWith(AppAgent.ContentsFolder, png);
			Assert.True(File.Exists(png));

			app.Start();
			Open(app, "MyWordButton", "MyWordPopup(Clone)");
			WordCard card = Find("Card1").GetComponent<MyWordCardItem>().card;
			app.Until(() => card.LoadEnd && card.ExistFile());
			Assert.Equal("고양이", card.photoName.text);

			// A page change leaves delete mode: the tap flips the card, which ends at its width.
			app.Do(M + "UICommon/Trash OnClick", M + "UICommon/RightArrow OnClick", M + "UICommon/LeftArrow OnClick");
			app.Until(() => card.LoadEnd);
			app.Do("Card1 OnClick", "wait 1");
			Assert.True(File.Exists(png));
			// The flip ends with the card back at full width.
			Assert.Equal(1f, card.transform.localScale.x, 3);
			app.Do(M + "UICommon/Trash OnClick");
			Assert.NotNull(Find("Card1/Delete"));
			// In delete mode a tap removes the picture file and shows the default card.
			app.Do("Card1 OnClick");
			Assert.False(File.Exists(png));
			Assert.NotNull(Find("Card1/Default"));
			Assert.Contains("[host] toast: 삭제할 콘텐츠가 없습니다.", app.Output);
			// With nothing left, the toast appears and the trash button takes this sprite.
			Assert.Equal("btn_b02_on_895,11", Find(M + "UICommon/Trash").GetComponent<UISprite>().spriteName);
		}
	}

	/// <summary>Opens the consonant page, waits for its free lessons, and taps the button under it.</summary>
	static void Open(AppRun app, string button, string popup)
	{
		app.ToMain();
		app.Do("Consonant OnClick");
		// Tile 2's play icon means both free lessons are on disk before the button is tapped.
		app.Until(() => Find("MainUIManager").GetComponent<MainUIManager>().IsRunnable()
			&& app.Screen("02Contents(Clone)").Contains("main_bi_play"));
		app.Do(button + " OnClick");
		app.Until(() => Find(popup) != null);
	}

	static GameObject Find(string name)
	{
		return GameObject.Find(name);
	}
}
