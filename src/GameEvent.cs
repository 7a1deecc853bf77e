/*
 * Generates a random timed order event in which the player must supply a number of items of a
 * given kind, type, level and quality, or a number of one material, for a computed reward.
 * getInstance builds the object, and init picks the order type, rolls the target and reward from a
 * temporary item or material, picks a monster type and sets the end time. The target, message and
 * description methods read only the stored target fields, so they behave the same for a freshly
 * rolled event and for one restored by parseJSON. toJSON and parseJSON write and read the same set
 * of keys.
 */
using UnityEngine;
using LitJson;
using Engine;
using Engine.Utility;

#pragma warning disable 0219, 0414

public class GameEvent : MyJsonObject
{

    public enum Type
    {
        Unknown = 0,
        OrderItems,
        OrderMaterials,
    }

    /// <summary>
    /// Must equal the number of non-Unknown values in Type, since getRandomType adds 1 to a roll
    /// bounded by it to land on OrderItems or OrderMaterials.
    /// </summary>
    public const int TOTAL_TYPE = 2;
    public const int REWARD_GEM = 1;

    /// <summary>
    /// Multiplies the per-unit price of the target when forming the reward, so an event pays more
    /// than the plain unit value.
    /// </summary>
    private const float REWARD_FACTOR = 1.5f;
    /// <summary>
    /// Event lifetime in seconds, added to the current time by init; 43200 seconds is twelve hours.
    /// </summary>
    private const int DURATION = 43200;


    public GameEvent.Type type;
    /// <summary>
    /// Chosen at random in init and serialized; no other method here reads it.
    /// </summary>
    public Monster.Type characterType;
	public System.DateTime endTime = Utils.getNowDate();
	public int reward;

	public int targetNumber;

    /// <summary>
    /// Target fields for OrderItems: kind, the kind-specific type stored as an int, level and
    /// quality. They stay at zero or Unknown for material orders, and the target getters treat any
    /// zero among kind, type and level as no target.
    /// </summary>
    public Item.Kind targetItemKind;
    public int targetItemType;
    public int targetItemLv;
    public Item.Quality targetQuality;

    /// <summary>
    /// Only set for OrderMaterials; stays Unknown otherwise, which the getters check before looking
    /// up a sprite or name.
    /// </summary>
    public ItemMaterial.Type targetMaterialType;

	public GameEvent()
	{
	}

	public override string ToString()
	{
		return "[GameEvent: " + type + "], endTime: " + Utils.getTimestamp(endTime) + ", reward: " + reward
			+ ", targetNumber: " + targetNumber
		;
	}

	// ----------------------------------------

    public static GameEvent.Type getRandomType()
    {
        // The +1 skips Unknown (0) so the roll lands on a real type.
        return (GameEvent.Type)((int)Utils.randomInt(GameEvent.TOTAL_TYPE) + 1);
    }

    public static GameEvent getInstance()
    {
        GameEvent ge = new GameEvent();
        ge.init();
        return ge;
    }

