// The map, the land dialog, companions, setting off, the adventure (fights, loot) and the way home.
using System.Linq;
using UnityEngine;
using Xunit;

public class MapAdventureTests : GameTest
{
	// Customers hired from the tavern and trained to a level; the player levelled by crafting.
	void Team(int customers, int level, int playerLevel = 30)
	{
		data.playerData.increaseMoney(1000);
		Monster p = data.playerData;
		p.increaseExp(Monster.calculateReqExp(playerLevel)); while (p.levelUp()) { } p.restoreAttributesAndCondition();
		foreach (Monster m in data.getTavernMonsters().Take(customers).ToList())
		{
			data.addCustomer(m);
			m.increaseExp(Monster.calculateReqExp(level)); while (m.levelUp()) { } m.restoreAttributesAndCondition();
		}
	}

	// Map -> the land -> pick the first customers -> go.
	void SetOff(int picks, int land = 1, float wait = 3)
	{
		if (!data.isUnlockedLandIndex(land)) data.addUnlockedLandIndex(land);
		Run("call GameScene doMap\nwait 2\nclick \"MapScene/map/land " + land + "\"\nwait 1\ncall MapScene/landInfoDlg doPickCompanions\nwait 1");
		for (int i = 0; i < picks; i++) Run("call \"MapScene/companionListDlg/displayPanel/Companion Block " + i + "\" doSelectBlock");
		Run("call MapScene/companionListDlg doOkay\nwait 1\ncall MapScene/landInfoDlg doAdventure\nwait " + wait);
	}

	// The player walks at each living human in turn (a tap on it); the companions fight them. Passing the exit
	// asks to leave: stay.
	bool ClearLand(AdventureScene adv)
	{
		for (int t = 0; t < 120 && !adv.isAllEnemiesDead() && adv.getPlayer().isAlive(); t++)
		{
			if (Commands.Find("AdventureScene/confirmDlg").activeSelf) Run("call AdventureScene/confirmDlg doCancel");
			StandIn.Click(adv.getHumans().First(h => h != null && h.isAlive()).gameObject);
			StandIn.RunSeconds(1);
		}
		return adv.isAllEnemiesDead();
	}

	[Fact]
	public void BrowseMapAndInspectLand()
	{
		EnterShop();
		Run("call GameScene doMap\nwait 2");
		Assert.DoesNotContain("fog", Run("tree \"MapScene/map/land 1\""));
		Assert.Contains("fog", Run("tree \"MapScene/map/land 2\""));

		float x = Camera.main.transform.position.x;
		Run("key RightArrow 0.2");
		Assert.True(Camera.main.transform.position.x > x);
		Run("call MapScene doSwitchZoomInOut");
		Assert.Equal(1, data.getSettingVal("map_scene_zoom_in"));
		Assert.Equal(1.5f, Commands.Find("MapScene").transform.localScale.x);

		// a locked land stays closed; land 1 shows its enemies, cost and stamina
		Run("click \"MapScene/map/land 2\"\nwait 1");
		Assert.False(Commands.Find("MapScene/landInfoDlg").activeSelf);
		string dlg = Run("click \"MapScene/map/land 1\"\nwait 1\ntree MapScene/landInfoDlg");
		Assert.Contains("Territory 1", dlg);
		Assert.Contains("\"Lv 1 ~ 5\"", dlg);
		Assert.Contains("lblCost [Text] \"10\"", dlg);
		Assert.Contains("lblStamina [Text] \"5\"", dlg);

		Run("call MapScene/landInfoDlg hide\nwait 1\ncall MapScene doBack\nwait 2");
		Assert.True(GameScene.instance != null && MapScene.instance == null);
	}

	[Fact]
	public void QuestMarkerAndBossOnMap()
	{
		EnterShop();
		data.addUnlockedLandIndex(4);
		data.lastGenerateQuestTime = data.lastGenerateQuestTime.AddHours(-9);
		Run("call GameScene doMap\nwait 2");
		// land 4's boss stands on it, once; two quests wait on the two unlocked lands
		string land4 = Run("tree \"MapScene/map/land 4\"");
		Assert.Single(land4.Split('\n'), l => l.Contains("Swordman [MonsterSprite"));
		Assert.Equal(2, data.getQuests().Count);
		Transform marker = Commands.Find("MapScene/objectLayer").transform.GetChild(0);
		Quest quest = marker.GetComponent<QuestObject>().dataobj;
		string dlg = Run("click \"MapScene/objectLayer/" + marker.name + "\"\nwait 1\ntree MapScene/landInfoDlg");
		Assert.Contains("Quest: " + quest.getName(), dlg);
		Assert.Contains("lblStamina [Text] \"" + (quest.type == Quest.Type.Loot ? 7 : 10) + "\"", dlg);
	}

