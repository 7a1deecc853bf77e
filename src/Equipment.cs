using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Engine;
using Engine.Utility;
using System;

#pragma warning disable 0219, 0414

/// <summary>
/// Furniture piece in the shop. Prototype fields come from the per-type basic data; instance fields
/// round-trip through toJSON/parseJSON.
/// </summary>
public class Equipment : MyJsonObject {

	public enum Type {
		Unknown = 0,
		WeaponRack,
		ArmorRack,
		PotionRack,
		CheckoutCounter,
		Decomposer,
		Repairer,
		Enchanter,
		TrainingStation,
		Upgrader,
		Bookcase,
		Transformer,
		Duplicator,
		DiyStation,
	};

    public enum TargetType
    {
        All = 0,
        Vip = 1,
        Normal = 2,
    }

	/// Level gap of the required level.
    public const int LEVEL_GAP = 20;
	/// <summary>
	/// Must equal the number of Type members after Unknown, because getAllAvailableEquipments casts
	/// 1..TOTAL_TYPE to Type.
	/// </summary>
	public const int TOTAL_TYPE = 13;
	/// <summary>
	/// Used as the level count for racks and the checkout counter in getAllAvailableEquipments, not
	/// as a count of types.
	/// </summary>
	public const int TOTAL_RACK_TYPE = 3;


	/// Selling factor per level. Ex: if level 1, we can get 
	/// 100% of price from buying product. If level 2, 110%, if level 3, 120%
    public const float CHECKOUT_COUNTER_SELLING_FACTOR_PER_LEVEL = 0.1f;

    /// How often we will generate 1 material (in second). 4 hours now.
    public const int GENERATE_MATERIAL_INTERVAL = 3600 * 4;

    /// Max generate count for equipment which can generate material.
    public const int MAX_GENERATE_MATERIAL_COUNT = 3;

    /// The success chance of training station: The morale of monster will add 1
    /// if success.
    public const int TRAINING_SUCCESS_CHANCE = 50;

    /// The time spent in training is based on the exp of monster.
    /// The interval to get new exp of monster will multiply with this factor.
    /// We will calc the time spent in training by the following steps:
    /// - Calc the exp need to level up to get the base time.
    ///   Ex: have 100 exp, need 100 to level up. Must spend 100 sec for training
    /// - We generate a random factor between MIN_PRECENT and MAX_PRECENT.
    /// - Multiply this factor with the base time.
    ///   Ex: base time * MIN_PRECENT
    public const float TRAINING_EXP_MIN_PRECENT = 0.03f;
    public const float TRAINING_EXP_MAX_PRECENT = 0.10f;


	public string guid;
	public Equipment.Type type;


	public int level = 1;


	public int income = 0;
	public int visitCount = 0;
	/// Filename of this equipment.
	public string filename;
	/// Max level of this equipment.
	public int maxLevel;
	/// The price factor. The price will multiply with this factor by each level increased.
	public int priceFactor = 10;
	/// The base price.
	public int priceBase;
    public int occupyRow;
    public int occupyCol;
    public Equipment.TargetType targetType;
    /// The required level of player for this equipment to be visible in shop.
    public int reqLevel = 99;

	/// position
	public float x;
    public float y;

    /// Tell if this equipment is stashed or not.
    public bool bStashed = false;

    /// The chosen material type for generating.
    public ItemMaterial.Type chosenMaterialType = ItemMaterial.Type.Unknown;

    /// The last time that we generate a material.
    public DateTime lastGenerateMaterialTime = Utils.getNowDate();
	
	public Equipment() {
	}

	/// <summary>
	/// init runs before generateGUID, so prototype data is loaded before the guid is assigned.
	/// </summary>
	public static Equipment getInstance(Equipment.Type aType, int aLevel = 1) {
		Equipment e = new Equipment();
		e.type = aType;
        e.level = aLevel;
		e._init();
		return e;
	}


	public override string ToString () {
		return "[Equipment: " + guid + "][" + type + "] filename: " + filename
			+ ", level: " + level
            + ", visitCount: " + visitCount
			+ ", income: " + income
            + ", bStashed: " + bStashed
			+ ", (x, y) = (" + x + ", " + y + ")"
		;
	}

