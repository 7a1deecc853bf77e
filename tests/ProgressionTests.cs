// In GameScene: achievements, the daily reward, customer orders, the skill tree, customers and the
// handbook, shop information.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test sets up the shared data, enters the shop, drives GameScene dialogs through Run
/// scripts, and checks both the data and the printed tree.
/// </summary>
public class ProgressionTests : GameTest
{
	/// <summary>
	/// The singleton is read again on every use, so it always refers to the scene created by the
	/// latest EnterShop or doPlay.
	/// </summary>
	static GameScene gs => GameScene.instance;

	// Taps a block (or a button inside one) of a dialog's display panel.
	string Tap(string dlg, string block, string method) => Run("call \"GameScene/" + dlg + "/displayPanel/" + block + "\" " + method + "\nwait 0.5\ntree GameScene");

	[Fact]
	public void ClaimAchievement()
	{
		// Setting money to 10000 before entering makes achievement 25 show 10000 / 10000 and puts
		// a Halo on the prize cup.
		data.playerData.increaseMoney(10000);
		EnterShop();
		Assert.Contains("Halo", Run("tree GameScene/prizeCup"));
		Run("click GameScene/prizeCup\nwait 1");
		Assert.Contains("\"10000 / 10000\"", Run("tree \"GameScene/achievementDlg/displayPanel/Achievement 25\""));
		// Claiming an unreached achievement only shows the alert and grants no gems.
		Assert.Contains("Not reached yet!", Tap("achievementDlg", "Achievement 1/Claim Button", "doClaim"));
		Assert.Equal(0, data.getGem());
		// Claiming achievement 25 grants 5 gems and moves the row to tier 2/3 with the next target
		// of 100000. After the dialog closes, the cup's Halo is gone.
		Tap("achievementDlg", "Achievement 25/Claim Button", "doClaim");
		Assert.Equal(5, data.getGem());
		string row = Run("tree \"GameScene/achievementDlg/displayPanel/Achievement 25\"");
		Assert.Contains("Tier [Text] \"2/3\"", row);
		Assert.Contains("\"10000 / 100000\"", row);
		Run("call GameScene/achievementDlg doClose\nwait 1");
		Assert.DoesNotContain("Halo", Run("tree GameScene/prizeCup"));
	}

	[Fact]
	public void ClaimDailyReward()
	{
		// Played yesterday; the streak last moved on more than a day ago.
		data.lastLoginTime = Utils.getNowDate().AddHours(-20);
		// The last login was 20 hours ago and the streak last moved 25 hours ago, so on entering
		// the streak reads 1 and the daily reward dialog opens.
		data.lastSerialLoginTime = Utils.getNowDate().AddHours(-25);
		EnterShop();
		Assert.True(gs.dailyRewardDlg.isVisible());
		Assert.Equal(1, data.serialLoginDays);
		// Day 2 cannot be claimed yet. Day 1 grants one gem and shows its claimed icon, and a
		// second claim of Day 1 is refused, so the balance stays at 1.
		Assert.Contains("Not yet! Come back tomorrow.", Tap("dailyRewardDlg", "Day 2", "doClaim"));
		Tap("dailyRewardDlg", "Day 1", "doClaim");
		Assert.Contains("Claimed Icon", Run("tree \"GameScene/dailyRewardDlg/displayPanel/Day 1\""));
		Assert.Contains("Already claimed!", Tap("dailyRewardDlg", "Day 1", "doClaim"));
		Assert.Equal(1, data.getGem());
	}

	[Fact]
	public void LongAbsenceBreaksTheLoginStreak()
	{
		data.serialLoginDays = 3;
		// Both times set three days back break the streak: it drops from 3 to 0 and no reward
		// dialog is shown.
		data.lastLoginTime = data.lastSerialLoginTime = Utils.getNowDate().AddDays(-3);
		EnterShop();
		Assert.Equal(0, data.serialLoginDays);
		Assert.False(gs.dailyRewardDlg.isVisible());
	}

