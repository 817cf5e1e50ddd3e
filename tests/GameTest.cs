using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh engine, save folder and output for each test; the game is played through the example's commands.</summary>
public abstract class GameTest : IDisposable
{
	protected readonly string Save = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	readonly StringWriter _out = new StringWriter();
	readonly TextWriter _console = Console.Out;

	protected GameTest()
	{
		Console.SetOut(_out);
		Environment.SetEnvironmentVariable("WWW_REDIRECT", "https://a.applovin.com=http://127.0.0.1:9");
		Environment.SetEnvironmentVariable("SENDLOG_URL", "http://127.0.0.1:9");
		EngineHost.Reset(Save);
		SceneTable.Register();
	}

	public virtual void Dispose()
	{
		Console.SetOut(_console);
		if (Directory.Exists(Save)) Directory.Delete(Save, true);
	}

	protected string Log { get { return _out.ToString(); } }
	protected void ClearLog() { _out.GetStringBuilder().Clear(); }

	/// <summary>Boots scene start and plays the commands; fails on any script exception.</summary>
	protected void Play(params string[] commands)
	{
		if (EngineHost.FrameCount == 0 && GameObject.Find("rootStart") == null) Program.Boot(new string[0]);
		foreach (string c in commands) Program.Command(c);
		int e = Log.IndexOf("[Exception]");
		if (e >= 0) Assert.Fail(Log.Substring(e, Math.Min(1500, Log.Length - e)));
	}

	/// <summary>Boots and plays until the top screen of a save that has passed the name input.</summary>
	protected void ToTop()
	{
		Play("wait 3", "call rootTitleScript.normalStart", "wait 2", "call NameInputCore.decideName", "wait 3");
	}

	protected static T Get<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }
	protected static string Text(string name) { return Get<UnityEngine.UI.Text>(name).text; }
	protected static bool Open(string name) { return Get<Animator>(name).GetBool("open"); }
	protected static bool Loaded(string scene) { return UnityEngine.SceneManagement.SceneManager.GetSceneByName(scene).isLoaded; }
}
