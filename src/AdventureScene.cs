using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One trip into TempData.currLand with TempData.companions. The land is built by MazeGenerator
/// (dirt, walls, fog); the player and the companions start in the first tile, the humans of the land
/// (and its boss) wait in the others, with monsters to recruit, chests, trees, rocks and herbs. The
/// exit lies in the last tile. Two sides fight: the player's (player, companions, their summons) and
/// the humans (with their summons). Picked-up loot is kept in GameData's picked* values and paid out
/// by processShowResult when the player leaves (all of it) or dies (40%).
/// </summary>
public class AdventureScene : MyScene {
	public static AdventureScene instance = null;

	private const int TUTORIAL_STATE = 150;				// first step of the adventure tutorial
	private const float RESULT_DELAY = 2.5f;			// the result shows this long before the map
	private const float PLAYER_DEAD_DELAY = 1.5f;
	private const float FINAL_STORY_DELAY = 1.0f;
	private const float NEXT_WAVE_DELAY = 3.0f;
	private const float RESURRECT_ANIM_DURATION = 1.0f;
	private const float SPOT_OFFSET = 1.5f;				// exit/portal/player spots from a tile's centre
	private const float SPAWN_RANGE = 0.5f;				// summons and illusions appear around the caster
	private const int SECRET_WORLD_DIMENSION = 3;		// the secret world is a 3x3 field of tiles
	private const int SECRET_WORLD_EXTRA_LEVEL = 5;

	public GameObject bloodyMask;
	public GameObject btnCommand;
	public GameObject btnBribe;
	public GameObject btnTotem;
	public GameObject btnPause;
	public MagicSystem magicSystem;

	private Land land;
	private MazeGenerator maze;
	private List<MonsterSprite> monsters = new List<MonsterSprite>();	// the player's side (player included)
	private List<MonsterSprite> humans = new List<MonsterSprite>();		// the enemies
	private Dictionary<MonsterSprite, Monster> teamDic = new Dictionary<MonsterSprite, Monster>();	// companions and recruits
	private List<Monster> joinedMonsters = new List<Monster>();
	private List<Monster.Type> metBosses = new List<Monster.Type>();
	private List<Monster.Type> killedBosses = new List<Monster.Type>();
	private GameObject draggingArrow;
	private Gold bribeGold;
	private Carriage carriage;
	private House house;
	private Portal portal;
	private int wave = 0;

	#region MonoBehaviour methods

	protected override void Awake() {
		base.Awake();
		if (instance == null) {
			instance = this;
		}
		else if (instance != this) {
			Destroy(gameObject);
		}
	}

	protected override void Start() {
		base.Start();
		playerInfoPanel.gameObject.SetActive(true);
		bloodyMask.SetActive(false);

		land = TempData.instance.currLand;
		if (land == null) {
			// developer's battle test: a small first land
			land = Land.getInstance(1);
			land.initResourceAmount();
		}
		// a secret world goes on with the loot and stats of the land it was entered from
		if (!land.bSecretWorld) {
			GameData.instance.clearPickedResource();
			TempData.instance.clearKillCountDic();
			TempData.instance.clearEarnedExpDic();
		}

		buildLand();
		initPlayer();
		initCompanions();
		initEnemies();
		initAllies();
		initChests();
		initResources();
		initQuestObject();
		createTriggerable<ExitArea>("ExitArea", getFinalTilePos() + new Vector2(0, SPOT_OFFSET));

		foreach (MonsterSprite ms in getAllSprites()) {
			ms.activate();
		}

		SoundManager.playBGM("BGM_adventure");

		// the adventure tutorial follows the map's (saved at 115)
		if (Tutorial.isFinishedAdvance() && GameData.instance.tutorialState < TUTORIAL_STATE) {
			displayTutorialMode();
		}
	}

	#endregion

	#region Building the land

	void buildLand() {
		GameObject layer = new GameObject("Land");
		layer.transform.SetParent(transform);

		maze = new MazeGenerator();
		maze.parentLayer = layer.transform;
		if (land.bSecretWorld) {
			maze.mode = MazeGenerator.Mode.Dimension;
			maze.dimension = SECRET_WORLD_DIMENSION;
		}
		else {
			maze.mode = MazeGenerator.Mode.Normal;
			maze.sectors = land.sectors;
		}
		maze.assignType(land.type);
		maze.generate();
	}