	private void init()
	{
        // The type is chosen first because the switch below fills different fields for each type.
        type = GameEvent.getRandomType();

        Item targetItem = null;

        switch (this.type)
        {
            case GameEvent.Type.OrderItems:
                int qualityIndex = (int)Utils.randomInt(4);
                // Same +1 shift as getRandomType, so Quality 0 is never picked.
                this.targetQuality = (Item.Quality)(1 + qualityIndex);


                // adjust the target number by the quality.
                // the better the quality, the less the target number.
                // Ex: we want 5-10 normal quality. 
                // we want 3-6 magic quality. 
                // we want 2-4 rare quality. 
                // we want 1-2 epic quality.
                // and then adjust the reward by the quality.
                float rewardAdjuster = 1;
                // Each quality sets a count range and a per-item price multiplier; the multiplier
                // rises faster than the count falls, so Epic pays x8 per item against x1 for
                // Normal.
                switch (targetQuality)
                {
                    case Item.Quality.Normal:
                        this.targetNumber = Utils.randomIntWithin(5, 10);
                        rewardAdjuster = 1;
                        break;
                    case Item.Quality.Magic:
                        this.targetNumber = Utils.randomIntWithin(3, 6);
                        rewardAdjuster = 1.5f;
                        break;
                    case Item.Quality.Rare:
                        this.targetNumber = Utils.randomIntWithin(2, 4);
                        rewardAdjuster = 3;
                        break;
                    case Item.Quality.Epic:
                        this.targetNumber = Utils.randomIntWithin(1, 2);
                        rewardAdjuster = 8;
                        break;
                }

                // generate a random item.
                targetItem = this.getRandomItem();
                // If no item was made, the target fields and reward stay at their defaults (reward
                // 0), and the target getters later return null.
                if (targetItem != null)
                {
                    targetItemKind = targetItem.kind;
                    targetItemLv = targetItem.level;
                    targetItemType = Item.getType(targetItem);

                    // Worked example: with a level factor of 1 and basePrice 100, a Rare target
                    // gives prizeFactor 1.5, pricePerItem round(100 × 1.5 × 3) = 450, and with
                    // targetNumber 2 a reward of 900. pricePerItem is rounded before it is
                    // multiplied by the count.
                    float prizeFactor = targetItem.getPriceLevelFactor() * GameEvent.REWARD_FACTOR;
                    float pricePerItem = Mathf.RoundToInt (targetItem.basePrice * prizeFactor * rewardAdjuster);
                    reward = Mathf.RoundToInt (pricePerItem * targetNumber);
                    MyJsonObject.log("########### targetItem kind: " + targetItem.kind 
                        + ", basePrice: " + targetItem.basePrice
                        + ", factor: " + prizeFactor
                        + ", priceFactor: " + rewardAdjuster
                        + ", pricePerItem: " + pricePerItem
                        + ", targetNumber: " + targetNumber
                        + ", reward: " + reward
                    );
                }
                break;
            case GameEvent.Type.OrderMaterials:
                // Material orders ask for far more units than item orders and have no quality
                // step.
                this.targetNumber = Utils.randomIntWithin(20, 80);
                ItemMaterial material = this.getRandomMaterial();
                if (material != null)
                {
                    this.targetMaterialType = material.type;
                    // Example: an evalPrice of 10 gives 15 per unit, so 40 units give a reward of
                    // 600.
                    float pricePerItem = material.evalPrice() * GameEvent.REWARD_FACTOR;
                    reward = Mathf.RoundToInt (pricePerItem * targetNumber);
                    MyJsonObject.log("########### pricePerMat: " + pricePerItem 
                        + ", targetNumber: " + targetNumber
                        + ", reward: " + reward
                    );
                    // The material instance was only needed to read its type and price, so its
                    // game object is destroyed here instead of being kept.
                    Object.Destroy(material.gameObject);
                }
                break;
        }

        characterType = Monster.getRandomMonsterType();

        // endTime is always set from the current time, so calling init again restarts the twelve
        // hours.
        System.DateTime nowDate = Utils.getNowDate();
        System.TimeSpan span = System.TimeSpan.FromSeconds(GameEvent.DURATION);
        this.endTime = nowDate.Add(span);

	}

    /// <summary>
    /// Builds the key from the numeric type, so OrderItems gives "S_EVENT_1", and passes count,
    /// target name, quality text and level in that order; the string resource must use that
    /// argument order.
    /// </summary>
    public string getMessage()
    {
        string targetName = getTargetName();
        string quality = Item.getQualityString(targetQuality, targetItemKind);
        string key = "S_EVENT_" + (int)type;
        string rs = Utils.getString(key, targetNumber, targetName, quality, targetItemLv.ToString());
        return rs;
    }

    public string getDescription()
    {
        string targetName = getTargetName();
        string quality = Item.getQualityString(targetQuality, targetItemKind);
        // Same arguments as getMessage; only the key prefix differs.
        string key = "S_EVENT_DESC_" + (int)type;
        string rs = Utils.getString(key, targetNumber, targetName, quality, targetItemLv.ToString());
        return rs;
    }

