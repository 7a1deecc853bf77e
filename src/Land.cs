/*
 * Defines one territory and derives nearly all of its settings from its index: name, size, monster
 * level range, enemy, ally and chest counts, monster types and material drops. Only type comes
 * from per-index data supplied by GameManager, read in loadPrototypeData. initWithIndex sets type
 * first. initResourceAmount reads type, so it must run afterwards; it splits a resource budget
 * into trees, rocks and herbs. copy, getCost and the text helpers read the resulting fields.
 */
using System.Collections.Generic;

using UnityEngine;
using LitJson;

// 領地定義
public class Land
{
	// 領地類型
	public enum Type
	{
		Plain = 0,	// 平原
		Rocky = 1,	// 岩石地
		Forest = 2,	// 森林
		Swamp = 3,	// 沼澤
		/// <summary>
		/// Counts the four real kinds and is not a kind itself; the text and icon switches return
		/// empty strings for it.
		/// </summary>
		Total = 4,	// 領地型態總數
	}
	
	// enum constants
	public const int TOTAL = 44;	// 領地總數
	public const int BASE_COST = 0;	// 解鎖領地基本費用
	/// <summary>
	/// getCost is BASE_COST + index * this value, so index 5 costs 50.
	/// </summary>
	public const int COST_PER_INDEX = 10;	// 解鎖領地費用逐級成長量
		
	// properties
	public int index;		// 領地ID
	public Type type;		// 領地類型
	public string name;		// 領地名稱
	public string desc;		// 領地描述
	public int sectors;		// 領地大小（格數）
	public List<ItemMaterial.Type> woodTypes = new List<ItemMaterial.Type>();	// 會掉落的木頭
	public List<ItemMaterial.Type> oreTypes = new List<ItemMaterial.Type>();	// 會掉落的礦石
	public List<ItemMaterial.Type> herbTypes = new List<ItemMaterial.Type>();	// 會掉落的彙草
	public int limitTime = -1;	// 探索時間限制
	public List<Monster.Type> enemyTypes = new List<Monster.Type>();	// 會出現的敵性種類
	public int minMonsterLv;// 敵人最低等級
	public int maxMonsterLv;// 敵人最高等級
	public int enemyCount;	// 敵人數量
	public int allyCount;	// 夥伴數量
	public int treeCount;	// 樹木數量
	public int rockCount;	// 岩石數量
	public int herbCount;	// 彙草數量
	public int chestCount;	// 寶箱數量
	public Chest.Quality chestQuality;	// 寶箱品質
	public int goldCount;	// 金幣堆數量
	public bool bLocked = true;		// 是否尚未解鎖
	public Quest quest;				// 與該領地相關的任務
	public bool bSecretWorld; 		// 是否為神祕領域
	public bool bFromQuest;			// 是否為限時的任務領地
	
	public Land()
	{
	}
	
	public override string ToString()
	{
		// 取得資源類型字串
		string woods = "[";
		int index = 0;
		foreach (ItemMaterial.Type type in woodTypes) {
			if (index > 0) {
				woods += ", ";
			}
			woods += (int)type;
			index++;
		}
		woods += "]";
		string ores = "[";
		index = 0;
		foreach (ItemMaterial.Type type in oreTypes) {
			if (index > 0) {
				ores += ", ";
			}
			ores += (int)type;
			index++;
		}
		ores += "]";
		string herbs = "[";
		index = 0;
		foreach (ItemMaterial.Type type in herbTypes) {
			if (index > 0) {
				herbs += ", ";
			}
			herbs += (int)type;
			index++;
		}
		herbs += "]";
		
		int reward_per_resource = 7;
		// Trees and rocks are worth 7 points and herbs 1, matching initResourceAmount. After that
		// method runs, rewards equals 60 + 3 * (index - 1).
		int rewards = treeCount * reward_per_resource + rockCount * reward_per_resource + herbCount * 1;
		
		return "[Land: " + this.index + "] sectors: " + sectors + ", res: " + rewards + "[" + treeCount + "/" + rockCount + "/" + herbCount + "], enemies: " + enemyCount 
			+ ", lv: " + minMonsterLv + " ~ " + maxMonsterLv + ", allys: " + allyCount + ", chests: " + chestCount + ", golds: " + goldCount + ", woodType: " + woods + ", oreTypes: " + ores + ", herbTypes: " + herbs + ", enemyTypes: " + enemyTypes;
	}
	
