/*
 * Builds armor items from per-type JSON prototype data, scales their stats by level, quality and
 * factors, prices them, saves and loads them, and adds their stats to a monster. getInstance and
 * getPrototype both run initWithType first, which reloads the base stats through
 * loadPrototypeData. feedAttr then multiplies those fields in place, so it must follow a fresh
 * load or the scaling compounds. That is why upgrade and increaseExtraAttr reload the type data
 * before feeding again. toJSON and parseJSON round-trip the same field keys.
 */
using UnityEngine;
using System;
using System.Collections;
using LitJson;
using System.Collections.Generic;



public class Armor :Item
{

	/// <summary>
	/// Real types run contiguously from 1 to TOTAL_TYPE; getRandomType and getPrototypeList build
	/// types as 1 + index, and 0 (Unknown) makes getInstance pick a random type.
	/// </summary>
	public enum Type
	{
		Unknown = 0,
		Body = 1,
		Helm = 2,
		Pauldron = 3,
		Bracer = 4,
		Belt = 5,
		Pants = 6,
		Boots = 7,
		Shield = 8,
	};

	//*************** CLASS MEMBERS ***************//
	public const int TOTAL_TYPE			= 8;
	/// <summary>
	/// Upper bound for upgrade() and for the level loop in getPrototypeList.
	/// </summary>
	public const int MAX_LEVEL = 10;

	/// <summary>
	/// Upper cap applied to each of the four elemental resists at the end of feedAttr.
	/// </summary>
	public const int ELEMENTAL_RESIST	= 150;
	public const int BASE_EXP					= 40;
	public const float DISPLAY_SCALE		= 0.5f;
	public Type type;
	public int ac;
	public int r_dodgeChance;
	public int r_fireResist;
	public int r_iceResist;
	public int r_lightningResist;
	public int r_poisonResist;
	public int	regenHp;
	public int	regenMp;

	public Armor()
	{

	}

	
	//*************** CLASS METHODS ***************//

	public static Armor getInstance( Type type = 0, int level = 1, Quality quality = 0, bool bRandomFactors = true )
	{
		Armor newArmor = new Armor();
		newArmor.kind = Kind.Armor;
		
		// A type of 0 (Unknown) means no type was requested, so one is rolled.
		if( type == 0 ) {
			type = getRandomType();
		}

		// Loads the type's base stats before the level is set; feedAttr below scales those base
		// values.
		newArmor.initWithType( type );
		newArmor.level = level;	
		
		// A quality of 0 leaves the choice to decideQuality; copy() passes the source's quality,
		// so this only runs when that quality is 0.
		if( quality == 0 ) {
			newArmor.decideQuality();
		} else {
			newArmor.quality = quality;
		}
		
		// copy() passes false so no factors are rolled, since it overwrites the stats afterwards.
		if(	bRandomFactors )
		{
			newArmor.decideFactors();
		}
		
		newArmor.feedAttr( true, true ); 
		newArmor.evalPrice();

		return newArmor;
	}

	void initWithType( Type type )
	{
		this.type = type;

		// Reloading resets ac, resists, regen and basePrice to the type's base values, so a later
		// feedAttr scales from base instead of from already scaled numbers.
		JsonData jsonData = Singleton< GameManager >.Instance.getArmorBasicData( type );
		loadPrototypeData( jsonData );

		baseCraftedExp = BASE_EXP;
	}

	override public void init()
	{

	}

	override public string ToString()
	{
		return "[Armor: " + guid + "][" + type + "][" + filename + "][" + name + "][" + hp + "/" + mp + "][" + con + "," + str + "," + dex
			+ "," + inte + "];, elemental resist: [" + r_fireResist + "," + r_iceResist + "," + r_lightningResist + "," + r_poisonResist + "]";
	}

	/// <summary>
	/// Returns null for Unknown or for any value outside Body..Shield.
	/// </summary>
	public static string getDefaultNameByType( Type type )
	{
		string result = null;
		
		switch( type ) {
		case Type.Body:
			result = Utils.getString( "S_ARMOR_NAME_BODY" );
			break;
		case Type.Helm:
			result = Utils.getString( "S_ARMOR_NAME_HELM" );
			break;
		case Type.Pauldron:
			result = Utils.getString( "S_ARMOR_NAME_PAULDRON" );
			break;
		case Type.Bracer:
			result = Utils.getString( "S_ARMOR_NAME_BRACER" );
			break;
		case Type.Belt:
			result = Utils.getString( "S_ARMOR_NAME_BELT" );
			break;
		case Type.Pants:
			result = Utils.getString( "S_ARMOR_NAME_PANTS" );
			break;
		case Type.Boots:
			result = Utils.getString( "S_ARMOR_NAME_BOOTS" );
			break;
		case Type.Shield:
			result = Utils.getString( "S_ARMOR_NAME_SHIELD" );
			break;
		}
		
		return result;
	}
	