    /// Get a random item. We will decide the type by weight first(weapon 1, armor 1, potion 1).
    /// And then randomly get a type.
    /// And then adjust the level by player level. Currently level / 10 + 1.
    /// Then we adjust by weight again. The higher level of this item, the more mush we will lower its level.
    /// Ex: if random want a level 3 item, we may let it to be level 2 by setting like 50%.
    private Item getRandomItem()
    {
        Item rs = null;

        // Picks one of three kinds, the +1 skipping Unknown; the branches below differ only in the
        // item class and the level divisor.
        Item.Kind kind = (Item.Kind)(Utils.randomInt(3) + 1);
        if (kind == Item.Kind.Weapon)
        {
            // Item level rises one step per ten player levels; player level 25 gives 25 / 10 + 1 =
            // 3, possibly lowered to 2 by the roll below.
            int level = GameData.instance.playerData.level / 10 + 1;

            // adjust level by weight.
            if (level > 1 && Utils.chance(50))
            {
                // The level > 1 guard keeps the result at 1 or more.
                level--;
            }

            // Unknown type and quality are passed so the item class chooses them; init then stores
            // the resulting kind, type and level.
            rs = Weapon.getInstance(Weapon.Type.Unknown, level, Item.Quality.Unknown, true);
        }
        else if (kind == Item.Kind.Armor)
        {
            int level = GameData.instance.playerData.level / 10 + 1;

            // adjust level by weight.
            if (level > 1 && Utils.chance(50))
            {
                level--;
            }
            rs = Armor.getInstance(Armor.Type.Unknown, level, Item.Quality.Unknown, true);
        }
        else if (kind == Item.Kind.Potion)
        {
            // Potions level at half the rate: player level 25 gives 25 / 20 + 1 = 2.
            int level = GameData.instance.playerData.level / 20 + 1;

            // adjust level by weight.
            if (level > 1 && Utils.chance(50))
            {
                level--;
            }
            rs = Potion.getInstance(Potion.Type.Unknown, level, Item.Quality.Unknown, true);
        }

        return rs;
    }

    /// Get a random material. We will decide the tye by weight first(frame 1, fancy cloth 1, steel 1).
    /// And then randomly get a type.
    /// And then adjust the level by player level. Currently level / 10 + 1.
    /// Then we adjust by weight again. The higher level of this material, the more mush we will lower its level.
    /// Ex: if random want a level 3 item, we may let it to be level 2 by setting like 50%.
    private ItemMaterial getRandomMaterial()
    {
        ItemMaterial.Type materialType = ItemMaterial.Type.Unknown;

        // Same level rule as for weapons and armor, applied before the group is rolled.
        int level = GameData.instance.playerData.level / 10 + 1;

        // adjust level by weight.
        if (level > 1 && Utils.chance(50))
        {
            level--;
        }

        int group = (int)Utils.randomInt(3);
        
        // frame
        if (group == 0)
        {
            // Material type values are grouped by hundreds with level 1 at the start of each
            // group; group 2 at level 2 gives 300 + 2 - 1 = 301.
            materialType = (ItemMaterial.Type)(100 + level - 1);
        }
        // fancy cloth.
        else if (group == 1)
        {
            materialType = (ItemMaterial.Type)(200 + level - 1);
        }
        // steel.
        else if (group == 2)
        {
            materialType = (ItemMaterial.Type)(300 + level - 1);
        }

        ItemMaterial rs = ItemMaterial.getInstance(materialType);
        // Deactivated at once because the caller only reads its type and price before destroying
        // it.
        rs.gameObject.SetActive(false);
        return rs;

    }

    /// Get the sprite of target resource.
    /// Ex: kind is ItemMaterial, materialType is Steel_3, return the sprite of steel 3.
    /// Ex: kind is Item, materialType is weapon, metutnr SwordMirror sprite of level 1.
    public Sprite getTargetSprite()
    {
        Sprite rs = null;

        if (type == Type.OrderItems)
        {
            // All three fields must be set; an event whose item roll failed returns null here.
            if (targetItemKind != Item.Kind.Unknown && targetItemType != 0 && targetItemLv != 0)
            {
                switch (targetItemKind)
                {
                    case Item.Kind.Weapon:
                        rs = Weapon.getSpriteByTypeAndLevel((Weapon.Type)targetItemType, targetItemLv);
                        break;
                    case Item.Kind.Armor:
                        rs = Armor.getSpriteByTypeAndLevel((Armor.Type)targetItemType, targetItemLv);
                        break;
                    case Item.Kind.Potion:
                        rs = Potion.getSpriteByTypeAndLevel((Potion.Type)targetItemType, targetItemLv);
                        break;
                }
            }
        }
        else if (type == Type.OrderMaterials)
        {
            if (targetMaterialType != ItemMaterial.Type.Unknown)
            {
                rs = ItemMaterial.getSpriteByType (targetMaterialType);
            }
        }
        
        return rs;
    }