	public void logData()
	{
		int reward_per_resource = 7;
		int rewards = treeCount * reward_per_resource + rockCount * reward_per_resource + herbCount * 1;
		Utils.log("[Land: " + index + "][" + type + "] sector: " + sectors + ", res: " + rewards + "[" + treeCount + "/" + rockCount + "/" + herbCount + "], enemies: " + enemyCount 
			+ ", lv: " + minMonsterLv + " ~ " + maxMonsterLv + ", allys: " + allyCount + ", chests: " + chestCount + ", golds: " + goldCount);
	}
	
	// 取得新的實例
	public static Land getInstance(int aIndex)
	{
		Land land = new Land();
		land.initWithIndex(aIndex);
		return land;
	}
	
	// 根據領地編號初始化各項屬性
	public void initWithIndex(int aIndex)
	{
		// Must run on a fresh instance, because the drop and enemy lists are appended to, not
		// cleared, so a second call adds duplicates. Index 11 gives 14 sectors, levels 23 to 27,
		// 19 enemies, 3 allies and 4 chests.
		this.index 		= aIndex;
		// 根據id取得名稱
		name = Utils.getString("S_TERRITORY_NAME", new object[]{ index });
		// 從獨立設定檔中讀取參數
		LitJson.JsonData jsonobj = Singleton<GameManager>.Instance.getLandBasicData(index);
		// 初始化配置
		loadPrototypeData(jsonobj);
		// 計算根據位置應有的屬性
		// - 總面積
		this.sectors		= Mathf.RoundToInt(10 + (this.index - 1) * 0.4f);
		// - 敵人等級（最高99）
		this.minMonsterLv	= Mathf.RoundToInt(1 + (this.index - 1) * 2.2f);
		// At index 44 the max is RoundToInt(99.6) = 100, which the clamp below cuts to 99.
		this.maxMonsterLv	= Mathf.RoundToInt(5 + (this.index - 1) * 2.2f);
		if (this.minMonsterLv > 99) {
			this.minMonsterLv = 99;
		}
		if (this.maxMonsterLv > 99) {
			this.maxMonsterLv = 99;
		}
		// - 敵人個數
		this.enemyCount		= 4 + Mathf.RoundToInt((this.index - 1) * 1.5f);
		// - 夥伴個數: every 7
		this.allyCount		= 2 + (this.index - 1)/7;
		// - 寶箱個數: every 7
		this.chestCount		= 3 + (this.index - 1)/7;
		// - 怪物種類
		// 新增依index不同所出現的敵性種類
		int maxType = (this.index - (this.index >> 2))>>2;
		// Index 11 gives (11 - 2) >> 2 = 2, so monster types 1001 to 1003. The cap of 8 limits the
		// range to nine types, reached at index 44.
		if (maxType > 8) {
			maxType = 8;
		}
		for (int i = 0; i <= maxType; i++) {
			Monster.Type type = (Monster.Type)(1001 + i);
			this.enemyTypes.Add(type);
		}
		// - 素材種類
		// 新增依index不同所出現的樹種
		// 0~6為0, 之後依順序增加
		int minOffset = (this.index - 7)>>2;
		// Shifting a negative int right keeps its sign, so low indexes give a negative minOffset
		// that the clamp lifts to 0. Index 11 gives offsets 1 to 2, hence woods 101 and 102, ores
		// 201 and 202, and herbs 301 and 302; index 44 is clamped to 8 to 9.
		int maxOffset = (this.index)>>2;
		if (minOffset < 0) {
			minOffset = 0;
		}
		if (maxOffset < 0) {
			maxOffset = 0;
		}
		if (minOffset >= 8) {
			minOffset = 8;
		}
		if (maxOffset >= 9) {
			maxOffset = 9;
		}
		
		for (int i = minOffset; i <= maxOffset; i++) {
			ItemMaterial.Type type = (ItemMaterial.Type)(100 + i);
			this.woodTypes.Add(type);
			type = (ItemMaterial.Type)(200 + i);
			this.oreTypes.Add(type);
			type = (ItemMaterial.Type)(300 + i);
			this.herbTypes.Add(type);
		}
	}
	
