// Stand-in for UnityEngine.Application, Time, Screen and Debug.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		// PERSISTENT_DATA_PATH if set, else ~/.local/share/monstershop; the folder is created.
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(p))
					p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "monstershop");
				Directory.CreateDirectory(p);
				return p;
			}
		}

		public static string version => "1.0";
		public static bool isMobilePlatform => false;

		// Opens nothing: the address is only printed.
		public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
	}

	// Fixed-step game time: every frame lasts StandIn.FrameTime.
	public static class Time
	{
		public static float deltaTime => StandIn.FrameTime;
		public static float time => (float)(StandIn.frameCount * (double)StandIn.FrameTime);
		public static int frameCount => StandIn.frameCount;
		public static float realtimeSinceStartup => time;
	}

	public static class Screen
	{
		public static int width => 1280;
		public static int height => 720;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
	}
}
