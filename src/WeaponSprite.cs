/*
 * Animates a weapon sprite held by a master sprite and fires the weapon's attack at the end of
 * each swing. init picks an animation style from the weapon type, then sets the position offsets,
 * the rotation and scale, and the swing pivot. startAnimation records a rest position and starts
 * one looping coroutine, wave or shake. Every half duration the coroutine switches between an
 * outward step and a return step. The outward step calls onAnimFinish, which shoots or casts and
 * then invokes the callback. The return step calls onAnimStart. bAnimFinished, orgPos and
 * outwardShift are shared between startAnimation and the coroutines. LateUpdate can spin the
 * sprite on its own while rotation is switched on.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class WeaponSprite : ItemSprite {
	private const bool TESTING_SHOW_WAVE_OFFSET_POINT = false;

	public enum AnimationType {
		None = 0,
		Waving,		// normal weapon
		Shaking,	// long weapon which stick with ground
	}

	public delegate void AnimationCallback( WeaponSprite wep );
	/// <summary>
	/// Invoked at the end of every outward step, after any shot has been fired.
	/// </summary>
	public AnimationCallback animCB;

	public AnimationType	animType;
	/// <summary>
	/// Swing angle in degrees. flipHorizontalAsRight negates it each time it reports a flip, so
	/// right-facing swings turn the other way.
	/// </summary>
	[HideInInspector] public float			waveAngle	= 15f;
	/// <summary>
	/// Pivot offset from the rest position, scaled by localScale before each rotation.
	/// </summary>
	public Vector2		waveAnchorOffset
												= new Vector2( 0f, 0f );
	/// <summary>
	/// Outward shake displacement. Its x is negated when the master faces right, so -0.02 becomes
	/// +0.02.
	/// </summary>
	private Vector2 	shakeOffset	= new Vector2( -0.02f, 0f );

	bool		bRotating		= false;
	bool		bAnimating		= false;
	/// <summary>
	/// True while the sprite sits at the outward pose. The next coroutine step then returns it
	/// instead of moving it out.
	/// </summary>
	bool		bAnimFinished	= false;

	Vector2	orgPos;
	/// <summary>
	/// Displacement from orgPos at the last outward step. It lets a restart recover the rest
	/// position.
	/// </summary>
	Vector2	outwardShift;
	/// <summary>
	/// Accumulates across start and stop calls and is never reset.
	/// </summary>
	float		rotateAngle		= 0f;
	Coroutine animCorutine		= null;

	public Weapon.Type type {
		get {
			if ( dataobj != null ) {
				Weapon w = (Weapon)dataobj;
				return w.type;
			}
			return Weapon.Type.Unknown;
		}
	}

	public virtual void init( bool bFaceRight = false ) {
		initAnimation();
		initOffset( bFaceRight );
		initWaveAnchorOffset();
	}

	public void initAnimation() {
		if ( dataobj != null ) {
			Weapon w = (Weapon)dataobj;
			// Types not listed keep the current animType. With None, startAnimation runs no
			// coroutine.
			switch( w.type ) {
				// normal weapon
				case Weapon.Type.Sword:
				case Weapon.Type.Axe:
				case Weapon.Type.Staff:
				case Weapon.Type.Maul:
				case Weapon.Type.Dagger:
					animType = AnimationType.Waving;
					break;

				// long weapon which stick with ground
				case Weapon.Type.Bow:
				case Weapon.Type.Spear:
				case Weapon.Type.Crossbow:
					animType = AnimationType.Shaking;
					break;
					
			}
		} else {
			Utils.logWarning("there is no dataobj!");
		}
	}

	public virtual void initOffset( bool bFaceRight = false ) {
		Weapon w = (Weapon)dataobj;

		// Defaults used by sword, staff and maul. Other types override one or both values.
		offsetX = -0.4f;
		offsetY = 0.73f;

		if ( w.type == Weapon.Type.Dagger ) {
			offsetY = 0.6f;

		} else if ( w.type == Weapon.Type.Axe ) {
			offsetX = -0.43f;

		} else if ( w.type == Weapon.Type.Bow ) {
			offsetX = -0.32f;
			offsetY = 0.49f;
			
		} else if ( w.type == Weapon.Type.Crossbow ) {
			offsetX = -0.42f;
			offsetY = 0.49f;

			// Only crossbow and spear are turned a quarter turn, with the direction depending on
			// facing.
			float rot = bFaceRight ? -90.0f : 90.0f;
			transform.rotation = Quaternion.Euler( 0f, 0f, rot );

			transform.localScale = new Vector2( .5f, .7f );

		} else if ( w.type == Weapon.Type.Spear ) {
			offsetX = -0.62f;
			offsetY = 0.49f;

			float rot = bFaceRight ? -90.0f : 90.0f;
			transform.rotation = Quaternion.Euler( 0f, 0f, rot );
		}
	}

	/// <summary>
	/// Calculate the offset correspond to our sprite center
	///		while weapon was being rotated.
	/// </summary>
	public virtual void initWaveAnchorOffset() {
		if ( dataobj != null ) {
			Weapon w = (Weapon)dataobj;
			switch( w.type ) {
				case Weapon.Type.Dagger:
					// The dagger pivots nearer the sprite centre: -0.155 instead of -0.355.
					waveAnchorOffset.x = 0f;
					waveAnchorOffset.y = -0.155f;
					break;
				default:
					waveAnchorOffset.x = 0f;
					waveAnchorOffset.y = -0.355f;
					break;
			}
		}
	}

	void LateUpdate() {
		if ( bRotating ) {
			// Adds 2 degrees per frame, so the spin speed follows the frame rate. This replaces
			// any rotation set by initOffset.
			rotateAngle += 2f;
			transform.localEulerAngles = new Vector3( 0f, 0f, rotateAngle );
		}
	}

	// ----------------------------- Override Interface ------------------------

	public override bool flipHorizontalAsRight() {
		if ( base.flipHorizontalAsRight() ) {
			waveAngle *= -1f;
			return true;
		}
		return false;
	}

	// ----------------------------- Public ------------------------------------

	public void startRotation() {
		bRotating = true;
	}

	public void stopRotation() {
		bRotating = false;
	}

	public void startAnimation( float duration,
									AnimationCallback callback = null,
									float delay = 0f ) {
		animCB = callback;

		bAnimating = true;

		// The pivot and shake positions are measured from this captured position, not from the
		// current one. A restart after the outward half-step takes the rest position back from
		// the outward shift, so it follows a master that moved meanwhile.
		if ( bAnimFinished ) {
			orgPos = (Vector2)transform.position - outwardShift;
		} else {
			orgPos = transform.position;
		}
		// Stops any running loop so that only one coroutine moves the sprite.
		if ( animCorutine != null ) {
			StopCoroutine( animCorutine );
			animCorutine = null;
		}

		IEnumerator num = null;
		switch( animType ) {
			case AnimationType.Waving:
				num = wave( duration, delay );
				break;
			
			case AnimationType.Shaking:
				num = shake( duration, delay );
				break;
		}

		// With no matching type, bAnimating is still set true even though nothing runs.
		if ( num != null ) {
			animCorutine = StartCoroutine( num );
		}
	}

	public void stopAnimation() {
		// Leaves the sprite in whatever pose it has. bAnimFinished is kept so the next start can
		// correct orgPos.
		if ( animCorutine != null ) {
			StopCoroutine( animCorutine );
			animCorutine = null;
		}

		bAnimating = false;
	}

	public bool isAnimating() {
		return bAnimating;
	}

	private void shootBullet( Bullet.Type type ) {
		MonsterSprite target = master.getTargetEnemy();
		master.shootBullet( type, target, this, true );
	}

	protected virtual void onAnimStart() {
	}

	protected virtual void onAnimFinish() {
		Weapon w = (Weapon)dataobj;
		if ( w != null ) {
			if ( w.type == Weapon.Type.Bow ) {
				shootBullet( Bullet.Type.Arrow );

			} else if ( w.type == Weapon.Type.Crossbow ) {
				shootBullet( Bullet.Type.Crossbow_Arrow );

			} else if ( w.type == Weapon.Type.Staff ) {
				// Elements other than these four fire nothing, but the callback still runs.
				Const.ElementalType elemType = w.getPrimaryElementalType();
				switch( elemType ) {
					case Const.ElementalType.Fire:
						shootBullet( Bullet.Type.Fireball );
						break;
					case Const.ElementalType.Ice:
						shootBullet( Bullet.Type.IceArrow );
						break;
					case Const.ElementalType.Lightning:
						master.castLightning( master.getTargetEnemy(), this );
						break;
					case Const.ElementalType.Poison:
						shootBullet( Bullet.Type.PoisonCloud );
						break;
				}
			}
		}

		if ( animCB != null ) {
			animCB( this );
		}
	}

	// ------------------------------ Private ----------------------------------

	IEnumerator wave( float duration, float delay = 0f ) {
		if ( delay > 0f ) {
			yield return new WaitForSeconds( delay );
		}

		while ( true ) {
			// For example, a duration of 1 moves the sprite every 0.5 s, which gives one full
			// swing cycle per second.
			float wfs = duration / 2f;
			yield return new WaitForSeconds( wfs );
			
			// With the default anchor (0, -0.355) and a y scale of 0.5, the pivot sits 0.1775
			// below orgPos.
			float x = waveAnchorOffset.x * transform.localScale.x;
			float y = waveAnchorOffset.y * transform.localScale.y;
			Vector2 waveAnchorPos = new Vector2( orgPos.x + x, orgPos.y + y );

			// The return step rotates by the opposite angle around the same pivot, which undoes
			// the outward swing.
			if ( bAnimFinished ) {
				transform.RotateAround( waveAnchorPos,
										new Vector3( 0f, 0f, 1f ),
										-waveAngle );
				bAnimFinished = false;
				onAnimStart();
			
			} else {
				transform.RotateAround( waveAnchorPos,
										new Vector3( 0f, 0f, 1f ),
										waveAngle );
				// Measured after rotating, because RotateAround moves the position as well as the
				// angle.
				outwardShift = (Vector2)transform.position - orgPos;
				bAnimFinished = true;
				onAnimFinish();
			}
		}
	}

	IEnumerator shake( float duration, float delay = 0f  ) {
		if ( delay > 0f ) {
			yield return new WaitForSeconds( delay );
		}

		while ( true ) {
			float wfs = duration / 2f;
			yield return new WaitForSeconds( wfs );

			float x = master.isFaceRight() ? -shakeOffset.x : shakeOffset.x;
			Vector2 shakePos = new Vector2( orgPos.x + x, orgPos.y + shakeOffset.y );

			if ( bAnimFinished ) {
				// Snaps straight back to the rest position instead of subtracting the offset.
				transform.position = orgPos;
				bAnimFinished = false;
				onAnimStart();
			
			} else {
				transform.position = shakePos;
				outwardShift = shakePos - orgPos;
				bAnimFinished = true;
				onAnimFinish();
			}
		}
	}
}