	void initPlayer() {
		Vector2 pos = (Vector2)maze.getDirtByIndex(0).transform.position - new Vector2(0, SPOT_OFFSET);
		createPlayer(pos);
		player.adventureScene = this;
		assignCallbacks(player);
		player.onRemoveFogCB = maze.removeFogAt;
		player.resetWalkSpeed();
		monsters.Add(player);
		player.makeCameraFollow();
	}

	void initCompanions() {
		List<Monster> list = TempData.instance.companions;
		if (list == null) {
			return;
		}
		foreach (Monster m in list) {
			MonsterSprite ms = createCreature<MonsterSprite>("Monster", m, player.getFootPos(), false);
			if (ms != null) {
				ms.assignBoss(player);
				teamDic[ms] = m;
			}
		}
	}

	void initEnemies() {
		if (land.quest != null && land.quest.type == Quest.Type.Attack_Village) {
			// the village is attacked in waves instead
			spawnWave();
			return;
		}
		for (int i = 0; i < land.enemyCount; i++) {
			createHuman(getRandomEnemyType(), land.getRandomMonsterLevel(), getRandomPos(true), false);
		}
		// the land's boss guards the last tile until it is killed once
		Monster.Type bossType = GameManager.getBossTypeByIndex(land.index);
		if (!land.bSecretWorld && !land.bFromQuest && bossType != Monster.Type.Unknown && !GameData.instance.isBossKilled(bossType)) {
			Vector2 pos = maze.getARandomPosInTile(maze.getDirtByIndex(maze.getDirtCount() - 1));
			createHuman(bossType, land.maxMonsterLv, pos, true);
		}
	}

	// monsters met on the way, who join the player after a talk
	void initAllies() {
		for (int i = 0; i < land.allyCount; i++) {
			Monster m = Monster.getInstance(Monster.getRandomMonsterType(), land.getRandomMonsterLevel());
			MonsterSprite ms = createCreature<MonsterSprite>("Monster", m, getRandomPos(true), false);
			if (ms != null) {
				ms.bAlly = true;
			}
		}
	}

	void initChests() {
		for (int i = 0; i < land.chestCount; i++) {
			Chest chest = Chest.getInstance(this, land.chestQuality);
			if (chest != null) {
				placeObject(chest, getRandomPos(false));
				chest.initContent();
				chest.initSortingOrder();
			}
		}
	}

	void initResources() {
		for (int i = 0; i < land.treeCount; i++) {
			createResource("tree_" + (Utils.randomInt(Tree.TOTAL_TYPE) + 1), ResourceObject.Type.Tree,
			               pickMaterial(land.woodTypes, ItemMaterial.getRandomWood()));
		}
		for (int i = 0; i < land.rockCount; i++) {
			createResource("rock_" + (Utils.randomInt(Rock.TOTAL_TYPE) + 1), ResourceObject.Type.Rock,
			               pickMaterial(land.oreTypes, ItemMaterial.getRandomOre()));
		}
		for (int i = 0; i < land.herbCount; i++) {
			ItemMaterial herb = createMaterial(pickMaterial(land.herbTypes, ItemMaterial.getRandomHerb()), getRandomPos(false));
			if (herb != null) {
				herb.initSortingOrder();
			}
		}
		for (int i = 0; i < land.goldCount; i++) {
			Gold gold = Gold.getInstanceByLv(land.minMonsterLv);
			if (gold != null) {
				gold.adventureScene = this;
				placeObject(gold, getRandomPos(false));
				gold.initSortingOrder();
			}
		}
	}

	void createResource(string prefabName, ResourceObject.Type type, ItemMaterial.Type matType) {
		// the prefab carries its Tree or Rock script
		GameObject prefab = Utils.getPrefab(prefabName);
		if (prefab != null) {
			if (type == ResourceObject.Type.Tree) {
				prefab.GetComponent<Tree>();
			}
			else {
				prefab.GetComponent<Rock>();
			}
		}
		ResourceObject ro = ResourceObject.getInstance(prefabName, this);
		if (ro != null) {
			ro.type = type;
			ro.matType = matType;
			ro.decideAmount();
			placeObject(ro, getRandomPos(false));
			ro.initSortingOrder();
		}
	}