	[Fact]
	public void FillCustomerOrder()
	{
		// With the last order generated three hours ago, entering the shop brings a customer with
		// an order; six seconds lets the message finish typing.
		data.lastGenerateEventTime = Utils.getNowDate().AddHours(-3);
		EnterShop();
		// The customer types out the order, then the choice shows.
		string view = Run("wait 6\ntree GameScene/eventView");
		Assert.Contains("choicePanel", view);
		// The view was captured before accepting, so the typed message can be compared with the
		// accepted order; after accepting, the event view is gone.
		Run("call GameScene/eventView doAccept\nwait 2");
		GameEvent ev = data.getEvent();
		Assert.Contains("Content [TextTyper, Text] \"" + ev.getMessage() + "\"", view);
		Assert.Equal("", Run("tree GameScene/eventView"));
		// Giving with nothing in stock brings up the alert, which is dismissed before the real
		// delivery.
		Run("call GameScene/btnEvent doViewEventInfo\nwait 1\ncall GameScene/eventInfoDlg doGive\nwait 1");
		Assert.Contains("You don't have enough to fill this order yet.", Run("tree GameScene/alertDlg"));
		Run("call GameScene/alertDlg doOkay\nwait 1");
		// What the player brings: the ordered materials, or one item more than ordered (the dearest is kept).
		int dearest = -1;
		// For a material order exactly targetNumber materials are added. Otherwise the loop runs
		// targetNumber + 1 times; for example, targetNumber 2 adds three items, and dearest ends
		// as the highest evalPrice among them.
		if (ev.type == GameEvent.Type.OrderMaterials) data.increaseMaterial(ev.targetMaterialType, ev.targetNumber);
		else for (int i = 0; i <= ev.targetNumber; i++)
		{
			// The ordered kind picks the factory, and targetItemType is cast to that kind's Type
			// enum with the ordered level and quality.
			Item it = ev.targetItemKind == Item.Kind.Weapon ? Weapon.getInstance((Weapon.Type)ev.targetItemType, ev.targetItemLv, ev.targetQuality)
				: ev.targetItemKind == Item.Kind.Armor ? Armor.getInstance((Armor.Type)ev.targetItemType, ev.targetItemLv, ev.targetQuality)
				: Potion.getInstance((Potion.Type)ev.targetItemType, ev.targetItemLv, ev.targetQuality);
			data.addStashItem(it);
			dearest = Math.Max(dearest, it.evalPrice());
		}
		Run("call GameScene/eventInfoDlg doGive\nwait 2");
		// Filling the order pays ev.reward gold and one gem, clears the event and its button, and
		// uses up the ordered materials.
		Assert.Equal(ev.reward, data.playerData.money);
		Assert.Equal(1, data.getGem());
		Assert.Null(data.getEvent());
		Assert.Equal("", Run("tree GameScene/btnEvent"));
		Assert.Equal(0, data.getMaterialNumber(ev.targetMaterialType));
		// dearest stays -1 for a material order, so the stash must be empty; for an item order
		// exactly one item is left, priced at dearest.
		Assert.Equal(dearest < 0 ? new int[0] : new[] { dearest }, data.getStashItems().Select(i => i.evalPrice()));
	}