	[Fact]
	public void PickCompanionsAndSetOff()
	{
		EnterShop();
		Team(3, 5);
		data.addCustomer(GameManager.createNewMonsterData());
		data.addCustomer(GameManager.createNewMonsterData());
		Run("call GameScene doMap\nwait 2\nclick \"MapScene/map/land 1\"\nwait 1\ncall MapScene/landInfoDlg doPickCompanions\nwait 1");
		for (int i = 0; i < 5; i++) Run("call \"MapScene/companionListDlg/displayPanel/Companion Block " + i + "\" doSelectBlock");
		Assert.Contains("Your party is full!", Run("tree MapScene"));
		// the first companion goes free, the others take their adventure cost
		var team = data.getCustomers().Take(4).ToList();
		int pay = team.Skip(1).Sum(m => m.getAdventureCost());
		Assert.Contains("Total cost: " + pay, Run("tree MapScene/companionListDlg"));
		Run("call MapScene/companionListDlg doOkay\nwait 1");
		Assert.Equal(4, data.getTeamMonsterList(data.selectedTeamIndex).Count);
		Assert.Contains("lblCost [Text] \"" + (10 + pay) + "\"", Run("tree MapScene/landInfoDlg"));

		int[] before = team.Select(m => m.money).ToArray();
		Run("call MapScene/landInfoDlg doAdventure");
		Assert.Equal(1000 - 10 - pay, data.playerData.money);
		Assert.Equal(95, data.stamina);
		for (int i = 0; i < 4; i++) Assert.Equal(before[i] + team[i].getAdventureCost(), team[i].money);
		Assert.Equal(team, TempData.instance.companions);
		Run("wait 3");
		Assert.Equal(5, AdventureScene.instance.getMonsters().Count(ms => !ms.bAlly && !ms.bSummoned));
	}

	[Fact]
	public void SetOffNeedsGoldAndStamina()
	{
		EnterShop();
		Run("call GameScene doMap\nwait 2\nclick \"MapScene/map/land 1\"\nwait 1");
		Assert.Contains("Not enough gold!", Run("call MapScene/landInfoDlg doAdventure\nwait 1\ntree MapScene/alertDlg"));
		Run("call MapScene/alertDlg doClose\nwait 1");

		// short of stamina: 10 gems restore it, refused without them
		data.playerData.increaseMoney(100);
		data.decreaseStamina(97);
		Assert.Contains("Restore your stamina?", Run("call MapScene/landInfoDlg doAdventure\nwait 1\ntree MapScene/confirmDlg"));
		Assert.Contains("Not enough gems!", Run("call MapScene/confirmDlg doOkay\nwait 1\ntree MapScene/alertDlg"));
		Assert.Equal(3, data.stamina);
		Run("call MapScene/alertDlg doClose\nwait 1");
		data.increaseGem(12);
		Run("call MapScene/landInfoDlg doAdventure\nwait 1\ncall MapScene/confirmDlg doOkay\nwait 1");
		Assert.Equal(2, data.getGem());
		Assert.Equal(100, data.stamina);
		Assert.Equal(100, data.playerData.money);
		Assert.True(AdventureScene.instance == null);
		Run("call MapScene/landInfoDlg doAdventure\nwait 3");
		Assert.Equal(90, data.playerData.money);
		Assert.True(AdventureScene.instance != null);
	}

