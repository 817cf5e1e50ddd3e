// Stand-in for the Unity engine (UnityEngine): value types, time, screen, input, application, debug log.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public override string ToString() { return "(" + x + ", " + y + ")"; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
		public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
	}

	public struct Quaternion
	{
		public Vector3 eulerAngles;
		/// <summary>
		/// Unity's identity is (0, 0, 0, 1); this gives the all-zero default, with eulerAngles as a
		/// plain stored field.
		/// </summary>
		public static Quaternion identity { get { return new Quaternion(); } }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1f, 1f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f); } }
		public override string ToString() { return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")"; }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public enum ScreenOrientation { Portrait, LandscapeLeft, LandscapeRight, AutoRotation }

	public static class Mathf
	{
		public static int Min(int a, int b) { return Math.Min(a, b); }
		public static float Min(float a, float b) { return Math.Min(a, b); }
	}

	public static class Random
	{
		internal static System.Random _rnd = new System.Random();
		public static float value { get { return (float)_rnd.NextDouble(); } }
	}

	public static class Time
	{
		/// <summary>
		/// This is fixed at one thirtieth of a second, where Unity measures each frame's length;
		/// timeScale is not applied here, while Unity scales both deltaTime and time by it.
		/// </summary>
		public static float deltaTime { get { return 1f / 30f; } }
		public static float time { get; internal set; }
		public static float timeScale = 1f;
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed at 1334 by 750, where Unity reports the real display.
		/// </summary>
		public static int width { get { return 1334; } }
		public static int height { get { return 750; } }
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static string deviceModel { get { return "stand-in device"; } }
	}

	public enum KeyCode { None, Escape, Return, Space, Backspace, Menu }

	public static class Input
	{
		internal static HashSet<KeyCode> _keys = new HashSet<KeyCode>();
		internal static bool _mouseUp;
		public static Vector3 mousePosition { get; internal set; }
		public static bool GetKey(KeyCode k) { return _keys.Contains(k); }
		public static bool GetMouseButtonUp(int button) { return button == 0 && _mouseUp; }
	}

	public static class Application
	{
		public static int targetFrameRate = 30;
		public static string productName = "Game";
		public static string persistentDataPath = Path.GetFullPath("save");
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }
		public static void Quit() { EngineHost.Quit(); }
	}
}