	// the quest's carriage (loot) or village house (defence) stands in the last tile
	void initQuestObject() {
		if (land.quest == null) {
			return;
		}
		Chest chest = null;
		if (land.quest.type == Quest.Type.Loot) {
			carriage = Carriage.getInstance(this);
			chest = carriage;
		}
		else if (land.quest.type == Quest.Type.Attack_Village) {
			house = House.getInstance(this);
			chest = house;
		}
		if (chest != null) {
			placeObject(chest, getFinalTilePos());
			chest.initContent();
			chest.initSortingOrder();
		}
	}

	void spawnWave() {
		if (bLeaving) {
			return;
		}
		int count = Quest.decideNextWaveEnemyCount(wave);
		for (int i = 0; i < count; i++) {
			MonsterSprite ms = createHuman(getRandomEnemyType(), land.getRandomMonsterLevel(), getRandomPos(false), false);
			if (ms != null && wave > 0 && !isPaused()) {
				ms.activate();
			}
		}
	}

	MonsterSprite createHuman(Monster.Type type, int level, Vector2 pos, bool bBoss) {
		Monster m = Monster.getInstance(type, level);
		if (bBoss) {
			m.bBoss = true;
			m.feedBossAttrAndItems();
		}
		else {
			m.feedHumanItems();
		}
		return createCreature<MonsterSprite>("Monster", m, pos, true);
	}

	/// <summary>
	/// Makes a creature from "Prefabs/" + prefabName for the scene: humans go to the enemy side,
	/// everything else to the player's side.
	/// </summary>
	T createCreature<T>(string prefabName, Monster data, Vector2 pos, bool bHumanSide) where T : MonsterSprite {
		GameObject prefab = Utils.getPrefab(prefabName);
		if (prefab == null) {
			logWarning("cannot get the prefab: " + prefabName);
			return null;
		}
		GameObject obj = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
		obj.transform.SetParent(monsterLayer);
		obj.name = data.type.ToString();
		T ms = obj.GetComponent<T>();
		data.prepareForAdventure();
		ms.initWithData(data);
		ms.adventureScene = this;
		ms.bHuman = bHumanSide;
		assignCallbacks(ms);
		ms.setFootPos(pos);
		ms.pivotPos = pos;
		if (bHumanSide) {
			humans.Add(ms);
			ms.hurtDic = new Dictionary<MonsterSprite, int>();
		}
		else {
			monsters.Add(ms);
		}
		return ms;
	}

	void assignCallbacks(MonsterSprite ms) {
		ms.getPlayerCB = getPlayer;
		ms.getMonstersCB = getMonsters;
		ms.getHumansCB = getHumans;
		ms.onJoinCB = onJoin;
		ms.onHurtCB = onHurt;
		ms.onDeadCB = onDead;
		ms.onClickCB = onMonsterClicked;
	}

	T createTriggerable<T>(string prefabName, Vector2 pos) where T : TriggerableObject {
		GameObject prefab = Utils.getPrefab(prefabName);
		if (prefab == null) {
			logWarning("cannot get the prefab: " + prefabName);
			return null;
		}
		GameObject obj = Instantiate(prefab) as GameObject;
		obj.name = prefabName;
		T script = obj.GetComponent<T>();
		script.adventureScene = this;
		placeObject(script, pos);
		script.initSortingOrder();
		return script;
	}

	void placeObject(MyObject obj, Vector2 pos) {
		obj.transform.SetParent(objectLayer);
		obj.transform.position = pos;
	}

	Vector2 getRandomPos(bool bSkipFirstTile) {
		Tile tile = maze.getARandomDirt(bSkipFirstTile && maze.getDirtCount() > 1);
		return maze.getARandomPosInTile(tile);
	}

	Vector2 getFinalTilePos() {
		return maze.getDirtByIndex(maze.getDirtCount() - 1).transform.position;
	}

	Monster.Type getRandomEnemyType() {
		if (land.enemyTypes.Count > 0) {
			return land.enemyTypes[Utils.randomInt(land.enemyTypes.Count)];
		}
		return Monster.getRandomHumanType();
	}

	ItemMaterial.Type pickMaterial(List<ItemMaterial.Type> list, ItemMaterial.Type defaultType) {
		if (list.Count > 0) {
			return list[Utils.randomInt(list.Count)];
		}
		return defaultType;
	}

