/*
 * Describes one item ability as a type, a strength factor and a derived integer value. It groups
 * the 21 types into five families: offensive, defensive, elemental damage, elemental resist and
 * extra stats. Each random factory picks a type from one family's list, then getInstance sets
 * factor before initWithType, because the value is computed from factor. The family lists are
 * rebuilt on every call and also back the isX tests. toJSON and parseJSON store all three fields,
 * and getRequiredMaterialType maps each type to the material needed to craft it.
 */
using System.Collections.Generic;

using UnityEngine;
using LitJson;

// 寶物能力結構
public class ItemAttr : MyJsonObject
{
	// enum constants
	public const int TOTAL_TYPE = 21;
	/// <summary>
	/// Value of an elemental damage ability at factor 1; initWithType scales it, so factor 2 gives
	/// 10.
	/// </summary>
	public const int BASE_ELEMENTAL_DMG = 5;
	/// <summary>
	/// Resist counterpart of the base above; factor 0.4 gives RoundToInt(20) = 20.
	/// </summary>
	public const int BASE_ELEMENTAL_RESIST = 50;
	
	/// <summary>
	/// Numbering runs without gaps from 1 and is grouped by family. toJSON persists it as an int,
	/// so renumbering changes what saved data parses to.
	/// </summary>
	public enum Type
	{
		Unknown = 0,
		// 特殊技能類
		CriticalChance = 1,
		StunChance = 2,
		LifeSteal = 3,
		DodgeChance = 4,
		RegenHp = 5,
		RegenMp = 6,
		// 元素區類
		FireDmg = 7,		// 火屬性攻擊懲罰
		IceDmg = 8,			// 冰屬性攻擊懲罰
		LightningDmg = 9,	// 雷電屬性攻擊懲罰
		PoisonDmg = 10,		// 毒屬性攻擊懲罰
		FireResist = 11,	// 火屬性防禦加成
		IceResist = 12,		// 冰屬性防禦加成
		LightningResist = 13, // 雷電屬性防禦加成
		PoisonResist = 14,	// 毒屬性防禦加成
		// 基本屬性類
		ExtraHp = 15,		// 最多HP
		ExtraMp = 16,		// 最多MP
		ExtraCon = 17,		// 基礎CON
		ExtraStr = 18,		// 基礎STR
		ExtraDex = 19,		// 基礎DEX
		ExtraInt = 20,		// 基礎INT
		ExtraExp = 21,		// 額外獲得經驗值
	}
	
	// properties
	public Type type;				// 類型
	public float factor;			// 各道具強度係數
	/// <summary>
	/// Set by initWithType from factor and type, or restored as stored by parseJSON, which does not
	/// recompute it.
	/// </summary>
	public int value;				// 對應類別的數值
	
	public ItemAttr()
	{
	}
	
	public override string ToString()
	{
		return "[ItemAttr: " + type + "] factor: " + factor + ", value: " + value;
	}
	
	public static ItemAttr getInstance(ItemAttr.Type aType, float aFactor)
	{
		// factor must be assigned before initWithType, which reads it; swapping the two lines
		// would compute value from factor 0.
		ItemAttr attr = new ItemAttr();
		attr.factor = aFactor;
		attr.initWithType(aType);
		return attr;
	}
	
	public static ItemAttr getRandomOffensiveInstance(float factor)
	{
		Type type = getRandomTypeByList(getOffensiveAttrTypeList());
		return getInstance(type, factor);
	}
	
	public static ItemAttr getRandomDefensiveInstance(float factor)
	{
		Type type = getRandomTypeByList(getDefensiveAttrTypeList());
		return getInstance(type, factor);
	}
	
	public static ItemAttr getRandomElementalDamageInstance(float factor)
	{
		Type type = getRandomTypeByList(getElementalDamageAttrTypeList());
		return getInstance(type, factor);
	}
	
	public static ItemAttr getRandomElementalResistInstance(float factor)
	{
		Type type = getRandomTypeByList(getElementalResistAttrTypeList());
		return getInstance(type, factor);
	}
	
	public static ItemAttr getRandomExtraInstance(float factor)
	{
		Type type = getRandomTypeByList(getExtraAttrTypeList());
		return getInstance(type, factor);
	}
	
