using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Base of Weapon, Armor and Potion. Holds the common stats, quality and factors, the additional
/// attributes (attrList), durability (stored in tenths: 1000 shows as 100) and the money, material
/// and exp rules of crafting, enchanting, repairing and upgrading.
/// </summary>
public class Item : MyJsonObject
{
	public enum Kind
	{
		Unknown = 0,
		Weapon,
		Armor,
		Potion,
	}

	public enum Quality
	{
		Unknown = 0,
		Normal,
		Magic,
		Rare,
		Epic,
	}

	public const int DEFAULT_DURABILITY = 1000;
	public const int MAX_ATTRS = 10;

	public Kind kind;
	public Quality quality;
	public int level = 1;
	public string name;
	public string filename;
	public string guid;

	public int hp;
	public int mp;
	public int con;
	public int str;
	public int dex;
	public int inte;
	public int r_extraExp;

	public int price;
	public int basePrice;
	protected int baseCraftedExp;

	// quality % = (mainAttrFactor + extraFactor) * 100
	public float mainAttrFactor = 1f;
	public float extraFactor = 0f;

	public bool bPrototype;
	public int durability = DEFAULT_DURABILITY;
	public int maxDurability = DEFAULT_DURABILITY;
	public DateTime generatedTime = Utils.getNowDate();

	public List<ItemAttr> attrList = new List<ItemAttr>();

	// volatile: not saved
	public Monster owner;
	public bool bHasOwner;
	public Rack rack;
	public bool bDisappear;
	public bool bTransformed;

	// scale of the additional attrs before an upgrade or an extra factor increase (0 = none pending)
	float attrScaleBefore = 0f;

	public Item()
	{
		guid = System.Guid.NewGuid().ToString("N");
	}

	public bool isWeapon { get { return kind == Kind.Weapon; } }
	public bool isArmor { get { return kind == Kind.Armor; } }
	public bool isPotion { get { return kind == Kind.Potion; } }
	public bool isEpic { get { return quality == Quality.Epic; } }

	//
	// statics
	//

	/// <summary>
	/// The int value of the subclass type enum, 0 for null or an unknown kind.
	/// </summary>
	public static int getType(Item item)
	{
		if (item is Weapon) return (int)((Weapon)item).type;
		if (item is Armor) return (int)((Armor)item).type;
		if (item is Potion) return (int)((Potion)item).type;
		return 0;
	}

	public static Color getColorByQuality(Quality q)
	{
		switch (q) {
		case Quality.Magic: return new Color32(64, 160, 255, 255);
		case Quality.Rare: return new Color32(255, 210, 40, 255);
		case Quality.Epic: return new Color32(200, 80, 255, 255);
		}
		return Color.white;
	}

	/// <summary>
	/// Text colour readable on a badge of getColorByQuality.
	/// </summary>
	public static Color getTextColorByQuality(Quality q)
	{
		switch (q) {
		case Quality.Magic:
		case Quality.Epic:
			return Color.white;
		}
		return Color.black;
	}

	/// <summary>
	/// Potions call Magic "Superior".
	/// </summary>
	public static string getQualityString(Quality q, Kind k)
	{
		switch (q) {
		case Quality.Normal: return Utils.getString("S_ITEM_QUALITY_NORMAL");
		case Quality.Magic: return Utils.getString(k == Kind.Potion ? "S_ITEM_QUALITY_SUPERIOR" : "S_ITEM_QUALITY_MAGIC");
		case Quality.Rare: return Utils.getString("S_ITEM_QUALITY_RARE");
		case Quality.Epic: return Utils.getString("S_ITEM_QUALITY_EPIC");
		}
		return string.Empty;
	}

	/// <summary>
	/// Level steps from level 1. A potion level spans two weapon/armor levels (its required level
	/// grows by 20 a level), so it counts double.
	/// </summary>
	static int getLevelSteps(Kind k, int lv)
	{
		int steps = Mathf.Max(0, lv - 1);
		return (k == Kind.Potion) ? steps * 2 : steps;
	}

	/// <summary>
	/// Stats grow 40% a level (Const.ITEM_NEXT_LEVEL_FACTOR): level 1 gives 1, level 2 gives 1.4,
	/// level 3 gives 1.96.
	/// </summary>
	public static float getAttrLevelFactor(Kind k, int lv)
	{
		return Mathf.Pow(1f + Const.ITEM_NEXT_LEVEL_FACTOR, getLevelSteps(k, lv));
	}

