using UnityEngine;

/// <summary>
/// An object that reacts once when the player reaches it or taps it, while its trigger flag is set.
/// A visit triggers once: the player must leave the radius (or the flag must be set again) before
/// it can trigger again.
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

	public bool isTriggerable() {
		return bTriggerFlag;
	}

	protected virtual void OnTrigger() {
	}

	protected override void Update() {
		base.Update();

		if (!bTriggerFlag) {
			return;
		}

		Player player = getPlayer();
		if (player == null) {
			return;
		}

		float dist = Utils.getDistance(player.getTriggerPos(), transform.position);
		if (dist <= TRIGGER_RADIUS) {
			if (!bTriggered) {
				bTriggered = true;
				OnTrigger();
			}
		} else {
			bTriggered = false;
		}
	}

	// a tap counts as reaching it
	protected override void didClick() {
		base.didClick();

		if (bTriggerFlag) {
			bTriggered = true;
			OnTrigger();
		}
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