	void displayTutorialMode() {
		bTutorialEnabled = true;
		btnCommand.SetActive(false);
		btnBribe.SetActive(false);
		btnTotem.SetActive(false);
		btnPause.SetActive(false);
		tutorial.start(TUTORIAL_STATE);
	}

	#endregion

	#region Layers and context

	public Transform getEffectLayer() {
		return effectLayer;
	}

	public Transform getObjectLayer() {
		return objectLayer;
	}

	public Land getLand() {
		return land;
	}

	public Const.Command getCommand() {
		return TempData.instance.command;
	}

	public List<MonsterSprite> getMonsters() {
		return monsters;
	}

	public List<MonsterSprite> getHumans() {
		return humans;
	}

	// a random companion (for the tutorial's pointer)
	public MonsterSprite getRandomMonster() {
		List<MonsterSprite> list = new List<MonsterSprite>();
		foreach (MonsterSprite ms in monsters) {
			if (ms != null && ms != player && !ms.bAlly && ms.isAlive() && ms.dataobj.isMonster()) {
				list.Add(ms);
			}
		}
		if (list.Count > 0) {
			return list[Utils.randomInt(list.Count)];
		}
		return null;
	}

	List<MonsterSprite> getAllSprites() {
		List<MonsterSprite> list = new List<MonsterSprite>(monsters);
		list.AddRange(humans);
		list.RemoveAll(x => x == null);
		return list;
	}

	#endregion

	#region Targeting

	// ms's side (bFriendly) or the other side
	List<MonsterSprite> getSide(MonsterSprite ms, bool bFriendly) {
		bool bHumanSide = (ms.bHuman == bFriendly);
		return bHumanSide ? humans : monsters;
	}

	/// <summary>
	/// The creatures of the list within range of ms's feet (any range when range is negative).
	/// Monsters not yet recruited belong to no side.
	/// </summary>
	List<MonsterSprite> getTargetsWithin(MonsterSprite ms, List<MonsterSprite> list, float range, bool bIncludeDead, bool bIncludeSelf) {
		List<MonsterSprite> result = new List<MonsterSprite>();
		Vector2 pos = ms.getFootPos();
		foreach (MonsterSprite target in list) {
			if (target == null || target.bAlly) {
				continue;
			}
			if ((target == ms && !bIncludeSelf) || (!bIncludeDead && !target.isAlive())) {
				continue;
			}
			if (range >= 0 && Utils.getDistance(pos, target.getFootPos()) > range) {
				continue;
			}
			result.Add(target);
		}
		return result;
	}

	public List<MonsterSprite> getHostileTargetsWithin(MonsterSprite ms, float range, bool bIncludeDead) {
		return getTargetsWithin(ms, getSide(ms, false), range, bIncludeDead, false);
	}

	public List<MonsterSprite> getFriendlyTargetsWithin(MonsterSprite ms, float range, bool bIncludeDead, bool bIncludeSelf = false) {
		return getTargetsWithin(ms, getSide(ms, true), range, bIncludeDead, bIncludeSelf);
	}

	// friends that are neither summoned nor illusions
	public List<MonsterSprite> getFriendlyNonSummonedFakeTargetsWithin(MonsterSprite ms, float range, bool bIncludeDead, bool bIncludeSelf) {
		List<MonsterSprite> list = getFriendlyTargetsWithin(ms, range, bIncludeDead, bIncludeSelf);
		list.RemoveAll(x => x.bSummoned || x.bFake);
		return list;
	}

	public List<MonsterSprite> getFriendlyTargets(MonsterSprite ms, bool bIncludeDead, bool bIncludeSelf) {
		return getTargetsWithin(ms, getSide(ms, true), -1f, bIncludeDead, bIncludeSelf);
	}

	public List<MonsterSprite> getTargetsAttackableFromList(List<MonsterSprite> list) {
		List<MonsterSprite> result = new List<MonsterSprite>();
		foreach (MonsterSprite ms in list) {
			if (ms != null && ms.isAttackable()) {
				result.Add(ms);
			}
		}
		return result;
	}

	public MonsterSprite getClosestTargetFromList(List<MonsterSprite> list, MonsterSprite ms) {
		MonsterSprite closest = null;
		float minDist = float.MaxValue;
		Vector2 pos = ms.getFootPos();
		foreach (MonsterSprite target in list) {
			float dist = Utils.getDistance(pos, target.getFootPos());
			if (dist < minDist) {
				minDist = dist;
				closest = target;
			}
		}
		return closest;
	}