	public float getAttrLevelFactor()
	{
		return getAttrLevelFactor(kind, level);
	}

	//
	// virtual members for the subclasses
	//

	//for subclass to override, but it's optional.
	public virtual void init()
	{
	}

	public override string ToString()
	{
		return "[Item: " + guid + "][" + kind + "][" + quality + "][" + name + "] level: " + level + ", price: " + price;
	}

	public virtual string getDefaultName()
	{
		return null;
	}

	public virtual float getDisplayScale()
	{
		return 1f;
	}

	public virtual string getSpriteFilename()
	{
		return filename;
	}

	public virtual Sprite getSprite()
	{
		return Utils.getSpriteFromSheet(getSpriteFilename(), "items_atlas");
	}

	/// <summary>
	/// Raises the level. The subclass then reloads its prototype stats, calls upgradeAdditionalAttrs
	/// and feedAttr.
	/// </summary>
	public virtual void upgrade()
	{
		attrScaleBefore = getAttrScale();
		level++;
	}

	/// <summary>
	/// val is a fraction: 0.05 raises the quality by 5%.
	/// </summary>
	public virtual void increaseExtraAttr(float val)
	{
		attrScaleBefore = getAttrScale();
		extraFactor += val;
	}

	public virtual string generateName()
	{
		return name;
	}

	public virtual void affectByPlayerSkill()
	{
	}

	/// <summary>
	/// Scales the common stats, which must hold their prototype values, by the quality factors and
	/// the level factor. The subclasses add the quality bonus rolls and the additional attrs.
	/// </summary>
	public virtual void feedAttr(bool bConsiderLevel = true, bool bConsiderQuality = true)
	{
		float f = bConsiderQuality ? (mainAttrFactor + extraFactor) : 1f;
		if (bConsiderLevel) {
			f *= getAttrLevelFactor();
		}
		hp = Mathf.RoundToInt(f * hp);
		mp = Mathf.RoundToInt(f * mp);
		con = Mathf.RoundToInt(f * con);
		str = Mathf.RoundToInt(f * str);
		dex = Mathf.RoundToInt(f * dex);
		inte = Mathf.RoundToInt(f * inte);
		r_extraExp = Mathf.RoundToInt(f * r_extraExp);
	}

	/// <summary>
	/// should be called after one of attribute changed.
	/// </summary>
	public virtual int evalPrice(bool bForce = false)
	{
		if (price == 0 || bForce) {
			float factor = getPriceAttrFactor() * getPriceLevelFactor() * getPriceDurabilityFactor();
			price = Mathf.RoundToInt(basePrice * factor);
		}
		return price;
	}

	public virtual int getRequiredLevel()
	{
		return (level - 1) * 10;
	}

	/// <summary>
	/// Reads the common prototype keys (hp, mp, con, str, dex, inte, r_extraExp, materials, filename). Every stat is
	/// reset, so a reload before feedAttr never compounds the scaling.
	/// </summary>
	protected virtual bool loadPrototypeData(JsonData jsonData)
	{
		if (jsonData == null || !jsonData.IsObject) {
			Utils.logWarning("the prototype data is missing! item: " + kind);
			return false;
		}
		IDictionary<string, JsonData> dict = jsonData.AsObject;
		hp = getInt(dict, "hp");
		mp = getInt(dict, "mp");
		con = getInt(dict, "con");
		str = getInt(dict, "str");
		dex = getInt(dict, "dex");
		inte = getInt(dict, "inte");
		r_extraExp = getInt(dict, "r_extraExp");
		if (dict.ContainsKey("filename")) {
			filename = dict["filename"].AsString;
		}
		name = getDefaultName();
		return true;
	}

	static int getInt(IDictionary<string, JsonData> dict, string key)
	{
		return dict.ContainsKey(key) ? dict[key].AsInt : 0;
	}