	[Fact]
	public void ClearLandLeaveAndUnlockNext()
	{
		EnterShop();
		Team(3, 60, 40);
		SetOff(3);
		AdventureScene adv = AdventureScene.instance;
		Assert.Equal(3, TempData.instance.companions.Count);
		Run("call AdventureScene doCommand");
		Assert.Equal(Const.Command.Fight, adv.getCommand());
		int gold = TempData.instance.companions.Sum(m => m.money);
		int worth = adv.getHumans().Sum(h => h.dataobj.calculateDeadExp());
		Assert.True(ClearLand(adv));
		// The kills' exp and gold are shared among the companions by the damage each dealt.
		Assert.True(TempData.instance.getEarnedExpDic().Values.Sum() > worth / 2);
		Assert.True(TempData.instance.companions.Sum(m => m.money) > gold);
		Assert.Contains("Portal [Portal", Run("wait 0.5\ntree AdventureScene/objectLayer"));

		Assert.Contains("Leave this territory", Run("click AdventureScene/objectLayer/ExitArea\nwait 0.5\ntree AdventureScene/confirmDlg"));
		int money = data.playerData.money, picked = data.getPickedMoney();
		Run("call AdventureScene/confirmDlg doOkay");
		Assert.Equal(money + picked, data.playerData.money);
		Assert.Equal(2, data.unlockedLandIndex);
		Assert.Contains("Back home!", Run("tree AdventureScene"));
		Run("wait 4");
		Assert.Equal(0, data.unlockedLandIndex);
		Assert.Contains(2, data.getUnlockedLandIndexs());
		Assert.DoesNotContain("fog", Run("tree \"MapScene/map/land 2\""));
	}

	// Taps a world object until done: again when a hit broke the player off; passing the exit, stay.
	bool Tap(GameObject target, System.Func<bool> done)
	{
		for (int t = 0; t < 60 && !done() && AdventureScene.instance.getPlayer().isAlive(); t++)
		{
			if (Commands.Find("AdventureScene/confirmDlg").activeSelf) Run("call AdventureScene/confirmDlg doCancel");
			if (t % 5 == 0 && target != null) StandIn.Click(target);
			StandIn.RunSeconds(1);
		}
		return done();
	}

	[Fact]
	public void GatherAndLootThenLeaveUncleared()
	{
		EnterShop();
		Team(1, 40, 40);
		SetOff(1, 3);	// a forest: at least two trees
		AdventureScene adv = AdventureScene.instance;
		Transform layer = Commands.Find("AdventureScene/objectLayer").transform;
		GameObject Nearest(System.Func<Transform, bool> kind) => layer.Cast<Transform>().Where(kind)
			.OrderBy(c => Vector2.Distance(adv.getPlayer().getFootPos(), c.position)).First().gameObject;
		// a tap on a tree: the player walks there and chops wood; a tap on a chest: it opens and spills its loot
		ResourceObject res = Nearest(c => c.GetComponent<Tree>() != null).GetComponent<ResourceObject>();
		int amount = res.amount;
		ItemMaterial.Type mat = res.matType;
		Assert.True(Tap(res.gameObject, () => res == null || res.amount < amount));
		// the wood hops off the tree; a piece out of the player's reach is picked with a tap
		ItemMaterial wood = layer.Cast<Transform>().Select(c => c.GetComponent<ItemMaterial>()).Where(m => m != null && m.type == mat)
			.OrderBy(m => Vector2.Distance(adv.getPlayer().getFootPos(), m.transform.position)).FirstOrDefault();
		Assert.True(Tap(wood?.gameObject, () => (res == null || res.amount < amount) && data.getPickedMaterials().ContainsKey(mat)));
		Assert.Equal(data.getPickedMaterials().Keys.OrderBy(k => k), data.getRevealedMaterials(3).OrderBy(k => k));
		int picked = data.getPickedMaterials().Values.Sum();
		GameObject chest = Nearest(c => c.name == "Chest");
		Assert.True(Tap(chest, () => chest == null && data.getPickedMaterials().Values.Sum() > picked));

		// leaving early pays out the loot but unlocks nothing
		string exit = "click AdventureScene/objectLayer/ExitArea\nwait 0.5\ntree AdventureScene/confirmDlg";
		string asked = Run(exit);
		if (asked == "") asked = Run("wait 8\n" + exit);	// a stay just now disarmed the exit for 8 s
		Assert.Contains("Enemies are still around", asked);
		var mats = data.getPickedMaterials().ToDictionary(e => e.Key, e => data.getMaterialNumber(e.Key) + e.Value);
		Run("call AdventureScene/confirmDlg doOkay\nwait 3");
		foreach (var e in mats) Assert.Equal(e.Value, data.getMaterialNumber(e.Key));
		Assert.Empty(data.getPickedMaterials());
		Assert.Equal(0, data.unlockedLandIndex);
		Assert.True(MapScene.instance != null);
	}

