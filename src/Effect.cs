/*
 * A timed status effect on a monster, holding a type, a remaining duration and a strength. owner
 * and ownerSprite must be assigned after getInstance, because affectMonster and unaffectMonster
 * only log a warning without them. affectMonster applies per-type tint, opacity, speed, animation,
 * sound or control changes, and unaffectMonster reverses them. decreseRemainTime counts down once
 * per call and calls unaffectMonster when the duration runs out. RestoreHp and Unknown have no
 * case in either method.
 */
using System;
using UnityEngine;

public class Effect
{	
	public enum Type
	{
		Unknown 		= 0,
		RestoreHp		= 1,
		Berserk			= 2,
		Invisible 		= 3,
		WarRoar 		= 4,
		Fragile 		= 5,
		Taunt 			= 6,	
		MightyAura		= 7,
		DodgeAura		= 8,
		SpeedAura		= 9,
		HealingAura		= 10,
		Anger			= 11,
		Bloodlust		= 12,
		Fear			= 13,
		Stunned			= 14,
		Chaos			= 15
	};

	//*************** CLASS MEMBERS ***************//
	public Type 		type = Type.Unknown;	
	/// <summary>
	/// Decremented once per decreseRemainTime call; the time unit depends on the caller.
	/// </summary>
	public int			remainTime = 0;
	/// <summary>
	/// Read per type: a walk-speed percentage for Berserk, a speed bonus percentage for SpeedAura,
	/// and a tint strength for Anger and Bloodlust.
	/// </summary>
	public int 			workingPoints;

	// runtime variables
	public Monster 		owner;
	/// <summary>
	/// Not set by getInstance; must be assigned before the effect is applied or removed.
	/// </summary>
	public MonsterSprite	ownerSprite;

	public Effect()
	{

	}

	//*************** CLASS METHODS ***************//

	public static Effect getInstance( Type type, int remainTime, int workingPoints )
	{
		Effect newEffect = new Effect();
		newEffect.type = type;
		newEffect.remainTime = remainTime;
		newEffect.workingPoints = workingPoints;
		return newEffect;
	}

	override public string ToString()
	{
		string ownerName = ( owner != null )? owner.getName() : "null";
		return "[Effect: " + type + "] remainTime: " + remainTime + ", workingPoints: " + workingPoints + ", owner: " + ownerName;
	}

	public void affectMonster()
	{
		if( owner != null && ownerSprite != null ) {
			switch( type ) {
			case Type.Berserk:
				// Example: 150 working points give a walk speed of 1.5.
				float walkSpeed = workingPoints / 100f;
				ownerSprite.setWalkSpeed( walkSpeed );
				owner.tmpDisplayColor = new Color32( 255, 90, 32, 255 );
				ownerSprite.restoreSprites();
				SoundManager.play( "berserk", 0f, false );
				break;
			case Type.Invisible:
				ownerSprite.setOpacity( 0.3f );
				ownerSprite.restoreSprites();
				SoundManager.play( "become_invisible", 0f, false );
				break;
			case Type.WarRoar:
				ownerSprite.createEffect1Animation( type.ToString(), new Color32( 254, 73, 24, 200 ) );
				break;
			case Type.MightyAura:
				ownerSprite.createAuraAnimation( type.ToString(), new Color32( 254, 73, 24, 200 ) );
				break;
			case Type.DodgeAura:
				ownerSprite.createAuraAnimation( type.ToString(), new Color32( 24, 254, 254, 200 ) );
				break;
			case Type.SpeedAura:
				ownerSprite.createAuraAnimation( type.ToString(), new Color32( 246, 207, 81, 200 ) );
				// Example: 30 working points give 1.3. A player's sprite calls resetWalkSpeed
				// instead and does not use this factor.
				float speedFactor = 1f + workingPoints / 100f;
				if( ownerSprite.dataobj.isPlayer() ) {
					Player player = (Player)ownerSprite;
					player.resetWalkSpeed();
				} else {
					ownerSprite.setWalkSpeed( speedFactor );
				}
				break;
			case Type.HealingAura:
				Vector2 offset = new Vector2( 0f, 0.2f );
				ownerSprite.createParticleEffect1( type.ToString(), offset );
				break;
			case Type.Anger:
				// feedAttr recomputes attributes, so hp and mp are saved and restored to keep
				// current health and mana unchanged.
				int hp = owner.hp;
				int mp = owner.mp;
				owner.feedAttr( 1f );
				owner.hp = hp;
				owner.mp = mp;
				// Example: 10 working points give 0.8, so green and blue are scaled by 0.8,
				// shifting the tint toward red; 50 points remove green and blue entirely.
				float angerFactor = 1f - workingPoints / 50f;
				Color angerColor = owner.displayColor;
				angerColor.g *= angerFactor;
				angerColor.b *= angerFactor;
				owner.tmpDisplayColor = angerColor;
				ownerSprite.restoreSprites();
				break;
			case Type.Bloodlust:
				float bloodlustFactor = 1f - workingPoints / 50f;
				Color bloodlustColor = owner.displayColor;
				bloodlustColor.g *= bloodlustFactor;
				bloodlustColor.b *= bloodlustFactor;
				owner.tmpDisplayColor = bloodlustColor;
				ownerSprite.restoreSprites();
				break;
			case Type.Fear:
				// The player stays uncontrollable until unaffectMonster restores control for Fear.
				ownerSprite.stop();
				ownerSprite.stand();
				ownerSprite.createFearAnimation( type.ToString() );
				ownerSprite.setWalkSpeed( 1.5f );
				SoundManager.play( "fear", 0f, false );
				if( owner.isPlayer() ) {
					Player player = (Player)ownerSprite;
					player.makeUncontrollable();
				}
				break;
			case Type.Stunned:
				ownerSprite.stop();
				ownerSprite.stand();
				ownerSprite.reProcessNextActionRoutine( 0f );
				ownerSprite.createStunnedAnimation( type.ToString() );
				SoundManager.play( "stun", 0f, false );
				if( owner.isPlayer() ) {
					Player player = (Player)ownerSprite;
					player.disableClickMoving();
				}
				break;
			case Type.Chaos:
				ownerSprite.createChaosAnimation( type.ToString() );
				SoundManager.play( "chaos", 0f, false );
				if( owner.isPlayer() ) {
					Player player = (Player)ownerSprite;
					player.makeUncontrollable();
				}
				break;
			case Type.Fragile:
				ownerSprite.createFragileAnimation( type.ToString() );
				break;
			case Type.Taunt:
				ownerSprite.createTauntAnimation( type.ToString() );
				break;
			}
		} else {
			Utils.logWarning( "owner or ownerSprite is null!" );
		}
	}