	MonsterSprite getARandomTarget(List<MonsterSprite> list, bool bAttackable, List<MonsterSprite> exceptList) {
		List<MonsterSprite> candidates = new List<MonsterSprite>();
		foreach (MonsterSprite ms in list) {
			if ((!bAttackable || ms.isAttackable()) && (exceptList == null || !exceptList.Contains(ms))) {
				candidates.Add(ms);
			}
		}
		if (candidates.Count > 0) {
			return candidates[Utils.randomInt(candidates.Count)];
		}
		return null;
	}

	public MonsterSprite getARandomAttackableHostileTargetWithin(MonsterSprite ms, float range, List<MonsterSprite> exceptList = null) {
		return getARandomTarget(getHostileTargetsWithin(ms, range, false), true, exceptList);
	}

	public MonsterSprite getARandomAttackableFriendlyTargetWithin(MonsterSprite ms, float range, List<MonsterSprite> exceptList) {
		return getARandomTarget(getFriendlyTargetsWithin(ms, range, false, true), true, exceptList);
	}

	public MonsterSprite getARandomAliveFriendlyTargetWithin(MonsterSprite ms, float range, List<MonsterSprite> exceptList) {
		return getARandomTarget(getFriendlyTargetsWithin(ms, range, false, true), false, exceptList);
	}

	#endregion

	#region Spawning

	public ItemMaterial createMaterial(ItemMaterial.Type type, Vector3 pos) {
		ItemMaterial mat = ItemMaterial.getInstance(type);
		if (mat != null) {
			mat.adventureScene = this;
			placeObject(mat, pos);
		}
		return mat;
	}

	// ac is the strength the magic rolled; the creature gets it as its level
	public SummonedCreature createSummonedCreature(MonsterSprite caster, Monster.Type type, int ac, int effectTime) {
		Monster m = Monster.getInstance(type, Mathf.Clamp(ac, 1, Monster.MAX_LEVEL));
		SummonedCreature sc = createCreature<SummonedCreature>("SummonedCreature", m, getPosAround(caster), caster.bHuman);
		if (sc != null) {
			sc.bSummoned = true;
			sc.summoner = caster;
			sc.summonedRemainTime = effectTime;
		}
		return sc;
	}

	/// <summary>
	/// Copies of ms with hpFactor of its max hp that wander about to draw the enemies; they vanish
	/// after duration seconds or when ms dies.
	/// </summary>
	public List<MonsterSprite> createIllusions(MonsterSprite ms, int count, float hpFactor, int duration) {
		List<MonsterSprite> list = new List<MonsterSprite>();
		for (int i = 0; i < count; i++) {
			Monster m = Monster.getInstance(ms.dataobj.type, ms.dataobj.level);
			m.hp = Mathf.Max(1, Mathf.RoundToInt(ms.dataobj.maxHp * hpFactor));
			MonsterSprite illusion = createCreature<MonsterSprite>("Monster", m, getPosAround(ms), ms.bHuman);
			if (illusion != null) {
				illusion.bFake = true;
				illusion.bSummoned = true;
				illusion.summoner = ms;
				illusion.summonedRemainTime = duration;
				illusion.playSmokeAnimation(i == 0);
				illusion.activate();
				list.Add(illusion);
			}
		}
		return list;
	}

	Vector2 getPosAround(MonsterSprite ms) {
		Vector2 pos = ms.getFootPos();
		pos.x += Utils.randomWithin(-SPAWN_RANGE, SPAWN_RANGE);
		pos.y += Utils.randomWithin(-SPAWN_RANGE, SPAWN_RANGE);
		return pos;
	}

	public void playResurrectAnimation(Vector3 pos, int sortingOrder) {
		GameObject obj = Utils.createAnimationGameObject("anim_resurrect_1", "resurrect-anim", "anim_atlas");
		obj.name = "Resurrect Animation";
		obj.transform.SetParent(effectLayer);
		obj.transform.position = pos;
		Utils.setSortingOrder(obj, sortingOrder);
		Destroy(obj, RESURRECT_ANIM_DURATION);
	}

	public bool removeHuman(MonsterSprite ms) {
		return humans.Remove(ms);
	}

	public bool removeMonster(MonsterSprite ms) {
		teamDic.Remove(ms);
		return monsters.Remove(ms);
	}

