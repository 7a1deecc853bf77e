/*
 * Models one creature: a monster, a human, a summoned creature or a special type such as the
 * player. It holds the creature's stats, equipment, magic, shop-visit state and save data.
 * Creation runs getInstance, then initWithType, then init, which loads prototype growth rates and
 * calls feedAttr, then assignLevel. Stats flow one way: growth rates and level give base
 * attributes, feedAttr scales them into con/str/dex/inte, and calculateAttributes derives every
 * combat value from those plus the equipped items. The combat helpers read those derived values
 * together with the active effects in effectDic. toJSON and parseJSON persist only the durable
 * fields.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;

/// <summary>
/// The fields fall into three layers. The grow* rates are saved. The base* attributes are rebuilt
/// from growth and level. The fighting values (con through speed) are overwritten on every
/// calculateAttributes run, so writing to them directly only lasts until the next feedAttr.
/// </summary>
public class Monster : MyJsonObject
{
	/// <summary>
	/// Values sit in numbered blocks: monsters start after 0, humans at 1001, summoned at 2001, and
	/// specials at 6000 and up. The range checks in isMonsterType, isHumanType and
	/// isSummonedCreatureType, and the Orc + i style loops, all rely on each block being
	/// contiguous. A new entry belongs at the end of its block, and the matching *_TOTAL_TYPE
	/// constant must be raised. toJSON saves the numeric value, so renumbering changes how old
	/// saves load.
	/// </summary>
	public enum Type {
		Unknown = 0,

		// Monster
		Orc,
		Skeleton,
		Mummy,
		Zombie,
		Death_Knight,
		Cyclops,
		Stone_Golem,
		Ogre,
		Lich,
		Troglodyte,
		Harpy,
		Centaur,
		Gnoll,
		Minotaur,
		Werewolf,
		Medusa,
		Vampire,
		Dark_Elf,
		Mind_Flayer,
		Night_Hag,

		// Human
		Swordman = 1001,
		Guard,
		Pikeman,
		Bowman,
		Knight,
		Wizard,
		Priest,
		Lord,
		King,

		// Summoned Creature
		Bat = 2001,
		Imp,
		Hellhound,
		Dragon,

		// Special
		Demon  = 6000,
		/// <summary>
		/// Succubus and Dracula are not returned by getAllSpecialTypes. They fail isMonsterType and
		/// isHumanType even with bIncludeTransformed, and they fail isSummonedCreatureType because
		/// that range stops below Demon.
		/// </summary>
		Succubus = 6001, Dracula = 6002,
		Angel  = 7000,
		Player = 8000,
	}

	/// <summary>
	/// reset() puts every creature back to Unknown, which is the same value as Entering.
	/// </summary>
	public enum Status {
		Unknown = 0,
		Coming,
		Shopping,
		CheckOut,
		Leaving,
		Finished,
		Entering = Unknown, // a new or reset customer starts by passing by the shop
	}

	/// <summary>
	/// getEquippedWeaponFamiliar and getWeaponFamiliar(Weapon) promote a level with ++, so each
	/// member must stay exactly one step above the previous one.
	/// </summary>
	public enum WeaponFamiliar {
		Unknown = 0,
		Terrible,      // 75% damage
		Normal,        // 100% damage
		Favorite,      // 125% damage
		Expert,        // 135% damage
	}

	private const bool FEED_BOSS_POTIONS = true;

	/// <summary>
	/// These counts must equal the number of consecutive enum members from Orc, Swordman and Bat
	/// respectively. Each list and random-pick method casts Orc + i, Swordman + i or Bat + i for i
	/// below the count. A count that is too high yields values with no enum name.
	/// </summary>
	public const int MONSTER_TOTAL_TYPE = 20;
	public const int HUMAN_TOTAL_TYPE = 9;
	public const int SUMMONED_TOTAL_TYPE = 4;

	/// <summary>
	/// initStyleAndColor picks a style from 1 to TOTAL_STYLE. createImageObjByType appends that
	/// number to the head sprite name for non-boss creatures.
	/// </summary>
	public const int TOTAL_STYLE = 5;

	/// <summary>
	/// levelUp refuses to go past MAX_LEVEL even when enough experience is stored.
	/// </summary>
	public const int MAX_LEVEL = 99;
	public const int MAX_LEVEL_DEMO = 20;
	public const int MAX_ATTR_GROW_POINTS = 5;
	public const int MAX_POTIONS = 4;
	/// <summary>
	/// calculateCurrAttr uses INIT_BASIC_ATTR as the attribute value at level 0. initWithType
	/// writes the same 3 as a literal.
	/// </summary>
	public const int INIT_BASIC_ATTR = 3;
	/// <summary>
	/// Every r_ value and resistance is on a thousandths scale, where 1000 means 100%.
	/// INIT_ACCURACY therefore gives every creature 50% accuracy before item bonuses.
	/// </summary>
	public const int INIT_ACCURACY = 500;
	/// <summary>
	/// calculatePhysicalResist divides AC by MAX_ARMOR_CLASS. For example, AC 250 gives 500 (50%),
	/// and anything past 475 AC is cut to MAX_RESISTANCE.
	/// </summary>
	public const int MAX_ARMOR_CLASS = 500;
	public const int BASIC_ATTR_MAX = 999;
	public const float STANDARD_SPEED = 1.0f;
	public const float RUSH_SPEED = 3.0f;
	/// <summary>
	/// calculateAttributes applies these caps after items are added, so no item stack can push
	/// dodge or stun above 80% or any resistance above 95%.
	/// </summary>
	public const int MAX_DODGE_RATE = 800;
	public const int MAX_STUN_RATE = 800;
	public const int MAX_RESISTANCE = 950;

	/// <summary>
	/// decideThiefInShop compares this against a roll from 0 to 999, so 50 means a 5% thief chance
	/// before the Monitor skill reduction.
	/// </summary>
	public const int THIEF_CHANCE = 50;
	/// <summary>
	/// decideSpeedInShop passes this to Utils.chance as is, or doubled to 14 while GameData reports
	/// a promotion.
	/// </summary>
	public const int RUSH_CHANCE = 7;

	/// <summary>
	/// The interval is in seconds: 21600 is six hours per money payout in generateMoney.
	/// </summary>
	public const int GENERATE_MONEY_INTERVAL = 21600;
	/// <summary>
	/// If more than this many intervals have passed, generateMoney pays only this many and restarts
	/// the clock from now.
	/// </summary>
	public const int MAX_GENERATE_MONEY_COUNT = 8;

	/// <summary>
	/// Serves two purposes. assignLevel makes one magic attempt per this many levels, and
	/// attemptLearnMagic divides growInte * 100 by it to get the learning chance.
	/// </summary>
	public const int LEARNING_MAGIC_LEVEL_GAP = 5;

	/// <summary>
	/// feedSkill uses this as the chance that a Con-dominant or Inte-dominant monster gets its
	/// specialised skill.
	/// </summary>
	private const int FEED_SPECIFIC_SKILL_CHANCE = 25;
	private const int LEARN_NEW_MAGIC_CHANCE_WHEN_LEVELUP = 40;
	private const int LEARN_SPECIFIC_MAGIC_CHANCE = 50;

	// -- Members --
	public Weapon.Type dreamWeapon;
	public string guid;
	public Type type;         // monster type
	public string displayName;
	public int money;
	public int level;         // level
	public int exp;           // experience points
	public float growCon;     // grow rate of attributes
	public float growStr;
	public float growDex;
	public float growInte;
	/// <summary>
	/// These are kept private and written only by initWithType, assignLevel, increaseBaseAttr, copy
	/// and parseJSON. feedAttr reads them as the unscaled attributes.
	/// </summary>
	private int baseCon;      // attributes
	private int baseStr;
	private int baseDex;
	private int baseInte;
	/// <summary>
	/// skillType is the saved value. The skill object is rebuilt from it by feedSkill, which
	/// parseJSON calls.
	/// </summary>
	public Skill.Type skillType;
	public int killCount;
	public int deadCount;
	public int stealCount;
	/// <summary>
	/// The field initialiser runs at construction, so a fresh creature starts its money clock at
	/// creation time. parseJSON replaces it with the saved timestamp.
	/// </summary>
	public DateTime lastGenerateMoneyTime = Utils.getNowDate();

	// for fighting
	public int con;          // constitution
	public int str;          // strength
	public int dex;          // dexerity
	public int inte;         // intelligence
	/// <summary>
	/// calculateAttributes sets hp to maxHp and mp to maxMp, so every feedAttr call also refills
	/// both.
	/// </summary>
	public int hp;           // health points
	public int mp;           // mana
	public int maxHp;        // maximum health points
	public int maxMp;        // maximum mana
	public int dmgMin = 0;   // min damage point
	public int dmgMax = 0;   // max damage point
	public int maxAttackNumber = 1;    // max attack number
	/// <summary>
	/// The r_ prefix marks values on the thousandths scale. getResistFactor, for example, turns 200
	/// into a 0.8 multiplier.
	/// </summary>
	public int r_accuracy = 0;         // accuracy (true value)
	public int r_attackSpeed = 0;      // attack speed (true value)
	public int fireDmg = 0;
	public int iceDmg = 0;
	public int lightningDmg = 0;
	public int poisonDmg = 0;
	public int attackRange = 0;
	public int r_criticalChance = 0;   // critical hit rate (true value)
	public int r_stunChance = 0;       // stun chance
	public int lifeSteal = 0;          // 吸血擊
	public int ac = 0;                 // armor class
	public int r_dodgeChance = 0;      // dodge rate
	public int r_fireResist = 0;       // fire resistance rate
	public int r_iceResist = 0;        // ice resistance rate
	public int r_lightningResist = 0;  // lightning resistance rate
	public int r_poisonResist = 0;     // poison resistance rate
	public int r_extraExp = 0;         // (true value)
	public int regenHp = 0;            // regenerate hp per round
	public int regenMp = 0;            // regenerate mp per round
	public float speed = STANDARD_SPEED;   // moving speed

	/// <summary>
	/// init and feedItem set the item's owner back to this creature.
	/// </summary>
	public Weapon weapon = null;	// the current equipped weapon
	/// <summary>
	/// Keyed by armor slot, so each slot holds at most one piece. toJSON writes each key as its
	/// integer in text form, and parseJSON reads it back with int.TryParse.
	/// </summary>
	public Dictionary<Armor.Type, Armor> armors = new Dictionary<Armor.Type, Armor>();		// equipped armors
	/// <summary>
	/// feedItem enforces the MAX_POTIONS limit through isAbleToCarryMorePotions. parseJSON adds
	/// saved potions without that check.
	/// </summary>
	public List<Potion> potions = new List<Potion>();		// equipped potion

	/// <summary>
	/// Of the customer flags, only bCustomer, bFavorite and bNew are saved. bVisistedShop and
	/// bDidShopping are cleared by reset().
	/// </summary>
	public bool bCustomer = false;   // is a customer?
	public bool bFavorite = false;   // is a favorite customer?
	public bool bNew = false;        // is a new customer?
	public bool bVisistedShop = false;
	public bool bDidShopping = false;

	public bool bRush = false;
	public bool bThief = false;
	public bool bPresented = false;
	public bool bDirectionRight = false;
	public bool bResurrect = false;
	public Status status = Status.Unknown;
	/// <summary>
	/// Starts far outside any shop at -9999 on every axis. reset() sets it to Vector3.zero instead.
	/// </summary>
	public Vector3 shopPosition = new Vector3(-9999, -9999, -9999);
	public Item stolenItem = null;
	/// <summary>
	/// prepareForInShop copies money here, so shop logic can work on a snapshot while money stays
	/// unchanged.
	/// </summary>
	public int tmpMoney = 0;
	public Potion workingPotion = null;
	public Skill skill = null;
	/// <summary>
	/// Holds one effect per Effect.Type. addEffect uses Dictionary.Add, so adding a type that is
	/// already present throws. reset, restoreAttributesAndCondition, prepareForAdventure and onDead
	/// all empty it.
	/// </summary>
	private Dictionary<Effect.Type, Effect> effectDic = new Dictionary<Effect.Type, Effect>();
	public bool bBoss = false;

	// display image
	public int style = 1;
	public Color displayColor = Color.white;
	/// <summary>
	/// An alpha of 0 means no temporary colour. getDisplayColor falls back to displayColor whenever
	/// alpha is 0.
	/// </summary>
	public Color tmpDisplayColor = new Color32(0, 0, 0, 0);

	// magics
	public Dictionary<Magic.Type, int> magics = new Dictionary<Magic.Type, int>();	// magic types > magic level

	// equipped items
	public List<Item> chosenItems = new List<Item>();

	// Constructor
	public Monster() {
	}


	/// <summary>
	/// Builds a one-line debug string: guid, type, name, hp/mp, the four attributes, damage range,
	/// accuracy, the four elemental damages and resistances, and the dream weapon.
	/// </summary>
	public override string ToString()
	{
		string name = getName();

		return "[Monster: " + this.guid + "]" +
			   "[" + this.type + "]" +
			   "[" + name + "]" +
			   "[" + this.hp + "/" + this.mp + "]" +
			   "[" + this.con + "," + this.str + "," + this.dex + "," + this.inte + "] " +
			   "dmg: " + dmgMin + "~" + dmgMax + ", accuracy: " + r_accuracy + ", " +
			   "elemental dmg: [" + fireDmg + "," + iceDmg + "," + lightningDmg + "," + poisonDmg + "], " +
			   "elemental resist: [" + r_fireResist + "," + r_iceResist + "," + r_lightningResist + "," + r_poisonResist + "], " +
			   "dream weapon: " + this.dreamWeapon;
	}

	/// <summary>
	/// Creates a guid only once. Later calls return the existing value. The "N" format gives 32 hex
	/// digits with no hyphens.
	/// </summary>
	public string generateGUID()
	{
		if (this.guid == null) {
			this.guid = System.Guid.NewGuid().ToString("N");
		}
		return this.guid;
	}

	/// <summary>
	/// Uses displayName when set. Otherwise it builds a localisation key from the numeric type, for
	/// example Orc (1) gives "S_MONSTER_NAME_1", or "S_MONSTER_NAME_1_BOSS" when bBoss is set.
	/// </summary>
	public string getName() {
		if (this.displayName != null) {
			return this.displayName;
		}

		string monsterName = "S_MONSTER_NAME_" + (int)this.type;
		if (this.bBoss) {
			monsterName += "_BOSS";
		}
		return Utils.getString(monsterName);
	}

	/// <summary>
	/// Reverses getFilenameByType for monster and human types only. "death_knight" returns
	/// Death_Knight. Boss names such as "orc_boss", summoned and special names, and mixed-case
	/// input all return Unknown.
	/// </summary>
	public static Type getTypeByFilename(string filename) {
		// Monster
		for (int i = 0; i < MONSTER_TOTAL_TYPE; i++) {
			Type aType = (Type)(Type.Orc + i);
			if (aType.ToString().ToLower() == filename)
				return aType;
		}

		// Human
		for (int i = 0; i < HUMAN_TOTAL_TYPE; i++) {
			Type aType = (Type)(Type.Swordman + i);
			if (aType.ToString().ToLower() == filename)
				return aType;
		}

		return Type.Unknown;
	}

	public string getFilename() {
		return Monster.getFilenameByType(this.type, this.bBoss);
	}

	/// <summary>
	/// Lowercases the enum name and adds "_boss" for bosses, e.g. Stone_Golem with bBoss gives
	/// "stone_golem_boss". Sprite lookups in createImageObjByType build on this.
	/// </summary>
	public static string getFilenameByType(Type type, bool bBoss = false) {
		string filename = type.ToString().ToLower();
		if (bBoss) {
			filename += "_boss";
		}
		return filename;
	}

	/// <summary>
	/// Utils.randomInt(MONSTER_TOTAL_TYPE) serves as an offset from Orc, so the result is one of
	/// the MONSTER_TOTAL_TYPE consecutive monster values.
	/// </summary>
	public static Type getRandomMonsterType() {
		int index = Utils.randomInt(MONSTER_TOTAL_TYPE);
		return (Type)(Type.Orc + index);
	}

	public static Type getRandomHumanType() {
		int index = Utils.randomInt(HUMAN_TOTAL_TYPE);
		return (Type)(Type.Swordman + index);
	}

	/// <summary>
	/// Unknown (the default) picks a random monster type. initWithType must run before assignLevel,
	/// because assignLevel scales the growth rates that initWithType loads and randomises.
	/// </summary>
	public static Monster getInstance(Type type = Type.Unknown, int lv = 1, bool bRandomize = true)
	{
		Monster instance = new Monster();

		if (type == Type.Unknown) type = Monster.getRandomMonsterType();

		instance.initWithType(type, bRandomize);
		instance.assignLevel(lv);

		return instance;
	}

	/// <summary>
	/// Base attributes are set to 3 before init, because init ends in feedAttr, which reads them.
	/// Growth rates are loaded by init before randomisation shifts them. feedSkill runs last
	/// because isToughMonster and isWiseMonster read those final rates.
	/// </summary>
	public void initWithType(Type type, bool bRandomize = true)
	{
		this.type = type;
		this.generateGUID();
		this.baseCon = this.baseStr = this.baseDex = this.baseInte = 3;
		this.init();
		this.initStyleAndColor();
		// The player keeps the prototype growth rates unchanged. Other creatures move 0.5 points
		// between two attributes when bRandomize is true.
		if (bRandomize && ! this.isPlayer()) {
			this.randomizeGrowAttr();
		}

		this.feedSkill();
	}

	/// <summary>
	/// Only monsters, humans, Angel and Demon get a random style from 1 to 5 and a tint. rndColor 0
	/// gives grey 225, and 1 gives 255 (pure white). Summoned creatures and the other specials keep
	/// style 1 and white.
	/// </summary>
	private void initStyleAndColor()
	{
		if (this.isMonster() || this.isHuman() || this.type == Type.Angel || this.type == Type.Demon)
		{
			this.style = Utils.randomInt(TOTAL_STYLE) + 1;
			int rndColor = Utils.randomInt(2);
			byte b = (byte)(225 + rndColor * 30);
			this.displayColor = new Color32(b, b, b, 255);
		}
	}

	/// <summary>
	/// Reloads prototype data and re-attaches every equipped item to this creature, then recomputes
	/// stats. It is safe to call again after parseJSON, which sets items without calling init.
	/// </summary>
	public void init()
	{
		// GameManager supplies the prototype JSON for this type. loadPrototypeData overwrites
		// growth rates only when their total is below 0.1, so randomised or saved rates survive a
		// re-init.
		JsonData jsonobj = GameManager.Instance.getMonsterBasicData(this.type);
		this.loadPrototypeData(jsonobj);

		this.speed = STANDARD_SPEED;
		if (this.magics == null) {
			this.magics = new Dictionary<Magic.Type, int>();
		}

		// init weapon data
		if (this.weapon != null) {
			this.weapon.init();
			this.weapon.owner = this;
		}

		// init armor data
		foreach (Armor arm in this.armors.Values) {
			arm.init();
			arm.owner = this;
		}

		// init potion data
		foreach (Potion pt in this.potions) {
			pt.init();
			pt.owner = this;
		}

		// Runs after the items are re-initialised, so calculateAttributes sees their current
		// values.
		this.feedAttr();
	}

	/// <summary>
	/// Copies identity, looks and growth data, then recomputes stats. The weapon, armors dictionary
	/// and potions list are the same objects as the original's, so adding or removing equipment on
	/// one changes both. guid, skill, magics and effects are not copied; guid stays null until
	/// generateGUID is called.
	/// </summary>
	public Monster copy() {
		Monster monster = new Monster();
		monster.type = this.type;
		monster.style = this.style;
		monster.displayColor = this.displayColor;
		monster.displayName = this.displayName;
		monster.money = this.money;
		monster.level = this.level;
		monster.exp = this.exp;
		monster.growCon = this.growCon;
		monster.growStr = this.growStr;
		monster.growDex = this.growDex;
		monster.growInte = this.growInte;
		monster.baseCon = this.baseCon;
		monster.baseStr = this.baseStr;
		monster.baseDex = this.baseDex;
		monster.baseInte = this.baseInte;
		monster.dreamWeapon = this.dreamWeapon;
		monster.weapon = this.weapon;
		monster.armors = this.armors;
		monster.potions = this.potions;
		monster.feedAttr();
		return monster;
	}

	/// <summary>
	/// Builds the list by offsetting from Orc, so its correctness depends on MONSTER_TOTAL_TYPE
	/// matching the monster block.
	/// </summary>
	public static List<Type> getAllMonsterTypes() {
		List<Type> lst = new List<Type>();
		for (int i = 0; i < MONSTER_TOTAL_TYPE; i++) {
			Type aType = (Type)(Type.Orc + i);
			lst.Add(aType);
		}
		return lst;
	}

	public static List<Type> getAllHumanTypes() {
		List<Type> lst = new List<Type>();
		for (int i = 0; i < HUMAN_TOTAL_TYPE; i++) {
			Type aType = (Type)(Type.Swordman + i);
			lst.Add(aType);
		}
		return lst;
	}

	/// <summary>
	/// Lists Demon and Angel only, not Succubus, Dracula or Player.
	/// </summary>
	public static List<Type> getAllSpecialTypes() {
		List<Type> lst = new List<Type>();
		lst.Add(Type.Demon);
		lst.Add(Type.Angel);
		return lst;
	}

	public static List<Type> getAllSummonedTypes() {
		List<Type> lst = new List<Type>();
		for (int i = 0; i < SUMMONED_TOTAL_TYPE; i++) {
			Type aType = (Type)(Type.Bat + i);
			lst.Add(aType);
		}
		return lst;
	}

	/// <summary>
	/// Order is monsters, humans, specials, then summoned creatures, which getAllCreatures keeps.
	/// </summary>
	public static List<Type> getAllCreatureTypes() {
		List<Type> lst = new List<Type>();

		List<Type> monsterTypes = Monster.getAllMonsterTypes();
		foreach (Type aType in monsterTypes) {
			lst.Add(aType);
		}

		monsterTypes = Monster.getAllHumanTypes();
		foreach (Type aType in monsterTypes) {
			lst.Add(aType);
		}

		monsterTypes = Monster.getAllSpecialTypes();
		foreach (Type aType in monsterTypes) {
			lst.Add(aType);
		}

		monsterTypes = Monster.getAllSummonedTypes();
		foreach (Type aType in monsterTypes) {
			lst.Add(aType);
		}

		return lst;
	}

	/// <summary>
	/// Builds a level-1 creature of every type without growth randomisation. Each is then forced to
	/// style 1 and white, so every entry uses the base look instead of initStyleAndColor's random
	/// pick.
	/// </summary>
	public static List<Monster> getAllCreatures() {
		List<Monster> lst = new List<Monster>();

		List<Type> monsterTypes = Monster.getAllCreatureTypes();
		foreach (Type aType in monsterTypes) {
			Monster monster = Monster.getInstance(aType, 1, false);
			monster.style = 1;
			monster.displayColor = Color.white;

			lst.Add(monster);
		}

		return lst;
	}

	/// <summary>
	/// Sets the level directly, with no experience checks. exp becomes the threshold for that
	/// level, and each base attribute comes from calculateCurrAttr, discarding earlier random
	/// level-up gains. With bLearnMagic, it makes lv / 5 learning attempts, each gated by
	/// attemptLearnMagic's chance. feedAttr then refreshes every derived stat.
	/// </summary>
	public void assignLevel(int lv, bool bLearnMagic = true)
	{
		this.level = lv;
		// exp lands exactly on the level's threshold. Level 2, for example, gets 129, so
		// getNextLvDiffExp counts from the start of the level.
		this.exp = Monster.calculateReqExp(lv);
		this.baseCon = calculateCurrAttr(lv, this.growCon);
		this.baseStr = calculateCurrAttr(lv, this.growStr);
		this.baseDex = calculateCurrAttr(lv, this.growDex);
		this.baseInte = calculateCurrAttr(lv, this.growInte);
		if (bLearnMagic) {
			// Integer division: level 23 gives 4 attempts, and levels 1 to 4 give none.
			int count = lv / LEARNING_MAGIC_LEVEL_GAP;    // 每 x 等便學會 1 個新魔法
			for (int i = 0; i < count; i++) {
				this.attemptLearnMagic();
			}
		}
		this.feedAttr();
	}

	/// <summary>
	/// Moves 0.5 growth from one random attribute to another random one, which may be the same
	/// attribute. The total growth stays constant. If the chosen attribute is below 0.5, nothing
	/// changes.
	/// </summary>
	public void randomizeGrowAttr()
	{
		bool result = this.decreaseRandomGrowAttr();
		if (result == true) {
			this.increaseRandomGrowAttr();
		}
	}

	/// <summary>
	/// Picks one of the four attributes and lowers it by 0.5 only if it has at least 0.5. The
	/// return value tells randomizeGrowAttr whether to add the 0.5 back elsewhere.
	/// </summary>
	public bool decreaseRandomGrowAttr() {
		bool result = false;
		float rnd = Utils.randomInt(4);
		int idx = (int)rnd;
		switch (idx) {
		case 0:
			if (this.growCon >= 0.5f) {
				this.growCon -= 0.5f;
				result = true;
			}
			break;
		case 1:
			if (this.growStr >= 0.5f) {
				this.growStr -= 0.5f;
				result = true;
			}
			break;
		case 2:
			if (this.growDex >= 0.5f) {
				this.growDex -= 0.5f;
				result = true;
			}
			break;
		case 3:
			if (this.growInte >= 0.5f) {
				this.growInte -= 0.5f;
				result = true;
			}
			break;
		default:
			break;
		}
		return result;
	}

	/// <summary>
	/// Adds 0.5 to a random attribute, with no upper bound.
	/// </summary>
	public void increaseRandomGrowAttr() {
		float rnd = Utils.randomInt(4);
		int idx = (int)rnd;
		switch (idx) {
		case 0:
			this.growCon += 0.5f;
			break;
		case 1:
			this.growStr += 0.5f;
			break;
		case 2:
			this.growDex += 0.5f;
			break;
		case 3:
			this.growInte += 0.5f;
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Called on each level-up. Each base attribute gains a random amount around its growth rate,
	/// so two creatures with equal rates drift apart. feedAttr then brings the fighting stats up to
	/// date.
	/// </summary>
	private void increaseBaseAttr() 
	{
		this.baseCon += getRandomGrowedAttrPoint(this.growCon);
		this.baseStr += getRandomGrowedAttrPoint(this.growStr);
		this.baseDex += getRandomGrowedAttrPoint(this.growDex);
		this.baseInte += getRandomGrowedAttrPoint(this.growInte);
		Utils.logFormat(">>> base attributes: [{0},{1},{2},{3}]", this.baseCon, this.baseStr, this.baseDex, this.baseInte);

		this.feedAttr();
	}

	/// <summary>
	/// A fractional rate rolls between its floor and floor + 1. A whole rate widens the low end by
	/// one. For example, 2.5 gives min 2 and max 3, 2.0 gives min 1 and max 3, and 0 gives min -1
	/// and max 1. The roll is made by Utils.randomIntWithin(min, max).
	/// </summary>
	public static int getRandomGrowedAttrPoint(float growRate)
	{
		int intPart = (int)growRate;
		bool decimalPart = (growRate - intPart) > 0;
		int minValue = intPart - (decimalPart ? 0 : 1);
		int maxValue = intPart + 1;
		return Utils.randomIntWithin(minValue, maxValue);
	}

	/// <summary>
	/// factor scales all four base attributes at once, and an active Anger effect multiplies on
	/// top. For example, workingPoints 20 gives an anger factor of 1.2, so baseStr 10 becomes str
	/// 12. calculateAttributes then rebuilds everything derived from these.
	/// </summary>
	public void feedAttr(float factor = 1f)
	{
		// if anger is in effect, boost the basic attributes.
		float angerFactor = 1f;
		Effect effect = this.getEffect(Effect.Type.Anger);
		if (effect != null) {
			angerFactor = 1f + effect.workingPoints / 100f;
		}
		this.con = (int)(Mathf.Round(this.baseCon * factor * angerFactor));
		this.str = (int)(Mathf.Round(this.baseStr * factor * angerFactor));
		this.dex = (int)(Mathf.Round(this.baseDex * factor * angerFactor));
		this.inte = (int)(Mathf.Round(this.baseInte * factor * angerFactor));

		this.calculateAttributes();
	}

	/// <summary>
	/// Returns at once for anything that is not a monster unless bSkipCheck is set. That is why
	/// feedBossAttrAndItems passes true for its human bosses. An explicit skill type is assigned as
	/// given. Unknown makes the method choose one.
	/// </summary>
	public void feedSkill(Skill.Type aSkillType = Skill.Type.Unknown, bool bSkipCheck = false)
	{
		if (! this.isMonster() && !bSkipCheck) {
			return;
		}

		if (aSkillType == Skill.Type.Unknown) {
			// The four specialised skills are removed from the general pool, so they can only come
			// from the tough or wise branches below.
			List<Skill.Type> monsterSkills = Skill.getAllTypeList();
			monsterSkills.Remove(Skill.Type.Taunt);
			monsterSkills.Remove(Skill.Type.Healer);
			monsterSkills.Remove(Skill.Type.Warlock);
			monsterSkills.Remove(Skill.Type.Summoner);

			// Tough means Con growth strictly above every other rate, and wise means Inte strictly
			// highest. A tie at the top matches neither, and such a monster always draws from the
			// general pool.
			if (this.isToughMonster()) {
				if (Utils.chance(Monster.FEED_SPECIFIC_SKILL_CHANCE)) {
					aSkillType = Skill.Type.Taunt;
				}
			}
			else if (this.isWiseMonster()) {
				if (Utils.chance(Monster.FEED_SPECIFIC_SKILL_CHANCE)) {
					int value = Utils.randomInt(3);
					switch (value) {
					case 0:
						aSkillType = Skill.Type.Healer;
						break;
					case 1:
						aSkillType = Skill.Type.Warlock;
						break;
					case 2:
						aSkillType = Skill.Type.Summoner;
						break;
					default:
						break;
					}
				}
			}

			// same with others
			if (aSkillType == Skill.Type.Unknown) {

				// get a rand index
				int idx = Utils.randomInt(monsterSkills.Count);

				// gen a skill
				aSkillType = monsterSkills[idx];
			}
		}

		// assign a skill
		this.skillType = aSkillType;
		// The skill instance receives this creature as its owner.
		this.skill = Skill.getInstance(this.skillType, this);
	}

	/// <summary>
	/// Rebuilds every combat value from con/str/dex/inte. Items get two passes: first they alter
	/// the basic attributes, then they add to the derived values. The method resets hp and mp to
	/// their maximums.
	/// </summary>
	public void calculateAttributes()
	{
		// assign item's attributes on monster basic attributes
		if (this.weapon != null) {
			this.weapon.affectMonsterBasicAttributes(this);
		}
		foreach (Armor arm in this.armors.Values) {
			arm.affectMonsterBasicAttributes(this);
		}

		// With con 10, str 10, dex 10 and inte 4: hp = 30 + 60 + 20 + 10 + 2 = 122, mp = 8, damage
		// = 1 + 4 = 5, and attack speed = 1000 × (1 + 0.5 × 10/500) = 1010.
		this.hp = this.maxHp = this.calculateHp(con, str, dex);
		this.mp = this.maxMp = this.calculateMana(inte);
		this.dmgMin = this.dmgMax = this.calculateDamage(str);
		this.r_accuracy = Monster.INIT_ACCURACY;
		this.r_attackSpeed = this.calculateAttackSpeed(1000);
		// Values that only items provide are zeroed before the item pass. Otherwise repeated
		// feedAttr calls would keep adding item bonuses on top of old totals.
		this.fireDmg = this.iceDmg = this.lightningDmg = this.poisonDmg = 0;
		this.attackRange = 0;
		this.r_criticalChance = this.calculateCriticalHitRate(dex);
		this.r_stunChance = 0;
		this.lifeSteal = 0;
		this.ac = this.calculateAC(con, str, dex);
		this.r_dodgeChance = this.calculateDodgeRate(dex);
		this.r_fireResist = this.r_iceResist = this.r_lightningResist = this.r_poisonResist = Monster.calculateMagicResist(inte);
		this.r_extraExp = 0;
		this.regenHp = 0;
		this.regenMp = 0;

		// assign item's attributes on monster power
		if (this.weapon != null) {
			this.weapon.affectMonster(this);
		}
		foreach (Armor arm in this.armors.Values) {
			arm.affectMonster(this);
		}

		// limit
		if (this.r_criticalChance > 1000) this.r_criticalChance = 1000;
		if (this.r_stunChance > MAX_STUN_RATE) this.r_stunChance = MAX_STUN_RATE;
		if (this.r_dodgeChance > MAX_DODGE_RATE) this.r_dodgeChance = MAX_DODGE_RATE;
		if (this.r_fireResist > MAX_RESISTANCE) this.r_fireResist = MAX_RESISTANCE;
		if (this.r_iceResist > MAX_RESISTANCE) this.r_iceResist = MAX_RESISTANCE;
		if (this.r_lightningResist > MAX_RESISTANCE) this.r_lightningResist = MAX_RESISTANCE;
		if (this.r_poisonResist > MAX_RESISTANCE) this.r_poisonResist = MAX_RESISTANCE;
	}


	// feed boss attributes and items
	public void feedBossAttrAndItems()
	{
		// Item tier grows by one every 10 levels, capped at 10, and potion tier every 20 levels,
		// capped at 5. At level 45, for example, items are level 5 and potions level 3.
		int itemMaxLevel = this.level / 10 + 1;
		if (itemMaxLevel > 10)
			itemMaxLevel = 10;

		int potionMaxLevel = this.level / 20 + 1;
		if (potionMaxLevel > 5)
			potionMaxLevel = 5;

		Weapon.Type dream = this.dreamWeapon;
		// One weapon-strength factor for the item tier is computed once and used for every extra
		// attribute added to both weapons and armour.
		float igFactor = Item.getAttrLevelFactor(Item.Kind.Weapon, itemMaxLevel);

		switch (this.type)
		{
			/****************************************************************************
			 * 開局 Boss：勇者 (RPG: Swordman)
			 ***************************************************************************/
		case Monster.Type.Swordman:
		{
			Item.Quality maxQuality = Item.Quality.Rare;

			// attr
			growCon = 5f;   growStr = 2.5f;   growDex = 2.5f;   growInte = 0;

			// skill: 狂暴戰士
			this.feedSkill(Skill.Type.Berserk, true);

			// items
			Weapon wep = Weapon.getInstance(dream, itemMaxLevel, Item.Quality.Normal, false);
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.LifeSteal, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.CriticalChance, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.FireDmg, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.FireDmg, igFactor));
			wep.quality = maxQuality;
			wep.name = this.getName() + Utils.getString("S_SOMEONE_S") + wep.getDefaultName();
			feedItem(wep);
			
			// Armor types 1 to 8 are taken as the eight equipment slots, so every slot is filled
			// and replaces whatever was there.
			for (int i = 0; i < 8; i++) {
				Armor.Type aType = (Armor.Type)(i + 1);
				Armor arm = Armor.getInstance(aType, itemMaxLevel, Item.Quality.Normal, false);
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.DodgeChance, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.ExtraStr, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.FireResist, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.FireResist, igFactor));
				arm.quality = maxQuality;
				arm.name = this.getName() + Utils.getString("S_SOMEONE_S") + arm.getDefaultName();
				feedItem(arm);
			}

			// Potions pass through feedItem, which stops at MAX_POTIONS. Any potions the creature
			// already carries take up some of the four places.
			Potion potion = null;

			potion = Potion.getInstance(Potion.Type.Red_Blue, potionMaxLevel, maxQuality, false);
			feedItem(potion);

			potion = Potion.getInstance(Potion.Type.Revive, potionMaxLevel, maxQuality, false);
			feedItem(potion);

			potion = Potion.getInstance(Potion.Type.Pink, potionMaxLevel, maxQuality, false);
			feedItem(potion);

		} break;

			/****************************************************************************
			 * 開局 Boss：警衛隊長 (RPG: Mace Guard)
			 ***************************************************************************/
		case Monster.Type.Guard:
		{
			Item.Quality maxQuality = Item.Quality.Rare;

			// attr
			growCon = 7f;   growStr = 2f;   growDex = 2f;   growInte = 0;

			// skill: 憤怒
			this.feedSkill(Skill.Type.Anger, true);

			// items
			Weapon wep = Weapon.getInstance(dream, itemMaxLevel, Item.Quality.Normal, false);
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.LifeSteal, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.StunChance, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.StunChance, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.IceDmg, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.IceDmg, igFactor));
			wep.quality = maxQuality;
			wep.name = this.getName() + Utils.getString("S_SOMEONE_S") + wep.getDefaultName();
			feedItem(wep);
			
			for (int i = 0; i < 8; i++) {
				Armor.Type aType = (Armor.Type)(i + 1);
				Armor arm = Armor.getInstance(aType, itemMaxLevel, Item.Quality.Normal, false);
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.RegenHp, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.ExtraCon, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.ExtraCon, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.IceResist, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.IceResist, igFactor));
				arm.quality = maxQuality;
				arm.name = this.getName() + Utils.getString("S_SOMEONE_S") + arm.getDefaultName();
				feedItem(arm);
			}

			Potion potion = null;

			potion = Potion.getInstance(Potion.Type.Red_Blue, potionMaxLevel, maxQuality, false);
			feedItem(potion);

			potion = Potion.getInstance(Potion.Type.Revive, potionMaxLevel, maxQuality, false);
			feedItem(potion);

			potion = Potion.getInstance(Potion.Type.Green_Teal, potionMaxLevel, maxQuality, false);
			feedItem(potion);

			potion = Potion.getInstance(Potion.Type.Green_Teal, potionMaxLevel, maxQuality, false);
			feedItem(potion);

		} break;

			/****************************************************************************
			 * 開局 Boss：長槍兵 (RPG: Pikeman)
			 ***************************************************************************/
		case Monster.Type.Pikeman:
		{
			Item.Quality maxQuality = Item.Quality.Rare;

			// attr
			growCon = 6f;   growStr = 3f;   growDex = 3f;   growInte = 0;

			// skill: 戰爭怒吼
			this.feedSkill(Skill.Type.WarStomp, true);

			// items
			Weapon wep = Weapon.getInstance(dream, itemMaxLevel, Item.Quality.Normal, false);
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.LifeSteal, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.StunChance, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.CriticalChance, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.LightningDmg, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.LightningDmg, igFactor));
			wep.quality = maxQuality;
			wep.name = this.getName() + Utils.getString("S_SOMEONE_S") + wep.getDefaultName();
			feedItem(wep);
			
			for (int i = 0; i < 8; i++) {
				Armor.Type aType = (Armor.Type)(i + 1);
				Armor arm = Armor.getInstance(aType, itemMaxLevel, Item.Quality.Normal, false);
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.RegenHp, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.DodgeChance, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.ExtraStr, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.LightningResist, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.LightningResist, igFactor));
				arm.quality = maxQuality;
				arm.name = this.getName() + Utils.getString("S_SOMEONE_S") + arm.getDefaultName();
				feedItem(arm);
			}

			Potion potion = null;

			potion = Potion.getInstance(Potion.Type.Red_Blue, potionMaxLevel, maxQuality, false);
			feedItem(potion);

			potion = Potion.getInstance(Potion.Type.Red_Blue, potionMaxLevel, maxQuality, false);
			feedItem(potion);

			potion = Potion.getInstance(Potion.Type.Yellow_Pink, potionMaxLevel, maxQuality, false);
			feedItem(potion);

			potion = Potion.getInstance(Potion.Type.Green_Teal, potionMaxLevel, maxQuality, false);
			feedItem(potion);

		} break;

			/****************************************************************************
			 * 開局 Boss：弓箭手 (RPG: Bow Scout)
			 ***************************************************************************/
		case Monster.Type.Bowman:
		{
			Item.Quality maxQuality = Item.Quality.Epic;

			// attr
			growCon = 6f;   growStr = 2f;   growDex = 5f;   growInte = 0;

			// skill: 隱形
			this.feedSkill(Skill.Type.Invisible, true);

			// items
			Weapon wep = Weapon.getInstance(dream, itemMaxLevel, Item.Quality.Normal, false);
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.LifeSteal, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.LifeSteal, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.CriticalChance, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.CriticalChance, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.PoisonDmg, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.PoisonDmg, igFactor));
			wep.quality = maxQuality;
			wep.name = this.getName() + Utils.getString("S_SOMEONE_S") + wep.getDefaultName();
			feedItem(wep);
			
			for (int i = 0; i < 8; i++) {
				Armor.Type aType = (Armor.Type)(i + 1);
				Armor arm = Armor.getInstance(aType, itemMaxLevel, Item.Quality.Normal, false);
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.RegenHp, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.DodgeChance, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.DodgeChance, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.ExtraDex, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.PoisonResist, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.PoisonResist, igFactor));
				arm.quality = maxQuality;
				arm.name = this.getName() + Utils.getString("S_SOMEONE_S") + arm.getDefaultName();
				feedItem(arm);
			}

			Potion potion = null;

			potion = Potion.getInstance(Potion.Type.Red_Blue, potionMaxLevel, maxQuality, false);
			feedItem(potion);

			potion = Potion.getInstance(Potion.Type.Red_Blue, potionMaxLevel, maxQuality, false);
			feedItem(potion);

			potion = Potion.getInstance(Potion.Type.Yellow_Pink, potionMaxLevel, maxQuality, false);
			feedItem(potion);

			potion = Potion.getInstance(Potion.Type.Yellow_Pink, potionMaxLevel, maxQuality, false);
			feedItem(potion);

		} break;

			/****************************************************************************
			 * 開局 Boss：騎士 (RPG: Knight)
			 ***************************************************************************/
		case Monster.Type.Knight:
		{
			Item.Quality maxQuality = Item.Quality.Epic;

			// attr
			growCon = 6f;   growStr = 4f;   growDex = 4f;   growInte = 0;

			// skill: Batter
			this.feedSkill(Skill.Type.Batter, true);

			// items
			Weapon wep = Weapon.getInstance(dream, itemMaxLevel, Item.Quality.Normal, false);
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.LifeSteal, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.LifeSteal, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.CriticalChance, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.CriticalChance, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.StunChance, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.FireDmg, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.IceDmg, igFactor));
			wep.quality = maxQuality;
			wep.name = this.getName() + Utils.getString("S_SOMEONE_S") + wep.getDefaultName();
			feedItem(wep);
			
			for (int i = 0; i < 8; i++) {
				Armor.Type aType = (Armor.Type)(i + 1);
				Armor arm = Armor.getInstance(aType, itemMaxLevel, Item.Quality.Normal, false);
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.RegenHp, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.DodgeChance, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.ExtraCon, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.ExtraStr, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.ExtraDex, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.FireResist, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.IceResist, igFactor));
				arm.quality = maxQuality;
				arm.name = this.getName() + Utils.getString("S_SOMEONE_S") + arm.getDefaultName();
				feedItem(arm);
			}

			Potion potion = null;

			potion = Potion.getInstance(Potion.Type.Red_Blue, potionMaxLevel, maxQuality, false);
			feedItem(potion);

			potion = Potion.getInstance(Potion.Type.Yellow_Pink, potionMaxLevel, maxQuality, false);
			feedItem(potion);

			potion = Potion.getInstance(Potion.Type.White, potionMaxLevel, maxQuality, false);
			feedItem(potion);

			potion = Potion.getInstance(Potion.Type.Gaint, potionMaxLevel, maxQuality, false);
			feedItem(potion);

		} break;

			/****************************************************************************
			 * 開局 Boss：巫師 (RPG: Wizard)
			 ***************************************************************************/
		case Monster.Type.Wizard:
		{
			Item.Quality maxQuality = Item.Quality.Epic;

			// attr
			growCon = 4f;   growStr = 0;   growDex = 3f;   growInte = 8f;

			// skill: 術士
			this.feedSkill(Skill.Type.Warlock, true);

			// magics
			this.magics.Clear();
			for (int i = 0; i < 5; i++) {
				this.learnMagic(Magic.Type.Arrow_Rain);
				this.learnMagic(Magic.Type.Meteor);
				this.learnMagic(Magic.Type.Icicle);
				this.learnMagic(Magic.Type.Swarm);
				this.learnMagic(Magic.Type.Chain_Lightning);
				this.learnMagic(Magic.Type.Cure_Chain);
				this.learnMagic(Magic.Type.Summon_Bat);
				this.learnMagic(Magic.Type.Summon_Imp);
				this.learnMagic(Magic.Type.Summon_Hellhound);
				this.learnMagic(Magic.Type.Summon_Dragon);
			}

			// items
			Weapon wep = Weapon.getInstance(dream, itemMaxLevel, Item.Quality.Normal, false);
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.StunChance, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.StunChance, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.CriticalChance, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.CriticalChance, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.FireDmg, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.IceDmg, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.LightningDmg, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.PoisonDmg, igFactor));
			wep.quality = maxQuality;
			wep.name = this.getName() + Utils.getString("S_SOMEONE_S") + wep.getDefaultName();
			feedItem(wep);
			
			for (int i = 0; i < 8; i++) {
				Armor.Type aType = (Armor.Type)(i + 1);
				Armor arm = Armor.getInstance(aType, itemMaxLevel, Item.Quality.Normal, false);
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.RegenHp, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.RegenMp, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.DodgeChance, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.ExtraInt, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.FireResist, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.IceResist, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.LightningResist, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.PoisonResist, igFactor));
				arm.quality = maxQuality;
				arm.name = this.getName() + Utils.getString("S_SOMEONE_S") + arm.getDefaultName();
				feedItem(arm);
			}

			Potion potion = null;

			potion = Potion.getInstance(Potion.Type.Red_Blue, potionMaxLevel, maxQuality, false);
			feedItem(potion);

			potion = Potion.getInstance(Potion.Type.Red_Blue, potionMaxLevel, maxQuality, false);
			feedItem(potion);

			potion = Potion.getInstance(Potion.Type.White, potionMaxLevel, maxQuality, false);
			feedItem(potion);

			potion = Potion.getInstance(Potion.Type.Revive, potionMaxLevel, maxQuality, false);
			feedItem(potion);

		} break;

			/****************************************************************************
			 * 開局 Boss：牧師 (RPG: Priest)
			 ***************************************************************************/
		case Monster.Type.Priest:
		{
			Item.Quality maxQuality = Item.Quality.Epic;

			// attr
			growCon = 6f;   growStr = 0.5f;   growDex = 2.5f;   growInte = 7f;

			// skill: 治療師
			this.feedSkill(Skill.Type.Healer, true);

			// magics
			this.magics.Clear();
			for (int i = 0; i < 5; i++) {
				this.learnMagic(Magic.Type.Arrow_Rain);
				this.learnMagic(Magic.Type.Heal);
				this.learnMagic(Magic.Type.Cure_Chain);
				this.learnMagic(Magic.Type.Rejuvenation);
				this.learnMagic(Magic.Type.Resurrect);
				this.learnMagic(Magic.Type.Summon_Imp);
			}

			// items
			Weapon wep = Weapon.getInstance(dream, itemMaxLevel, Item.Quality.Normal, false);
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.LifeSteal, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.LifeSteal, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.LifeSteal, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.StunChance, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.CriticalChance, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.FireDmg, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.IceDmg, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.LightningDmg, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.PoisonDmg, igFactor));
			wep.quality = maxQuality;
			wep.name = this.getName() + Utils.getString("S_SOMEONE_S") + wep.getDefaultName();
			feedItem(wep);

			for (int i = 0; i < 8; i++) {
				Armor.Type aType = (Armor.Type)(i + 1);
				Armor arm = Armor.getInstance(aType, itemMaxLevel, Item.Quality.Normal, false);
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.RegenHp, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.RegenHp, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.RegenMp, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.DodgeChance, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.ExtraInt, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.FireResist, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.IceResist, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.LightningResist, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.PoisonResist, igFactor));
				arm.quality = maxQuality;
				arm.name = this.getName() + Utils.getString("S_SOMEONE_S") + arm.getDefaultName();
				feedItem(arm);
			}

			Potion potion = null;

			potion = Potion.getInstance(Potion.Type.Red_Blue, potionMaxLevel, maxQuality, false);
			feedItem(potion);

			potion = Potion.getInstance(Potion.Type.White, potionMaxLevel, maxQuality, false);
			feedItem(potion);

			potion = Potion.getInstance(Potion.Type.White, potionMaxLevel, maxQuality, false);
			feedItem(potion);

			potion = Potion.getInstance(Potion.Type.Revive, potionMaxLevel, maxQuality, false);
			feedItem(potion);

		} break;

			/****************************************************************************
			 * 開局 Boss：王族 (RPG: Lord)
			 ***************************************************************************/
		case Monster.Type.Lord:
		{
			Item.Quality maxQuality = Item.Quality.Epic;

			// attr
			growCon = 7f;   growStr = 4f;   growDex = 4f;   growInte = 2f;

			// skill: 魅惑
			this.feedSkill(Skill.Type.Charm, true);

			// magics
			this.magics.Clear();
			for (int i = 0; i < 5; i++) {
				this.learnMagic(Magic.Type.Swarm);
				this.learnMagic(Magic.Type.Heal);
				this.learnMagic(Magic.Type.Summon_Bat);
			}

			// items
			Weapon wep = Weapon.getInstance(dream, itemMaxLevel, Item.Quality.Normal, false);
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.StunChance, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.StunChance, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.StunChance, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.StunChance, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.StunChance, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.CriticalChance, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.CriticalChance, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.IceDmg, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.PoisonDmg, igFactor));
			wep.quality = maxQuality;
			wep.name = this.getName() + Utils.getString("S_SOMEONE_S") + wep.getDefaultName();
			feedItem(wep);
			
			for (int i = 0; i < 8; i++) {
				Armor.Type aType = (Armor.Type)(i + 1);
				Armor arm = Armor.getInstance(aType, itemMaxLevel, Item.Quality.Normal, false);
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.RegenHp, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.RegenMp, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.DodgeChance, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.ExtraCon, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.ExtraDex, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.FireResist, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.IceResist, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.LightningResist, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.PoisonResist, igFactor));
				arm.quality = maxQuality;
				arm.name = this.getName() + Utils.getString("S_SOMEONE_S") + arm.getDefaultName();
				feedItem(arm);
			}

			Potion potion = null;

			potion = Potion.getInstance(Potion.Type.Red_Blue, potionMaxLevel, maxQuality, false);
			feedItem(potion);

			potion = Potion.getInstance(Potion.Type.Yellow_Orange, potionMaxLevel, maxQuality, false);
			feedItem(potion);

			potion = Potion.getInstance(Potion.Type.White, potionMaxLevel, maxQuality, false);
			feedItem(potion);

			potion = Potion.getInstance(Potion.Type.Gaint, potionMaxLevel, maxQuality, false);
			feedItem(potion);

		} break;

			/****************************************************************************
			 * 開局 Boss： (RPG: King)
			 ***************************************************************************/
		case Monster.Type.King:
		{
			Item.Quality maxQuality = Item.Quality.Epic;

			// attr
			growCon = 8f;   growStr = 4f;   growDex = 5f;   growInte = 3f;

			// skill: 幻影
			this.feedSkill(Skill.Type.Illusion, true);

			// magics
			this.magics.Clear();
			for (int i = 0; i < 5; i++) {
				this.learnMagic(Magic.Type.Arrow_Rain);
				this.learnMagic(Magic.Type.Cure_Chain);
				this.learnMagic(Magic.Type.Rejuvenation);
				this.learnMagic(Magic.Type.Summon_Dragon);
			}

			// items
			Weapon wep = Weapon.getInstance(dream, itemMaxLevel, Item.Quality.Normal, false);
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.CriticalChance, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.CriticalChance, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.LifeSteal, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.LifeSteal, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.StunChance, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.StunChance, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.FireDmg, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.IceDmg, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.LightningDmg, igFactor));
			wep.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.PoisonDmg, igFactor));
			wep.quality = maxQuality;
			wep.name = this.getName() + Utils.getString("S_SOMEONE_S") + wep.getDefaultName();
			feedItem(wep);
			
			for (int i = 0; i < 8; i++) {
				Armor.Type aType = (Armor.Type)(i + 1);
				Armor arm = Armor.getInstance(aType, itemMaxLevel, Item.Quality.Normal, false);
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.RegenHp, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.RegenMp, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.ExtraCon, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.ExtraStr, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.ExtraDex, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.ExtraInt, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.FireResist, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.IceResist, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.LightningResist, igFactor));
				arm.feedNewAttr(ItemAttr.getInstance(ItemAttr.Type.PoisonResist, igFactor));
				arm.quality = maxQuality;
				arm.name = this.getName() + Utils.getString("S_SOMEONE_S") + arm.getDefaultName();
				feedItem(arm);
			}

			Potion potion = null;

			potion = Potion.getInstance(Potion.Type.Red_Blue, potionMaxLevel, maxQuality, false);
			feedItem(potion);

			potion = Potion.getInstance(Potion.Type.Green_Teal, potionMaxLevel, maxQuality, false);
			feedItem(potion);

			potion = Potion.getInstance(Potion.Type.White, potionMaxLevel, maxQuality, false);
			feedItem(potion);

			potion = Potion.getInstance(Potion.Type.Gaint, potionMaxLevel, maxQuality, false);
			feedItem(potion);

		} break;

		}

		// update all attrs and items
		this.assignLevel(this.level, false);
	}

	/// <summary>
	/// Equips a regular human by type: a fixed weapon kind, each of the eight armour slots by its
	/// own chance, and each of the four potion places by a chance. All items are limited to the
	/// level-based item tier. Non-human types equip nothing.
	/// </summary>
	public void feedHumanItems() {
		int itemMaxLevel = this.level / 10 + 1;
		if (itemMaxLevel > 10)
			itemMaxLevel = 10;

		switch (this.type)
		{
			/****************************************************************************
			 * 普通：勇者 (RPG: Swordman)
			 ***************************************************************************/
		case Monster.Type.Swordman:
		{
			Item.Quality maxQuality = Item.Quality.Normal;
			Weapon.Type weaponType = Weapon.Type.Sword;
			int armorChance = 20;
			int potionChance = 5;

			// weapon
			Weapon wep = Weapon.getInstance(weaponType, itemMaxLevel, maxQuality, true);
			feedItem(wep);

			// armors
			for (int i = 0; i < 8; i++) {
				if (Utils.chance(armorChance)) {
					Armor.Type aType = (Armor.Type)(i + 1);
					Armor arm = Armor.getInstance(aType, itemMaxLevel, maxQuality, true);
					feedItem(arm);
				}
			}

			// potions
			for (int i = 0; i < Monster.MAX_POTIONS; i++) {
				if (Utils.chance(potionChance)) {
					// Regular humans get potions of random type at level 1, whatever their own
					// level.
					Potion potion = Potion.getInstance(Potion.Type.Unknown, 1, Item.Quality.Unknown, true);
					feedItem(potion);
				}
			}

		} break;

			/****************************************************************************
			 * 普通：警衛隊長 (RPG: Mace Guard)
			 ***************************************************************************/
		case Monster.Type.Guard:
		{
			Item.Quality maxQuality = Item.Quality.Normal;
			Weapon.Type weaponType = Weapon.Type.Maul;
			int armorChance = 50;
			int potionChance = 5;

			// weapon
			Weapon wep = Weapon.getInstance(weaponType, itemMaxLevel, maxQuality, true);
			feedItem(wep);

			// armors
			for (int i = 0; i < 8; i++) {
				if (Utils.chance(armorChance)) {
					Armor.Type aType = (Armor.Type)(i + 1);
					Armor arm = Armor.getInstance(aType, itemMaxLevel, maxQuality, true);
					feedItem(arm);
				}
			}

			// potions
			for (int i = 0; i < Monster.MAX_POTIONS; i++) {
				if (Utils.chance(potionChance)) {
					Potion potion = Potion.getInstance(Potion.Type.Unknown, 1, Item.Quality.Unknown, true);
					feedItem(potion);
				}
			}

		} break;

			/****************************************************************************
			 * 普通：長槍兵 (RPG: Pikeman)
			 ***************************************************************************/
		case Monster.Type.Pikeman:
		{
			Item.Quality maxQuality = Item.Quality.Normal;
			Weapon.Type weaponType = Weapon.Type.Spear;
			int armorChance = 20;
			int potionChance = 5;

			// weapon
			Weapon wep = Weapon.getInstance(weaponType, itemMaxLevel, maxQuality, true);
			feedItem(wep);

			// armors
			for (int i = 0; i < 8; i++) {
				if (Utils.chance(armorChance)) {
					Armor.Type aType = (Armor.Type)(i + 1);
					Armor arm = Armor.getInstance(aType, itemMaxLevel, maxQuality, true);
					feedItem(arm);
				}
			}

			// potions
			for (int i = 0; i < Monster.MAX_POTIONS; i++) {
				if (Utils.chance(potionChance)) {
					Potion potion = Potion.getInstance(Potion.Type.Unknown, 1, Item.Quality.Unknown, true);
					feedItem(potion);
				}
			}

		} break;

			/****************************************************************************
			 * 普通：弓箭手 (RPG: Bow Scout)
			 ***************************************************************************/
		case Monster.Type.Bowman:
		{
			Item.Quality maxQuality = Item.Quality.Normal;
			Weapon.Type weaponType = Weapon.Type.Bow;
			int armorChance = 20;
			int potionChance = 10;

			// weapon
			Weapon wep = Weapon.getInstance(weaponType, itemMaxLevel, maxQuality, true);
			feedItem(wep);

			// armors
			for (int i = 0; i < 8; i++) {
				if (Utils.chance(armorChance)) {
					Armor.Type aType = (Armor.Type)(i + 1);
					Armor arm = Armor.getInstance(aType, itemMaxLevel, maxQuality, true);
					feedItem(arm);
				}
			}

			// potions
			for (int i = 0; i < Monster.MAX_POTIONS; i++) {
				if (Utils.chance(potionChance)) {
					Potion potion = Potion.getInstance(Potion.Type.Unknown, 1, Item.Quality.Unknown, true);
					feedItem(potion);
				}
			}

		} break;

			/****************************************************************************
			 * 普通：騎士 (RPG: Knight)
			 ***************************************************************************/
		case Monster.Type.Knight:
		{
			Item.Quality maxQuality = Item.Quality.Magic;
			Weapon.Type weaponType = Weapon.Type.Sword;
			int armorChance = 60;
			int potionChance = 10;

			// weapon
			Weapon wep = Weapon.getInstance(weaponType, itemMaxLevel, maxQuality, true);
			feedItem(wep);

			// armors
			for (int i = 0; i < 8; i++) {
				if (Utils.chance(armorChance)) {
					Armor.Type aType = (Armor.Type)(i + 1);
					Armor arm = Armor.getInstance(aType, itemMaxLevel, maxQuality, true);
					feedItem(arm);
				}
			}

			// potions
			for (int i = 0; i < Monster.MAX_POTIONS; i++) {
				if (Utils.chance(potionChance)) {
					Potion potion = Potion.getInstance(Potion.Type.Unknown, 1, Item.Quality.Unknown, true);
					feedItem(potion);
				}
			}

		} break;

			/****************************************************************************
			 * 普通：巫師 (RPG: Wizard)
			 ***************************************************************************/
		case Monster.Type.Wizard:
		{
			Item.Quality maxQuality = Item.Quality.Magic;
			Weapon.Type weaponType = Weapon.Type.Staff;
			// The armour chance here is 40, taken from LEARN_NEW_MAGIC_CHANCE_WHEN_LEVELUP. The
			// King case below takes 25 from FEED_SPECIFIC_SKILL_CHANCE.
			int armorChance = LEARN_NEW_MAGIC_CHANCE_WHEN_LEVELUP;
			int potionChance = 15;

			// weapon
			Weapon wep = Weapon.getInstance(weaponType, itemMaxLevel, maxQuality, true);
			feedItem(wep);

			// armors
			for (int i = 0; i < 8; i++) {
				if (Utils.chance(armorChance)) {
					Armor.Type aType = (Armor.Type)(i + 1);
					Armor arm = Armor.getInstance(aType, itemMaxLevel, maxQuality, true);
					feedItem(arm);
				}
			}

			// potions
			for (int i = 0; i < Monster.MAX_POTIONS; i++) {
				if (Utils.chance(potionChance)) {
					Potion potion = Potion.getInstance(Potion.Type.Unknown, 1, Item.Quality.Unknown, true);
					feedItem(potion);
				}
			}

		} break;

			/****************************************************************************
			 * 普通：牧師 (RPG: Priest)
			 ***************************************************************************/
		case Monster.Type.Priest:
		{
			Item.Quality maxQuality = Item.Quality.Magic;
			Weapon.Type weaponType = Weapon.Type.Staff;
			int armorChance = LEARN_NEW_MAGIC_CHANCE_WHEN_LEVELUP;
			int potionChance = 15;

			// weapon
			Weapon wep = Weapon.getInstance(weaponType, itemMaxLevel, maxQuality, true);
			feedItem(wep);

			// armors
			for (int i = 0; i < 8; i++) {
				if (Utils.chance(armorChance)) {
					Armor.Type aType = (Armor.Type)(i + 1);
					Armor arm = Armor.getInstance(aType, itemMaxLevel, maxQuality, true);
					feedItem(arm);
				}
			}

			// potions
			for (int i = 0; i < Monster.MAX_POTIONS; i++) {
				if (Utils.chance(potionChance)) {
					Potion potion = Potion.getInstance(Potion.Type.Unknown, 1, Item.Quality.Unknown, true);
					feedItem(potion);
				}
			}

		} break;

			/****************************************************************************
			 * 普通：王族 (RPG: Lord)
			 ***************************************************************************/
		case Monster.Type.Lord:
		{
			Item.Quality maxQuality = Item.Quality.Rare;
			Weapon.Type weaponType = Weapon.Type.Dagger;
			int armorChance = 80;
			int potionChance = 20;

			// weapon
			Weapon wep = Weapon.getInstance(weaponType, itemMaxLevel, maxQuality, true);
			feedItem(wep);

			// armors
			for (int i = 0; i < 8; i++) {
				if (Utils.chance(armorChance)) {
					Armor.Type aType = (Armor.Type)(i + 1);
					Armor arm = Armor.getInstance(aType, itemMaxLevel, maxQuality, true);
					feedItem(arm);
				}
			}

			// potions
			for (int i = 0; i < Monster.MAX_POTIONS; i++) {
				if (Utils.chance(potionChance)) {
					Potion potion = Potion.getInstance(Potion.Type.Unknown, 1, Item.Quality.Unknown, true);
					feedItem(potion);
				}
			}

		} break;

			/****************************************************************************
			 * 普通：國王 (RPG: King)
			 ***************************************************************************/
		case Monster.Type.King:
		{
			Item.Quality maxQuality = Item.Quality.Epic;
			Weapon.Type weaponType = Weapon.Type.Axe;
			int armorChance = 100;
			int potionChance = FEED_SPECIFIC_SKILL_CHANCE;

			// weapon
			Weapon wep = Weapon.getInstance(weaponType, itemMaxLevel, maxQuality, true);
			feedItem(wep);

			// armors
			for (int i = 0; i < 8; i++) {
				if (Utils.chance(armorChance)) {
					Armor.Type aType = (Armor.Type)(i + 1);
					Armor arm = Armor.getInstance(aType, itemMaxLevel, maxQuality, true);
					feedItem(arm);
				}
			}

			// potions
			for (int i = 0; i < Monster.MAX_POTIONS; i++) {
				if (Utils.chance(potionChance)) {
					Potion potion = Potion.getInstance(Potion.Type.Unknown, 1, Item.Quality.Unknown, true);
					feedItem(potion);
				}
			}

		} break;

		} // end switch

		// feedItem does not recalculate stats, so this single feedAttr applies everything equipped
		// above.
		this.feedAttr();
	}

	/// <summary>
	/// Bosses ignore level requirements. Everyone else needs a level at or above the item's
	/// required level.
	/// </summary>
	public bool isAbleToEquipItem(Item item)
	{
		int requireLv = item.getRequiredLevel();
		return (this.level >= requireLv) || this.bBoss;
	}

	/// <summary>
	/// Collects candidate upgrades and returns one at random, or null when there are none. It
	/// checks the weapon and each armour slot that is empty or below the level-based tier and not
	/// Epic, plus one potion per free place. Candidates use Normal quality, and the weapon uses
	/// dreamWeapon.
	/// </summary>
	public Item getAWishedItem()
	{
		List<Item> wishedItems = new List<Item>();

		// check weapon
		int maxItemLv = this.level / 10 + 1;
		// Epic equipment is never replaced, even when it is below the current tier.
		if (this.weapon == null || (this.weapon != null && this.weapon.level < maxItemLv && this.weapon.quality != Item.Quality.Epic)) {
			Weapon wep = Weapon.getInstance(this.dreamWeapon, maxItemLv, Item.Quality.Normal, false);
			if (this.isAbleToEquipItem(wep)) {
				wishedItems.Add(wep);
			}
		}

		// check armors
		for (int i = 0; i < 8; i++) {
			Armor.Type aType = (Armor.Type)(1 + i);
			Armor arm = this.getArmor(aType);
			if (arm == null || (arm != null && arm.level < maxItemLv && arm.quality != Item.Quality.Epic)) {
				arm = Armor.getInstance(aType, maxItemLv, Item.Quality.Normal, false);
				if (this.isAbleToEquipItem(arm)) {
					wishedItems.Add(arm);
				}
			}
		}

		// check potions
		maxItemLv = this.level / 20 + 1;
		for (int i = 0; i < Monster.MAX_POTIONS; i++) {
			Potion p = this.getPotion(i);
			if (p == null) {
				p = Potion.getInstance(Potion.Type.Unknown, maxItemLv, Item.Quality.Normal, false);
				if (this.isAbleToEquipItem(p)) {
					wishedItems.Add(p);
				}
			}
		}

		if (wishedItems.Count > 0) {
			// get a rand wished item
			Utils.shuffle(wishedItems);
			return wishedItems[0];
		}

		return null;
	}

	/// <summary>
	/// Decides whether an offered item beats what is equipped. Potions always pass and null always
	/// fails. Weapon prices are scaled by familiarity. For example, with a Sword dream, an offered
	/// Axe priced 100 scores 100 × 1.0, while an equipped Sword priced 90 scores 90 × 1.25 = 112.5,
	/// so the offer is refused.
	/// </summary>
	public bool checkItemValue(Item item)
	{
		bool result = true;

		if (item == null) {
			logWarning("item is null!!");
			result = false;
		}
		else {
			if (item.isPotion == true) {
				return true;
			}

			// calculate the value of this item by monster's perspective
			float factor = 1f;
			if (item.isWeapon == true) {
				Weapon wep = (Weapon)item;
				factor = this.getWeaponFamiliarFactor(wep);
			}
			int originalPrice = item.evalPrice(false);
			float itemValue = originalPrice * factor;

			// compare with currently equipped item
			int currWepPrice = 0;
			float currValue = 0f;
			// With nothing in the matching slot, currValue stays 0, so any item with a
			// non-negative value is accepted.
			if (item.isWeapon == true) {
				if (this.weapon != null) {
					factor = this.getWeaponFamiliarFactor(this.weapon);
					currWepPrice = this.weapon.evalPrice(false);
					currValue = currWepPrice * factor;
				}
			}
			else if (item.isArmor == true) {
				Armor arm = (Armor)item;
				Armor currArmor = this.getArmor(arm.type);
				if (currArmor != null) {
					factor = 1f;
					currWepPrice = currArmor.evalPrice(false);
					currValue = currWepPrice * factor;
				}
			}

			log("item value: " + itemValue + ", currValue: " + currValue);

			result = (itemValue >= currValue);
		}

		return result;
	}

	/// <summary>
	/// Equips an item if the level check passes. A weapon replaces the current one, armour replaces
	/// the piece in its slot, and a potion is appended only below MAX_POTIONS. Stats are not
	/// recomputed, so callers must run feedAttr afterwards.
	/// </summary>
	public void feedItem(Item item) 
	{
		if (item != null) {
			if (this.isAbleToEquipItem(item)) {
				item.bHasOwner = true;
				item.owner = this;

				if (item.isWeapon == true) {
					Weapon wep = item as Weapon;
					this.weapon = wep;
				}
				else if (item.isArmor == true) {
					Armor arm = item as Armor;
					this.setArmor(arm.type, arm);
				}
				else if (item.isPotion == true) {
					if (this.isAbleToCarryMorePotions() == true) {
						Potion pt = item as Potion;
						this.potions.Add(pt);
					}
					else {
						log("monster's potions is already in maximum.");
					}
				}
			}
			else {
				log("[" + this.getName() + "] the item level is too high... req lv: " + item.getRequiredLevel());
			}
		}
		else {
			logWarning("the item parameter is null!");
		}
	}

	/// <summary>
	/// Applies the extra-exp bonus before adding and returns the adjusted amount. For example,
	/// r_extraExp 100 turns 200 into 220. Stored exp is capped at 99999999.
	/// </summary>
	public int increaseExp(int val) 
	{
		// extra exp
		if (this.r_extraExp > 0) {
			float rate = 1f + this.r_extraExp / 1000f;
			val = Mathf.RoundToInt(val * rate);
		}

		this.exp += val;
		if (this.exp > 99999999) {
			this.exp = 99999999;
		}

		return val;
	}

	/// <summary>
	/// The amount still needed for the next level. A level-1 creature with exp 1, for example,
	/// needs 129 - 1 = 128.
	/// </summary>
	public int getNextLvDiffExp() 
	{
		int nextLvExp = Monster.calculateReqExp(this.level + 1);

		return nextLvExp - this.exp;
	}

	// assume monster has required exp for level up
	// assign attributes according to its caps
	public bool levelUp()
	{
		int nextLvExp = Monster.calculateReqExp(this.level + 1);
		if (this.exp >= nextLvExp && this.level < MAX_LEVEL) {
			this.level++;

			// increase attributes by its growth points
			this.increaseBaseAttr();

			// find a magic to learn
			if (isMonster() && Utils.chance(LEARN_NEW_MAGIC_CHANCE_WHEN_LEVELUP)) {
				this.attemptLearnMagic();
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// True while fewer than MAX_POTIONS potions are carried, which gives four places.
	/// </summary>
	public bool isAbleToCarryMorePotions()
	{
		int potionCount = this.potions.Count;
		return (potionCount < MAX_POTIONS);
	}

	public void removeWeapon() 
	{
		this.weapon = null;
	}

	public void removeArmor(Armor.Type type)
	{
		this.armors.Remove(type);
	}

	public void clearArmors()
	{
		this.armors.Clear();
	}

	/// <summary>
	/// List.RemoveAt throws on an index outside the list.
	/// </summary>
	public void removePotion(int index) 
	{
		this.potions.RemoveAt(index);
	}

	public void removePotion(Potion pt) 
	{
		this.potions.Remove(pt);
	}

	public void clearPotions() 
	{
		this.potions.Clear();
	}

	/// <summary>
	/// Overwrites the slot without touching the replaced armour.
	/// </summary>
	public void setArmor(Armor.Type type, Armor arm) {
		this.armors[type] = arm;
	}

	public Armor getArmor(Armor.Type type)
	{
		Armor arm = null;
		if (this.armors.ContainsKey(type)) {
			arm = this.armors[type];
		}
		return arm;
	}

	/// <summary>
	/// Returns null for indexes at or beyond the count. A negative index still reaches the list
	/// indexer, which throws.
	/// </summary>
	public Potion getPotion(int index) 
	{
		if (index < this.potions.Count) {
			return this.potions[index];
		}
		return null;
	}

	/// <summary>
	/// Sum of the four growth rates. It is the value loadPrototypeData checks and that isStronger
	/// and isSuper compare.
	/// </summary>
	public float getTotalGrowlPoints() 
	{
		return this.growCon + this.growStr + this.growDex + this.growInte;
	}

	public static Color getStrongerColor() {
		return new Color32(228, 157, 65, 255);
	}

	public static Color getSuperColor() {
		return new Color32(228, 77, 65, 255);
	}

	/// <summary>
	/// For monsters only. For example, rates 2 + 1.5 + 1 + 1 = 5.5 count as stronger but not super,
	/// and anything at 6 or above is both.
	/// </summary>
	public bool isStronger() {
		float aLevel = this.getTotalGrowlPoints();
		return this.isMonster() && aLevel > 5f;
	}

	public bool isSuper() {
		float aLevel = this.getTotalGrowlPoints();
		return this.isMonster() && aLevel >= 6f;
	}


	/*************************************************************************************
	 * Creature Type Checker
	 *************************************************************************************/
	public bool isPlayer()
	{
		return (this.type == Type.Player);
	}

	public bool isMonster(bool bIncludeTransformed = false)
	{
		return Monster.isMonsterType(this.type, bIncludeTransformed);
	}

	/// <summary>
	/// Monster values run from Orc up to just below Swordman. With bIncludeTransformed, Demon also
	/// counts as a monster.
	/// </summary>
	public static bool isMonsterType(Type aType, bool bIncludeTransformed = false) {
		if (aType >= Type.Orc && aType < Type.Swordman) {
			return true;
		}

		if (bIncludeTransformed && aType == Type.Demon) {
			return true;
		}

		return false;
	}

	public bool isHuman(bool bIncludeTransformed = false)
	{
		return Monster.isHumanType(this.type, bIncludeTransformed);
	}

	/// <summary>
	/// Human values run from Swordman up to just below Bat. With bIncludeTransformed, Angel also
	/// counts as human.
	/// </summary>
	public static bool isHumanType(Type aType, bool bIncludeTransformed = false) {
		if (aType >= Type.Swordman && aType < Type.Bat) {
			return true;
		}

		if (bIncludeTransformed && aType == Type.Angel) {
			return true;
		}

		return false;
	}

	public bool isSummonedCreature()
	{
		return Monster.isSummonedCreatureType(this.type);
	}

	/// <summary>
	/// Covers every value from Bat up to just below Demon, so only the summoned block qualifies.
	/// </summary>
	public static bool isSummonedCreatureType(Type aType) {
		return (aType >= Type.Bat && aType < Type.Demon);
	}

	/// <summary>
	/// The four checks below each need one growth rate strictly above the other three. With a tie
	/// at the top, all four return false.
	/// </summary>
	public bool isToughMonster()
	{
		return (this.growCon > this.growStr && this.growCon > this.growDex && this.growCon > this.growInte);
	}

	public bool isStrongMonster()
	{
		return (this.growStr > this.growCon && this.growStr > this.growDex && this.growStr > this.growInte);
	}

	public bool isAgileMonster()
	{
		return (this.growDex > this.growCon && this.growDex > this.growStr && this.growDex > this.growInte);
	}

	public bool isWiseMonster()
	{
		return (this.growInte > this.growCon && this.growInte > this.growStr && this.growInte > this.growDex);
	}
	/*************************************************************************************
	 * End Of Creature Type Checker
	 *************************************************************************************/

	// --------------------
	// Basic Attribute Equations
	//   * HP = 30 + (CON * 6) + (STR * 2) + (DEX) + (INTE * 0.5)
	//   * Damage = 1 + (STR) * 0.4
	//   * Armor class = (CON * 0.1) + (STR * 0.05) + (DEX * 0.2)
	//   * Evasion ratio = (DEX) * 0.6%
	//   * Resistance ratio = 2 * (INTE)
	// --------------------
	private int calculateCurrAttr(int lv, float growRate)
	{
		// Base attribute at a level is 3 + growth × level, rounded. Growth 2.5 at level 10 gives
		// 28, and growth 0 stays at 3.
		return Mathf.RoundToInt(Monster.INIT_BASIC_ATTR + growRate * lv / 1);
	}

	/// <summary>
	/// The INTE term comes from the inte field rather than a parameter, so inte must be current
	/// before this runs.
	/// </summary>
	private int calculateHp(int con, int str, int dex)
	{
		return Mathf.RoundToInt(30 + (con * 6 + str * 2 + dex + this.inte * 0.5f));
	}

	private int calculateMana(int inte)
	{
		return Mathf.RoundToInt (inte * 2);
	}

	private int calculateDamage(int str)
	{
		return (1 + Mathf.RoundToInt (0.4f * (float)str));
	}

	/// <summary>
	/// Dex 500 adds 50% to the base speed, scaling linearly. Dex 100 turns 1000 into 1100.
	/// </summary>
	public int calculateAttackSpeed(int baseAttackSpeed)
	{
		float fraction = (float)dex / 500f;
		int aSpeed = Mathf.RoundToInt(baseAttackSpeed * (1f + (0.5f * fraction)));
		return aSpeed;
	}

	/// <summary>
	/// For con 10, str 10, dex 10: 1 + 0.5 + 2 = 3.5. Mathf.RoundToInt rounds this half to the even
	/// 4.
	/// </summary>
	private int calculateAC(int con, int str, int dex)
	{
		int aAC = Mathf.RoundToInt (0.1f * (float)con + 0.05f * (float)str + 0.2f * (float)dex);
		return aAC;
	}

	/// <summary>
	/// Reads the str field for its second term. Dex 40 with str 20 gives 50, i.e. 5% on the
	/// thousandths scale.
	/// </summary>
	private int calculateCriticalHitRate(int dex)
	{
		// critical hit rate = (DEX) + (STR) * 0.5%
		int aRate = Mathf.RoundToInt (dex + 0.5f * str);
		if (aRate > 1000) aRate = 1000;
		return aRate;
	}

	private int calculateDodgeRate(int dex)
	{
		// dodge rate = (DEX) * 0.6%
		int aRate = Mathf.RoundToInt(0.6f * dex);
		if (aRate > 1000) aRate = 1000;
		return aRate;
	}

	/// <summary>
	/// Turns a thousandths resistance into a damage multiplier: 200 gives 0.8, and the 950 cap
	/// still lets 5% through.
	/// </summary>
	public static float getResistFactor(int resist)
	{
		float rate = 1f - (float)resist / 1000f;
		return rate;
	}

	/// <summary>
	/// AC 100 gives 100/500 × 1000 = 200, so physical hits against it are cut by 20%.
	/// </summary>
	public static int calculatePhysicalResist(int ac)
	{
		float rate = ((float)ac / Monster.MAX_ARMOR_CLASS);
		int aResist = Mathf.RoundToInt(rate * 1000f);
		if (aResist > MAX_RESISTANCE) aResist = MAX_RESISTANCE;
		return aResist;
	}

	/// <summary>
	/// Two points per INTE, capped at 1000 here. calculateAttributes later clamps each resistance
	/// to 950.
	/// </summary>
	public static int calculateMagicResist(int inte)
	{
		int aResist = 2 * inte;
		if (aResist > 1000) {
			aResist = 1000;
		}
		return aResist;
	}

	/// <summary>
	/// Adds resisted physical damage and the four resisted elemental damages. Any non-null target
	/// takes at least 1.
	/// </summary>
	public int calculateOverallDamage(Monster target)
	{
		if (target == null) {
			return 0;
		}

		int physical = this.calculatePhysicalDamage(target);
		int magical = this.calculateOverallMagicDamage(target);

		int result = physical + magical;
		if (result < 1) {
			result = 1;
		}

		return result;
	}

	public int getActualMinDamage()
	{
		return this.getActualDamage(this.dmgMin);
	}

	public int getActualMaxDamage()
	{
		return this.getActualDamage(this.dmgMax);
	}

	/// <summary>
	/// The three damage buffs stack multiplicatively. MightyAura 20 and WarRoar 10, for example,
	/// turn 10 into 10 × 1.2 × 1.1 = 13.2, which rounds to 13.
	/// </summary>
	public int getActualDamage(int dmg)
	{
		float result = (float)dmg;

		// might
		Effect effect = this.getEffect(Effect.Type.MightyAura);
		if (effect != null) {
			float rate = 1f + (effect.workingPoints / 100.0f);
			result *= rate;
		}

		// war roar
		effect = this.getEffect(Effect.Type.WarRoar);
		if (effect != null) {
			float rate = 1f + (effect.workingPoints / 100.0f);
			result *= rate;
		}

		// bloodlust
		effect = this.getEffect(Effect.Type.Bloodlust);
		if (effect != null) {
			float rate = 1f + (effect.workingPoints / 100.0f);
			result *= rate;
		}

		return Mathf.RoundToInt(result);
	}

	/// <summary>
	/// Fragile cuts AC by its working points as a percentage: 30 points turn AC 40 into 28.
	/// </summary>
	public int getActualAC()
	{
		int result = this.ac;

		// fragile
		Effect effect = this.getEffect(Effect.Type.Fragile);
		if (effect != null) {
			float rate = 1f - (effect.workingPoints / 100.0f);
			result = Mathf.RoundToInt(result * rate);
		}

		return result;
	}

	/// <summary>
	/// DodgeAura adds 10 thousandths per point. The result is not clamped, so it can pass the 800
	/// cap set in calculateAttributes.
	/// </summary>
	public int getActualDodge()
	{
		int result = this.r_dodgeChance;

		// dodge aura
		Effect effect = this.getEffect(Effect.Type.DodgeAura);
		if (effect != null) {
			result += effect.workingPoints * 10;
		}

		return result;
	}

	/// <summary>
	/// Berserk multiplies speed by workingPoints/100 directly. 150 gives 1.5 times the speed, and
	/// values under 100 slow the attacker.
	/// </summary>
	public int getActualAttackSpeed()
	{
		int result = this.r_attackSpeed;

		// berserk
		Effect effect = this.getEffect(Effect.Type.Berserk);
		if (effect != null) {
			float rate = effect.workingPoints / 100f;
			result = Mathf.RoundToInt(result * rate);
		}

		return result;
	}

	/// <summary>
	/// Rolls between the buffed min and max damage, then reduces the roll by the target's AC-based
	/// resistance, including Fragile.
	/// </summary>
	private int calculatePhysicalDamage(Monster target)
	{
		if (target == null) {
			return 0;
		}

		int result = Utils.randomIntWithin(this.getActualMinDamage(), this.getActualMaxDamage());

		int resist = Monster.calculatePhysicalResist(target.getActualAC());
		if (result > 0 && resist > 0) {
			float resistFactor = Monster.getResistFactor(resist);
			result = Mathf.RoundToInt(result * resistFactor);
		}

		return result;
	}

	private int calculateOverallMagicDamage(Monster target)
	{
		if (target == null) {
			return 0;
		}

		int fireDmg = this.calculateMagicDamage(target, Const.ElementalType.Fire);
		int iceDmg = this.calculateMagicDamage(target, Const.ElementalType.Ice);
		int lightningDmg = this.calculateMagicDamage(target, Const.ElementalType.Lightning);
		int poisonDmg = this.calculateMagicDamage(target, Const.ElementalType.Poison);

		return fireDmg + iceDmg + lightningDmg + poisonDmg;
	}

	/// <summary>
	/// Picks the attacker's damage and the target's resistance for one element. Zero damage or zero
	/// resistance skips the multiplier. A fire damage of 20 against 500 resistance, for example,
	/// becomes 10.
	/// </summary>
	private int calculateMagicDamage(Monster target, Const.ElementalType elmType)
	{
		if (target == null) {
			return 0;
		}

		int result = 0;
		int resist = 0;
		switch (elmType)
		{
		case Const.ElementalType.Fire:      result = this.fireDmg;       resist = target.r_fireResist;      break;
		case Const.ElementalType.Ice:       result = this.iceDmg;        resist = target.r_iceResist;       break;
		case Const.ElementalType.Lightning: result = this.lightningDmg;  resist = target.r_lightningResist; break;
		case Const.ElementalType.Poison:    result = this.poisonDmg;     resist = target.r_poisonResist;    break;
		default:
			break;
		}

		if (result > 0 && resist > 0) {
			float resistFactor = Monster.getResistFactor(resist);
			result = Mathf.RoundToInt(result * resistFactor);
		}

		return result;
	}

	/// <summary>
	/// Rolls between half and one and a half times INTE: inte 10 gives a range of 5 to 15.
	/// </summary>
	public int getRandomIntelligencePoints()
	{
		int min = Mathf.RoundToInt(this.inte * 0.5f);
		int max = Mathf.RoundToInt(this.inte * 1.5f);
		int result = Utils.randomIntWithin(min, max);

		return result;
	}

	/// <summary>
	/// Unknown when no weapon is equipped. WeaponMastery raises any known level by one, so Favorite
	/// becomes Expert. Creatures that are neither monster nor human are always Normal with a
	/// weapon.
	/// </summary>
	public WeaponFamiliar getEquippedWeaponFamiliar()
	{
		WeaponFamiliar familiar = WeaponFamiliar.Unknown;
		if (this.weapon != null) {
			familiar = Monster.getWeaponFamiliar(this.dreamWeapon, this.weapon.type);
			if (this.skillType == Skill.Type.WeaponMastery && familiar != Monster.WeaponFamiliar.Unknown) {
				familiar++;
			}

			if (!this.isMonster() && !this.isHuman()) {
				familiar = Monster.WeaponFamiliar.Normal;
			}
		}

		return familiar;
	}

	public float getEquippedWeaponFamiliarFactor()
	{
		WeaponFamiliar familiar = this.getEquippedWeaponFamiliar();
		return this.getWeaponFamiliarFactor(familiar);
	}

	public float getWeaponFamiliarFactor(Weapon wep)
	{
		WeaponFamiliar familiar = this.getWeaponFamiliar(wep);
		return this.getWeaponFamiliarFactor(familiar);
	}

	/// <summary>
	/// Unknown maps to a factor of 0, so an item of an unknown weapon kind has no value in
	/// checkItemValue.
	/// </summary>
	public float getWeaponFamiliarFactor(WeaponFamiliar familiar) {
		float factor = 0;
		switch (familiar)
		{
		case WeaponFamiliar.Terrible: factor = 0.75f;  break;
		case WeaponFamiliar.Normal:   factor = 1f;     break;
		case WeaponFamiliar.Favorite: factor = 1.25f;  break;
		case WeaponFamiliar.Expert:   factor = 1.35f;  break;
		default:
			break;
		}
		return factor;
	}

	/// <summary>
	/// WeaponMastery moves Terrible to Normal and Normal to Favorite here, leaving Favorite and
	/// Unknown unchanged.
	/// </summary>
	public WeaponFamiliar getWeaponFamiliar(Weapon wep)
	{
		WeaponFamiliar familiar = Monster.getWeaponFamiliar(this.dreamWeapon, wep.type);
		if (this.skillType == Skill.Type.WeaponMastery && familiar != Monster.WeaponFamiliar.Favorite && familiar != Monster.WeaponFamiliar.Unknown) {
			familiar++;
		}

		return familiar;
	}

	/// <summary>
	/// The dream weapon gives Favorite, two related kinds give Normal, and everything else gives
	/// Terrible. For example, a Bow dream rates Crossbow and Staff as Normal and Sword as Terrible.
	/// An Unknown weapon, or a dream kind not listed, gives Unknown.
	/// </summary>
	public static WeaponFamiliar getWeaponFamiliar(Weapon.Type dream, Weapon.Type wepType)
	{
		WeaponFamiliar result = WeaponFamiliar.Unknown;

		if (wepType != Weapon.Type.Unknown) {
			switch (dream)
			{
				// acceptable weapons
			case Weapon.Type.Sword:
				if (wepType == dream) result = WeaponFamiliar.Favorite;
				else if (wepType == Weapon.Type.Axe || wepType == Weapon.Type.Dagger) result = WeaponFamiliar.Normal;
				else result = WeaponFamiliar.Terrible;
				break;

			case Weapon.Type.Axe:
				if (wepType == dream) result = WeaponFamiliar.Favorite;
				else if (wepType == Weapon.Type.Sword || wepType == Weapon.Type.Dagger) result = WeaponFamiliar.Normal;
				else result = WeaponFamiliar.Terrible;
				break;

			case Weapon.Type.Bow:
				if (wepType == dream) result = WeaponFamiliar.Favorite;
				else if (wepType == Weapon.Type.Crossbow || wepType == Weapon.Type.Staff) result = WeaponFamiliar.Normal;
				else result = WeaponFamiliar.Terrible;
				break;

			case Weapon.Type.Staff:
				if (wepType == dream) result = WeaponFamiliar.Favorite;
				else if (wepType == Weapon.Type.Dagger || wepType == Weapon.Type.Crossbow) result = WeaponFamiliar.Normal;
				else result = WeaponFamiliar.Terrible;
				break;

			case Weapon.Type.Maul:
				if (wepType == dream) result = WeaponFamiliar.Favorite;
				else if (wepType == Weapon.Type.Spear || wepType == Weapon.Type.Axe) result = WeaponFamiliar.Normal;
				else result = WeaponFamiliar.Terrible;
				break;

			case Weapon.Type.Spear:
				if (wepType == dream) result = WeaponFamiliar.Favorite;
				else if (wepType == Weapon.Type.Bow || wepType == Weapon.Type.Crossbow) result = WeaponFamiliar.Normal;
				else result = WeaponFamiliar.Terrible;
				break;

			case Weapon.Type.Dagger:
				if (wepType == dream) result = WeaponFamiliar.Favorite;
				else if (wepType == Weapon.Type.Spear || wepType == Weapon.Type.Sword) result = WeaponFamiliar.Normal; 
				else result = WeaponFamiliar.Terrible;
				break;

			case Weapon.Type.Crossbow:
				if (wepType == dream) result = WeaponFamiliar.Favorite;
				else if (wepType == Weapon.Type.Bow || wepType == Weapon.Type.Spear) result = WeaponFamiliar.Normal;
				else result = WeaponFamiliar.Terrible;
				break;

			default:
				break;
			
			}
		}

		return result;
	}

	public GameObject createImageObj(float size = 100f, string name=null) {
		return Monster.createImageObjByType(this.type, this.bBoss,
		                                    this.style,
		                                    this.displayColor,
		                                    size,
		                                    name);
	}

	public static GameObject createImageObjByType(Type aType, 
	                                              int aStyle, 
	                                              Color aDisplayColor,
	                                              float size=100f,
	                                              string name = null)
	{
		return Monster.createImageObjByType(aType, false, aStyle, aDisplayColor, size, name);
	}

	/// <summary>
	/// Instantiates the MonsterImage prefab and fills it from monsters_atlas. Summoned creatures
	/// show one "-walk_1" frame on Body with the other parts hidden. Everything else gets head,
	/// hands, legs and body sprites, e.g. "orc-head_3" or "orc_boss-head". Returns null when the
	/// prefab is missing.
	/// </summary>
	public static GameObject createImageObjByType(Type aType,
	                                              bool bBoss,
	                                              int aStyle,
	                                              Color aDisplayColor,
	                                              float size=100f,
	                                              string name=null)
	{
		GameObject obj = Utils.getPrefab("MonsterImage");
		if (obj != null) {
			GameObject result = GameObject.Instantiate(obj) as GameObject;
			if (name != null) {
				result.name = name;
			}

			string baseFilename = Monster.getFilenameByType(aType, bBoss);
			string nextFilename = "";

			// Transform.Find returns null for a missing child, so the prefab must contain Head,
			// Hands, Legs and Body, or reading .gameObject throws.
			GameObject head  = result.transform.Find("Head").gameObject;
			GameObject hands = result.transform.Find("Hands").gameObject;
			GameObject legs  = result.transform.Find("Legs").gameObject;
			GameObject body  = result.transform.Find("Body").gameObject;

			result.SetSize(new Vector2(size, size));

			if (isSummonedCreatureType(aType) == true) {
				nextFilename = baseFilename + "-walk_1";
				Sprite sp = Utils.getSpriteFromSheet(nextFilename, "monsters_atlas");
				Utils.changeImage(body, sp);
				Utils.setColor(body, aDisplayColor);
				body.SetSize(new Vector2(size, size));

				head.SetActive(false);
				hands.SetActive(false);
				legs.SetActive(false);
			}
			else {
				nextFilename = baseFilename + "-head";
				if (bBoss == false)  nextFilename += "_" + aStyle;
				Sprite sp = Utils.getSpriteFromSheet(nextFilename, "monsters_atlas");
				Utils.changeImage(head, sp);
				Utils.setColor(head, aDisplayColor);
				head.SetSize(new Vector2(size, size));

				nextFilename = baseFilename + "-hands";
				sp = Utils.getSpriteFromSheet(nextFilename, "monsters_atlas");
				Utils.changeImage(hands, sp);
				Utils.setColor(hands, aDisplayColor);
				hands.SetSize(new Vector2(size, size));

				nextFilename = baseFilename + "-legs";
				sp = Utils.getSpriteFromSheet(nextFilename, "monsters_atlas");
				Utils.changeImage(legs, sp);
				Utils.setColor(legs, aDisplayColor);
				legs.SetSize(new Vector2(size, size));

				nextFilename = baseFilename + "-body";
				sp = Utils.getSpriteFromSheet(nextFilename, "monsters_atlas");
				Utils.changeImage(body, sp);
				Utils.setColor(body, aDisplayColor);
				body.SetSize(new Vector2(size, size));

				head.SetActive(true);
				hands.SetActive(true);
				legs.SetActive(true);
			}

			return result;
		}
		else {
			Utils.logWarning("cannot get the monster image prefab!");
		}

		return null;
	}

	/// <summary>
	/// Each term is truncated to int separately. Level 1 gives 50 - 37 - 12 = 1, and level 2 gives
	/// 246 - 92 - 25 = 129.
	/// </summary>
	public static int calculateReqExp(int lv) 
	{
		// y = 50 * (x^2.3) - 37.5 * (x^1.3) - 12.5 * x
		float e = 150f;
		return (int)(e / 3 * Mathf.Pow(lv, 2.3f)) - (int)(e / 4 * Mathf.Pow(lv, 1.3f)) - (int)(e / 12 * lv);
	}
	
	/// <summary>
	/// Level 10 gives 150 × 1.8 = 270, and a level-10 boss gives 2700.
	/// </summary>
	public int calculateDeadExp() {
		int exp = Monster.calculateDeadExp(this.level);
		if (this.bBoss) {
			exp *= 10;
		}
		return exp;
	}

	public static int calculateDeadExp(int lv) 
	{
		float e = 150f;
		float lvFactor = 1f + lv * 0.08f;
		return Mathf.RoundToInt(e * lvFactor);
	}

	/// <summary>
	/// The cost rises 4% per level above 1: 50 at level 1, 100 at level 26. Training cost and
	/// reward are each half of it.
	/// </summary>
	public static int getAdventureCost(int aLevel)
	{
		float lvFactor = 1f + 0.04f * (aLevel - 1);
		int result = Mathf.RoundToInt(50 * lvFactor);
		return result;
	}

	public int getAdventureCost()
	{
		return Monster.getAdventureCost(this.level);
	}

	public int getTraningCost()
	{
		int result = this.getAdventureCost() / 2;
		return result;
	}

	public int getTraningMagicCost()
	{
		int result = this.getAdventureCost();
		return result;
	}

	public int getReward()
	{
		return Monster.getReward(this.level);
	}

	public static int getReward(int aLevel) {
		int result = Monster.getAdventureCost(aLevel) / 2;
		return result;
	}

	/// <summary>
	/// Starting money is 300 plus a roll between 10 and 50 for each level. At level 5, for example,
	/// that is 350 to 550.
	/// </summary>
	public void resetMoney()
	{
		this.money = 300 + Utils.randomIntWithin(10, 50) * this.level;
	}

	public int increaseMoney(int val) 
	{
		this.money += val;
		if (this.money > 99999999) {
			this.money = 99999999;
		}

		return val;
	}

	/// <summary>
	/// Refuses when money is short unless bForce is set. A forced charge floors money at 0 instead
	/// of going negative.
	/// </summary>
	public bool decreaseMoney(int val, bool bForce = false) 
	{
		if (this.money >= val || bForce) {
			this.money -= val;
			if (this.money < 0) {
				this.money = 0;
			}
			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns false without changing hp when hp is already full. Otherwise it adds the value and
	/// clips at maxHp. increaseMp does the same for mana.
	/// </summary>
	public bool increaseHp(int val)
	{
		if (this.hp < this.maxHp) {
			this.hp += val;
			if (this.hp > this.maxHp) {
				this.hp = this.maxHp;
			}
			return true;
		}
		return false;
	}

	public bool increaseMp(int val)
	{
		if (this.mp < this.maxMp) {
			this.mp += val;
			if (this.mp > this.maxMp) {
				this.mp = this.maxMp;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// The chance is growInte × 20. Growth 2.5 gives 50, and growth 5 or more always passes
	/// Utils.chance. Returns the magic learned or raised, or Unknown.
	/// </summary>
	public Magic.Type attemptLearnMagic()
	{
		int chance = Mathf.RoundToInt(growInte * 100 / LEARNING_MAGIC_LEVEL_GAP);
		if (Utils.chance(chance)) {
			return this.learnRandomMagic();
		}
		
		return Magic.Type.Unknown;
	}

	/// <summary>
	/// Healer, Warlock and Summoner owners narrow the pool to positive, destructive or summon magic
	/// on a 50 roll. Otherwise any magic type can be picked.
	/// </summary>
	public Magic.Type learnRandomMagic()
	{
		// all kinds of magic
		List<Magic.Type> types = Magic.getAllTypes();

		// decide learning positive or destructive magic
		int idx = 0;
		if (this.skill != null) {
			if (this.skill.type == Skill.Type.Healer) {
				if (Utils.chance(LEARN_SPECIFIC_MAGIC_CHANCE)) {
					types = Magic.getPositiveTypes();
				}
			}
			else if (this.skill.type == Skill.Type.Warlock) {
				if (Utils.chance(LEARN_SPECIFIC_MAGIC_CHANCE)) {
					types = Magic.getDestructiveTypes();
				}
			}
			else if (this.skill.type == Skill.Type.Summoner) {
				if (Utils.chance(LEARN_SPECIFIC_MAGIC_CHANCE)) {
					types = Magic.getSummonTypes();
				}
			}
		}

		idx = Utils.randomInt(types.Count);
		Magic.Type type = types[idx];

		return this.learnMagic(type);
	}

	/// <summary>
	/// A new magic starts at level 1. An existing one rises only while the creature's level is at
	/// least 20 times its current magic level, so level 2 needs creature level 20 and level 5 needs
	/// 80. A magic at 5 returns Unknown. A blocked raise still returns the type unchanged.
	/// </summary>
	public Magic.Type learnMagic(Magic.Type magicType)
	{
		Magic.Type result = magicType;

		// 法术只有五级
		if (this.magics.ContainsKey(magicType)) {
			int mLv = this.magics[magicType];
			if (mLv < 5) {
				int reqLv = mLv * 20;
				if (this.level >= reqLv) {
					mLv++;
					this.magics[magicType] = mLv;
				}
			}
			else {
				result = Magic.Type.Unknown;
			}
		}
		else {
			this.magics.Add(magicType, 1);
		}

		return result;
	}

	/// <summary>
	/// Always takes dreamWeapon from the prototype. Growth rates are copied only when their total
	/// is under 0.1, which protects randomised or saved rates. Any JSON access failure is logged
	/// and returns false.
	/// </summary>
	public bool loadPrototypeData(JsonData jsonobj)
	{
		try {
			this.dreamWeapon = (Weapon.Type)jsonobj["dreamWeapon"].AsInt;
			float pt = this.getTotalGrowlPoints();
			if (pt < 0.1f) {
				this.growCon     = jsonobj["con"].AsFloat;
				this.growStr     = jsonobj["str"].AsFloat;
				this.growDex     = jsonobj["dex"].AsFloat;
				this.growInte    = jsonobj["inte"].AsFloat;
			}
			return true;
		}
		catch (Exception ex) {
			Utils.logError("get exception: " + ex);
		}

		return false;
	}

	public bool hasDestructiveMagic() 
	{
		return this.hasMagicKind(Magic.Kind.Destructive);
	}

	public bool hasPostiveMagic()
	{
		return this.hasMagicKind(Magic.Kind.Postive);
	}

	public bool hasSummonMagic()
	{
		return this.hasMagicKind(Magic.Kind.Summon);
	}

	public bool hasActiveSkill() {
		return (this.skill != null && this.skill.isActive());
	}

	public bool hasSkill(Skill.Type aSkillType) {
		return (this.skill != null && this.skill.type == aSkillType);
	}

	/// <summary>
	/// Checks each learned magic's kind and stops at the first match.
	/// </summary>
	private bool hasMagicKind(Magic.Kind kind) 
	{
		foreach (Magic.Type mType in this.magics.Keys) {
			Magic.Kind mKind = Magic.getKindByType(mType);
			if (mKind == kind) {
				return true;
			}
		}
		return false;
	}

	public bool hasMagic(Magic.Type magicType) 
	{
		return this.magics.ContainsKey(magicType);
	}

	public Magic.Type getARandomDestructiveMagic(List<Magic.Type> exceptList = null) 
	{
		return this.getARandomLearnedMagic(Magic.Kind.Destructive, exceptList);
	}

	public Magic.Type getARandomPostiveMagic(List<Magic.Type> exceptList = null) 
	{
		return this.getARandomLearnedMagic(Magic.Kind.Postive, exceptList);
	}

	public Magic.Type getARandomSummonMagic(List<Magic.Type> exceptList = null) 
	{
		return this.getARandomLearnedMagic(Magic.Kind.Summon, exceptList);
	}
	
	/// <summary>
	/// Shuffles the learned magics and returns the first that matches the kind (Unknown means any
	/// kind) and is not in exceptList. Returns Unknown when nothing qualifies, including when
	/// nothing is learned.
	/// </summary>
	public Magic.Type getARandomLearnedMagic(Magic.Kind kind = Magic.Kind.Unknown, List<Magic.Type> exceptList = null) 
	{
		if (this.magics.Count > 0) {
			List<Magic.Type> magicTypes = this.magics.Keys.ToList();
			Utils.shuffle(magicTypes);

			if (kind == Magic.Kind.Unknown) {
				if (exceptList != null) {
					foreach (Magic.Type type in magicTypes) {
						if (!exceptList.Contains(type)) {
							return type;
						}
					}
				}
				else {
					return magicTypes[0];
				}
			}
			else {
				foreach (Magic.Type type in magicTypes) {
					Magic.Kind mKind = Magic.getKindByType(type);
					if (mKind == kind) {
						if (exceptList != null) {
							if (!exceptList.Contains(type)) {
								return type;
							}
						}
						else {
							return type;
						}
					}
				}
			}
		}

		return Magic.Type.Unknown;
	}

	/// <summary>
	/// Clears visit-scoped state, such as effects, temporary colour, speed, shop flags, status,
	/// position and stolen item, before the creature is reused as a customer. Money, stats and
	/// equipment are untouched.
	/// </summary>
	public void reset()
	{
		this.effectDic.Clear();
		this.tmpDisplayColor = new Color32(0, 0, 0, 0);
		this.speed = Monster.STANDARD_SPEED;
		this.bVisistedShop = false;
		this.bDidShopping = false;
		this.bRush = false;
		this.bPresented = false;
		this.bDirectionRight = false;
		this.bResurrect = false;
		this.status = Monster.Status.Unknown;
		this.shopPosition = Vector3.zero;
		this.stolenItem = null;
	}

	/// <summary>
	/// Drops effects and the working potion, then recomputes stats. The feedAttr call sets hp and
	/// mp to their maximums whether or not bRestoreHpMp is set.
	/// </summary>
	public void restoreAttributesAndCondition(bool bRestoreHpMp = true) 
	{
		if (bRestoreHpMp) {
			this.hp = this.maxHp;
			this.mp = this.maxMp;
		}
		this.workingPotion = null;
		this.bResurrect = false;
		this.effectDic.Clear();
		this.tmpDisplayColor = new Color32(0, 0, 0, 0);
		this.feedAttr();
	}

	public void prepareForAdventure() 
	{
		this.effectDic.Clear();
		this.tmpDisplayColor = new Color32(0, 0, 0, 0);
	}

	public void prepareForInShop()
	{
		this.tmpMoney = this.money;
	}

	/// <summary>
	/// bRush is re-rolled on every call. A promotion doubles the chance.
	/// </summary>
	public void decideSpeedInShop()
	{
		int chance = RUSH_CHANCE;
		if (GameData.instance.isInPromotion()) {
			chance *= 2;
		}
		this.bRush = Utils.chance(chance);
	}

	/// <summary>
	/// Before all tutorials are finished, no customer is a thief. After that, the 50-in-1000 chance
	/// is reduced by the Monitor skill's factor: a factor of 0.4 gives 30, or 3%.
	/// </summary>
	public void decideThiefInShop()
	{
		if (Tutorial.isFinishedAll() == true) {
			PlayerSkill.Type aType = PlayerSkill.Type.Monitor;
			PlayerSkill pSkill = PlayerSkill.getInstance(aType);
			float downFactor = 1.0f - pSkill.getEffectFactor();
			int chance = Mathf.RoundToInt(THIEF_CHANCE * downFactor);

			// gen rnd value with 0 ~ 999
			int rnd = Utils.randomInt(1000);

			this.bThief = (rnd < chance);
		}
		else {
			this.bThief = false;
		}
	}

	public void decideDirection()
	{
		this.bDirectionRight = Utils.chance(50);
	}

	public void onKillEnemy(Monster enemy)
	{
		this.killCount++;
	}

	/// <summary>
	/// Clears combat effects and counts the death. Only human deaths raise the global
	/// killed-enemies total.
	/// </summary>
	public void onDead()
	{
		this.effectDic.Clear();
		this.tmpDisplayColor = new Color32(0, 0, 0, 0);

		this.deadCount++;
		if (this.isHuman() == true) {
			GameData.instance.increaseTotalKilledEnemies();
		}
	}

	public int getEquipmentsCount()
	{
		// Counts filled armour slots plus the weapon. Slots emptied through removeArmor are not
		// counted here.
		int result = this.armors.Count();
		if (this.weapon != null) {
			result++;
		}

		return result;
	}

	/******************************
	 * Effect Methods
	 ******************************/	
	public bool hasEffect(Effect.Type eType)
	{
		return this.effectDic.ContainsKey(eType);
	}

	public Effect getEffect(Effect.Type eType)
	{
		if (this.effectDic != null && this.effectDic.ContainsKey(eType)) {
			return this.effectDic[eType];
		}
		return null;
	}

	public Dictionary<Effect.Type, Effect> getEffects()
	{
		return this.effectDic;
	}

	/// <summary>
	/// Dictionary.Add throws if an effect of this type is already active, so callers must check
	/// hasEffect or removeEffect first.
	/// </summary>
	public Effect addEffect(Effect.Type eType, int remainTime, int workingPoints)
	{
		Effect effect = Effect.getInstance(eType, remainTime, workingPoints);
		this.effectDic.Add(eType, effect);

		return effect;
	}

	public void removeEffect(Effect.Type eType)
	{
		this.effectDic.Remove(eType);
	}
	/******************************
	 * End Of Effect Methods
	 ******************************/	

	/******************************
	 * Visual Methods
	 ******************************/
	public Color getDisplayColor() {
		if (this.tmpDisplayColor.a > 0) {
			return this.tmpDisplayColor;
		}
		return this.displayColor;
	}
	/******************************
	 * end of Visual Methods
	 ******************************/

	/******************************
	 * Money Generator Methods
	 ******************************/
	public bool generateMoney()
	{
		bool result = false;

		// compute time diff
		int secs = this.getElapsedSecondsFromLastGenerateMoneyTime();

		// decide generated moneys
		int moneyCount = secs / GENERATE_MONEY_INTERVAL;
		int generatedMoney = 0;
		if (moneyCount > 0) {
			if (moneyCount > MAX_GENERATE_MONEY_COUNT) {
				moneyCount = MAX_GENERATE_MONEY_COUNT;
				this.resetLastGenerateMoneyTime(-1);
			}
			else {
				int secs2 = moneyCount * GENERATE_MONEY_INTERVAL;
				this.resetLastGenerateMoneyTime(secs2);
			}

			for (int i = 0; i < moneyCount; i++) {
				int epCost = this.getAdventureCost() / 10;
				this.increaseMoney(epCost);
				generatedMoney += epCost;
			}
			result = true;
		}

		return result;
	}

	/// <summary>
	/// A non-negative value moves the timestamp forward by exactly the paid intervals. A negative
	/// value resets it to now.
	/// </summary>
	public void resetLastGenerateMoneyTime(int seconds) 
	{
		if (seconds >= 0) {
			TimeSpan ts = TimeSpan.FromSeconds(seconds);
			this.lastGenerateMoneyTime = this.lastGenerateMoneyTime.Add(ts);
		}
		else {
			this.lastGenerateMoneyTime = Utils.getNowDate();
		}
	}

	public int getElapsedSecondsFromLastGenerateMoneyTime()
	{
		return Utils.getElapsedSeconds(this.lastGenerateMoneyTime);
	}
	/******************************
	 * Money Generator Methods
	 ******************************/

	/******************************
	 * Item multi-type methods
	 ******************************/
	public void decreaseItemDurabilityWhenHurt(bool bCritical)
	{
		// collect available armors
		List<Item> items = new List<Item>();
		foreach (Armor arm in this.armors.Values) {
			if (arm.isAvailable() == true) {
				items.Add(arm);
			}
		}

		// select an item
		if (items.Count > 0) {
			int idx = Utils.randomInt(items.Count);
			Item item = items[idx];
			int rate = Utils.randomIntWithin(3, 5);
			if (bCritical) {
				rate *= 3;
			}
			item.decreaseDurability(rate);
		}
	}

	/// <summary>
	/// Collects decayed potions first and removes them afterwards. Removing inside the foreach
	/// would change the list during enumeration and throw.
	/// </summary>
	public void checkPotionsDecayed() 
	{
		List<Potion> delPotions = new List<Potion>();
		foreach (Potion p in this.potions) {
			int dur = p.calculateDurability();
			if (dur < 0) {
				delPotions.Add(p);
			}
		}

		foreach (Potion p in delPotions) {
			this.removePotion(p);
		}
	}
	/******************************
	 * End of Item multi-type methods
	 ******************************/

	/******************************
	 * Item callback methods
	 ******************************/
	public void equippedItemBroken(Item aItem) 
	{
		this.feedAttr();
	}
	/******************************
	 * End of Item callback methods
	 ******************************/

	/******************************
	 * Serialization Methods
	 ******************************/
	public override JsonData toJSON() 
	{
		JsonData jsonObj = new JsonData();
		
		// basic
		jsonObj["guid"] = new JsonData(this.guid);
		jsonObj["type"] = new JsonData((int)this.type);
		jsonObj["style"] = new JsonData(this.style);
		// Only red, green and blue are stored. parseJSON rebuilds the colour with alpha 1.
		List<double> rgbList = new List<double>();
		rgbList.Add((double)this.displayColor.r);
		rgbList.Add((double)this.displayColor.g);
		rgbList.Add((double)this.displayColor.b);
		jsonObj["displayColor"] = List2JsonArray<double>(rgbList);
		if (this.displayName != null) {
			jsonObj["displayName"] = new JsonData(this.displayName);
		}

		// attributes
		jsonObj["money"] = new JsonData(this.money);
		jsonObj["level"] = new JsonData(this.level);
		jsonObj["exp"] = new JsonData(this.exp);
		jsonObj["growCon"] = new JsonData((double)this.growCon);
		jsonObj["growStr"] = new JsonData((double)this.growStr);
		jsonObj["growDex"] = new JsonData((double)this.growDex);
		jsonObj["growInte"] = new JsonData((double)this.growInte);
		jsonObj["baseCon"] = new JsonData(this.baseCon);
		jsonObj["baseStr"] = new JsonData(this.baseStr);
		jsonObj["baseDex"] = new JsonData(this.baseDex);
		jsonObj["baseInte"] = new JsonData(this.baseInte);
		jsonObj["lastGenerateMoneyTime"] = new JsonData(Utils.getTimestamp(this.lastGenerateMoneyTime));
		jsonObj["killCount"] = new JsonData(this.killCount);
		jsonObj["deadCount"] = new JsonData(this.deadCount);
		jsonObj["stealCount"] = new JsonData(this.stealCount);
		jsonObj["skillType"] = new JsonData((int)this.skillType);
		
		// weapon
		if (this.weapon != null) {
			jsonObj["weapon"] = this.weapon.toJSON();
		}
		
		// armor
		JsonData armorsJSON = new JsonData();
		armorsJSON.SetJsonType(JsonType.Object);
		foreach (KeyValuePair<Armor.Type, Armor> kv in this.armors) {
			Armor.Type aType = kv.Key;
			Armor arm = kv.Value;
			
			// an armor
			armorsJSON[((int)aType).ToString()] = arm.toJSON();
		}
		jsonObj["armors"] = armorsJSON;
		
		// potions
		jsonObj["potions"] = List2JsonArray<Potion>(this.potions);
		
		// magics
		jsonObj["magics"] = Dic2JsonObject<Magic.Type, int>(this.magics);
		
		// chosen items for library system
		jsonObj["chosenItems"] = List2JsonArray<Item>(this.chosenItems);
		
		// volatile members are not saved
		
		
		// customer properties
		jsonObj["bCustomer"] = new JsonData(bCustomer);
		jsonObj["bFavorite"] = new JsonData(bFavorite);
		jsonObj["bNew"] = new JsonData(bNew);
		
		return jsonObj;
	}
	
	/// <summary>
	/// Fills a fresh creature from toJSON output. Armour, potions and magic are added with Add, so
	/// a creature that already holds entries can hit a duplicate-key exception. That exception and
	/// a missing required key are both caught, logged and reported as false, and fields read before
	/// the failure stay set.
	/// </summary>
	public override bool parseJSON(JsonData data) {
		try {
			IDictionary<string, JsonData> objs = data.AsObject;
			
			// basic
			this.guid = objs["guid"].AsString;
			this.type = (Type)objs["type"].AsInt;
			this.style = objs["style"].AsInt;
			List<double> rgbList = JsonArray2DoubleList(objs["displayColor"]);
			this.displayColor = new Color((float)rgbList[0], (float)rgbList[1], (float)rgbList[2], 1f);
			if (objs.ContainsKey("displayName")) {
				this.displayName = objs["displayName"].AsString;
			}

			// attributes
			this.money = objs["money"].AsInt;
			this.level = objs["level"].AsInt;
			this.exp = objs["exp"].AsInt;
			this.growCon = objs["growCon"].AsFloat;
			this.growStr = objs["growStr"].AsFloat;
			this.growDex = objs["growDex"].AsFloat;
			this.growInte = objs["growInte"].AsFloat;
			this.baseCon = objs["baseCon"].AsInt;
			this.baseStr = objs["baseStr"].AsInt;
			this.baseDex = objs["baseDex"].AsInt;
			this.baseInte = objs["baseInte"].AsInt;
			// Parses the saved timestamp text with a fixed "yyyy-MM-dd HH:mm:ss" format through
			// Utils.parseTimestamp.
			this.lastGenerateMoneyTime = Utils.parseTimestamp(objs["lastGenerateMoneyTime"].ToString(), "yyyy-MM-dd HH:mm:ss");
			this.killCount = objs["killCount"].AsInt;
			this.deadCount = objs["deadCount"].AsInt;
			this.stealCount = objs["stealCount"].AsInt;
			this.skillType = (Skill.Type)objs["skillType"].AsInt;
			// Rebuilds the skill object for monsters. For other types, feedSkill returns without
			// creating one. A saved Unknown makes it pick a new random skill.
			this.feedSkill(this.skillType);  // for restoring attributes
			
			// weapon
			if (objs.ContainsKey("weapon")) {
				JsonData wepJSON = objs["weapon"];
				if (wepJSON != null) {
					this.weapon = new Weapon();
					this.weapon.parseJSON(wepJSON);
				}
			}
			
			// armor
			if (objs.ContainsKey("armors")) {
				JsonData armorsJSON = objs["armors"];
				if (armorsJSON.IsObject == true) {
					IDictionary<string, JsonData> armorObjs = armorsJSON.AsObject;
					foreach (string key in armorObjs.Keys) {
						int keyIdx = 0;
						// Keys that are not integers are skipped rather than failing the whole
						// load.
						if (int.TryParse(key, out keyIdx)) {
							Armor.Type aType = (Armor.Type)keyIdx;
							JsonData armoryJSON = armorObjs[key];
							
							// an armor
							Armor arm = new Armor();
							arm.parseJSON(armoryJSON);
							
							this.armors.Add(aType, arm);
						}
					}
				}
			}
			
			// potions
			if (objs.ContainsKey("potions")) {
				// Potions are appended without the MAX_POTIONS check that feedItem applies.
				List<JsonData> lst = objs["potions"].AsArray;
				foreach (JsonData jData in lst) {
					Potion pt = new Potion();
					pt.parseJSON(jData);
					this.potions.Add(pt);
				}
			}
			
			// magics
			if (objs.ContainsKey("magics")) {
				IDictionary<string, JsonData> magicObjs = objs["magics"].AsObject;
				if (magicObjs != null) {
					foreach (string key in magicObjs.Keys) {
						// int.Parse throws on a key that is not an integer, which fails the whole
						// load, unlike the armour keys above.
						int mType = int.Parse(key);
						int mLev = magicObjs[key].AsInt;
						this.magics.Add((Magic.Type)mType, mLev);
					}
				}
			}
			
			// chosen items for library system
			if (objs.ContainsKey("chosenItems")) {
				// create instance array
				List<Item> libItems = GameManager.Instance.parseItemListJson(objs["chosenItems"].AsArray);
				
				// add to collection
				foreach (Item item in libItems) {
					// Saved chosen items are handed to GameData's lost-item collection rather than
					// this creature's list.
					GameData.instance.addLostItem(item);
				}
			}
			
			
			// customer properties
			this.bCustomer = objs["bCustomer"].AsBool;
			this.bFavorite = objs["bFavorite"].AsBool;
			this.bNew = objs["bNew"].AsBool;
			
			return true;
		}
		catch (Exception ex) {
			Utils.logError("get exception: " + ex);
		}
		
		return false;
	}
	/******************************
	 * End of Serialization Methods
	 ******************************/
	 	 
}
