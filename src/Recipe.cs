/*
 * Holds a learnable recipe identified by an item kind, a kind-specific type number and a level,
 * and can round-trip it through JSON. Calling process hands the recipe to the shared GameData
 * instance, which learns the matching weapon, armor or potion prototype and then rechecks
 * prototype achievements.
 */
using UnityEngine;
using LitJson;

public class Recipe : MyJsonObject {

    // Fields
    public Item.Kind itemKind;
    public int itemType;
    public int itemLevel;


    // Constructor
    public Recipe() {}


    public static Recipe getInstance(Item.Kind kind, int aItemType, int aItemLevel) {
        Recipe instance = new Recipe();
        instance.itemKind = kind;
        instance.itemType = aItemType;
        instance.itemLevel = aItemLevel;
        return instance;
    }

    // process a received recipe
    public void process() {
        // The integer itemType is cast to the enum of whichever kind matches, so the same number
        // names a different type for each kind; a kind other than these three learns nothing but
        // still reaches the achievement check below.
        if (this.itemKind == Item.Kind.Weapon) {
            GameData.instance.learnWeaponPrototype((Weapon.Type)this.itemType, this.itemLevel);
            Utils.log("has learn a weapon prototype: " + (Weapon.Type)this.itemType + ", level: " + this.itemLevel);
        }
        else if (this.itemKind == Item.Kind.Armor) {
            GameData.instance.learnArmorPrototype((Armor.Type)this.itemType, this.itemLevel);
            Utils.log("has learn a armor prototype: " + (Armor.Type)this.itemType + ", level: " + this.itemLevel);
        }
        else if (this.itemKind == Item.Kind.Potion) {
            GameData.instance.learnPotionPrototype((Potion.Type)this.itemType, this.itemLevel);
            Utils.log("has learn a potion prototype: " + (Potion.Type)this.itemType + ", level: " + this.itemLevel);
        }

        GameData.instance.checkPrototypeAchievements();
    }


    // convert to json data
    public override JsonData toJSON() {
        JsonData jsonData = new JsonData();
        jsonData["itemKind"] = new JsonData((int)this.itemKind);
        jsonData["itemType"] = new JsonData(this.itemType);
        jsonData["itemLevel"] = new JsonData(this.itemLevel);
        return jsonData;
    }


    // load data from json object
    public override bool parseJSON(JsonData obj) {
        try {
            // Fields are assigned one at a time, so if a later key is missing the exception is
            // logged, false is returned and the earlier fields keep their new values.
            this.itemKind = (Item.Kind)(obj["itemKind"].AsInt);
            this.itemType = obj["itemType"].AsInt;
            this.itemLevel = obj["itemLevel"].AsInt;
            return true;
        }
        catch (System.Exception e) {
            Utils.logError("get exception: " + e);
        }
        return false;
    }
} // class
