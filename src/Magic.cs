/*
 * Builds spells from a type and a level and casts them for a monster. getInstance resolves the
 * type (random when Unknown), derives its kind and name, then fills the base stats from
 * GameManager JSON through loadPrototypeData. The level is applied later, by the level-factor and
 * mana-cost methods. perform checks mana, charges non-player casters, turns the caster's skill
 * into a multiplier and dispatches to the matching MagicSystem routine. The enum numbering in
 * bands of 1, 101 and 201 is shared by the random picker, the type lists and getKindByType.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class Magic
{
	private const bool SHOW_DEBUG_LOG = false;

    public const int MAX_LEVEL = 5;

    public const int TOTAL_TYPE = 13;

    public const int TOTAL_DESTRUCTIVE_TYPE = 5;

    public const int TOTAL_POSTIVE_TYPE = 4;

    public const int TOTAL_SUMMON_TYPE = 4;

    public enum Type
    {
        Unknown = 0,
        // Destructive
        Arrow_Rain = 1,
        Meteor =  2,
        Icicle =  3,
        Chain_Lightning =  4,
        Swarm = 5,
        // Positive
        Heal = 101,
        Cure_Chain =  102,
        Rejuvenation =  103,
        Resurrect = 104,
        // Summon
        Summon_Bat = 201,
        Summon_Imp = 202,
        Summon_Hellhound = 203,
        Summon_Dragon = 204,
    }
    public enum Kind
    {
        Unknown = 0,
        Destructive = 1,
        Postive = 2,
        Summon = 3,
    }

    public MagicSystem magicSystem;

    public Kind kind;

    public Type type;

    public string name;

    public string filename;

    public int level;

    /// <summary>
    /// Stays 9999 if loadPrototypeData throws before reaching mana_cost, so an unloaded spell costs
    /// far more mana than usual.
    /// </summary>
    public int manaCost = 9999;

    public int targetNumber;

    public float range;

    public float effectFactor;

    public int effectTime;

    public int cooldownTime;

    public Magic()
    {}

    public static Magic.Type getRandomType ()
    {
        // Under 33 picks a destructive spell, under 66 a positive one, otherwise a summon; the
        // offsets +1, +101 and +201 land on each band's first enum value, e.g. randomInt(5)
        // returning 2 gives 3, Icicle.
        int r = Utils.randomInt (100);

        int ret = 0;
        if (r < 33) {
            ret = Utils.randomInt (TOTAL_DESTRUCTIVE_TYPE)+1;
        } else if (r < 66) {
            ret = Utils.randomInt (TOTAL_POSTIVE_TYPE)+100+1;
        } else {
            ret = Utils.randomInt (TOTAL_SUMMON_TYPE)+200+1;
        }

        return (Magic.Type)ret;
    }

    public static Magic getInstance(Magic.Type type, int aLevel = 1)
    {
		Magic one = new Magic ();
        // Unknown means "any": a random type is drawn before loading data.
        if (type == Magic.Type.Unknown) {
            type = Magic.getRandomType();
        }

        one.initWithType (type);
        // Level is set after initWithType, so the loaded stats are level-1 base values and scaling
        // happens in getLevelFactor and getActualManaCost.
        one.level = aLevel;
        return one;
    }

    public static List<Magic.Type> getDestructiveTypes()
    {
        List<Magic.Type> ret = new List<Magic.Type>();
        // Casting i+1 relies on destructive types being numbered 1..TOTAL_DESTRUCTIVE_TYPE without
        // gaps; adding a type needs both the enum and the constant updated. The same holds for the
        // positive and summon lists.
        for (int i = 0; i < TOTAL_DESTRUCTIVE_TYPE; i++) {
            Magic.Type type = (Magic.Type)(1 + i);
            ret.Add(type);
        }
        return ret;
    }

    public static List<Magic.Type> getPositiveTypes()
    {
        List<Magic.Type> ret = new List<Magic.Type>();
        for (int i = 0; i < TOTAL_POSTIVE_TYPE; i++) {
            Magic.Type type = (Magic.Type)(101 + i);
            ret.Add(type);
        }
        return ret;
    }

    public static List<Magic.Type> getSummonTypes()
    {
        List<Magic.Type> ret = new List<Magic.Type>();
        for (int i = 0; i < TOTAL_SUMMON_TYPE; i++) {
            Magic.Type type = (Magic.Type)(201 + i);
            ret.Add(type);
        }
        return ret;
    }

    public static List<Magic.Type> getAllTypes()
    {
        List<Magic.Type> ret = new List<Magic.Type>();
        ret.AddRange(getDestructiveTypes());
        ret.AddRange(getPositiveTypes());
        ret.AddRange(getSummonTypes());

        return ret;
    }

    private void initWithType(Magic.Type type)
    {
        this.type = type;
        this.kind = Magic.getKindByType (type);
        this.name = Magic.getNameByType (type);
		
        // The JSON for this type comes from GameManager; the result of loadPrototypeData is not
        // checked, so a failed load leaves default fields.
        JsonData jsonobj = Singleton<GameManager>.Instance.getMagicBasicData (type);

        loadPrototypeData (jsonobj);
    }

    public override string ToString()
    {
        return "[Magic: " + type + "]["+ kind + "] name: " + name + ", filename: " + filename + ", level: " + level
        + ", mana cost: " + manaCost + ", range: " + range
        + ", targetNumber: " + targetNumber + ", effectFactor: " + effectFactor
        + ", effectTime: " + effectTime;
    }

    public static string getNameByType(Magic.Type aType)
    {
        return Utils.getString("S_MAGIC_"+(int)aType);
    }

    public string getDescription()
    {
        float factor = kind == Kind.Summon ? getLevelFactorForSummon() : getLevelFactor();
        string key = "S_MAGIC_DESC_"+(int)type;
        string value = null;

        // Chain spells pass the base percent and the level percent separately, five arguments,
        // while the others pass one combined percent. E.g. effectFactor 0.4 at level 3 gives
        // factor 2.0 and a shown value of 80.
        if (type == Magic.Type.Chain_Lightning || type == Magic.Type.Cure_Chain) {
            int roundEffectFactor = Mathf.RoundToInt(effectFactor * 100);
            int roundLevelFactor = Mathf.RoundToInt(factor * 100);
            value = Utils.getString(key, targetNumber, range, roundEffectFactor, effectTime, roundLevelFactor);
        } else {
            int roundActualEffectFactor = Mathf.RoundToInt(effectFactor * factor * 100);
            value = Utils.getString(key, targetNumber, range, roundActualEffectFactor, effectTime);
        }
        return value;
    }

    public static Kind getKindByType(Magic.Type type)
    {
        // Band boundaries mirror the enum: 1..100 destructive, 101..200 positive, 201 and up
        // summon; 0 and negatives are Unknown.
        if ((int)type >=1 && (int)type < 101) {
            return Kind.Destructive;
        }
        else if ((int)type >= 101 && (int)type < 201) {
            return Kind.Postive;
        }
        else if ((int)type >= 201) {
            return Kind.Summon;
        }
        return Kind.Unknown;
    }

    public float getLevelFactor()
    {
        // Adds 50% per level above 1: level 1 is 1.0, level 5 is 3.0.
        return 1f + 0.5f*(level - 1);
    }

    public float getLevelFactorForSummon()
    {
        // Summons scale more slowly, 10% per level: level 5 gives 1.4.
        return 1f + 0.10f*(level - 1);
    }

    public int getActualManaCost()
    {
        // Cost grows 80% per level above 1; e.g. manaCost 10 at level 3 is 10 × 2.6 = 26.
        float factor = 1f + 0.8f*(level - 1);
        int ret = Mathf.RoundToInt(manaCost*factor);

        return ret;
    }

    public string getIconName()
    {
        return "icon_magic_"+filename;
    }

    public bool isAbleToCast(MonsterSprite master)
    {
        if (master != null) {
            // The player may always cast regardless of mana; a null master can never cast.
            if (master.dataobj.mp >= this.getActualManaCost() || master.dataobj.type == Monster.Type.Player) {
                return true;
            }
        }
        return false;
    }

    // perform the magic
    public bool perform(MonsterSprite master, MonsterSprite target = null)
    {
        if (master == null) {
            Utils.logWarning("there is no master existed!");
            return false;
        }
        if (this.isAbleToCast (master)) {

            // normal monster
            if (master.dataobj.type != Monster.Type.Player) {

                int actualManaCost = this.getActualManaCost ();

                master.dataobj.mp -= actualManaCost;
            }

            float factor = 1f;
            float factorForSummon = 1f;
            float factorForHeal = 1f;

            // A skill has one type, so at most one of the three multipliers leaves 1; e.g.
            // effectPoints 25 gives 1.25.
            if (master.dataobj.skill != null && master.dataobj.skill.type == Skill.Type.Warlock) {
                factor = 1f + master.dataobj.skill.effectPoints/100f;
            }
            if (master.dataobj.skill != null && master.dataobj.skill.type == Skill.Type.Healer) {
                factorForHeal = 1f + master.dataobj.skill.effectPoints/100f;
            }
            if (master.dataobj.skill != null && master.dataobj.skill.type == Skill.Type.Summoner) {
                factorForSummon = 1f + master.dataobj.skill.effectPoints/100f;
            }

            // magicSystem is not assigned by getInstance, so the caller must set it before
            // perform.
            switch(type) {
            case Magic.Type.Arrow_Rain:
                magicSystem.performArrowRain(master, this, factor);
                break;
            case Magic.Type.Meteor:
                magicSystem.performMeteor(master, this, factor);
                break;
            case Magic.Type.Icicle:
                magicSystem.performIcicle(master, this, factor);
                break;
            case Magic.Type.Chain_Lightning:
                magicSystem.performChainLightning(master, this, factor);
                break;
            case Magic.Type.Swarm:
                magicSystem.performSwarm(master, this, factor);
                break;

            case Magic.Type.Heal:
                magicSystem.performHeal(master, this, factorForHeal);
                break;
            case Magic.Type.Cure_Chain:
                magicSystem.performCureChain(master, this, factorForHeal);
                break;
            case Magic.Type.Rejuvenation:
                magicSystem.performRejuvenation(master, this, factorForHeal);
                break;
            case Magic.Type.Resurrect:
                magicSystem.performResurrect(master, this, factorForHeal);
                break;

            case Magic.Type.Summon_Bat:
                magicSystem.performSummonBat(master, this, factorForSummon);
                break;
            case Magic.Type.Summon_Imp:
                magicSystem.performSummonImp(master, this, factorForSummon);
                break;
            case Magic.Type.Summon_Hellhound:
                magicSystem.performSummonHellhound(master, this, factorForSummon);
                break;
            case Magic.Type.Summon_Dragon:
                magicSystem.performSummonDragon(master, this, factorForSummon);
                break;
            }

            return true;
        }
        return false;
    }

    public bool loadPrototypeData(JsonData jsonobj)
    {
        try {

            // Fields are read in order; a missing key throws partway, leaving earlier fields set
            // and later ones at their defaults, and the method returns false.
            this.filename = (string)jsonobj["filename"].AsString;
            this.manaCost = (int)jsonobj["mana_cost"].AsInt;
            this.targetNumber = (int)jsonobj["target_number"].AsInt;
            this.range = (float)jsonobj["range"].AsFloat;
            this.effectFactor = (float)jsonobj["effect_factor"].AsFloat;
            this.effectTime = (int)jsonobj["effect_time"].AsInt;
            this.cooldownTime = (int)jsonobj["cooldown_time"].AsInt;

            return true;
        }
        catch (System.Exception ex)
        {
            Utils.logError("get exception: " + ex);
        }
        return false;
    }
}