	override public string getDefaultName()
	{
		return getDefaultNameByType( type );
	}
	
	/// <summary>
	/// The outer loop always covers levels 1..MAX_LEVEL and filters by minLv..maxLv, giving
	/// level-major order with types Body..Shield inside each level. Example: bAll true, minLv 2,
	/// maxLv 3 yields 16 prototypes. Without bAll, only types and levels that GameData marks as
	/// learned are kept.
	/// </summary>
	public static List< Armor > getPrototypeList( bool bAll = false, int minLv = 1, int maxLv = MAX_LEVEL )
	{
		List< Armor > trgList = new List< Armor >( );
		
		for( int level = 1; level <= MAX_LEVEL; level++ ) {			
			for( int i = 0; i < TOTAL_TYPE; ++i ) {
				bool bSelected = level >= minLv && level <= maxLv;
				if( bSelected ) {
					Type type = (Type)( 1 + i );
					Armor newArmor = getPrototype( type, level );
					
					bool bLearned = true;
					if( !bAll ) {
						bool isLearnedItem = GameData.instance.isLearnedArmorPrototype( type, level );
						if( !isLearnedItem ) {
							bLearned = false;
						} 
					} 
					
					if( bLearned ) {
						trgList.Add( newArmor );
					}
				}
			}
		}
		
		return trgList;
	}
	
	public static Armor getPrototype( Type type, int level )
	{
		Armor result = new Armor();
		result.bPrototype = true;
		result.kind = Kind.Armor;
		result.initWithType( type );
		result.level = level;
		result.feedAttr( true, true );
		// Prototype price uses only basePrice and the level factor, halved and rounded: basePrice
		// 100 with level factor 3 gives 150.
		result.price = Mathf.RoundToInt( result.basePrice * result.getPriceLevelFactor() / 2f );
		return result;
	}
	
	static public Type getRandomType()
	{
		// Adding 1 shifts a 0 result onto Body rather than Unknown.
		int value = Utils.randomInt( TOTAL_TYPE );
		return (Type)( value + 1 );
	}
	
	public override float getDisplayScale()
	{
		return DISPLAY_SCALE;
	}
	
	public override string getSpriteFilename()
	{
		return getSpriteFilenameByTypeAndLevel( type, level );
	}
	
	static public string getSpriteFilenameByTypeAndLevel( Type type, int level )
	{
		// Example: a level 3 Helm gives "armor_2_3"; the name is looked up in the "items_atlas"
		// sheet.
		string spriteFilename = "armor_" + (int)type + "_" + level;
		return spriteFilename;
	}
	
	override public Sprite getSprite()
	{
		return getSpriteByTypeAndLevel( this.type, this.level );
	}
	
	static public Sprite getSpriteByTypeAndLevel( Type type, int level )
	{
		var spriteFilename = getSpriteFilenameByTypeAndLevel( type, level );
		return Utils.getSpriteFromSheet( spriteFilename, "items_atlas" );
	}
	
	public Armor copy()
	{
		// The new instance is fed with fresh base stats, then copyAttr and the assignments below
		// overwrite them with this item's scaled values.
		Armor result = Armor.getInstance( this.type, this.level, this.quality, false );
		this.copyAttr( result );
		result.ac				= this.ac;	
		result.r_dodgeChance	= this.r_dodgeChance;
		result.r_fireResist		= this.r_fireResist;
		result.r_iceResist		= this.r_iceResist;
		result.r_lightningResist = this.r_lightningResist;
		result.r_poisonResist	= this.r_poisonResist;			
		result.regenHp			= this.regenHp;
		result.regenMp			= this.regenMp;
		return result;
	}