	#endregion

	#region Dragging arrow (orders by dragging a creature)

	public void createDraggingArrow(Color color) {
		removeDraggingArrow();
		draggingArrow = Utils.createSpriteGameObject("dragging_arrow");
		draggingArrow.name = "Dragging Arrow";
		draggingArrow.transform.SetParent(effectLayer);
		Utils.setColor(draggingArrow, color);
		Utils.setSortingOrder(draggingArrow, 32000);
	}

	// The arrow is stretched from the creature's feet to the pointer.
	public void updateDraggingArrow(Vector2 from, Vector3 mousePos) {
		if (draggingArrow == null) {
			return;
		}
		Vector2 diff = (Vector2)mousePos - from;
		draggingArrow.transform.position = from + diff / 2f;
		float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
		draggingArrow.transform.rotation = Quaternion.Euler(0, 0, angle);
		float width = Utils.getSpriteActualSize(draggingArrow).x;
		float scaleX = (width > 0) ? diff.magnitude / width : 1f;
		draggingArrow.transform.localScale = new Vector3(scaleX, 1f, 1f);
	}

	public bool isDraggingArrowExisted() {
		return draggingArrow != null;
	}

	public void removeDraggingArrow() {
		if (draggingArrow != null) {
			Destroy(draggingArrow);
			draggingArrow = null;
		}
	}

	#endregion

	#region Player and creatures

	public void makePlayerGoToTarget(GameObject target) {
		player.moveToTargetObject(target);
		onPlayerMoving();
	}

	// the companions following the player go along
	public void onPlayerMoving() {
		foreach (MonsterSprite ms in monsters) {
			if (ms != null && ms != player && ms.boss == player && ms.isAlive()) {
				ms.onBossMoving();
			}
		}
	}

	// a tap on a monster met on the way sends the player to talk with it
	void onMonsterClicked(MyObject obj) {
		MonsterSprite ms = obj as MonsterSprite;
		if (ms != null && ms.bAlly) {
			makePlayerGoToTarget(ms.gameObject);
		}
	}

	void onJoin(MonsterSprite ms) {
		teamDic[ms] = ms.dataobj;
		joinedMonsters.Add(ms.dataobj);
		ms.reProcessNextActionRoutine();
	}

	// a hit wakes a creature that is not acting yet
	void onHurt(MonsterSprite ms, int dmg) {
		if (!ms.bActive && !isPaused() && ms.isAlive()) {
			ms.activate();
		}
	}

	void onDead(MonsterSprite ms) {
		if (ms == player) {
			Utils.delayProcess(PLAYER_DEAD_DELAY, () => {
				showResult(true);
			}, this);
		}
		else if (ms.bHuman && !ms.bSummoned && !ms.bFake) {
			if (ms.dataobj.bBoss && !killedBosses.Contains(ms.dataobj.type)) {
				killedBosses.Add(ms.dataobj.type);
			}
			if (isAllEnemiesDead()) {
				onAllEnemiesDead();
			}
		}
	}

	// A cleared carriage is looted, a defended village gives its thanks before the next wave, and a
	// cleared land opens a portal to its secret world beside the exit.
	void onAllEnemiesDead() {
		if (carriage != null) {
			carriage.open();
		}
		else if (house != null) {
			house.open();
			wave++;
			Utils.delayProcess(NEXT_WAVE_DELAY, spawnWave, this);
		}
		else if (!land.bSecretWorld && !land.bFromQuest && portal == null) {
			portal = createTriggerable<Portal>("Portal", getFinalTilePos() - new Vector2(0, SPOT_OFFSET));
		}
	}

	public bool isAllEnemiesDead() {
		foreach (MonsterSprite ms in humans) {
			if (ms != null && !ms.bSummoned && !ms.bFake && ms.isAlive()) {
				return false;
			}
		}
		return true;
	}

	public void onBribeDropped(Gold gold) {
		bribeGold = gold;
		foreach (MonsterSprite ms in humans) {
			ms.attractByMoney(gold);
		}
	}

	// the bribe is gone; the other humans lose interest
	public void onHumanPickedBribe() {
		if (bribeGold != null) {
			Destroy(bribeGold.gameObject);
			bribeGold = null;
		}
		foreach (MonsterSprite ms in humans) {
			ms.unattract();
		}
	}

	#endregion

	#region Buttons

