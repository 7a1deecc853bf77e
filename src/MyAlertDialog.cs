using UnityEngine;

/// <summary>
/// A message with one button. While it is shown, the scene's alert mask covers the screen, and a
/// tap on the mask or on the button closes it.
/// </summary>
public class MyAlertDialog : MyDialog {

	public MyAlertDialog() {
	}

	public bool show(string text) {
		Utils.changeText(content, text);
		if (!base.show(AnimationMode.Zoom, true)) {
			return false;
		}
		if (scene != null && scene.alertMask != null) {
			scene.alertMask.SetActive(true);
		}
		return true;
	}

	public void doOkay() {
		hide(AnimationMode.Unknow, true);
	}

	protected override void didHide() {
		base.didHide();
		if (scene != null && scene.alertMask != null) {
			scene.alertMask.SetActive(false);
		}
	}
}
