using UnityEngine;

/// <summary>
/// An object that reacts once when the player reaches it or taps it, while its trigger flag is set.
/// A visit triggers once: the player must leave the radius (or the flag must be set again) before
/// it can trigger again. Bribe gold (bForEnemy) is reached by the humans instead.
/// </summary>
public class TriggerableObject : MyObject {
	public const float TRIGGER_RADIUS = 0.5f;

	public AdventureScene adventureScene;
	public GameScene gameScene;
	public bool bForEnemy = false;		// bribe gold thrown for the humans

	protected bool bTriggerFlag = true;
	protected bool bTriggered = false;	// already triggered during the current visit

	public void setTriggerFlag(bool bFlag) {
		bTriggerFlag = bFlag;
		// arming again allows a new trigger even if the player never left
		if (bFlag) {
			bTriggered = false;
		}
	}

	protected virtual void OnTrigger() {
	}

	protected override void Update() {
		base.Update();

		if (!bTriggerFlag) {
			return;
		}

		if (isReached()) {
			if (!bTriggered) {
				bTriggered = true;
				OnTrigger();
			}
		} else {
			bTriggered = false;
		}
	}

	// a tap counts as reaching it (the player does not pick up a bribe)
	protected override void didClick() {
		base.didClick();

		if (bTriggerFlag && !bForEnemy) {
			bTriggered = true;
			OnTrigger();
		}
	}

	// The player reaches it; a bribe is reached by any living human.
	bool isReached() {
		if (bForEnemy) {
			if (adventureScene != null) {
				foreach (MonsterSprite ms in adventureScene.getHumans()) {
					if (ms != null && ms.isAlive() && isWithinRadius(ms)) {
						return true;
					}
				}
			}
			return false;
		}
		Player player = getPlayer();
		return player != null && isWithinRadius(player);
	}

	bool isWithinRadius(MonsterSprite ms) {
		return Utils.getDistance(ms.getTriggerPos(), transform.position) <= TRIGGER_RADIUS;
	}

	Player getPlayer() {
		if (adventureScene != null) {
			return adventureScene.getPlayer();
		}
		if (gameScene != null) {
			return gameScene.getPlayer();
		}
		return null;
	}
}
