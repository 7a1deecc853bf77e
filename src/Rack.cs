using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class Rack : Equipment {
    // constants
    public const int DEFAULT_CAPACITY = 4;          // max items on rack
    public const int DEFAULT_DISPLAY_NUMBER = 4;    // max items shown on screen for checkout


    // Fields
    public int capacity;
    public int displayNumber;
    private List<Item> items = new List<Item>();
    public Item.Kind acceptableItemKind;            // item kind


    // Constructor
    public Rack() {}


    // get instance
    public static Rack getInstance(Equipment.Type aType, int aLevel = 1) {
        Rack instance = new Rack();
        instance.type = aType;
        instance.level = aLevel;
        instance._init();
        return instance;
    }


    public override string ToString() {
        return "[Rack: " + this.type + "] filename: " + this.filename
            + ", level: " + this.level + ", bStashed: " + this.bStashed
            + ", (x, y) = " + "(" + this.x + ", " + this.y + ")"
            + ", capacity: " + this.capacity + ", displayNumber: " + this.displayNumber
            + ", acceptableItemKind: " + this.acceptableItemKind;
    }


    // init
    protected override void _init() {
        base._init();
        // The public init runs after base._init, so capacity and accepted kind depend on type and
        // level already being set.
        this.init();
    }

    // init
    public override void init() {
        base.init();
        this.initCapacity();
        this.initDisplayNumber();
        this.initAcceptableItemType();
        // init items
        foreach (Item item in this.items) {
            // Items loaded from JSON get their rack back reference here, since parsing does not
            // set it.
            item.rack = this;
            item.init();
        }
    }


    // reset
    public override void reset() {
        base.reset();
        this.items.Clear();
    }


    // make all items appeared
    public void makeAllItemsAppeared() {
        foreach (Item item in this.items) {
            item.bDisappear = false;
        }
    }


    // private: init capacity
    private void initCapacity() {
        this.capacity = DEFAULT_CAPACITY;

        // potion rack's capacity is two times then weapon/armor rack
        if (this.type == Type.PotionRack) {
            // Potion racks start at 8 before the level factor, so a level-2 potion rack holds 16
            // and a level-2 weapon rack holds 8.
            this.capacity *= 2;
        }

        // consider level
        this.capacity *= this.level;
    }


    // private: init display number
    private void initDisplayNumber() {
        this.displayNumber = DEFAULT_DISPLAY_NUMBER;

        if (this.type == Type.ArmorRack) {
            // level 2 armor rack is 2x big
            if (this.level >= 2) {
                // Only armor racks widen with level; weapon racks stay at 4 shown items at any
                // level.
                this.displayNumber *= 2;
            }
        } else if (this.type == Type.PotionRack) {
            // Potion racks always show 8, matching their doubled base capacity.
            this.displayNumber *= 2;
        }
    }
    // private: init accept item type
    private void initAcceptableItemType() {
        // Any other equipment type leaves acceptableItemKind at its default value, so addItem only
        // accepts items of that kind.
        switch (this.type) {
            case Type.WeaponRack:
                this.acceptableItemKind = Item.Kind.Weapon;
                break;
            case Type.ArmorRack:
                this.acceptableItemKind = Item.Kind.Armor;
                break;
            case Type.PotionRack:
                this.acceptableItemKind = Item.Kind.Potion;
                break;
        }
    }


    // create a copy
    public override Equipment copy() {
        // getInstance already derives capacity and display number from type and level; the
        // explicit copies below keep any values changed since.
        Rack copy = Rack.getInstance(this.type, this.level);

        // fields
        copy.x = this.x;
        copy.y = this.y;

        // Items are not carried over; the copy starts empty with the same capacity and accepted
        // kind.
        copy.items = new List<Item>();

        copy.capacity = this.capacity;
        copy.displayNumber = this.displayNumber;
        copy.acceptableItemKind = this.acceptableItemKind;

        return copy;
    }


    // get the description
    public override string getDesc() {
        // Stays null for any type other than the three rack types.
        string desc = null;
        string itemKindString = string.Empty;
        switch (this.type) {
            case Type.WeaponRack:
                itemKindString = Utils.getString("S_WEAPON");
                desc = Utils.getString("S_EQ_RACK_DESC", this.capacity, itemKindString);
                break;
            case Type.ArmorRack:
                itemKindString = Utils.getString("S_ARMOR");
                desc = Utils.getString("S_EQ_RACK_DESC", this.capacity, itemKindString);
                break;
            case Type.PotionRack:
                itemKindString = Utils.getString("S_POTION");
                desc = Utils.getString("S_EQ_RACK_DESC", this.capacity, itemKindString);
                break;

        }
        return desc;
    }


    // get potion rack's glass sprite, the one showing in _shopui and _rackui
    public static Sprite getPotionRackGlassSprite() {
        string spriteName = "store_potion_rack_glass";
        return Utils.getSpriteFromSheet(spriteName, "store_atlas");
    }


    // Logic

    // return if rack's space is enough to contain another item
    public bool isCapacityEnough() {
        // True while at least one slot is free, e.g. 3 items on a capacity-4 rack.
        return this.capacity > this.items.Count;
    }
    // check if contain item
    public bool isContainItem(Item item) {
        return this.items.Contains(item);
    }


    // get all items
    public List<Item> getItems() {
        // Returns the live list, so callers that modify it bypass the capacity and kind checks in
        // addItem.
        return this.items;
    }
    // get all appeared items
    public List<Item> getAppearedItems() {
        List<Item> allAppearedItems = new List<Item>();
        foreach (Item item in this.items) {
            if (!item.bDisappear) {
                allAppearedItems.Add(item);
            }
        }
        return allAppearedItems;
    }


    // put a item
    public bool addItem(Item item) {
        // A null item also falls through to the "capacity exceeds" log, even when the rack has
        // room.
        if (item != null && this.items.Count < this.capacity) {
            // Adding an item already on the rack returns false silently, without a log line.
            if (!this.items.Contains(item)) {
                // check if the item's kind is acceptable
                if (this.acceptableItemKind == item.kind) {
                    this.items.Add(item);
                    // The back reference is set only on success, so a rejected item keeps its
                    // previous rack.
                    item.rack = this;
                    return true;
                }
                else {
                    MyJsonObject.logWarning("wrong item kind: " + item.kind + ", rack acceptable kind: " + this.acceptableItemKind);
                }
            }
        }
        else {
            MyJsonObject.log("capacity exceeds: " + this.capacity);
        }
        return false;
    }
    // remove a item
    public bool removeItem(Item item) {
        if (item != null) {
            return this.items.Remove(item);
        }
        return false;
    }
    // remove all items
    public void clearItems() {
        this.items.Clear();
    }



    // JSON

    // convert to json data
    public override JsonData toJSON() {
        JsonData jsonData = base.toJSON();
        // Level is written separately from the base data so parseJSON can restore it.
        jsonData["items"] = MyJsonObject.List2JsonArray<Item>(this.items);
        jsonData["level"] = new JsonData(this.level);
        return jsonData;
    }


    // load data from json object
    public override bool parseJSON(JsonData obj) {
        try {
            // super class field
            base.parseJSON(obj);


            // this class fields
            this.level = obj["level"].AsInt;

            // Items are parsed as the concrete subclass for this rack's type, so the type must
            // already be set by the base parse. Other types leave the item list unchanged.
            switch (this.type) {
                case Type.WeaponRack:
                    List<Weapon> weapons = MyJsonObject.JsonArray2List<Weapon>(obj["items"]);
                    // convert from <Weapon> to <Item>
                    this.items = weapons.ConvertAll<Item>(T => T);
                    break;
                case Type.ArmorRack:
                    List<Armor> armors = MyJsonObject.JsonArray2List<Armor>(obj["items"]);
                    // convert from <Armor> to <Item>
                    this.items = armors.ConvertAll<Item>(T => T);
                    break;
                case Type.PotionRack:
                    List<Potion> potions = MyJsonObject.JsonArray2List<Potion>(obj["items"]);
                    // convert from <Potion> to <Item>
                    this.items = potions.ConvertAll<Item>(T => T);
                    break;
            } // switch


            return true;
        }
        catch (System.Exception e) {
            Utils.logError("get exception: " + e);
        }
        return false;
    }
} // class