	/// Generate a random guid. This should only be called when we create a new
	/// instance of this class.
	public string generateGUID() {
		// An existing guid is kept, so calling this again never changes the identity.
		if (this.guid == null) {
			this.guid = System.Guid.NewGuid().ToString("N");
		}

		return guid;
	}

	/// Init anything it need. This will be called when we get a new instance.
	protected virtual void _init() {
		init();
		generateGUID();
	}

	/// Load the prototype data of this type of equipment.
	public virtual void init() {
		JsonData d = Singleton<GameManager>.Instance.getEquipmentBasicData(type);
		loadPrototypeData (d);
	}

    /// Call this to reset. This should be called when the new day arrives.
    public virtual void reset()
    {
        chosenMaterialType = ItemMaterial.Type.Unknown;
        lastGenerateMaterialTime = Utils.getNowDate();
    }

	/// Create a copy of this instance.
	/// Some value will not be copied. Ex: guid.
	public virtual Equipment copy() {
		// Goes through getInstance, so the copy gets a fresh guid and reloaded prototype data.
		// Income, visitCount, stash state and material timing start at their defaults.
		Equipment another = getInstance (type, level);

		another.x = this.x;
		another.y = this.y;

		return another;
	}


	/// Tell if this equipment is a rack or not.
	public bool isRack() {
		return type == Equipment.Type.WeaponRack || type == Equipment.Type.ArmorRack
			|| type == Equipment.Type.PotionRack
		;
	}

	/// Get the suitable sprite name for this equipment. <br>
	/// Ex: bookcase_1, decomposer_2, weapon_rack_1.
	public string getSpriteName() {
		string spriteName = filename + "_" + level;
        // Transformer sprites carry an extra suffix, e.g. transformer_2_static.
        if (type == Equipment.Type.Transformer)
        {
            spriteName += "_static";
        }
        
		return spriteName;
	}

	/// Get the prefab name of this equipment.
	public string getPrefabName() {
		return filename;
	}

	/// Get the sprite from atlas sheet.
	public Sprite getSprite() {
		string spriteName = this.getSpriteName ();
		return Utils.getSpriteFromSheet (spriteName, "store_atlas");
	}

	/// Get the name of this equipment.
	public string getName() {
		return Equipment.getNameByTypeAndLevel (type, level);
	}

	/// Get the name by the type of level. Ex: for checkout counter of level 1,
	/// get the name of the level 1 checkout counter.
    public static string getNameByTypeAndLevel(Equipment.Type aType, int aLevel)
    {
		string str = null;
		string materialName = string.Empty;
		// Types not listed here, such as Unknown, return null.
		switch (aType) {
		case Equipment.Type.WeaponRack:
			materialName = Utils.getString("S_WEAPON");
			str = Utils.getString("S_EQ_RACK_NAME_LEVEL_" + aLevel, materialName);
			break;
		case Equipment.Type.ArmorRack:
			materialName = Utils.getString("S_ARMOR");
			str = Utils.getString("S_EQ_RACK_NAME_LEVEL_" + aLevel, materialName);
			break;
		case Equipment.Type.PotionRack:
			materialName = Utils.getString("S_POTION");
			str = Utils.getString("S_EQ_RACK_NAME_LEVEL_" + aLevel, materialName);
			break;
		case Equipment.Type.CheckoutCounter:
            str = Utils.getString("S_EQ_CHECKOUT_COUNTER_NAME_LEVEL_" + aLevel);
			break;
		case Equipment.Type.Decomposer:
		case Equipment.Type.Repairer:
		case Equipment.Type.Enchanter:
		case Equipment.Type.Upgrader:
		case Equipment.Type.Bookcase:
		case Equipment.Type.Transformer:
		case Equipment.Type.Duplicator:
            // The key is built from the enum name, e.g. Decomposer gives S_EQ_DECOMPOSER_NAME, so
            // renaming a member changes the string key.
            str = "S_EQ_" + aType.ToString().ToUpper() + "_NAME";
			str = Utils.getString(str);
			break;
        case Equipment.Type.TrainingStation:
            str = Utils.getString("S_EQ_TRANING_STATION_NAME");
            break;
        case Equipment.Type.DiyStation:
            str = Utils.getString("S_EQ_DIY_STATION_NAME");
            break;
		}
		return str;
	}

