using UnityEngine;
using Xunit;

public class MainMenuTests : GameTest
{
	[Fact]
	public void StartReachesTheMainMenu()
	{
		Assert.Contains("MainScene [MainScene]", Run("tree"));
	}
}