	/// <summary>
	/// Undoes what affectMonster set for each type. Walk speed goes back to 1 and tmpDisplayColor
	/// back to transparent black, rather than to any earlier value.
	/// </summary>
	public void unaffectMonster()
	{
		if( owner != null && ownerSprite != null ) {
			switch( type ) {
			case Type.Berserk:
				ownerSprite.setWalkSpeed( 1f );
				owner.tmpDisplayColor = new Color32( 0, 0, 0, 0 );
				ownerSprite.restoreSprites();
				break;
			case Type.Invisible:
				ownerSprite.setOpacity( 1f );
				ownerSprite.restoreSprites();
				break;
			case Type.WarRoar:
				ownerSprite.removeEffectSprite( type.ToString() );
				break;
			case Type.MightyAura:
			case Type.DodgeAura:
			case Type.HealingAura:
				ownerSprite.removeEffectSprite( type.ToString() );
				break;
			case Type.SpeedAura:
				ownerSprite.removeEffectSprite( type.ToString() );
				ownerSprite.setWalkSpeed( 1f );
				break;
			case Type.Anger:
				int hp = owner.hp;
				int mp = owner.mp;
				owner.feedAttr( 1f );
				owner.hp = hp;
				owner.mp = mp;
				owner.tmpDisplayColor = new Color32( 0, 0, 0, 0 );
				ownerSprite.restoreSprites();
				break;
			case Type.Bloodlust:
				owner.tmpDisplayColor = new Color32( 0, 0, 0, 0 );
				ownerSprite.restoreSprites();
				break;
			case Type.Fear:
				ownerSprite.removeEffectSprite( type.ToString() );
				ownerSprite.setWalkSpeed( 1f );
				if( owner.isPlayer() ) {
					Player player = (Player)ownerSprite;
					player.makeControllable();
				}
				break;
			case Type.Stunned:
				ownerSprite.removeEffectSprite( type.ToString() );
				if( owner.isPlayer() ) {
					Player player = (Player)ownerSprite;
					player.enableClickMoving();
				}
				break;
			case Type.Chaos:
				ownerSprite.removeEffectSprite( type.ToString() );
				if( owner.isPlayer() ) {
					Player player = (Player)ownerSprite;
					player.makeControllable();
				}
				break;
			case Type.Fragile:
				ownerSprite.removeEffectSprite( type.ToString() );
				break;
			// Nothing is torn down for Taunt; its animation is not removed here.
			case Type.Taunt:
				break;
			}
		} else {
			Utils.logWarning( "owner or ownerSprite is null!" );
		}
	}

	public bool decreseRemainTime()
	{
		// Decrements before checking, so a remainTime of 1 ends on this call, and one already at 0
		// or below ends immediately. Returns true only when the effect has just been undone.
		remainTime--;
		if( remainTime <= 0 ) {
			unaffectMonster();
			return true;
		}

		return false;
	}
}