    /// Get the description of this equipment by its type.
    public virtual string getDesc()
    {
        string desc = null;

        switch (type)
        {
            // Racks have no description and return null.
            case Type.WeaponRack:
            case Type.ArmorRack:
            case Type.PotionRack:
                break;
            case Type.CheckoutCounter:
                {
                    float factor = getCheckoutCounterSellingFactor();
                    desc = Utils.getString("S_EQ_CHECKOUT_COUNTER_DESC", (factor * 100).ToString ("F0"));
                }
                break;
            case Type.Decomposer:
            case Type.Repairer:
            case Type.Enchanter:
            case Type.Upgrader:
            case Type.Transformer:
            case Type.Duplicator:
                {
                    string key = "S_EQ_" + this.type.ToString().ToUpper() + "_DESC";
                    desc = Utils.getString(key);
                }
                break;
            case Type.TrainingStation:
                {
                    int noviceMaxDayOfWork = 3;
                    int maxDayOfWork = 10;
                    desc = Utils.getString("S_EQ_TRANING_STATION_DESC"
                        , TRAINING_SUCCESS_CHANCE
                        , noviceMaxDayOfWork
                        , maxDayOfWork
                    );
                }
                break;
            case Type.Bookcase:
                desc = Utils.getString("S_EQ_BOOKCASE_DESC", TRAINING_SUCCESS_CHANCE);
                break;
            case Type.DiyStation:
                desc = Utils.getString("S_EQ_DIY_STATION_DESC");
                break;
        }

        return desc;
    }

    /// Get the factor to calc real selling price for checkout counter.
    public float getCheckoutCounterSellingFactor()
    {
        float factor = 0;
        if (this.type == Equipment.Type.CheckoutCounter)
        {
            // Level 1 gives 1.0 and level 3 gives 1.2. Every other type gets 0.
            factor = 1 + (level - 1) * CHECKOUT_COUNTER_SELLING_FACTOR_PER_LEVEL;
        }

        return factor;
    }


	/// Get the buying price of this equipment. The price will differ by the current
	/// level of item.
	public virtual int getPrice() {
		// Price grows exponentially. Ex: priceBase 100, priceFactor 10, level 3 gives 100 * 10^2 =
		// 10000.
		float calc = Mathf.Pow (this.priceFactor, this.level - 1);
		return Mathf.RoundToInt(this.priceBase * calc);
	}

    /// Get the price of selling this equipment, which is getPrice() / 4.
    public int getSellingPrice()
    {
        int price = getPrice();
        // Integer division truncates. Ex: a price of 10 sells for 2.
        return price / 4;
    }

    /// Get the number of row column occupied by this equipment.
    public Vector2 getOccupiedRowCol()
    {
        // x holds the column count and y the row count.
        return new Vector2(occupyCol, occupyRow);
    }

    /// Get the total tiles we will occupy.
    public int getOccupiedCount()
    {
        Vector2 v = getOccupiedRowCol();
        return (int)(v.x * v.y);
    }

    /// Reset the elapsed time of generating a material.
	/// Pass seconds to move the last generating time forward by that amount,
	/// which makes the elapsed time shorter.<br>
    /// If -1 is passed, we will reset the whole time.
    public void resetGenerateMaterialTime(int seconds = -1)
    {
        // Moving the time forward by whole intervals keeps any leftover elapsed time for the next
        // material.
        if(seconds >= 0)
        {
			TimeSpan s = TimeSpan.FromSeconds(seconds);
			lastGenerateMaterialTime = lastGenerateMaterialTime.Add(s);
        }
        else
        {
			lastGenerateMaterialTime = Utils.getNowDate();
        }
    }

    /// Tell how much time has elapsed since last time 
    /// that we generate a material.
    public int getElapsedSecondsFromLastGenerateMaterialTime()
    {
        return Utils.getElapsedSeconds(lastGenerateMaterialTime);
    }

