/*
 * Defines the potion item. A potion's stats come from a per-type JSON prototype and are scaled by
 * level, quality and extra factors. Creation runs in order: initWithType loads the raw prototype
 * values, then level and quality are set, then decideFactors and feedAttr scale the stats, and
 * evalPrice fixes the price. During play, affectEffectWithMonster adds the stats to a monster and
 * stores it as host. decreseEffectRemainTime counts the effect down, and removeEffectWithMonster
 * then subtracts the same field values, so they must stay unchanged while the potion is applied.
 * toJSON and parseJSON persist the scaled stats.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using LitJson;

using Enhance;

public class Potion : Item 
{
	/// <summary>
	/// Values run from 1 to 18 without gaps, which the (Type)(1 + i) and random-type code rely on.
	/// </summary>
	public enum Type {

		Unknown = 0,
	
		// basic potions
		Red = 1,
		Blue ,
		Green,
		Yellow,
		Orange,
		Purple,
		Pink,
		Teal,
		Red_Blue,
		Green_Purple,
		Green_Teal,
		Yellow_Orange,
		Yellow_Pink,
		White,
		Black,
		Gaint,
		Revive,
		Energy
	}

	/// <summary>
	/// Must equal the number of named types after Unknown.
	/// </summary>
	public const int TOTAL_TYPE = 18;
	public const int MAX_LEVEL = 5;
	/// <summary>
	/// Used as the crafted-experience base and also as the required-level step per potion level.
	/// </summary>
	public const int BASE_EXP = 20;
	public const float DISPLAY_SCALE = 0.35f;
	/// <summary>
	/// Number of seconds over which calculateDurability takes 1000 points off maxDurability.
	/// </summary>
	public const int DECAY_DURATION = 259200;

	public Type type;
	public int effectTime;
	public int dmg;
	public int r_accuracy;
	public int r_criticalChance;
	public int ac;
	public int r_dodgeChance;
	public int r_fireResist;
	public int r_iceResist;
	public int r_lightningResist;
	public int r_poisonResist;
	public int regenHp;
	public int regenMp;
	public bool bResurrect;
	public bool bTransform;
	public bool bGaint;
	public int reqLv;

	/// <summary>
	/// Monster currently carrying this potion's effect; null while the effect is not applied.
	/// </summary>
	MonsterSprite host = null;
	/// <summary>
	/// Countdown started from effectTime when the effect is applied.
	/// </summary>
	int effectRemainTime;

	public Potion()
	{
	}
	
	/// <summary>
	/// An Unknown type is replaced by a random one, and an Unknown quality is rolled by
	/// decideQuality. When bRandomFactors is false, decideFactors is skipped. The order matters:
	/// prototype values must be loaded before feedAttr scales them, and feedAttr must run before
	/// evalPrice.
	/// </summary>
	public static Potion getInstance(Type type = Type.Unknown, int level = 1, Quality quality = Quality.Unknown, bool bRandomFactors = true)
	{
		Potion item = new Potion();
		item.kind = Kind.Potion;

		if(type == Type.Unknown) 
		{
			type = getRandomType();
		}
		item.initWithType(type);

		item.level = level;
		if(quality == Quality.Unknown) {
			item.decideQuality();
		} else { // prototype
			item.quality = quality;
		}
		if(bRandomFactors == true) {
			item.decideFactors();
		}
		item.feedAttr();
		item.evalPrice();
		return item;
	} 


	//
	// Helper
	// 
	
	private void initWithType(Type type) 
	{
		// Reloads the unscaled prototype values. upgrade and increaseExtraAttr call this again so
		// that feedAttr scales fresh base numbers instead of already scaled ones.
		this.type = type;
		JsonData data = Singleton<GameManager>.Instance.getPotionBasicData(type);
		this.loadPrototypeData(data);

		this.baseCraftedExp = BASE_EXP;
	}


	//
	// implements/overrides
	// 

	public override void init()
	{
	}

	public override string ToString()
	{
		return "[Potion: "+guid+"]["+type+"]["+filename+"]["+name+"]["+hp+"/"+mp+"]["+con+","+str+","+dex+","+inte+"] dmg: " + dmg + ", accuracy: " + r_accuracy + ", elemental resist: [" + r_fireResist + "," + r_iceResist + "," + r_lightningResist + "," + r_poisonResist + "], \nr_criticalChance: " + r_criticalChance;
	}

	// default name
	public static string getDefaultNameByType(Type type)
	{
		// Returns null for Unknown or any value not listed.
		string name = null;
		switch(type) {
			case Type.Red: name = Utils.getString("S_POTION_NAME_RED"); break;
			case Type.Blue: name = Utils.getString("S_POTION_NAME_BLUE"); break;
			case Type.Green: name = Utils.getString("S_POTION_NAME_GREEN"); break;
			case Type.Yellow: name = Utils.getString("S_POTION_NAME_YELLOW"); break;
			case Type.Orange: name = Utils.getString("S_POTION_NAME_ORANGE"); break;
			case Type.Purple: name = Utils.getString("S_POTION_NAME_PURPLE"); break;
			case Type.Pink: name = Utils.getString("S_POTION_NAME_PINK"); break;
			case Type.Teal: name = Utils.getString("S_POTION_NAME_TEAL"); break;
			case Type.Red_Blue: name = Utils.getString("S_POTION_NAME_RED_BLUE"); break;
			case Type.Green_Purple: name = Utils.getString("S_POTION_NAME_GREEN_PURPLE"); break;
			case Type.Green_Teal: name = Utils.getString("S_POTION_NAME_GREEN_TEAL"); break;
			case Type.Yellow_Orange: name = Utils.getString("S_POTION_NAME_YELLOW_ORANGE"); break;
			case Type.Yellow_Pink: name = Utils.getString("S_POTION_NAME_YELLOW_PINK"); break;
			case Type.White: name = Utils.getString("S_POTION_NAME_WHITE"); break;
			case Type.Black: name = Utils.getString("S_POTION_NAME_BLACK"); break;
			case Type.Gaint: name = Utils.getString("S_POTION_NAME_GAINT"); break;
			case Type.Revive: name = Utils.getString("S_POTION_NAME_REVIVE"); break;
			case Type.Energy: name = Utils.getString("S_POTION_NAME_ENERGY"); break;
		}
		return name;
	}

	public override string getDefaultName()
	{
		return Potion.getDefaultNameByType(this.type);
	}

	// static
	public static List<Potion> getPrototypeList(bool bAll = false, int minLv = 1, int maxLv = Potion.MAX_LEVEL)
	{
		// Levels form the outer loop, so the list is ordered by level and then by type. Levels
		// outside minLv..maxLv are skipped. Unless bAll is set, only prototypes that GameData
		// marks as learned are returned, which requires GameData.instance.
		List<Potion> list = new List<Potion>();
		for(int j=1; j<=Potion.MAX_LEVEL; j++) 
		{ 
			for(int i=0; i<Potion.TOTAL_TYPE; i++)
			{
				bool bAdd = j >= minLv && j <= maxLv;
				if(bAdd == true) {
					Type type = (Type)(1 + i);
					Potion item = Potion.getPrototype(type, j);
					bool bShow = true;
					if(bAll == false) {
						bool bLearned = GameData.instance.isLearnedPotionPrototype(type, j);
						if(bLearned == false) { bShow = false; }
					}
					if(bShow == true) { list.Add(item); }
				}
			}
		}
		return list;
	}

	// static
	public static Potion getPrototype(Type type, int level) 
	{
		// A prototype skips quality rolls, random factors and evalPrice. Its price is half of
		// basePrice times the level factor, e.g. 100 × 1.5 / 2 rounds to 75.
		Potion potion = new Potion();
		potion.bPrototype = true;
		potion.kind = Kind.Potion;
		potion.initWithType(type);
		potion.level = level;
		potion.feedAttr();
		
		potion.price = Mathf.RoundToInt(potion.basePrice * potion.getPriceLevelFactor() / 2f);
		
		return potion;
	}

	public static Type getRandomType()
	{
		// The +1 shifts past Unknown = 0, since the named types start at 1.
		int rand = Utils.randomInt(Potion.TOTAL_TYPE) + 1;
		return (Type)rand;
	}

	public override float getDisplayScale()
	{
		return DISPLAY_SCALE;
	} 

	public Potion copy()
	{
		// Random factors are skipped so that the copied values below overwrite a plain instance.
		// host and effectRemainTime are copied too, so a copy of an applied potion refers to the
		// same monster.
		Potion item = Potion.getInstance(type, level, quality, false);
		this.copyAttr(item);
		item.effectTime = effectTime;
		item.dmg = dmg;
		item.r_accuracy = r_accuracy;
		item.r_criticalChance = r_criticalChance;
		item.ac = ac;
		item.r_dodgeChance = r_dodgeChance;
		item.r_fireResist = r_fireResist;
		item.r_iceResist = r_iceResist;
		item.r_lightningResist = r_lightningResist;
		item.r_poisonResist = r_poisonResist;
		item.regenHp = regenHp;
		item.regenMp = regenMp;
		item.bResurrect = bResurrect;
		item.bTransform = bTransform;
		item.bGaint = bGaint;
		item.reqLv = reqLv;
		item.host = host;
		item.effectRemainTime = effectRemainTime;
		return item;
	}

	public override void upgrade()
	{
		// Passes false for quality because feedAttr adds the quality bonus to mainAttrFactor with
		// +=, so applying it on every upgrade would stack it again.
		if(level < Potion.MAX_LEVEL) {
			base.upgrade();

			this.initWithType(this.type);
			this.feedAttr(true, false);
			evalPrice(true);
		} else {
			MyJsonObject.logWarning("this item cannot be upgraded any more.");
		}
	} 

	/// <summary>
	/// Rebuilds from the prototype for the same reason as upgrade, keeping the quality bonus from
	/// being applied a second time.
	/// </summary>
	public override void increaseExtraAttr(float val)
	{
		base.increaseExtraAttr(val);
		this.initWithType(this.type);
		this.feedAttr(true, false);
		this.evalPrice(true);
	}

	public override string generateName()
	{
		string prefix = string.Empty;
		string middle = string.Empty;
		string suffix = string.Empty;

		// Only the prefix is ever filled here; middle and suffix stay empty. A Rare potion in a
		// non-Asian language becomes the rare prefix, a space, then the name.
		if(this.quality == Quality.Epic) {
			prefix = Utils.getString("S_POTION_EPIC_PREFIX");
		} else if(this.quality == Quality.Rare) {
			prefix = Utils.getString("S_POTION_RARE_PREFIX");
		} else if(this.quality == Quality.Magic) {
			prefix = Utils.getString("S_POTION_SUPERIOR_PREFIX");
		}

		string result = string.Empty;
		if(prefix != string.Empty) { 
			result += prefix;
			if(!GameData.isAsiaLanguage) { result += " "; }
		}
		if(middle != string.Empty) { 
			result += middle;
			if(!GameData.isAsiaLanguage) { result += " "; }
		}
		if(suffix != string.Empty) { 
			result += suffix;
			if(!GameData.isAsiaLanguage) { result += " "; }			
		}
		result += this.name;
		return result;
	}

	public override void affectByPlayerSkill()
	{
		PlayerSkill.Type type = PlayerSkill.Type.Potion_Master;
		PlayerSkill skill = PlayerSkill.getInstance(type);		
		int effect = skill.getEffectValue();
		// The skill's percentage becomes a fraction added to extraFactor, e.g. 12 gives +0.12,
		// which feedAttr then uses in its multiplier.
		this.extraFactor += effect / 100f;
	}

	public override void feedAttr(bool bConsiderLevel = true, bool bConsiderQuality = true)
	{
		if(bConsiderQuality == true) {
			// These are cumulative >= checks, so Magic adds 0.2, Rare adds 0.7 in total and Epic
			// adds 1.7 in total.
			if(this.quality >= Quality.Magic) { this.mainAttrFactor += 0.2f; }
			if(this.quality >= Quality.Rare) { this.mainAttrFactor += 0.5f; }
			if(this.quality >= Quality.Epic) { this.mainAttrFactor += 1f; }
		}

		float levelFactor = bConsiderLevel == true? this.getAttrLevelFactor(): 1f;
		// The multiplier is computed before base.feedAttr runs. For example, mainAttrFactor 1.2,
		// extraFactor 0.1 and level factor 2 give 2.6, which turns dmg 10 into 26.
		float f = (this.mainAttrFactor + this.extraFactor) * levelFactor;
		base.feedAttr(bConsiderLevel, true);
		// Only Black and Gaint have their duration scaled; other types keep the prototype
		// effectTime.
		if(this.type == Type.Black || this.type == Type.Gaint) {
			effectTime = Mathf.RoundToInt(f * effectTime);
		}
		dmg = Mathf.RoundToInt(f * dmg);
		r_accuracy = Mathf.RoundToInt(f * r_accuracy);
		r_criticalChance = Mathf.RoundToInt(f * r_criticalChance);
		ac = Mathf.RoundToInt(f * ac);
		r_dodgeChance = Mathf.RoundToInt(f * r_dodgeChance);
		r_fireResist = Mathf.RoundToInt(f * r_fireResist);
		r_iceResist = Mathf.RoundToInt(f * r_iceResist);
		r_lightningResist = Mathf.RoundToInt(f * r_lightningResist);
		r_poisonResist = Mathf.RoundToInt(f * r_poisonResist);
		regenHp = Mathf.RoundToInt(f * regenHp);
		regenMp = Mathf.RoundToInt(f * regenMp);

		// The name is regenerated here because quality decides the prefix.
		this.name = this.generateName();
	}

	public override int evalPrice(bool bForce = false)
	{
		// The price is computed once and kept, unless it is still 0 or bForce is set.
		if(this.price == 0 || bForce == true) {
			float f = this.getPriceAttrFactor() * this.getPriceLevelFactor() * this.getPriceDurabilityFactor();
			this.price = Mathf.RoundToInt(this.basePrice * f);
		}
		return this.price;
	} 

	public override int getRequiredLevel()
	{
		// For example, reqLv 5 at level 3 gives 5 + 2 × 20 = 45.
		int result = this.reqLv + (this.level - 1) * Potion.BASE_EXP;
		return result;
	}

	public override string getSpriteFilename()
	{
		return Potion.getSpriteFilenameByTypeAndLevel(this.type, this.level);
	}

	public static string getSpriteFilenameByTypeAndLevel(Type type, int level)
	{
		// For example, Red_Blue at level 2 gives "potion_red_blue_2".
		return "potion_"+type.ToString().ToLower()+"_"+level;
	}

	public override Sprite getSprite()
	{
		return Potion.getSpriteByTypeAndLevel(this.type, this.level);
	}

	public static Sprite getSpriteByTypeAndLevel(Type type, int level)
	{
		string filename = getSpriteFilenameByTypeAndLevel(type, level);
		Sprite sprite = Utils.getSpriteFromSheet(filename, "items_atlas");
		return sprite;
	}


	//
	// Stats Effect on Monster
	// 

	public bool affectEffectWithMonster(MonsterSprite ms)
	{
		// Nothing is changed unless affectMonster succeeds. On success the monster becomes host,
		// the timer restarts from effectTime and each stat is added to the monster. hp and mp are
		// clamped to their maximums after all changes.
		Monster m = ms.dataobj;
		if(this.affectMonster(m) == true) 
		{
			this.host = ms;
			this.effectRemainTime = this.effectTime;
			m.dmgMin += this.dmg;
			m.dmgMax += this.dmg;
			m.r_accuracy += this.r_accuracy;
			m.r_criticalChance += this.r_criticalChance;
			m.ac += this.ac;
			m.r_dodgeChance += this.r_dodgeChance;
			m.r_fireResist += this.r_fireResist;
			m.r_iceResist += this.r_iceResist;
			m.r_lightningResist += this.r_lightningResist;
			m.r_poisonResist += this.r_poisonResist;
			m.regenHp += this.regenHp;
			m.regenMp += this.regenMp;
			if(this.bResurrect) {
				ms.dataobj.bResurrect = true;
				ms.playAngelGuardianAnim();
			}
			if(this.bTransform) {
				ms.changeShape();
			}
			if(this.bGaint) {
				ms.becomeGaint(1f);
			}
			if(m.hp > m.maxHp) { m.hp = m.maxHp; }
			if(m.mp > m.maxMp) { m.mp = m.maxMp; }
			return true;
		}
		return false;
	} 

	public void removeEffectWithMonster()
	{
		// Does nothing unless the effect is applied. It subtracts the same fields that were added,
		// then clears host so that a second call is a no-op.
		if(this.host != null) {
			Utils.log("["+this.name+"] remove effect from monster: "+this.host.dataobj.getName());
		
			Monster m = this.host.dataobj;
			this.unaffectMonster(m);
			m.dmgMin -= this.dmg;
			m.dmgMax -= this.dmg;
			m.r_accuracy -= this.r_accuracy;
			m.r_criticalChance -= this.r_criticalChance;
			m.ac -= this.ac;
			m.r_dodgeChance -= this.r_dodgeChance;
			m.r_fireResist -= this.r_fireResist;
			m.r_iceResist -= this.r_iceResist;
			m.r_lightningResist -= this.r_lightningResist;
			m.r_poisonResist -= this.r_poisonResist;
			m.regenHp -= this.regenHp;
			m.regenMp -= this.regenMp;
			if(this.bResurrect) {
				host.dataobj.bResurrect = false;
			}
			if(this.bTransform) {
				host.restoreShape();
			}
			if(this.bGaint) {
				host.restoreNormalSize(1f);
			}
			host = null;
		}
	}

	public bool decreseEffectRemainTime()
	{
		// Decrements on every call. When the count reaches zero while the effect is applied, the
		// effect is removed and true is returned. Without a host it keeps counting down and
		// returns false.
		this.effectRemainTime--;
		if(this.effectRemainTime <= 0 && this.host) {
			this.removeEffectWithMonster();
			return true;
		}
		return false;
	}

	public int getEffectRemainTime()
	{
		return this.effectRemainTime;
	}

	public void setEffectRemainTime(int val)
	{
		this.effectRemainTime = val;
	}

	public bool willPlayAnimation()
	{
		bool result = false;
		if(this.type == Type.White || this.type == Type.Black || this.type == Type.Gaint) { result = true; }
		return result;
	} 

	public bool isHealingPotion()
	{
		bool result = false;
		switch(type) {
			case Type.Red: 
			// Red_Blue counts as both a healing and a mana potion.
			case Type.Red_Blue: 
				result = true;
				break;
		}
		return result;
	} 

	public bool isManaPotion()
	{
		bool result = false;
		switch(type) {
			case Type.Blue: 
			case Type.Red_Blue:
			case Type.Energy: 
				result = true;
				break;
		}
		return result;
	}

	public bool isPowerUpPotion()
	{
		bool result = false;
		switch(type) {
			case Type.Yellow:
			case Type.Orange:
			case Type.Pink:
			case Type.Yellow_Orange:
			case Type.Yellow_Pink:
			case Type.Black:
			case Type.Gaint:
				result = true;
				break;
		}
		return result;
	}

	public bool isDefenceUpPotion()
	{
		bool result = false;
		switch(type) {
			case Type.Green:
			case Type.Purple:
			case Type.Teal:
			case Type.Green_Purple:
			case Type.Green_Teal:
				result = true;
				break;
		}
		return result;
	}

	public bool isExtendPotion() 
	{
		bool result = false;
		switch(type) {
			case Type.White: 
			case Type.Black: 
			case Type.Gaint:
				result = true;
				break;
		}
		return result;
	}

	public int calculateDurability()
	{
		int span = this.getElapsedSecondsFromGeneratedTime();
		float p = span / (float)Potion.DECAY_DURATION;
		// For example, half of DECAY_DURATION elapsed gives p = 0.5, so durability is
		// maxDurability − 500. The result is not clamped, so it can drop below zero once more than
		// the full duration has passed.
		this.durability = this.maxDurability - Mathf.RoundToInt(1000 * p);
		return this.durability;
	}

	//
	// data store, load
	//

	protected override bool loadPrototypeData(JsonData jsonData)
	{
		try 
		{
			// The base class must load first. Each optional key overwrites its field only when
			// present. r_elementalResist is a four-element array in the order fire, ice,
			// lightning, poison, and the flags are stored as integers where any value above 0
			// means true. A failed base load, a non-object value or a thrown exception all return
			// false.
			if(base.loadPrototypeData(jsonData) == true) 
			{
				IDictionary<string, JsonData> obj = jsonData.AsObject;
				if(obj != null) 
				{
					if(obj.ContainsKey("effectTime")) { this.effectTime = obj["effectTime"].AsInt; }
					if(obj.ContainsKey("dmg")) { this.dmg = obj["dmg"].AsInt; }
					if(obj.ContainsKey("r_accuracy")) { this.r_accuracy = obj["r_accuracy"].AsInt; }
					if(obj.ContainsKey("r_criticalChance")) { this.r_criticalChance = obj["r_criticalChance"].AsInt; }
					if(obj.ContainsKey("ac")) { this.ac = obj["ac"].AsInt; }
					if(obj.ContainsKey("r_dodgeChance")) { this.r_dodgeChance = obj["r_dodgeChance"].AsInt; }
					if(obj.ContainsKey("regenHp")) { this.regenHp = obj["regenHp"].AsInt; }
					if(obj.ContainsKey("regenMp")) { this.regenMp = obj["regenMp"].AsInt; }
					if(obj.ContainsKey("req_level")) { this.reqLv = obj["req_level"].AsInt; }
					if(obj.ContainsKey("basePrice")) { this.basePrice = obj["basePrice"].AsInt; }
					if(obj.ContainsKey("r_elementalResist")) {
						List<JsonData> elementalResistObj = obj["r_elementalResist"].AsArray;
						this.r_fireResist = elementalResistObj[0].AsInt;
						this.r_iceResist = elementalResistObj[1].AsInt;
						this.r_lightningResist = elementalResistObj[2].AsInt;
						this.r_poisonResist = elementalResistObj[3].AsInt;
					}
					if(obj.ContainsKey("bResurrect")) { this.bResurrect = obj["bResurrect"].AsInt > 0; }
					if(obj.ContainsKey("bTransform")) { this.bTransform = obj["bTransform"].AsInt > 0; }
					if(obj.ContainsKey("bGaint")) { this.bGaint = obj["bGaint"].AsInt > 0; }
					return true;
				}
			}
		}
		catch (System.Exception e)
		{
			Utils.logError("get exception: " + e);
		}
		return false;
	}

	public override JsonData toJSON()
	{
		JsonData play = base.toJSON();
		// The key names differ from the prototype format: the level requirement is saved as
		// "reqLv" rather than "req_level", and the flags are written as JSON booleans, which
		// parseJSON reads with AsBool. host and effectRemainTime are not saved.
		play["type"] = new JsonData((int)this.type);
		play["effectTime"] = new JsonData(this.effectTime);
		play["dmg"] = new JsonData(this.dmg);
		play["r_accuracy"] = new JsonData(this.r_accuracy);
		play["r_criticalChance"] = new JsonData(this.r_criticalChance);
		play["ac"] = new JsonData(this.ac);
		play["r_dodgeChance"] = new JsonData(this.r_dodgeChance);
		play["r_fireResist"] = new JsonData(this.r_fireResist);
		play["r_iceResist"] = new JsonData(this.r_iceResist);
		play["r_lightningResist"] = new JsonData(this.r_lightningResist);
		play["r_poisonResist"] = new JsonData(this.r_poisonResist);
		play["regenHp"] = new JsonData(this.regenHp);
		play["regenMp"] = new JsonData(this.regenMp);
		play["bResurrect"] = new JsonData(this.bResurrect);
		play["bTransform"] = new JsonData(this.bTransform);
		play["bGaint"] = new JsonData(this.bGaint);
		play["reqLv"] = new JsonData(this.reqLv);
		return play;
	}

	public override bool parseJSON(JsonData obj)
	{
		try 
		{
			if(base.parseJSON(obj) == true) 
			{
				// Every key is read without a presence check; any read that throws is logged and
				// makes the method return false.
				this.type = (Type)obj["type"].AsInt;
				this.effectTime = obj["effectTime"].AsInt;
				this.dmg = obj["dmg"].AsInt;
				this.r_accuracy = obj["r_accuracy"].AsInt;
				this.r_criticalChance = obj["r_criticalChance"].AsInt;
				this.ac = obj["ac"].AsInt;
				this.r_dodgeChance = obj["r_dodgeChance"].AsInt;
				this.r_fireResist = obj["r_fireResist"].AsInt;
				this.r_iceResist = obj["r_iceResist"].AsInt;
				this.r_lightningResist = obj["r_lightningResist"].AsInt;
				this.r_poisonResist = obj["r_poisonResist"].AsInt;
				this.regenHp = obj["regenHp"].AsInt;
				this.regenMp = obj["regenMp"].AsInt;
				this.bResurrect = obj["bResurrect"].AsBool;
				this.bTransform = obj["bTransform"].AsBool;
				this.bGaint = obj["bGaint"].AsBool;
				this.reqLv = obj["reqLv"].AsInt;
				this.basePrice = obj["basePrice"].AsInt;
				return true;
			}
		}
		catch(System.Exception e)
		{
			Utils.logError("get exception: " + e);
		}
		return false;
	}
}