	override public void upgrade()
	{
		// At MAX_LEVEL nothing changes; only a warning is logged.
		if( level < MAX_LEVEL ) {			
			base.upgrade();
			
			// Base stats are reloaded before the additional attributes are upgraded and fed, so
			// the new values are not multiplied on top of the old ones; evalPrice(true) bypasses
			// the cached price.
			initWithType( this.type );
			upgradeAdditionalAttrs();
			feedAttr( true, false ); // do not consider quality: it will generate additionalAttrs again?!
			evalPrice( true );
		} else {
			MyJsonObject.logWarning( "this item cannot be upgraded any more." );
		}
	}

	override public void increaseExtraAttr( float val )
	{
		base.increaseExtraAttr( val );

		// Same reload-then-feed order as upgrade(), with the price forced to recompute.
		initWithType( this.type );			
		upgradeAdditionalAttrs();
		feedAttr( true, false ); // do not consider quality: it will generate additionalAttrs again?!
		evalPrice( true );		
	}

	/// <summary>
	/// Prepends up to three adjectives to the name in the order epic, elemental, defensive. The
	/// epic one is only used at Epic quality. Each adjective is followed by a space unless the
	/// language is an Asian one.
	/// </summary>
	public override string generateName()
	{
		string epicAdj = string.Empty;
		string elemAdj = string.Empty;
		string defAdj = string.Empty;
		if( quality == Quality.Epic ) {
			epicAdj = getEpicAdjString();
		}		
		elemAdj = getElementalAdjString();
		defAdj = getDefensiveAdjString();
		
		string generatedName = string.Empty;
		
		if( epicAdj != string.Empty ) {
			generatedName += epicAdj;			
			if( !GameData.isAsiaLanguage ) {
				generatedName += " ";
			}
		}
		
		if( elemAdj != string.Empty ) {
			generatedName += elemAdj;
			if( !GameData.isAsiaLanguage ) {
				generatedName += " ";
			}
		}
		
		if( defAdj != string.Empty ) {
			generatedName += defAdj;
			if( !GameData.isAsiaLanguage ) {
				generatedName += " ";
			}
		}	
		
		generatedName += this.name;
		
		return generatedName;
	}

	/// <summary>
	/// Shields always take the elemental-resist branch of each quality roll in feedAttr.
	/// </summary>
	bool isShield()
	{
		return type == Type.Shield;
	}

	/// <summary>
	/// Maps each type to its matching mastery skill and adds effectValue/100 to extraFactor: an
	/// effect value of 20 adds 0.2. Unknown leaves extraFactor unchanged.
	/// </summary>
	public override void affectByPlayerSkill()
	{		
		PlayerSkill.Type skillType = PlayerSkill.Type.Unknown;
		switch( type ) {
		case Type.Body:
			skillType = PlayerSkill.Type.Body_Master;
			break;
		case Type.Helm:
			skillType = PlayerSkill.Type.Helm_Master;
			break;
		case Type.Pauldron:
			skillType = PlayerSkill.Type.Pauldron_Master;
			break;
		case Type.Bracer:
			skillType = PlayerSkill.Type.Bracer_Master;
			break;
		case Type.Belt:
			skillType = PlayerSkill.Type.Belt_Master;
			break;
		case Type.Pants:
			skillType = PlayerSkill.Type.Pants_Master;
			break;
		case Type.Boots:
			skillType = PlayerSkill.Type.Boots_Master;
			break;
		case Type.Shield:
			skillType = PlayerSkill.Type.Shield_Master;
			break;
		default:
			break;
		}

		if( skillType != PlayerSkill.Type.Unknown ) {
			PlayerSkill playerSkill = PlayerSkill.getInstance( skillType );
			int effectValue = playerSkill.getEffectValue();
			this.extraFactor += (float)effectValue/100f;
		}
	}