	/// <summary>
	/// Each branch multiplies a per-type base by factor and rounds to an int. CriticalChance at 0.8
	/// gives 40, ExtraCon at 1.3 gives RoundToInt(2.6) = 3, and ExtraHp at 1.5 gives 18. Unknown
	/// and any value outside the enum reach default and leave value as it was.
	/// </summary>
	public void initWithType(ItemAttr.Type aType)
	{
		type = aType;
		switch (type) {
		case Type.CriticalChance:
			// 致命一擊機率最高50%
			value = Mathf.RoundToInt(50f * factor);
			break;
		case Type.StunChance:
			// 暈眩機率最高30%
			value = Mathf.RoundToInt(30f * factor);
			break;
		case Type.LifeSteal:
			// 每秒吸取3點生命
			value = Mathf.RoundToInt(3f * factor);
			break;
		case Type.DodgeChance:
			// 閃避機率最高10%
			value = Mathf.RoundToInt(10f * factor);
			break;
		case Type.RegenHp:
		case Type.RegenMp:
			// 每秒回復1點hp/mp
			value = Mathf.RoundToInt(1f * factor);
			break;
		case Type.FireDmg:
		case Type.IceDmg:
		case Type.LightningDmg:
		case Type.PoisonDmg:
			// 敵人元素傷害懲罰
			value = Mathf.RoundToInt(BASE_ELEMENTAL_DMG * factor);
			break;
		case Type.FireResist:
		case Type.IceResist:
		case Type.LightningResist:
		case Type.PoisonResist:
			// 自己元素抗性提升
			value = Mathf.RoundToInt(BASE_ELEMENTAL_RESIST * factor);
			break;
		case Type.ExtraHp:
		case Type.ExtraMp:
			// 最多hp與mp
			value = Mathf.RoundToInt(factor * 12f);
			break;
		case Type.ExtraCon:
		case Type.ExtraStr:
		case Type.ExtraDex:
		case Type.ExtraInt:
			// 基礎四屬性
			value = Mathf.RoundToInt(factor * 2f);
			break;
		case Type.ExtraExp:
			value = Mathf.RoundToInt(70f * factor);
			break;
		default:
			break;
		}
	}
	
	// 所有能力類型
	public static List<Type> getAllTypeList()
	{
		List<Type> list = new List<Type>();
		for (int i = 0; i < TOTAL_TYPE; i++) {
			Type type = (Type)(i + 1);
			list.Add(type);
		}
		return list;
	}
	
	// 攻擊類屬性
	public static List<Type> getOffensiveAttrTypeList()
	{
		List<Type> list = new List<Type>();
		list.Add(Type.CriticalChance);
		list.Add(Type.StunChance);
		list.Add(Type.LifeSteal);
		return list;
	}
	
	// 防禦類屬性
	public static List<Type> getDefensiveAttrTypeList()
	{
		List<Type> list = new List<Type>();
		list.Add(Type.DodgeChance);
		list.Add(Type.RegenHp);
		list.Add(Type.RegenMp);
		return list;
	}
	
	// 元素攻擊傷害
	public static List<Type> getElementalDamageAttrTypeList()
	{
		List<Type> list = new List<Type>();
		list.Add(Type.FireDmg);
		list.Add(Type.IceDmg);
		list.Add(Type.LightningDmg);
		list.Add(Type.PoisonDmg);
		return list;
	}
	
	// 元素防禦抗性
	public static List<Type> getElementalResistAttrTypeList()
	{
		List<Type> list = new List<Type>();
		list.Add(Type.FireResist);
		list.Add(Type.IceResist);
		list.Add(Type.LightningResist);
		list.Add(Type.PoisonResist);
		return list;
	}
	
	// 基礎能力
	public static List<Type> getExtraAttrTypeList()
	{
		List<Type> list = new List<Type>();
		list.Add(Type.ExtraHp);
		list.Add(Type.ExtraMp);
		list.Add(Type.ExtraCon);
		list.Add(Type.ExtraStr);
		list.Add(Type.ExtraDex);
		list.Add(Type.ExtraInt);
		list.Add(Type.ExtraExp);
		return list;
	}
	
	// 在指定類型中亂數取出一個類型值
	public static Type getRandomTypeByList(List<Type> list)
	{
		int size = list.Count;
		int index = Utils.randomInt(size);
		return list[index];
	}
	
	/// <summary>
	/// Each isX check builds its family list anew and tests membership. The five families share no
	/// type, so at most one check returns true, and none does for Unknown.
	/// </summary>
	public bool isOffensive()
	{
		List<Type> list = getOffensiveAttrTypeList();
		return list.Contains(type);
	}
	
	public bool isDefensive()
	{
		List<Type> list = getDefensiveAttrTypeList();
		return list.Contains(type);
	}
	