	protected virtual void adjustByAdditionalAttr(ItemAttr attr)
	{
		switch (attr.type) {
		case ItemAttr.Type.ExtraHp: hp += attr.value; break;
		case ItemAttr.Type.ExtraMp: mp += attr.value; break;
		case ItemAttr.Type.ExtraCon: con += attr.value; break;
		case ItemAttr.Type.ExtraStr: str += attr.value; break;
		case ItemAttr.Type.ExtraDex: dex += attr.value; break;
		case ItemAttr.Type.ExtraInt: inte += attr.value; break;
		case ItemAttr.Type.ExtraExp: r_extraExp += attr.value; break;
		}
	}

	/// <summary>
	/// A broken item gives nothing and returns false. A potion restores its hp and mp; a weapon or
	/// an armor raises the maximums.
	/// </summary>
	public virtual bool affectMonster(Monster m)
	{
		if (m == null || !isAvailable()) {
			return false;
		}
		if (isPotion) {
			if (hp > 0) m.increaseHp(hp);
			if (mp > 0) m.increaseMp(mp);
		}
		else {
			m.maxHp += hp;
			m.hp += hp;
			m.maxMp += mp;
			m.mp += mp;
		}
		m.r_extraExp += r_extraExp;
		return true;
	}

	/// <summary>
	/// Undoes affectMonster; restored hp and mp of a potion stay.
	/// </summary>
	public virtual void unaffectMonster(Monster m)
	{
		if (m == null) {
			return;
		}
		if (!isPotion) {
			m.maxHp -= hp;
			m.maxMp -= mp;
			if (m.hp > m.maxHp) m.hp = m.maxHp;
			if (m.mp > m.maxMp) m.mp = m.maxMp;
		}
		m.r_extraExp -= r_extraExp;
	}

	/// <summary>
	/// Runs before the monster's derived stats are calculated from con/str/dex/inte.
	/// </summary>
	public void affectMonsterBasicAttributes(Monster m)
	{
		if (m != null && isAvailable()) {
			m.con += con;
			m.str += str;
			m.dex += dex;
			m.inte += inte;
		}
	}

	//
	// quality and factors
	//

	/// <summary>
	/// Normal 60%, Magic 27%, Rare 11%, Epic 2%. Crafting adds the maker's epic chance on top
	/// (affectByItemMaker).
	/// </summary>
	public void decideQuality()
	{
		int rnd = Utils.randomInt(100);
		if (rnd < 60) {
			quality = Quality.Normal;
		}
		else if (rnd < 87) {
			quality = Quality.Magic;
		}
		else if (rnd < 98) {
			quality = Quality.Rare;
		}
		else {
			quality = Quality.Epic;
		}
	}

	/// <summary>
	/// The main factor is rolled within 0.8 to 1.2, shown as a quality of 80% to 120%.
	/// </summary>
	public void decideFactors()
	{
		mainAttrFactor = Utils.randomWithin(0.8f, 1.2f);
	}

	/// <summary>
	/// The maker's epic chance is in tenths of a percent (50 = 5%), plus the matching maker skill
	/// (Blacksmith, Armorer, Alchemist), which is in tenths as well. Its extra quality adds to
	/// extraFactor.
	/// </summary>
	public void affectByItemMaker()
	{
		ItemMaker maker = null;
		PlayerSkill.Type skillType = PlayerSkill.Type.Unknown;
		switch (kind) {
		case Kind.Weapon:
			maker = GameData.instance.weaponMaker;
			skillType = PlayerSkill.Type.Blacksmith;
			break;
		case Kind.Armor:
			maker = GameData.instance.armorMaker;
			skillType = PlayerSkill.Type.Armorer;
			break;
		case Kind.Potion:
			maker = GameData.instance.potionMaker;
			skillType = PlayerSkill.Type.Alchemist;
			break;
		}
		if (maker != null) {
			int chance = maker.getEpicItemChance() + PlayerSkill.getInstance(skillType).getEffectValue();
			if (Utils.randomInt(Const.RATE_BASE_VALUE) < chance) {
				quality = Quality.Epic;
			}
			extraFactor += maker.getExtraQualityFactor();
		}
	}

	/// <summary>
	/// Each familiarity level of the prototype adds 10% quality (ItemPrototypeDialog shows 10 a
	/// level).
	/// </summary>
	public void affectByFamiliarity()
	{
		int familiar = GameData.instance.getPrototypeFamiliar(kind, getType(this), level);
		extraFactor += familiar * 0.1f;
	}

