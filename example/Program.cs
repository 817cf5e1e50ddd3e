// The engine's part: boots the scene named by the first argument ("start" when there is none), then reads one command a line from standard input.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Console.OutputEncoding = System.Text.Encoding.UTF8;
		string save = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
		EngineHost.Reset(Path.GetFullPath(string.IsNullOrEmpty(save) ? "save" : save));
		SceneTable.Register();
		Boot(args);
		string line;
		while (!EngineHost.HasQuit && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			Command(line);
		}
		EngineHost.Quit();
	}

	/// <summary>Boots the scene named by the first argument, "start" when there is none.</summary>
	public static void Boot(string[] args)
	{
		EngineHost.Boot(args.Length > 0 ? args[0] : "start");
	}

	public static void Command(string line)
	{
		string[] w = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		string arg = w.Length > 1 ? w[1].Trim() : null;
		switch (w[0])
		{
			case "wait": EngineHost.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
			case "click": EngineHost.Click(arg); break;
			case "call":
				string[] c = arg.Split(' ', 2);
				int dot = c[0].LastIndexOf('.');
				EngineHost.Call(c[0].Substring(0, dot), c[0].Substring(dot + 1), c.Length > 1 ? c[1] : null);
				break;
			case "tap":
				string[] xy = arg.Split(' ');
				EngineHost.Tap(float.Parse(xy[0]), float.Parse(xy[1]));
				break;
			case "key": EngineHost.Key(Enum.Parse<KeyCode>(arg)); break;
			case "show": Console.Write(EngineHost.Show(arg)); break;
			case "pause": EngineHost.Pause(true); break;
			case "resume": EngineHost.Pause(false); break;
			case "quit": EngineHost.Quit(); break;
			default: Console.WriteLine("unknown command: " + w[0]); break;
		}
	}
}
