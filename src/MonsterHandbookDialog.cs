using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handbook page of one creature type: its picture, name, grow rates and dream weapon, plus how
/// many creature types the player has met. A type not met yet shows only a question mark.
/// </summary>
public class MonsterHandbookDialog : MyDialog {
	public GameObject	picture;
	public GameObject	lblDesc;

	Monster monster;

	public MonsterHandbookDialog() {
	}

	public bool show(Monster m, MyScene scene) {
		// Returns before showing the dialog, so a null monster leaves it hidden.
		if (m == null) {
			Utils.logWarning("!!!!!!! there is no monster object!");
			return false;
		}

		if (!base.show()) {
			return false;
		}

		this.monster = m;
		this.scene = scene;

		bool bUnlocked = GameData.instance.isUnlockedCreatureType(m.type);
		Utils.changeText(lblTitle, bUnlocked ? m.getName() : "???");

		// picture
		Utils.removeAllChildren(picture);
		float size = Utils.getBoundarySize(picture).x;
		GameObject imgObj = bUnlocked ? m.createImageObj(size) : Utils.createImageGameObject("icon_question");
		imgObj.transform.SetParent(picture.transform);
		imgObj.transform.localPosition = new Vector2(0, 0);

		updateText(bUnlocked);
		displayPanel.transform.localPosition = new Vector2(0, 0);
		return true;
	}

	private void updateText(bool bUnlocked) {
		string desc = string.Empty;
		if (bUnlocked) {
			desc += Utils.getString("S_CON") + ": " + monster.growCon.ToString("F1") + "  "
				+ Utils.getString("S_STR") + ": " + monster.growStr.ToString("F1") + "\n";
			desc += Utils.getString("S_DEX") + ": " + monster.growDex.ToString("F1") + "  "
				+ Utils.getString("S_INT") + ": " + monster.growInte.ToString("F1") + "\n";
			// Only monsters dream of a weapon; humans and summoned creatures have none.
			if (monster.isMonster()) {
				desc += Utils.getString("S_DREAM_WEAPON") + ": " + Weapon.getDefaultNameByType(monster.dreamWeapon) + "\n";
			}
		}
		else {
			desc += Utils.getString("S_HANDBOOK_LOCKED") + "\n";
		}

		// Counts the met types among all creature types, e.g. "5 / 35".
		int unlocked = 0;
		var allTypes = Monster.getAllCreatureTypes();
		foreach (Monster.Type t in allTypes) {
			if (GameData.instance.isUnlockedCreatureType(t)) {
				unlocked++;
			}
		}
		desc += Utils.getString("S_HANDBOOK_UNLOCKED", unlocked, allTypes.Count);
		Utils.changeText(lblDesc, desc);
	}
}
