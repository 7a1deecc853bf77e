/*
 * Drives a tool sprite whose type and level decide its picture, hold offset, wave anchor,
 * animation style and the sound it plays when an animation finishes. Every init step switches on
 * type, and the sprite lookup also uses level, so both must be set before init runs. Static
 * helpers give the sprite name, display name, production speed, build cost and required player
 * level for a given type or level, without needing an instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossItem : WeaponSprite
{
	public enum Type {
		Unknown,
		Depository,
		Hammer,
		Knife,
		Stick,
		Wand,		
		Axe,
		Pickaxe,
		Glove,
		Pliers,
		AdvanceHammer,
	}
	const int UPGRADE_REQ_LEVEL_GAP = 20;
	public const float PRODUCTION_FACTOR_PER_LEVEL = 0.25f;

	public Type type = Type.Unknown;

	public int level;

	/// <summary>
	/// The name is "boss_" plus the lower-cased type name, and only Axe, Pickaxe and Glove add a
	/// level suffix (Axe at level 2 gives "boss_axe_2"), while AdvanceHammer replaces the whole
	/// name with "boss_adv_hammer".
	/// </summary>
	public static Sprite getSpriteByTypeAndLevel(Type type, int level) {
		string name = "boss_" + type.ToString ().ToLower ();
		if (type == Type.Axe || type == Type.Pickaxe || type == Type.Glove) {
			name += "_" + level;
		} else if (type == Type.AdvanceHammer) {
			name = "boss_adv_hammer";
		}
		return Utils.getSpriteFromSheet (name);
	}

	/// <summary>
	/// Only Axe, Pickaxe and Glove have a localized name; any other type returns null.
	/// </summary>
	public static string getNameByType(Type type) {
		string val = null;
		switch (type) {
		case Type.Axe	:	val = Utils.getString ("S_BOSS_ITEM_AXE_NAME"); break;
		case Type.Pickaxe	:	val = Utils.getString ("S_BOSS_ITEM_PICKAXE_NAME"); break;
		case Type.Glove	:	val = Utils.getString ("S_BOSS_ITEM_GLOVE_NAME"); break;
		}
		return val;
	}

	public override void init (bool bFaceRight=false) {
		initAnimationType ();
		initOffset (bFaceRight);
		initWaveAnchorOffset ();
		initSprite ();
		// Hammer's wave angle is set last, after the offset and anchor steps have run.
		if (type == Type.Hammer) {
			waveAngle = 80;
		}
	}

	void initAnimationType() {
		// Unknown, Depository and Glove match no case, so they keep whatever animType was already
		// set.
		switch (type) {
			case	Type.Hammer: 	
			case	Type.Wand: 	
			case	Type.Axe: 	
			case	Type.Pickaxe: 	
			case	Type.AdvanceHammer: 	
				animType = AnimationType.Waving;
				break;
			case	Type.Knife: 	
			case	Type.Stick: 	
			case	Type.Pliers: 	
				animType = AnimationType.Shaking;
				break;
		}
	}

	/// <summary>
	/// Uses a SpriteRenderer if one is present and falls back to a UI Image otherwise; it does
	/// nothing if the lookup returned null or neither component exists.
	/// </summary>
	public void initSprite() {
		Sprite sprite = getSpriteByTypeAndLevel (type, level); 
		if (sprite != null) {
			SpriteRenderer sr = GetComponent<SpriteRenderer> ();
			if (sr != null) {
				Utils.changeSprite (gameObject, sprite);
			} else {
				Image img = GetComponent<Image> ();
				if (img != null) {
					Utils.changeImage (gameObject, sprite);
				}
			}
		}
	}
		
	public override void initOffset(bool bFaceRight=false) {
		// The facing flag is not used here, and types without a case keep their current offsets.
		switch (type) {
		case	Type.Hammer:	offsetX = -0.4f; offsetY = 0.6f; break;
		case	Type.Knife:	offsetX = -0.42f; offsetY = 0.5f; break;
		case	Type.Stick:	offsetX = -0.40f; offsetY = 0.527f; break;
		case	Type.Wand:	offsetX = -0.45f; offsetY = 0.65f; break;
		case	Type.Axe:	offsetX = -0.45f; offsetY = 0.65f; break;
		case	Type.Pickaxe:	offsetX = -0.4f; offsetY = 0.7f; break;
		case	Type.Pliers:	offsetX = -0.45f; offsetY = 0.51f; break;
		case	Type.AdvanceHammer:	offsetX = -0.45f; offsetY = 0.65f; break;
		}
	}

	public override void initWaveAnchorOffset () {
		// Only Hammer, Wand, Axe, AdvanceHammer and Pickaxe set an anchor; other types keep the
		// existing waveAnchorOffset.
		switch (type) {
		case	Type.Hammer:	waveAnchorOffset.x = 0.0f; waveAnchorOffset.y = -0.1f; break;
		case	Type.Wand:	waveAnchorOffset.x = 0.06f; waveAnchorOffset.y = -0.18f; break;
		case	Type.Axe:	waveAnchorOffset.x = 0.06f; waveAnchorOffset.y = -0.18f; break;
		case	Type.AdvanceHammer:	waveAnchorOffset.x = 0.06f; waveAnchorOffset.y = -0.18f; break;
		case	Type.Pickaxe:	waveAnchorOffset.x = -0.03f; waveAnchorOffset.y = -0.18f; break;
		}
	}

	protected override void onAnimStart () {
		base.onAnimStart ();
		if (type == Type.Hammer) {
			// The spark is hidden only when a GameScene exists, so this sprite can also run
			// outside that scene.
			if (GameScene.instance != null) {
				GameScene.instance.weaponMaker.hideSpark ();
			}
		}			
	}

	protected override void onAnimFinish () {
		// Types with no case leave the name null, and SoundManager.play then only logs a warning;
		// the sound starts before the base finish handler runs.
		string soundEffectName = null;
		switch (type) {
		case	Type.Hammer:	soundEffectName = "craft"; break;
		case	Type.Knife:		soundEffectName = "making_armor"; break;
		case	Type.Stick:		soundEffectName = "bubble"; break;
		case	Type.Axe:	soundEffectName = "chop_wood"; break;
		case	Type.Pickaxe:	soundEffectName = "metal_hit"; break;
		case	Type.Wand:		soundEffectName = "enchanting"; break;
		case	Type.Pliers:	soundEffectName = "pliers"; break;
		case	Type.AdvanceHammer:	soundEffectName = "craft"; break;
		}

		SoundManager.play (soundEffectName);
		base.onAnimFinish ();
	}



	public static float getProductionSpeed(int lv) {
		// Speed rises by 0.25 for each level above 1: level 1 gives 1.0, level 3 gives 1.5, and
		// level 0 would give 0.75.
		return 1 + (lv - 1) * PRODUCTION_FACTOR_PER_LEVEL;
	}

	public static int getBuildCost(int lv) {
		// Levels 1 to 5 have fixed costs, and any other level falls back to 999999.
		int gold = 999999;
		switch (lv) {
		case	1:	gold = 1000; break;
		case	2:	gold = 3000; break;
		case	3:	gold = 10000; break;
		case	4:	gold = 30000; break;
		case	5:	gold = 100000; break;
		}
		return gold;
	}

	public static int getReqPlayerLevel(int level) {
		int gap = UPGRADE_REQ_LEVEL_GAP;
		// The required player level is level × 20, so level 3 needs player level 60.
		int val = level * gap;
		return val;
	}
}