	public void doCommand() {
		SoundManager.play("beep");
		TempData.instance.switchCommand();
		foreach (MonsterSprite ms in monsters) {
			if (ms != null && ms != player && !ms.bAlly) {
				ms.onCommandChange();
			}
		}
		if (bTutorialEnabled) {
			showTutorial(160);
		}
	}

	public void doBribe() {
		player.bribe();
		if (bTutorialEnabled) {
			showTutorial(163);
		}
	}

	public void doTotem() {
		player.createTotem();
		if (bTutorialEnabled) {
			showTutorial(166);
		}
	}

	public override GameObject getPauseButton() {
		return btnPause;
	}

	#endregion

	#region Pause and resume

	public override bool pause() {
		if (base.pause()) {
			foreach (MonsterSprite ms in getAllSprites()) {
				ms.deactivate();
			}
			return true;
		}
		return false;
	}

	public override bool resume(bool bForce = false) {
		if (base.resume(bForce)) {
			foreach (MonsterSprite ms in getAllSprites()) {
				if (ms.isAlive()) {
					ms.activate();
				}
			}
			return true;
		}
		return false;
	}

	public override bool isShowingPopupDlg() {
		return base.isShowingPopupDlg() || (tutorial != null && tutorial.gameObject.activeInHierarchy);
	}

	#endregion

	#region Leaving

	public void processShowResult() {
		showResult(false);
	}

	/// <summary>
	/// Pays out the loot (40% of it after a death), shows a short result and goes back to the map.
	/// </summary>
	void showResult(bool bDead) {
		if (bLeaving) {
			return;
		}
		bLeaving = true;
		pause();

		if (bDead) {
			GameData.instance.decreasePickedResource();
		}
		int money = GameData.instance.getPickedMoney();
		int gems = GameData.instance.getPickedGems();
		settleResult(!bDead);

		int kills = 0;
		foreach (int n in TempData.instance.getKillCountDic().Values) {
			kills += n;
		}
		int exp = 0;
		foreach (int n in TempData.instance.getEarnedExpDic().Values) {
			exp += n;
		}
		string key = bDead ? "S_GROWL_ADVENTURE_RESULT_DEAD" : "S_GROWL_ADVENTURE_RESULT";
		growl(Utils.getString(key, kills, exp, money, gems));

		Utils.delayProcess(RESULT_DELAY, () => {
			Singleton<GameManager>.Instance.changeScene("MapScene", false);
		}, this);
	}

	void settleResult(bool bAlive) {
		GameData gd = GameData.instance;
		gd.playerData.increaseMoney(gd.getPickedMoney());
		if (gd.getPickedGems() > 0) {
			gd.increaseGem(gd.getPickedGems());
		}
		foreach (KeyValuePair<ItemMaterial.Type, int> entry in gd.getPickedMaterials()) {
			gd.increaseMaterial(entry.Key, entry.Value);
		}
		// items go to the stash, or lie on the shop floor when it is full
		foreach (Item item in gd.getPickedItems()) {
			if (gd.isAbleToPutStashItem()) {
				gd.addStashItem(item);
			}
			else {
				gd.addLostItem(item);
			}
		}
		foreach (Recipe recipe in gd.getPickedRecipes()) {
			recipe.process();
		}
		gd.clearPickedResource();

		settleTeam();
		gd.increaseTotalAdventures();

		// MapScene plays the unlock of the next land
		if (bAlive && land.index > 0 && !land.bFromQuest && isAllEnemiesDead()) {
			gd.unlockedLandIndex = land.index + 1;
		}
		if (land.quest != null) {
			gd.removeQuest(land.quest);
		}
		TempData.instance.currLand = null;

		// everybody back home recovers
		gd.playerData.restoreAttributesAndCondition();
		foreach (Monster m in teamDic.Values) {
			if (m.hp > 0) {
				m.restoreAttributesAndCondition();
			}
		}

		GameData.save();
	}