    /// Tell how many material we can generate now.
    public int getGeneratedMaterialCount()
    {
        // This call changes lastGenerateMaterialTime, so calling it twice in a row returns 0 the
        // second time.
        int rs = 0;
        int elapsedSeconds = getElapsedSecondsFromLastGenerateMaterialTime();
        // Ex: 9 hours elapsed with a 4-hour interval gives 2. The time moves forward 8 hours and 1
        // hour carries over.
        rs = elapsedSeconds / GENERATE_MATERIAL_INTERVAL;
        // Past the cap, the extra time is dropped and the timer restarts from now. Exactly 3 goes
        // to the else branch and keeps its remainder.
        if (rs > MAX_GENERATE_MATERIAL_COUNT)
        {
            rs = MAX_GENERATE_MATERIAL_COUNT;
            resetGenerateMaterialTime(-1);
        }
        else
        {
            int shouldResetSecs = rs * GENERATE_MATERIAL_INTERVAL;
            resetGenerateMaterialTime(shouldResetSecs);
        }
        return rs;
    }

    /// Get the required level for this equipment.
    public int getRequiredLevel()
    {
        int levelGap = LEVEL_GAP;
        // Ex: reqLevel 5 at level 3 gives 5 + 2 * 20 = 45.
        return reqLevel + (this.level - 1) * levelGap;
    }


	/// Get all equipments which is availabled.
	public static List<Equipment> getAllAvailableEquipments() {
        List<Equipment> rs = new List<Equipment>();
		for (int i = 0; i < Equipment.TOTAL_TYPE; ++i) {
			// Offset by 1 to skip Unknown = 0.
			Equipment.Type type = (Equipment.Type)(1 + i);
            int levelCount = 1;
            if (type == Type.WeaponRack
				|| type == Type.ArmorRack
				|| type == Type.PotionRack
				|| type == Type.CheckoutCounter
			)
            {
                levelCount = Equipment.TOTAL_RACK_TYPE;
            }

            for (int j = 0; j < levelCount; ++j)
            {
                int level = j + 1;
                Equipment e = Equipment.getInstance(type, level);
                rs.Add(e);
            }
		}
		return rs;
	}

    /// Get the count of totally unviewed type of equipment(and for this level).
    public static int getUnviewedTypeCount()
    {
        int count = 0;
        List<Equipment> allEqList = Equipment.getAllAvailableEquipments();
        foreach (Equipment eq in allEqList)
        {
            int playerLv = GameData.instance.playerData.level;
            int eqReqLevel = eq.getRequiredLevel();
            if (playerLv >= eqReqLevel)
            {
                if (!GameData.instance.isEquipmentTypeViewed(eq.type, eq.level))
                {
                    count++;
                }
            }
        }
        return count;
    }

    /// Tell if this equipment is able to be waited, or customer must be waited
    /// outside of the shop until the equipment is done.
    public bool isAbleToBeWaited()
    {
        return isAbleToBeWaited(this.type);
    }

    /// Tell if the given type is able to be waited, or customer must be waited
    /// outside of the shop until the equipment is done.
    public static bool isAbleToBeWaited(Equipment.Type aType)
    {
        return (aType == Equipment.Type.CheckoutCounter
            || aType == Equipment.Type.Enchanter
            || aType == Equipment.Type.Repairer
            || aType == Equipment.Type.Upgrader
        );
    }

    /// Tell if this equipment can be occupied by monster. If this returns false, 
    /// it's an equipment which monster will just walk over it.
    public bool isAbleToBeOccupied()
    {
        return isAbleToBeOccupied(this.type);
    }

    /// Tell if the type of equipment can be occupied by monster. 
    /// See isAbleToBeOccupied() for more info.
    public static bool isAbleToBeOccupied(Equipment.Type aType)
    {
        return (aType == Type.Enchanter
            || aType == Type.Repairer
            || aType == Type.Upgrader
            || aType == Type.TrainingStation
            || aType == Type.Bookcase
            || aType == Type.DiyStation
        );
    }

    /// Tell if this equipment can be occupied by monster and has its own working
    /// logic which should deal by outer world. For example, triger different action
    /// when occupied in different type of time.
    public bool isAbleToBeOperated()
    {
        return isAbleToBeOperated(this.type);
    }