	[Fact]
	public void AbandonAndDenyOrders()
	{
		data.lastGenerateEventTime = Utils.getNowDate().AddHours(-3);
		EnterShop();
		Run("wait 6\ncall GameScene/eventView doAccept\nwait 2\ncall GameScene/btnEvent doViewEventInfo\nwait 1\ncall GameScene/eventInfoDlg doAbandon\nwait 1");
		Assert.Contains("Give up this order?", Run("tree GameScene/confirmDlg"));
		// Confirming the abandon clears the order and its button.
		Run("call GameScene/confirmDlg doOkay\nwait 1");
		Assert.Null(data.getEvent());
		Assert.Equal("", Run("tree GameScene/btnEvent"));
		// Back from the background at once: no new order within 2 hours of the last one.
		Run("call GameScene OnApplicationPause true\ncall GameScene OnApplicationPause false\nwait 1");
		// Pause then resume right after an abandoned order brings no new customer.
		Assert.Equal("", Run("tree GameScene/eventView"));
		// Moving the last order three hours back lets the next resume produce an order; doDeny
		// refuses it and clears both the event view and the button.
		data.lastGenerateEventTime = Utils.getNowDate().AddHours(-3);
		Run("call GameScene OnApplicationPause true\ncall GameScene OnApplicationPause false\nwait 6");
		Assert.Contains("choicePanel", Run("tree GameScene/eventView"));
		Run("call GameScene/eventView doDeny\nwait 2");
		Assert.Null(data.getEvent());
		Assert.Equal("", Run("tree GameScene/eventView") + Run("tree GameScene/btnEvent"));
	}

	[Fact]
	public void LearnAndResetSkills()
	{
		// Level 5, four skill points and three gems are set up for one learned point and a reset
		// costing 3 gems.
		data.playerData.assignLevel(5, false);
		data.setSkillPoints(4);
		data.increaseGem(3);
		EnterShop();
		Run("call GameScene doShowSkillTreeDialog\nwait 1");
		Assert.True(gs.isPaused());
		// The first tap selects Blacksmith and the second spends a pending point: the dialog shows
		// 3 points and level 1, while the saved skill level stays 0 until doOkay commits it.
		Tap("skillTreeDlg", "Row 1/Blacksmith", "doSelectBlock");
		Tap("skillTreeDlg", "Row 1/Blacksmith", "doSelectBlock");
		Assert.Contains("lblPoints [Text] \"3\"", Run("tree GameScene/skillTreeDlg/lblPoints"));
		Assert.Contains("Level [Text] \"1\"", Run("tree \"GameScene/skillTreeDlg/displayPanel/Row 1/Blacksmith\""));
		Assert.Equal(0, data.getSkillLevel(PlayerSkill.Type.Blacksmith));
		Run("call GameScene/skillTreeDlg doOkay\nwait 1");
		Assert.Equal(1, data.getSkillLevel(PlayerSkill.Type.Blacksmith));
		Assert.Equal(3, data.getSkillPoints());
		Assert.False(gs.isPaused());
		// A reset costs 3 gems for each spent point.
		Run("call GameScene doShowSkillTreeDialog\nwait 1\ncall GameScene/skillTreeDlg doRest\nwait 1");
		// One spent point at 3 gems each costs 3 gems; confirming takes all three gems, returns
		// Blacksmith to 0 and restores the 4 points.
		Assert.Contains("Text [Text] \"3\"", Run("tree GameScene/confirmDlg/custPanel"));
		Run("call GameScene/confirmDlg doOkay\nwait 1");
		Assert.Equal(0, data.getGem());
		Assert.Equal(0, data.getSkillLevel(PlayerSkill.Type.Blacksmith));
		Assert.Equal(4, data.getSkillPoints());
	}