	/// <summary>
	/// Scales the current field values in place by (mainAttrFactor + extraFactor) * levelFactor.
	/// Example: ac 10, mainAttrFactor 1.0, extraFactor 0.2 and levelFactor 1.5 give a factor of
	/// 1.8, so ac becomes 18. Quality rolls, additional attributes, the name and the caps follow in
	/// that order.
	/// </summary>
	public override void feedAttr( bool bConsiderLevel = true, bool bConsiderQuality = true )
	{
		base.feedAttr( bConsiderLevel, true );

		float levelFactor = (bConsiderLevel)? getAttrLevelFactor() : 1.0f;
		float factor = ( mainAttrFactor + extraFactor ) * levelFactor;

		this.ac = Mathf.RoundToInt(factor * this.ac);
		this.r_dodgeChance = Mathf.RoundToInt(factor * this.r_dodgeChance);
		this.r_fireResist = Mathf.RoundToInt(factor * this.r_fireResist);
		this.r_iceResist = Mathf.RoundToInt(factor * this.r_iceResist);
		this.r_lightningResist = Mathf.RoundToInt(factor * this.r_lightningResist);
		this.r_poisonResist = Mathf.RoundToInt(factor * this.r_poisonResist);
		this.regenHp = Mathf.RoundToInt(factor * this.regenHp);
		this.regenMp = Mathf.RoundToInt(factor * this.regenMp);


		// The tiers stack. Magic gets one roll between elemental and defensive. Rare gets two
		// rolls plus one extra attribute. Epic gets three rolls, one guaranteed defensive
		// attribute and two extra attributes.
		if( bConsiderQuality ) {
			if( quality >= Quality.Magic ) {
				if( Utils.chance( 50 ) || isShield() ) {
					this.feedElementalResist();
				} else {
					this.feedDefensiveAttr();
				}
			}

			if( quality >= Quality.Rare ) {
				if( Utils.chance( 50 ) || isShield() ) {
					this.feedElementalResist();
				} else {
					this.feedDefensiveAttr();
				}
				
				this.feedExtraAttr();
			}
			
			if( quality >= Quality.Epic ) {
				if( Utils.chance( 50 ) || isShield() ) {
					this.feedElementalResist();
				} else {
					this.feedDefensiveAttr();
				}
				
				this.feedDefensiveAttr();
				this.feedExtraAttr();
			}
		}
		
		// +feed by additionalAttrs
		this.calculateAdditionalAttrs();
		
		// The name is rebuilt after every feed, so its adjectives follow the latest rolled
		// attributes.
		this.name = this.generateName();

		// fit to limitation	
		if( r_dodgeChance > 800 ) {
			r_dodgeChance = 800;
		}
		if( r_fireResist > ELEMENTAL_RESIST ) {
			r_fireResist = ELEMENTAL_RESIST;
		}
		if( r_iceResist > ELEMENTAL_RESIST ) {
			r_iceResist = ELEMENTAL_RESIST;
		}
		if( r_lightningResist > ELEMENTAL_RESIST ) {
			r_lightningResist = ELEMENTAL_RESIST;
		}
		if( r_poisonResist > ELEMENTAL_RESIST ) {
			r_poisonResist = ELEMENTAL_RESIST;
		}
	}
			
	/// <summary>
	/// Runs the base handling first, then adds the attribute's value to the matching armor field;
	/// types not listed here change only what the base handles.
	/// </summary>
	override protected void adjustByAdditionalAttr( ItemAttr attr )
	{
		if( attr != null ) {
			base.adjustByAdditionalAttr( attr );

			switch( attr.type ) {
			case ItemAttr.Type.DodgeChance:
				this.r_dodgeChance += attr.value;
				break;
			case ItemAttr.Type.RegenHp:
				this.regenHp += attr.value;
				break;
			case ItemAttr.Type.RegenMp:
				this.regenMp += attr.value;
				break;
			case ItemAttr.Type.FireResist:
				this.r_fireResist += attr.value;
				break;
			case ItemAttr.Type.IceResist:
				this.r_iceResist += attr.value;
				break;
			case ItemAttr.Type.LightningResist:
				this.r_lightningResist += attr.value;
				break;
			case ItemAttr.Type.PoisonResist:
				this.r_poisonResist += attr.value;
				break;
			}

		} else {
			Utils.logWarning( "the attr parameter is null!" );
		}
	}

	public override int evalPrice( bool bForce = false )
	{
		// The price is cached: it is recomputed only while it is 0 or when forced, as basePrice
		// times the attribute, level and durability factors, rounded.
		if( this.price == 0 || bForce ) {
			float factor = getPriceAttrFactor() * getPriceLevelFactor() * getPriceDurabilityFactor();

			this.price = Mathf.RoundToInt(this.basePrice * factor );
		} 

		return this.price;
	}

	public override int getRequiredLevel()
	{
		// Level 1 needs 0, level 5 needs 40, and MAX_LEVEL 10 needs 90.
		int result = (this.level - 1) * 10;
		return result;
	}
	
