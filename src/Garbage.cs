/*
 * Creates a piece of garbage with a random type and a value scaled by player level, and saves or
 * restores its type, value and position as JSON. getInstance runs decideType and decideValue; the
 * bare constructor leaves type Unknown and value 0 until parseJSON fills them.
 */
using UnityEngine;
using LitJson;
using Engine;
using Engine.Utility;

#pragma warning disable 0219, 0414

public class Garbage : MyJsonObject
{
    /// <summary>
    /// Number of non-Unknown types; getRandomType adds 1 to a roll bounded by it to reach Food or
    /// Wood.
    /// </summary>
    private const int MAX_TYPE = 2;
    private const int BASE_VALUE = 2;

    public enum Type
    {
        Unknown = 0,
        Food,
        Wood,
    }

    public Garbage.Type type;
    public int value;
    public float x;
    public float y;

    public Garbage()
    {
    }

    public static Garbage getInstance()
    {
        Garbage rs = new Garbage();
        rs.decideType();
        rs.decideValue();
        return rs;
    }

    /// Decide the value base on player level.
    private void decideValue()
    {
        int playerLevel = GameData.instance.playerData.level;
        // Dividing by 10.0f keeps the fraction; level 15 gives 2.5, so the minimum is
        // RoundToInt(2.5) = 2, since Mathf rounds halves to even, and the maximum is
        // RoundToInt(7.5) = 8.
        float adjuster = 1 + playerLevel / 10.0f;
        int prizeMin = Mathf.RoundToInt (1 * adjuster);
        int prizeMax = Mathf.RoundToInt (3 * adjuster);
        value = Utils.randomIntWithin(prizeMin, prizeMax);
    }

    /// Decide the type randomly.
    private void decideType()
    {
        this.type = Garbage.getRandomType();
    }

    /// Get a random type of garbage.
    public static Garbage.Type getRandomType()
    {
        return (Garbage.Type)((int)Utils.randomInt(Garbage.MAX_TYPE) + 1);
    }

    /// Get the filename of the sprite of this garbage.
    public string getSpriteFilename()
    {
        return Garbage.getSpriteFilenameByType(this.type);
    }

    /// Get the filename of the sprite of given garbage type.
    public static string getSpriteFilenameByType(Garbage.Type type)
    {
        int t = (int)type;
        // Food gives "icon_garbage_1"; names follow the enum's integer values, so reordering Type
        // changes which sprite is used.
        return "icon_garbage_" + t;
    }


    /// Get the sprite of the given type.
    public static Sprite getSpriteByType(Garbage.Type type)
    {
        string name = getSpriteFilenameByType(type);
        return Utils.getSpriteFromSheet(name, null);
    }


    // ---------------------------------------

    public override string ToString()
    {
        return "[Garbage: " + this.type + "] value: " + this.value
            + ", pos: " + this.x + ", " + this.y
        ;
    }

    public override JsonData toJSON()
    {
        JsonData rs = new JsonData();

        rs["type"] = new JsonData((int)type);
        rs["value"] = new JsonData(value);
        rs["x"] = new JsonData(x);
        rs["y"] = new JsonData(y);

        return rs;
    }

    public override bool parseJSON(JsonData obj)
    {
        try
        {
            this.type = (Garbage.Type)(obj["type"].AsInt);
            this.value = obj["value"].AsInt;
            this.x = obj["x"].AsFloat;
            this.y = obj["y"].AsFloat;

            return true;
        }
        catch (System.Exception e)
        {
            Utils.logError ("get exception: " + e);
        }
        return false;
    }
}