	[Fact]
	public void SkillTreeRefusals()
	{
		data.playerData.assignLevel(5, false);
		// Armorer already has level 1, with three free points and no gems.
		data.setSkillData(new Dictionary<PlayerSkill.Type, int> { [PlayerSkill.Type.Armorer] = 1 });
		data.setSkillPoints(3);
		EnterShop();
		Run("call GameScene doShowSkillTreeDialog\nwait 1");
		Tap("skillTreeDlg", "Row 2/Sword_Master", "doSelectBlock");
		// Sword_Master is refused before its predecessor is learned; after Blacksmith gets a
		// pending point it is refused again, because the player is level 5 and it needs level 30.
		Assert.Contains("Learn the previous skill first!", Tap("skillTreeDlg", "Row 2/Sword_Master", "doSelectBlock"));
		Tap("skillTreeDlg", "Row 1/Blacksmith", "doSelectBlock");
		Tap("skillTreeDlg", "Row 1/Blacksmith", "doSelectBlock");
		Tap("skillTreeDlg", "Row 2/Sword_Master", "doSelectBlock");
		Assert.Contains("Requires level 30!", Tap("skillTreeDlg", "Row 2/Sword_Master", "doSelectBlock"));
		// Erase drops the uncommitted point; a reset with too few gems changes nothing.
		Assert.Contains("lblPoints [Text] \"3\"", Run("call GameScene/skillTreeDlg doErase\ntree GameScene/skillTreeDlg"));
		// Resetting the one Armorer point would cost 3 gems with none held, so the reset fails and
		// doOkay commits nothing: Armorer 1, Blacksmith 0, 3 points.
		Run("call GameScene/skillTreeDlg doRest\nwait 1\ncall GameScene/confirmDlg doOkay\nwait 1");
		Assert.Contains("Not enough gems!", Run("tree GameScene/alertDlg"));
		Run("call GameScene/alertDlg doOkay\nwait 1\ncall GameScene/skillTreeDlg doOkay\nwait 1");
		Assert.Equal(1, data.getSkillLevel(PlayerSkill.Type.Armorer));
		Assert.Equal(0, data.getSkillLevel(PlayerSkill.Type.Blacksmith));
		Assert.Equal(3, data.getSkillPoints());
	}

	[Fact]
	public void ManageCustomers()
	{
		// Two living customers and one dead one are created at level argument 0.
		Monster first = GameManager.createNewMonsterData(0), second = GameManager.createNewMonsterData(0);
		data.addCustomer(first);
		data.addCustomer(second);
		data.addDeadCustomer(GameManager.createNewMonsterData(0));
		EnterShop();
		Run("call GameScene doShowCustomers\nwait 1");
		// The dead customer is listed third, as block 2 with a Dead Icon.
		Assert.Contains("Dead Icon", Run("tree \"GameScene/monsterListDlg/displayPanel/Monster Block 2\""));
		// Block 0 shows the gold of the customer added second.
		Tap("monsterListDlg", "Monster Block 0", "selectMonster");
		Assert.Contains("Gold: " + second.money, Run("tree GameScene/monsterInfoDlg/lblDesc"));
		Run("call GameScene/monsterInfoDlg doShowExtraInfo\nwait 1");
		Assert.Contains("Kills: 0\\nDeaths: 0\\nThefts: 0", Run("tree GameScene/monsterInfoDlg/extraInfoDlg"));
		Run("call GameScene/monsterInfoDlg doClose\nwait 1");
		// Kicking block 0 sends the second customer away, leaving only the first, and the list no
		// longer has a third block.
		Tap("monsterListDlg", "Monster Block 0/Kick Button", "doKickMonster");
		Assert.Contains("Send this customer away for good?", Run("tree GameScene/confirmDlg"));
		Run("call GameScene/confirmDlg doOkay\nwait 1");
		Assert.Equal(new List<Monster> { first }, data.getCustomers());
		Assert.DoesNotContain("Monster Block 2", Run("tree GameScene/monsterListDlg/displayPanel"));
		// The handbook lists every kind; only the kinds met are shown.
		Run("call GameScene/monsterListDlg doClose\nwait 1\nclick GameScene/handbook\nwait 1");
		// Block 1 is a kind not yet met: it is named ??? and tapping it alerts, while block 0
		// opens the handbook with 1 of 35 unlocked.
		Assert.Contains("Name [Text] \"???\"", Run("tree \"GameScene/monsterListDlg/displayPanel/Monster Block 1\""));
		Assert.Contains("You haven't met this creature yet.", Tap("monsterListDlg", "Monster Block 1", "selectMonster"));
		Tap("monsterListDlg", "Monster Block 0", "selectMonster");
		Assert.Contains("Unlocked: 1 / 35", Run("tree GameScene/monsterHandbookDlg/lblDesc"));
	}

