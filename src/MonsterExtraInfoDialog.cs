/*
 * Shows a monster's kill, death and steal counts in a scrolling text panel. show refuses a null
 * monster, stores the monster and scene, fills the text, then resets the panel's position and
 * size. After that it sizes the panel to the text's measured height plus 3, so the scroll range
 * covers the full text.
 */
using UnityEngine;
using UnityEngine.UI;

public class MonsterExtraInfoDialog : MyDialog {
	public GameObject	textobj;
	// scroll view component
	public GameObject	viewport;

	Monster monster;
	float totalHeight;

	public MonsterExtraInfoDialog() {
	}

	protected override void Start() {
		base.Start();

		Utils.changeText(this.lblTitle,
		                 Utils.getString("S_MONSTER_EXTRA_INFO_DLG_TITLE"));
	}

	public bool show(Monster m, MyScene scene) {
		if (m == null) {
			Utils.logWarning("!!!!!!! there is no monster object!");
			return false;
		}

		if (!base.show()) {
			return false;
		}

		this.monster = m;
		this.scene = scene;

		this.updateText();
		displayPanel.transform.localPosition = new Vector2(0, 0);
		RectTransform displayRect = displayPanel.GetComponent<RectTransform>();
		displayRect.sizeDelta = new Vector2(0, 0);


		// Measured after updateText so the height reflects the new text.
		this.totalHeight = this.textobj.getActualHeight();
		if (displayPanel != null) {
			var rect = displayPanel.GetComponent<RectTransform>();
			rect.SetHeight(totalHeight+3);
		}

		return true;
	}

	private void updateText() {
		string desc = string.Empty;
		desc += Utils.getString("S_ANALYTSIS_KILL_COUNT") + ": " + monster.killCount + "\n";
		desc += Utils.getString("S_ANALYTSIS_DEAD_COUNT") + ": " + monster.deadCount + "\n";
		desc += Utils.getString("S_ANALYTSIS_STEAL_COUNT") + ": " + monster.stealCount + "\n";

		// Drops the trailing newline left after the steal count line.
		desc = desc.Substring(0, desc.Length-1);
		Utils.changeText(this.textobj, desc);
	}
}