	[Fact]
	public void PortalLeadsToSecretWorld()
	{
		EnterShop();
		Team(3, 60, 40);
		SetOff(3);
		Run("call AdventureScene doCommand");
		var team = TempData.instance.companions.ToList();
		Assert.True(ClearLand(AdventureScene.instance));
		int picked = data.getPickedMoney();
		Assert.Contains("Step into the portal?", Run("wait 0.5\nclick AdventureScene/objectLayer/Portal\nwait 0.5\ntree AdventureScene/confirmDlg"));
		Run("call AdventureScene/confirmDlg doOkay\nwait 3");
		AdventureScene adv = AdventureScene.instance;
		Land land = adv.getLand();
		Assert.True(land.bSecretWorld);
		Assert.Equal(1, land.index);
		Assert.Equal(picked, data.getPickedMoney());
		// the team goes along (with any monster that joined on the way); stronger humans wait
		Assert.Superset(team.ToHashSet(), TempData.instance.companions.ToHashSet());
		Assert.Equal(TempData.instance.companions.Count + 1, adv.getMonsters().Count(ms => !ms.bAlly && !ms.bSummoned));
		Assert.True(adv.getHumans().Count > 0);
		Assert.All(adv.getHumans().Where(h => !h.bSummoned), h => Assert.True(h.dataobj.level >= 5));
	}

	[Fact]
	public void PlayerFaintsAndKeepsFortyPercent()
	{
		EnterShop();
		Team(1, 1, 10);
		SetOff(1, 3);
		AdventureScene adv = AdventureScene.instance;
		Player player = adv.getPlayer();
		Monster companion = TempData.instance.companions[0];
		ResourceObject res = Commands.Find("AdventureScene/objectLayer").transform.Cast<Transform>().Select(c => c.GetComponent<Tree>())
			.Where(r => r != null).OrderBy(r => Vector2.Distance(player.getFootPos(), r.transform.position)).First();
		Tap(res.gameObject, () => data.getPickedMaterials().Values.Sum() >= 5);

		// the player walks into the humans alone until it faints (the loot as it was then)
		var picked = new System.Collections.Generic.Dictionary<ItemMaterial.Type, int>();
		for (int f = 0; f < 3600 && player.isAlive(); f++)
		{
			if (f % 30 == 0) StandIn.Click(adv.getHumans().First(h => h.isAlive()).gameObject);
			picked = data.getPickedMaterials().ToDictionary(e => e.Key, e => e.Value);
			StandIn.Step();
		}
		var expected = picked.ToDictionary(e => e.Key, e => data.getMaterialNumber(e.Key) + Mathf.RoundToInt(e.Value * 0.4f));
		Assert.Contains("You fainted", Run("wait 2\ntree AdventureScene"));
		foreach (var e in expected) Assert.Equal(e.Value, data.getMaterialNumber(e.Key));
		Assert.Equal(0, data.unlockedLandIndex);
		// a companion that fell is a dead customer now
		Assert.Equal(companion.hp == 0, data.getDeadCustomers().Contains(companion));
		Assert.Equal(companion.hp > 0, data.getCustomers().Contains(companion));
	}

	[Fact]
	public void BribeAndTotem()
	{
		EnterShop();
		Team(0, 1);
		SetOff(0);
		AdventureScene adv = AdventureScene.instance;
		Monster p = data.playerData;
		// a bribe throws 2% of the gold for the humans; a totem costs a quarter of the player's health
		int money = p.money;
		Run("call AdventureScene doBribe");
		Assert.Equal(money - money * 2 / 100, p.money);
		Gold bribe = Commands.Find("AdventureScene/objectLayer").transform.Cast<Transform>().Select(c => c.GetComponent<Gold>()).Single(g => g != null && g.bForEnemy);
		int hp = p.hp;
		Run("call AdventureScene doTotem");
		Assert.Equal(hp - p.maxHp / 4, p.hp);
		Assert.Contains("Totem", Run("tree AdventureScene/objectLayer"));
		// a human walks to the bribe and takes it
		for (int t = 0; t < 60 && bribe != null; t++) Run("wait 1");
		Assert.True(bribe == null);
	}

