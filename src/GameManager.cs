using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Lives for the whole run. On first use it reads the prototype tables (Resources/Data/*.json),
/// loads the saved game (or starts a new one), applies its language and starts the ads. It also
/// changes scenes and remembers the current one.
/// Tables keyed by a type are JSON objects whose keys are the enum's int value, e.g. "1" for
/// Weapon.Type.Sword; the land table is keyed by the land index.
/// </summary>
public class GameManager : Singleton<GameManager>
{
	/// <summary>
	/// A sprite taken from a sheet. It converts to and from Sprite, so it can be used wherever a
	/// Sprite is given or expected.
	/// </summary>
	public class SpriteData
	{
		public Sprite sprite;

		public static implicit operator SpriteData(Sprite aSprite) {
			SpriteData data = new SpriteData();
			data.sprite = aSprite;
			return data;
		}

		public static implicit operator Sprite(SpriteData data) {
			return (data != null) ? data.sprite : null;
		}
	}//End of - SpriteData

	// Bosses are the nine humans from Swordman (1001) to King (1009). Boss n (0-based) guards land
	// FIRST_BOSS_LAND_INDEX + n * BOSS_LAND_GAP, so Swordman is on land 4 and the King on land 44,
	// the last one. Every boss land lies past the land where its own kind starts to appear.
	private const int FIRST_BOSS_TYPE = 1001;
	private const int TOTAL_BOSS = 9;
	private const int FIRST_BOSS_LAND_INDEX = 4;
	private const int BOSS_LAND_GAP = 5;

	private MyScene currScene = null;
	private bool bInitialized = false;

	private Dictionary<string, JsonData> weaponDic;
	private Dictionary<string, JsonData> armorDic;
	private Dictionary<string, JsonData> potionDic;
	private Dictionary<string, JsonData> equipmentDic;
	private Dictionary<string, JsonData> monsterDic;
	private Dictionary<string, JsonData> landDic;
	private Dictionary<string, JsonData> magicDic;
	private Dictionary<string, JsonData> skillDic;
	private Dictionary<string, JsonData> playerSkillDic;
	private JsonData achievementData;
	private List<GoldProduct> goldProducts;

	protected GameManager() {
	}


	void Awake() {
		// The tables come first: loading or creating the save builds monsters and items from them.
		this.init(false);

		GameData.load();
		// load starts a new game itself when there is no save; a save that cannot be read leaves
		// no instance, and then a new game starts here.
		if(GameData.instance == null) {
			GameData.reset();
		}
		GameData.instance.initLocale();

		ADManager.Instance.init();
	}//End of - Awake


	/// <summary>
	/// Reads every table. With bForce the tables are read again even if they were read before.
	/// </summary>
	public void init(bool bForce) {
		if(this.bInitialized && !bForce) {
			return;
		}
		this.weaponDic = loadTable("weapons");
		this.armorDic = loadTable("armors");
		this.potionDic = loadTable("potions");
		this.equipmentDic = loadTable("equipments");
		this.monsterDic = loadTable("monsters");
		this.landDic = loadTable("lands");
		this.magicDic = loadTable("magics");
		this.skillDic = loadTable("skills");
		this.playerSkillDic = loadTable("playerSkills");
		this.achievementData = loadJson("achievements");

		// Each pack costs gems for a fixed amount of gold; the dialog numbers them from 1. The sizes
		// meet the dialog's coin animation steps (4, 12 from 20000, 30 from 200000).
		this.goldProducts = new List<GoldProduct>();
		this.goldProducts.Add(GoldProduct.getInstance("1,000 G", 1000, 10));
		this.goldProducts.Add(GoldProduct.getInstance("6,000 G", 6000, 50));
		this.goldProducts.Add(GoldProduct.getInstance("20,000 G", 20000, 150));
		this.goldProducts.Add(GoldProduct.getInstance("200,000 G", 200000, 1000));

		this.bInitialized = true;
	}//End of - init


	private static JsonData loadJson(string name) {
		TextAsset asset = Resources.Load<TextAsset>("Data/" + name);
		if(asset == null) {
			Utils.logWarning("cannot find the data table: " + name);
			return null;
		}
		return JsonMapper.ToObject(asset.text);
	}//End of - loadJson


	private static Dictionary<string, JsonData> loadTable(string name) {
		JsonData data = loadJson(name);
		if(data != null && data.IsObject) {
			return new Dictionary<string, JsonData>(data.AsObject);
		}
		return new Dictionary<string, JsonData>();
	}//End of - loadTable


	/// <summary>
	/// Returns the entry for the id, or null (with a warning) when the table has none.
	/// </summary>
	private static JsonData getData(Dictionary<string, JsonData> table, int id, string tableName) {
		JsonData data = null;
		if(table != null && table.TryGetValue(id.ToString(), out data)) {
			return data;
		}
		Utils.logWarning("there is no " + tableName + " data for: " + id);
		return null;
	}//End of - getData


	//
	// Scene
	//
	/// <summary>
	/// The current scene runs its exit routine (saving the game) before the new scene is loaded.
	/// The loading scene has nothing to finish, and saving there would mark a fresh game as
	/// played (bNewGame) before the menu shows. bTransition plays no transition here; the scene
	/// loads at once.
	/// </summary>
	public void changeScene(string name, bool bTransition = false) {
		Utils.log("change scene to: " + name);
		if(this.currScene != null && !(this.currScene is LoadingScene)) {
			this.currScene.onExit();
		}
		SceneManager.LoadScene(name);
	}//End of - changeScene

	public MyScene getCurrScene() {
		return this.currScene;
	}//End of - getCurrScene

	public void setCurrentScene(MyScene scene) {
		this.currScene = scene;
	}//End of - setCurrentScene


	//
	// Prototype data
	//
	public JsonData getWeaponBasicData(Weapon.Type type) {
		return getData(this.weaponDic, (int)type, "weapon");
	}

	public JsonData getArmorBasicData(Armor.Type type) {
		return getData(this.armorDic, (int)type, "armor");
	}

	public JsonData getPotionBasicData(Potion.Type type) {
		return getData(this.potionDic, (int)type, "potion");
	}

	public JsonData getEquipmentBasicData(Equipment.Type type) {
		return getData(this.equipmentDic, (int)type, "equipment");
	}

	public JsonData getLandBasicData(int index) {
		return getData(this.landDic, index, "land");
	}

	public JsonData getMagicBasicData(Magic.Type type) {
		return getData(this.magicDic, (int)type, "magic");
	}

	public JsonData getMonsterBasicData(Monster.Type type) {
		return getData(this.monsterDic, (int)type, "monster");
	}

	public JsonData getPlayerSkillBasicData(PlayerSkill.Type type) {
		return getData(this.playerSkillDic, (int)type, "player skill");
	}

	public JsonData getSkillBasicData(Skill.Type type) {
		return getData(this.skillDic, (int)type, "skill");
	}

	/// <summary>
	/// A JSON array of {key, goal[3], reward[3]}.
	/// </summary>
	public JsonData getAchievementBasicDatas() {
		return this.achievementData;
	}

	public List<GoldProduct> getGoldProducts() {
		return this.goldProducts;
	}


	/// <summary>
	/// Builds a Weapon, Armor or Potion for each saved entry by its "kind", then lets it read the
	/// rest. Entries of an unknown kind or that fail to parse are left out.
	/// </summary>
	public List<Item> parseItemListJson(List<JsonData> list) {
		List<Item> result = new List<Item>();
		if(list == null) {
			return result;
		}
		foreach(JsonData obj in list) {
			Item.Kind kind = (Item.Kind)obj["kind"].AsInt;
			Item item = null;
			switch(kind) {
				case Item.Kind.Weapon:
					item = new Weapon();
					break;
				case Item.Kind.Armor:
					item = new Armor();
					break;
				case Item.Kind.Potion:
					item = new Potion();
					break;
			}
			if(item != null) {
				item.kind = kind;
				if(item.parseJSON(obj)) {
					// As Rack does for its items: the prototype-only data is reloaded after parsing.
					item.init();
					result.Add(item);
				}else {
					Utils.logWarning("cannot parse the item: " + obj.ToJson());
				}
			}else {
				Utils.logWarning("unknown item kind: " + (int)kind);
			}
		}
		return result;
	}//End of - parseItemListJson


	//
	// Statics
	//
	public static Monster createNewMonsterData() {
		return GameManager.createNewMonsterData(0);
	}

	/// <summary>
	/// A new customer: one of the unlocked monster kinds (any monster kind when none is unlocked),
	/// at the player's level plus or minus levelRange (kept within 1 to Monster.MAX_LEVEL), with
	/// its starting money. Example: player level 1 and range 3 give level 1 to 4.
	/// </summary>
	public static Monster createNewMonsterData(int levelRange) {
		Monster.Type type = Monster.getRandomMonsterType();
		int playerLevel = 1;
		if(GameData.instance != null) {
			List<Monster.Type> types = GameData.instance.getUnlockedMonsterTypes();
			if(types.Count > 0) {
				type = types[Utils.randomInt(types.Count)];
			}
			if(GameData.instance.playerData != null) {
				playerLevel = GameData.instance.playerData.level;
			}
		}
		int level = playerLevel + Utils.randomIntWithin(-levelRange, levelRange);
		level = Mathf.Clamp(level, 1, Monster.MAX_LEVEL);

		Monster m = Monster.getInstance(type, level, true);
		m.resetMoney();
		return m;
	}//End of - createNewMonsterData


	/// <summary>
	/// A fresh prototype (bPrototype true, no quality or factors rolled) of the same kind, type and
	/// level as the reference, or null for an unknown kind.
	/// </summary>
	public static Item getPrototypeItem(Item reference) {
		if(reference != null) {
			switch(reference.kind) {
				case Item.Kind.Weapon:
					return Weapon.getPrototype(((Weapon)reference).type, reference.level);
				case Item.Kind.Armor:
					return Armor.getPrototype(((Armor)reference).type, reference.level);
				case Item.Kind.Potion:
					return Potion.getPrototype(((Potion)reference).type, reference.level);
			}
		}
		Utils.logWarning("cannot make a prototype of the item: " + reference);
		return null;
	}//End of - getPrototypeItem


	/// <summary>
	/// The boss guarding the land, or 0 when the land has none. Example: land 9 gives Guard.
	/// </summary>
	public static Monster.Type getBossTypeByIndex(int landIndex) {
		int offset = landIndex - FIRST_BOSS_LAND_INDEX;
		if(offset >= 0 && offset % BOSS_LAND_GAP == 0 && offset / BOSS_LAND_GAP < TOTAL_BOSS) {
			return (Monster.Type)(FIRST_BOSS_TYPE + offset / BOSS_LAND_GAP);
		}
		return Monster.Type.Unknown;
	}//End of - getBossTypeByIndex


	/// <summary>
	/// The land a boss guards, or 0 when the type is not a boss. Example: King gives 44.
	/// </summary>
	public static int getLandIndexByBossType(Monster.Type bossType) {
		int n = (int)bossType - FIRST_BOSS_TYPE;
		if(n >= 0 && n < TOTAL_BOSS) {
			return FIRST_BOSS_LAND_INDEX + n * BOSS_LAND_GAP;
		}
		return 0;
	}//End of - getLandIndexByBossType


	//
	// Developer checks (log only)
	//
	/// <summary>
	/// Logs every weapon prototype per level with its damage, speed and a score of average damage
	/// per second (average of min and max, times attack speed / 1000).
	/// </summary>
	public static void checkWeaponScore() {
		for(int lv = 1; lv <= Weapon.MAX_LEVEL; lv++) {
			for(int t = 0; t < Weapon.TOTAL_TYPE; t++) {
				Weapon.Type type = (Weapon.Type)(Weapon.Type.Sword + t);
				Weapon w = Weapon.getPrototype(type, lv);
				int elemDmg = w.fireDmg + w.iceDmg + w.lightningDmg + w.poisonDmg;
				float score = ((w.dmgMin + w.dmgMax) / 2f + elemDmg) * w.r_attackSpeed / 1000f;
				Utils.log("[weapon score] lv " + lv + " " + type + ": dmg " + w.dmgMin + "~" + w.dmgMax
					+ ", elemental " + elemDmg + ", speed " + w.r_attackSpeed + ", score " + score.ToString("F1")
					+ ", price " + w.price);
			}
		}
	}//End of - checkWeaponScore


	/// <summary>
	/// Logs every creature at levels 1, 50 and 99, without randomised growth.
	/// </summary>
	public static void checkAllMonsters() {
		int[] levels = { 1, 50, Monster.MAX_LEVEL };
		foreach(Monster.Type type in Monster.getAllCreatureTypes()) {
			foreach(int lv in levels) {
				Monster m = Monster.getInstance(type, lv, false);
				Utils.log("[monster] lv " + lv + " " + m);
			}
		}
	}//End of - checkAllMonsters


	/// <summary>
	/// Logs the total and the step of required exp for every level.
	/// </summary>
	public static void checkMonsterReqExp() {
		int prev = 0;
		for(int lv = 1; lv <= Monster.MAX_LEVEL; lv++) {
			int exp = Monster.calculateReqExp(lv);
			Utils.log("[req exp] lv " + lv + ": " + exp + " (+" + (exp - prev) + ")");
			prev = exp;
		}
	}//End of - checkMonsterReqExp


	/// <summary>
	/// Logs every land with one roll of its resources and its boss.
	/// </summary>
	public static void checkAllLands() {
		for(int i = 1; i <= Land.TOTAL; i++) {
			Land land = Land.getInstance(i);
			land.initResourceAmount();
			land.logData();
			Monster.Type boss = GameManager.getBossTypeByIndex(i);
			if(boss != Monster.Type.Unknown) {
				Utils.log("[land " + i + "] boss: " + boss);
			}
		}
	}//End of - checkAllLands
}//End of - class
