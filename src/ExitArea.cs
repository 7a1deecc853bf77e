/*
 * Exit trigger in an adventure scene that asks the player to confirm leaving. When triggered, it
 * pauses the scene and opens a confirm dialog whose message depends on whether every enemy is
 * dead. Confirming shows the result and may unlock the next land. Cancelling resumes the scene,
 * dims the exit to half alpha and turns off its trigger for RESET_TRIGGER_DURATION seconds, after
 * which both are restored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ExitArea : TriggerableObject {
	private const float RESET_TRIGGER_DURATION = 8f;

	protected override void Awake ()
	{
		base.Awake();

		setTriggerFlag(true);
	}

	protected override void OnTrigger ()
	{
		SoundManager.play("popup_dialog");

		// check if there's still enemy alive
		var msgKey = "S_CONFIRM_LEAVE_TERRITORY";
		if(!adventureScene.isAllEnemiesDead())
		{
			msgKey = "S_CONFIRM_LEAVE_TERRITORY_NOT_CLEARED";
		}
		adventureScene.pause();
		adventureScene.confirm(msgKey, new MyConfirmDialog.OnOkayDelegate(confirmedOk), new MyConfirmDialog.OnCancelDelegate(confirmedCancel));
	}

	private void confirmedOk()
	{
		adventureScene.processShowResult();

		if(TempData.instance.currLand != null)
		{
			var curr = TempData.instance.currLand.index;
			// Unlocking needs an index above 0 and every enemy dead; for example, clearing land 2
			// sets unlockedLandIndex to 3. currLand is cleared in either case.
			if(curr > 0 && adventureScene.isAllEnemiesDead())
			{
				GameData.instance.unlockedLandIndex = curr + 1;
				log("unlock next territory: " + (curr + 1));
			}
			TempData.instance.currLand = null;
		}
	}

	private void confirmedCancel()
	{
		adventureScene.resume();

		// change color of the exit
		var sr = GetComponent<SpriteRenderer>();
		sr.color = new Color(1f, 1f, 1f, 0.5f);
		// With the trigger off for 8 seconds, the dialog cannot be triggered again during that
		// time.
		setTriggerFlag(false);
		StartCoroutine(resetTrigger());
	}

	IEnumerator resetTrigger()
	{
		yield return new WaitForSeconds(RESET_TRIGGER_DURATION);

		var sr = GetComponent<SpriteRenderer>();
		sr.color = new Color(1f, 1f, 1f, 1f);
		setTriggerFlag(true);
	}
}