	public void copyAttr(Item target)
	{
		target.kind = kind;
		target.quality = quality;
		target.level = level;
		target.name = name;
		target.filename = filename;
		target.hp = hp;
		target.mp = mp;
		target.con = con;
		target.str = str;
		target.dex = dex;
		target.inte = inte;
		target.r_extraExp = r_extraExp;
		target.price = price;
		target.basePrice = basePrice;
		target.baseCraftedExp = baseCraftedExp;
		target.mainAttrFactor = mainAttrFactor;
		target.extraFactor = extraFactor;
		target.bPrototype = bPrototype;
		target.durability = durability;
		target.maxDurability = maxDurability;
		target.generatedTime = generatedTime;
		target.bTransformed = bTransformed;
		target.attrList = new List<ItemAttr>();
		foreach (ItemAttr attr in attrList) {
			ItemAttr a = new ItemAttr();
			a.type = attr.type;
			a.factor = attr.factor;
			a.value = attr.value;
			target.attrList.Add(a);
		}
	}

	//
	// additional attributes
	//

	// random strength of a new attr: 0.5 to 1.5 times the level factor, like enchanting.
	float getNewAttrFactor()
	{
		return Utils.randomWithin(0.5f, 1.5f) * getAttrLevelFactor();
	}

	protected void feedElementalDamage()
	{
		attrList.Add(ItemAttr.getRandomElementalDamageInstance(getNewAttrFactor()));
	}

	protected void feedOffensiveAttr()
	{
		attrList.Add(ItemAttr.getRandomOffensiveInstance(getNewAttrFactor()));
	}

	protected void feedExtraAttr()
	{
		attrList.Add(ItemAttr.getRandomExtraInstance(getNewAttrFactor()));
	}

	protected void feedElementalResist()
	{
		attrList.Add(ItemAttr.getRandomElementalResistInstance(getNewAttrFactor()));
	}

	protected void feedDefensiveAttr()
	{
		attrList.Add(ItemAttr.getRandomDefensiveInstance(getNewAttrFactor()));
	}

	/// <summary>
	/// Adds the attr and applies it to the stats right away (enchanting, boss items).
	/// </summary>
	public void feedNewAttr(ItemAttr attr)
	{
		if (attr != null) {
			attrList.Add(attr);
			adjustByAdditionalAttr(attr);
			evalPrice(true);
		}
	}

	/// <summary>
	/// Applies every attr of attrList to the stats; called by feedAttr after the reload.
	/// </summary>
	protected void calculateAdditionalAttrs()
	{
		foreach (ItemAttr attr in attrList) {
			adjustByAdditionalAttr(attr);
		}
	}

	float getAttrScale()
	{
		return getAttrLevelFactor() * (mainAttrFactor + extraFactor);
	}

	/// <summary>
	/// Grows the attrs by the same ratio as the level and quality factors grew in upgrade or
	/// increaseExtraAttr.
	/// </summary>
	protected void upgradeAdditionalAttrs()
	{
		if (attrScaleBefore > 0f) {
			float ratio = getAttrScale() / attrScaleBefore;
			foreach (ItemAttr attr in attrList) {
				attr.factor *= ratio;
				attr.value = Mathf.RoundToInt(attr.value * ratio);
			}
		}
		attrScaleBefore = 0f;
	}

	//
	// name adjectives
	//

	protected string getEpicAdjString()
	{
		// The prefix is picked from the guid, so the name stays the same after an upgrade.
		int sum = 0;
		foreach (char c in guid) {
			sum += c;
		}
		int index = sum % Const.EPIC_PREFIX_NAME_TOTAL + 1;
		return Utils.getString("S_EPIC_PREFIX_NAME_" + index);
	}

	protected string getElementalAdjString()
	{
		string[] elements = { "FIRE", "ICE", "LIGHTNING", "POISON" };
		int[] sums = new int[4];
		foreach (ItemAttr attr in attrList) {
			if (attr.isElementalDamage()) {
				sums[attr.type - ItemAttr.Type.FireDmg] += attr.value;
			}
			else if (attr.isElementalResist()) {
				sums[attr.type - ItemAttr.Type.FireResist] += attr.value;
			}
		}
		int best = -1;
		for (int i = 0; i < 4; i++) {
			if (sums[i] > 0 && (best < 0 || sums[i] > sums[best])) {
				best = i;
			}
		}
		return best < 0 ? string.Empty : Utils.getString("S_ELEMENTAL_ADJ_" + elements[best]);
	}

