/*
 * Models one player skill as a type, a level and a per-level number of effect points read from
 * prototype JSON supplied by GameManager. The one-argument getInstance takes the level from
 * GameData, or uses 0 when there is no GameData instance, and passes it to the two-argument
 * getInstance. That overload builds the skill and calls init, which loads effectPoints. Effect
 * values are effectPoints times level. getParentSkill arranges the types as a tree of up to three
 * tiers, and getRequiredLevel charges LEVEL_GAP for each ancestor of a skill.
 */
using UnityEngine;

using LitJson;

using Enhance;

public class PlayerSkill
{
	/// <summary>
	/// Members without a value count on from the member before, so Monitor is 102 and
	/// Potion_Retailer is 108, Potion_Master is 220, and Adventurer is 307.
	/// </summary>
	public enum Type {

		Unknown = 0,
		None = Unknown,

		// well 101 ~ 199
		Fame 				= 101,
		Monitor			,
		Calm				,
		Speecher		,
		Salesman		,
		Weapon_Retailer		,
		Armor_Retailer		,
		Potion_Retailer		,

		// blacksmith 201 ~ 299
		Blacksmith 		= 201,
		Armorer				,
		Alchemist			,
		Sword_Master	,
		Axe_Master			,
		Bow_Master		,
		Staff_Master		,
		Maul_Master		,
		Spear_Master	,
		Dagger_Master		,
		Crossbow_Master		,
		Body_Master		,
		Helm_Master		,
		Pauldron_Master		,
		Bracer_Master		,
		Belt_Master			,
		Pants_Master		,
		Boots_Master		,
		Shield_Master		,
		Potion_Master		,

		// adventurer 301 ~ 399
		Archeology = 301,
		Friendship		,
		Woodcutter		,
		Miner					,
		Herbalist			,
		Luck					,
		Adventurer		,
	}

	/// <summary>
	/// Must equal the number of named Type values (8 + 20 + 7 = 35); the numbering jumps by
	/// hundreds, so casting an index to Type does not work here.
	/// </summary>
	public const int TOTAL_TYPE = 35;
	public const int MAX_LEVEL = 10;
	/// <summary>
	/// Added once for each ancestor found by getRequiredLevel.
	/// </summary>
	public const int LEVEL_GAP = 30;

	Type type;
	int level;
	/// <summary>
	/// Effect per level, from the prototype's "effectPoints" key; it stays 0 if loading fails.
	/// </summary>
	int effectPoints;

	public PlayerSkill() 
	{
	}

	/// <summary>
	/// With no GameData instance the level is 0, so getEffectValue returns 0.
	/// </summary>
	public static PlayerSkill getInstance(PlayerSkill.Type aType)
	{
		int level = 0;
		if(GameData.instance != null) { level = GameData.instance.getSkillLevel(aType); }
		return PlayerSkill.getInstance(aType, level);
	}
	
	public static PlayerSkill getInstance(PlayerSkill.Type aType, int aLevel)
	{
		PlayerSkill skill = new PlayerSkill();
		skill.type = aType;
		skill.level = aLevel;
		skill.init();
		return skill;
	} 

	/// <summary>
	/// Needs type set first. An Unknown type or missing prototype data only logs a warning and
	/// leaves effectPoints at 0.
	/// </summary>
	public void init()
	{
		if(type != Type.Unknown) 
		{
			JsonData data = Singleton<GameManager>.Instance.getPlayerSkillBasicData(type);
			if(data != null) {
				loadPrototypeData(data);
			} else {
				Utils.logWarning("cannot get prototype data!");
			}
		} else {
			Utils.logWarning("unknown skill type.");
		}
	}

	public override string ToString()
	{
		return "[Skill: "+type+"]";
	}

	public static string getNameByType(Type type)
	{
		// The key is built from the enum name in upper case, e.g. Weapon_Retailer gives
		// "S_PLAYER_SKILL_WEAPON_RETAILER".
		string localKey = "S_PLAYER_SKILL_" + type.ToString().ToUpper();
		return Utils.getString(localKey);
	}

	public string getName()
	{
		return getNameByType(type);
	}

