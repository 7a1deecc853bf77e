/*
 * Covers the main menu and the scenes reached from it: new game, story and tutorial steps, reset,
 * manual and automatic saves, languages, volumes, tips, the redeem code dialog, outside links,
 * credits and the end scene. Reboot repeats the base class start on the same save folder. The
 * in-memory game state is dropped, so only what was written to disk survives. Tutorial progress is
 * read from the current scene's tutorial, and Tap advances it by a number of steps rather than a
 * number of taps.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MainMenuTests : GameTest
{
	[Fact]
	public void StartReachesTheMainMenu()
	{
		Assert.Contains("MainScene [MainScene]", Run("tree"));
	}

	// The whole run again from the host's start on the same save folder.
	void Reboot()
	{
		// The static instances are cleared before Boot, so the game state is rebuilt from the save
		// folder and the old objects are not reused.
		StandIn.Reset();
		GameData.instance = null;
		TempData.instance = null;
		Commands.Boot();
		Run("wait 5");
	}

	/// <summary>
	/// Reads the live step of the current scene's tutorial, not the saved data.tutorialState.
	/// </summary>
	static int tutorialState => GameManager.Instance.getCurrScene().tutorial.state;

	void Tap(int times)
	{
		// A tap while a line is still typing only completes it.
		int goal = tutorialState + times;
		// Goal is the step to reach. The loop stops there or after three taps per step, so taps
		// spent finishing a typing line don't stop it early and a stuck tutorial can't loop
		// forever; at step 1, Tap(4) aims at step 5 with up to 12 taps.
		string scene = GameManager.Instance.getCurrScene().name;
		for (int i = 0; i < times * 3 && tutorialState < goal; i++) Run("call " + scene + "/tutorial doShowNextTutorial\nwait 1");
	}

	[Fact]
	public void NewGamePlaysTheStoryThenTheTutorial()
	{
		Assert.True(data.bNewGame);
		Assert.Contains("New Game", Run("tree MainScene/btnPlay"));
		// The long wait lets the opening story run to its tap-to-continue prompt.
		Run("call MainScene doPlay\nwait 60");
		Assert.True(data.isStoryTriggered(StoryView.Index.Begin));
		Assert.Contains("Tap to continue", Run("tree StoryScene/lblTouchScreen"));
		Run("click StoryScene\nwait 3");
		Assert.Contains("Welcome, young goblin!", Run("tree GameScene/tutorial"));

		// Step 1: the materials button is gated until step 5.
		Run("call GameScene doShowMaterials\nwait 0.5");
		Assert.Contains("Not available right now.", Run("tree GameScene/Growl"));
		Tap(4);
		Assert.Equal(5, tutorialState);
		// At step 5 the materials button is allowed, and pressing it moves the tutorial on by one
		// step.
		Run("call GameScene doShowMaterials\nwait 1");
		Assert.Equal(6, tutorialState);
		Tap(2);
		Assert.Equal(8, tutorialState);
		// By step 8 the tutorial has granted the starting gold and wood.
		Assert.Equal(5000, data.playerData.money);
		Assert.Equal(30, data.getMaterialNumber(ItemMaterial.Type.Wood_1));
	}

	[Fact]
	public void SkipEndsTheStoryAndContinueGoesStraightToTheShop()
	{
		// Skipping from the story goes straight into the shop.
		Run("call MainScene doPlay\nwait 3\ncall StoryScene/btnSkip exit\nwait 3");
		Assert.Contains("GameScene [GameScene]", Run("tree"));
		// The tutorial is marked finished so that the back button and the later Continue behave as
		// they do for a player past the tutorial.
		data.tutorialState = Tutorial.FINISH_STATE;
		Run("call GameScene doBack\nwait 3");
		Assert.Contains("Continue", Run("tree MainScene/btnPlay"));
		Run("call MainScene doPlay\nwait 3");
		Assert.Contains("GameScene [GameScene]", Run("tree"));
	}

	[Fact]
	public void ResetStartsANewGameKeepingTheSettings()
	{
		data.playerData.increaseMoney(500);
		data.setStoryTriggered(StoryView.Index.Begin);
		data.bNewGame = false;
		// The language is set before the reset to check that settings survive it.
		data.setLanguage(Const.Language.TraditionalChinese);
		Run("call MainScene doReset\nwait 1");
		// The confirm prompt appears in the chosen language.
		Assert.Contains("要重置遊戲嗎", Run("tree MainScene/confirmDlg"));
		Run("call MainScene/confirmDlg/btnOkay doOkay\nwait 1");
		Assert.Equal(0, data.playerData.money);
		Assert.True(data.bNewGame);
		Assert.False(data.isStoryTriggered(StoryView.Index.Begin));
		Assert.Equal(Const.Language.TraditionalChinese, data.getLanguage());
		Assert.Contains("新遊戲", Run("tree MainScene/btnPlay"));
		// Reset deletes the saved games folder.
		Assert.False(Directory.Exists(GameData.getSavedGameDirPath()));

		// Backspace wipes the settings too, in developer mode only.
		Run("key Backspace");
		Assert.Equal(Const.Language.TraditionalChinese, data.getLanguage());
		data.bDeveloperMode = true;
		Run("key Backspace");
		// In developer mode the wipe resets the language to English, and the play button shows a
		// new game.
		Assert.Equal(Const.Language.English, data.getLanguage());
		Assert.Contains("New Game", Run("tree MainScene/btnPlay"));
	}

	[Fact]
	public void ManualSaveAndLoad()
	{
		data.playerData.increaseMoney(300);
		Assert.Contains("Game saved!", Run("call MainScene doSave\nwait 0.5\ntree MainScene/Growl"));
		Assert.True(File.Exists(GameData.getManualSaveFilePath()));
		// Money added after the save is lost on load: 300 saved, 500 held, 300 after loading.
		data.playerData.increaseMoney(200);
		Run("call MainScene doLoad\nwait 1");
		Assert.Contains("Load the saved game?", Run("tree MainScene/confirmDlg"));
		Run("call MainScene/confirmDlg/btnOkay doOkay\nwait 3");
		Assert.Equal(300, data.playerData.money);
		// A loaded game opens on the story scene.
		Assert.Contains("StoryScene [StoryScene]", Run("tree"));
	}

	[Fact]
	public void AutosaveOnPauseAndExitAndBootLoadsTheNewestFile()
	{
		// A start with no save file is a new game.
		Assert.False(Directory.Exists(GameData.getSavedGameDirPath()));
		// 100 is saved manually first, so the boot has two files to choose between.
		data.playerData.increaseMoney(100);
		Run("call MainScene doSave");
		// The short sleep gives the autosave a later file time than the manual save, so the boot
		// picks the autosave as the newest file.
		System.Threading.Thread.Sleep(20);
		EnterShop();
		data.playerData.increaseMoney(600);
		// Calling the pause handler with true acts as if the app went to the background, which
		// autosaves.
		Run("call GameScene OnApplicationPause true");
		Assert.True(File.Exists(GameData.getAutoSaveFilePath()));
		Reboot();
		// 700 is the 100 from the manual save plus the 600 added before the pause, which shows the
		// boot read the newer file.
		Assert.Equal(700, data.playerData.money);
		Assert.Contains("Continue", Run("tree MainScene/btnPlay"));

		Run("call MainScene doPlay\nwait 2");
		data.playerData.increaseMoney(50);
		// Going back from the shop also autosaves: 700 + 50 = 750.
		Run("call GameScene doBack\nwait 2");
		Reboot();
		Assert.Equal(750, data.playerData.money);

		// A save that lacks a key it needs starts a new game.
		string latest = GameData.getLatestFile().FullName;
		// Renaming the customers key leaves the newest file without it.
		File.WriteAllText(latest, File.ReadAllText(latest).Replace("\"customers\"", "\"lostCustomers\""));
		Reboot();
		Assert.Equal(0, data.playerData.money);
		// The new game still has a customers list rather than null.
		Assert.NotNull(data.getCustomers());
		Assert.Contains("New Game", Run("tree MainScene/btnPlay"));
	}

	[Fact]
	public void LanguageDialogSwitchesTheThreeLocales()
	{
		string[] play = { "New Game", "新遊戲", "新游戏" };
		// Starting at 1 makes every step a real change, and ending at 0 leaves the menu in
		// English.
		foreach (int i in new[] { 1, 2, 0 })
		{
			Run("call MainScene/btnLanguage doLanguage\nwait 1");
			// The button under Product i picks language i, which takes effect only after the
			// confirm.
			Run("call \"MainScene/languageDlg/displayPanel/Product " + i + "/Button\" doSetLanguage\nwait 1");
			Run("call MainScene/confirmDlg/btnOkay doOkay\nwait 2");
			Assert.Equal((Const.Language)i, data.getLanguage());
			Assert.Contains(play[i], Run("tree MainScene/btnPlay"));
		}
	}

	[Fact]
	public void SettingsSetTheVolumesAndTips()
	{
		// The slider value is set first and then its change handler is called, as a drag would do.
		Run("call MainScene/sfxSlider set_value 0.2\ncall MainScene/sfxSlider onChangeSFXVolume");
		Run("call MainScene/bgmSlider set_value 0.8\ncall MainScene/bgmSlider onChangeBGMVolume");
		Assert.Equal(0.2f, data.sfxVolume);
		Assert.Equal(0.8f, data.bgmVolume);

		// No tip for a new game; then one after another.
		Run("call MainScene/btnNextTip showNextTip\nwait 1");
		Assert.False(MainScene.instance.tipDlg.isVisible());
		data.bNewGame = false;
		Run("call MainScene/btnNextTip showNextTip\nwait 1");
		// The expected text comes from the tip index the game chose, so the test needs no fixed
		// tip.
		string tip = Mgl.I18n.Instance.__("S_TIP_" + TempData.instance.tipIndex);
		Assert.StartsWith("Tip:", tip);
		Assert.Contains(tip, Run("tree MainScene/tipDlg"));
		// Disabling hides the dialog and clears bShowTip; the switch turns both back on.
		Run("call MainScene/btnDisableTip doDisableTip\nwait 1");
		Assert.False(data.bShowTip);
		Assert.False(MainScene.instance.tipDlg.isVisible());
		Run("call MainScene/btnSwitchTip doSwitchTip\nwait 1");
		Assert.True(data.bShowTip);
		Assert.True(MainScene.instance.tipDlg.isVisible());
	}

	[Fact]
	public void RedeemCodeIsRefusedAndShownToThePlayer()
	{
		Run("call MainScene doShowRedeemCodeDlg\nwait 1\ncall MainScene/redeemCodeDlg/inputer set_text GIFT42");
		// The eight seconds cover the redeem request coming back refused.
		Run("call MainScene/redeemCodeDlg/btnOkay doOkay\nwait 8");
		Assert.Contains("This code cannot be redeemed.", Run("tree MainScene/alertDlg"));
		Assert.False(data.bFullVersion);
		// A tap on the mask closes both the alert and the mask.
		Run("call MainScene/alertMask onClickAlertMask\nwait 1");
		Assert.False(MainScene.instance.alertDlg.isVisible());
		Assert.False(MainScene.instance.alertMask.activeSelf);

		// "downgrade" is handled here, with no request.
		Run("call MainScene doShowRedeemCodeDlg\nwait 1\ncall MainScene/redeemCodeDlg/inputer set_text downgrade");
		Run("call MainScene/redeemCodeDlg/btnOkay doOkay\nwait 8");
		// The full version stays off and no alert appears.
		Assert.False(data.bFullVersion);
		Assert.False(MainScene.instance.alertDlg.isVisible());
	}

	[Fact]
	public void ContactFacebookAndCredits()
	{
		// Opening a URL writes a line to the console, so the output is captured, then restored in
		// finally even if a command fails.
		var output = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(output);
		try { Run("call MainScene/btnContact doContact\ncall MainScene doFacebook"); }
		finally { Console.SetOut(console); }
		Assert.Contains("OpenURL: http://studio.example/game/contact", output.ToString());
		Assert.Contains("OpenURL: http://www.facebook.com/examplegamepage", output.ToString());

		// Before the King is killed, the credits open as a dialog inside the menu.
		Run("call MainScene/btnCredit doCredit\nwait 1");
		Assert.True(MainScene.instance.creditDlg.isVisible());

		// Once the King is dead the credits are the skippable end scene.
		data.setBossKilled(Monster.Type.King);
		// Now the end scene loads instead, and a tap on it returns to the menu.
		Run("call MainScene/btnCredit doCredit\nwait 2");
		Assert.Contains("Tap to continue", Run("tree TheEndScene/lblTouchScreen"));
		Run("click TheEndScene\nwait 2");
		Assert.Contains("MainScene [MainScene]", Run("tree"));
	}

	[Fact]
	public void FinalStoryLeadsToTheEndAndBackToTheShop()
	{
		// With the King dead, entering the shop triggers the final story and pauses the shop.
		data.setBossKilled(Monster.Type.King);
		EnterShop();
		Assert.True(data.isStoryTriggered(StoryView.Index.Final));
		Assert.True(GameScene.instance.isPaused());
		Assert.Contains(Mgl.I18n.Instance.__("S_STORY_FINAL_1"), Run("tree GameScene/storyView"));
		// Three doNext calls page through the final story.
		for (int i = 0; i < 3; i++) Run("call GameScene/storyView doNext\nwait 1");
		Assert.Contains("TheEndScene [TheEndScene]", Run("wait 2\ntree"));
		// After the final story the end scene can't be skipped: an early tap does nothing, and a
		// tap moves on to the shop only after about 82 more seconds.
		Assert.False(TempData.instance.bCreditSkippable);
		Run("click TheEndScene\nwait 1");
		Assert.Contains("TheEndScene [TheEndScene]", Run("tree"));
		Run("wait 82\nclick TheEndScene\nwait 2");
		Assert.Contains("GameScene [GameScene]", Run("tree"));
	}

	[Fact]
	public void TutorialResumesAtItsSavedStepAndGrantsGemsInTheMarket()
	{
		// Step 38 is where the tutorial saves before it sends the player to the market.
		data.setStoryTriggered(StoryView.Index.Begin);
		data.tutorialState = 38;
		Run("call MainScene doPlay\nwait 3");
		// The saved step carries over when the shop opens.
		Assert.Equal(38, tutorialState);
		Run("call GameScene doMap\nwait 1");
		// The map is locked at this step.
		Assert.Contains("Not available right now.", Run("tree GameScene/Growl"));
		Tap(2);
		Assert.Equal(40, tutorialState);
		// Entering the market moves the tutorial to step 50.
		Run("call GameScene doMarket\nwait 3");
		Assert.Equal(50, tutorialState);
		Tap(1);
		// The tavern tap brings step 52, and the next tap grants 30 gems.
		Run("click MarketScene/tavern/area\nwait 1");
		Assert.Equal(52, tutorialState);
		Assert.Equal(0, data.getGem());
		Tap(1);
		Assert.Equal(53, tutorialState);
		Assert.Equal(30, data.getGem());
	}

	[Fact]
	public void CustomersButtonMovesTheTutorialOnToItsEnd()
	{
		// Step 57 is where the tutorial saves after the tavern hire.
		data.setStoryTriggered(StoryView.Index.Begin);
		data.tutorialState = 57;
		Run("call MainScene doPlay\nwait 3");
		Tap(3);
		// Three taps reach step 60, the customers button moves it to 61, and six more taps end at
		// 67 in the saved data.
		Assert.Equal(60, tutorialState);
		Run("call GameScene doShowCustomers\nwait 3");
		Assert.Equal(61, tutorialState);
		Assert.Contains("Each customer has a level", Run("tree GameScene/tutorial"));
		Tap(6);
		Assert.Equal(67, data.tutorialState);
	}
}