	protected string getOffensiveAdjString()
	{
		return getAdjStringByTypes(ItemAttr.getOffensiveAttrTypeList());
	}

	protected string getDefensiveAdjString()
	{
		return getAdjStringByTypes(ItemAttr.getDefensiveAttrTypeList());
	}

	// the type of the list with the largest total value, e.g. S_ITEM_ADJ_CRITICALCHANCE
	string getAdjStringByTypes(List<ItemAttr.Type> types)
	{
		ItemAttr.Type bestType = ItemAttr.Type.Unknown;
		int bestSum = 0;
		foreach (ItemAttr.Type t in types) {
			int sum = 0;
			foreach (ItemAttr attr in attrList) {
				if (attr.type == t) {
					sum += attr.value;
				}
			}
			if (sum > bestSum) {
				bestSum = sum;
				bestType = t;
			}
		}
		if (bestType == ItemAttr.Type.Unknown) {
			return string.Empty;
		}
		return Utils.getString("S_ITEM_ADJ_" + bestType.ToString().ToUpper());
	}

	//
	// price
	//

	/// <summary>
	/// Quality (main + extra factor) plus 10% for each additional attr.
	/// </summary>
	protected float getPriceAttrFactor()
	{
		return mainAttrFactor + extraFactor + 0.1f * attrList.Count;
	}

	/// <summary>
	/// Price grows 50% a level (Const.ITEM_NEXT_LEVEL_PRICE_FACTOR): 1, 1.5, 2.25, ...
	/// </summary>
	public float getPriceLevelFactor()
	{
		return Mathf.Pow(1f + Const.ITEM_NEXT_LEVEL_PRICE_FACTOR, getLevelSteps(kind, level));
	}

	/// <summary>
	/// A broken item is worth half.
	/// </summary>
	protected float getPriceDurabilityFactor()
	{
		if (maxDurability <= 0) {
			return 1f;
		}
		return 0.5f + 0.5f * Mathf.Clamp01((float)durability / maxDurability);
	}

	/// <summary>
	/// Selling price: the markup of the retailer skill, and half price while a promotion (sale) runs.
	/// </summary>
	public int getAcutalPrice()
	{
		float f = getSellingFactor();
		if (GameData.instance != null && GameData.instance.isInPromotion()) {
			f *= Const.PROMOTION_PRICE_FACTOR;
		}
		return Mathf.RoundToInt(evalPrice() * f);
	}

	/// <summary>
	/// 1 plus the retailer skill of the kind as a percent, e.g. 1.25 for 25 points.
	/// </summary>
	public float getSellingFactor()
	{
		PlayerSkill.Type skillType = PlayerSkill.Type.Unknown;
		switch (kind) {
		case Kind.Weapon: skillType = PlayerSkill.Type.Weapon_Retailer; break;
		case Kind.Armor: skillType = PlayerSkill.Type.Armor_Retailer; break;
		case Kind.Potion: skillType = PlayerSkill.Type.Potion_Retailer; break;
		}
		if (skillType == PlayerSkill.Type.Unknown) {
			return 1f;
		}
		return 1f + PlayerSkill.getInstance(skillType).getEffectFactor();
	}

	/// <summary>
	/// enchanting level^2 * 100, the level being the attr this enchant adds: 100 for the first,
	/// 900 for the third.
	/// </summary>
	public int getEnchantCost()
	{
		int lv = attrList.Count + 1;
		return lv * lv * Const.ENCHANT_PAYMENT;
	}

	/// <summary>
	/// durability level * 30, a level being each 10% of durability lost (rounded up).
	/// </summary>
	public int getRepairCost()
	{
		if (maxDurability <= 0) {
			return 0;
		}
		int lv = Mathf.CeilToInt((maxDurability - durability) * 10f / maxDurability);
		return Mathf.Max(0, lv) * Const.REPAIR_PAYMENT;
	}

