// Test base: each test starts the game from the host's start on a fresh save folder, then drives it with the
// host's commands (Commands.Run), as a player at the console would.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected readonly string saveDir = Path.Combine(Path.GetTempPath(), "shop-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", saveDir);
		// The game's dice start from one seed in every test, so a test plays the same game on every run.
		typeof(Utils).GetField("rand", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new System.Random(1));
		StandIn.Reset();
		GameData.instance = null;
		TempData.instance = null;
		Commands.Boot();
		Run("wait 5");
	}

	// Runs host commands, one a line; fails on an unknown path or method.
	protected string Run(string lines)
	{
		string output = "";
		foreach (string line in lines.Split('\n'))
		{
			string result = Commands.Run(line);
			Assert.False(result.StartsWith("error:") || result.StartsWith("unknown"), line + " -> " + result);
			output += result;
		}
		return output;
	}

	protected static GameData data => GameData.instance;

	// From the menu into the shop, as a player past the opening story and the tutorials.
	protected void EnterShop()
	{
		data.tutorialState = Tutorial.FINISH_STATE;
		data.setStoryTriggered(StoryView.Index.Begin);
		Run("call MainScene doPlay\nwait 2");
	}

	public void Dispose()
	{
		StandIn.Reset();
		if (Directory.Exists(saveDir)) Directory.Delete(saveDir, true);
	}
}