	[Fact]
	public void KillingTheKingEndsTheGame()
	{
		EnterShop();
		Team(1, 60, 40);
		SetOff(1, 44, 0.1f);
		// the blow comes as the land opens: its humans (Lv 96+) could strike the player down within a second
		for (int f = 0; f < 300 && (AdventureScene.instance == null || !AdventureScene.instance.getHumans().Any(h => h.dataobj.bBoss)); f++) StandIn.Step();
		AdventureScene adv = AdventureScene.instance;
		MonsterSprite king = adv.getHumans().Single(h => h.dataobj.bBoss);
		Assert.Equal(Monster.Type.King, king.dataobj.type);
		data.increasePickedGems(2);
		// the last blow (a companion's hit)
		king.hurt(king.dataobj.hp, adv.getMonsters()[1]);
		Assert.Contains("The human king has fallen!", Run("wait 2\ntree AdventureScene/storyView"));
		Assert.True(data.isBossKilled(Monster.Type.King));
		Assert.Equal(2, data.getGem());
		Run("call AdventureScene/storyView doNext\ncall AdventureScene/storyView doNext\ncall AdventureScene/storyView doNext\nwait 2");
		Assert.NotNull(StandIn.Roots.SingleOrDefault(r => r.name == "TheEndScene"));
		Assert.False(TempData.instance.bCreditSkippable);
	}

	// Taps the tutorial's speech until it reaches the step (a first tap only completes a typing line); its text.
	string Next(string scene, int step)
	{
		for (int i = 0; i < 20 && GameManager.Instance.getCurrScene().tutorial.state < step; i++)
			Run("call " + scene + "/tutorial doShowNextTutorial\nwait 2");
		return Run("tree " + scene + "/tutorial");
	}

	[Fact]
	public void MapAndAdventureTutorial()
	{
		// past the basic tutorial, short of materials, one customer hired, no gold
		data.tutorialState = 67;
		data.setStoryTriggered(StoryView.Index.Begin);
		data.addCustomer(data.getTavernMonsters()[0]);
		Run("call MainScene doPlay\nwait 3");
		Assert.Contains("Tap here to open the map.", Next("GameScene", 102));
		Next("GameScene", 103);
		Assert.Contains("This is the map.", Run("call GameScene doMap\nwait 3") + Next("MapScene", 104));
		Run("call MapScene doBack\nwait 1");
		Assert.True(MapScene.instance != null);		// the tutorial holds the player on the map
		Next("MapScene", 105);
		Run("click \"MapScene/map/land 1\"\nwait 2");
		Next("MapScene", 107);
		Run("call MapScene/landInfoDlg doPickCompanions\nwait 2");
		Next("MapScene", 111);
		Run("call \"MapScene/companionListDlg/displayPanel/Companion Block 0\" doSelectBlock\nwait 2");
		Next("MapScene", 113);
		Run("call MapScene/companionListDlg doOkay\nwait 2");
		Next("MapScene", 115);
		Assert.Equal(115, data.tutorialState);
		// in the tutorial the adventure starts even without the gold
		Assert.Contains("Not enough gold!", Run("call MapScene/landInfoDlg doAdventure\nwait 0.5\ntree MapScene/alertDlg"));
		Run("wait 4");
		AdventureScene adv = AdventureScene.instance;
		Assert.True(adv != null && adv.bTutorialEnabled && !adv.btnCommand.activeSelf);
		Next("AdventureScene", 157);
		// an order by dragging a companion, then the command, bribe and totem buttons
		MonsterSprite comp = adv.getMonsters()[1];
		// (pressed on a part of its body no other creature covers: a monster takes presses above its feet;
		// again if a blow it was already swinging at a human cut the walk short)
		GameObject finger = new GameObject("finger");
		for (int i = 0; i < 10 && adv.tutorial.state < 158; i++)
		{
			Vector2 press = new[] { 0f, -0.4f, 0.4f }.SelectMany(dx => new[] { 0.5f, 1.3f }, (dx, dy) => comp.getFootPos() + new Vector2(dx, dy))
				.FirstOrDefault(p => !adv.getMonsters().Concat(adv.getHumans()).Any(m => m != comp && m.getResponsibleArea().Contains(p)), Vector2.zero);
			finger.transform.position = press == Vector2.zero ? comp.getFootPos() + new Vector2(0f, 0.5f) : press;
			StandIn.Drag(finger, comp.getFootPos() + new Vector2(1.5f, 0.5f));
			Run("wait 2");
		}
		Assert.True(adv.btnCommand.activeSelf);
		Next("AdventureScene", 159);
		Run("call AdventureScene doCommand\nwait 2");
		Next("AdventureScene", 162);
		Run("call AdventureScene doBribe\nwait 2");
		Next("AdventureScene", 165);
		Run("call AdventureScene doTotem\nwait 2");
		Next("AdventureScene", 169);
		Assert.True(Tutorial.isFinishedAll());
		Assert.False(adv.isPaused());
		Assert.True(adv.btnPause.activeSelf);
	}
}
