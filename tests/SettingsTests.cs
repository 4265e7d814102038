// Settings, the kids lock on the TV button, review offer and back key, driven from the player as a user would.
using System.Linq;
using UnityEngine;
using Xunit;

public class SettingsTests
{
	/// <summary>
	/// Path prefix of the settings popup's buttons.
	/// </summary>
	const string Set = "SettingPopup(Clone)/Background/";

	static GameObject Find(string name) { return GameObject.Find(name); }
	static string Sprite(string path) { return Find(path).GetComponent<UISprite>().spriteName; }
	static MainUIManager Ui() { return Find("MainUIManager").GetComponent<MainUIManager>(); }

	[Fact]
	public void SettingsSwitchLockPushAndMusicOpenHostLinksAndKeepTheirStateAfterARestart()
	{
		using (AppRun app = new AppRun())
		{
			app.ToMain();
			// The push token is stored after start; the test keeps it to check re-registration
			// later.
			app.Until(() => UnityPrefs.GetString("push_token") != string.Empty);
			string token = UnityPrefs.GetString("push_token");
			app.Do("SettingButton OnClick");
			app.PassKidsLock();
			app.Do("wait 0.4");
			// After 0.4 s the popup is at full scale, its opening finished.
			Assert.Equal(Vector3.one, Find("SettingPopup(Clone)/Background").transform.localScale);
			Assert.Contains("deviceId [label \"" + AppAgent.DeviceId + "\"]", app.Screen("SettingPopup(Clone)"));

			// One of these taps waits for the kids lock, so the market link is not sent before
			// PassKidsLock.
			app.Do(Set + "kidslockOn OnClick", Set + "pushOff OnClick", Set + "bgmOff OnClick",
				Set + "SendEmail OnClick", Set + "Restore OnClick", Set + "Review OnClick");
			Assert.DoesNotContain("[host] goMarketLink", app.Output);
			app.PassKidsLock();
			// Push off sends the server an unregister request.
			app.Until(() => app.Output.Contains("/v1/push/unregister/"));
			Assert.Equal("set_on_s set_off_s set_off_s", Sprite(Set + "kidslockOn") + " " + Sprite(Set + "pushOff") + " " + Sprite(Set + "bgmOff"));
			Assert.False(Find("MainManager").GetComponent<AudioSource>().isPlaying);
			Assert.Contains("[host] sendEmail", app.Output);
			// Exactly two restore calls have reached the host by now.
			Assert.Equal(2, app.Output.Split("[host] restore(").Length - 1);
			Assert.Contains("[host] goMarketLink(\"" + AppData.Instance.appDetail.GetLinkInfos() + "\")", app.Output);

			app.Do(Set + "Close OnClick", "wait 0.15");
			// Closing shrinks the popup first and destroys it within one second.
			Assert.True(Find("SettingPopup(Clone)/Background").transform.localScale.x < 1f);
			app.Until(() => Find("SettingPopup(Clone)") == null, 1);

			app.Start();
			app.ToMain();
			// Output length before opening settings again, so later checks read only what follows
			// the restart.
			int mark = app.Output.Length;
			app.Do("SettingButton OnClick");
			app.PassKidsLock();
			string after = app.Output.Substring(mark);
			// After the restart the saved off states neither register push nor play music.
			Assert.DoesNotContain("registerGCM", after);
			Assert.DoesNotContain("play bgm", after);
			Assert.Equal("set_on_s set_off_s set_off_s", Sprite(Set + "kidslockOn") + " " + Sprite(Set + "pushOff") + " " + Sprite(Set + "bgmOff"));

			app.Do(Set + "pushOn OnClick", Set + "bgmOn OnClick");
			app.Until(() => app.Output.Substring(mark).Contains("/v1/push/register/"));
			// Turning push back on registers with the token from before the restart, which stays
			// unchanged.
			Assert.Contains("/" + token, app.Output.Substring(mark));
			Assert.True(Find("MainManager").GetComponent<AudioSource>().isPlaying);
			Assert.Equal(token, UnityPrefs.GetString("push_token"));
		}
	}

