/*
 * Shows one monster's stats as text, built from localised labels and live values, e.g. "HP: 30 /
 * 50". show stores the monster only after the null check and the base show pass. doShowExtraInfo
 * later hands that monster and the scene to the extra info dialog, and its button appears only
 * when that dialog is assigned.
 */
using UnityEngine;

/// <summary>
/// A monster's level, attributes and weapon. Its button opens the extra information (kills,
/// deaths, thefts) when the dialog has that dialog.
/// </summary>
public class MonsterInfoDialog : MyDialog {
	public GameObject lblDesc;
	public GameObject btnExtraInfo;
	public MonsterExtraInfoDialog extraInfoDlg;

	Monster monster;

	public MonsterInfoDialog() {
	}

	public bool show(Monster m) {
		if (m == null) {
			Utils.logWarning("!!!!!!! there is no monster object!");
			return false;
		}
		if (!base.show(AnimationMode.Slide, true)) {
			return false;
		}
		monster = m;

		Utils.changeText(lblTitle, m.getName());

		string desc = string.Empty;
		desc += Utils.getString("S_LEVEL") + ": " + m.level + "\n";
		desc += Utils.getString("S_HP") + ": " + m.hp + " / " + m.maxHp + "\n";
		desc += Utils.getString("S_MP") + ": " + m.mp + " / " + m.maxMp + "\n";
		desc += Utils.getString("S_CON") + ": " + m.con + "  " + Utils.getString("S_STR") + ": " + m.str + "\n";
		desc += Utils.getString("S_DEX") + ": " + m.dex + "  " + Utils.getString("S_INT") + ": " + m.inte + "\n";
		desc += Utils.getString("S_DAMAGE") + ": " + m.dmgMin + " - " + m.dmgMax + "\n";
		// With no weapon, the line reads the localised S_NONE text.
		string weaponName = (m.weapon != null) ? m.weapon.name : Utils.getString("S_NONE");
		desc += Utils.getString("S_WEAPON") + ": " + weaponName + "\n";
		desc += Utils.getString("S_MONEY") + ": " + m.money;
		Utils.changeText(lblDesc, desc);

		if (btnExtraInfo != null) {
			btnExtraInfo.SetActive(extraInfoDlg != null);
		}
		return true;
	}

	public void doShowExtraInfo() {
		// Before any successful show, monster is null and the button does nothing.
		if (extraInfoDlg != null && monster != null) {
			extraInfoDlg.show(monster, scene);
		}
	}
}
