/*
 * Models a monster's skill: its type picks the behaviour, while cooldown, duration and effect
 * points come from prototype JSON fetched through GameManager when init runs. getInstance sets
 * type and owner, replacing Unknown with a random type, and then calls init, so instances made
 * there carry the loaded numbers. During battle perform applies the skill to the caster's sprite,
 * its friends or its enemies through MonsterSprite.affectEffect and reports whether it counted as
 * a killer move.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;


//
// monster's skill
//
public class Skill {
    /// <summary>
    /// Active types are numbered 1 to 8 and passive ones 101 to 113; these counts, and TOTAL_TYPE
    /// of 21, drive the offsets in getAllTypeList and getRandomType, so they must track the enum.
    /// </summary>
    public const int TOTAL_ACTIVE_TYPE = 8;
    public const int TOTAL_PASSIVE_TYPE = 13;
    public const int TOTAL_TYPE = TOTAL_ACTIVE_TYPE + TOTAL_PASSIVE_TYPE;

    /// <summary>
    /// Aura effects use this duration instead of the prototype's duration.
    /// </summary>
    public const int AURA_DURATION = 3;


	public Type type;
    public int cooldown;
    public int duration;
    public int effectPoints;
    public Monster owner;
	

	public Skill() {}

    
	public static Skill getInstance(Type aType, Monster aOwner) {
        Skill instance = new Skill();

        // unknown type, then means randomly
        if (Type.Unknown == aType) {
            // Unknown works as a request for a random skill.
            aType = getRandomType();
        }

        instance.type = aType;
        instance.owner = aOwner;
        instance.init();

        return instance;
	}

    /// <summary>
    /// Builds every skill type by offset rather than by enum lookup: indices 0 to 7 become 1 to 8,
    /// and 0 to 12 in the second loop become 101 to 113.
    /// </summary>
    public static List<Type> getAllTypeList() {
        List<Type> allTypeList = new List<Type>();

        // active
        for (int i = 0; i < TOTAL_ACTIVE_TYPE; i++) {
            Type type = (Type)(1 + i);
            allTypeList.Add(type);
        }

        // passive
        for (int i = 0; i < TOTAL_PASSIVE_TYPE; i++) {
            Type type = (Type)(101 + i);
            allTypeList.Add(type);
        }

        return allTypeList;
    }


    public static Type getRandomType() {
        Type type = Type.Unknown;

        // A draw below TOTAL_ACTIVE_TYPE maps to an active type and the rest to passive ones; for
        // example r = 3 gives 4 (WarRoar) and r = 10 gives 101 + 2 = 103 (Batter).
        int r = Utils.randomInt(TOTAL_TYPE);

        if (r < TOTAL_ACTIVE_TYPE) {
            type = (Type)(1 + r);
        }
        else {
            type = (Type)(101 + (r - TOTAL_ACTIVE_TYPE));
        }

        return type;
    }


    // init
    public void init() {
        // When the type is Unknown or no prototype data is found, only a warning is logged and
        // cooldown, duration and effectPoints keep their current values, zero for a fresh
        // instance.
        if (Type.Unknown != this.type) {
            JsonData prototypeData = GameManager.Instance.getSkillBasicData(this.type);
            if (prototypeData != null) {
                this.loadPrototypeData(prototypeData);
            }
            else {
                Utils.logWarning("cannot get prototype data!");
            }
        }
        else {
            Utils.logWarning("unknown skill type.");
        }
    } // init()


    // to string
    public override string ToString() {
        return "[Skill: " + this.type + "]";
    }


    // is an active skill?
    public bool isActive() {
        // Unknown (0) also counts as active here, while Passive_Begin (100) is neither active nor
        // passive.
        return (int)(this.type) < 100;
    }
    // is an passive skill?
    public bool isPassive() {
        return (int)(this.type) > 100;
    }
    // is an aura skill?
    public bool isAura() {
        return this.type == Type.MightyAura || this.type == Type.DodgeAura || this.type == Type.SpeedAura;
    }


    public static string getNameByType(Type type) {
        // The key uses the numeric type, so WarRoar looks up S_SKILL_4.
        string nameID = "S_SKILL_" + (int)type;
        return Utils.getString(nameID);
    }


    public string getName() {
        return Skill.getNameByType(this.type);
    }


    public string getDesc() {
        string descID = "S_SKILL_DESC_" + (int)this.type;
        // Cooldown, duration and effect points are passed as strings for the description's format
        // placeholders.
        return Utils.getString(descID, this.cooldown.ToString(), this.duration.ToString(), this.effectPoints.ToString());
    }


    public bool perform(MonsterSprite master, List<MonsterSprite> friends, List<MonsterSprite> enemies) { 
        // Stays false for the three auras and for any type without a case, so only the active
        // skills report a killer move.
        bool appliedKillerMove = false;

        switch (this.type) {
            case Type.Berserk:
                master.affectEffect(Effect.Type.Berserk, this.duration, this.effectPoints);
                appliedKillerMove = true;
                break;
            case Type.Invisible:
                master.affectEffect(Effect.Type.Invisible, this.duration, this.effectPoints);	
                appliedKillerMove = true;
                break;
            case Type.Illusion: {
                // Effect points are read as a percentage: 50 gives a ratio of 0.5 for each of the
                // three illusions.
                float ratio = this.effectPoints / 100f;
                master.createIllusions(3, ratio, this.duration);
                appliedKillerMove = true;
                break;
            }
            case Type.WarRoar:
                SoundManager.play("war_roar");
                foreach (MonsterSprite sprite in friends) {
                    if (sprite != null && sprite.gameObject != null && sprite.isAlive()) {
                        sprite.affectEffect(Effect.Type.WarRoar, this.duration, this.effectPoints);
                    }
                }
                appliedKillerMove = true;
                break;
            case Type.WarStomp:
                SoundManager.play("war_stomp");
                foreach (MonsterSprite sprite in enemies) {
                    if (sprite != null && sprite.gameObject != null && sprite.isAlive()) {
                        // Every live enemy jumps, but the stun lands only when
                        // Utils.chance(effectPoints) succeeds, and it carries 0 effect points.
                        sprite.jump(0f, 0f, .2f);
                        if (Utils.chance(this.effectPoints)) {
                            sprite.affectEffect(Effect.Type.Stunned, this.duration, 0);
                        }
                    }
                }
                appliedKillerMove = true;
                break;
            case Type.DragonShout:
                SoundManager.play("dragon_shout");
                foreach (MonsterSprite sprite in enemies) {
                    // The chance is rolled per enemy after the liveness checks, so dead or
                    // destroyed sprites never use up a roll.
                    if (sprite != null && sprite.gameObject != null && sprite.isAlive() && Utils.chance(this.effectPoints)) {
                        sprite.affectEffect(Effect.Type.Fragile, this.duration, this.effectPoints);
                    }
                }
                appliedKillerMove = true;
                break;
            case Type.Taunt:
                SoundManager.play("taunt");
                foreach (MonsterSprite sprite in enemies) {
                    if (sprite != null && sprite.gameObject != null && sprite.isAlive()) {
                        sprite.affectEffect(Effect.Type.Taunt, this.duration, this.effectPoints);
                        // Each taunted enemy is also pointed at the caster's sprite as its target.
                        sprite.targetEnemy = master;
                    }
                }
                appliedKillerMove = true;
                break;
            case Type.Charm: {
                // Counted as a killer move even if every try fails. Each try picks a random index;
                // an enemy already under Chaos is removed from the passed-in list, which changes
                // the caller's list, and the loop tries again, stopping at the first enemy
                // charmed.
                appliedKillerMove = true;
                // try up to 3 random enemies, charm the first one not yet charmed
                for (int i = 0; i < 3; i++) {
                    int index = Utils.randomInt(enemies.Count);
                    if (index < enemies.Count) {
                        MonsterSprite sprite = enemies[index];
                        if (sprite.dataobj.hasEffect(Effect.Type.Chaos) == false) {
                            sprite.affectEffect(Effect.Type.Chaos, this.duration, this.effectPoints);
                            break;
                        }
                        enemies.RemoveAt(index);
                    }
                    else {
                        Utils.logWarning("index exceeds list count");
                    }
                } // loop
                break;
            }
            case Type.MightyAura:
                foreach (MonsterSprite sprite in friends) {
                    if (sprite != null && sprite.gameObject != null && sprite.isAlive()) {
                        // Auras use AURA_DURATION rather than this.duration.
                        sprite.affectEffect(Effect.Type.MightyAura, AURA_DURATION, this.effectPoints);
                    }
                }
                break;
            case Type.DodgeAura:
                foreach (MonsterSprite sprite in friends) {
                    if (sprite != null && sprite.gameObject != null && sprite.isAlive()) {
                        sprite.affectEffect(Effect.Type.DodgeAura, AURA_DURATION, this.effectPoints);
                    }
                }
                break;
            case Type.SpeedAura:
                foreach (MonsterSprite sprite in friends) {
                    if (sprite != null && sprite.gameObject != null && sprite.isAlive()) {
                        sprite.affectEffect(Effect.Type.SpeedAura, AURA_DURATION, this.effectPoints);
                    }
                }
                break;
        }

        return appliedKillerMove;
    }


    // load from json obj
    public bool loadPrototypeData(JsonData jsonobj) {
        try {
            // Keys are read in order, so a missing later key leaves the earlier ones loaded; the
            // exception is logged and false is returned.
            this.cooldown = jsonobj["cooldown"].AsInt;
            this.duration = jsonobj["duration"].AsInt;
            this.effectPoints = jsonobj["effectPoints"].AsInt;
            return true;
        }
        catch (System.Exception e) {
            Utils.logError("get exception: " + e);
        }
        return false;
    }


    // skill type, active ones below 100, passive ones above 100
    public enum Type {
        Unknown = 0,
        Berserk = 1,
        Invisible = 2,
        Illusion = 3,
        WarRoar = 4,
        WarStomp = 5,
        DragonShout = 6,
        Taunt = 7,
        Charm = 8,
        /// <summary>
        /// Separator between active and passive numbers; no skill uses it, and isActive and
        /// isPassive both return false for it.
        /// </summary>
        Passive_Begin = 100,
        WeaponMastery = 101,
        ArmorMastery = 102,
        Batter = 103,
        Fear = 104,
        AngelBless = 105,
        Healer = 106,
        Warlock = 107,
        Summoner = 108,
        MightyAura = 109,
        DodgeAura = 110,
        SpeedAura = 111,
        Anger = 112,
        Bloodlust = 113,
    }
} // class
