/*
 * Flies a projectile spawned from a prefab chosen by type. The projectile is parented to the
 * adventure scene's effect layer, turned to face its target and tweened in a straight line to a
 * point. When the tween completes, it counts a hit if the target's body is within 0.8 units, hands
 * that hit to a custom callback or to the master's attack, and then fades out or is destroyed.
 */
using UnityEngine;
using DG.Tweening;

public class Bullet : MonoBehaviour
{
	public enum Type {
		Unknown,
		Arrow,
		Crossbow_Arrow,
		Fireball,
		IceArrow,
		PoisonCloud,
		HealingBolt,
		Swarm,
	}
	public const int TOTAL_TYPE = 6;
	public Type type = Type.Unknown;

	public AdventureScene scene;
	public MonsterSprite master;
	public MonsterSprite target;
	public float speed = 1;

	public bool bDoFadeOutWhenHit = true;

	public delegate void onHitDelegate(Bullet bullet);
	/// <summary>
	/// The callback can be assigned after getInstance returns, because it is read only when the
	/// tween completes.
	/// </summary>
	public onHitDelegate onHitCB = null;

	/// <summary>
	/// Needs an AdventureScene instance plus a non-null master and target; if the prefab is
	/// missing, it logs and returns null.
	/// </summary>
	public static Bullet getInstance(Type type, Vector2 fromPos, Vector2 toPos, MonsterSprite master, MonsterSprite target) {
		string name = getPrefabName (type);
		GameObject prefab = Resources.Load ("Prefabs/" + name, typeof(GameObject)) as GameObject;
		if (prefab != null) {
			GameObject obj = Instantiate (prefab, Vector3.zero, Quaternion.identity) as GameObject;

			obj.transform.SetParent (AdventureScene.instance.getEffectLayer ());

			Bullet b = obj.GetComponent<Bullet> ();
			b.type = type;
			b.scene = AdventureScene.instance;
			b.master = master;
			b.target = target;

			// The bullet faces right when the master stands left of the target.
			bool bRight = master.transform.position.x < target.transform.position.x;
			b.changeDirection (bRight);

			b.move (fromPos, toPos);
			return b;
		}
		Utils.log ("cannot find prefab! " + name);
		return null;
	}

	public static string getPrefabName(Type type) {
		string name = null;
		switch (type) {
		case	Type.Arrow			:	name = "bullet_arrow"; break;
		case	Type.Crossbow_Arrow	:	name = "bullet_crossbow_arrow"; break;
		case	Type.Fireball		:	name = "bullet_fireball"; break;
		case	Type.IceArrow		:	name = "bullet_ice_arrow"; break;
		case	Type.PoisonCloud	:	name = "bullet_poison_cloud"; break;
		case	Type.HealingBolt	:	name = "bullet_healing_bolt"; break;
		case	Type.Swarm			:	name = "bullet_swarm"; break;
		}
		return name;
	}

	protected void changeDirection(bool bRight) {
		if (bRight) {
			// A 180° turn around Y mirrors the sprite to face right; identity leaves it facing
			// left.
			transform.rotation = Quaternion.Euler (0, 180, 0);
		} else {
			transform.rotation = Quaternion.identity;
		}
	}

	public void playSoundEffect() {
		// The sound effect reuses the prefab name, and SoundManager adds the "_sound" suffix.
		string name = getPrefabName (type);
		if (!string.IsNullOrEmpty (name)) {
			SoundManager.play (name, 0, false);
		}
	}
	/**
	 * returns duration
	 */
	public float move(Vector2 fromPos, Vector2 toPos) {
		transform.position = fromPos;
		float distance = Utils.getDistance (fromPos, toPos);
		// Duration grows with distance and shrinks with speed, so a distance of 5 at speed 1 takes
		// 1.5 seconds.
		float dur = distance * 0.3f / speed;
		transform.DOMove (toPos, dur).SetEase (Ease.Linear).OnComplete(onStopped);

		return dur;
	}

	void onStopped() {
		if (target != null && master != null) {
			Vector2 pos = transform.position;
			Vector2 targetPos = target.getBodyPos ();

			float distance = Utils.getDistance (pos, targetPos);
			// The hit test uses the target's position on arrival, so a target that has moved more
			// than 0.8 units away is missed.
			if (distance <= 0.8f) {
				if (onHitCB != null) {
					onHitCB (this);
				} else {
					master.attemptHurtTarget (target);
				}
			}
		}

		// Cleanup runs after 0.3 seconds whether or not a hit happened.
		float delay = 0.3f;
		if (bDoFadeOutWhenHit) {
			Fade.OutAndDestroy (gameObject, delay);
		} else {
			Destroy (gameObject, delay);
		}
	}
}