	/// <summary>
	/// Killed bosses stay killed; dead companions become dead customers; living recruits become
	/// customers.
	/// </summary>
	void settleTeam() {
		GameData gd = GameData.instance;
		foreach (Monster.Type type in killedBosses) {
			gd.setBossKilled(type);
		}
		List<Monster> companions = TempData.instance.companions;
		foreach (KeyValuePair<MonsterSprite, Monster> entry in teamDic) {
			Monster m = entry.Value;
			bool bAliveNow = (entry.Key != null && entry.Key.isAlive());
			if (joinedMonsters.Contains(m)) {
				if (bAliveNow && gd.addCustomer(m) && companions != null) {
					companions.Add(m);
				}
			}
			else if (!bAliveNow) {
				if (gd.removeCustomer(m)) {
					gd.addDeadCustomer(m);
				}
				if (companions != null) {
					companions.Remove(m);
				}
			}
		}
		joinedMonsters.Clear();
	}

	/// <summary>
	/// The portal leads to the land's secret world: a square field with stronger humans and richer
	/// chests. Loot, kills and the team go along.
	/// </summary>
	public void enterSecretWorld() {
		if (bLeaving) {
			return;
		}
		bLeaving = true;
		settleTeam();

		Land secret = land.copy();
		secret.type = land.type;
		secret.name = land.name;
		secret.desc = land.desc;
		secret.woodTypes = land.woodTypes;
		secret.oreTypes = land.oreTypes;
		secret.herbTypes = land.herbTypes;
		secret.enemyTypes = land.enemyTypes;
		secret.minMonsterLv = land.maxMonsterLv;
		secret.maxMonsterLv = Mathf.Min(land.maxMonsterLv + SECRET_WORLD_EXTRA_LEVEL, Monster.MAX_LEVEL);
		secret.chestQuality = Chest.Quality.Epic;
		secret.bLocked = false;
		secret.bSecretWorld = true;
		TempData.instance.currLand = secret;

		Singleton<GameManager>.Instance.changeScene("AdventureScene", true);
	}

	#endregion

	#region Stories and alerts

	/// <summary>
	/// Before the kill: true the first time the boss meets an enemy here (the boss music starts).
	/// After the kill: the boss counts as killed; the final boss (King) ends the game with the
	/// final story, after the loot is paid out.
	/// </summary>
	public bool showStoryByBoss(Monster.Type type, bool bAfterKill = false) {
		if (bAfterKill) {
			if (!killedBosses.Contains(type)) {
				killedBosses.Add(type);
			}
			if (type == Monster.Type.King) {
				Utils.delayProcess(FINAL_STORY_DELAY, showFinalStory, this);
				return true;
			}
			return false;
		}
		if (metBosses.Contains(type)) {
			return false;
		}
		metBosses.Add(type);
		return true;
	}

	void showFinalStory() {
		if (bLeaving) {
			return;
		}
		bLeaving = true;
		settleResult(true);
		if (storyView != null && !GameData.instance.isStoryTriggered(StoryView.Index.Final)) {
			showStory(StoryView.Index.Final, false);
		}
		else {
			pause();
			TempData.instance.bCreditSkippable = false;
			Singleton<GameManager>.Instance.changeScene("TheEndScene");
		}
	}

	public void showUnlockMonsterAlert(Monster.Type type) {
		string name = Utils.getString("S_MONSTER_NAME_" + (int)type);
		alert(Utils.getString("S_ALERT_UNLOCK_CREATURE", name));
	}

	public void showUnlockedItemPrototype(string info, string spriteName) {
		Sprite sprite = Utils.getSpriteFromSheet(spriteName, "items_atlas");
		showFlyingSprite(sprite, player.getHigherHeadPos(), 1f);
		alert(info);
	}

	#endregion

	#region Flying feedback

	public void showFlyingDamage(int val, Vector2 pos) {
		showFlyingText("-" + val, pos, 36, Color.red);
	}

	public void showFlyingRestoredHp(int val, Vector2 pos) {
		showFlyingText("+" + val, pos, 36, Color.green);
	}

	public void showFlyingRestoredMp(int val, Vector2 pos) {
		showFlyingText("+" + val, pos, 36, Color.cyan);
	}

	public void showFlyingCriticalHit(Vector2 pos) {
		showFlyingText(Utils.getString("S_FLYING_CRITICAL_HIT"), pos, 40, Color.yellow);
	}

	public void showFlyingMiss(Vector2 pos) {
		showFlyingText(Utils.getString("S_FLYING_MISS"), pos, 36, Color.white);
	}

	public void showFlyingGainedGem(Vector3 pos) {
		showFlyingSprite(Utils.getSpriteFromSheet("icon_gem"), pos, 0.5f);
	}

	#endregion
}
