using UnityEngine;
using System.Collections;


public class Portal : TriggerableObject
{
	private const float RESET_TRIGGER_DURATION = 8f;

	/// <summary>
	/// Pauses the scene and asks first; the portal only reacts to its own trigger while the trigger
	/// flag is set.
	/// </summary>
	protected override void OnTrigger()
	{
		SoundManager.play("popup_dialog");
		adventureScene.pause();
		adventureScene.confirm("S_CONFIRM_ENTER_PORTAL", new MyConfirmDialog.OnOkayDelegate(confirmedOk),
		                       new MyConfirmDialog.OnCancelDelegate(confirmedCancel), null);
	}

	private void confirmedOk()
	{
		adventureScene.enterSecretWorld();
	}

	private void confirmedCancel()
	{
		adventureScene.resume(false);

		SpriteRenderer sr = GetComponent<SpriteRenderer>();
		// Half transparency marks the portal as inactive for the RESET_TRIGGER_DURATION of 8
		// seconds.
		sr.color = new Color(1f, 1f, 1f, 0.5f);

		// change the trigger flag to make callback not to be called
		setTriggerFlag(false);


		StartCoroutine(resetTrigger());
	}

	private IEnumerator resetTrigger()
	{
		yield return new WaitForSeconds(RESET_TRIGGER_DURATION);

		SpriteRenderer sr = GetComponent<SpriteRenderer>();
		sr.color = new Color(1f, 1f, 1f, 1f);

		// change the trigger flag to make callback to be called
		setTriggerFlag(true);
	}
}