	public bool isElementalDamage()
	{
		List<Type> list = getElementalDamageAttrTypeList();
		return list.Contains(type);
	}
	
	public bool isElementalResist()
	{
		List<Type> list = getElementalResistAttrTypeList();
		return list.Contains(type);
	}
	
	public bool isExtra()
	{
		List<Type> list = getExtraAttrTypeList();
		return list.Contains(type);
	}	
	
	// 轉換成json物件
	public override JsonData toJSON()
	{
		JsonData jsonobj = new JsonData();
		jsonobj["type"] 	= new JsonData((int)type);
		jsonobj["factor"] 	= new JsonData((double)factor);
		jsonobj["value"] 	= new JsonData(value);
		return jsonobj;
	}
	
	// 解析json物件
	public override bool parseJSON(JsonData obj)
	{
		try {
			type = (Type)obj["type"].AsInt;
			factor = obj["factor"].AsFloat;
			value = obj["value"].AsInt;
			return true;
		}
		catch (System.Exception err) {
			Utils.logError("get exception: " + err);
		}
		return false;
	}
	
	// --------------------------------------------------------------------
	// 取得做素材寶石時所需的原始素材
	public static ItemMaterial.Type getRequiredMaterialType(ItemAttr.Type aType)
	{
		ItemMaterial.Type type = ItemMaterial.Type.Unknown;
		switch (aType) {
		// 致命一擊
		case ItemAttr.Type.CriticalChance:
			type = ItemMaterial.Type.FeatherManticore;
			break;
		// 暈眩
		case ItemAttr.Type.StunChance:
			type = ItemMaterial.Type.FeatherOwlbear;
			break;
		// 吸血
		case ItemAttr.Type.LifeSteal:
			type = ItemMaterial.Type.FeatherThunderBird;
			break;
		// 閃躲回避
		case ItemAttr.Type.DodgeChance:
			type = ItemMaterial.Type.FeatherGriffin;
			break;
		// 生命回復
		case ItemAttr.Type.RegenHp:
			type = ItemMaterial.Type.FeatherAngel;
			break;
		// 法力回復	
		case ItemAttr.Type.RegenMp:
			type = ItemMaterial.Type.FeatherPhoenix;
			break;
		// 火屬性傷害
		case ItemAttr.Type.FireDmg:
			type = ItemMaterial.Type.CrystalRed;
			break;
		// 冰屬性傷害
		case ItemAttr.Type.IceDmg:
			type = ItemMaterial.Type.CrystalBlue;
			break;
		// 雷電屬性傷害
		case ItemAttr.Type.LightningDmg:
			type = ItemMaterial.Type.CrystalYellow;
			break;
		// 毒屬性傷害
		case ItemAttr.Type.PoisonDmg:
			type = ItemMaterial.Type.CrystalGreen;
			break;
		// 火屬性抗性
		case ItemAttr.Type.FireResist:
			type = ItemMaterial.Type.HeatOfTreeRed;
			break;
		// 冰屬性抗性
		case ItemAttr.Type.IceResist:
			type = ItemMaterial.Type.HeatOfTreeBlue;
			break;
		// 雷電屬性抗性
		case ItemAttr.Type.LightningResist:
			type = ItemMaterial.Type.HeatOfTreeYellow;
			break;
		// 毒屬性抗性
		case ItemAttr.Type.PoisonResist:
			type = ItemMaterial.Type.HeatOfTreeGreen;
			break;
		// 基礎耐力
		case ItemAttr.Type.ExtraCon:
			type = ItemMaterial.Type.RuneStoneFehu;
			break;
		// 基礎力量
		case ItemAttr.Type.ExtraStr:
			type = ItemMaterial.Type.RuneStoneRaido;
			break;
		// 基礎敏捷
		case ItemAttr.Type.ExtraDex:
			type = ItemMaterial.Type.RuneStoneJera;
			break;
		// 基礎智力
		case ItemAttr.Type.ExtraInt:
			type = ItemMaterial.Type.RuneStoneAlgiz;
			break;
		// 額外生命
		case ItemAttr.Type.ExtraHp:
			type = ItemMaterial.Type.RuneStoneMannaz;
			break;
		// 額外法力
		case ItemAttr.Type.ExtraMp:
			type = ItemMaterial.Type.RuneStoneOthila;
			break;
		// 額外經驗值
		case ItemAttr.Type.ExtraExp:
			type = ItemMaterial.Type.RuneStoneBerkana;
			break;
		default:
			break;
		}
		return type;
	}
}