	/// <summary>
	/// The rise of the price to the next level (50%).
	/// </summary>
	public int getUpgradeCost()
	{
		return Mathf.RoundToInt(evalPrice() * Const.ITEM_NEXT_LEVEL_PRICE_FACTOR);
	}

	public int getEnchantMaterialNumber()
	{
		return 1 + attrList.Count / 2;
	}

	//
	// exp
	//

	/// <summary>
	/// The base exp of the kind grows 40% a level (Const.ITEM_NEXT_LEVEL_EXP_FACTOR).
	/// </summary>
	public int getCraftedExp()
	{
		return Mathf.RoundToInt(baseCraftedExp * Mathf.Pow(1f + Const.ITEM_NEXT_LEVEL_EXP_FACTOR, getLevelSteps(kind, level)));
	}

	public int getEnchantedExp()
	{
		return getCraftedExp() / 2;
	}

	public int getRepairExp()
	{
		return getCraftedExp() / 4;
	}

	public int getUpgradeExp()
	{
		return getCraftedExp();
	}

	//
	// materials
	//

	JsonData getPrototypeData()
	{
		switch (kind) {
		case Kind.Weapon: return GameManager.Instance.getWeaponBasicData((Weapon.Type)getType(this));
		case Kind.Armor: return GameManager.Instance.getArmorBasicData((Armor.Type)getType(this));
		case Kind.Potion: return GameManager.Instance.getPotionBasicData((Potion.Type)getType(this));
		}
		return null;
	}

	/// <summary>
	/// The prototype's "materials" ({"wood": n, "ore": n, "herb": n}) at the material level of the
	/// given item level: the same level for weapons and armors, 2L-1 for potions, at most 10.
	/// </summary>
	Dictionary<ItemMaterial.Type, int> getMaterialsByLevel(int lv)
	{
		Dictionary<ItemMaterial.Type, int> result = new Dictionary<ItemMaterial.Type, int>();
		JsonData data = getPrototypeData();
		if (data == null || !data.IsObject || !data.AsObject.ContainsKey("materials")) {
			return result;
		}
		int matLv = (kind == Kind.Potion) ? lv * 2 - 1 : lv;
		matLv = Mathf.Clamp(matLv, 1, ItemMaterial.TOTAL_LEVEL);
		IDictionary<string, JsonData> mats = data["materials"].AsObject;
		foreach (string key in mats.Keys) {
			ItemMaterial.Type first = ItemMaterial.Type.Unknown;
			switch (key.ToLower()) {
			case "wood": first = ItemMaterial.Type.Wood_1; break;
			case "ore": first = ItemMaterial.Type.Ore_1; break;
			case "herb": first = ItemMaterial.Type.Herb_1; break;
			}
			int count = mats[key].AsInt;
			if (first != ItemMaterial.Type.Unknown && count > 0) {
				result[first + (matLv - 1)] = count;
			}
		}
		return result;
	}

	public Dictionary<ItemMaterial.Type, int> getMaterials()
	{
		return getMaterialsByLevel(level);
	}

	public Dictionary<ItemMaterial.Type, int> getMaterialsForUpgrade()
	{
		return getMaterialsByLevel(level + 1);
	}

	/// <summary>
	/// Half of the crafting materials back, at least one of each.
	/// </summary>
	public Dictionary<ItemMaterial.Type, int> getMaterialsForDecompose()
	{
		Dictionary<ItemMaterial.Type, int> result = new Dictionary<ItemMaterial.Type, int>();
		foreach (KeyValuePair<ItemMaterial.Type, int> kv in getMaterials()) {
			result[kv.Key] = Mathf.Max(1, kv.Value / 2);
		}
		return result;
	}

