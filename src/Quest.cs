/*
 * Describes a quest by its type, the index of the land it belongs to and an enemy level range.
 * getInstance replaces an Unknown type with a random one, records the land and its index, and
 * fills the level range around the player's current level. createLand builds a Land from the quest
 * once and caches it. toJSON and parseJSON persist only the type, land index and level range;
 * belongLand and generatedLand are not saved.
 */
using UnityEngine;

using LitJson;

using Enhance;

public class Quest : MyJsonObject
{
	public enum Type {

		Unknown = 0,

		// 1 ~ 2
		Loot = 1,
    Attack_Village
	}

	/// <summary>
	/// getInstance picks random types with the literal 2 rather than this constant.
	/// </summary>
	public const int TOTAL_TYPE = 2;

	public Type type;
	public int belongLandIndex;
	public int minLv;
	public int maxLv;

	// transient
	public Land belongLand;
	/// <summary>
	/// Cache filled by createLand.
	/// </summary>
	public Land generatedLand;

	public Quest() {}

	public static Quest getInstance(Type aType, Land aLand)
	{
		Quest quest = new Quest();
		if(aType == Type.Unknown) {
			// The +1 shifts past Unknown = 0.
			aType = (Type)(Utils.randomInt(2)+1);
		}
		quest.type = aType;
		quest.belongLand = aLand;
		if(aLand != null) {
			// With no land given, belongLandIndex stays 0.
			quest.belongLandIndex = aLand.index;
		}
		quest.decideEnemyLevel();
		return quest;
	} 

	public override string ToString()
	{
		return "[Quest: "+type+"] belong land index: "+belongLandIndex+", lv: "+minLv+" ~ "+maxLv;
	}

	/// <summary>
	/// Fills only bounds that are still 0 and needs GameData.instance. Player level 2 gives 1..5,
	/// with the lower bound clamped from −1. Player level 98 gives 95..99, with the upper bound
	/// clamped from 101.
	/// </summary>
	private void decideEnemyLevel()
	{
		int playerLevel = GameData.instance.playerData.level;
		if(minLv == 0) {
			minLv = playerLevel- 3;
			if(minLv < 1) { minLv = 1; }
		}
		if(maxLv == 0) {
			maxLv = playerLevel + 3;
			if(maxLv > 99) { maxLv = 99; }
		}
	}

	public Land createLand()
	{
		// Once built, the same Land is returned even if the quest's fields change afterwards.
		if(generatedLand != null) {
			return generatedLand;
		}

		int playerLevel = GameData.instance.playerData.level;
		Land land = new Land();
		land.quest = this;
		land.bFromQuest = true;
		land.desc = this.getDescription();
		land.minMonsterLv = this.minLv;
		land.maxMonsterLv = this.maxLv;
		if(this.belongLand != null) {
			land.enemyTypes = this.belongLand.enemyTypes;
		}

		switch(this.type) {
			// Only Loot sets sectors and enemyCount; Attack_Village keeps the Land's own defaults.
			case Type.Loot:
				// NOTE: custom default values
				land.sectors = 1;
				land.enemyCount = 6;
				break;
		}

			generatedLand = land;
			return land;
	}

	public static int decideNextWaveEnemyCount(int wave)
	{
		// Three enemies plus one per wave, e.g. wave 0 gives 3 and wave 4 gives 7.
		int result = 3 + Mathf.RoundToInt(wave * 1f);
		return result;
	}

	public string getPrefabName()
	{
		string str = null;
		switch(this.type) {
			case Type.Loot: str = "Carriage"; break;
			case Type.Attack_Village: str = "House"; break;
		}
		return str;
	}

	public string getName()
	{
		string str = null;
		switch(this.type) {
			case Type.Loot: str = Utils.getString("S_QUEST_LOOT_CARRIAGE_NAME"); break;
			case Type.Attack_Village: str = Utils.getString("S_QUEST_ATTACK_VILLAGE_NAME"); break;
		}
		return str;
	}

	public string getDescription()
	{
		string str = null;
		switch(this.type) {
			case Type.Loot: str = Utils.getString("S_QUEST_LOOT_CARRIAGE_DESC"); break;
			case Type.Attack_Village: str = Utils.getString("S_QUEST_ATTACK_VILLAGE_DESC"); break;
		}
		return str;
	}


	//
	// data store, load
	//

	public override JsonData toJSON()
	{
		JsonData quest = new JsonData();
		quest["type"] = new JsonData((int)this.type);
		quest["belongLandIndex"] = new JsonData(this.belongLandIndex);
		quest["minLv"] = new JsonData(this.minLv);
		quest["maxLv"] = new JsonData(this.maxLv);
		return quest;
	}

	public override bool parseJSON(JsonData obj)
	{
		try 
		{
			// belongLand is not restored here; only its index is read back.
			this.type = (Type)obj["type"].AsInt;
			this.belongLandIndex = obj["belongLandIndex"].AsInt;
			this.minLv = obj["minLv"].AsInt;
			this.maxLv = obj["maxLv"].AsInt;
			return true;
		}
		catch(System.Exception e)
		{
			Utils.logError("get exception: " + e);
		}
		return false;
	}
}