	public override bool affectMonster( Monster monster )
	{ 
		// Only applied when the base accepts the monster. ArmorMastery scales AC alone: ac 20 with
		// 25 effect points gives a factor of 1.25, so 25 AC is added. The other stats are added
		// unscaled.
		if( base.affectMonster( monster ) ) {
			int armorAC = this.ac;
			if( monster.skill != null && monster.skill.type == Skill.Type.ArmorMastery ) {
				float factor = 1f + (float)monster.skill.effectPoints/100f;
				armorAC = Mathf.RoundToInt( ac * factor );
			}

			monster.ac += armorAC;
			monster.r_dodgeChance += r_dodgeChance; 
			monster.r_fireResist += r_fireResist; 
			monster.r_iceResist += r_iceResist; 
			monster.r_lightningResist += r_lightningResist; 
			monster.r_poisonResist += r_poisonResist; 
			monster.regenHp += regenHp; 
			monster.regenMp += regenMp;
			return true;
		}

		return false;
	}

	//*************** OVERRIDED METHODS ***************//
#region OverridedMethods
	protected override bool loadPrototypeData( JsonData jsonData )
	{
		try {
			// The base load must succeed first. Every key is optional, and a missing key keeps the
			// current value.
			if( base.loadPrototypeData( jsonData ) ) {

				IDictionary< string, JsonData > jsonObj = jsonData.AsObject;
				// A non-object payload returns false.
				if( jsonObj != null ) {
					
					if( jsonObj.ContainsKey("ac")) {
						this.ac = jsonObj["ac"].AsInt;
					}
					
					if( jsonObj.ContainsKey("r_dodgeChance")) {
						this.r_dodgeChance = jsonObj["r_dodgeChance"].AsInt;
					}
					
					if( jsonObj.ContainsKey("regenHp")) {
						this.regenHp = jsonObj["regenHp"].AsInt;
					}
					
					if( jsonObj.ContainsKey("regenMp")) {
						this.regenMp = jsonObj["regenMp"].AsInt;
					}
					
					if( jsonObj.ContainsKey("basePrice")) {
						this.basePrice = jsonObj["basePrice"].AsInt;
					}
					
					// The array is read by position as fire, ice, lightning, poison. An exception
					// here is caught and the method returns false, but fields assigned earlier
					// stay set.
					if( jsonObj.ContainsKey("r_elementalResist")) {
						List< JsonData > elementalResist = jsonObj["r_elementalResist"].AsArray;
						this.r_fireResist		= elementalResist[0].AsInt;					
						this.r_iceResist  	= elementalResist[1].AsInt;
						this.r_lightningResist  	= elementalResist[2].AsInt;
						this.r_poisonResist		= elementalResist[3].AsInt;
					}
					
					return true;
				}
			}	
		} catch( Exception e ) { 
			Utils.logError( "get exception: " + e  );		
		}

		return false;
	}


	public override JsonData toJSON()
	{
		JsonData jsonData = base.toJSON();

		// The type is stored as its integer value; parseJSON reads back the same keys.
		jsonData["type"] = new JsonData((int)this.type);
		jsonData["ac"] = new JsonData(this.ac);
		jsonData["r_dodgeChance"] = new JsonData(this.r_dodgeChance);
		jsonData["r_fireResist"] = new JsonData(this.r_fireResist);
		jsonData["r_iceResist"] = new JsonData(this.r_iceResist);
		jsonData["r_lightningResist"] = new JsonData(this.r_lightningResist);
		jsonData["r_poisonResist"] = new JsonData(this.r_poisonResist);
		jsonData["regenHp"] = new JsonData(this.regenHp);
		jsonData["regenMp"] = new JsonData(this.regenMp);

		return jsonData;
	}

	public override bool parseJSON( JsonData obj )
	{
		try {
			if( base.parseJSON( obj ) ) {
				// Unlike loadPrototypeData, every key is read unconditionally. Any exception is
				// logged and false is returned, possibly after some fields were already
				// overwritten.
				type = (Type)obj["type"].AsInt;
				ac = obj["ac"].AsInt;
				r_dodgeChance = obj["r_dodgeChance"].AsInt;
				r_fireResist = obj["r_fireResist"].AsInt;
				r_iceResist = obj["r_iceResist"].AsInt;
				r_lightningResist = obj["r_lightningResist"].AsInt;
				r_poisonResist = obj["r_poisonResist"].AsInt;
				regenHp = obj["regenHp"].AsInt;
				regenMp = obj["regenMp"].AsInt;
				
				return true;
			}
		} catch( Exception e ) { 
			Utils.logError( "get exception: " + e  );		
		}

		return false;
	}
#endregion OverridedMethods
}
