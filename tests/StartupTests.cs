// Start-up through the intro to the main screen, the update check, and the main screen's own jobs.
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class StartupTests
{
	[Fact]
	public void FirstStartUnpacksRunsTheApiChainAndLoadsMainThenGoesOnFromPrefsWithTheServerDown()
	{
		using (AppRun app = new AppRun())
		{
			IntroManager intro = (IntroManager)Object.FindObjectOfType(typeof(IntroManager));
			// Going to the main screen is only started once the intro's progress bar is full.
			app.Until(() => intro.progress.value == 1f);
			app.ToMain();
			Assert.True(File.Exists(AppAgent.ContentsFolder + "subjectword/01/4b.png"));
			Assert.True(File.Exists(AppAgent.CacheFolder + "banner_consonant.png"));
			Assert.NotEmpty(InstanceDB.Instance.GetWordDic("consonant"));
			Assert.Contains("[host] restore", app.Output);
			// The version stored after unpacking must equal the installer's current version.
			Assert.Equal(1, PlayerPrefs.GetInt(Installer.VERSION, 0) == new Installer().currentVersion ? 1 : 0);

			app.Server.Stop();
			// Output builds up across starts, so the copies logged so far are counted; the second
			// start, with the server down, must log no new copy and still have the catalog.
			int copies = Count(app.Output, "file copy end");
			app.Start();
			app.ToMain();
			Assert.Equal(copies, Count(app.Output, "file copy end"));
			Assert.NotNull(InstanceDB.Instance.GetCategory(Word.PACKAGE_CONSONANT));
		}
	}

	[Fact]
	public void WithNeitherServerNorKeptAnswersTheAppSaysSoAndQuits()
	{
		using (AppRun app = new AppRun(boot: false))
		{
			// With the server stopped before the first boot there are no answers to fall back on,
			// and Main must never load.
			app.Server.Stop();
			EngineHost.Boot();
			app.Until(() => EngineHost.Quitting, 60);
			Assert.Contains("[host] toast: 네트워크에 연결할 수 없습니다", app.Output);
			Assert.NotEqual("Main", Application.loadedLevelName);
		}
	}

	[Fact]
	public void WithoutAnAbTestAnswerOrAProductForAPackageTheAppStillReachesMainAndOpensTheEventPopup()
	{
		using (AppRun app = new AppRun(data => {
			File.Delete(Path.Combine(data, "abtest.json"));
			Edit(data, "catalog.json", "\"iap\": 4269", "\"iap\": 4299");
		}))
		{
			app.ToMain();
			app.Until(() => GameObject.Find("DcEventPopup(Clone)") != null, 3);
		}
	}

	[Fact]
	public void AServerVersionNewerByItsNumbersAsksTheHostToUpdateAndContinueAppGoesOn()
	{
		// Versions are compared part by part: 10 beats 9 in the middle, so "1.10.0" is newer than
		// "1.9.0" although it sorts lower as a string.
		using (AppRun app = new AppRun(data => Edit(data, "version.json", "\"lastVer\": \"1.0.0\"", "\"lastVer\": \"1.10.0\""), false))
		{
			try
			{
				EngineHost.AppVersion = "1.9.0";
				EngineHost.Boot();
				app.Until(() => app.Output.Contains("[host] appUpdate"));
				Assert.Contains(AppData.Instance.GetUpdateInfo(), app.Output);
				app.ToMain();
				Assert.DoesNotContain("abtest", app.Output);

				// The app is newer by a two-digit part: no prompt.
				Edit(app.DataDir, "version.json", "\"1.10.0\"", "\"1.0.9\"");
				EngineHost.AppVersion = "1.0.10";
				app.Start();
				app.ToMain();
				Assert.Equal(1, Count(app.Output, "[host] appUpdate"));
			}
			finally
			{
				// The version is restored even on failure, so later tests start from "1.0.0".
				EngineHost.AppVersion = "1.0.0";
			}
		}
	}

	[Fact]
	public void MainScreenFitsATallScreenPlaysMusicRegistersPushAndOpensTheEventPopupAfterThePingDelay()
	{
		using (AppRun app = new AppRun(boot: false))
		{
			// A tall portrait screen, reset to 1280×720 in the finally block.
			EngineHost.ScreenWidth = 1080;
			EngineHost.ScreenHeight = 1920;
			try
			{
				EngineHost.Boot();
				app.Until(() => Application.loadedLevelName == "Main");
				// One more frame lets the main screen lay itself out before its height and clip
				// range are read.
				EngineHost.Frame();
				Assert.Equal(2275, AppData.Instance.ScreenHeight);
				Assert.Equal(-777.5f, GameObject.Find("MainManager").GetComponent<MainManager>().contentsGroup.clipRange.y);
				// The popup is absent right after Main loads and must appear within the ping
				// delay.
				Assert.Null(GameObject.Find("DcEventPopup(Clone)"));
				app.Until(() => GameObject.Find("DcEventPopup(Clone)") != null, 3);
				// Any one of bgm01, bgm02 or bgm03 may play.
				Assert.Matches("play bgm0[123]", app.Output);
				app.Until(() => UnityPrefs.GetString("push_token") != string.Empty);
				Assert.Contains("[host] registerGCM", app.Output);

				GameObject.Find("MainManager").GetComponent<MainManager>().StopBGM();
				Assert.False(GameObject.Find("MainManager").GetComponent<AudioSource>().isPlaying);
			}
			finally
			{
				EngineHost.ScreenWidth = 1280;
				EngineHost.ScreenHeight = 720;
			}
		}
	}

	[Fact]
	public void HttpClientGetsPostsPutsDeletesAndChecksTheNetwork()
	{
		// 8000 Hangul characters take 3 bytes each in UTF-8, 24000 in all, so the body spans
		// several reads and some characters are split across two of them.
		string abtest = "{\"chargePopup\": \"" + new string('가', 8000) + "\"}";
		using (AppRun app = new AppRun(data => File.WriteAllText(Path.Combine(data, "abtest.json"), abtest), false))
		{
			AppAgent.Init("device", "G", "1.0.0", "ko");
			string get = null, post = null, put = null, delete = null;
			bool? net = null;
			HttpInstance.Instance.GetHttpContent(ApiUtil.GetApiPing(), false, v => get = v);
			HttpInstance.Instance.GetPostHttpContent(ApiUtil.GetApiRegisterPush("token1"), string.Empty, false, false, v => post = v);
			HttpInstance.Instance.GetPutHttpContent("v1/push/register/app/G/device/token2", "{}", false, false, v => put = v);
			HttpInstance.Instance.GetDelContent("v1/push/unregister/app/device", false, v => delete = v);
			HttpInstance.Instance.CheckNet(v => net = v);
			app.Until(() => get != null && post != null && put != null && delete != null && net != null);
			Assert.Equal("1000", get);
			Assert.Contains("\"token\":\"token1\"", post);
			Assert.Contains("\"status\":0", put);
			Assert.Contains("\"status\":0", delete);
			Assert.True(net);
			Assert.True(HttpInstance.Instance.CheckForInternetConnection());

			// A body of several reads keeps the characters whose bytes two reads split.
			get = null;
			HttpInstance.Instance.GetHttpContent(ApiUtil.GetABTest(), false, v => get = v);
			app.Until(() => get != null);
			Assert.Equal(abtest, get);

			// A download whose connection drops before its promised length fails.
			TcpListener dropping = new TcpListener(IPAddress.Loopback, 0);
			dropping.Start();
			new Thread(() => {
				using (TcpClient client = dropping.AcceptTcpClient())
				{
					// The request is read, then 100000 bytes are promised but only 1000 are sent
					// before the connection closes.
					client.GetStream().Read(new byte[4096]);
					client.GetStream().Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 100000\r\n\r\n" + new string('x', 1000)));
				}
			}) { IsBackground = true }.Start();
			string download = null;
			// Routing through this proxy sends the download to the listener, so the CDN host name
			// is never looked up.
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)dropping.LocalEndpoint).Port);
			HttpInstance.Instance.StartCoroutine(WebAsync.Download(new DownloadInfo(null, "http://cdn.contents.example:8080/c01.zip", "c01", null), v => download = v));
			app.Until(() => download != null);
			dropping.Stop();
			Assert.Equal("FAIL", download);
		}
	}

	static int Count(string text, string part)
	{
		// Splitting by the part gives one more piece than there are matches: "a x b x" split by
		// "x" has three pieces, so two.
		return text.Split(part).Length - 1;
	}

	internal static void Edit(string dataDir, string file, string from, string to)
	{
		string path = Path.Combine(dataDir, file);
		string text = File.ReadAllText(path);
		// Checking for the text first makes an edit that matches nothing fail the test instead of
		// changing nothing; every match is replaced.
		Assert.Contains(from, text);
		File.WriteAllText(path, text.Replace(from, to));
	}
}
