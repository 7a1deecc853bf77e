/*
 * Models one crafting building with a type, a level that upgrade caps at 5, and per-attribute
 * levels kept in attrDic. Each paid upgrade raises level and, unless given Unknown, one attribute.
 * Three getters turn attribute levels into production speed, epic chance and extra quality. The
 * price comes from the next level's build cost, and the GUID is created once and kept through JSON
 * save and load.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using LitJson;

// 寶物製造機
public class ItemMaker : MyJsonObject
{
	// enum objects
	// 寶物製造機類型
	public enum Type
	{
		Unknown = 0,
		WeaponMaker,		// 武器製作機
		ArmorMaker,			// 防具跟飾品製作機
		PotionMaker,		// 藥劑製作機
	}
	// 寶物製造機能力
	public enum Attribute
	{
		Unknown = 0,
		ProductionSpeed, 	// 生產速度
		EpicItemChance,  	// 合成到稀有寶物的機率
		ExtraQuality,  		// 額外道具強度提成
	}
	
	// enum constants
	// 製作時間加乘比例
	public const float PRODUCTION_SPEED_PER_LEVEL = 0.25f;
	// 取得稀有道具的比例
	public const int BASE_EPIC_CHANCE = 50;
	/// <summary>
	/// Epic chance grows linearly from the base: 50 at attribute level 0, 80 at attribute level 3.
	/// </summary>
	public const int EPIC_CHANCE_PER_LEVEL = 10;
	// 道具強度提升比例
	public const float EXTRA_FACTOR_PER_LEVEL = 0.05f;
	// 升級所耗時間（秒）
	public const float UPGRADE_DURATION = 3.0f;

	// properties
	public string guid;							// global unique id
	public Type type;							// 類型
	/// <summary>
	/// Counts paid upgrades in total. Through upgrade alone, no attribute level can exceed it,
	/// since one upgrade raises at most one attribute.
	/// </summary>
	public int level;							// 等級（0~5）
	/// <summary>
	/// A missing key means level 0; read it through getAttrLevel, because the indexer throws on an
	/// absent key.
	/// </summary>
	public Dictionary<Attribute, int> attrDic = new Dictionary<Attribute, int>();
	
	public ItemMaker()
	{
	}
	
	public static ItemMaker getInstance(Type aType)
	{
		ItemMaker maker = new ItemMaker();
		maker.type = aType;
		maker.generateGUID();
		return maker;
	}

	// 若尚未有guid, 則自動產生新的guid	
	public string generateGUID()
	{
		// Keeps any existing guid, so a loaded maker keeps its identity; the "N" format gives 32
		// hex digits without hyphens.
		if (guid == null) {
			guid = System.Guid.NewGuid().ToString("N");
		}
		return guid;
	}

	public override string ToString()
	{
		string name = getName();
		float speed = getProductionSpeed();
		int rate = getEpicItemChance();
		return "[ItemMaker: " + guid + "][" + type + "] level: " + level + ", production speed: " + speed + ", epicChance: " + rate;
	}
	
	// 是否已建造過
	public bool isAlreadyBuilt()
	{
		return level > 0;
	}
	
	public int getAttrLevel(Attribute attr)
	{
		if (attrDic.ContainsKey(attr)) {
			return attrDic[attr];
		} else {
			return 0;
		}
	}
	
	public void incraseAttrLevel(Attribute attr)
	{
		if (attrDic.ContainsKey(attr)) {
			attrDic[attr]++;
		} else {
			attrDic[attr] = 1;
		}
	}

	// 取得生產時間係數
	public float getProductionSpeed()
	{
		int lv = getAttrLevel(Attribute.ProductionSpeed);
		// Speed is 1 plus 0.25 per level, so attribute level 2 gives 1.5.
		return 1f + lv * PRODUCTION_SPEED_PER_LEVEL;
	}
	
	// 取得製造機取得稀有道具的比例
	public int getEpicItemChance()
	{
		int lv = getAttrLevel(Attribute.EpicItemChance);
		return BASE_EPIC_CHANCE + lv * EPIC_CHANCE_PER_LEVEL;
	}

	// 取得製造機道具額外品質提成
	public float getExtraQualityFactor()
	{
		int lv = getAttrLevel(Attribute.ExtraQuality);
		// There is no base: level 0 gives 0 and level 4 gives 0.2.
		return lv * EXTRA_FACTOR_PER_LEVEL;
	}

	public string getName()
	{
		string name = string.Empty;
		switch (type) {
		case Type.WeaponMaker:
			name = Utils.getString("S_WEAPON_MAKER_NAME");
			break;
		case Type.ArmorMaker:
			name = Utils.getString("S_ARMOR_MAKER_NAME");
			break;
		case Type.PotionMaker:
			name = Utils.getString("S_POTION_MAKER_NAME");
			break;
		}
		return name;
	}

	public string getSpriteName()
	{
		string name = string.Empty;
		switch (type) {
		case Type.WeaponMaker:
			name = "store_weapon_maker";
			break;
		case Type.ArmorMaker:
			name = "store_armor_maker";
			break;
		case Type.PotionMaker:
			name = "store_potion_maker";
			break;
		}
		return name;
	}
	
	// --------------------------------------------------------------------	
	// 取得升級所需費用
	public int getUpgradeCost()
	{
		// At level 0 this is the build price of 1000, so building and upgrading share one path. At
		// level 5 it falls to getBuildCost's default of 999999.
		return getBuildCost(level + 1);
	}	

	public static int getBuildCost(int lv)
	{
		// Levels outside 1 to 5 keep this default.
		int cost = 999999;
		switch (lv) {
		case 1:
			cost = 1000;
			break;
		case 2:
			cost = 3000;
			break;
		case 3:
			cost = 10000;
			break;
		case 4:
			cost = 30000;
			break;
		case 5:
			cost = 100000;
			break;
		}
		return cost;
	}
	
	// 升級
	public bool upgrade(Attribute attr)
	{
		// Money is deducted and level raised only when the maker is below level 5 and money covers
		// the cost; otherwise nothing changes and false is returned. With Unknown, the cost is
		// still paid but only level rises.
		bool bSucc = false;
		int money = GameData.instance.playerData.money;
		int cost = getUpgradeCost();
		// 等級小於5且錢足夠
		if (level < 5 && money >= cost) {
			GameData.instance.playerData.decreaseMoney(cost, false);
			// 若輸入參數為未知時只增加等級
			if (attr != Attribute.Unknown) {
				// 增加參數能力
				incraseAttrLevel(attr);
			}
			// 升級成功
			level++;
			bSucc = true;
		}
		return bSucc;
	}
	
	// --------------------------------------------------------------------
	// 轉換成json物件
	public override JsonData toJSON()
	{
		JsonData jsonobj = new JsonData();
		jsonobj["guid"] 	= new JsonData(guid);
		jsonobj["type"] 	= new JsonData((int)type);
		jsonobj["level"] 	= new JsonData(level);
		jsonobj["attrDic"]  = Dic2JsonObject<Attribute, int>(attrDic);
		return jsonobj;
	}
	
	// 解析json物件
	public override bool parseJSON(JsonData data)
	{
		// A missing key throws, is logged and returns false. attrDic is replaced wholesale, not
		// merged.
		try {
			IDictionary<string, JsonData> obj = data.AsObject;
			guid 	= obj["guid"].AsString;
			type 	= (Type)obj["type"].AsInt;
			level 	= obj["level"].AsInt;
			attrDic = JsonObject2Dic<Attribute, int>(obj["attrDic"]);
			return true;
		}
		catch (Exception err) {
			Utils.logError("get exception: " + err);
		}
		return false;
	}	
}