	// 根據領地等級計算資源數量
	public void initResourceAmount()
	{
		// 資源總點數初始化為60+3*(等級-1)
		int resourceTotal = 60 + ((index - 1) * 3);
		// 木頭每7點,平均找出木頭數量
		int randomCeiling = resourceTotal / 7;
		// 以1/7*總點數為上限取亂數
		treeCount = Utils.randomInt(randomCeiling);
		// 森林多兩棵樹, 沼澤減一棵
		if(type == Type.Forest) {
			// Terrain bonuses apply after the roll, so randomCeiling does not limit them.
			treeCount += 2;
		} else if(type == Type.Swamp) {
			treeCount -= 1;
		}
		
		// 扣掉已知點數
		resourceTotal -= treeCount * 7;
		randomCeiling = resourceTotal / 7;
		// 取亂數分配
		rockCount = Utils.randomInt(randomCeiling);
		// 岩地多兩棵,沼澤減一
		if(type == Type.Rocky) {
			rockCount += 2;
		} else if(type == Type.Swamp) {
			rockCount -= 1;
		}
		resourceTotal -= rockCount * 7;
		// Herbs take whatever points remain at 1 point each, so trees, rocks and herbs together
		// account for the whole budget.
		herbCount = resourceTotal;
	}
	
	public void init()
	{
	}
	
	// 取得隨機敵人等級
	public int getRandomMonsterLevel()
	{
		return Utils.randomIntWithin(minMonsterLv, maxMonsterLv);
	}
	
	// 取得購買領地資金
	public int getCost()
	{
		int cost = BASE_COST + index * COST_PER_INDEX;
		return cost;
	}
	
	// 類型顯示字串
	public string getTypeText()
	{
		string text = string.Empty;
		switch (type) {
		case Type.Plain:
			text = Utils.getString("S_TERRITORY_TYPE_PLAIN");
			break;
		case Type.Rocky:
			text = Utils.getString("S_TERRITORY_TYPE_ROCKY");
			break;
		case Type.Forest:
			text = Utils.getString("S_TERRITORY_TYPE_FOREST");
			break;
		case Type.Swamp:
			text = Utils.getString("S_TERRITORY_TYPE_SWAMP");
			break;
		}
		return text;
	}
	
	// 類型小圖示名稱
	public string getTypeIconSpriteName()
	{
		string name = string.Empty;
		switch (type) {
		case Type.Plain:
			name = "icon_plain";
			break;
		case Type.Rocky:
			name = "icon_rocky";
			break;
		case Type.Forest:
			name = "icon_forest";
			break;
		case Type.Swamp:
			name = "icon_swamp";
			break;
		}
		return name;
	}
	
	// 產生一個新的設定複本
	public Land copy()
	{
		// Only index, sectors and the six count fields carry over. Type, name, level range, drop
		// and enemy lists, and the lock, quest and flag fields keep the new instance's defaults.
		Land land = new Land();
		land.index = this.index;
		land.sectors = this.sectors;
		land.enemyCount = this.enemyCount;
		land.allyCount = this.allyCount;
		land.treeCount = this.treeCount;
		land.rockCount = this.rockCount;
		land.herbCount = this.herbCount;
		land.chestCount = this.chestCount;
		return land;
	}
	
	// 從json物件填入設定參數
	public bool loadPrototypeData(LitJson.JsonData jsonobj)
	{
		try {
			type = (Type)jsonobj["type"].AsInt;
			return true;
		}
		catch (System.Exception err) {
			Utils.logError("get exception: " + err);
		}
		return false;
	}
}