    public string getTargetName()
    {
        string rs = null;
        if (type == Type.OrderItems)
        {
            if (targetItemKind != Item.Kind.Unknown && targetItemType != 0 && targetItemLv != 0)
            {
                switch (targetItemKind)
                {
                    case Item.Kind.Weapon:
                        rs = Weapon.getDefaultNameByType((Weapon.Type)targetItemType);
                        break;
                    case Item.Kind.Armor:
                        rs = Armor.getDefaultNameByType((Armor.Type)targetItemType);
                        break;
                    case Item.Kind.Potion:
                        rs = Potion.getDefaultNameByType((Potion.Type)targetItemType);
                        break;
                }
            }
        }
        else if (type == Type.OrderMaterials)
        {
            if (targetMaterialType != ItemMaterial.Type.Unknown)
            {
                rs = ItemMaterial.getNameByType(targetMaterialType);
            }
        }

        return rs;
    }

    public string getTargetQuality()
    {
        string rs = null;

        if (type == Type.OrderItems)
        {
            if (targetItemKind != Item.Kind.Unknown && targetItemType != 0 && targetItemLv != 0)
            {
                switch (targetItemKind)
                {
                    case Item.Kind.Weapon:
                        rs = Weapon.getDefaultNameByType((Weapon.Type)targetItemType);
                        break;
                    case Item.Kind.Armor:
                        rs = Armor.getDefaultNameByType((Armor.Type)targetItemType);
                        break;
                    case Item.Kind.Potion:
                        rs = Potion.getDefaultNameByType((Potion.Type)targetItemType);
                        break;
                }
            }
        }

        return rs;
    }

    // -----------------------------------

    public override JsonData toJSON()
    {
        JsonData rs = new JsonData();

        rs["type"] = new JsonData((int)type);
        rs["characterType"] = new JsonData((int)characterType);
        // Saved as a timestamp string; parseJSON reads it back with the format yyyy-MM-dd
        // HH:mm:ss, so the two must agree.
        rs["endTime"] = new JsonData(Utils.getTimestamp(endTime));
        rs["reward"] = new JsonData(reward);
        rs["targetNumber"] = new JsonData(targetNumber);
        rs["targetItemKind"] = new JsonData((int)targetItemKind);
        rs["targetItemType"] = new JsonData(targetItemType);
        rs["targetItemLv"] = new JsonData(targetItemLv);
        rs["targetQuality"] = new JsonData((int)targetQuality);
        rs["targetMaterialType"] = new JsonData((int)targetMaterialType);

        return rs;
    }

    public override bool parseJSON(JsonData obj)
    {
        try
        {
            // The enum casts do not check range, so an unknown integer becomes an unnamed enum
            // value rather than an error.
            type = (Type)obj["type"].AsInt;
            characterType = (Monster.Type)obj["characterType"].AsInt;
            endTime = Utils.parseTimestamp(obj["endTime"].ToString(), "yyyy-MM-dd HH:mm:ss");
            reward = obj["reward"].AsInt;
            targetNumber = obj["targetNumber"].AsInt;
            targetItemKind = (Item.Kind)obj["targetItemKind"].AsInt;
            targetItemType = obj["targetItemType"].AsInt;
            targetItemLv = obj["targetItemLv"].AsInt;
            targetQuality = (Item.Quality)obj["targetQuality"].AsInt;
            targetMaterialType = (ItemMaterial.Type)(obj["targetMaterialType"].AsInt);

            return true;
        }
        catch (System.Exception e)
        {
            // Any missing key or wrong value type lands here; fields assigned before the failure
            // keep their new values and the method returns false.
            Utils.logError ("get exception: " + e);
        }
        return false;
    }

}
