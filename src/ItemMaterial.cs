/*
 * Describes collectable crafting materials by a numeric type code and maps each code to its
 * category, level, sprite name, localisation key, price and gem value. The enum gives each basic
 * category its own hundred (wood 100s, ore 200s, herb 300s) and puts the 21 special materials from
 * 400 upward, so most lookups are range comparisons plus an offset. Static factories roll a random
 * basic type, load the prefab, swap its sprite and set the type. On collection the object credits
 * the material to game data, with extra yield rolls for herbs in an adventure.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemMaterial : CollectableObject {

	/// <summary>
	/// Values must stay in ascending bands, each starting at its round hundred with consecutive
	/// levels after it; the range checks and level arithmetic below depend on this layout.
	/// </summary>
	public enum Type {
		Unknown = 0,
		/// <summary>
		/// Any shares the value 0 with Unknown, so both fall outside every category range.
		/// </summary>
		Any = Unknown,
		
		Wood_1 = 100,
		Wood_2,
		Wood_3,
		Wood_4,
		Wood_5,
		Wood_6,
		Wood_7,
		Wood_8,
		Wood_9,
		Wood_10,
		
		Ore_1 = 200,
		Ore_2,
		Ore_3,
		Ore_4,
		Ore_5,
		Ore_6,
		Ore_7,
		Ore_8,
		Ore_9,
		Ore_10,
		
		Herb_1 = 300,
		Herb_2,
		Herb_3,
		Herb_4,
		Herb_5,
		Herb_6,
		Herb_7,
		Herb_8,
		Herb_9,
		Herb_10,
		
		// special materials
		CrystalRed = 400,
		CrystalGreen,
		CrystalBlue,
		CrystalYellow,
		
		HeatOfTreeRed,
		HeatOfTreeGreen,
		HeatOfTreeBlue,
		HeatOfTreeYellow,
		
		FeatherGriffin,
		FeatherPhoenix,
		FeatherAngel,
		FeatherThunderBird,
		FeatherOwlbear,
		FeatherManticore,
		
		RuneStoneFehu,
		RuneStoneRaido,
		RuneStoneJera,
		RuneStoneAlgiz,
		RuneStoneMannaz,
		RuneStoneOthila,
		/// <summary>
		/// RuneStoneBerkana (420) is the last value; a special added after it is left out of
		/// getSpecialMaterialTypeList unless that loop's upper bound changes.
		/// </summary>
		RuneStoneBerkana,
	}

	public const int TOTAL_KIND = 4;
	public const int TOTAL_LEVEL = 10;
	/// <summary>
	/// Matches the enum values 400 through 420: 4 crystals, 4 tree hearts, 6 feathers and 7 rune
	/// stones.
	/// </summary>
	public const int TOTAL_SPECIAL_TYPE = 21;
	/// <summary>
	/// Spacing between category bases; also reused as the bound passed to Utils.randomInt in
	/// getRandomType and generate.
	/// </summary>
	public const int TYPE_GAP = 100;
	/// <summary>
	/// Price of a level-1 basic material; evalPrice scales it by an extra 0.5 per level above 1.
	/// </summary>
	public const int BASE_PRICE = 10;
	public const int SPECIAL_BASE_PRICE = 200;

	public ItemMaterial.Type type;

	static Utils.MyCallback mu;

	/// <summary>
	/// Loads the prefab on every call, instantiates it at the origin and swaps its sprite before
	/// setting type. A missing sprite only logs a warning and the object is still returned; a
	/// failed prefab load returns null. The prefab must carry an ItemMaterial component.
	/// </summary>
	public static ItemMaterial getInstance (Type type) {
		GameObject prefab = Resources.Load("Prefabs/ItemMaterial", typeof(GameObject)) as GameObject;
		if (prefab != null) {
			GameObject obj = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
			Sprite sp = getSpriteByType(type);
			if (sp != null) {
				Utils.changeSprite(obj, sp);
			} else {
				Utils.logWarning("cannot find sprite!");
			}
			ItemMaterial itemMate = obj.GetComponent<ItemMaterial>();
			itemMate.type = type;
			return itemMate;
		}
		Utils.logWarning("cannot load prefab");
		return null;
	}

	/// <summary>
	/// Unknown, or any value below 100, matches no branch and yields null.
	/// </summary>
	public string getDefaultName () {
		string output = null;
		if (isWood()) {
			output = Utils.getString("S_MATERIAL_WOOD");
		} else if (isOre()) {
			output = Utils.getString("S_MATERIAL_ORE");
		} else if (isHerb()) {
			output = Utils.getString("S_MATERIAL_HERB");
		} else if (isSpecial()) {
			output = Utils.getString("S_MATERIAL_SPECIAL");
		}
		return output;
	}

	public bool isWood () {
		return isWood(type);
	}

	public static bool isWood (Type type) {
		return type >= Type.Wood_1 && type < Type.Ore_1;
	}

	public bool isOre () {
		return isOre(type);
	}

	public static bool isOre (Type type) {
		return type >= Type.Ore_1 && type < Type.Herb_1;
	}

	public bool isHerb () {
		return isHerb(type);
	}

	public static bool isHerb (Type type) {
		return type >= Type.Herb_1 && type < Type.CrystalRed;
	}

	public bool isSpecial () {
		return isSpecial(type);
	}

	/// <summary>
	/// No upper bound: any value at or above 400, named or not, counts as special.
	/// </summary>
	public static bool isSpecial (Type type) {
		return type >= Type.CrystalRed;
	}

	public static List<Type> getSpecialMaterialTypeList () {
		List<Type> output = new List<Type>();
		for (int i = (int)Type.CrystalRed; i <= (int)Type.RuneStoneBerkana; i++) {
			Type type = (Type)i;
			output.Add (type);
		}
		return output;
	}

	public string getSpriteFilename () {
		return getSpriteFilenameByType(type);
	}

	/// <summary>
	/// Checks bands from highest to lowest so each else-if needs only a lower bound. Basic types
	/// use their 1-based level, e.g. Ore_3 = 202 gives 202 - 200 + 1 = 3 and "material_ore_3".
	/// Unknown, and any value from 400 up that is not in the switch, leave the result null.
	/// </summary>
	public static string getSpriteFilenameByType (Type type) {
		string spriteName = null;
		if (type >= Type.CrystalRed) {
			switch (type) {
			case Type.CrystalRed:
				spriteName = "material_crystal_red";
				break;
			case Type.CrystalGreen:
				spriteName = "material_crystal_green";
				break;
			case Type.CrystalBlue:
				spriteName = "material_crystal_blue";
				break;
			case Type.CrystalYellow:
				spriteName = "material_crystal_yellow";
				break;
			
			case Type.HeatOfTreeRed:
				spriteName = "material_heart_of_tree_red";
				break;
			case Type.HeatOfTreeGreen:
				spriteName = "material_heart_of_tree_green";
				break;
			case Type.HeatOfTreeBlue:
				spriteName = "material_heart_of_tree_blue";
				break;
			case Type.HeatOfTreeYellow:
				spriteName = "material_heart_of_tree_yellow";
				break;
			
			case Type.FeatherGriffin:
				spriteName = "material_feather_griffin";
				break;
			case Type.FeatherPhoenix:
				spriteName = "material_feather_phoenix";
				break;
			case Type.FeatherAngel:
				spriteName = "material_feather_angel";
				break;
			case Type.FeatherThunderBird:
				spriteName = "material_feather_thunder_bird";
				break;
			case Type.FeatherOwlbear:
				spriteName = "material_feather_owlbear";
				break;
			case Type.FeatherManticore:
				spriteName = "material_feather_manticore";
				break;
			
			case Type.RuneStoneFehu:
				spriteName = "material_runestone_fehu";
				break;
			case Type.RuneStoneRaido:
				spriteName = "material_runestone_raido";
				break;
			case Type.RuneStoneJera:
				spriteName = "material_runestone_jera";
				break;
			case Type.RuneStoneAlgiz:
				spriteName = "material_runestone_algiz";
				break;
			case Type.RuneStoneMannaz:
				spriteName = "material_runestone_mannaz";
				break;
			case Type.RuneStoneOthila:
				spriteName = "material_runestone_othila";
				break;
			case Type.RuneStoneBerkana:
				spriteName = "material_runestone_berkana";
				break;
			}
		} else if (type >= Type.Herb_1) {
			int level = (int)type - (int)Type.Herb_1 + 1;
			spriteName = "material_herb_" + level;
		} else if (type >= Type.Ore_1) {
			int level = (int)type - (int)Type.Ore_1 + 1;
			spriteName = "material_ore_" + level;
		} else if (type >= Type.Wood_1) {
			int level = (int)type - (int)Type.Wood_1 + 1;
			spriteName = "material_wood_" + level;
		}
		return spriteName;
	}

	public Sprite getSprite () {
		return getSpriteByType(type);
	}

	public static Sprite getSpriteByType (Type type) {
		string spriteName = getSpriteFilenameByType(type);
		return Utils.getSpriteFromSheet(spriteName);
	}

	public string getName () {
		return getNameByType(type);
	}

	/// <summary>
	/// Uses the same band order and level arithmetic as getSpriteFilenameByType, e.g. Herb_10 = 309
	/// gives S_MATERIAL_HERB_10; for Unknown the key stays null and is still passed to
	/// Utils.getString.
	/// </summary>
	public static string getNameByType (Type type) {
		string nameKey = null;
		if (type >= Type.CrystalRed) {
			switch (type) {
			case Type.CrystalRed:
				nameKey = "S_MATERIAL_CRYSTAL_RED";
				break;
			case Type.CrystalGreen:
				nameKey = "S_MATERIAL_CRYSTAL_GREEN";
				break;
			case Type.CrystalBlue:
				nameKey = "S_MATERIAL_CRYSTAL_BLUE";
				break;
			case Type.CrystalYellow:
				nameKey = "S_MATERIAL_CRYSTAL_YELLOW";
				break;
			
			case Type.HeatOfTreeRed:
				nameKey = "S_MATERIAL_HEART_OF_TREE_RED";
				break;
			case Type.HeatOfTreeGreen:
				nameKey = "S_MATERIAL_HEART_OF_TREE_GREEN";
				break;
			case Type.HeatOfTreeBlue:
				nameKey = "S_MATERIAL_HEART_OF_TREE_BLUE";
				break;
			case Type.HeatOfTreeYellow:
				nameKey = "S_MATERIAL_HEART_OF_TREE_YELLOW";
				break;
			
			case Type.FeatherGriffin:
				nameKey = "S_MATERIAL_FEATHER_GRIFFIN";
				break;
			case Type.FeatherPhoenix:
				nameKey = "S_MATERIAL_FEATHER_PHOENIX";
				break;
			case Type.FeatherAngel:
				nameKey = "S_MATERIAL_FEATHER_ANGEL";
				break;
			case Type.FeatherThunderBird:
				nameKey = "S_MATERIAL_FEATHER_THUNDER_BIRD";
				break;
			case Type.FeatherOwlbear:
				nameKey = "S_MATERIAL_FEATHER_OWLBEAR";
				break;
			case Type.FeatherManticore:
				nameKey = "S_MATERIAL_FEATHER_MANTICORE";
				break;
			
			case Type.RuneStoneFehu:
				nameKey = "S_MATERIAL_RUNESTONE_FEHU";
				break;
			case Type.RuneStoneRaido:
				nameKey = "S_MATERIAL_RUNESTONE_RAIDO";
				break;
			case Type.RuneStoneJera:
				nameKey = "S_MATERIAL_RUNESTONE_JERA";
				break;
			case Type.RuneStoneAlgiz:
				nameKey = "S_MATERIAL_RUNESTONE_ALGIZ";
				break;
			case Type.RuneStoneMannaz:
				nameKey = "S_MATERIAL_RUNESTONE_MANNAZ";
				break;
			case Type.RuneStoneOthila:
				nameKey = "S_MATERIAL_RUNESTONE_OTHILA";
				break;
			case Type.RuneStoneBerkana:
				nameKey = "S_MATERIAL_RUNESTONE_BERKANA";
				break;
			}
		} else if (type >= Type.Herb_1) {
			int level = (int)type - (int)Type.Herb_1 + 1;
			nameKey = "S_MATERIAL_HERB_" + level;
		} else if (type >= Type.Ore_1) {
			int level = (int)type - (int)Type.Ore_1 + 1;
			nameKey = "S_MATERIAL_ORE_" + level;
		} else if (type >= Type.Wood_1) {
			int level = (int)type - (int)Type.Wood_1 + 1;
			nameKey = "S_MATERIAL_WOOD_" + level;
		}
		return Utils.getString(nameKey);
	}

	public static string getDescByType (Type type) {
		string nameKey = null;
		if (type >= Type.CrystalRed) {
			nameKey = "S_MATERIAL_DESC_SPECIAL";
		} else if (type >= Type.Herb_1) {
			nameKey = "S_MATERIAL_DESC_HERB";
		} else if (type >= Type.Ore_1) {
			nameKey = "S_MATERIAL_DESC_ORE";
		} else if (type >= Type.Wood_1) {
			nameKey = "S_MATERIAL_DESC_WOOD";
		}
		return Utils.getString(nameKey);
	}

	/// <summary>
	/// Splits at thresholds 33 and 67 into wood, ore or herb; special materials are never returned.
	/// </summary>
	public static ItemMaterial.Type getRandomType () {
		int t = Utils.randomInt(TYPE_GAP);
		if (t < 33) {
			return getRandomWood();
		} else if (t < 67) {
			return getRandomOre();
		} else {
			return getRandomHerb();
		}
	}

	/// <summary>
	/// The result stays within Wood_1 to Wood_10 only while the roll lies in 0 to 9; the ore and
	/// herb versions below use the same scheme.
	/// </summary>
	public static ItemMaterial.Type getRandomWood () {
		return (ItemMaterial.Type)(Utils.randomInt(TOTAL_LEVEL)+(int)ItemMaterial.Type.Wood_1);
	}

	public static ItemMaterial.Type getRandomOre () {
		return (ItemMaterial.Type)(Utils.randomInt(TOTAL_LEVEL)+(int)ItemMaterial.Type.Ore_1);
	}

	public static ItemMaterial.Type getRandomHerb () {
		return (ItemMaterial.Type)(Utils.randomInt(TOTAL_LEVEL)+(int)ItemMaterial.Type.Herb_1);
	}

	/// <summary>
	/// Same thresholds as getRandomType; any branch can return null if the prefab fails to load.
	/// </summary>
	public static ItemMaterial generate () {
		int t = Utils.randomInt(TYPE_GAP);
		if (t < 33) {
			return generateWood();
		} else if (t < 67) {
			return generateOre();
		} else {
			return generateHerb();
		}
	}

	public static ItemMaterial generateWood () {
		ItemMaterial.Type type = getRandomWood();
		return getInstance(type);
	}

	public static ItemMaterial generateOre () {
		ItemMaterial.Type type = getRandomOre();
		return getInstance(type);
	}

	public static ItemMaterial generateHerb () {
		ItemMaterial.Type type = getRandomHerb();
		return getInstance(type);
	}

	/// <summary>
	/// Every collected herb bumps the lifetime herb counter. In an adventure a herb gets two bonus
	/// rolls, one from the glove tool's production speed and one from the Herbalist skill, so times
	/// ends between 1 and 3.
	/// </summary>
	protected override void OnCollect () {
		// EFFECT
		int times = 1;
		if (isHerb()) {
			GameData.instance.increaseTotalCollectedHerbs();
		}
		if (isHerb() && adventureScene != null) {
			int toolLevel = GameData.instance.getToolLevel(BossItem.Type.Glove);
			float productionSpeed = BossItem.getProductionSpeed(toolLevel);
			// Turns the speed multiplier into a percent, e.g. 1.25 gives a 25 chance; the int cast
			// drops any fraction.
			float effectAmount = (productionSpeed - 1f) * 100;
			if (Utils.chance((int)effectAmount)) {
				times ++;
			}
			
			PlayerSkill.Type skillType = PlayerSkill.Type.Herbalist;
			PlayerSkill skill = PlayerSkill.getInstance(skillType);
			int value = skill.getEffectValue();
			if (Utils.chance(value)) {
				times ++;
			}
			// One delayed pickup sound per bonus, at 0.1 s and 0.2 s, so the sounds do not
			// overlap.
			for (int i = 0; i < times - 1; i ++) {
				float delay = (i + 1) * 0.1f;
				Utils.delayProcess (delay, () => {
					SoundManager.playPickUp();
				});
			}
		}

		// The adventure branch takes precedence; with neither scene set, nothing is credited
		// beyond the herb counter.
		if (adventureScene != null) {
			GameData.instance.increasePickedMaterial(type, times);
			Land land = adventureScene.getLand();
			if (land != null) {
				GameData.instance.addLandRevealedMaterial(land.index, type);
			}
		} else if (gameScene != null) {
			GameData.instance.increaseMaterial(type, times);
			GameData.instance.removeLostMaterial(type);
			// Clears the scene's own lost-material tracking after the data record is removed.
			gameScene.removeLostMaterial(this);
		}
	}

	public int getLevel () {
		return getLevelByType(type);
	}

	/// <summary>
	/// Returns the 1-based position in the band, e.g. Wood_10 = 109 gives 10; specials and Unknown
	/// fall through to level 1.
	/// </summary>
	public static int getLevelByType (ItemMaterial.Type aType) {
		int lv = 1;
		if (isWood(aType)) {
			lv = ((int)aType - (int)ItemMaterial.Type.Wood_1 + 1);
		} else if (isOre(aType)) {
			lv = ((int)aType - (int)ItemMaterial.Type.Ore_1 + 1);
		} else if (isHerb(aType)) {
			lv = ((int)aType - (int)ItemMaterial.Type.Herb_1 + 1);
		}
		return lv;
	}

	public int evalPrice () {
		return evalPrice(type);
	}

	/// <summary>
	/// Level 1 gives a multiplier of 1.0 and level 10 gives 5.5, so Wood_10 costs RoundToInt(10 *
	/// 5.5) = 55. Specials are level 1 and cost 200.
	/// </summary>
	public static int evalPrice (ItemMaterial.Type aType) {
		int lv = getLevelByType(aType);
		float per = 1 + 0.5f * (lv - 1);
		int basePrice = (isSpecial(aType)) ? SPECIAL_BASE_PRICE : BASE_PRICE; 
		int price = Mathf.RoundToInt(basePrice * per);
		return price;
	}

	/// <summary>
	/// No rounding: a special at 200 gives 0.8 gems, a level-1 basic at 10 gives 0.04.
	/// </summary>
	public static float evalGems (ItemMaterial.Type aType) {
		int price = evalPrice(aType);
		float gems = price / 250f;
		return gems;
	}
}