	public bool checkMaterialsEnough()
	{
		foreach (KeyValuePair<ItemMaterial.Type, int> kv in getMaterials()) {
			if (GameData.instance.getMaterialNumber(kv.Key) < kv.Value) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Spends the player's money (the prototype price) and the materials of one build. Nothing is
	/// spent unless both are enough.
	/// </summary>
	public bool consumeResource()
	{
		Monster player = GameData.instance.playerData;
		if (player.money < price || !checkMaterialsEnough()) {
			return false;
		}
		player.decreaseMoney(price);
		foreach (KeyValuePair<ItemMaterial.Type, int> kv in getMaterials()) {
			GameData.instance.decreaseMaterial(kv.Key, kv.Value);
		}
		return true;
	}

	public bool isLearnedPrototype()
	{
		switch (kind) {
		case Kind.Weapon: return GameData.instance.isLearnedWeaponPrototype((Weapon.Type)getType(this), level);
		case Kind.Armor: return GameData.instance.isLearnedArmorPrototype((Armor.Type)getType(this), level);
		case Kind.Potion: return GameData.instance.isLearnedPotionPrototype((Potion.Type)getType(this), level);
		}
		return false;
	}

	//
	// durability
	//

	public void repair()
	{
		durability = maxDurability;
	}

	/// <summary>
	/// When it reaches 0 the owner is told, so its stats are recalculated without this item.
	/// </summary>
	public void decreaseDurability(int val)
	{
		if (durability <= 0) {
			return;
		}
		durability -= val;
		if (durability <= 0) {
			durability = 0;
			if (owner != null) {
				owner.equippedItemBroken(this);
			}
		}
	}

	public bool isAvailable()
	{
		return durability > 0;
	}

	public int getElapsedSecondsFromGeneratedTime()
	{
		return Utils.getElapsedSeconds(generatedTime);
	}

	//
	// json
	//

	public override JsonData toJSON()
	{
		JsonData data = new JsonData();
		data["kind"] = new JsonData((int)kind);
		data["guid"] = new JsonData(guid);
		data["quality"] = new JsonData((int)quality);
		data["level"] = new JsonData(level);
		data["name"] = new JsonData(name ?? string.Empty);
		data["filename"] = new JsonData(filename ?? string.Empty);
		data["hp"] = new JsonData(hp);
		data["mp"] = new JsonData(mp);
		data["con"] = new JsonData(con);
		data["str"] = new JsonData(str);
		data["dex"] = new JsonData(dex);
		data["inte"] = new JsonData(inte);
		data["r_extraExp"] = new JsonData(r_extraExp);
		data["price"] = new JsonData(price);
		data["basePrice"] = new JsonData(basePrice);
		data["baseCraftedExp"] = new JsonData(baseCraftedExp);
		data["mainAttrFactor"] = new JsonData((double)mainAttrFactor);
		data["extraFactor"] = new JsonData((double)extraFactor);
		data["bPrototype"] = new JsonData(bPrototype);
		data["durability"] = new JsonData(durability);
		data["maxDurability"] = new JsonData(maxDurability);
		data["generatedTime"] = new JsonData(Utils.getTimestamp(generatedTime));
		data["bHasOwner"] = new JsonData(bHasOwner);
		data["bTransformed"] = new JsonData(bTransformed);
		data["attrList"] = List2JsonArray<ItemAttr>(attrList);
		return data;
	}

	public override bool parseJSON(JsonData obj)
	{
		try {
			kind = (Kind)obj["kind"].AsInt;
			guid = obj["guid"].AsString;
			quality = (Quality)obj["quality"].AsInt;
			level = obj["level"].AsInt;
			name = obj["name"].AsString;
			filename = obj["filename"].AsString;
			hp = obj["hp"].AsInt;
			mp = obj["mp"].AsInt;
			con = obj["con"].AsInt;
			str = obj["str"].AsInt;
			dex = obj["dex"].AsInt;
			inte = obj["inte"].AsInt;
			r_extraExp = obj["r_extraExp"].AsInt;
			price = obj["price"].AsInt;
			basePrice = obj["basePrice"].AsInt;
			baseCraftedExp = obj["baseCraftedExp"].AsInt;
			mainAttrFactor = obj["mainAttrFactor"].AsFloat;
			extraFactor = obj["extraFactor"].AsFloat;
			bPrototype = obj["bPrototype"].AsBool;
			durability = obj["durability"].AsInt;
			maxDurability = obj["maxDurability"].AsInt;
			generatedTime = Utils.parseTimestamp(obj["generatedTime"].AsString, "yyyy-MM-dd HH:mm:ss");
			bHasOwner = obj["bHasOwner"].AsBool;
			bTransformed = obj["bTransformed"].AsBool;
			attrList = JsonArray2List<ItemAttr>(obj["attrList"]);
			return true;
		}
		catch (Exception e) {
			Utils.logError("get exception: " + e);
		}
		return false;
	}
}