	public string getDesc(bool bPreview)
	{
		string localKey = "S_PLAYER_SKILL_DESC_" + type.ToString().ToUpper();
		// A preview shows the per-level points; otherwise it shows the total for the current
		// level.
		int val = (bPreview == true)? effectPoints: getEffectValue();
		string desc = val.ToString();
		switch(type) 
		{
			case Type.Blacksmith:
			case Type.Armorer:
			case Type.Alchemist:
				// These three show tenths with one decimal, e.g. 15 becomes "1.5".
				desc = (val/10f).ToString("F1");
				break;
		}
		string post = (bPreview == true)? Utils.getString("S_PER_LEVEL"): string.Empty;
		// Non-Asian languages get a space before the per-level suffix.
		if(bPreview == true && !GameData.isAsiaLanguage) { post = " " + post; }
		return Utils.getString(localKey, desc, post);
	}

	public int getLevel()
	{
		return level;
	}

	public int getEffectValue()
	{
		return effectPoints * level;	
	} 

	/// <summary>
	/// Converts a percentage into a fraction, e.g. 3 points at level 4 gives 12, which becomes
	/// 0.12.
	/// </summary>
	public float getEffectFactor()
	{
		float val = this.getEffectValue();
		return val / 100f;
	}

	/// <summary>
	/// Root skills, Unknown and any type not listed return Unknown. The deepest chains have three
	/// tiers, such as Adventurer → Luck → Friendship and Calm → Monitor → Fame.
	/// </summary>
	public static Type getParentSkill(Type aType)
	{
		Type result = Type.Unknown;
		switch(aType) 
		{
			case Type.Archeology:
			case Type.Friendship:
				break;
			case Type.Woodcutter:
			case Type.Miner:
			case Type.Herbalist:
				result = Type.Archeology;
				break;
			case Type.Luck:
				result = Type.Friendship;
				break;
			case Type.Adventurer:
				result = Type.Luck;
				break;
			case Type.Blacksmith:
			case Type.Armorer:
			case Type.Alchemist:
				break;
			case Type.Sword_Master:
			case Type.Axe_Master:
			case Type.Bow_Master:
			case Type.Staff_Master:
			case Type.Maul_Master:
			case Type.Spear_Master:
			case Type.Dagger_Master:
			case Type.Crossbow_Master:
				result = Type.Blacksmith;
				break;
			case Type.Body_Master:
			case Type.Helm_Master:
			case Type.Pauldron_Master:
			case Type.Bracer_Master:
			case Type.Belt_Master:
			case Type.Pants_Master:
			case Type.Boots_Master:
			case Type.Shield_Master:
				result = Type.Armorer;
				break;
			case Type.Potion_Master:
				result = Type.Alchemist;
				break;
			case Type.Fame:
				break;
			case Type.Monitor:
				result = Type.Fame;
				break;
			case Type.Calm:
				result = Type.Monitor;
				break;
			case Type.Speecher:
				break;
			case Type.Salesman:
				result = Type.Speecher;
				break;
			case Type.Weapon_Retailer:
			case Type.Armor_Retailer:
			case Type.Potion_Retailer:
				result = Type.Salesman;
				break;
		}
		return result;
	}

	public int getRequiredLevel()
	{
		return getRequiredLevel(this.type, this.level);
	}

	/// <summary>
	/// Looks at most two ancestors up, which covers the deepest chain. For example, Adventurer at
	/// level 2 gives 30 for Luck, plus 30 for Friendship, plus 2, which is 62; a root skill at
	/// level 2 needs 2.
	/// </summary>
	public static int getRequiredLevel(PlayerSkill.Type aType, int aLevel) 
	{
		int result = 0;
		int gap = PlayerSkill.LEVEL_GAP;
		Type parent = getParentSkill(aType);
		if(parent != Type.Unknown) 
		{
			result += gap;
			Type pParent = getParentSkill(parent);
			if(pParent != Type.Unknown) { result += gap; }
		}
		result += aLevel;
		return result;
	}

	/// <summary>
	/// If reading the key throws, the exception is logged, false is returned and effectPoints keeps
	/// its previous value.
	/// </summary>
	public bool loadPrototypeData(JsonData jsonobj)
	{
		try 
		{
			effectPoints = jsonobj["effectPoints"].AsInt;
			return true;
		}
		catch(System.Exception e)
		{
			Utils.logError("get exception: " + e);
		}
		return false;
	}
} 
