// Runs the app in-process the way the player does, against the server stand-in on a free port.
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class AppRun : IDisposable
{
	public readonly string DataDir, AppDir;
	public StandInServer Server;
	readonly StringWriter output = new StringWriter();
	readonly TextWriter console = Console.Out;

	/// <summary>A fresh device folder, a copy of the server data (edited by the test) and the server.</summary>
	public AppRun(Action<string> editData = null, bool boot = true)
	{
		string root = Path.Combine(Path.GetTempPath(), "apptest-" + Guid.NewGuid().ToString("N"));
		DataDir = Path.Combine(root, "server");
		AppDir = Path.Combine(root, "device");
		Directory.CreateDirectory(DataDir);
		foreach (string f in Directory.GetFiles(Path.Combine(RepoRoot(), "stubs", "server", "data")))
			File.Copy(f, Path.Combine(DataDir, Path.GetFileName(f)));
		editData?.Invoke(DataDir);
		StartServer();
		Console.SetOut(TextWriter.Synchronized(output));
		Start(boot);
	}

	public static string RepoRoot()
	{
		DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory);
		while (!Directory.Exists(Path.Combine(d.FullName, "stubs"))) d = d.Parent;
		return d.FullName;
	}

	public void StartServer()
	{
		Server = new StandInServer(DataDir, 0);
		Server.Log = s => { };
		Server.Start();
		WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + Server.Port);
	}

	/// <summary>Starts the app as a new process would: the app's statics fresh, level 0 booted.</summary>
	public void Start(bool boot = true)
	{
		EngineHost.Reset();
		EngineHost.PersistentDataPath = AppDir;
		foreach (Type t in typeof(MainManager).Assembly.GetTypes())
		{
			if (t.IsGenericTypeDefinition) continue;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			if (t.TypeInitializer == null) continue;
			DynamicMethod rerun = new DynamicMethod("rerun", null, Type.EmptyTypes, t.Module, true);
			ILGenerator il = rerun.GetILGenerator();
			il.Emit(OpCodes.Call, t.TypeInitializer);
			il.Emit(OpCodes.Ret);
			rerun.Invoke(null, null);
		}
		Program.Register();
		if (boot) EngineHost.Boot();
	}

	/// <summary>From the next load on, Resources come from a copy with the file's text edited.</summary>
	public void EditResource(string file, Func<string, string> edit)
	{
		string resources = Path.Combine(AppDir, "..", "resources");
		Directory.CreateDirectory(resources);
		foreach (string f in Directory.GetFiles(EngineHost.ResourcesRoot)) File.Copy(f, Path.Combine(resources, Path.GetFileName(f)));
		File.WriteAllText(Path.Combine(resources, file), edit(File.ReadAllText(Path.Combine(resources, file))));
		EngineHost.ResourcesRoot = resources;
	}

	/// <summary>Player commands, one a line, as typed: a frame runs after each, as in the player.</summary>
	public void Do(params string[] lines)
	{
		foreach (string line in lines)
		{
			PlayerCommands.Run(line, Console.Out);
			EngineHost.Frame();
		}
	}

	/// <summary>An app method no tap reaches, sent to the object as the scripts would; then a frame.</summary>
	public void Send(string obj, string method, object arg = null)
	{
		GameObject.Find(obj).SendMessage(method, arg);
		EngineHost.Frame();
	}

	/// <summary>Passes the open kids lock as a user does: holds the asked ball for 3 s.</summary>
	public void PassKidsLock()
	{
		Do("wait 0.05");
		string ball = AskedBall();
		Do(ball + " OnPress true", "wait 3.2", ball + " OnPress false");
	}

	public static string AskedBall()
	{
		string asked = GameObject.Find("KidsLockPopup(Clone)/Question").GetComponent<UISprite>().spriteName.Substring(2);
		return "KidsLockPopup(Clone)/" + char.ToUpper(asked[0]) + asked.Substring(1);
	}

	/// <summary>Runs frames until the condition holds; fails after the time-out.</summary>
	public void Until(Func<bool> condition, float seconds = 20f)
	{
		DateTime end = DateTime.Now.AddSeconds(seconds);
		while (!condition())
		{
			Assert.True(DateTime.Now < end, "timed out; output:\n" + Output);
			EngineHost.Wait(0.05f);
		}
	}

	/// <summary>Starts and waits until the main screen is up.</summary>
	public void ToMain()
	{
		Until(() => Application.loadedLevelName == "Main" && GameObject.Find("MainManager") != null);
		EngineHost.Wait(0.5f);
	}

	public string Output { get { return output.ToString(); } }
	public string Screen(string obj = null) { return Show.Print(obj); }

	public void Dispose()
	{
		EngineHost.Reset();
		EngineHost.ResourcesRoot = null;
		HostActivity.SetStorePaysForTest(false);
		Server.Stop();
		Console.SetOut(console);
		Directory.Delete(Path.GetDirectoryName(AppDir), true);
	}
}
