/*
 * Runs the shop scene. Awake and Start build its objects from GameData and TempData; after that, a
 * one-second tick counts down promotions and spawns customer monsters, and the rest of the class
 * drives the dialogs and sprites for equipment, items, materials and monsters. The monsters and
 * equipments lists hold the live sprites. The grids list holds the 12 × 17 placement grid that
 * edit mode shows; equipment dropped there is either parked in the stash panel or snapped onto
 * grid cells. Crafting, enchanting, repairing and upgrading each end in a callback here that moves
 * money from a monster to the player, consumes materials and awards experience. Many entry points
 * first check bTutorialEnabled and the tutorial state, while pause, resume, exitRoutine and
 * saveMonsterPosition keep the sprites' running state and saved positions in step with the app's
 * lifecycle.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System.Linq;
using DG.Tweening;

/// <summary>
/// MonoBehaviour-style scene controller built on MyScene; other objects reach it through the static
/// instance set in Awake.
/// </summary>
public class GameScene : MyScene {
	private const string THIEF_TUTORIAL_KEY = "THIEF_TUTORIAL";
	public  const float BOUNDARY_X = 2.4f;
	/// <summary>
	/// Base spawn chance for tick; the customer-count bonus and the promotion bonus are added on
	/// top of this value.
	/// </summary>
	private const int GENERATE_MONSTER_CHANCE_MIN = 15;
	private const int GENERATE_MONSTER_CHANCE_MAX = 35;
	/// <summary>
	/// Passed to Utils.chance in generateMonster to decide between a new wild monster and an
	/// existing customer; it is also the per-level price factor for a promotion and the material
	/// amount in doTest.
	/// </summary>
	private const int GENERATE_WILD_MONSTER_CHANCE = 30;
	/// <summary>
	/// Number of generateMonster calls made in one promotion wave; tick runs one wave every third
	/// second while waves remain.
	/// </summary>
	private const int PORMOTION_BRING_MONSTER_COUNT = 5;
	private const bool TESTING_SHOW_GRID = false;

	public GameObject toolbar;
	public GameObject btnBack;
	public GameObject btnPause;
	public GameObject btnArena;
	public GameObject btnSkill;
	public GameObject btnAnalytics;
	public GameObject btnCustomer;
	public GameObject btnMaterial;
	public GameObject btnEquipment;
	public GameObject btnArrange;
	public GameObject editModePanel;
	public GameObject btnArrangeDone;
	public GameObject stashAreaTitle;
	public GameObject gridAreaTitle;

	public GameObject backgroundImg;
	public GameObject wallPanel;
	public GameObject depository;
	public ItemMakerSprite weaponMaker;
	public ItemMakerSprite armorMaker;
	public ItemMakerSprite potionMaker;
	public GameObject[] cabients;
	public GameObject crystalBall;
	public GameObject prizeCup;
	public GameObject handbook;

	public GameObject gridArea;
	public GameObject stashArea;
	public GameObject doorOutsideArea;
	public GameObject leftSpawnArea;
	public GameObject rightSpawnArea;

	public GameObject craftingItemPanel;
	public GameObject finishedItemPanel;
	public GameObject reviewBoard;
	public GameObject storeSign;
	public GameObject adBoard;
	public GameObject onSalePaper;
	public GameObject switcher;
	public GameObject leftDoor;
	public GameObject rightDoor;
	public GameObject lblReviewScore;
	public GameObject[] garbageAreas;
	public GameObject[] frontWalls;

	public GameObject btnMapArea;
	public GameObject btnMarketArea;
	public GameObject btnEvent;

	public EventView eventView;
	public ItemMakerDialog itemMakerDlg;
	public UpgradeItemMakerDialog upgradeMakerDlg;
	public ItemListDialog itemListDlg;
	public MaterialListDialog materialListDlg;
	public MaterialInfoDialog materialInfoDlg;
	public MonsterListDialog monsterListDlg;
	public MonsterHandbookDialog monsterHandbookDlg;
	public ReviewListDialog reviewListDlg;
	public EnchantItemDialog enchantItemDlg;
	public AchievementDialog achievementDlg;
	public DailyRewardDialog dailyRewardDlg;
	public EquipmentListDialog eqListDlg;
	public SkillTreeDialog skillTreeDlg;
	public AnalyticsDialog analyticsDlg;
	public EventInfoDialog eventInfoDlg;

	public ItemPrototypeDialog itemPrototypeDlg;
	public EquipmentInfoDialog eqInfoDlg;
	public TransformDialog transformDlg;

  	/// <summary>
  	/// Sprites of the customer monsters currently in the scene. generateMonster adds to it, and
  	/// kickMonster and removeMonster take from it. pause, resume, the save routine and every
  	/// monster lookup walk this list.
  	/// </summary>
  	private List<MonsterSprite> monsters = new List<MonsterSprite>();
  	/// <summary>
  	/// Sprites of the equipment placed in the shop, that is, not stashed. Rack lookups, edit-mode
  	/// dragging and pause/resume iterate over it.
  	/// </summary>
  	private List<EquipmentSprite> equipments = new List<EquipmentSprite>();
  	/// <summary>
  	/// Sprites created only to show stashed equipment inside the stash panel while in edit mode;
  	/// showStashEquipments destroys and rebuilds them on every refresh.
  	/// </summary>
  	private List<EquipmentSprite> stashEquipments = new List<EquipmentSprite>();
  	private List<GarbageSprite> garbages = new List<GarbageSprite>();
  	/// <summary>
  	/// The three lists below track the sprites of dropped items, gold and materials lying in the
  	/// garbage areas, so that each show routine can destroy the old sprites before re-creating them
  	/// from GameData.
  	/// </summary>
  	private List<CollectableItem> collectableItems = new List<CollectableItem>();
  	private List<Gold> lostGolds = new List<Gold>();
  	private List<ItemMaterial> lostMaterials = new List<ItemMaterial>();

  	/// <summary>
  	/// All 204 placement cells created by initGrids, in row-major order starting at row 0, the
  	/// bottom row. Several lookups depend on this order to return the lowest, leftmost cell first.
  	/// </summary>
  	private List<Grid> grids = new List<Grid>();
  	/// <summary>
  	/// Cells marked bError by checkGrids because another equipment already occupies them;
  	/// clearErrorGrids resets exactly these cells.
  	/// </summary>
  	private List<Grid> errorGrids = new List<Grid>();
	/// <summary>
	/// Crafting progress panels, one per equipment guid kept in the panel's custStr. The panels are
	/// looked up, updated and destroyed by that string.
	/// </summary>
	private List<GameObject> craftingItemPanelList = new List<GameObject>();
  	private bool bEditMode;
	/// <summary>
	/// Accumulates frame time while unpaused; each time it passes one second, tick runs once and
	/// the excess is carried over.
	/// </summary>
	private float timeElapsed;
	/// <summary>
	/// Counts ticks since Start; tick uses it modulo 3 to space promotion waves.
	/// </summary>
	private int tickCount;
	private List<MonsterSprite> testingMonsterList = new List<MonsterSprite>();

	/// <summary>
	/// Set by code outside this listing; didChooseItem and didChooseMaterial use its equipment type
	/// to decide where a picked item or material goes.
	/// </summary>
	[HideInInspector] public EquipmentSprite selectedEQ; //the clicked by player
	[HideInInspector] public MonsterSprite selectedMonster;
	/// <summary>
	/// When set, didChooseItem hands the picked item to this monster as a recommendation, and
	/// closing the item list in recommend mode clears it and resumes the game.
	/// </summary>
	[HideInInspector] public MonsterSprite waitingRecommendMonster;

	/// <summary>
	/// Set when a long press starts a repeat build, so that the next onClickMaker call returns
	/// early once and clears it instead of opening the maker dialog.
	/// </summary>
	private bool bHasTriggerMaker;
	/// <summary>
	/// True during the 5-second door slide; onClickSwitcher ignores clicks while it is set.
	/// </summary>
	private bool bDoorAnimating;

	/// <summary>
	/// Static handle to the active scene; kickMonster also reaches the sprite list through it.
	/// </summary>
	public static GameScene instance = null;

	protected override void Awake() {
		base.Awake();
		// First instance wins; any later GameScene destroys its own game object. The rest of Awake
		// still runs on that object in the same frame.
		if (instance == null) {
			instance = this;
		}
		else if (instance != this) {
			Destroy(gameObject);
		}
		showPlayerInfo(true);
		GameData.instance.checkAchievements();
		int maxSortingOrder = 0;
		// These objects start fully transparent; the grid area and the walls are also kept hidden
		// until something shows them.
		Utils.setOpacity(btnMapArea.gameObject, 0);
		Utils.setOpacity(btnMarketArea.gameObject, 0);
		Utils.setOpacity(gridArea, 0);

		btnEvent.SetActive(false);
		eventView.gameObject.SetActive(false);
		gridArea.SetActive(false);
		stashArea.SetActive(false);
		editModePanel.SetActive(false);
		doorOutsideArea.SetActive(false);
		leftSpawnArea.SetActive(false);
		rightSpawnArea.SetActive(false);
		craftingItemPanel.SetActive(false);
		finishedItemPanel.SetActive(false);
		// The sale paper is visible only while GameData reports a promotion; tick refreshes this
		// every second.
		onSalePaper.SetActive(GameData.instance.isInPromotion());
		foreach(GameObject go in garbageAreas) {
			go.SetActive(false);
		}
		foreach(Transform wall in wallPanel.transform) {
			Utils.setOpacity(wall.gameObject, 0);
		}
		// The template crafting panel's mask starts with zero height.
		// updateCraftingItemPanelWithPercent later sets the mask height of each copy to the
		// progress value, so the item sprite is revealed gradually.
		SpriteMask sm = craftingItemPanel.GetComponent<SpriteMask>();
		sm.size = new Vector2(1.0f, 0f);

		initSortingOrder(weaponMaker.gameObject);
		initSortingOrder(armorMaker.gameObject);
		initSortingOrder(potionMaker.gameObject);
		// Each cabinet's sorting order is initialised with offset -10, and maxSortingOrder ends as
		// the value returned for the last cabinet. The counter-top objects below are then drawn
		// one above that value.
		for(int i = 0; i < cabients.Length; i++) {
			maxSortingOrder = initSortingOrder(cabients[i], -10);
		}
		Utils.setSortingOrder(crystalBall, maxSortingOrder + 1);
		Utils.setSortingOrder(prizeCup, maxSortingOrder + 1);
		Utils.setSortingOrder(handbook, maxSortingOrder + 1);
		Utils.setSortingOrder(depository, maxSortingOrder + 1);
		Utils.setSortingOrder(switcher, maxSortingOrder + 1);
		// For each front wall the children draw one above the wall and both doors one below it, so
		// the doors slide behind the wall. With several walls, the last wall's value decides the
		// door order.
		foreach(GameObject panel in frontWalls) {
			maxSortingOrder = panel.GetComponent<MyObject>().initSortingOrder();
			foreach(Transform child in panel.transform) {
				Utils.setSortingOrder(child, maxSortingOrder + 1);
			}
			Utils.setSortingOrder(leftDoor, maxSortingOrder - 1);
			Utils.setSortingOrder(rightDoor, maxSortingOrder - 1);
		}
		maxSortingOrder = Utils.getSortingOrder(reviewBoard);
		foreach(Transform child in reviewBoard.transform) {
			Utils.setSortingOrder(child.gameObject, maxSortingOrder + 1);
		}
		maxSortingOrder = Utils.getSortingOrder(adBoard);
		Utils.setSortingOrder(onSalePaper, maxSortingOrder + 1);
		// The toolbar becomes the first sibling, so its parent draws it before every other UI
		// child.
		toolbar.transform.SetSiblingIndex(0);
		// Inserting enchantItemDlg at itemInfoDlg's current sibling index shifts itemInfoDlg up by
		// one, so the item info dialog draws above the enchant dialog.
		int index = itemInfoDlg.transform.GetSiblingIndex();
		enchantItemDlg.transform.SetSiblingIndex(index);
		// initMaker only wires click and long-press callbacks; each maker's data object is
		// assigned right after, before any display update reads its level.
		initMaker(weaponMaker);
		weaponMaker.dataobj = GameData.instance.weaponMaker;
		initMaker(armorMaker);
		armorMaker.dataobj = GameData.instance.armorMaker;
		initMaker(potionMaker);
		potionMaker.dataobj = GameData.instance.potionMaker;
		// Each counter-top object gets a click handler that goes through onClickObjectRoutine,
		// plus the empty onTouchObject for mouse-down.
		MyObject myobj = null;
		myobj = depository.GetComponent<MyObject>();
		myobj.onClickCB = onClickDepository;
		myobj.onMouseDownCB = onTouchObject;
		myobj = crystalBall.GetComponent<MyObject>();
		myobj.onClickCB = onClickCrystallBall;
		myobj.onMouseDownCB = onTouchObject;
		myobj = prizeCup.GetComponent<MyObject>();
		myobj.onClickCB = onClickPrizeCup;
		myobj.onMouseDownCB = onTouchObject;
		updatePrizeCupDisplay();
		myobj = handbook.GetComponent<MyObject>();
		myobj.onClickCB = onClickHandbook;
		myobj.onMouseDownCB = onTouchObject;
		myobj = adBoard.GetComponent<MyObject>();
		myobj.onClickCB = onClickAdPanel;
		myobj.onMouseDownCB = onTouchObject;
		myobj = storeSign.GetComponent<MyObject>();
		myobj.onClickCB = onClickSign;
		myobj.onMouseDownCB = onTouchObject;
		myobj = switcher.GetComponent<MyObject>();
		myobj.onClickCB = onClickSwitcher;
		myobj.onMouseDownCB = onTouchObject;
		// Doors snap to the open or closed position saved in TempData without animation, and their
		// navigation obstacles are set to match.
		updateDoorPos(false);
	}

	protected override void Start() {
		base.Start();
		playerInfoPanel.gameObject.SetActive(true);
		timeElapsed = 0;
		tickCount = 0;
		// Grid cells must exist before equipment can be placed or checked in edit mode, so they
		// are built first.
		initGrids(this.gridArea);
		createPlayer(Vector2.zero);
		// Callbacks are wired before activate so the player's click and remove hooks are in place
		// when it starts running.
		assignMonsterWithCallbacks(player);
		player.gameScene = this;
		player.loadPositionInShop();
		player.activate();
		player.idle();
		// Re-creates the monsters saved as present on the last exit and gives every customer its
		// money and potion-decay update.
		initMonsters();
		updateWeaponMakerDisplay();
		updateArmorMakerDisplay();
		updatePotionMakerDisplay();
		updateDepositoryDisplay();
		showReviewScores();
		showEquipments();
		showGarbages();
		showLostItems();
		showLostGolds();
		showLostMaterials();
		updateToolbar();
		SoundManager.playBGM("BGM_game");
        // A fresh player gets the paused, masked basic tutorial. A player who has only the
        // advanced tutorial left has the map button hidden, and that tutorial restarts at step 100
        // whenever any material is short.
        if(!Tutorial.isFinishedBasic()) {
            pause();
            showMask();
            displayTutorialMode();
        }
        else if(!Tutorial.isFinishedAdvance()) {
            btnMapArea.SetActive(false);
            if(!isMaterialsEnough()) {
                tutorial.start(100);
            }
        }
        initRoutine();
        // The final story plays once, after the final boss is killed and before that story has
        // been marked as triggered.
        if(GameData.instance.isFinalBossKilled() && !GameData.instance.isStoryTriggered(StoryView.Index.Final)) {
        	showStory(StoryView.Index.Final, false);
        }
	}

	/// <summary>
	/// Shows a static ad only if more than 3600 seconds (one hour) have passed since the last one,
	/// or if the elapsed value is below -200000000. The timestamp is reset after showing and the
	/// method returns whether an ad was shown.
	/// </summary>
	private bool attemptShowAD() {
		int elapsedTime = TempData.instance.getElapsedSecondsFromLastShowADTime();
		log("[attemptShowAD] elapsedTime: " + elapsedTime);
		if(elapsedTime > 1 * 60 * 60 || elapsedTime < -200000000) {
			Singleton<ADManager>.Instance.showStaticAD(1.0f);
			TempData.instance.resetLastShowADTime();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Runs on start and on returning from app pause, but does nothing until every tutorial is
	/// finished. After that it caches ads, offers the daily reward, shows any pending event and, in
	/// the non-full version, may show an ad.
	/// </summary>
	private void initRoutine() {
        GameData.instance.checkLastLoginTime();
        if(Tutorial.isFinishedAll()) {
			Singleton<ADManager>.Instance.cacheStaticAD();
            Singleton<ADManager>.Instance.cacheVideoAD();
            if(GameData.instance.checkDailyReward()) {
                dailyRewardDlg.show();
            }
            GameEvent ev = GameData.instance.checkEvent(false);
            showEvent(ev);
            showEventButton();
            if(!GameData.instance.bFullVersion) {
				attemptShowAD();
            }
        }
	}

	/// <summary>
	/// Runs on app pause and on scene exit. It pauses all sprites before saving positions, so the
	/// saved spots are where they stopped, and then halts a running decomposer or transformer.
	/// </summary>
	private void exitRoutine() {
		pause();
		saveMonsterPosition();
		EquipmentSprite es = getDecomposer();
		if(es != null) {
			es.stopOperating();
		}
		es = getTransformer();
		if(es != null) {
			es.stopOperating();
		}
	}

	/// <summary>
	/// Registers every dialog of this scene with the base class. The analytics dialog is then
	/// switched active once.
	/// </summary>
	protected override void initDialogs() {
		base.initDialogs();
        setupDialog(itemMakerDlg);
        setupDialog(upgradeMakerDlg);
        setupDialog(itemListDlg);
        setupDialog(materialListDlg);
        setupDialog(materialInfoDlg);
        setupDialog(monsterListDlg);
        setupDialog(monsterHandbookDlg);
        setupDialog(reviewListDlg);
        setupDialog(enchantItemDlg);
		setupDialog(achievementDlg);
		setupDialog(dailyRewardDlg);
		setupDialog(eqListDlg);
		setupDialog(skillTreeDlg);
		setupDialog(analyticsDlg);
		setupDialog(eventInfoDlg);
		setupDialog(itemPrototypeDlg);
		setupDialog(eqInfoDlg);
		setupDialog(transformDlg);
        analyticsDlg.gameObject.SetActive(true);
	}

	protected override void initText() {
		base.initText();
        string text = string.Empty;
        GameObject gobj = null;
        text = Utils.getString("S_DONE");
        gobj = btnArrangeDone.transform.Find("Text").gameObject;
        Utils.changeText(gobj, text);
        gobj = stashAreaTitle;
        Utils.changeText(gobj, Utils.getString("S_STASH"));
        gobj = gridAreaTitle;
        Utils.changeText(gobj, Utils.getString("S_GRID_AREA_TITLE"));
	}

	/// <summary>
	/// Builds a 12-row by 17-column grid from the prefab, starting at the area's bottom-left
	/// corner. If the prefab fails to load, no cells are created.
	/// </summary>
	public void initGrids(GameObject aGridArea) {
		Vector2 areaPos = aGridArea.transform.position;
		Vector2 areaSize = Utils.getBoundarySize(aGridArea);
		areaPos.x -= areaSize.x / 2;
		areaPos.y -= areaSize.y / 2;
		GameObject prefab = Resources.Load("Prefabs/Grid", typeof(GameObject)) as GameObject;
		if(prefab != null) {
			for(int row = 0; row < 12; row++){
				for(int col = 0; col < 17; col++) {
					GameObject gobj = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
					Vector2 size = Utils.getBoundarySize(gobj);

					gobj.transform.SetParent(aGridArea.transform);
					// Cell centres sit half a cell in from the edge plus one cell per index: with
					// 0.3-wide cells, column 2 is centred 0.15 + 0.6 = 0.75 from the left edge.
					float x = size.x / 2 + size.x * col;
					float y = size.y / 2 + size.y * row;
					gobj.transform.position = areaPos + new Vector2(x, y);
					Grid grid	= gobj.GetComponent<Grid>();
					grid.row	= row;
					grid.col	= col;
					grid.initColor();
					grids.Add(grid);
				}
			}
		}
	}

	/// <summary>
	/// Calls reset on every cell; edit mode calls this before re-marking the cells under each
	/// placed equipment.
	/// </summary>
	public void resetGrids() {
		foreach(Grid grid in grids) {
			grid.reset();
		}
	}

	/// <summary>
	/// Hides every toolbar and navigation button and starts the tutorial at -1, leaving interaction
	/// to the tutorial's indicators.
	/// </summary>
	private void displayTutorialMode() {
		bTutorialEnabled = true;
		testingPanel.gameObject.SetActive(false);
		btnBack.SetActive(false);
		btnMapArea.SetActive(false);
		btnMarketArea.SetActive(false);
		btnPause.SetActive(false);
		btnArena.SetActive(false);
		btnSkill.SetActive(false);
		btnAnalytics.SetActive(false);
		btnCustomer.SetActive(false);
		btnMaterial.SetActive(false);
		btnEquipment.SetActive(false);
		btnArrange.SetActive(false);
		tutorial.start(-1);
	}

	/// <summary>
	/// Brings back the buttons hidden for the tutorial and re-enables the dialogs' GUI. btnMapArea
	/// is left as it is.
	/// </summary>
	public void finishBasicTutorial() {
		bTutorialEnabled = false;
		testingPanel.gameObject.SetActive(false);
		btnBack.SetActive(true);
		btnMarketArea.SetActive(true);
		btnPause.SetActive(true);
		btnArena.SetActive(true);
		btnSkill.SetActive(true);
		btnAnalytics.SetActive(true);
		btnCustomer.SetActive(true);
		btnMaterial.SetActive(true);
		btnEquipment.SetActive(true);
		btnArrange.SetActive(true);
		materialListDlg.enableGUI();
		itemListDlg.enableGUI();
		itemMakerDlg.enableGUI();
		itemInfoDlg.enableGUI();
		monsterInfoDlg.enableGUI();
		eqListDlg.enableGUI();
	}

	/// <summary>
	/// While unpaused, one tick runs whenever the accumulated time passes a second. Subtracting 1.0
	/// instead of zeroing keeps the remainder, so 1.3 s leaves 0.3 s toward the next tick. At most
	/// one tick runs per frame.
	/// </summary>
	protected override void Update () {
		base.Update();
		if(bPaused) {
		}
		else {
			timeElapsed += Time.deltaTime;
			if (timeElapsed > 1.0f) {
				timeElapsed -= 1.0f;
				tick();
			}
		}
		if(Input.GetButtonDown("Fire1")) {
		}
	}

	/// <summary>
	/// Debug keys F6 to F12; each branch returns after its action, so only one runs per frame.
	/// </summary>
	protected override void detectKeyCode() {
		base.detectKeyCode();
		if(Input.GetKeyUp(KeyCode.F6)) { // clear* items
			// F6 empties every presented rack and the stash, then refreshes rack displays.
			List<Rack> racks = GameData.instance.getPresentedRacks(Equipment.Type.Unknown, false);
			foreach(Rack r in racks) {
				r.clearItems();
			}
			GameData.instance.clearStashItems();
			showItems();
			return;
		}
		else if(Input.GetKeyUp(KeyCode.F7)) { // remove all* NPCs
			// F7 clears the customer list in GameData and destroys every monster sprite, stopping
			// its coroutines first.
			GameData.instance.clearCustomers();
			foreach(MonsterSprite ms in monsters) {
				ms.StopAllCoroutines();
				Destroy(ms.gameObject);
			}
			monsters.Clear();
			monsterListDlg.bUpdateDisplay = true;
			return;
		}
		else if(Input.GetKeyUp(KeyCode.F8)) {
			// F8 asks GameData for an event with true as the argument and shows whatever comes
			// back.
			GameEvent ev = GameData.instance.checkEvent(true);
			showEvent(ev);
			return;
		}
		else if(Input.GetKeyUp(KeyCode.F9)) {
			finishBasicTutorial();
            tutorial.finish();
            btnMapArea.SetActive(true);
			return;
		}
		else if(Input.GetKeyUp(KeyCode.F10)) { // check daily reward
			if(GameData.instance.checkDailyReward()) {
				dailyRewardDlg.show();
			}
			return;
		}
		else if(Input.GetKeyUp(KeyCode.F11)) { // decrease player level
			// F11 sets the player to level 1 with zero skill points and clears materials and
			// reviews.
			player.dataobj.assignLevel(1, true);
			GameData.instance.setSkillPoints(0);
			showPlayerInfo(true);
			GameData.instance.clearMaterials();
			GameData.instance.clearReviews();
			showReviewScores();
			return;
		}
		else if(Input.GetKeyUp(KeyCode.F12)) { // learn all prototypes
			// F12 unlocks all creature types and learns weapon and armor types 1 to 8 at levels 1
			// to 10, and potion types 1 to 18 at levels 1 to 5.
			GameData.instance.unlockAllCreatureTypes();
			for(int i = 0; i < 10; i++) {
				for(int j = 0; j < 8; j++) {
					Weapon.Type wtype = (Weapon.Type)(1 + j);
					int level = i + 1;
					GameData.instance.learnWeaponPrototype(wtype, level);
				}
			}
			for(int i = 0; i < 10; i++) {
				for(int j = 0; j < 8; j++) {
					Armor.Type atype = (Armor.Type)(1 + j);
					int level = i + 1;
					GameData.instance.learnArmorPrototype(atype, level);
				}
			}
			for(int i = 0; i < 5; i++) {
				for(int j = 0; j < 18; j++) {
					Potion.Type ptype = (Potion.Type)(1 + j);
					int level = i + 1;
					GameData.instance.learnPotionPrototype(ptype, level);
				}
			}
		}
	}

	/// <summary>
	/// Once-per-second game step: promotion countdown, promotion waves and the random spawn of a
	/// single customer.
	/// </summary>
	private void tick() { // routine per second
		// The countdown runs only while unpaused. Update already calls tick only when unpaused, so
		// this check matters only if tick is called some other way.
		if(!bPaused && GameData.instance.remainPromotionTime > 0) {
			GameData.instance.remainPromotionTime--;
		}
		onSalePaper.SetActive(GameData.instance.isInPromotion());
		// With tickCount % 3 == 2, waves fire on ticks 2, 5, 8 and so on, each bringing 5 monsters
		// and using up one wave.
		if(GameData.instance.remainPromotionMonsterWaves > 0 && tickCount % 3 == 2) {
			for(int i = 0; i < PORMOTION_BRING_MONSTER_COUNT; i++) {
				generateMonster();
			}
			GameData.instance.remainPromotionMonsterWaves--;
		}
		// Random spawning starts only after the pre-basic tutorial. The spawn chance grows with
		// the number of known customers: 15 customers gives rate 0.5 and 15 + round(20 × 0.5) =
		// 25.
		if(GameData.instance != null && Tutorial.isFinishedPreBasic()) {
			int monsterNum = GameData.instance.getCustomers().Count;
			float rate = monsterNum / 30.0f;
			int baseChance = 20;
			int chance = GENERATE_MONSTER_CHANCE_MIN + Mathf.RoundToInt(baseChance * rate);
			// A running promotion adds 20, so 25 becomes 45 in the example above; the Fame skill's
			// effect value is added after that.
			if(GameData.instance.isInPromotion()) {
				chance += 20;
			}
			PlayerSkill.Type skillType = PlayerSkill.Type.Fame;
			PlayerSkill skill = PlayerSkill.getInstance(skillType);
			int effectValue = skill.getEffectValue();
			chance += effectValue;
			if(Utils.chance(chance)) {
				generateMonster();
			}
		}
		else {
			log("not fininsh basic tutorial yet...");
		}
		// Counts every tick, whether or not spawning ran, so the promotion-wave spacing stays
		// regular.
		tickCount++;
	}

	/// <summary>
	/// After a dialog closes this refreshes the displays that dialog could have changed, and
	/// resumes the game for dialogs that paused it.
	/// </summary>
	protected override void dialogDidHide(MyDialog dlg) {
		base.dialogDidHide(dlg);
		if(dlg == achievementDlg) {
			updatePrizeCupDisplay();
		}
		else if(dlg == monsterInfoDlg) {
			selectedMonster = null;
		}
		else if(dlg == skillTreeDlg || dlg == eqListDlg || dlg == monsterListDlg) {
			updateToolbar();
		}
		// The skill tree paused the game in doShowSkillTreeDialog, and the monster equipment
		// dialog pauses it when opened for operating, so both resume here.
		if(dlg == skillTreeDlg || (dlg == monsterEqDlg && monsterEqDlg.isForOperating())) {
			resume();
		}
		// Closing the item list during the tutorial moves it on to step 37.
		if(dlg == itemListDlg && bTutorialEnabled) {
			clearIndicators();
			showTutorial(37);
		}
	}

	/// <summary>
	/// The halo sits one sorting order above the cup and shows only while some achievement has been
	/// reached.
	/// </summary>
	public void updatePrizeCupDisplay() {
		int so = Utils.getSortingOrder(prizeCup);
		GameObject halo = prizeCup.transform.Find("Halo").gameObject;
		Utils.setSortingOrder(halo, so + 1);
		halo.SetActive(GameData.instance.isHaveReachedAchievement());
	}

	/// <summary>
	/// With no data given, this picks one: Utils.chance(30) creates a new wild monster, otherwise a
	/// random customer not already in the shop is chosen. It returns null when nothing qualifies or
	/// when the prefab cannot be loaded.
	/// </summary>
	public MonsterSprite generateMonster(Monster data = null) {
		if(data == null) {
			if(Utils.chance(GENERATE_WILD_MONSTER_CHANCE)) {
				data = GameManager.createNewMonsterData(3);
			}
			else {
				List<Monster> monsters = GameData.instance.getCustomers();
				// The shuffle runs on a copy, so the order of GameData's customer list is left as
				// it is.
				List<Monster> newList = new List<Monster>(monsters);
				if(newList.Count > 0) {
					Utils.shuffle(newList);
					foreach(Monster monster in newList) {
						if(monster.bPresented == false) {
							data = monster;
							break;
						}
					}
				}
			}
			// Speed, thief status and walking direction are decided only for monsters picked here.
			// Data passed in by the caller keeps its own values.
			if(data != null) {
				data.decideSpeedInShop();
				data.decideThiefInShop();
				data.decideDirection();
			}
		}
		if(data != null) {
			GameObject prefab = Resources.Load("Prefabs/Monster", typeof(GameObject)) as GameObject;
			if(prefab != null) {
				GameObject gobj = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
				gobj.transform.SetParent(monsterLayer);
				gobj.name = data.type.ToString();
				MonsterSprite ms = gobj.GetComponent<MonsterSprite>();
				ms.initWithData(data);
				assignMonsterWithCallbacks(ms);
				ms.gameScene = this;
				monsters.Add(ms);
				// bPresented is set after the sprite is created, so the same customer cannot be
				// picked again while it is in the scene.
				data.prepareForInShop();
				data.bPresented = true;
				// A monster heading right spawns in the left area and walks across; one heading
				// left spawns on the right.
				GameObject spawnArea = ms.dataobj.bDirectionRight ? leftSpawnArea : rightSpawnArea;
				Vector2 startPos = Utils.getRandomPosWithin(spawnArea);
				ms.setFootPos(startPos);
				ms.initSortingOrder();
				ms.showSign();
				// Only a thief that is already leaving is turned into a fleeing thief straight
				// away.
				if(ms.dataobj.bThief && ms.dataobj.status == Monster.Status.Leaving) {
					ms.becomeThief();
				}
				ms.onArriveCB = onMonsterArrived;
				ms.activate();
				return ms;
			}
			else {
				Utils.logWarning("cannot get the monster prefab!");
			}
		}
		return null;
	}

	private void onMonsterArrived(MonsterSprite m) {
	}

	/// <summary>
	/// Linear search matching data objects by reference; returns null for null data or when no
	/// sprite matches.
	/// </summary>
	public MonsterSprite findMonsterSpriteByData(Monster data) {
		if(data != null) {
			foreach(MonsterSprite ms in monsters) {
				if(ms.dataobj == data) {
					return ms;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Scans placed equipment for a RackSprite whose data is this rack; stashed racks are not
	/// searched.
	/// </summary>
	public RackSprite findRackSpriteByData(Rack data) {
		if(data != null) {
			foreach(EquipmentSprite equipment in equipments) {
				RackSprite rack = equipment.GetComponent<RackSprite>();
				if(rack != null && rack.getData() == data) {
					return rack;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Marks the monster list as needing a refresh. With bImmediately set, it also shows the
	/// dialog.
	/// </summary>
	public void updateMonsterListDialogDisplay(bool bImmediately = false) {
		monsterListDlg.bUpdateDisplay = true;
		if(bImmediately) {
			monsterListDlg.show(MyDialog.AnimationMode.Slide, true);
		}
	}

	public List<MonsterSprite> getMonsters() {
		return monsters;
	}

	/// <summary>
	/// Returns the first monster that is both flagged as a thief and still has its thief icon, or
	/// null.
	/// </summary>
	public MonsterSprite getThiefMonster() {
		foreach(MonsterSprite monster in monsters) {
			if(monster.dataobj.bThief && monster.isThiefIconExist()) {
				return monster;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns null when the index is past the end of the list.
	/// </summary>
	public MonsterSprite getMonster(int index) {
		if(index < monsters.Count) {
			return monsters[index];
		}
		return null;
	}

	/// <summary>
	/// The sprite leaves the list before kickout, so lookups and pause/resume no longer see it
	/// while it walks away.
	/// </summary>
	public void kickMonster(Monster m) {
		MonsterSprite ms = instance.findMonsterSpriteByData(m);
		if(ms != null) {
			monsters.Remove(ms);
			ms.kickout();
		}
	}

	/// <summary>
	/// Registered as each monster's onRemoveCB. It resets the monster's data, drops the sprite from
	/// the list and destroys it.
	/// </summary>
	private void removeMonster(MonsterSprite ms) {
		ms.dataobj.reset();
		monsters.Remove(ms);
		Destroy(ms.gameObject);
	}

	/// <summary>
	/// Plays 3 seconds of smoke over the depository, then redraws it for its new level with a magic
	/// effect.
	/// </summary>
	public void updateDepositoryDisplayWithAnimation() {
		float duration = 3.0f;
		var anim = playSmokePlumeAnimation(depository.transform.position, 1.0f);
		Utils.setSortingOrder(anim, Utils.getSortingOrder(depository) + 5);
		Utils.delayProcess(duration, delegate() {
			Destroy(anim);
			updateDepositoryDisplay();
			playCastMagicAnimation(depository, 1.0f);
			SoundManager.play("cast_magic_5");
		});
	}

	/// <summary>
	/// Shows depository parts by tool level: level 2 adds Locker, level 3 Bar, level 4 Password and
	/// level 5 Top Panel. All children are first set active, so redrawing after an upgrade also
	/// restores parts.
	/// </summary>
	public void updateDepositoryDisplay() {
		int level = GameData.instance.getToolLevel(BossItem.Type.Depository);
		GameObject depositoryLocker  = depository.transform.Find("Locker").gameObject;
		GameObject depositoryBar 	 = depository.transform.Find("Bar").gameObject;
		GameObject depositoryPassword= depository.transform.Find("Password").gameObject;
		GameObject depositoryBorder  = depository.transform.Find("Top Panel").gameObject;
		int so = Utils.getSortingOrder(depository);
		// Children draw two above the depository and the bar one above, so the bar sits under the
		// other parts.
		foreach(Transform child in depository.transform) {
			Utils.setSortingOrder(child.gameObject, so + 2);
			child.gameObject.SetActive(true);
		}
		Utils.setSortingOrder(depositoryBar, so + 1);
		if(level < 5) {
			depositoryBorder.SetActive(false);
		}
		if(level < 4) {
			depositoryPassword.SetActive(false);
		}
		if(level < 3) {
			depositoryBar.SetActive(false);
		}
		if(level < 2) {
			depositoryLocker.SetActive(false);
		}
	}

	/// <summary>
	/// Sends a maker sprite to the update method for its type; a maker without data is ignored.
	/// </summary>
	private void updateItemMakerDisplay(ItemMakerSprite ims) {
		if(ims.dataobj != null) {
			ItemMaker.Type type = ims.dataobj.type;
			switch(type) {
				case ItemMaker.Type.WeaponMaker:
					updateWeaponMakerDisplay();
					break;
				case ItemMaker.Type.ArmorMaker:
					updateArmorMakerDisplay();
					break;
				case ItemMaker.Type.PotionMaker:
					updatePotionMakerDisplay();
					break;
			}
		}
	}

	/// <summary>
	/// Hides weapon-maker parts the level has not reached: chain below level 2, tube and fan below
	/// 3, chimney below 4, meter below 5. Parts are only hidden here, never shown.
	/// </summary>
	private void updateWeaponMakerDisplay() {
		int level = weaponMaker.dataobj.level;
		GameObject chain   = weaponMaker.transform.Find("chain").gameObject;
		GameObject tube    = weaponMaker.transform.Find("tube").gameObject;
		GameObject fan     = weaponMaker.transform.Find("fan").gameObject;
		GameObject chimney = weaponMaker.transform.Find("chimney").gameObject;
		GameObject meter   = weaponMaker.transform.Find("meter").gameObject;
		int so = Utils.getSortingOrder(weaponMaker);
		Utils.setSortingOrder(chain, so + 2);
		if(level < 5) {
			meter.SetActive(false);
		}
		if(level < 4) {
			chimney.SetActive(false);
		}
		if(level < 3) {
			tube.SetActive(false);
			fan.SetActive(false);
		}
		if(level < 2) {
			chain.SetActive(false);
		}
	}

	/// <summary>
	/// Same pattern for the armor maker: tools 1 below level 2, tools 2 below 3, board below 4,
	/// finished below 5.
	/// </summary>
	private void updateArmorMakerDisplay() {
		int level = armorMaker.dataobj.level;
		GameObject hammerPads = armorMaker.transform.Find("tools 1").gameObject;
		GameObject clothesBar = armorMaker.transform.Find("tools 2").gameObject;
		GameObject measurement= armorMaker.transform.Find("board").gameObject;
		GameObject finished   = armorMaker.transform.Find("finished").gameObject;
		int so = Utils.getSortingOrder(weaponMaker);
		Utils.setSortingOrder(finished, so - 1);
		if(level < 5) {
			finished.SetActive(false);
		}
		if(level < 4) {
			measurement.SetActive(false);
		}
		if(level < 3) {
			clothesBar.SetActive(false);
		}
		if(level < 2) {
			hammerPads.SetActive(false);
		}
	}

	/// <summary>
	/// Potion maker parts: bowl below level 2, cupboard 1 below 3, cupboard 2 below 4, book below
	/// 5. Burner and bowl draw two above the maker.
	/// </summary>
	private void updatePotionMakerDisplay() {
		int level = potionMaker.dataobj.level;
		GameObject burner   = potionMaker.transform.Find("burner").gameObject;
		GameObject cupboard1= potionMaker.transform.Find("cupboard 1").gameObject;
		GameObject cupboard2= potionMaker.transform.Find("cupboard 2").gameObject;
		GameObject bowl     = potionMaker.transform.Find("bowl").gameObject;
		GameObject book     = potionMaker.transform.Find("book").gameObject;
		int so = Utils.getSortingOrder(potionMaker);
		Utils.setSortingOrder(burner, so + 2);
		Utils.setSortingOrder(bowl, so + 2);
		if(level < 5) {
			book.SetActive(false);
		}
		if(level < 4) {
			cupboard2.SetActive(false);
		}
		if(level < 3) {
			cupboard1.SetActive(false);
		}
		if(level < 2) {
			bowl.SetActive(false);
		}
	}

	/// <summary>
	/// Makers get click and long-press handlers only. The long press repeats the last build, and
	/// the click opens the dialog or builds the maker.
	/// </summary>
	private void initMaker(ItemMakerSprite maker) {
		MyObject myobj = maker.GetComponent<MyObject>();
		myobj.onClickCB 	= onClickMaker;
		myobj.onLongPressCB = onLongPressMaker;
	}

	/// <summary>
	/// Click on a monster. While paused, a click either catches the thief during the thief tutorial
	/// or opens monster info. While running, it answers a waiting monster, catches a stealing one,
	/// or sends the player over to talk.
	/// </summary>
	private void onMonsterClicked(MyObject myobj) {
		MonsterSprite m = myobj as MonsterSprite;
		if(m == null) {
			// is not MonsterSprite type...
			return;
		}
		log(">>> click monster: " + m.dataobj.getName());
		// In the thief tutorial the click counts only on a monster that is stealing and still
		// shows its icon; catching it ends the tutorial step and resumes the game.
		if(bPaused) {
			if(tutorial.isThiefTutorial()) {
				if(m.isStealing() && m.isThiefIconExist()) {
					m.catchedStealing();
					clearIndicators();
					hideTargetedMask();
					resume(false);
					tutorial.resetStateAsFinish();
				}
			}
			else {
				selectedMonster = m;
				showMonsterInfo(m.dataobj);
			}
		}
		else if(m.isWaitingResponse() && player.isActionable()) {
			m.onResponse();
		}
		else if(m.isStealing()) {
			m.catchedStealing();
			GameData.instance.increaseTotalCatchedThieves();
			updatePrizeCupDisplay();
		}
		else {
			player.moveToTalk(m);
		}
	}

	public void showMonsterHandbookDlg(Monster m) {
		monsterHandbookDlg.show(m, this);
	}

	public void hideMonsterHandbookDlg() {
		monsterHandbookDlg.hide(MyDialog.AnimationMode.Unknow, true);
	}

	/// <summary>
	/// Gives a monster sprite, including the player, its way to reach the player and its click and
	/// remove handling in this scene.
	/// </summary>
	private void assignMonsterWithCallbacks(MonsterSprite m) {
		m.getPlayerCB 			= getPlayer;
		m.onClickCB 			= onMonsterClicked;
		m.onRemoveCB 			= removeMonster;
	}

	/// <summary>
	/// Returns the sorting order that MyObject sets, or -1 when the component is missing.
	/// </summary>
	private int initSortingOrder(GameObject gobj, int offset = 0) {
		MyObject myobj = gobj.GetComponent<MyObject>();
		if(myobj != null) {
			return myobj.initSortingOrder(offset);
		}
		Utils.log("cannot find MyObject component");
		return -1;
	}

	/// <summary>
	/// Runs on every scene start: each customer generates money and has its potions checked for
	/// decay, whether or not it is in the shop.
	/// </summary>
	private void initMonsters() {
		List<Monster> list = GameData.instance.getCustomers();
		foreach(Monster m in list) {
			m.generateMoney();
			m.checkPotionsDecayed();
		}
		// Monsters saved as present by saveMonsterPosition are spawned again; their saved position
		// then replaces the random spawn position chosen in generateMonster.
		List<Monster> presentedMonsters = TempData.instance.presentedMonsters;
		foreach(Monster m in presentedMonsters) {
			MonsterSprite ms = generateMonster(m);
			if(ms != null) {
				ms.loadPositionInShop();
			}
		}
	}

	/// <summary>
	/// Redraws every placed rack's items.
	/// </summary>
	private void showItems() {
		foreach(EquipmentSprite equipment in equipments) {
			RackSprite rack = equipment.GetComponent<RackSprite>();
			if(rack != null) {
				rack.updateDisplay();
			}
		}
	}

	/// <summary>
	/// Refreshes only the rack that holds this item; items with no rack, or whose rack is not
	/// placed, do nothing.
	/// </summary>
	public void updateRackByItem(Item item) {
		if(item != null && item.rack != null) {
			RackSprite rs = findRackSpriteByData(item.rack);
			if(rs != null) {
				rs.updateDisplay();
			}
		}
	}

	/// <summary>
	/// Drop handler for dragged equipment. It returns true when the drop is accepted, either into
	/// the stash area or onto the grid; a drop anywhere else returns false. The equipment the
	/// player is operating cannot be moved.
	/// </summary>
	private bool onPutEquipment(EquipmentSprite eqs) {
		if(player.getOperatingEquipment() == eqs) {
			alert("S_ALERT_EQUIPMENT_IS_OPERATING");
			return false;
		}
		Equipment eq = eqs.dataobj;
		bool bPutted = false;
		// The test point sits 0.1 above the equipment's bottom centre, so an equipment resting on
		// an area's edge still counts as inside.
		Vector2 eqPos = eqs.getCenterBottomPos();
		eqPos.y += 0.1f;
		if(Utils.isPosInsideArea(eqPos, stashArea)) {
			// Equipment already in the stash and dropped back there is only redrawn in its slot.
			if(eq.bStashed) {
				showStashEquipments();
				bPutted = true;
			}
			else {
				// Decomposers and transformers stop their work, and racks throw their items to the
				// floor 0.1 s apart as lost items, before the equipment is stashed.
				if(eq.type == Equipment.Type.Decomposer || eq.type == Equipment.Type.Transformer) {
					eqs.stopOperating();
				}
				else if(eq.isRack()) {
					Rack rack = (Rack)eq;
					List<Item> items = rack.getItems();
					float delay = 0.0f;
					foreach(Item item in items) {
						dropItem(item, eqs.getOrgPos(), Vector2.zero, delay);
						delay += 0.1f;
					}
				}
				hideCraftingItemPanel(eq.guid);
				// The equipment is flagged stashed, reset, moved to the end of GameData's list and
				// its sprite destroyed, so it reappears at the end of the stash panel.
				eq.bStashed = true;
				eq.reset();
				equipments.Remove(eqs);
				Destroy(eqs.gameObject);
				GameData.instance.moveEquipmentToTail(eq);
				showStashEquipments();
				bPutted = true;
			}
		}
		else if(Utils.isPosInsideArea(eqPos, gridArea)) {
			List<Grid> occupiedGrids = new List<Grid>();
			foreach(Grid grid in grids) {
				if(grid.occupiedEQ == eqs) {
					occupiedGrids.Add(grid);
				}
			}
			int reqCount = eqs.dataobj.getOccupiedCount();
			bPutted = reqCount > 0 && reqCount == occupiedGrids.Count;
			if(bPutted) {
				// The base position is the average of the claimed cells in the first claimed
				// cell's row, which is the bottom row because grids are ordered by row. Cells at x
				// 1.0, 1.3 and 1.6 give 1.3.
				Vector2 basePos = Vector2.zero;
				Grid tmpGrid = occupiedGrids[0];
				int count = 0;
				foreach(Grid grid in occupiedGrids) {
					if(grid.row == tmpGrid.row) {
						basePos.x += grid.transform.position.x;
						basePos.y += grid.transform.position.y;
						count ++;
					}
				}
				basePos.x /= count;
				basePos.y /= count;
				eqs.setBasePosition(basePos);
				// Edge cells above and below are marked again for the new position.
				checkEdgeGrids(eqs);
				// Equipment placed from the stash moves from the stash list into the placed list
				// and onto the object layer, and the panel is rebuilt without it.
				if(eq.bStashed) {
					eq.bStashed = false;
					eqs.transform.SetParent(objectLayer);
					stashEquipments.Remove(eqs);
					equipments.Add(eqs);
					showStashEquipments();
				}
			}
		}
		else {
			int reqCount = eqs.dataobj.getOccupiedCount();
			log("equipment occuped count: " + reqCount);
		}
		// Every drop clears error highlights and re-enables stash scrolling, whether or not it was
		// accepted.
		clearErrorGrids();
		GameObject displayPanel = stashArea.transform.Find("Display Panel").gameObject;
		Scrollable st = displayPanel.GetComponent<Scrollable>();
		if(st != null) {
			st.enable();
		}
		// During the tutorial, step 21 starts once both a weapon rack and a checkout counter are
		// placed.
		if(bTutorialEnabled) {
			bool bWeaponRack = false;
			bool bCheckoutCounter = false;
			foreach(EquipmentSprite es in equipments) {
				if(es.dataobj.type == Equipment.Type.WeaponRack) {
					bWeaponRack = true;
				}
				else if(es.dataobj.type == Equipment.Type.CheckoutCounter) {
					bCheckoutCounter = true;
				}
			}
			if(bWeaponRack && bCheckoutCounter) {
				clearIndicators();
				showTutorial(21);
			}
		}
		return bPutted;
	}

	/// <summary>
	/// Rebuilds all placed equipment sprites from GameData. Racks, stashed or not, first get all
	/// their items marked as appeared.
	/// </summary>
	private void showEquipments() {
		foreach(EquipmentSprite eq in equipments) {
			Destroy(eq.gameObject);
		}
		equipments.Clear();
		List<Equipment> list = GameData.instance.getEquipments(Equipment.Type.Unknown);
		foreach(Equipment eqip in list) {
			if(eqip.isRack()) {
				Rack rack = (Rack)eqip;
				rack.makeAllItemsAppeared();
			}
			if(!eqip.bStashed) {
				EquipmentSprite eqs = EquipmentSprite.getInstance(eqip);
				eqs.transform.SetParent(objectLayer);
				eqs.initPosition();
				eqs.initSortingOrder();
				eqs.onPutCB = onPutEquipment;
				eqs.gameScene = this;
				eqs.updateDisplay();
				equipments.Add(eqs);
			}
		}
	}

	/// <summary>
	/// Lays the stash equipment out left to right in the display panel, bottom-aligned 0.15 above
	/// its lower edge.
	/// </summary>
	private void showStashEquipments() {
		hideStashEquipments();

		GameObject displayPanel = stashArea.transform.Find("Display Panel").gameObject;
		int so = Utils.getSortingOrder(displayPanel);
		Vector2 displaySize = Utils.getBoundarySize(displayPanel);
		float xInterval = 0.1f;
		float xStart = xInterval;
		List<Equipment> list = GameData.instance.getStashEquipments();
		foreach(Equipment eqip in list) {
			EquipmentSprite eqs = null;
			if(eqip.isRack()) {
				eqs = EquipmentSprite.getInstance(eqip);
			}
			else {
				eqs = EquipmentSprite.getInstance(eqip);
			}
			eqs.onPutCB = onPutEquipment;
			eqs.gameScene = this;
			eqs.makeDraggable();
			Utils.setSortingOrder(eqs, so + 1);
			foreach(Transform child in eqs.transform) {
				Utils.setSortingOrder(child.gameObject, so + 2);
			}
			Vector2 eqSize = Utils.getBoundarySize(eqs);
			// With interval 0.1 and a first equipment 0.6 wide, x is left edge + 0.1 + 0.3 + 0.1 =
			// left + 0.5, and xStart becomes 0.1 + 0.6 + 0.1 = 0.8 for the next one.
			float x = displayPanel.transform.position.x - displaySize.x / 2 + xStart + eqSize.x / 2 + xInterval;
			float y = displayPanel.transform.position.y - displaySize.y / 2 + eqSize.y / 2 + 0.15f;
			eqs.transform.position = new Vector2(x, y);
			eqs.transform.SetParent(displayPanel.transform);
			xStart += eqSize.x + xInterval;
			stashEquipments.Add(eqs);
		}
		// The scroller gets the total laid-out width so it knows how far the row can scroll.
		Scrollable st = displayPanel.GetComponent<Scrollable>();
		if(st != null) {
			st.reset(xStart, 0);
		}
	}

	private void hideStashEquipments() {
		foreach(EquipmentSprite eqs in stashEquipments) {
			Destroy(eqs.gameObject);
		}
		stashEquipments.Clear();
	}

	/// <summary>
	/// Returns null when the index is past the end of the list.
	/// </summary>
	public EquipmentSprite getStashEquipment(int index) {
		if(stashEquipments.Count > index) {
			return stashEquipments[index];
		}
		return null;
	}

	/// <summary>
	/// Returns the first placed decomposer, or null; getTransformer below does the same for
	/// transformers.
	/// </summary>
	public EquipmentSprite getDecomposer() {
		List<EquipmentSprite> ess = getEquipmentSprites(Equipment.Type.Decomposer, false);
		if(ess != null && ess.Count > 0) {
			return ess[0];
		}
		return null;
	}

	public EquipmentSprite getTransformer() {
		List<EquipmentSprite> ess = getEquipmentSprites(Equipment.Type.Transformer, false);
		if(ess != null && ess.Count > 0) {
			return ess[0];
		}
		return null;
	}

	/// <summary>
	/// Filters placed equipment; Unknown matches every type, and bAvailable keeps only equipment
	/// with no monster using it.
	/// </summary>
	public List<EquipmentSprite> getEquipmentSprites(Equipment.Type aType = Equipment.Type.Unknown, bool bAvailable = false) {
		List<EquipmentSprite> list = new List<EquipmentSprite>();
		foreach(EquipmentSprite equipment in equipments) {
			if(aType == Equipment.Type.Unknown || (aType != Equipment.Type.Unknown && aType == equipment.dataobj.type)) {
				if( !bAvailable || (bAvailable && equipment.occupiedMonster == null) ) {
					list.Add(equipment);	
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Filters placed racks by accepted item kind (Unknown matches all) and, if asked, by having
	/// free capacity.
	/// </summary>
	public List<RackSprite> getRacks(Item.Kind targetKind = Item.Kind.Unknown, bool bCheckCapable = false) {
		List<RackSprite> list = new List<RackSprite>();
		foreach(EquipmentSprite equipment in equipments) {
			RackSprite rs = equipment.GetComponent<RackSprite>();
			if(rs != null) {
				if(targetKind == Item.Kind.Unknown || (targetKind != Item.Kind.Unknown && rs.getAcceptableItemKind() == targetKind)) {
					if(!bCheckCapable || (bCheckCapable && rs.isCapacityEnough())) {
						list.Add(rs);
					}
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Picks uniformly among the matching racks; null when none match.
	/// </summary>
	public RackSprite getARandomRack(Item.Kind targetKind = Item.Kind.Unknown, bool bCheckCapable = false) {
		List<RackSprite> list = getRacks(targetKind, bCheckCapable);
		if(list.Count > 0) {
			int ran = Utils.randomInt(list.Count);
			return list[ran];
		}
		return null;
	}

	/// <summary>
	/// Picks one placed checkout counter at random; null when there are none.
	/// </summary>
	public EquipmentSprite getACheckoutCounter() {
		List<EquipmentSprite> list = getEquipmentSprites(Equipment.Type.CheckoutCounter, false);
		if(list.Count > 0) {
			int ran = Utils.randomInt(list.Count);
			return list[ran];
		}
		return null;
	}

	// return grids by start position (left-bottom) and specific width & height
	private List<Grid> getGrids(int startRow, int startCol, int rowCount, int colCount) {
		List<Grid> result = new List<Grid>();
		foreach(Grid grid in grids) {
			int r = grid.row - startRow;
			int c = grid.col - startCol;
			// A cell is kept when it falls inside the rectangle: startRow 2, startCol 3 and 2 × 3
			// take rows 2 and 3 and columns 3 to 5. Rectangles that run off the grid simply return
			// fewer cells.
			if(r >= 0 && c >= 0 && r < rowCount && c < colCount) {
				result.Add(grid);
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the first cell in row-major order whose collider touches the equipment, so the
	/// lowest, leftmost overlapping cell.
	/// </summary>
	public Grid getFirstGrid(EquipmentSprite eqs) {
		foreach(Grid grid in grids) {
			if(Utils.isCollidersIntersected(grid.gameObject, eqs.gameObject)) {
				return grid;
			}
		}
		return null;
	}

	/// <summary>
	/// Re-marks the cells for one equipment. It drops every claim this equipment holds, then claims
	/// a rows × columns rectangle starting at the first overlapped cell. Cells already held by
	/// other equipment are flagged as errors.
	/// </summary>
	public void checkGrids(EquipmentSprite eqs) {
		if(eqs == null) {
			return;
		}
		clearErrorGrids();
		Grid firstGrid = null;
		foreach(Grid grid in grids) {
			// CLEAN
			if(grid.occupiedEQ == eqs) {
				grid.occupiedEQ = null;
			}
			if(grid.occupiedEQ2 == eqs) {
				grid.occupiedEQ2 = null;
			}
			// Edge flags are cleared only on cells left fully free; edges that other equipment set
			// on occupied cells stay.
			if(!grid.isOccupied() ) {
				grid.bEdge = false;
			}
			grid.initColor();
			// FIND
			if(firstGrid == null && Utils.isCollidersIntersected(grid.gameObject, eqs.gameObject)) {
				firstGrid = grid;
			}
		}
		if(firstGrid != null) {
			// getOccupiedRowCol gives columns in x and rows in y.
			Vector2 rowCol = eqs.dataobj.getOccupiedRowCol();
			int row = (int)rowCol.y;
			int col = (int)rowCol.x;
			List<Grid> subGrids = getGrids(firstGrid.row, firstGrid.col, row, col);
			foreach(Grid grid in subGrids) {
				// A taken cell is not claimed, so the claimed count falls short and onPutEquipment
				// rejects the drop.
				if(!grid.isOccupied(eqs)) {
					grid.setAsOccupied(eqs);
				}
				else {
					grid.bError = true;
					grid.initColor();
					errorGrids.Add(grid);
				}
			}
		}
	}

	/// <summary>
	/// Marks the row just below and the row just above the equipment's footprint as edge cells. A
	/// footprint of 2 rows × 3 columns starting at row 4, column 5 marks rows 3 and 6, columns 5 to
	/// 7.
	/// </summary>
	public void checkEdgeGrids(EquipmentSprite eqs) {
		Grid firstGrid = getFirstGrid(eqs);
		if(firstGrid != null) {
			Vector2 rowCol = eqs.dataobj.getOccupiedRowCol();
			int topRow = (int)rowCol.y;
			int colCount = (int)rowCol.x;
			List<Grid> grids = getGrids(firstGrid.row - 1, firstGrid.col, 1, colCount);
			List<Grid> grids2 = getGrids(firstGrid.row + topRow, firstGrid.col, 1, colCount);
			grids2.AddRange(grids);
			foreach(Grid grid in grids2) {
				// Each edge cell holds up to two equipment references, so two pieces can share a
				// free strip between them; a cell with both slots filled is left untouched.
				if(grid.occupiedEQ == null || grid.occupiedEQ2 == null) {
					if(grid.occupiedEQ == null) {
						grid.occupiedEQ = eqs;
					}
					else if(grid.occupiedEQ2 == null) {
						grid.occupiedEQ2 = eqs;
					}
					grid.bEdge = true;
					grid.initColor();
				}
			}
		}
	}

	/// <summary>
	/// Resets only the cells recorded by checkGrids and empties the record.
	/// </summary>
	public void clearErrorGrids() {
		foreach(Grid grid in errorGrids) {
			grid.bError = false;
			grid.initColor();
		}
		errorGrids.Clear();
	}

	/// <summary>
	/// Destroys every crafting panel; entering edit mode calls this.
	/// </summary>
	public void clearAllCraftingItemPanels() {
		foreach(GameObject panel in craftingItemPanelList) {
			Destroy(panel);
		}
		craftingItemPanelList.Clear();
	}

	public GameObject getCraftingItemPanel(string refId) { // refId is equipment.guid
		foreach(GameObject panel in craftingItemPanelList) {
			MyObject myobj = panel.GetComponent<MyObject>();
			// Exact ordinal match on the guid stored in custStr.
			if(myobj.custStr.CompareTo(refId) == 0) {
				return panel;
			}
		}
		return null;
	}

	/// <summary>
	/// Shows, or reuses, the crafting panel for refId. It places the panel at pos, shows the item's
	/// sprite and scales the panel by the item's display scale.
	/// </summary>
	public GameObject showCraftingItemPanel(Item it, Vector2 pos, string refId, Const.CraftingItemType cType, GameObject refObj = null) {
		GameObject panel = getCraftingItemPanel(refId);
		// Only one panel exists per refId; a second call moves and refreshes the existing one.
		if(panel == null) {
			panel = Instantiate(craftingItemPanel);
			craftingItemPanelList.Add(panel);
		}
		panel.transform.SetParent(objectLayer);
		panel.SetActive(true);
		Transform panelTr = panel.transform;
		MyObject myobj = panel.GetComponent<MyObject>();
		myobj.custStr = refId;
		myobj.custValue = (int)cType;
		Sprite itemSprite = it.getSprite();
		GameObject itemSpriteObj = panel.transform.Find("Item Sprite").gameObject;
		Utils.changeSprite(itemSpriteObj, itemSprite);
		float itemScale = it.getDisplayScale();
		panelTr.position = pos;
		panelTr.localScale = new Vector2(itemScale, itemScale);
		// With a reference object, the panel draws two above it and the item sprite three above
		// it, so the panel covers that object.
		if(refObj != null) {
			int so = 0;
			MyObject cobj = refObj.GetComponent<MyObject>();
			if(cobj != null) {
				so = cobj.getSortingOrder() + 1;
			}
			else {
				so = Utils.getSortingOrder(refObj) + 1;
			}
			Utils.setSortingOrder(panel, so + 1);
			Utils.setSortingOrder(itemSpriteObj, so + 2);
		}
		else {
			int so = myobj.initSortingOrder();
			Utils.setSortingOrder(itemSpriteObj, so + 1);
		}
		return panel;
	}

	/// <summary>
	/// Sets the panel mask's height to percent so the item shows in proportion to progress. It only
	/// logs a warning when there is no panel or mask.
	/// </summary>
	public GameObject updateCraftingItemPanelWithPercent(string refId, float percent) {
		GameObject panel = getCraftingItemPanel(refId);
		if(panel != null) {
			SpriteMask sm = panel.GetComponent<SpriteMask>();
			if(sm != null) {
				sm.size = new Vector2(1.0f, percent);
                sm.updateSprites();
			}
			else {
				Utils.logWarning("cannot find SpriteMask component!!");
			}
		}
		else {
			logWarning("cannot get crafting item panel.");
		}
		return panel;
	}

	/// <summary>
	/// Returns whether a panel was found and destroyed.
	/// </summary>
	public bool hideCraftingItemPanel(string refId) {
		GameObject panel = getCraftingItemPanel(refId);
		if(panel != null) {
			craftingItemPanelList.Remove(panel);
			Destroy(panel);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Creates a panel that fades in over 0.3 s, waits 1 s, then moves and scales to endPos over
	/// 0.5 s. The callback runs when the move ends, while the fade-out and destroy start alongside
	/// it.
	/// </summary>
	public GameObject showFlyingCraftedItem(Sprite sprite, bool bEpic, Vector2 startPos, Vector2 endPos, float startScale, float endScale, Utils.MyCallback callback = null) {
		GameObject gobj = Instantiate(finishedItemPanel) as GameObject;
		gobj.transform.SetParent(objectLayer);
		gobj.SetActive(true);
		Transform t = gobj.transform;
		t.localScale = new Vector2(startScale, startScale);
		t.position = startPos;
		// Epic items swap the panel background for an animated halo.
		if(bEpic) {
			Sprite halo = Utils.getSpriteFromSheet("halo_big_1", "anim_atlas");
			Utils.changeSprite(gobj, halo);
			Utils.changeAnimator(gobj, "halo_big-anim");
		}
		GameObject spriteObj = gobj.transform.Find("Item Sprite").gameObject;
		Utils.changeSprite(spriteObj, sprite);
		Utils.setOpacity(spriteObj, 0);
		Utils.setOpacity(gobj, 0);
		Fade.In(spriteObj, 0.3f);
		Fade.In(gobj, 0.3f);
		Utils.delayProcess(1.0f, delegate() {
			float duration = 0.5f;
			t.DOScale(new Vector2(endScale, endScale), duration);
			t.DOMove(endPos, duration, false).OnComplete(delegate() {
				Fade.Out(spriteObj, duration);
				Fade.Out(gobj, duration, delegate() {
					Destroy(gobj);
				});
				if(callback != null) {
					callback();
				}
			});
		});
		gobj.SetActive(true);
		return gobj;
	}

	public void showFlyingMaterials(List<ItemMaterial.Type> matList, Vector2 pos, float scale = 0.5f) {
		if(matList != null) {
			foreach(ItemMaterial.Type mat in matList) {
				Sprite sprite = ItemMaterial.getSpriteByType(mat);
				// Offsets build up: each material starts from the previous one's position,
				// jittered by multiples of 0.05 within ±0.25 in x and ±0.15 in y.
				float x = Utils.randomIntWithin(-5, 5) * 0.05f; // random..
				float y = Utils.randomIntWithin(-3, 3) * 0.05f;
				pos.x += x;
				pos.y += y;
				showFlyingSprite(sprite, pos, scale);
			}
		}
		else {
			logWarning("item is null!");
		}
	}

	/// <summary>
	/// Enchant-finish callback. The monster must afford the cost, and the shop must hold enough of
	/// the material that attrType needs. In every case after the null check the monster is told
	/// whether the action succeeded; the return value says whether the enchant was applied.
	/// </summary>
	public bool onFinishEnchatingItem(Item item, EquipmentSprite operatingEqs, ItemAttr.Type attrType) {
		log("onFinishEnchatingItem... item: " + item);
		if(item == null || item.owner == null) {
			logWarning("item or owner is null!");
			SoundManager.playError();
			return false;
		}
		bool bDone = false;
		Monster m = item.owner;
		bool bSuccess = false;
		int cost = item.getEnchantCost();
		ItemMaterial.Type materialType = ItemAttr.getRequiredMaterialType(attrType);
		int materialCount = item.getEnchantMaterialNumber();
		// Money is checked before materials, so a monster that cannot pay gets only the money
		// alert.
		if(m.money >= cost) {
			int avaMaterialCount = GameData.instance.getMaterialNumber(materialType);
			if(avaMaterialCount >= materialCount) {
				bSuccess = true;
			}
			else {
				alert("S_ALERT_MATERIALS_ARE_NOT_ENOUGH");
				SoundManager.playError();
			}
		}
		else {
			alert("S_ALERT_MONSTER_CANNOT_AFFORD");
			SoundManager.playError();
		}
		if(bSuccess) {
			float factor = item.getAttrLevelFactor();
			// The new attribute value is a random factor between 0.5 and 1.5 times the item's
			// level factor: a factor of 10 gives 5 to 15.
			float value = Utils.randomWithin(0.5f, 1.5f) * factor;
			ItemAttr newAttr = ItemAttr.getInstance(attrType, value);
			item.feedNewAttr(newAttr);
			item.owner.feedAttr();
			GameData.instance.decreaseMaterial(materialType, materialCount);
			// The cost leaves the monster's money and its tmpMoney, and is added to the player's
			// money and to the equipment's income.
			m.decreaseMoney(cost);
			m.tmpMoney -= cost;
			increaseMoney(cost);
			int exp = item.getEnchantedExp();
			player.increaseExp(exp);
			Vector2 eqPos = Vector2.zero;
			if(operatingEqs != null) {
				eqPos = operatingEqs.transform.position;
			}
			List<ItemMaterial.Type> matList = new List<ItemMaterial.Type>();
			matList.Add(materialType);
			showFlyingMaterials(matList, eqPos);
			eqPos.y += 0.5f;
			showFlyingGainedMoney(cost, eqPos);
			SoundManager.play("upgrade_item");
			operatingEqs.dataobj.income += cost;
			GameData.instance.increaseTotalEnchantCount();
			GameData.instance.increaseTotalEarnedMoney(cost);
			updatePrizeCupDisplay();
			bDone = true;
		}
		MonsterSprite ms = findMonsterSpriteByData(m);
		if(ms != null) {
			bool bSuccessForMonster =  bSuccess == false ? false : true;
			ms.notifyEquipmentActionDone(bSuccessForMonster);
		}
		return bDone;
	}

	/// <summary>
	/// Repair-finish callback: the monster's money is the only condition checked. On success the
	/// item is repaired and the money moves to the player as in enchanting.
	/// </summary>
	public bool onFinishRepairingItem(Item item, EquipmentSprite operatingEqs) {
		log("onFinishRepairingItem... item: " + item);
		if(item == null || item.owner == null) {
			logWarning("item or owner is null!");
			SoundManager.playError();
			return false;
		}
		bool bDone = false;
		Monster m = item.owner;
		bool bSuccess = false;
		int cost = item.getRepairCost();
		if(m.money >= cost) {
			bSuccess = true;
		}
		else {
			alert("S_ALERT_MONSTER_CANNOT_AFFORD");
			SoundManager.playError();
		}
		if(bSuccess) {
			item.repair();
			m.decreaseMoney(cost);
			m.tmpMoney -= cost;
			increaseMoney(cost);
			int exp = item.getRepairExp();
			player.increaseExp(exp);
			item.owner.feedAttr();
			Vector2 eqPos = Vector2.zero;
			if(operatingEqs != null) {
				eqPos = operatingEqs.transform.position;
			}
			eqPos.y += 0.5f;
			showFlyingGainedMoney(cost, eqPos);
			SoundManager.play("something_dropped");
			operatingEqs.dataobj.income += cost;
			GameData.instance.increaseTotalRepairCount();
			GameData.instance.increaseTotalEarnedMoney(cost);
			updatePrizeCupDisplay();
			bDone = true;
		}
		MonsterSprite ms = findMonsterSpriteByData(m);
		if(ms != null) {
			bool bSuccessForMonster =  bSuccess == false ? false : true;
			ms.notifyEquipmentActionDone(bSuccessForMonster);
		}
		return bDone;
	}

	/// <summary>
	/// Upgrade-finish callback. It checks money, then every required material, before taking
	/// anything, so a failed check consumes nothing.
	/// </summary>
	public bool onFinishUpgradingItem(Item item, EquipmentSprite operatingEqs) {
		log("onFinishUpgradingItem... item: " + item);
		if(item == null || item.owner == null) {
			logWarning("item or owner is null!");
			SoundManager.playError();
			return false;
		}
		bool bDone = false;
		Monster m = item.owner;
		bool bSuccess = false;
		int cost = item.getUpgradeCost();
		if(m.money >= cost) {
			bSuccess = true;
			Dictionary<ItemMaterial.Type, int> reqMats = item.getMaterialsForUpgrade();
			foreach(ItemMaterial.Type matType in reqMats.Keys) {
				int matCount = reqMats[matType];
				int totalCount = GameData.instance.getMaterialNumber(matType);
				if(totalCount < matCount) {
					alert("S_ALERT_MATERIALS_ARE_NOT_ENOUGH");
					SoundManager.playError();
					bSuccess = false;
					break;
				}
			}
		}
		else {
			alert("S_ALERT_MONSTER_CANNOT_AFFORD");
			SoundManager.playError();
		}
		// The required materials are read again and consumed before item.upgrade runs.
		if(bSuccess) {
			Dictionary<ItemMaterial.Type, int> reqMats = item.getMaterialsForUpgrade();
			foreach(ItemMaterial.Type matType in reqMats.Keys) {
				int matCount = reqMats[matType];
				GameData.instance.decreaseMaterial(matType, matCount);
			}
			item.upgrade();
			m.decreaseMoney(cost);
			m.tmpMoney -= cost;
			increaseMoney(cost);
			int exp = item.getUpgradeExp();
			player.increaseExp(exp);
			item.owner.feedAttr();
			Vector2 eqPos = Vector2.zero;
			if(operatingEqs != null) {
				eqPos = operatingEqs.transform.position;
			}
			// The flying icons show the item's getMaterials types, not the upgrade's required
			// list.
			List<ItemMaterial.Type> matList = new List<ItemMaterial.Type>();
			Dictionary<ItemMaterial.Type, int> costMats = item.getMaterials();
			foreach(ItemMaterial.Type type in costMats.Keys) {
				matList.Add(type);
			}
			showFlyingMaterials(matList, eqPos);
			eqPos.y += 0.5f;
			showFlyingGainedMoney(cost, eqPos);
			operatingEqs.dataobj.income += cost;
			SoundManager.play("something_dropped");
			GameData.instance.increaseTotalUpgradeCount();
			GameData.instance.increaseTotalEarnedMoney(cost);
			updatePrizeCupDisplay();
			bDone = true;
		}
		MonsterSprite ms = findMonsterSpriteByData(m);
		if(ms != null) {
			bool bSuccessForMonster =  bSuccess == false ? false : true;
			ms.notifyEquipmentActionDone(bSuccessForMonster);
		}
		return bDone;
	}

	/// <summary>
	/// Completes one build of refItem. It finishes a prototype copy, stores it on a random rack
	/// with space or, failing that, in the stash, and awards experience. The remaining-build
	/// counter is counted down whether or not the build succeeds.
	/// </summary>
	public void onFinishBuildingItem(Item refItem, bool bPlaySound = true) {
        if(bTutorialEnabled) {
            clearIndicators();
            showTutorial(29);
        }
		if(refItem != null) {
			RackSprite rs = getARandomRack(refItem.kind, true);
			bool bStash = GameData.instance.isAbleToPutStashItem();
			// The item is made only if there is somewhere to put it and consumeResource succeeds.
			// Otherwise the player gets the no-capacity message.
			bool bPutted = rs != null || bStash;
			if(bPutted && refItem.consumeResource()) {
				showPlayerInfo(true);
				// A new item is made from the prototype. The order matters: quality, factors,
				// maker, skill and familiarity adjustments all come before the attributes are fed
				// and the price is evaluated.
				Item it = GameManager.getPrototypeItem(refItem);
				it.bPrototype = false;
				it.decideQuality();
				it.decideFactors();
				it.affectByItemMaker();
				it.affectByPlayerSkill();
				it.affectByFamiliarity();
				it.feedAttr(false, true);
				it.evalPrice(true);
				switch(it.kind) {
				case Item.Kind.Weapon:
					GameData.instance.increaseTotalMadeWeapons();
					break;
				case Item.Kind.Armor:
					GameData.instance.increaseTotalMadeArmors();
					break;
				case Item.Kind.Potion:
					GameData.instance.increaseTotalMadePotions();
					break;
				}
				// A rack with space is used first; the stash only when no rack fits.
				if(rs != null) {
					rs.addItem(it);
				}
				else if(bStash) {
					GameData.instance.addStashItem(it);
				}
				int exp = it.getCraftedExp();
				player.increaseExp(exp);
				// A successful familiarity roll plays the player's comprehend reaction.
				if(attemptComprehendItem(it)) {
					player.comprehend();
				}
				if(it.quality == Item.Quality.Epic) {
					GameData.instance.increaseTotalMadeEpicItems();
					updatePrizeCupDisplay();
				}
				if(bPlaySound) {
					if(it.isEpic){
						SoundManager.play("gain_epic_item");
					}
					else {
						SoundManager.play("gain_item");
					}
				}
				Color color = Item.getColorByQuality(it.quality);
				Vector3 startPos = player.transform.position;
				startPos.y += 1.0f;
				showFlyingText(it.name, startPos, 36, color);
				Sprite itemSprite = it.getSprite();
				if(itemSprite != null) {
					Vector3 startPosition = player.transform.position;
					Vector2 endPos = Vector2.zero;
					// The item flies from its maker to the chosen rack, or to the depository when
					// stashed; the rack redraws only when the flight lands.
					if(rs != null) {
						endPos = rs.getPosition();
					}
					else if(bStash) {
						endPos = depository.transform.position;
					}
					switch(it.kind) {
					case Item.Kind.Weapon:
						startPosition = weaponMaker.transform.position;
						break;
					case Item.Kind.Armor:
						startPosition = armorMaker.transform.position;
						break;
					case Item.Kind.Potion:
						startPosition = potionMaker.transform.position;
						break;
					}
					float startScale = 1.0f;
					float endScale = it.getDisplayScale() * 1.2f;
					showFlyingCraftedItem(itemSprite, it.isEpic, startPosition, endPos, startScale, endScale, delegate() {
						if(bPlaySound) {
							SoundManager.play("something_dropped");
						}
                        if(rs != null) {
                            rs.updateDisplay();
                        }
					});
				}
				// While the advanced tutorial is unfinished, running short of any material
				// restarts it at step 100.
				if(!Tutorial.isFinishedAdvance() && !isMaterialsEnough()) {
					tutorial.start(100);
				}
			}
			else {
				growl("S_GROWL_NO_CAPACITY_FOR_ITEM");
				SoundManager.playError();
			}
		}
		else {
			Utils.logWarning("cannot find finished item!");
		}
		// remainBuildNumber counts repeat builds; while it stays above zero the last item is
		// queued again after 0.03 s. Going from 3 to 2 queues a build, and going from 1 to 0
		// stops.
		if(TempData.instance.remainBuildNumber > 0) {
			TempData.instance.remainBuildNumber --;
		}
		if(TempData.instance.remainBuildNumber > 0 && TempData.instance.lastBuildingItem != null) {
			Utils.delayProcess(0.03f, delegate() {
				readyToMakeItem(TempData.instance.lastBuildingItem);
			});
		}
	}

	/// <summary>
	/// Rolls for familiarity with a prototype while it is below 3. The chance passed to
	/// Utils.chance is 5 minus the familiarity, so 5, 4 and 3 for levels 0, 1 and 2.
	/// </summary>
	private bool attemptComprehendItem(Item aItem) {
		if(aItem != null) {
			int type = Item.getType(aItem);
			int familiar = GameData.instance.getPrototypeFamiliar(aItem.kind, type, aItem.level);
			if(familiar < 3) {
				int chance = 5;
				chance -= familiar;
				if(Utils.chance(chance)) {
					GameData.instance.increasePrototypeFamiliar(aItem.kind, type, aItem.level);
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Updates the badge counts: skill points, stashed equipment, customers flagged new, and
	/// equipment types not yet viewed.
	/// </summary>
	public void updateToolbar() {
		int skillNumber = GameData.instance.getSkillPoints();
		updateToolbarButtonNumber(btnSkill, skillNumber);
		int arrangeNumber = GameData.instance.getStashEquipments().Count;
		updateToolbarButtonNumber(btnArrange, arrangeNumber);
		int customerNumber = 0;
		List<Monster> list = GameData.instance.getCustomers();
		foreach(Monster m in list) {
			if(m.bNew) {
				customerNumber++;
			}
		}
		updateToolbarButtonNumber(btnCustomer, customerNumber);
		int eqNumber = Equipment.getUnviewedTypeCount();
		updateToolbarButtonNumber(btnEquipment, eqNumber);
	}

	/// <summary>
	/// The badge is hidden for zero or negative counts.
	/// </summary>
	private void updateToolbarButtonNumber(GameObject button, int number) {
		GameObject numObj = button.transform.Find("Number Panel").gameObject;
		if(number > 0) {
			Transform textTr = numObj.transform.Find("Text");
			Utils.changeText(textTr, number.ToString());
			numObj.SetActive(true);
		}
		else {
			numObj.SetActive(false);
		}
	}

	/// <summary>
	/// True only when every material type held has at least 10; an empty material store counts as
	/// not enough.
	/// </summary>
	private bool isMaterialsEnough() {
		Dictionary<ItemMaterial.Type, int> dict = GameData.instance.getMaterials();
		bool bEnough = true;
		if(dict.Count > 0) {
			List<ItemMaterial.Type> list = dict.Keys.ToList<ItemMaterial.Type>();
			foreach(ItemMaterial.Type type in list) {
				int count = dict[type];
				if(count < 10) {
					bEnough = false;
					break;
				}
			}
		}
		else {
			bEnough = false;
		}
		return bEnough;
	}

	/// <summary>
	/// Destroys the old dropped-item sprites and re-creates one for each lost item in GameData.
	/// </summary>
	private void showLostItems() {
		foreach(CollectableItem ci in collectableItems) {
			if(ci != null && ci.gameObject != null) {
				Destroy(ci.gameObject);
			}
		}
		collectableItems.Clear();
		List<Item> list = GameData.instance.getLostItems();
		foreach(Item it in list) {
			createCollectableItem(it);
		}
	}

	/// <summary>
	/// The item leaves its rack and joins the lost items at once; its sprite appears after the
	/// delay, at pos, then jumps by offset.
	/// </summary>
	public void dropItem(Item item, Vector2 pos, Vector2 offset, float delay = 0.0f) {
		item.rack = null;
		GameData.instance.addLostItem(item);
		Utils.delayProcess(delay, delegate() {
			CollectableItem ci = createCollectableItem(item);
			ci.transform.position = pos;
			ci.jumpRandomly(offset);
			SoundManager.playJump();
		});
	}

	/// <summary>
	/// Creates a floor sprite for an item. Weapons and armor are tilted 60 to 120 degrees to a
	/// random side. The item is placed at a random point in a random garbage area, and callers such
	/// as dropItem may move it afterwards.
	/// </summary>
	public CollectableItem createCollectableItem(Item item) {
		CollectableItem ci = CollectableItem.getInstance(item);
		ci.transform.SetParent(objectLayer);
		ci.gameScene = this;
		ci.hideHalo();
		ci.displayAsRealSize();
		if(item.isWeapon || item.isArmor) {
			int angleMin = 60;
			int angleMax = 120;
			int angle = Utils.randomIntWithin(angleMin, angleMax);
			if(Utils.chance(50)) {
				angle *= -1;
			}
			ci.transform.rotation = Quaternion.Euler(0, 0, angle);
		}
		// Utils.randomInt(count) is used as an index here, so garbageAreas needs at least one
		// element.
		int garbageAreaCount = garbageAreas.Length;
		int garbageAreaIndex = Utils.randomInt(garbageAreaCount);
		GameObject garbageArea = garbageAreas[garbageAreaIndex];
		Vector2 itemPos = Utils.getRandomPosWithin(garbageArea);
		ci.transform.position = itemPos;
		ci.initSortingOrder();
		collectableItems.Add(ci);
		return ci;
	}

	public void removeCollectableItem(CollectableItem cit) {
		collectableItems.Remove(cit);
	}

	/// <summary>
	/// Destroys the old gold sprites and creates one per lost gold value from GameData.
	/// </summary>
	private void showLostGolds() {
		foreach(Gold g in lostGolds) {
			if(g != null && g.gameObject != null) {
				Destroy(g.gameObject);
			}
		}
		List<int> list = GameData.instance.getLostGolds();
		foreach(int value in list) {
			createLostGold(value);
		}
	}

	/// <summary>
	/// Creates a gold pickup with a 2 × 2 box collider at a random point in a random garbage area.
	/// </summary>
	public Gold createLostGold(int value) {
		Gold g = Gold.getInstance(value);
		g.transform.SetParent(objectLayer);
		g.gameScene = this;
		BoxCollider2D bc = g.GetComponent<BoxCollider2D>();
		bc.size = new Vector2(2.0f, 2.0f);
		int garbageAreaCount = garbageAreas.Length;
		int garbageAreaIndex = Utils.randomInt(garbageAreaCount);
		GameObject garbageArea = garbageAreas[garbageAreaIndex];
		Vector2 itemPos = Utils.getRandomPosWithin(garbageArea);
		g.transform.position = itemPos;
		g.initSortingOrder();
		lostGolds.Add(g);
		return g;
	}

	public void removeLostGold(Gold g) {
		lostGolds.Remove(g);
	}

	/// <summary>
	/// Destroys the old material sprites and creates one per lost material type from GameData.
	/// </summary>
	private void showLostMaterials() {
		foreach(ItemMaterial im in lostMaterials) {
			if(im != null && im.gameObject != null) {
				Destroy(im.gameObject);
			}
		}
		List<ItemMaterial.Type> list = GameData.instance.getLostMaterials();
		foreach(ItemMaterial.Type type in list) {
			createLostMaterial(type);
		}
	}

	/// <summary>
	/// Returns null when ItemMaterial.getInstance yields nothing; only created sprites are tracked.
	/// </summary>
	public ItemMaterial createLostMaterial(ItemMaterial.Type type) {
		ItemMaterial im = ItemMaterial.getInstance(type);
		if(im != null) {
			im.transform.SetParent(objectLayer);
			im.gameScene = this;
			int garbageAreaCount = garbageAreas.Length;
			int garbageAreaIndex = Utils.randomInt(garbageAreaCount);
			GameObject garbageArea = garbageAreas[garbageAreaIndex];
			Vector2 itemPos = Utils.getRandomPosWithin(garbageArea);
			im.transform.position = itemPos;
			im.initSortingOrder();
			lostMaterials.Add(im);
		}
		return im;
	}

	public void removeLostMaterial(ItemMaterial im) {
		lostMaterials.Remove(im);
	}

	/// <summary>
	/// Creates one garbage per full 900 seconds since the last generation; then it rebuilds every
	/// garbage sprite from GameData.
	/// </summary>
	private void showGarbages() {
		foreach(GarbageSprite gs in garbages) {
			Destroy(gs.gameObject);
		}
		garbages.Clear();
		int elapsedSecond = GameData.instance.getElapsedSecondsFromLastGenerateGarbageTime();
		// For 2000 elapsed seconds this makes 2 garbages and moves the timer forward 1800 s, so
		// the other 200 s count toward the next one.
		int generateNumber = elapsedSecond / 900;
		if(generateNumber > 0) {
			int offsetTime = 900 * generateNumber;
			GameData.instance.resetGenerateGarbageTime(offsetTime);
		}
		for(int i = 0; i < generateNumber; i++) {
			Garbage garb = generateGarbage();
			// When GameData refuses a garbage, the timer restarts from now and generation stops.
			if(!GameData.instance.addGarbage(garb)) { // reach max number...
				GameData.instance.resetGenerateGarbageTime(-1);
				Utils.log("reset garabage time as now!!!!!!!!!!!!");
				break;
			}
		}
		List<Garbage> list = GameData.instance.getGarbages();
		foreach(Garbage grb in list) {
			GarbageSprite gs = GarbageSprite.getInstance(grb);
			gs.transform.SetParent(objectLayer);
			gs.transform.position = new Vector2(grb.x, grb.y);
			garbages.Add(gs);
		}
	}

	public void removeGarbage(GarbageSprite gs) {
		garbages.Remove(gs);
	}

	/// <summary>
	/// Removes every garbage from both GameData and the scene.
	/// </summary>
	private void clearGarbages() {
		GameData.instance.clearGarbages();
		foreach(GarbageSprite gs in garbages) {
			Destroy(gs.gameObject);
		}
		garbages.Clear();
	}

	/// <summary>
	/// Creates garbage data at a random point in a random garbage area; null data is passed on
	/// unchanged.
	/// </summary>
	private Garbage generateGarbage() {
		Garbage garb = Garbage.getInstance();
		if(garb != null) {
			int garbageAreaCount = garbageAreas.Length;
			int garbageAreaIndex = Utils.randomInt(garbageAreaCount);
			GameObject garbageArea = garbageAreas[garbageAreaIndex];
			Vector2 itemPos = Utils.getRandomPosWithin(garbageArea);
			garb.x = itemPos.x;
			garb.y = itemPos.y;
		}
		return garb;
	}

	/// <summary>
	/// Only when the base pause succeeds are the monsters and the player deactivated and each
	/// placed equipment paused; the return value is the base result.
	/// </summary>
	public override bool pause () {
		if(base.pause()) {
			foreach(MonsterSprite m in monsters) {
				m.deactivate();
			}
			if(player != null) {
				player.deactivate();
			}
			foreach(EquipmentSprite e in equipments) {
					e.pause();
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Mirror of pause: sprites are reactivated only when the base resume succeeds.
	/// </summary>
	public override bool resume (bool bForce = false) {
		if(base.resume(bForce)) {
			foreach(MonsterSprite m in monsters) {
				m.activate();
			}
			if(player != null) {
				player.activate();
			}
			foreach(EquipmentSprite e in equipments) {
					e.resume();
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Hides, without pausing, every monster and the player; used for edit mode.
	/// </summary>
	public void hideAllMonsters() {
		foreach(MonsterSprite m in monsters) {
			m.gameObject.SetActive(false);
		}
		player.gameObject.SetActive(false);
	}

	public void showAllMonsters() {
		foreach(MonsterSprite m in monsters) {
			m.gameObject.SetActive(true);
		}
		player.gameObject.SetActive(true);
	}

	/// <summary>
	/// Shows the average review score with one decimal.
	/// </summary>
	private void showReviewScores() {
		float avg = GameData.instance.getAvgReviewScores();
		Utils.changeText(lblReviewScore, avg.ToString("F1"));
	}

	/// <summary>
	/// Adds money to the player's data, refreshes the money display and plays the register sound.
	/// </summary>
	public void increaseMoney(int money) {
		GameData.instance.playerData.increaseMoney(money);
		playerInfoPanel.showPlayerMoney(true);
		SoundManager.play("cash_register");
	}

	/// <summary>
	/// Entry point for making an item. The player must afford the item's price and hold enough of
	/// each material. If another item is already being built, a confirmation comes before the
	/// switch.
	/// </summary>
	public void readyToMakeItem(Item item) {
		if(item != null) {
			// check enough money?
			int reqMoney = item.price;
			if(GameData.instance.playerData.money < reqMoney) {
				growl("S_GROWL_MONEY_IS_NOT_ENOUGH");
				SoundManager.playError();
				return;
			}
			// check enough materials?
			Dictionary<ItemMaterial.Type, int> reqMats = item.getMaterials();
			List<ItemMaterial.Type> list = reqMats.Keys.ToList<ItemMaterial.Type>();
			foreach(ItemMaterial.Type matType in list) {
				int reqCount = reqMats[matType];
				int avaCount = GameData.instance.getMaterialNumber(matType);
				if(avaCount < reqCount) {
					growl("S_GROWL_MATERIALS_ARE_NOT_ENOUGH");
					SoundManager.playError();
					return;
				}
			}
			log("has a buildingitem: " + player.hasBuildingItem());
			// The confirmation runs only if the player is already building something; otherwise
			// the build starts straight away.
			if(player.hasBuildingItem()) {
				confirm("S_CONFIRM_READY_MAKE_ITEM", delegate() {
					processReadyToMakeItem(item);
				});
			}
			else {
				processReadyToMakeItem(item);
			}
		}
		else {
			logWarning("item parameter is null!");
		}
	}

	/// <summary>
	/// Stops any current build, then starts the new one at its maker. Each kind's last item is
	/// remembered so a long press on the maker can repeat it. The maker dialog is hidden in both
	/// cases.
	/// </summary>
	private void processReadyToMakeItem(Item item) {
		player.stopBuildingItem();
		SoundManager.play("make_item");
		ItemMakerSprite ims = getItemMakerSpriteByItemKind(item.kind);
		if(ims != null) {
			resume(false);
			player.setBuildingItem(item);
			if(item.isWeapon) {
				TempData.instance.lastBuildingWeapon = item;
			}
			else if(item.isArmor) {
				TempData.instance.lastBuildingArmor = item;
			}
			else if(item.isPotion) {
				TempData.instance.lastBuildingPotion = item;
			}
			TempData.instance.lastBuildingItem = item;
			player.moveToTargetObject(ims.gameObject);
		}
		hideItemMakerDlg();
	}

	/// <summary>
	/// True if the base scene shows a popup or any of these fifteen dialogs is visible.
	/// </summary>
	public override bool isShowingPopupDlg() {
		bool bValue = true;
		if(!base.isShowingPopupDlg()) {
			bValue = itemMakerDlg.isVisible() ||
					 upgradeMakerDlg.isVisible() ||
					 itemListDlg.isVisible() ||
					 materialListDlg.isVisible() ||
					 materialInfoDlg.isVisible() ||
					 monsterListDlg.isVisible() ||
					 monsterHandbookDlg.isVisible() ||
					 reviewListDlg.isVisible() ||
		 			 enchantItemDlg.isVisible() ||
					 achievementDlg.isVisible() ||
			 		 dailyRewardDlg.isVisible() ||
	 		 		 eqListDlg.isVisible() ||
			 		 skillTreeDlg.isVisible() ||
		 			 analyticsDlg.isVisible() ||
		 			 eventInfoDlg.isVisible();
		}
		return bValue;
	}

	/// <summary>
	/// During a tutorial indicator only the indicated object may be clicked; otherwise clicks are
	/// refused while a popup is up, the GUI is being clicked or the player is already handling a
	/// click.
	/// </summary>
	private bool isAbleToClickObject(MyObject myobj) {
		if(indicatedTarget != null && myobj != null && indicatedTarget != myobj.gameObject) {
			showDisableUIMsg();
			return false;
		}
		bool bValue = true;
		if(isShowingPopupDlg() || Utils.isClickingGUI() || player.hasClickingObj()) {
			bValue = false;
		}
		return bValue;
	}

	private void onTouchObject(MyObject myobj) {
	}

	/// <summary>
	/// Common gate for clicks on scene objects. It first stops the player's movement, then refuses
	/// during the tutorial unless bSkipCheckTutorialState is set. Next it applies
	/// isAbleToClickObject, and only then runs the callback.
	/// </summary>
	private void onClickObjectRoutine(MyObject myobj, Utils.MyCallback callback, Vector2 movePosOffset, bool bSkipCheckTutorialState = false) { // bSkipCheckTutorialState for click Depository/CrystalBall could be pass at any time.
		player.skipMoving();
		if(!bSkipCheckTutorialState && bTutorialEnabled) {
			showDisableUIMsg();
			return;
		}
		if(!isAbleToClickObject(myobj)) {
			return;
		}
		if(callback != null) {
			callback();
		}
	}

	/// <summary>
	/// The depository opens the stash list even during the tutorial.
	/// </summary>
	private void onClickDepository(MyObject myobj) {
		onClickObjectRoutine(myobj, delegate() {
			showStashItemListDlg();
		}, new Vector2(0, -9999), true);
	}

	/// <summary>
	/// Shows a reward video only when one is left after updating the count.
	/// </summary>
	private void onClickCrystallBall(MyObject myobj) {
		onClickObjectRoutine(myobj, delegate() {
			GameData.instance.updateRewardVideos();
			if(GameData.instance.remainRewardVideo > 0) {
				Singleton<ADManager>.Instance.showVideoAD();
			}
			else {
				growl("S_GROWL_NO_REWARD_VIDEO");
				SoundManager.playError();
			}
		}, new Vector2(0, -9999));
	}

	private void onClickPrizeCup(MyObject myobj) {
		onClickObjectRoutine(myobj, delegate() {
			achievementDlg.show();
		}, new Vector2(0, -9999));
	}

	private void onClickHandbook(MyObject myobj) {
		onClickObjectRoutine(myobj, delegate() {
			log(">>> click handbook...");
			monsterListDlg.setFunction(MonsterListDialog.Function.Handbook);
			monsterListDlg.show(MyDialog.AnimationMode.Slide, true);
		}, new Vector2(0, -9999));
	}

	public void doArena() {
		alert("S_ALERT_ARENA_DISABLED");
	}

	/// <summary>
	/// During the tutorial only the indicated button opens the equipment list, which then moves the
	/// tutorial to step 15.
	/// </summary>
	public void doShowEquipmentListDialog() {
		if(bTutorialEnabled && indicatedTarget != btnEquipment) {
			showDisableUIMsg();
			return;
		}
		if(tutorial.isActiveAndEnabled) {
			tutorial.gameObject.SetActive(false);
		}
		eqListDlg.show(MyDialog.AnimationMode.Slide, true);
        if(bTutorialEnabled) {
            clearIndicators();
            showTutorial(15);
        }
	}

	/// <summary>
	/// Opening the skill tree pauses the game; dialogDidHide resumes it on close.
	/// </summary>
	public void doShowSkillTreeDialog() {
		if(bTutorialEnabled) {
			showDisableUIMsg();
			return;
		}
		skillTreeDlg.show(MyDialog.AnimationMode.Slide, true);
		pause();
	}

	public void doShowAnalyticsDialog() {
		if(bTutorialEnabled) {
			showDisableUIMsg();
			return;
		}
		analyticsDlg.show(MyDialog.AnimationMode.Slide, true);
	}

	public bool isInEditMode() {
		return bEditMode;
	}

	/// <summary>
	/// Toggles edit mode. During the tutorial entering is allowed only at step 18 and leaving only
	/// at step 22.
	/// </summary>
	public void doSwitchEditMode() {
		if(bTutorialEnabled) {
			if(bEditMode) {
				if(tutorial.state != 22) {
					showDisableUIMsg();
					return;
				}
			}
			else {
				if(tutorial.state != 18) {
					showDisableUIMsg();
					return;
				}
			}
		}
		SoundManager.play("beep");
		bEditMode = !bEditMode;
		if(bPaused) {
			lblPaused.SetActive(false);
		}
		// Entering pauses everything and hides monsters, counter objects and navigation. It shows
		// the stash and grid, makes each placed equipment draggable, and re-marks its cells and
		// edges on freshly reset grids.
		if(bEditMode) {
			pause();
			hideAllMonsters();
			lblPaused.SetActive(false);
			weaponMaker.hide();
			armorMaker.hide();
			potionMaker.hide();
			crystalBall.SetActive(false);
			prizeCup.SetActive(false);
			handbook.SetActive(false);
			storeSign.SetActive(false);
			reviewBoard.SetActive(false);
			adBoard.SetActive(false);
			toolbar.SetActive(false);
			btnMarketArea.SetActive(false);
			btnMapArea.SetActive(false);
			hideEventButton();
			stashArea.SetActive(true);
			gridArea.SetActive(true);
			editModePanel.SetActive(true);
			showStashEquipments();
			resetGrids();
			foreach(EquipmentSprite eqs in equipments) {
				eqs.makeDraggable();
				checkGrids(eqs);
				checkEdgeGrids(eqs);
			}
			// Crafting panels are destroyed on entering; nothing here re-creates them on leaving.
			clearAllCraftingItemPanels();
			if(bTutorialEnabled) {
				showTutorial(19);
			}
		}
		else {
			// Leaving resumes the game, restores the pause icon and hidden objects, and removes
			// dragging. Market and map buttons return only for the tutorial stages already
			// finished.
			showAllMonsters();
			resume(false);
			Sprite iconSprite = Utils.getSpriteFromSheet("btn_pause");
			GameObject iconPause = btnPause.transform.Find("Image").gameObject;
			Utils.changeImage(iconPause, iconSprite);
			weaponMaker.show();
			armorMaker.show();
			potionMaker.show();
			crystalBall.SetActive(true);
			prizeCup.SetActive(true);
			handbook.SetActive(true);
			storeSign.SetActive(true);
			reviewBoard.SetActive(true);
			adBoard.SetActive(true);
			toolbar.SetActive(true);
			if(Tutorial.isFinishedBasic()) {
				btnMarketArea.SetActive(true);
			}
			if(Tutorial.isFinishedAdvance()) {
				btnMapArea.SetActive(true);
			}
			showEventButton();
			hideStashEquipments();
			stashArea.SetActive(false);
			gridArea.SetActive(false);
			editModePanel.SetActive(false);
			foreach(EquipmentSprite eqs in equipments) {
				eqs.removeDraggable();
			}
			updateToolbar();
            if(bTutorialEnabled) {
                showTutorial(23);
            }
		}
	}

	/// <summary>
	/// Scrolls the stash panel; a click while it is still animating is ignored. The left shift
	/// below works the same way.
	/// </summary>
	public void doShiftRightDisplayPanel() {
		SoundManager.play("beep");
		GameObject displayPanel = stashArea.transform.Find("Display Panel").gameObject;
		Scrollable st = displayPanel.GetComponent<Scrollable>();
		if(st != null && !st.isAnimating()) {
			st.shiftRight();
		}
	}

	public void doShiftLeftDisplayPanel() {
		SoundManager.play("beep");
		GameObject displayPanel = stashArea.transform.Find("Display Panel").gameObject;
		Scrollable st = displayPanel.GetComponent<Scrollable>();
		if(st != null && !st.isAnimating()) {
			st.shiftLeft();
		}
	}

	/// <summary>
	/// In the tutorial the material list opens only at step 5, with its GUI disabled, and step 6
	/// follows after 0.3 s.
	/// </summary>
	public void doShowMaterials() {
		if(bTutorialEnabled && tutorial.state != 5) {
			showDisableUIMsg();
			return;
		}
		showMaterialListDlg();
        if(bTutorialEnabled) {
            materialListDlg.disableGUI();
            clearIndicators();
            Utils.delayProcess(0.3f, delegate() {
                showTutorial(6);
            });
        }
	}

	/// <summary>
	/// In the tutorial the customer list opens only at step 60.
	/// </summary>
	public void doShowCustomers() {
		if(bTutorialEnabled) {
			if(tutorial.state != 60) {
				showDisableUIMsg();
				return;
			}
			clearIndicators();
		}
		monsterListDlg.setFunction(MonsterListDialog.Function.Normal);
		monsterListDlg.show(MyDialog.AnimationMode.Slide, true);
	}

	/// <summary>
	/// During a promotion this shows the seconds left; otherwise it offers a new one at 30 times
	/// the player's level, so level 4 costs 120.
	/// </summary>
	void onClickAdPanel(MyObject myobj) {
		onClickObjectRoutine(myobj, delegate() {
			if(GameData.instance.isInPromotion()) { // promotion is processing...
				int remainSecond = GameData.instance.remainPromotionTime;
				string msg = Utils.getString("S_ALERT_THERE_IS_ALREADY_A_PORMOTION", remainSecond);
				alert(msg);
			}
			else {
				Sprite coinSprite = Utils.getSpriteFromSheet("icon_gold");
				int cost = GENERATE_WILD_MONSTER_CHANCE * player.dataobj.level;
				string costStr = cost.ToString();
				confirmCust("S_CONFIRM_PROCESS_PROMOTION", confirmedPromotion, null, coinSprite, costStr);
			}
		}, new Vector2(0, -9999));
	}

	void onClickSign(MyObject myobj) {
		onClickObjectRoutine(myobj, delegate() {
			reviewListDlg.show(MyDialog.AnimationMode.Slide, true);
		}, new Vector2(0, -9999));
	}

	/// <summary>
	/// Opens or closes the shop after confirmation; ignored while the doors are still moving.
	/// </summary>
	void onClickSwitcher(MyObject myobj) {
		if(bDoorAnimating) {
			return;
		}
		onClickObjectRoutine(myobj, delegate() {
			string key = TempData.instance.bShopClosed ? "S_CONFIRM_OPEN_SHOP" : "S_CONFIRM_CLOSE_SHOP";
			confirm(key, confirmedSwitcher);
		}, new Vector2(0, -9999));
	}

	/// <summary>
	/// Flips the closed flag before moving the doors so updateDoorPos reads the new state. Closing
	/// sends every monster inside the shop away.
	/// </summary>
	private void confirmedSwitcher() {
		TempData.instance.bShopClosed = !TempData.instance.bShopClosed;
		bool bClosed = TempData.instance.bShopClosed;
		updateDoorPos(true);
		SoundManager.play("machine_2");
		resume(true);
		if(bClosed) {
			makeAllCustomersLeaving();
		}
	}

	/// <summary>
	/// Only monsters inside the shop are forced to leave; those still outside carry on.
	/// </summary>
	private void makeAllCustomersLeaving() {
		foreach(MonsterSprite ms in monsters) {
			if(ms.isInShop()) {
				ms.forceLeaving();
			}
		}
	}

	/// <summary>
	/// The doors slide over 5 s when animated. Their navigation obstacles are off while they move
	/// and afterwards follow whether the shop is closed. In the instant path the obstacle state follows whether
	/// the shop is closed, so an open shop lets monsters path through the doorway.
	/// </summary>
	private void updateDoorPos(bool bAnimation = false) {
		bool bClosed = TempData.instance.bShopClosed;
		// Closed doors meet at x = ±0.43; open doors rest at ±1.1, both at the same height.
		Vector2 leftDoorPos = bClosed ? new Vector2(-0.43f, -3.147f) : new Vector2(-1.1f, -3.147f);
		Vector2 rightDoorPos= bClosed ? new Vector2(0.43f, -3.147f) : new Vector2(1.1f, -3.147f);
		if(bAnimation) {
			bDoorAnimating = true;
			float duration = 5.0f;
			leftDoor.transform.DOMove(leftDoorPos, duration, false).SetEase(Ease.Linear);
			rightDoor.transform.DOMove(rightDoorPos, duration, false).SetEase(Ease.Linear);
			leftDoor.GetComponent<PolyNavObstacle>().enabled = false;
			rightDoor.GetComponent<PolyNavObstacle>().enabled = false;
			Utils.delayProcess(duration, delegate() {
				bDoorAnimating = false;
				leftDoor.GetComponent<PolyNavObstacle>().enabled = bClosed;
				rightDoor.GetComponent<PolyNavObstacle>().enabled = bClosed;
			});
		}
		else {
			leftDoor.transform.position = leftDoorPos;
			rightDoor.transform.position = rightDoorPos;
			leftDoor.GetComponent<PolyNavObstacle>().enabled = bClosed;
			rightDoor.GetComponent<PolyNavObstacle>().enabled = bClosed;
		}
	}

	public bool isShopClosed() {
		return TempData.instance.bShopClosed;
	}

	/// <summary>
	/// Returns true when the player is building an item of this maker's kind, and as a side effect
	/// walks the player to the maker.
	/// </summary>
	private bool isBuildingItemMaker(ItemMakerSprite maker) {
		bool bValue = false;
		Item it = player.getBuildingItem();
		if(it != null && maker != null) {
			if((it.kind == Item.Kind.Weapon && maker.dataobj.type == ItemMaker.Type.WeaponMaker) ||
			   (it.kind == Item.Kind.Armor && maker.dataobj.type == ItemMaker.Type.ArmorMaker) ||
			   (it.kind == Item.Kind.Potion && maker.dataobj.type == ItemMaker.Type.PotionMaker) ) {
				player.moveToTargetObject(maker.gameObject);
				bValue = true;
			}
		}
		return bValue;
	}

	/// <summary>
	/// Long press repeats this maker's last build once, unless the player is already building for
	/// it (then it just walks there).
	/// </summary>
	void onLongPressMaker(MyObject myobj) {
		ItemMakerSprite maker = myobj.GetComponent<ItemMakerSprite>();
		if(maker == null) {
			logWarning("cannot get the item maker sprite component!!!");
			return;
		}
		if(!isBuildingItemMaker(maker)) {
			Item lastit = null;
			if(maker == weaponMaker) {
				lastit = TempData.instance.lastBuildingWeapon;
			}
			else if(maker == armorMaker) {
				lastit = TempData.instance.lastBuildingArmor;
			}
			else if(maker == potionMaker) {
				lastit = TempData.instance.lastBuildingPotion;
			}
			if(lastit != null) {
				TempData.instance.remainBuildNumber = 1;
				readyToMakeItem(lastit);
				bHasTriggerMaker = true;
			}
		}
	}

	/// <summary>
	/// Click on a maker. If the maker is unbuilt, it offers to build it. If the player is not
	/// building for it, it opens its dialog. Otherwise it only shows a message. A click right after
	/// a long press is swallowed once.
	/// </summary>
	void onClickMaker(MyObject myobj) {
		ItemMakerSprite maker = myobj.GetComponent<ItemMakerSprite>();
		if(maker == null) {
			logWarning("cannot get the item maker sprite component!!!");
			return;
		}
		if(bHasTriggerMaker) {
			bHasTriggerMaker = false;
			return;
		}
		// During the tutorial only the weapon maker responds, and only at steps 11, 24 and 28.
		if(bTutorialEnabled) {
			if(maker != weaponMaker) {
				showDisableUIMsg();
				return;
			}
			else if(!(tutorial.state == 11 || tutorial.state == 24 || tutorial.state == 28)) {
				showDisableUIMsg();
				return;
			}
		}
		// Clicks are ignored while the maker's build animation runs.
		if(maker.bAnimating) {
			log("maker is animating...");
			return;
		}
		onClickObjectRoutine(myobj, delegate() {
			if(!maker.dataobj.isAlreadyBuilt()) {
				string key = Utils.getString("S_CONFIRM_BUILD_ITEM_MAKER", maker.dataobj.getName());
				Sprite coinSprite = Utils.getSpriteFromSheet("icon_gold");
				string costStr = maker.dataobj.getUpgradeCost().ToString();
				confirmCust(key, delegate() {
					confirmedUpgradeMaker(maker.dataobj, ItemMaker.Attribute.Unknown);
					if(bTutorialEnabled) {
						showTutorial(12);
					}
				}, null, coinSprite, costStr);
			}
			else if(!isBuildingItemMaker(maker)) {
				showItemMakerDlg(maker);
	            if(bTutorialEnabled) {
					Utils.delayProcess(0.3f, delegate() {
						showTutorial(25);
					});
	            }
			}
			else {
				growl("S_GROWL_CONTINUE_BUILDING_ITEM");
			}
		}, new Vector2(0, -0.1f), true);
	}

	/// <summary>
	/// Plays a 1.5-second magic effect ten sorting orders above the object.
	/// </summary>
	public void playCastMagicAnimation(GameObject gobj, float scale = 1.0f) {
		GameObject prefab = Resources.Load("Prefabs/anim_cast_magic_prefab", typeof(GameObject)) as GameObject;
		if(prefab != null) {
			GameObject plume = Instantiate<GameObject>(prefab);
			plume.transform.SetParent(transform);
			plume.name = "cast magic animation";
			plume.transform.localScale = new Vector2(scale, scale);
			plume.transform.position = gobj.transform.position;
			int so = Utils.getSortingOrder(gobj) + 10;
			Utils.setSortingOrder(plume, so);
			Destroy(plume, 1.5f);
		}
	}

	/// <summary>
	/// Maps maker data to its sprite; an unmatched type gives null.
	/// </summary>
	public ItemMakerSprite getItemMakerSpriteByData(ItemMaker maker) {
		ItemMakerSprite ims = null;
		switch(maker.type) {
		case ItemMaker.Type.WeaponMaker:
			ims = weaponMaker;
			break;
		case ItemMaker.Type.ArmorMaker:
			ims = armorMaker;
			break;
		case ItemMaker.Type.PotionMaker:
			ims = potionMaker;
			break;
		}
		return ims;
	}

	/// <summary>
	/// Maps an item kind to its maker sprite; other kinds give null. getTargetMakerByItem does the
	/// same from an item.
	/// </summary>
	public ItemMakerSprite getItemMakerSpriteByItemKind(Item.Kind kind) {
		ItemMakerSprite ims = null;
		switch(kind) {
		case Item.Kind.Weapon:
			ims = weaponMaker;
			break;
		case Item.Kind.Armor:
			ims = armorMaker;
			break;
		case Item.Kind.Potion:
			ims = potionMaker;
			break;
		}
		return ims;
	}

	/// <summary>
	/// Closes both maker dialogs and tries the upgrade. On success it plays 3 s of smoke, then
	/// redraws the maker and returns true. On failure it alerts about money after a 0.03 s delay
	/// and returns false.
	/// </summary>
	public bool confirmedUpgradeMaker(ItemMaker maker, ItemMaker.Attribute attr) {
		itemMakerDlg.hide(MyDialog.AnimationMode.Unknow, true);
		upgradeMakerDlg.hide(MyDialog.AnimationMode.Unknow, true);
		bool bDone = false;
		if(maker.upgrade(attr)) {
			showPlayerInfo(true);
			SoundManager.play("build");
			float duration = 3.0f;		// 3 seconds of smoke plume animation
			float scale = 1.0f;
			// The smoke is larger for a weapon maker past level 1, and the later magic effect is
			// larger for the weapon maker.
			if(maker.level > 1 && maker.type == ItemMaker.Type.WeaponMaker) {
				scale = 1.4f;
			}
			ItemMakerSprite ims = getItemMakerSpriteByData(maker);
			// bAnimating blocks maker clicks until the smoke ends and the display is redrawn.
			ims.bAnimating = true;
			var anim = playSmokePlumeAnimation(ims.transform.position, scale);
			Utils.setSortingOrder(anim, Utils.getSortingOrder(ims) + 5);
			Utils.delayProcess(duration, delegate() {
				Destroy(anim);
				ims.init();
				float caseScale = ims==weaponMaker ? 1.3f : 1.0f;
				updateItemMakerDisplay(ims);
				ims.bAnimating = false;
				// Level 1 after upgrading means the maker was just built, so the magic effect
				// plays only for real upgrades.
				if(maker.level > 1) {
					playCastMagicAnimation(ims.gameObject, caseScale);
					SoundManager.play("cast_magic_5");
				}
			});
			bDone = true;
		}
		else {
			hideMask();
			Utils.delayProcess(0.03f, delegate() {
				alert("S_ALERT_MONEY_IS_NOT_ENOUGH");
				SoundManager.playError();
			});
		}
		return bDone;
	}

	/// <summary>
	/// Charges 30 times the player's level and starts a promotion; otherwise alerts after 0.03 s.
	/// </summary>
	private void confirmedPromotion() {
		int curMoney = GameData.instance.playerData.money;
		int cost = GENERATE_WILD_MONSTER_CHANCE * player.dataobj.level;
		if(curMoney >= cost) {
			GameData.instance.playerData.decreaseMoney(cost);
			GameData.instance.startPromotion();
			showPlayerInfo(true);
			SoundManager.play("promotion");
			playFireworks(4);
		}
		else {
			Utils.delayProcess(0.03f, delegate() {
				alert("S_ALERT_MONEY_IS_NOT_ENOUGH");
				SoundManager.playError();
			});
		}
	}

	/// <summary>
	/// Checks the monster's foot position against both spawn areas.
	/// </summary>
	public bool isMonsterOnSpawnArea(MonsterSprite ms) {
		if(ms != null) {
			return isMonsterOnTheArea(ms, leftSpawnArea) || isMonsterOnTheArea(ms, rightSpawnArea);			
		}
		return false;
	}

	public bool isMonsterOnOutsideArea(MonsterSprite ms) {
		if(ms != null) {
			GameObject area = doorOutsideArea;
			return isMonsterOnTheArea(ms, area);
		}
		return false;
	}

	/// <summary>
	/// Uses the monster's foot position, so a sprite is inside when its feet are inside the area.
	/// </summary>
	public bool isMonsterOnTheArea(MonsterSprite ms, GameObject area) {
		if(ms != null && area != null) {
			Vector2 footPos = ms.getFootPos();
			return Utils.isPosInsideArea(footPos, area);
		}
		else {
			Utils.logWarning("monster sprite or area is null!");
		}
		return false;
	}

	/// <summary>
	/// Opens the prototype dialog for prototypes and the item info dialog for other items. During a
	/// tutorial indicator, only the indicated UI object may do this.
	/// </summary>
	public void onSelectItem(Item item, ItemInfoDialog.Mode mode) {
		GameObject currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;
		if(indicatedTarget != null && indicatedTarget != currentSelectedGameObject) {
			showDisableUIMsg();
			return;
		}
		if(item.bPrototype) {
			itemPrototypeDlg.show(this, item);
		}
		else {
			showItemInfo(item, mode);
		}
        if(bTutorialEnabled) {
            clearIndicators();
            if(tutorial.state == 26) {
                itemInfoDlg.disableGUI();
                Utils.delayProcess(0.3f, delegate() {
                    showTutorial(27);
                });
            }
        }
	}

	public void showItemMakerDlg(ItemMakerSprite ims) {
		itemMakerDlg.show(ims.dataobj);
	}

	public void hideItemMakerDlg() {
		itemMakerDlg.hide(MyDialog.AnimationMode.Unknow, true);
	}

	public void showUpgradeMakerDlg(ItemMaker maker) {
		upgradeMakerDlg.show(maker);
	}

	public void hideUpgradeMakerDlg() {
		upgradeMakerDlg.hide(MyDialog.AnimationMode.Unknow, true);
	}

	/// <summary>
	/// Lists the rack's appeared items, titled by its item kind; during the tutorial it moves to
	/// step 35.
	/// </summary>
	public void showItemListDlg(RackSprite rs) {
		if(rs == null) {
			logWarning("rack sprite is null!");
			return;
		}
		Rack rack = rs.getData();
		Item.Kind type = rack.acceptableItemKind;
		List<Item> items = rack.getAppearedItems();
		string title = null;
		switch(type) {
		case Item.Kind.Weapon:
			title = Utils.getString("S_SHOP_WEAPONS");
			break;
		case Item.Kind.Armor:
			title = Utils.getString("S_SHOP_ARMORS");
			break;
		case Item.Kind.Potion:
			title = Utils.getString("S_SHOP_POTIONS");
			break;
		}
		itemListDlg.show(title, items, ItemInfoDialog.Mode.Rack);
        if(bTutorialEnabled) {
            clearIndicators();
            showTutorial(35);
        }
	}

	/// <summary>
	/// Lists stash items that have not disappeared, with the remaining depository capacity in the
	/// title.
	/// </summary>
	public void showStashItemListDlg() {
		List<Item> stashItems = GameData.instance.getStashItems();
		List<Item> list = new List<Item>();
		foreach(Item it in stashItems) {
			if(!it.bDisappear) {
				list.Add(it);
			}
		}
		string title = Utils.getString("S_DEPOSITORY_ITEMS");
		int capacity = GameData.instance.getDepositoryCapacity();
		// Remaining capacity subtracts all stash items, including disappeared ones.
		int remainCapacity = capacity - stashItems.Count;
		title += " (" + remainCapacity + ")";
		itemListDlg.show(title, list, ItemInfoDialog.Mode.Depository);
		int level = GameData.instance.getToolLevel(BossItem.Type.Depository);
		GameObject upgradeBtn = itemListDlg.btnUpgrade;
		// Below depository level 5 the upgrade button shows, enabled and shining only when the
		// player's level meets the requirement for the next level.
		if(level < 5) {
			upgradeBtn.SetActive(true);
			int reqLevel = BossItem.getReqPlayerLevel(level);
			int playerLevel = GameData.instance.playerData.level;
			if(playerLevel < reqLevel) {
				Utils.disableButton(upgradeBtn);
			}
			else {
				Utils.enableButton(upgradeBtn);
				Utils.shineObject(upgradeBtn, 0.1f, 1.0f);
			}
		}
		else {
			upgradeBtn.SetActive(false);
		}
        if(bTutorialEnabled) {
            clearIndicators();
            showTutorial(35);
        }
	}

	/// <summary>
	/// Lists shop items for a picking mode. Transform targets come from the stash only; additives
	/// are filtered against the transform dialog's current target.
	/// </summary>
	public void showAllItemListDlg(ItemInfoDialog.Mode mode) {
		bool bOnlyEnabled = true;
		Item it = null;
		bool bStashItemOnly = false;
		string title = null;
		switch(mode) {
			case ItemInfoDialog.Mode.Decompose:
				title = Utils.getString("S_DECOMPOSER_ITEM_LIST_DLG_TITLE");
				break;
			case ItemInfoDialog.Mode.PickForRecommend:
				title = Utils.getString("S_RECOMMEND_ITEM_LIST_DLG_TITLE");
				break;
			case ItemInfoDialog.Mode.PickForTransformTarget:
				title = Utils.getString("S_CHOOSE");
				// Spacing between the translated words is added only for English.
				if(GameData.isEnglish) {
					title += " a ";
				}
				title += Utils.getString("S_TRANSFORMER_TARGET");
				bStashItemOnly = true;
				break;
			case ItemInfoDialog.Mode.PickForTransformAdditive:
				title = Utils.getString("S_CHOOSE");
				if(GameData.isEnglish) {
					title += " ";
				}
				title += Utils.getString("S_TRANSFORMER_ADDITIVE");
				if(transformDlg.isVisible()) {
					it = transformDlg.getTargetItem();
				}
				else {
					logWarning("transformDlg is not visible!");
				}
				break;
		}
		List<Item> items = GameData.instance.getAllShopItems(bOnlyEnabled, it, bStashItemOnly);
		itemListDlg.show(title, items, mode);
	}

	public void hideItemListDlg() {
		itemListDlg.hide(MyDialog.AnimationMode.Unknow, true);
	}

	public void showMaterialListDlg(bool bForChoose = false) {
		materialListDlg.bForChoose = bForChoose;
		materialListDlg.show(MyDialog.AnimationMode.Slide, true);
	}

	public void showEquipmentInfo(Equipment eq) {
		eqInfoDlg.show(eq);
	}

	public void showTransformDialog() {
		transformDlg.show(MyDialog.AnimationMode.Slide, true);
	}

	/// <summary>
	/// A picked material goes to the selected equipment only when it is a duplicator.
	/// </summary>
	public void didChooseMaterial(ItemMaterial.Type matType) {
		materialListDlg.hide(MyDialog.AnimationMode.Unknow, true);
		if(selectedEQ != null && selectedEQ.dataobj.type == Equipment.Type.Duplicator) {
			selectedEQ.setChosenMaterial(matType);
		}
	}

	/// <summary>
	/// Sends a picked item to its destination in priority order: a monster waiting for a
	/// recommendation, then a selected decomposer, then a selected transformer. A transformer
	/// refuses items already transformed.
	/// </summary>
	public void didChooseItem(Item item) {
		if(item == null) {
			logWarning("item is null!");
			return;
		}
		if(waitingRecommendMonster != null) {
			MonsterSprite ms = waitingRecommendMonster;
			if(ms.addChosenItem(item)) {
				hideItemListDlg();
				ms.talking();
				ms.speak("S_SPEAK_THANK_RECOMMEND");
				GameData.instance.increaseTotalRecommendItems();
				updatePrizeCupDisplay();
			}
		}
		else if(selectedEQ != null && selectedEQ.dataobj.type == Equipment.Type.Decomposer) {
			hideItemListDlg();
			selectedEQ.setChosenItem(item);
			SoundManager.play("something_dropped");
			resume(true);
		}
		else if(selectedEQ != null && selectedEQ.dataobj.type == Equipment.Type.Transformer) {
			if(!item.bTransformed) {
				hideItemListDlg();
				SoundManager.play("something_dropped");
				if(transformDlg.isVisible()) {
					transformDlg.didSelectItem(item);
				}
			}
			else {
				alert("S_ALERT_ITEM_ALREADY_TRANSFORMED");
				SoundManager.playError();
			}
		}
		else {
			logWarning("should not happen this!");
		}
	}

	public void hideMaterialListDlg() {
		materialListDlg.hide(MyDialog.AnimationMode.Unknow, true);
	}

	public void showMaterialInfoDlg(ItemMaterial.Type matType, Vector2 refPos) {
		materialInfoDlg.show(matType, refPos);
	}

	public void hideMaterialInfoDlg() {
		materialInfoDlg.hide(MyDialog.AnimationMode.Unknow, true);
	}

	/// <summary>
	/// Before a dialog hides, this closes the dialogs opened from it so no child stays on screen
	/// without its parent.
	/// </summary>
	protected override void dialogWillHide (MyDialog dlg) {
		base.dialogWillHide(dlg);
		if(dlg == monsterListDlg) {
			if(monsterInfoDlg.isVisible()) {
				monsterInfoDlg.hide(MyDialog.AnimationMode.Slide, false);
			}
			if(monsterHandbookDlg.isVisible()) {
				monsterHandbookDlg.hide(MyDialog.AnimationMode.Slide, false);
			}
			if(monsterEqDlg.isVisible()) {
				monsterEqDlg.hide(MyDialog.AnimationMode.Slide, false);
			}
		}
		if(dlg == monsterEqDlg) {
			if(enchantItemDlg.isVisible()) {
				enchantItemDlg.hide(MyDialog.AnimationMode.Slide, false);
			}
		}
		if(dlg == itemListDlg || dlg == itemMakerDlg) {
			if(itemInfoDlg.isVisible()) {
				itemInfoDlg.hide(MyDialog.AnimationMode.Slide, false);
			}
			if(itemPrototypeDlg.isVisible()) {
				itemPrototypeDlg.hide(MyDialog.AnimationMode.Slide, false);
			}
			// Closing the list during a recommendation cancels it: the monster may respond again,
			// and the game resumes.
			if(itemListDlg.getMode() == ItemInfoDialog.Mode.PickForRecommend && waitingRecommendMonster != null) {
				waitingRecommendMonster.resetHasResponsedFlag();
				waitingRecommendMonster = null;
				resume();
			}
		}
		if(dlg == itemMakerDlg) {
			if(upgradeMakerDlg.isVisible()) {
				upgradeMakerDlg.hide(MyDialog.AnimationMode.Unknow, true);
			}
		}
		if(dlg == materialListDlg) {
			if(materialInfoDlg.isVisible()) {
				materialInfoDlg.hide(MyDialog.AnimationMode.Slide, false);
			}
		}
		if(dlg == transformDlg) {
			if(itemListDlg.isVisible()) {
				itemListDlg.hide(MyDialog.AnimationMode.Slide, false);
			}
		}
	}

	/// <summary>
	/// Refreshes the score label and marks the review list for redraw.
	/// </summary>
	public void notifyReviewDataChanged() {
		showReviewScores();
		reviewListDlg.bUpdateDisplay = true;
	}

	/// <summary>
	/// Saves the player's and each monster's position and rebuilds the presented-monster list that
	/// initMonsters reads on the next start.
	/// </summary>
	private void saveMonsterPosition() {
		if(player != null) {
			player.savePositionInShop();
		}
		TempData.instance.clearPresentedMonsters();
		foreach(MonsterSprite ms in monsters) {
			ms.savePositionInShop();
			TempData.instance.addPresentedMonster(ms.dataobj);
		}
	}

	/// <summary>
	/// Nothing runs during the tutorial. Otherwise, going to background runs exitRoutine, and
	/// coming back resumes outside edit mode and reruns initRoutine only when the resume succeeds.
	/// </summary>
	protected override void OnApplicationPause(bool paused) {
		if(!bTutorialEnabled) {
			if(paused) {
				exitRoutine();
			}
			else {
				if(!bEditMode) {
					if(resume(false)) {
						initRoutine();
					}
				}
			}

			// base.OnApplicationPause(paused) must be called last!
			base.OnApplicationPause(paused);
		}
		else {
			Utils.log("it's in tutorial mode. so don't do anything.");
		}
	}

    /// <summary>
    /// Saves state on leaving the scene, except during the tutorial.
    /// </summary>
    public override void onExit() {
        if(!bTutorialEnabled) {
            exitRoutine();
            // base.onExit() must be called last!
            base.onExit();
        }
    }

	public void doViewEventInfo() {
		eventInfoDlg.show();
	}

	/// <summary>
	/// bLeaving prevents a second scene change from repeated clicks; doMap and doMarket use the
	/// same guard.
	/// </summary>
	public void doBack() {
		if(!bLeaving) {
			SoundManager.play("beep");
			bLeaving = true;
			Singleton<GameManager>.Instance.changeScene("MainScene", false);
		}
	}

	public override GameObject getPauseButton() {
		return btnPause;
	}

	// Pause button clicked..
	public override void doSwitchPause() {
		// During the tutorial the pause button works only when it is the indicated target.
		if(bTutorialEnabled && indicatedTarget != btnPause) {
			showDisableUIMsg();
			return;
		}
		base.doSwitchPause();
	}

	public void doMap() {
		if(bTutorialEnabled) {
			showDisableUIMsg();
			return;
		}
		if(!bLeaving) {
			SoundManager.play("beep");
			bLeaving = true;
			Singleton<GameManager>.Instance.changeScene("MapScene", false);
		}
	}

	/// <summary>
	/// During the tutorial the market opens only at step 40.
	/// </summary>
	public void doMarket() {
		if(bTutorialEnabled && tutorial.state != 40) {
			showDisableUIMsg();
			return;
		}
		if(!bLeaving) {
			SoundManager.play("beep");
			bLeaving = true;
			Singleton<GameManager>.Instance.changeScene("MarketScene", false);
		}
	}

	public void showEnchantItemDlg(Item item) {
		enchantItemDlg.show(item);
	}

	public ItemMakerSprite getTargetMakerByItem(Item it) {
		ItemMakerSprite ims = null;
		switch(it.kind) {
		case Item.Kind.Weapon:
			ims = weaponMaker;
			break;
		case Item.Kind.Armor:
			ims = armorMaker;
			break;
		case Item.Kind.Potion:
			ims = potionMaker;
			break;
		}
		return ims;
	}

	/// <summary>
	/// Creates a smoke plume on the effect layer and returns it so the caller can destroy it later;
	/// returns null when the prefab is missing.
	/// </summary>
	public GameObject playSmokePlumeAnimation(Vector2 pos, float scale = 1.0f) {
		GameObject prefab = Resources.Load("Prefabs/anim_smoke_plume_prefab", typeof(GameObject)) as GameObject;
		if(prefab != null) {
			GameObject plume = Instantiate<GameObject>(prefab);
			plume.transform.SetParent(effectLayer);
			plume.name = "Smoke Plume Animation";
			plume.transform.position = pos;
			plume.transform.localScale = new Vector2(scale, scale);
			SoundManager.play("smoke_puff");
			return plume;
		}
		return null;
	}

	/// <summary>
	/// A non-null event pauses the game and hides the event button while the event view is shown.
	/// </summary>
	private void showEvent(GameEvent ev) {
		if(ev != null) {
			pause();
			btnEvent.SetActive(false);
			eventView.show(ev);
		}
	}

	/// <summary>
	/// The event button appears, shining, only while GameData holds an event.
	/// </summary>
	public void showEventButton() {
		if(GameData.instance.getEvent() != null) {
			btnEvent.SetActive(true);
			Transform imgTr = btnEvent.transform.Find("Image");
			Utils.shineObject(imgTr.gameObject, 0.01f, 3.0f);
		}
	}

	public void hideEventButton() {
		btnEvent.SetActive(false);
	}

	/// <summary>
	/// Test helper: grants money and gems and 30 of each material in a set of type ids, then saves
	/// positions.
	/// </summary>
	public void doTest() {
		print("test...");
		increaseMoney(100000);
		GameData.instance.increaseGem(300);
		int randForMaterial = GENERATE_WILD_MONSTER_CHANCE;
		// Adds 30 each of type ids 100 to 109, 200 to 209 and 300 to 309, then 400 to 420.
		for(int i = 0; i < 10; i++) {
			ItemMaterial.Type matType = (ItemMaterial.Type)(100 + i);
			GameData.instance.increaseMaterial(matType, randForMaterial);
			matType = (ItemMaterial.Type)(200 + i);
			GameData.instance.increaseMaterial(matType, randForMaterial);
			matType = (ItemMaterial.Type)(300 + i);
			GameData.instance.increaseMaterial(matType, randForMaterial);
		}
		for(int i = 0; i < 21; i++) {
			ItemMaterial.Type matType = (ItemMaterial.Type)(400 + i);
			GameData.instance.increaseMaterial(matType, randForMaterial);
		}
		saveMonsterPosition();
		showPlayerInfo(true);
	}

	/// <summary>
	/// Test helper: puts one random weapon, armor and potion on racks with space. Their level is
	/// the player level divided by 10, plus 1 or 2.
	/// </summary>
	public void doTest2() {
		Weapon.Type wType = Weapon.getRandomType();
		// Player level 37 gives 3 + 1 or 2, so level 4 or 5, capped at 10 (5 for potions).
		int wLevel = player.dataobj.level / 10 + Utils.randomIntWithin(1, 2);
		if(wLevel > 10) {
			wLevel = 10;
		}
		Weapon wpn = Weapon.getInstance(wType, wLevel, Item.Quality.Unknown, true);
		RackSprite rs = getARandomRack(wpn.kind, true);
		if(rs != null) {
			rs.addItem(wpn);
		}
		else {
			log("there is no capable weapon rack...");
		}
		Armor.Type aType = Armor.getRandomType();
		int aLevel = player.dataobj.level / 10 + Utils.randomIntWithin(1, 2);
		if(aLevel > 10) {
			aLevel = 10;
		}
		Armor arm = Armor.getInstance(aType, aLevel, Item.Quality.Unknown, true);
		rs = getARandomRack(arm.kind, true);
		if(rs != null) {
			rs.addItem(arm);
		}
		else {
			log("there is no capable armor rack...");
		}
		Potion.Type pType = Potion.getRandomType();
		int pLevel = player.dataobj.level / 10 + Utils.randomIntWithin(1, 2);
		if(pLevel > 5) {
			pLevel = 5;
		}
		Potion ptn = Potion.getInstance(pType, pLevel, Item.Quality.Unknown, true);
		rs = getARandomRack(ptn.kind, true);
		if(rs != null) {
			rs.addItem(ptn);
		}
		else {
			log("there is no capable potion rack...");
		}
		showItems();
	}

	/// <summary>
	/// Test helper: adds ten random reviews and a customer with 10000 money and random gear, then
	/// clears garbage and tutorial indicators.
	/// </summary>
	public void doTest3() { // generate a monster & reviews...
		int maxVal = 0;
		for(int i = 0; i < 10; i++) {
			Review.Score score = (Review.Score)Utils.randomIntWithin(1, 5);
			maxVal = Utils.randomInt(100);
			Item it = null;
			if(maxVal < 33) {
				it = Weapon.getInstance(Weapon.Type.Unknown, 1, Item.Quality.Unknown, true);
			}
			else if(maxVal < 66) {
				it = Armor.getInstance(Armor.Type.Unknown, 1, Item.Quality.Unknown, true);
			}
			else {
				it = Potion.getInstance(Potion.Type.Unknown, 1, Item.Quality.Unknown, true);
			}
			string message = Review.generateMessageByScoreAndItem(score, it);
			Monster.Type type = Monster.getRandomMonsterType();
			byte rr = (byte)Utils.randomIntWithin(160, 255);
			byte gg = (byte)Utils.randomIntWithin(160, 255);
			byte bb = (byte)Utils.randomIntWithin(160, 255);
			Color32 colorPrototype = new Color32(rr, gg, bb, 255);
			Review r = Review.getInstance(type, 1, colorPrototype, message, score);
			GameData.instance.addReview(r);
		}
		notifyReviewDataChanged();
		Monster.Type mType = Monster.Type.Unknown;
		Monster m = Monster.getInstance(mType, GameData.instance.playerData.level, true);
		m.increaseMoney(10000);
		MonsterSprite ms = generateMonster(m);
		if(ms != null) {
			m.decideSpeedInShop();
			bool bApproved = true;
			if(bApproved) {
				int monsterLevel = ms.dataobj.level;
				int level = 1;
				Weapon wpn = Weapon.getInstance(Weapon.Type.Unknown, level, Item.Quality.Unknown, true);
				ms.dataobj.feedItem(wpn);
				// Each of armor types 1 to 8 goes on the monster in one of two Utils.chance(50)
				// outcomes, with durability 0 to 9.
				for(int i = 0; i < 8; i++) {
					if(Utils.chance(50)) {
						Armor.Type at = (Armor.Type)(i + 1);
						Armor arm = Armor.getInstance(at, level, Item.Quality.Unknown, true);
						arm.durability = Utils.randomInt(10);
						ms.dataobj.feedItem(arm);
					}
				}
				// Potion level is monster level / 20 + 1, so a level 45 monster gets level 3
				// potions.
				level = monsterLevel / 20 + 1;
				for(int i = 0; i < 4; i++) {
					Potion ptn = Potion.getInstance(Potion.Type.Unknown, level, Item.Quality.Unknown, true);
					ms.dataobj.feedItem(ptn);
				}
			}
			ms.dataobj.feedAttr();
			GameData.instance.addCustomer(ms.dataobj);
			ms.showSign();
			updateMonsterListDialogDisplay();
		}
		clearGarbages();
		Utils.clearAllTempObjects();
		clearIndicators();
		hideTargetedMask();
	}

	/// <summary>
	/// Test helper: on first use it covers the screen and lines up 20 regular and 9 further monster
	/// types, five per row. After that, each call plays the animation chosen by testingIndex modulo
	/// 5 on all of them.
	/// </summary>
	private void testingMonsterAnimation(bool bCloser = false) {
		toolbar.gameObject.SetActive(false);
		int sortingOrder = 30000;
		if(testingMonsterList.Count == 0) {
			Sprite sprite = Utils.getSpriteFromSheet("white_block");
			GameObject mask = Utils.createSpriteGameObject(sprite);
			mask.name = "Temp Mask";
			mask.transform.localScale = new Vector2(30, 30);
			Utils.setColor(mask, new Color32(0, 0, 0, 200));
			Utils.setSortingOrder(mask, sortingOrder);
			float interval = 1.5f;
			for(int i = 0; i < 20; i++) {
				Monster.Type type = (Monster.Type)(i + 1);
				Monster m = Monster.getInstance(type, 1, true);
				MonsterSprite ms = generateMonster(m);
				Destroy(ms.GetComponent<PolyNavAgent>());
				// Columns are 1.0 apart, or 0.4 with bCloser; rows are 1.5 apart.
				float x = -2.0f + (i % 5) * (bCloser ? 0.4f : 1.0f);
				float y = -5.0f + ( (int)(i / 5) ) * interval;
				ms.transform.position = new Vector2(x, y);
				ms.deactivate();
				testingMonsterList.Add(ms);
			}
			for(int i = 0; i < 9; i++) {
				Monster.Type type = (Monster.Type)(i + 1 + 1000);
				Monster m = Monster.getInstance(type, 1, true);
				MonsterSprite ms = generateMonster(m);
				Destroy(ms.GetComponent<PolyNavAgent>());
				float x = -2.0f + (i % 5) * (bCloser ? 0.4f : 1.0f);
				float y = 1.0f + ( (int)(i / 5) ) * interval;
				ms.transform.position = new Vector2(x, y);
				ms.deactivate();
				testingMonsterList.Add(ms);
			}
			Utils.delayProcess(0.1f, delegate() {
				foreach(MonsterSprite ms in testingMonsterList) {
					ms.setSortingOrder(sortingOrder + 1);
				}
			});
		}
		foreach(MonsterSprite ms in testingMonsterList) {
			switch(testingIndex % 5) {
				case 0:
					ms.take();
					break;
				case 1:
					ms.walk();
					break;
				case 2:
					ms.idle();
					break;
				case 3:
					ms.die(false);
					break;
				case 4:
					ms.stand();
					break;
			}
			ms.setSortingOrder(sortingOrder + 1);
		}
	}

	/// <summary>
	/// Starts the thief tutorial once, after every tutorial is finished, by counting the tip as
	/// shown.
	/// </summary>
	public void showThiefTutorial() {
		if(Tutorial.isFinishedAll()) {
			int count = GameData.instance.getTipCount(THIEF_TUTORIAL_KEY);
			if(count == 0) {
                GameData.instance.increaseTipCount(THIEF_TUTORIAL_KEY);
                tutorial.start(1000);
            }
		}
	}

	/// <summary>
	/// Test helper: unlocks a random creature type and learns a random weapon and armor at level 2
	/// to 10 and a potion at level 2 to 5.
	/// </summary>
	protected override void testing() {
		base.testing();
		Utils.clearAllTempObjects();
		Monster.Type type = Monster.getRandomMonsterType();
		GameData.instance.unlockCreatureType(type);
		Weapon.Type wType = Weapon.getRandomType();
		int level = Utils.randomIntWithin(2, 10);
		GameData.instance.learnWeaponPrototype(wType, level);
		Armor.Type aType = Armor.getRandomType();
		level = Utils.randomIntWithin(2, 10);
		GameData.instance.learnArmorPrototype(aType, level);
		Potion.Type pType = Potion.getRandomType();
		level = Utils.randomIntWithin(2, 5);
		GameData.instance.learnPotionPrototype(pType, level);
	}
}