	[Fact]
	public void TheTvButtonOpensTheKidsLockWhichCountsWhileTheAskedBallIsHeldAndOpensTheTvAfterThreeSeconds()
	{
		using (AppRun app = new AppRun(data => StartupTests.Edit(data, "abtest.json", "\"start\"", "\"main\"")))
		{
			app.ToMain();
			app.Do("PororoTV OnClick", "wait 0.05");
			// AskedBall gives the path of the ball the popup asks for, and other is the opposite
			// colour.
			string ball = AppRun.AskedBall();
			string other = ball.EndsWith("Red") ? "KidsLockPopup(Clone)/Blue" : "KidsLockPopup(Clone)/Red";
			GameObject count = Find("KidsLockPopup(Clone)").GetComponent<KidslockManager>().lockCount.gameObject;

			// Holding the wrong ball for 3.2 s shows no count.
			app.Do(other + " OnPress true", "wait 3.2");
			Assert.False(count.activeSelf);
			app.Do(other + " OnPress false", ball + " OnPress true", "wait 1.2");
			// After 1.2 s on the right ball the count sprite reads lock_count_2.
			Assert.Equal("lock_count_2", count.GetComponent<UISprite>().spriteName);
			app.Do(ball + " OnPress false");
			// Releasing early hides the count and does not open the TV.
			Assert.False(count.activeSelf);
			Assert.DoesNotContain("[host] openPororoTV", app.Output);

			app.Do(ball + " OnPress true");
			// A new hold reaches lock_count_3 before the TV opens, then the TV opens and the popup
			// goes within 2 s each.
			app.Until(() => count.activeSelf && count.GetComponent<UISprite>().spriteName == "lock_count_3", 5);
			Assert.DoesNotContain("[host] openPororoTV", app.Output);
			app.Until(() => app.Output.Contains("[host] openPororoTV"), 2);
			app.Until(() => Find("KidsLockPopup(Clone)") == null, 2);
		}
	}

	[Fact]
	public void ReviewAlternatesWithTheDualPopupAndTheBackKeyOffersItOnceUntilOk()
	{
		using (AppRun app = new AppRun(data => StartupTests.Edit(data, "abtest.json", "\"start\"", "\"main\"")))
		{
			app.ToMain();
			for (int i = 0; i < 3; i++) app.Send("MainManager", "OpenReviewPopup");
			PopupManager popups = Find("PopupManager").GetComponent<PopupManager>();
			// Three sends open the dual popup, the review popup and the dual popup again, in that
			// order.
			Assert.Equal(new[] { "DualEventPopup(Clone)", "ReviewInfoPopup(Clone)", "DualEventPopup(Clone)" }, popups.popupList.Select(p => p.name));

			// A bought full package: no DC event, so the back key offers the review at home.
			UnityPrefs.SetInt("purchase_package_15", 1);
			app.Start();
			app.ToMain();
			app.Do("key Escape");
			Assert.NotNull(Find("ReviewInfoPopup(Clone)"));
			app.Do("ReviewInfoPopup(Clone)/ClickOK OnClick", "wait 0.2");
			Assert.Null(Find("ReviewInfoPopup(Clone)"));
			Assert.Contains("[host] goMarketLink(\"" + AppData.Instance.appDetail.GetLinkInfos() + "\")", app.Output);
			// Pressing OK opens the market link, closes the popup and sets show_review_info to 1.
			Assert.Equal(1, UnityPrefs.GetInt("show_review_info", 0));
			app.Send("MainManager", "OpenReviewPopup");
			app.Do("key Escape");
			// With show_review_info at 1, the back key no longer offers the review and quits
			// instead.
			Assert.Null(Find("ReviewInfoPopup(Clone)"));
			Assert.True(EngineHost.Quitting);
		}
	}

	[Fact]
	public void BackKeyClosesWordPopupThenTopPopupThenPageThenOffersTheEventOnceThenTheHostEscapes()
	{
		using (AppRun app = new AppRun())
		{
			app.ToMain();
			MainUIManager ui = Ui();
			app.Until(() => Find("DcEventPopup(Clone)") != null);
			app.Do("key Escape");
			// Escape on the DC event opens SpecialPurchasePopup above it while the DC popup stays.
			Assert.NotNull(Find("SpecialPurchasePopup(Clone)"));
			Assert.NotNull(Find("DcEventPopup(Clone)"));
			app.Do("SpecialPurchasePopup(Clone)/ClickOK OnClick", "Consonant OnClick");
			app.Until(() => ui.IsRunnable());
			app.Do("WordButton OnClick");
			app.Until(() => Find("WordPopup(Clone)") != null);

			app.Do("wait 0.2", "key Escape", "wait 0.2");
			// The first escape closes only the word popup, leaving the sub page open.
			Assert.Null(Find("WordPopup(Clone)"));
			Assert.True(ui.IsSubPage());
			app.Do("key Escape", "wait 0.6");
			Assert.False(ui.IsSubPage());
			app.Do("key Escape", "wait 0.2");
			// Back at home, the first escape offers the DC event again.
			Assert.NotNull(Find("DcEventPopup(Clone)"));
			app.Do("key Escape", "wait 0.2", "SpecialPurchasePopup(Clone)/ClickOK OnClick");
			Assert.False(EngineHost.Quitting);
			// Once the event has been offered, escape goes to the host and quits without a review
			// popup.
			app.Do("key Escape");
			Assert.Contains("[host] escapeKeyDown", app.Output);
			Assert.True(EngineHost.Quitting);
			Assert.Null(Find("DcEventPopup(Clone)"));
			Assert.DoesNotContain("ReviewInfoPopup", app.Screen());
		}
	}
}