    /// Tell if the type of equipment can be occupied by monster and has its own working
    /// logic which should deal by outer world. 
    /// See isAbleToBeOperated() for more info.
    public static bool isAbleToBeOperated(Equipment.Type aType)
    {
        return (aType == Equipment.Type.TrainingStation
            || aType == Equipment.Type.Bookcase
            || aType == Equipment.Type.DiyStation
        );
    }

    /// Tell if this equipment can be visited by monster.
    public bool isAbleToBeVisited()
    {
        return isAbleToBeVisited(this.type);
    }

    /// Tell if the given type can be visited by monster.
    public static bool isAbleToBeVisited(Equipment.Type aType)
    {
        return (aType == Equipment.Type.WeaponRack
            || aType == Equipment.Type.ArmorRack
            || aType == Equipment.Type.PotionRack
            || aType == Equipment.Type.CheckoutCounter
			|| aType == Equipment.Type.Repairer
			|| aType == Equipment.Type.Enchanter
			|| aType == Equipment.Type.TrainingStation
			|| aType == Equipment.Type.Upgrader
            || aType == Equipment.Type.Bookcase
            || aType == Equipment.Type.DiyStation
        );
    }

    /// Get the max level by the type of this equipment.
    public static int getMaxLevelByType(Type type)
    {
        JsonData data = Singleton<GameManager>.Instance.getEquipmentBasicData(type);

        if (data != null)
        {
            // Throws if the data has no max_level key. Only null data returns 0.
            return data["max_level"].AsInt;
        }

        return 0;
    }


    /// Load the prototype data from given json object.
    public bool loadPrototypeData(JsonData jsonobj)
    {
		// A missing key is logged and false is returned. Fields assigned before the failing key
		// keep their new values.
		try {
            this.filename = jsonobj ["filename"].AsString;
            this.maxLevel = jsonobj ["max_level"].AsInt;
            this.priceBase = jsonobj ["price_base"].AsInt;
            this.priceFactor = jsonobj ["price_factor"].AsInt;
            this.occupyRow = jsonobj["occupy_row"].AsInt;
            this.occupyCol = jsonobj["occupy_col"].AsInt;
            this.reqLevel = jsonobj ["req_level"].AsInt;
			
			return true;
		} catch (System.Exception e) {
			Utils.logError ("get exception: " + e);
		}
		return false;
	}	

    /// Convert this instance to a JsonData instance.
    public override JsonData toJSON()
    {
        JsonData rs = new JsonData();

        rs["guid"] = new JsonData(guid);
        rs["type"] = new JsonData((int)type);
        rs["level"] = new JsonData(level);
        rs["income"] = new JsonData(income);
        rs["visitCount"] = new JsonData(visitCount);
        rs["x"] = new JsonData(x);
        rs["y"] = new JsonData(y);
        rs["bStashed"] = new JsonData(bStashed);
        rs["chosenMaterialType"] = new JsonData((int)chosenMaterialType);
        // Must produce the "yyyy-MM-dd HH:mm:ss" format that parseJSON expects.
        rs["lastGenerateMaterialTime"] = new JsonData(Utils.getTimestamp(lastGenerateMaterialTime));
        rs["targetType"] = new JsonData((int)targetType);

        return rs;
    }

    /// Parse the given json data and replace our data.
    public override bool parseJSON(JsonData data)
    {
        try
        {
            // Any missing key throws, is logged, and returns false, leaving the fields read so far
            // already replaced.
            IDictionary<string, JsonData> dict = data.AsObject;
            guid = dict["guid"].AsString;
            type = (Equipment.Type)dict["type"].AsInt;
            level = dict["level"].AsInt;
            income = dict["income"].AsInt;
            visitCount = dict["visitCount"].AsInt;
            x = dict["x"].AsFloat;
            y = dict["y"].AsFloat;
            bStashed = dict["bStashed"].AsBool;
            chosenMaterialType = (ItemMaterial.Type)dict["chosenMaterialType"].AsInt;
            lastGenerateMaterialTime
                = Utils.parseTimestamp(
                    dict["lastGenerateMaterialTime"].ToString()
                    , "yyyy-MM-dd HH:mm:ss"
                );
            targetType = (Equipment.TargetType)dict["targetType"].AsInt;

            return true;
        }
        catch (System.Exception e)
        {
			Utils.logError ("get exception: " + e);
        }

        return false;
    }

}
