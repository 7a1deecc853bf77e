/*
 * Runs the market scene. Awake tiles the dirt background, hides the four dialogs, sends IAP
 * callbacks to the gem dialog and connects each shop's click area to a handler. Start spawns the
 * player, places a boss monster in three shops, fills the material crates and seeds an opening
 * crowd of passing monsters. Update calls tick about once per second, and tick may add monsters
 * with odds that grow with the number of unlocked monster types. Every spawned sprite is kept in
 * the monsters list so that pause, resume and lookups can reach it, and the sprite's onRemoveCB
 * takes it out of that list and destroys it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MarketScene : MyScene
{
	/// <summary>
	/// Base spawn chance in percent; tick raises it by up to this same amount as more monster types
	/// unlock.
	/// </summary>
	private const int GENERATE_MONSTER_CHANCE_MIN = 35;
	private const int GENERATE_MONSTER_CHANCE_MAX = 70;
	/// <summary>
	/// Divisor that turns a random roll into a monster count in tick; a larger value makes
	/// multi-monster spawns rarer.
	/// </summary>
	private const int GENERATE_MULTIPLE_MONSTER_CHANCE = 45;

	/// <summary>
	/// Set by the first MarketScene to wake; a later duplicate destroys its own GameObject.
	/// </summary>
	public static MarketScene Instance = null;

	public GameObject background;
	public GameObject wallPanel;

	public GameObject gemShop;
	public GameObject materialShop;
	public GameObject pawnshop;
	public GameObject tavern;
	public GameObject invitedArea;
	public GameObject passAreaBottom;
	public GameObject passAreaTop;

	public GameObject leftSpawnArea;
	public GameObject leftSpawnArea2;
	public GameObject rightSpawnArea;
	public GameObject rightSpawnArea2;

	public GameObject btnBack;
	public GameObject[] materialCrates;

	public IAPDialog iapDlg;
	public ExchangeMaterialDialog exMatDlg;
	public ExchangeGoldDialog exGoldDlg;
	public TavernDialog tavernDlg;

	private List<MonsterSprite> monsters = new List<MonsterSprite>();
	private float timeElapsed = 0;
	private IAPManager iapManager;
	private int tickCount;

	protected override void Awake()
	{
		base.Awake();

		// Make sure we are the only market scene around
		if (Instance == null)
		{
			Instance = this;
		}
		else if (Instance != this)
		{
			// Destroy ourself
			Destroy(this.gameObject);
		}

		showPlayerInfo(true);

		// Lays a grid of 10 columns by 18 rows of dirt tiles spaced 0.6 units apart, from (-2.8,
		// -5.25) up to column 9 at x = 2.6 and row 17 at y = 4.95.
		for (int j = 0; j < 10; j++)
		{
			for (int i = 0; i < 18; i++)
			{
				// prepare spirit objects
				GameObject p = Resources.Load("Prefabs/Dirt64", typeof(GameObject)) as GameObject;
				if (p != null)
				{
					GameObject go = Instantiate(p, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
					go.name = "Dirt";
					go.transform.SetParent(background.transform);
					float x = -2.8f + j * 0.6f;
					float y = -5.25f + i * 0.6f;
					Vector3 pos = new Vector2(x, y);
					go.transform.position = pos;
				}
			}
		}

		iapDlg.gameObject.SetActive(false);
		exMatDlg.gameObject.SetActive(false);
		exGoldDlg.gameObject.SetActive(false);
		tavernDlg.gameObject.SetActive(false);

		// Product-init and purchase results from the IAP manager are delivered straight to the gem
		// shop dialog.
		iapManager = IAPManager.getInstnace();
		iapManager.initCB = iapDlg.didInitProducts;
		iapManager.purchaseCB = iapDlg.didPurchaseProduct;

		// Each shop has an "area" child whose MyObject click callback opens that shop; the
		// pawnshop's handler is onClickBank, which opens the gold exchange dialog.
		MyObject obj = gemShop.transform.Find("area").GetComponent<MyObject>();
		obj.onClickCB = onClickGemShop;

		obj = materialShop.transform.Find("area").GetComponent<MyObject>();
		obj.onClickCB = onClickMaterialShop;

		obj = pawnshop.transform.Find("area").GetComponent<MyObject>();
		obj.onClickCB = onClickBank;

		obj = tavern.transform.Find("area").GetComponent<MyObject>();
		obj.onClickCB = onClickTavern;


		// Dialog init
		setupDialog(this.iapDlg);
		setupDialog(this.exMatDlg);
		setupDialog(this.exGoldDlg);
		setupDialog(this.tavernDlg);

		// Close up the area
		Utils.setOpacity(btnBack.gameObject, 0);
	}

	protected override void Start()
	{
		base.Start();

		playerInfoPanel.gameObject.SetActive(true);
		initWalls();

		// Player setup
		Vector2 playerPos1 = rightSpawnArea.transform.position;
		// The player enters at the right spawn area and then walks 1.5 units left into the market.
		createPlayer(playerPos1);
		assignMonsterWithCallbacks(this.player);
		player.marketScene = this;
		player.dataobj.speed = 2f;
		player.activate();

		Vector2 destPos = playerPos1 + new Vector2(-1.5f, 0);
		player.moveTo(destPos);

		// Init shops with boss
		initBoss(gemShop);
		initBoss(materialShop);
		initBoss(pawnshop);

		// Always make sure that we have 6 Material products at hand
		GameData.instance.updateMaterialProducts();
		// Must run after initBoss(materialShop), because it reads the material shop boss's sorting
		// order through getShopBoss and would get no boss before that.
		showMaterialCrates();


		// bExisted is true, so these monsters appear in the top or bottom pass areas instead of at
		// the edges, which fills the market from the start.
		int startMonsterCount = Utils.randomIntWithin(5, 10);
		for (int i = 0; i < startMonsterCount; i++)
		{
			generateMonster(null, true);
		}

		SoundManager.playBGM("BGM_game");

		// Tutorial
		if (!Tutorial.isFinishedBasic())
		{
			displayTutorialMode();
		}
	}

	protected override void detectKeyCode()
	{
		base.detectKeyCode();
	}

	/// <summary>
	/// Starts the tutorial at step 50; while bTutorialEnabled is set, the gem, material and bank
	/// clicks are refused, and leaving is allowed only at the step checked in doBack.
	/// </summary>
	public void displayTutorialMode()
	{
		this.bTutorialEnabled = true;
		testingPanel.gameObject.SetActive(false);

		tutorial.start(50);
	}

	private void initWalls()
	{
		foreach (Transform child in wallPanel.transform)
		{
			Utils.setOpacity(child.gameObject, 0);
		}
	}

	/// <summary>
	/// Each crate is drawn above the material shop boss: crate at boss+10, paper at +11, material
	/// at +12. Crates beyond the number of products stay visible but lose their paper and material.
	/// </summary>
	public void showMaterialCrates()
	{
		List<MaterialProduct> materialProducts = GameData.instance.getMaterialProducts();
		int max = materialCrates.Length;
		for (int i = 0; i < max; i++)
		{
			MonsterSprite ms = getShopBoss(materialShop);
			int sortingOrder = ms.getSortingOrder();

			GameObject crate = materialCrates[i];
			GameObject paper = crate.transform.Find("paper").gameObject;
			GameObject materialObj = crate.transform.Find("material").gameObject;
			Utils.setSortingOrder(crate, sortingOrder + 10);
			Utils.setSortingOrder(paper, sortingOrder + 11);
			Utils.setSortingOrder(materialObj, sortingOrder + 12);
			if (i < materialProducts.Count)
			{
				MaterialProduct prod = materialProducts[i];
				ItemMaterial.Type materialType = prod.type;
				Sprite materialSpr = ItemMaterial.getSpriteByType(materialType);
				Utils.changeSprite(materialObj, materialSpr);
				materialObj.SetActive(true);
				paper.SetActive(true);
			}
			else
			{
				materialObj.SetActive(false);
				paper.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Picks the boss type and local offset by comparing shopObj against the three shop fields; any
	/// other shop leaves monster null and only logs a warning. The "Boss" name set below is what
	/// getShopBoss later searches for.
	/// </summary>
	private void initBoss(GameObject shopObj)
	{
		if (shopObj != null)
		{
			Monster monster = null;
			Vector2 localPos = Vector2.zero;
			if (shopObj == gemShop)
			{
				monster = Monster.getInstance(Monster.Type.Lich, 1, true);
				monster.style = 1;
				localPos = new Vector2(.016f, -1.1f);
			}
			else if (shopObj == materialShop)
			{
				monster = Monster.getInstance(Monster.Type.Night_Hag, 1, true);
				monster.style = 1;
				localPos = new Vector2(.011f, -1.1f);
			}
			else if (shopObj == pawnshop)
			{
				monster = Monster.getInstance(Monster.Type.Gnoll, 1, true);
				monster.style = 1;
				localPos = new Vector2(.006f, -.845f);
			}

			if (monster != null)
			{
				GameObject p = Resources.Load("Prefabs/Monster", typeof(GameObject)) as GameObject;
				if (p != null)
				{
					GameObject go = Instantiate(p, Vector3.zero, Quaternion.identity) as GameObject;
					go.name = "Boss";
					go.transform.SetParent(shopObj.transform);
					MonsterSprite ms = go.GetComponent<MonsterSprite>();
					ms.initWithData(monster);

					// Destroy the collider to let player touch monster in crowd.
					BoxCollider2D col = go.GetComponent<BoxCollider2D>();
					if (col != null)
					{
						Destroy(col);
					}
					PolyNavAgent agent = go.GetComponent<PolyNavAgent>();
					if (agent != null)
					{
						Destroy(agent);
					}

					ms.transform.localPosition = localPos;
					// The shop's "front" child is drawn 5 orders above the boss so it overlaps the
					// boss sprite.
					int sortingOrder = ms.initSortingOrder(0);
					Transform front = shopObj.transform.Find("front");
					if (front != null)
					{
						Utils.setSortingOrder(front, sortingOrder + 5);
					}

					ms.idle();
				}
			}
			else
			{
				Utils.logWarning("cannot find boss object!");
			}
		}
		else
		{
			Utils.logWarning("shopArea is null!");
		}
	}

	protected override void Update()
	{
		base.Update();

		// While paused, timeElapsed stops growing, so no ticks run and none build up.
		if (bPaused)
		{
			return;
		}

		timeElapsed += Time.deltaTime;
		if (timeElapsed > 1)
		{
			// Subtracting 1 instead of resetting keeps the leftover fraction; at most one tick
			// runs per frame even after a long frame.
			timeElapsed -= 1;
			tick();
		}
	}

	/// <summary>
	/// With 8 unlocked types, typeDensity is 0.4 and the spawn chance is 35 + round(35 * 0.4) = 49
	/// percent; with 20 types it reaches 70 percent.
	/// </summary>
	private void tick()
	{
		if (GameData.instance != null)
		{
			List<Monster.Type> monsterTypes = GameData.instance.getUnlockedMonsterTypes();
			int monsterTypeCount = monsterTypes.Count;
			float typeDensity = monsterTypeCount / 20f;

			int genChanceMin = GENERATE_MONSTER_CHANCE_MIN;
			int genChanceMax = GENERATE_MONSTER_CHANCE_MIN + Mathf.RoundToInt(genChanceMin * typeDensity);
			if (Utils.chance(genChanceMax))
			{
				// Use GENERATE_MULTIPLE_MONSTER_CHANCE instead of 50% to generate only one monster per 2 tick.
				// The more chance value, the less chance to generate multiple monsters
				int chanceRandom = Utils.randomInt(100);
				// Integer division maps the roll to a count: below 45 gives 1, 45 to 89 gives 2,
				// and 90 or more gives 3.
				int monsterCount = chanceRandom / GENERATE_MULTIPLE_MONSTER_CHANCE + 1;
				for (int i = 0; i < monsterCount; i++)
				{
					generateMonster();
				}
			}
		}

		tickCount++;
	}

	protected override void dialogDidHide(MyDialog dlg)
	{
		base.dialogDidHide(dlg);

		// Whatever dialog closed, the player is made active again.
		player.activate();
	}

	/// <summary>
	/// When data is null, new monster data is made with a shop speed and direction. The sprite is
	/// registered in monsters, placed at a random point in a spawn area, activated and sent across
	/// by monsterPassBy. Returns null if the data or the prefab is missing.
	/// </summary>
	public MonsterSprite generateMonster(Monster data = null, bool bExisted = false)
	{
		if (data == null)
		{
			data = GameManager.createNewMonsterData(3);
			if (data != null)
			{
				data.decideSpeedInShop();
				data.decideDirection();
			}
		}

		if (data != null)
		{
			GameObject p = Resources.Load("Prefabs/monster", typeof(GameObject)) as GameObject;
			if (p != null)
			{
				GameObject go = Instantiate(p, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
				go.transform.SetParent(monsterLayer);
				go.name = data.type.ToString();
				MonsterSprite ms = go.GetComponent<MonsterSprite>();
				ms.initWithData(data);
				assignMonsterWithCallbacks(ms);
				ms.marketScene = this;
				monsters.Add(ms);

				GameObject spawnArea = null;
				if (bExisted)
				{
					spawnArea = Utils.chance(50) ? passAreaTop : passAreaBottom;
				}
				else
				{
					// A right-facing monster starts on the left side and a left-facing one on the
					// right, with an even chance of using the second lane on that side.
					spawnArea = ms.dataobj.bDirectionRight ? leftSpawnArea : rightSpawnArea;
					if (Utils.chance(50))
					{
						spawnArea = ms.dataobj.bDirectionRight ? leftSpawnArea2 : rightSpawnArea2;
					}
				}

				// Bounds are the area's centre plus or minus half its size; a centre x of 0 and a
				// width of 2 gives x between -1 and 1.
				Vector2 size = Utils.getBoundarySize(spawnArea);
				Vector3 pos = spawnArea.transform.position;
				float minY = pos.y - size.y / 2;
				float maxY = pos.y + size.y / 2;
				float minX = pos.x - size.x / 2;
				float maxX = pos.x + size.x / 2;

				Vector2 randomPos = new Vector2(-10, -10);
				randomPos.x = Utils.randomWithin(minX, maxX);
				randomPos.y = Utils.randomWithin(minY, maxY);
				ms.setFootPos(randomPos);
				ms.initSortingOrder();
				ms.activate();

				monsterPassBy(ms);
				return ms;
			}
			else
			{
				Utils.logWarning("cannot get the monster prefab!");
			}
		}
		else
		{
			Utils.logWarning("there is no monste data!");
		}

		return null;
	}

	/// <summary>
	/// Linear search by reference equality on dataobj; returns null for null data or when no sprite
	/// matches.
	/// </summary>
	public MonsterSprite findMonsterSpriteByData(Monster data)
	{
		if (data != null)
		{
			foreach (MonsterSprite ms in monsters)
			{
				if (ms.dataobj == data)
				{
					return ms;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Sends the monster to the side it faces, the side opposite where generateMonster spawned it,
	/// picking one of the two lanes at random.
	/// </summary>
	public void monsterPassBy(MonsterSprite ms)
	{
		GameObject sArea = null;
		if (Utils.chance(50))
		{
			sArea = ms.dataobj.bDirectionRight ? rightSpawnArea2 : leftSpawnArea2;
		}
		else
		{
			sArea = ms.dataobj.bDirectionRight ? rightSpawnArea : leftSpawnArea;
		}

		Vector2 walkPos = Utils.getRandomPosWithin(sArea);
		ms.assignDestinationPosition(walkPos);
	}

	public bool isMonsterOnTheSpawnArea(MonsterSprite m)
	{
		// True when the foot position lies inside any of the four side spawn areas.
		Vector2 pos = m.getFootPos();
		if (Utils.isPosInsideArea(pos, leftSpawnArea) || Utils.isPosInsideArea(pos, rightSpawnArea) ||
			Utils.isPosInsideArea(pos, leftSpawnArea2) || Utils.isPosInsideArea(pos, rightSpawnArea2)
		)
		{
			return true;
		}

		return false;
	}

	private void removeMonster(MonsterSprite m)
	{
		removeMonster(m, false);
	}

	private void removeMonster(MonsterSprite m, bool bSkipChecking)
	{
		// Removing from the list before destroying keeps pause and resume from touching a
		// destroyed sprite.
		monsters.Remove(m);

		Destroy(m.gameObject);
	}

	private void assignMonsterWithCallbacks(MonsterSprite m)
	{
		// The player gets these callbacks too, so a removal it reports would go through
		// removeMonster as well.
		m.getPlayerCB = getPlayer;
		m.onRemoveCB = removeMonster;
	}

	public override bool pause()
	{
		// Stop
		if (base.pause())
		{
			foreach (MonsterSprite ms in monsters)
			{
				ms.stop();
				ms.deactivate();
			}
			player.stop();
			player.deactivate();
			bPaused = true;

			return true;
		}

		return false;
	}

	public override bool resume(bool bForce = false)
	{
		// Resume
		if (base.resume(bForce))
		{
			foreach (MonsterSprite ms in monsters)
			{
				ms.activate();
			}
			player.activate();
			bPaused = false;

			return true;
		}

		return false;
	}

	public void increaseMoney(int money)
	{
		GameData.instance.playerData.increaseMoney(money);
		playerInfoPanel.showPlayerMoney(true);

		SoundManager.play("cash_register");
	}

	public void decreaseMoney(int money)
	{
		// The panel refresh and sound happen only when playerData reports the deduction succeeded.
		if (GameData.instance.playerData.decreaseMoney(money))
		{
			playerInfoPanel.showPlayerMoney(true);

			SoundManager.play("buy");
		}
	}


	//
	// Event handler
	//

	public override bool isShowingPopupDlg()
	{
		// True if the base scene reports a popup or any of the four market dialogs is visible.
		bool bRet = true;
		if (!base.isShowingPopupDlg())
		{
			bRet = iapDlg.isVisible() || exMatDlg.isVisible() || exGoldDlg.isVisible() || tavernDlg.isVisible();
		}

		return bRet;
	}

	private bool isAbleToClickObject()
	{
		bool bEnabled = true;
		// Taps that land on GUI or come while a popup is open are not passed on to shop areas.
		if (isShowingPopupDlg() || Utils.isClickingGUI())
		{
			bEnabled = false;
		}

		return bEnabled;
	}

	private GameObject findSpotInShop(GameObject shopArea)
	{
		if (shopArea != null)
		{
			// Returns the shop's "spot" child, where the player walks before a dialog opens, or
			// null if it has none.
			Transform tr = shopArea.transform.FindChild("spot");
			if (tr != null)
			{
				return tr.gameObject;
			}
		}
		else
		{
			Utils.logWarning("shopArea is null!");
		}

		return null;
	}

	private void onClickGemShop(MyObject myobj)
	{
		if (bTutorialEnabled)
		{
			showDisableUIMsg();
			return;
		}

		// The gem, material and bank handlers share this order: block during the tutorial, check
		// clickability, walk the player to a random point in the shop spot, then slide in the
		// dialog.
		if (!isAbleToClickObject()) return;

		// Player movement
		GameObject spot = findSpotInShop(gemShop);
		Vector2 destPos = Utils.getRandomPosWithin(spot);
		player.moveTo(destPos);

		// Show Dialog
		iapDlg.show(MyDialog.AnimationMode.Slide, true);
	}

	private void onClickMaterialShop(MyObject myobj)
	{
		if (bTutorialEnabled)
		{
			showDisableUIMsg();
			return;
		}

		if (!isAbleToClickObject()) return;

		// Player movement
		GameObject spot = findSpotInShop(materialShop);
		Vector2 destPos = Utils.getRandomPosWithin(spot);
		player.moveTo(destPos);

		// Show Dialog
		exMatDlg.show(MyDialog.AnimationMode.Slide, true);
	}

	private void onClickBank(MyObject myobj)
	{
		if (bTutorialEnabled)
		{
			showDisableUIMsg();
			return;
		}

		if (!isAbleToClickObject()) return;

		// Player movement
		GameObject spot = findSpotInShop(pawnshop);
		Vector2 destPos = Utils.getRandomPosWithin(spot);
		player.moveTo(destPos);

		// Show Dialog
		exGoldDlg.show(MyDialog.AnimationMode.Slide, true);
	}

	private void onClickTavern(MyObject myobj)
	{
		// The tavern stays usable during the tutorial and moves it on to step 52 after the dialog
		// opens.
		if (!isAbleToClickObject()) return;

		// Player movement
		GameObject spot = findSpotInShop(tavern);
		Vector2 destPos = Utils.getRandomPosWithin(spot);
		player.moveTo(destPos);

		// Show Dialog
		tavernDlg.show(MyDialog.AnimationMode.Slide, true);
		if (bTutorialEnabled)
		{
			showTutorial(52);
		}
	}

	protected override void dialogWillHide(MyDialog dlg)
	{
		base.dialogWillHide(dlg);
	}

	public void doBack()
	{
		if (this.bTutorialEnabled)
		{
			// During the tutorial, leaving is allowed only at step 56, and step 57 is saved before
			// the scene changes.
			if (this.tutorial.state != 56)
			{
				showDisableUIMsg();
				return;
			}

			this.tutorial.save(57);
		}

		// Return back to GameScene
		if (!bLeaving)
		{
			SoundManager.play("beep");
			bLeaving = true;
			GameManager.Instance.changeScene("GameScene");
		}
	}

	public void showInvitedMonster(Monster monster)
	{
		monster.decideDirection();
		// generateMonster places the monster in a pass area and starts it walking; the lines below
		// deactivate it and move it to the invited area instead.
		MonsterSprite monsterSprite = generateMonster(monster, true);
		monsterSprite.gameObject.name = "Invited Monster";
		monsterSprite.deactivate();

		GameObject invArea = invitedArea;
		Vector3 invPos = invArea.transform.position;
		monsterSprite.setFootPos(invPos);
		monsterSprite.initSortingOrder();
		monsterSprite.idle();

		GameObject sign = monsterSprite.showSign();

		monsterSprite.setOpacity(0f);
		monsterSprite.fadeIn(1f);
		if (sign != null)
		{
			Utils.setOpacity(sign, 0);
			Fade.In(sign, 1f);
		}

		// The sprite and its sign fade in over one second, the happy emotion shows at one second,
		// and at two seconds the monster is activated and given a new walk destination.
		Utils.delayProcess(1f, delegate ()
		{
			monsterSprite.showEmotion(MonsterSprite.Emotion.Happy);
		});

		Utils.delayProcess(2f, delegate ()
		{
			monsterSprite.activate();
			monsterPassBy(monsterSprite);
		});
	}

	private MonsterSprite getShopBoss(GameObject shopObj)
	{
		// Finds the "Boss" child created by initBoss, or returns null if that shop has none.
		Transform tr = shopObj.transform.Find("Boss");
		if (tr != null)
		{
			MonsterSprite ms = tr.GetComponent<MonsterSprite>();
			return ms;
		}

		return null;
	}

	//
	// Testing
	//

	public void doTest()
	{
		// Replaces the material products with three new ones, redraws the crates, saves, and shows
		// the saving mask.
		Utils.log(">>> do test 1...");

		GameData.instance.clearMaterialProducts();
		for (int i = 0; i < 3; i++)
		{
			GameData.instance.generateMaterialProduct();
		}
		showMaterialCrates();

		GameData.save();
		GameManager.Instance.getCurrScene().showSavingMask(true);
	}

	public void doTest2()
	{
		Utils.log(">>> do test 2...");

		// Adds 30 gems and refreshes the gem display.
		GameData.instance.increaseGem(30);
		playerInfoPanel.showPlayerGem(true);
	}

	public void doTest3()
	{
		Utils.log(">>> do test 3...");
	}

	protected override void testing()
	{
		base.testing();

		// Regenerates three material products, shows an invited monster of type Unknown, and
		// refreshes the tavern if its dialog is active.
		GameData.instance.clearMaterialProducts();
		for (int i = 0; i < 3; i++)
		{
			GameData.instance.generateMaterialProduct();
		}
		showMaterialCrates();

		showInvitedMonster(Monster.getInstance(Monster.Type.Unknown, 1, true));

		// force tavern refresh
		if (tavernDlg.isActiveAndEnabled)
		{
			tavernDlg.confirmedRefreshOk();
		}
	}
}
