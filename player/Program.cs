// The player: the short example that does the engine's part. It builds the two levels and the
// prefabs the way the scene files would, boots level 0, runs the frame loop (~60 frames a second)
// and takes commands from standard input, one a line:
//   OBJECT METHOD [ARG]   a user's input: SendMessage of OnClick, OnPress, OnMouseDown or OnInput on
//                         GameObject.Find(OBJECT), unless its collider is off; ARG true/false is a
//                         bool, else a string (the rest of the line); also NativeManager DialogYes,
//                         the host dialog's answer
//   key KEYCODE           a key press for one frame (key Escape)
//   wait SECONDS          run frames for that long
//   show [OBJECT]         print the active hierarchy (the screen)
//   quit                  end; so does the end of input
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
	static void Main()
	{
		Register();
		EngineHost.Boot();

		BlockingCollection<string> lines = new BlockingCollection<string>();
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) lines.Add(line);
			lines.CompleteAdding();
		});
		reader.IsBackground = true;
		reader.Start();

		while (!EngineHost.Quitting)
		{
			string line;
			if (lines.TryTake(out line))
			{
				if (!PlayerCommands.Run(line, Console.Out)) break;
				EngineHost.Frame();
			}
			else if (lines.IsCompleted) break;
			else EngineHost.Wait(1f / 60f);
		}
	}

	/// <summary>The levels and prefabs; tests call this before EngineHost.Boot().</summary>
	public static void Register()
	{
		EngineHost.RegisterLevel(0, "Intro", IntroLevel.Create);
		EngineHost.RegisterLevel(1, "Main", MainLevel.Create);
		MainLevel.RegisterPrefabs();
		Popups.Register();
	}
}

/// <summary>The commands of standard input, one line each.</summary>
public static class PlayerCommands
{
	static readonly string[] UserInput = { "OnClick", "OnPress", "OnMouseDown", "OnInput" };

	/// <summary>Runs one command line, writing what it prints to output (the console by default);
	/// false when it asks to quit.</summary>
	public static bool Run(string line, TextWriter output = null)
	{
		if (output == null) output = Console.Out;
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#")) return true;
		string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		try
		{
			switch (parts[0])
			{
				case "quit":
					return false;
				case "wait":
					EngineHost.Wait(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture));
					return true;
				case "key":
					EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), parts[1], true));
					EngineHost.Frame();
					return true;
				case "show":
					output.Write(Show.Print(parts.Length > 1 ? line.Substring(4).Trim() : null));
					return true;
			}
			if (parts.Length < 2)
			{
				output.WriteLine("? " + line);
				return true;
			}
			if (Array.IndexOf(UserInput, parts[1]) < 0 && parts[0] + " " + parts[1] != "NativeManager DialogYes")
			{
				output.WriteLine("refused (not a user's input): " + line);
				return true;
			}
			GameObject go = GameObject.Find(parts[0]);
			if (go == null)
			{
				output.WriteLine("no object " + parts[0]);
				return true;
			}
			// As NGUI's camera, a touch does not reach an object whose collider is off.
			Collider collider = go.GetComponent<Collider>();
			if (collider != null && !collider.enabled) return true;
			if (parts.Length == 2) go.SendMessage(parts[1]);
			else if (parts[2] == "true" || parts[2] == "false") go.SendMessage(parts[1], parts[2] == "true");
			else go.SendMessage(parts[1], parts[2]);
		}
		catch (Exception e)
		{
			output.WriteLine("error in '" + line + "': " + e);
		}
		return true;
	}
}
