using UnityEngine;

/// <summary>
/// A yes/no question. The okay and cancel buttons call their callback, then close the dialog.
/// A custom confirmation also shows an icon with a number (a cost in gold, gems or materials), and
/// an extra panel (e.g. the materials an upgrade takes) can be placed under the question.
/// </summary>
public class MyConfirmDialog : MyDialog {
	public delegate void OnOkayDelegate();
	public delegate void OnCancelDelegate();

	public GameObject btnOkay;
	public GameObject btnCancel;
	public GameObject custPanel;

	OnOkayDelegate okayCB;
	OnCancelDelegate cancelCB;
	GameObject extraPanel;

	public MyConfirmDialog() {
	}

	public bool show(string msg, OnOkayDelegate aOkayCB, OnCancelDelegate aCancelCB,
	                 Sprite icon = null, string text = null, GameObject panel = null, float iconSize = 40f) {
		if (!base.show(AnimationMode.Zoom, true)) {
			return false;
		}
		okayCB = aOkayCB;
		cancelCB = aCancelCB;
		Utils.changeText(content, msg);

		// icon and number
		if (custPanel != null) {
			custPanel.SetActive(icon != null);
			if (icon != null) {
				GameObject iconObj = custPanel.transform.Find("Icon").gameObject;
				Utils.changeImage(iconObj, icon);
				iconObj.GetComponent<RectTransform>().sizeDelta = new Vector2(iconSize, iconSize);
				Utils.changeText(custPanel.transform.Find("Text"), text != null ? text : string.Empty);
			}
		}

		// extra panel under the question
		if (extraPanel != null) {
			Destroy(extraPanel);
		}
		extraPanel = panel;
		if (panel != null) {
			float width = panel.GetComponent<RectTransform>().sizeDelta.x;
			panel.transform.SetParent(transform);
			panel.transform.localScale = new Vector3(1f, 1f, 1f);
			panel.transform.localPosition = new Vector2(-width / 2, 0f);
			panel.SetActive(true);
		}
		return true;
	}

	public void doOkay() {
		OnOkayDelegate cb = okayCB;
		okayCB = null;
		cancelCB = null;
		if (cb != null) {
			cb();
		}
		hide(AnimationMode.Unknow, true);
	}

	public void doCancel() {
		OnCancelDelegate cb = cancelCB;
		okayCB = null;
		cancelCB = null;
		if (cb != null) {
			cb();
		}
		hide(AnimationMode.Unknow, true);
	}

	public override void doClose() {
		doCancel();
	}

	protected override void didHide() {
		base.didHide();
		if (extraPanel != null) {
			Destroy(extraPanel);
			extraPanel = null;
		}
	}
}
