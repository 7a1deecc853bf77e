/*
 * Models an equippable weapon item: it builds instances from per-type JSON data, scales their
 * stats by level, quality and bonus factors, and prices and names them. It also transfers a
 * weapon's stats onto a monster that equips it. Creation runs in a fixed order: initWithType loads
 * the base values, then level and quality are set, then feedAttr multiplies the fields in place
 * and rolls quality bonuses, and evalPrice prices the result last. Because feedAttr scales
 * whatever the fields currently hold, upgrade and increaseExtraAttr first reload the base values
 * through initWithType so that factors do not compound. Prototypes skip random factors and the
 * random staff element, and are priced at half the level-scaled base price; toJSON and parseJSON
 * save and restore the finished stats.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;

public class Weapon : Item
{
    /// <summary>
    /// The numeric values matter: Unknown is 0 and the eight real types run from 1 to 8 in this
    /// order. getRandomType, getPrototypeList, the sprite file names and the saved "type" key all
    /// depend on these numbers, so reordering or inserting members changes all of them.
    /// </summary>
    public enum Type
    {
        Unknown,
        
        Sword,
        Axe,
        Bow,
        Staff,
        Maul,
        
        Spear,
        Dagger,
        Crossbow,
    }

    /// <summary>
    /// Must equal the number of real types after Unknown, since getRandomType and getPrototypeList
    /// count types with it.
    /// </summary>
    public const int TOTAL_TYPE = 8;
    /// <summary>
    /// Upper bound for upgrade and for the level loop in getPrototypeList.
    /// </summary>
    public const int MAX_LEVEL = 10;

    public const int BASE_PRICE = 100;
    public const int BASE_EXP = 100;
    public const float DISPLAY_SCALE = 0.7f;

    public const int SPEAR_MAX_TARGETS = 2;

    public Weapon.Type type;
    
    public string soundName;

    public int dmgMin;
    public int dmgMax;
    public int r_accuracy;
    public int r_attackSpeed;
    public int fireDmg;
    public int iceDmg;
    public int lightningDmg;
    public int poisonDmg;
    public int attackRange;
    public int r_criticalChance;
    public int r_stunChance;
    public int lifeSteal;

    /// <summary>
    /// How many targets an attack can hit; it is copied onto the monster as maxAttackNumber. It is
    /// loaded from "target_number" and stays 1 on a new weapon whose data lacks that key.
    /// </summary>
    public int targetNumber = 1;


    /// <summary>
    /// Creates a rolled weapon. An Unknown type is replaced by a random one, and an Unknown quality
    /// is decided by decideQuality. Passing bRandomFactors false skips decideFactors, which copy()
    /// uses. Level is set before feedAttr, which applies getAttrLevelFactor, and evalPrice runs
    /// last so it prices the scaled stats.
    /// </summary>
    public static Weapon getInstance(Weapon.Type type = Weapon.Type.Unknown, int level = 1, Quality quality = Quality.Unknown, bool bRandomFactors = true)
    {
        Weapon w = new Weapon();
        w.kind = Kind.Weapon;
        
        if (type == Weapon.Type.Unknown)
        {
            type = getRandomType();
        }
        // Loads the base stats; every later step works on these values.
        w.initWithType(type);
        
        w.level = level;
        
        if (quality == Quality.Unknown)
        {
            w.decideQuality();
        }
        else
        {
            w.quality = quality;
        }
        
        if (bRandomFactors)
        {
            w.decideFactors();
        }
        
        w.feedAttr();
        w.evalPrice();
        
        return w;
    }

    /// <summary>
    /// Sets the type and reloads the per-type base stats from game data, overwriting each field
    /// whose key is present; fields with no key keep their current values. Callers that rescale
    /// call this first so they start again from base values.
    /// </summary>
    void initWithType(Weapon.Type type)
    {
        this.type = type;
        
        JsonData data = GameManager.Instance.getWeaponBasicData(type);
        this.loadPrototypeData(data);
        
        this.baseCraftedExp = BASE_EXP;
        
        // A zero attack speed is replaced by Item.DEFAULT_DURABILITY because affectMonster divides
        // 1000 by this value.
        if (this.r_attackSpeed == 0)
        {
            Utils.logWarning("the weapon's attack speed is zero! weapon: " + this);
            this.r_attackSpeed = Item.DEFAULT_DURABILITY;
        }
    }

    //for subclass to override, but it's optional.
    public override void init()
    {
        // Reads the same per-type data as initWithType, but it indexes soundName and target_number
        // directly instead of checking for the keys first as loadPrototypeData does.
        JsonData data = GameManager.Instance.getWeaponBasicData(type);
        
        this.soundName      = data["soundName"].AsString;

        this.targetNumber   = data["target_number"].AsInt;
    }
    
    public override string ToString()
    {
        return "[Weapon: " + guid + "]["+type+"]["+filename+"]["+name+"]["+hp+"/"+mp+"]["+con+","+str+","+dex+","+inte+"] " +
            "dmg: " + dmgMin + "~" + dmgMax + ", accuracy: " + r_accuracy + ", r_attackSpeed: " + r_attackSpeed + ", elemental dmg: [" + fireDmg + "," + iceDmg + "," + lightningDmg + "," + poisonDmg + "], attackRange: " + attackRange + ", \nr_criticalChance: " + r_criticalChance + ", r_stunChance: " + r_stunChance + ", lifeSteal: " + lifeSteal;
    }
    
    /// <summary>
    /// Returns null for Unknown or for any value outside the eight listed types, so callers must
    /// handle a null name.
    /// </summary>
    public static string getDefaultNameByType(Weapon.Type type)
    {
        string result = null;
        switch(type)
        {
        case Weapon.Type.Sword:
            result = Utils.getString("S_WEAPON_NAME_SWORD");
            break;
            
        case Weapon.Type.Axe:
            result = Utils.getString("S_WEAPON_NAME_AXE");
            break;
            
        case Weapon.Type.Bow:
            result = Utils.getString("S_WEAPON_NAME_BOW");
            break;
            
        case Weapon.Type.Staff:
            result = Utils.getString("S_WEAPON_NAME_STAFF");
            break;
            
        case Weapon.Type.Maul:
            result = Utils.getString("S_WEAPON_NAME_MAUL");
            break;
            
        case Weapon.Type.Spear:
            result = Utils.getString("S_WEAPON_NAME_SPEAR");
            break;
            
        case Weapon.Type.Dagger:
            result = Utils.getString("S_WEAPON_NAME_DAGGER");
            break;
            
        case Weapon.Type.Crossbow:
            result = Utils.getString("S_WEAPON_NAME_CROSSBOW");
            break;
        }
        
        return result;
    }
    
    public override string getDefaultName()
    {
        return getDefaultNameByType(this.type);
    }
    
    /// <summary>
    /// Builds the catalogue level by level, and within each level in enum order from Sword to
    /// Crossbow. A level is used only if it lies in both 1..MAX_LEVEL and minLv..maxLv. With bAll
    /// false, only prototypes recorded as learned in GameData are kept. Example: minLv 2, maxLv 3
    /// and bAll true give 16 entries, Sword to Crossbow at level 2 and then at level 3.
    /// </summary>
    public static List<Weapon> getPrototypeList(bool bAll = false, int minLv = 1, int maxLv = Weapon.MAX_LEVEL)
    {
        List<Weapon> prototypes = new List<Weapon>();
        
        for (int i=1;i<=MAX_LEVEL;i++)
        {
            bool bExisted = (i >= minLv && i <= maxLv);
            if (bExisted)
            {
                for (int t=0;t<TOTAL_TYPE;t++)
                {
                    // Offsetting from Sword skips Unknown: t from 0 to 7 gives the values 1 to 8.
                    Weapon.Type type = (Weapon.Type)(Weapon.Type.Sword + t);
                    // The prototype is built before the learned check, so unlearned ones are built
                    // and then dropped.
                    Weapon prototype = getPrototype(type, i);
                    
                    if (bAll)
                    {
                        prototypes.Add(prototype);
                    }
                    else
                    {
                        bool bLearned = GameData.instance.isLearnedWeaponPrototype(type, i);
                        if (bLearned)
                        {
                            prototypes.Add(prototype);
                        }
                    }
                }
            }
        }
        
        return prototypes;
    }
    
    /// <summary>
    /// Builds a catalogue weapon. bPrototype makes feedAttr skip the random staff element,
    /// decideFactors is never called, and the price is set directly instead of through evalPrice.
    /// </summary>
    public static Weapon getPrototype(Weapon.Type type, int level)
    {
        Weapon w = new Weapon();
        w.bPrototype = true;
        
        w.kind = Kind.Weapon;
        
        w.initWithType(type);
        
        w.level = level;
        
        w.feedAttr();
        
        // Half of the level-scaled base price: with basePrice 100 and a level factor of 1.5, the
        // price is 75.
        w.price = Mathf.RoundToInt(w.basePrice * w.getPriceLevelFactor() / 2.0f);
        
        return w;
    }
    
    public static Weapon.Type getRandomType()
    {
        // The +1 steps past Unknown (0): a draw of 0 gives Sword (1) and a draw of 7 gives
        // Crossbow (8).
        int index = Utils.randomInt(Weapon.TOTAL_TYPE) + 1;
        
        return (Weapon.Type)index;
    }
    
    public override float getDisplayScale()
    {
        return Weapon.DISPLAY_SCALE;
    }
    
    /// <summary>
    /// Passing false avoids random factors, but getInstance still runs feedAttr, which can roll
    /// quality bonuses and a staff element. The explicit assignments below replace those results
    /// for every stat they list. soundName and targetNumber are not copied here; the new weapon
    /// gets them from its type data through getInstance.
    /// </summary>
    public Weapon copy()
    {
        Weapon w = Weapon.getInstance(this.type, this.level, this.quality, false);
        
        this.copyAttr(w);
        
        w.dmgMin     = this.dmgMin;
        w.dmgMax     = this.dmgMax;
        w.r_accuracy = this.r_accuracy;
        w.r_attackSpeed  = this.r_attackSpeed;
        w.fireDmg       = this.fireDmg;
        w.iceDmg        = this.iceDmg;
        w.lightningDmg  = this.lightningDmg;
        w.poisonDmg     = this.poisonDmg;
        w.attackRange   = this.attackRange;
        w.r_criticalChance   = this.r_criticalChance;
        w.r_stunChance       = this.r_stunChance;
        w.lifeSteal      = this.lifeSteal;
        
        return w;
    }
    
    /// <summary>
    /// Works only below MAX_LEVEL; at the cap it just logs a warning. After base.upgrade, the stats
    /// are reloaded from base data and the additional attributes are upgraded. They are then
    /// rescaled with feedAttr(true, false), so no new quality bonuses are rolled. The price is
    /// forced to recompute because evalPrice otherwise keeps a non-zero price.
    /// </summary>
    public override void upgrade()
    {
        if (this.level < Weapon.MAX_LEVEL)
        {
            base.upgrade();
            
            // Without this reload, feedAttr would multiply values that are already scaled and
            // compound the factors.
            this.initWithType(this.type);
            
            this.upgradeAdditionalAttrs();
            
            this.feedAttr(true, false);
            
            this.evalPrice(true);
        }
        else
        {
            MyJsonObject.logWarning("this item cannot be upgraded any more.");
        }
    }
    
    /// <summary>
    /// Same rebuild pipeline as upgrade but with no level check: reload the base data, upgrade the
    /// additional attributes, rescale without quality rolls, and force a new price.
    /// </summary>
    public override void increaseExtraAttr(float val)
    {
        base.increaseExtraAttr(val);
        
        this.initWithType(this.type);
        
        this.upgradeAdditionalAttrs();
        
        this.feedAttr(true, false);  
        
        this.evalPrice(true);
    }
    
    /// <summary>
    /// Builds the display name as optional epic, elemental and offensive adjectives followed by the
    /// name, in that order. Each non-empty adjective gets a trailing space except in Asian
    /// languages, so three adjectives give "A B C name" and none gives just the name. Only Epic
    /// quality asks for an epic adjective.
    /// </summary>
    public override string generateName()
    {
        string epicAdjStr     = string.Empty;
        string elementalAdjStr     = string.Empty;
        string offensiveAdjStr     = string.Empty;
        
        if (quality == Quality.Epic)
        {
            epicAdjStr = getEpicAdjString();
        }
        
        elementalAdjStr = getElementalAdjString();
        
        offensiveAdjStr = getOffensiveAdjString();
        
        string result = string.Empty;
        
        if (epicAdjStr != string.Empty) 
        {
            result += epicAdjStr;
            
            if (!GameData.isAsiaLanguage)
            {
                result += " ";
            }
        }
        
        if (elementalAdjStr != string.Empty) 
        {
            result += elementalAdjStr;
            
            if (!GameData.isAsiaLanguage)
            {
                result += " ";
            }
        }
        
        if (offensiveAdjStr != string.Empty) 
        {
            result += offensiveAdjStr;
            
            if (!GameData.isAsiaLanguage)
            {
                result += " ";
            }
        }  
        
        result += name;
        
        return result;
    }
    
    /// <summary>
    /// An attackRange of 1 or less counts as melee; 2 or more counts as ranged.
    /// </summary>
    public bool isRangedWeapon()
    {
        return attackRange >= 2;
    }
    
    public bool isStaff
    {
        get
        {
            return this.type == Weapon.Type.Staff;
        }
    }
    
    /// <summary>
    /// Picks the largest positive elemental damage. Comparisons are strict and run Fire, Ice,
    /// Lightning, Poison, so ties go to the earlier element: fire 5 and ice 5 give Fire. If all
    /// four are zero or below, the result is Unknown.
    /// </summary>
    public Const.ElementalType getPrimaryElementalType()
    {
        Const.ElementalType prim = Const.ElementalType.Unknown;
        
        int maxDmg = 0;
        if (this.fireDmg > maxDmg)
        {
            prim = Const.ElementalType.Fire;
            maxDmg = this.fireDmg;
        }
        if (this.iceDmg > maxDmg)
        {
            prim = Const.ElementalType.Ice;
            maxDmg = this.iceDmg;
        }
        if (this.lightningDmg > maxDmg)
        {
            prim = Const.ElementalType.Lightning;
            maxDmg = this.lightningDmg;
        }
        if (this.poisonDmg > maxDmg)
        {
            prim = Const.ElementalType.Poison;
            maxDmg = this.poisonDmg;
        }
        
        return prim;
    }
    
    public override string getSpriteFilename()
    {
        return getSpriteFilenameByTypeAndLevel(this.type, this.level);
    }
    
    /// <summary>
    /// Uses the numeric type value, so a level 2 Bow maps to "weapon_3_2".
    /// </summary>
    public static string getSpriteFilenameByTypeAndLevel(Weapon.Type type, int level)
    {
        return "weapon_" + ((int)type) + "_" + level;
    }
    
    public override Sprite getSprite()
    {
        return getSpriteByTypeAndLevel(this.type, this.level);
    }
    
    public static Sprite getSpriteByTypeAndLevel(Weapon.Type type, int level)
    {
        string filename = getSpriteFilenameByTypeAndLevel(type, level);
        
        return Utils.getSpriteFromSheet(filename, "items_atlas");
    }

    /// <summary>
    /// Maps the weapon type to its mastery skill and adds the skill's effect value, read as a
    /// percentage, to extraFactor: an effect of 15 adds 0.15. Only extraFactor changes here; the
    /// stats show it the next time feedAttr runs, since feedAttr multiplies by mainAttrFactor plus
    /// extraFactor. An Unknown type leaves extraFactor unchanged.
    /// </summary>
    public override void affectByPlayerSkill()
    {
        PlayerSkill.Type skillType = PlayerSkill.Type.Unknown;
        switch (this.type)
        {
        case Weapon.Type.Sword:
            skillType = PlayerSkill.Type.Sword_Master;
            break;
        
        case Weapon.Type.Axe:
            skillType = PlayerSkill.Type.Axe_Master;
            break;
            
        case Weapon.Type.Bow:
            skillType = PlayerSkill.Type.Bow_Master;
            break;
            
        case Weapon.Type.Staff:
            skillType = PlayerSkill.Type.Staff_Master;
            break;
            
        case Weapon.Type.Maul:
            skillType = PlayerSkill.Type.Maul_Master;
            break;
            
        case Weapon.Type.Spear:
            skillType = PlayerSkill.Type.Spear_Master;
            break;
            
        case Weapon.Type.Dagger:
            skillType = PlayerSkill.Type.Dagger_Master;
            break;
            
        case Weapon.Type.Crossbow:
            skillType = PlayerSkill.Type.Crossbow_Master;
            break;
        }
        
        if (skillType != PlayerSkill.Type.Unknown)
        {
            PlayerSkill skill = PlayerSkill.getInstance(skillType);
            
            int percentVal = skill.getEffectValue();
            
            this.extraFactor += percentVal / 100.0f;
        }
    }

    /// <summary>
    /// Scales the currently loaded stats in place, so it must follow a fresh initWithType; calling
    /// it twice without a reload compounds the factors. The base call always receives true for
    /// quality, while the quality rolls in this override still obey bConsiderQuality.
    /// </summary>
    public override void feedAttr(bool bConsiderLevel = true, bool bConsiderQuality = true)
    {
        base.feedAttr(bConsiderLevel, true);//we will consider quality here.
        
        float lvFactor = bConsiderLevel ? this.getAttrLevelFactor() : 1.0f;
        // Damage values get both the quality-related factors and the level factor. With
        // mainAttrFactor 1.0, extraFactor 0.15 and a level factor of 2.0, finalFactor is 2.3, so a
        // dmgMin of 10 becomes 23.
        float finalFactor = (mainAttrFactor + extraFactor) * lvFactor;
        
        this.dmgMin     = Mathf.RoundToInt(finalFactor * this.dmgMin);
        this.dmgMax     = Mathf.RoundToInt(finalFactor * this.dmgMax);
        this.fireDmg    = Mathf.RoundToInt(finalFactor * this.fireDmg);
        this.iceDmg     = Mathf.RoundToInt(finalFactor * this.iceDmg);
        this.lightningDmg       = Mathf.RoundToInt(finalFactor * this.lightningDmg);
        this.poisonDmg          = Mathf.RoundToInt(finalFactor * this.poisonDmg);
        
        //consider the quality...
        this.r_accuracy          = Mathf.RoundToInt((mainAttrFactor + extraFactor) * this.r_accuracy);
        // Accuracy and these rate stats skip the level factor, so only the main and extra factors
        // change them.
        this.r_criticalChance    = Mathf.RoundToInt((mainAttrFactor + extraFactor) * this.r_criticalChance);
        this.r_stunChance        = Mathf.RoundToInt((mainAttrFactor + extraFactor) * this.r_stunChance);
        this.lifeSteal           = Mathf.RoundToInt((mainAttrFactor + extraFactor) * this.lifeSteal);

        // A non-prototype staff turns its physical damage into elemental damage. One element
        // chosen at random is overwritten, not added to, with the scaled dmgMin, and then both
        // physical values become zero. Prototypes skip this step and so show no random element.
        if (isStaff && !this.bPrototype)
        {
            //NOTE: the basic damage of staff depend on the primary elemental, let's choose the dmgMin only.
            Const.ElementalType elem = (Const.ElementalType)(Const.ElementalType.Fire + Utils.randomInt(4));
            switch (elem)
            {
            case Const.ElementalType.Fire:
                this.fireDmg = this.dmgMin;
                break;
                
            case Const.ElementalType.Ice:
                this.iceDmg = this.dmgMin;
                break;
                
            case Const.ElementalType.Lightning:
                this.lightningDmg = this.dmgMin;
                break;
                
            case Const.ElementalType.Poison:
                this.poisonDmg = this.dmgMin;
                break;
            }

            this.dmgMin = this.dmgMax = 0;
        }

        // The tiers stack because each check uses >=. A weapon passing all three checks gets three
        // coin-flip rolls between an elemental and an offensive bonus, one more guaranteed
        // offensive bonus, and two feedExtraAttr calls. A weapon passing only the first check gets
        // a single roll.
        if (bConsiderQuality)
        {
            if (quality >= Quality.Magic)
            {
                if (Utils.chance(50))
                {
                    feedElementalDamage();
                }
                else
                {
                    feedOffensiveAttr();
                }
            }
            if (quality >= Quality.Rare)
            {
                if (Utils.chance(50))
                {
                    feedElementalDamage();
                }
                else
                {
                    feedOffensiveAttr();
                }
                
                feedExtraAttr();
            }
            if (quality >= Quality.Epic)
            {
                if (Utils.chance(50))
                {
                    feedElementalDamage();
                }
                else
                {
                    feedOffensiveAttr();
                }
                
                feedOffensiveAttr();
                
                feedExtraAttr();
            }
        }
        
        //adjust additinal attr.
        calculateAdditionalAttrs();

        //NOTE: update the name.
        this.name       = generateName();
        
        // The caps run after the additional attributes and the renaming, so they bound the final
        // values. Accuracy and critical chance are capped at Item.DEFAULT_DURABILITY and stun
        // chance at 800; no lower bound is enforced.
        if (this.r_accuracy > Item.DEFAULT_DURABILITY)
        {
            this.r_accuracy = Item.DEFAULT_DURABILITY;
        }
        if (this.r_criticalChance > Item.DEFAULT_DURABILITY)
        {
            this.r_criticalChance = Item.DEFAULT_DURABILITY;
        }
        if (this.r_stunChance > 800)
        {
            this.r_stunChance = 800;
        }
    }
    
    /// <summary>
    /// A null attr only logs a warning. For the listed types, the value is added to the weapon's
    /// current stat after the base handling; any other type changes only what
    /// base.adjustByAdditionalAttr handles.
    /// </summary>
    protected override void adjustByAdditionalAttr(ItemAttr attr)
    {
        if (attr != null)
        {
            base.adjustByAdditionalAttr(attr);
            
            switch (attr.type)
            {
            case ItemAttr.Type.CriticalChance:
                this.r_criticalChance += attr.value;
                break;
                
            case ItemAttr.Type.StunChance:
                this.r_stunChance += attr.value;
                break;
                
            case ItemAttr.Type.LifeSteal:
                this.lifeSteal += attr.value;
                break;
                
            case ItemAttr.Type.FireDmg:
                this.fireDmg += attr.value;
                break;
                
            case ItemAttr.Type.IceDmg:
                this.iceDmg += attr.value;
                break;
                
            case ItemAttr.Type.LightningDmg:
                this.lightningDmg += attr.value;
                break;
                
            case ItemAttr.Type.PoisonDmg:
                this.poisonDmg += attr.value;
                break;
            }
        }
        else
        {
            Utils.logWarning("the attr parameter is null!");
        }
    }
    
    /// <summary>
    /// should be called after one of attribute changed.
    /// </summary>
    public override int evalPrice(bool bForce = false)
    {
        // A non-zero price is kept unless bForce is set, which is why upgrade and
        // increaseExtraAttr force it. The price is basePrice times the attribute, level and
        // durability factors: 100 × 1.2 × 1.5 × 1.0 = 180.
        if (this.price == 0 || bForce)
        {
            float factor = getPriceAttrFactor() * getPriceLevelFactor() * getPriceDurabilityFactor();
            
            this.price = Mathf.RoundToInt(this.basePrice * factor);
        }
        
        return this.price;
    }
    
    public override int getRequiredLevel()
    {
        // Level 1 needs level 0 and each further level adds 10, so level 10 needs 90.
        int lv = (this.level - 1) * 10;
        return lv;
    }
 
    /// <summary>
    /// Applies the weapon only when the base call accepts the monster; otherwise it returns false
    /// and changes nothing here. Every weapon value is scaled by the monster's familiarity ratio.
    /// </summary>
    public override bool affectMonster(Monster monster)
    {
        if (base.affectMonster(monster))
        {
            float ratio = monster.getEquippedWeaponFamiliarFactor();
            
            int my_dmgMin = Mathf.RoundToInt(this.dmgMin * ratio);
            int my_dmgMax = Mathf.RoundToInt(this.dmgMax * ratio);
            
            // Converts the monster's own damage to a per-turn amount before the weapon damage is
            // added. Attack speed 500 gives 2.0 attacks, so monster damage 5..8 becomes 10..16. A
            // weapon with 10..20 at ratio 0.8 then adds 8..16, for a total of 18..32. initWithType
            // replaces a zero speed, which this division needs.
            float attackCountInTurn = 1000.0f / this.r_attackSpeed;
            int monst_dmgMin = Mathf.RoundToInt(monster.dmgMin * attackCountInTurn);
            int monst_dmgMax = Mathf.RoundToInt(monster.dmgMax * attackCountInTurn);
            
            // Damage, accuracy, target count, attack speed and range replace the monster's values.
            // Elemental damage, critical and stun chances and life steal are added to them
            // instead.
            monster.dmgMin = monst_dmgMin + my_dmgMin;
            monster.dmgMax = monst_dmgMax + my_dmgMax;
            
            monster.maxAttackNumber = this.targetNumber;
            
            monster.r_accuracy = Mathf.RoundToInt(this.r_accuracy * ratio);
            monster.r_attackSpeed = monster.calculateAttackSpeed(this.r_attackSpeed);
            
            monster.fireDmg += Mathf.RoundToInt(this.fireDmg * ratio);
            monster.iceDmg += Mathf.RoundToInt(this.iceDmg * ratio);
            monster.lightningDmg += Mathf.RoundToInt(this.lightningDmg * ratio);
            monster.poisonDmg += Mathf.RoundToInt(this.poisonDmg * ratio);
            
            monster.attackRange = this.attackRange;
            
            monster.r_criticalChance += Mathf.RoundToInt(this.r_criticalChance * ratio);
            
            monster.r_stunChance += Mathf.RoundToInt(this.r_stunChance * ratio);

            monster.lifeSteal += Mathf.RoundToInt(this.lifeSteal * ratio);            
            
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Every key is optional, and a missing key leaves that field unchanged. An exception is logged
    /// and returns false, keeping any fields assigned before it. The method also returns false when
    /// the base load fails or the data is not an object.
    /// </summary>
    protected override bool loadPrototypeData(JsonData jsonData)
    {
        try
        {
            if (base.loadPrototypeData(jsonData))
            {
                IDictionary<string, JsonData> dict = jsonData.AsObject;
                
                if (dict != null)
                {
                    if (dict.ContainsKey("soundName")) this.soundName      = dict["soundName"].AsString;
             
                    if (dict.ContainsKey("target_number")) this.targetNumber = dict["target_number"].AsInt;

                    if (dict.ContainsKey("dmg"))
                    {
                        // "dmg" is a two-element array, [min, max].
                        List<JsonData> range = dict["dmg"].AsArray;
                        this.dmgMin = range[0].AsInt;
                        this.dmgMax = range[1].AsInt;
                    }

                    if (dict.ContainsKey("r_accuracy")) this.r_accuracy = dict["r_accuracy"].AsInt;

                    if (dict.ContainsKey("r_attackSpeed")) this.r_attackSpeed = dict["r_attackSpeed"].AsInt;

                    if (dict.ContainsKey("attackRange")) this.attackRange = dict["attackRange"].AsInt;
                    if (dict.ContainsKey("r_criticalChance")) this.r_criticalChance = dict["r_criticalChance"].AsInt;
                    if (dict.ContainsKey("r_stunChance")) this.r_stunChance = dict["r_stunChance"].AsInt;

                    if (dict.ContainsKey("lifeSteal")) this.lifeSteal = dict["lifeSteal"].AsInt;
                    
                    if (dict.ContainsKey("elementalDmg"))
                    {
                        // The "elementalDmg" array is ordered fire, ice, lightning, poison.
                        List<JsonData> elem = dict["elementalDmg"].AsArray;
                        fireDmg         = elem[0].AsInt;
                        iceDmg          = elem[1].AsInt;
                        lightningDmg    = elem[2].AsInt;
                        poisonDmg       = elem[3].AsInt;
                    }

                    // The base price is fixed at 100 for every type, whatever the data holds.
                    this.basePrice = 100;
                    
                    return true;
                }
            }
        }
        catch (Exception e)
        {
            Utils.logError("get exception: " + e);
        }
        
        return false;
    }
    

    /// <summary>
    /// Writes the finished, already-scaled stats, so parseJSON restores them without rescaling.
    /// soundName and targetNumber are not among the keys written.
    /// </summary>
    public override JsonData toJSON()
    {
        JsonData data = base.toJSON();
        
        data["type"]        = new JsonData((int)this.type);
        data["dmgMin"]      = new JsonData(this.dmgMin);
        data["dmgMax"]      = new JsonData(this.dmgMax);
        data["r_accuracy"]      = new JsonData(this.r_accuracy);
        data["r_attackSpeed"]       = new JsonData(this.r_attackSpeed);
        data["fireDmg"]     = new JsonData(this.fireDmg);
        data["iceDmg"]      = new JsonData(this.iceDmg);
        data["lightningDmg"]        = new JsonData(this.lightningDmg);
        data["poisonDmg"]           = new JsonData(this.poisonDmg);
        data["attackRange"]         = new JsonData(this.attackRange);
        data["r_criticalChance"]         = new JsonData(this.r_criticalChance);
        data["r_stunChance"]             = new JsonData(this.r_stunChance);
        data["lifeSteal"]            = new JsonData(this.lifeSteal);

        return data;
    }
    
    /// <summary>
    /// Reads back every key that toJSON writes. A failure on any of them is caught and logged and
    /// returns false, with earlier fields already changed. The type value is cast without a range
    /// check.
    /// </summary>
    public override bool parseJSON(JsonData obj)
    {
        try
        {
            if (base.parseJSON(obj))
            {
                this.type       = (Weapon.Type)(obj["type"].AsInt);
                this.dmgMin     = obj["dmgMin"].AsInt;
                this.dmgMax     = obj["dmgMax"].AsInt;
                this.r_accuracy     = obj["r_accuracy"].AsInt;
                this.r_attackSpeed      = obj["r_attackSpeed"].AsInt;
                this.fireDmg        = obj["fireDmg"].AsInt;
                this.iceDmg         = obj["iceDmg"].AsInt;
                this.lightningDmg       = obj["lightningDmg"].AsInt;
                this.poisonDmg          = obj["poisonDmg"].AsInt;
                this.attackRange        = obj["attackRange"].AsInt;
                this.r_criticalChance        = obj["r_criticalChance"].AsInt;
                this.r_stunChance            = obj["r_stunChance"].AsInt;
                this.lifeSteal           = obj["lifeSteal"].AsInt;
                
                return true;
            }
        }
        catch (Exception e)
        {
            Utils.logError("get exception: " + e);
        }
        
        return false;
    }
}