	[Fact]
	public void PauseAndInspectTheShop()
	{
		// Five customers, seven Herb_1 and a single review scored 4 give the figures the dialogs
		// must show.
		for (int i = 0; i < 5; i++) data.addCustomer(GameManager.createNewMonsterData(0));
		data.increaseMaterial(ItemMaterial.Type.Herb_1, 7);
		data.addReview(Review.getInstance(Monster.Type.Orc, 1, Color.white, "Nice shop!", (Review.Score)4));
		EnterShop();
		// Waits one second at a time, up to 120 times, until a customer is standing in the shop.
		for (int i = 0; i < 120 && gs.getMonster(0) == null; i++) Run("wait 1");
		// doSwitchPause toggles the pause; the second call at the end resumes the game.
		Run("call GameScene doSwitchPause\nwait 1");
		Assert.True(gs.isPaused());
		// Tapping a customer while paused shows it.
		Run("click GameScene/monsterLayer/" + gs.getMonster(0).name + "\nwait 1");
		// Tapping the customer while paused opens its info dialog, titled with the monster's name.
		Assert.Contains("lblTitle [Text] \"" + gs.getMonster(0).dataobj.getName() + "\"", Run("tree GameScene/monsterInfoDlg"));
		Run("call GameScene/monsterInfoDlg doClose\nwait 1\nclick GameScene/storeSign\nwait 1");
		// One review scored 4 gives the average of 4.0 in the list title.
		Assert.Contains("\"Reviews (average 4.0)\"", Run("tree GameScene/reviewListDlg"));
		Assert.Contains("Message [Text] \"Nice shop!\"", Run("tree GameScene/reviewListDlg"));
		Run("call GameScene/reviewListDlg doClose\nwait 1\ncall GameScene doShowMaterials\nwait 1");
		Tap("materialListDlg", "Material Block 0", "selectMaterial");
		Assert.Contains("lblTitle [Text] \"Mint\"", Run("tree GameScene/materialInfoDlg"));
		Run("call GameScene/materialListDlg doClose\nwait 1\ncall GameScene doShowAnalyticsDialog\nwait 1");
		// Analytics counts the five customers and the one review with its 4.0 average.
		Assert.Contains("Customers: 5\\nReviews: 1 (4.0)", Run("tree GameScene/analyticsDlg/textobj"));
		Run("call GameScene/analyticsDlg doClose\nwait 1\ncall GameScene/playerInfoPanel doShowExp\nwait 1");
		Assert.True(gs.playerInfoPanel.expDialog.isVisible());
		// The arena is closed at this point and answers with an alert.
		Run("call GameScene doArena\nwait 1");
		Assert.Contains("The arena is not open yet.", Run("tree GameScene/alertDlg"));
		Run("call GameScene/alertDlg doOkay\nwait 1\ncall GameScene doSwitchPause\nwait 1");
		Assert.False(gs.isPaused());
	}

	[Fact]
	public void TutorialHoldsBackRewardsOrdersAndSkills()
	{
		// Both times are set 25 hours back, as in the reward and order tests, but starting play
		// from MainScene with the opening story triggered shows neither, and the skill tree is
		// refused.
		data.lastSerialLoginTime = data.lastGenerateEventTime = Utils.getNowDate().AddHours(-25);
		data.setStoryTriggered(StoryView.Index.Begin);
		Run("call MainScene doPlay\nwait 2");
		Assert.False(gs.dailyRewardDlg.isVisible());
		Assert.Equal("", Run("tree GameScene/eventView"));
		Assert.Contains("Not available right now.", Run("call GameScene doShowSkillTreeDialog\nwait 0.5\ntree GameScene"));
		Assert.False(gs.skillTreeDlg.isVisible());
	}
}
