using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// Lists a customer's weapon and armours. A tap on one opens the scene's item info dialog in this
/// dialog's mode, where the item is enchanted, repaired or upgraded.
/// </summary>
public class MonsterEquipmentDialog : MyDialog {
	Monster monster;
	ItemInfoDialog.Mode mode = ItemInfoDialog.Mode.Unknown;

	public MonsterEquipmentDialog() {
	}

	protected override void Awake() {
		base.Awake();
		// The template is only cloned, never shown itself.
		templateBlock.SetActive(false);
	}

	public bool show(Monster m, ItemInfoDialog.Mode aMode) {
		if (m == null) {
			Utils.logWarning("!!!!!!! there is no monster object!");
			return false;
		}
		if (!base.show(AnimationMode.Slide, true)) {
			return false;
		}
		monster = m;
		mode = aMode;
		Utils.changeText(lblTitle, m.getName());
		updateDisplay();
		return true;
	}

	/// <summary>
	/// Shown for a customer waiting at the enchanter, repairer or upgrader.
	/// </summary>
	public bool isForOperating() {
		return (mode == ItemInfoDialog.Mode.Enchant ||
		        mode == ItemInfoDialog.Mode.Repair ||
		        mode == ItemInfoDialog.Mode.Upgrade);
	}

	void updateDisplay() {
		Utils.removeAllChildren(displayPanel);

		List<Item> items = new List<Item>();
		if (monster.weapon != null) {
			items.Add(monster.weapon);
		}
		foreach (Armor arm in monster.armors.Values) {
			if (arm != null) {
				items.Add(arm);
			}
		}

		// One block a row, from the top of the panel down.
		float height = templateBlock.GetComponent<RectTransform>().sizeDelta.y;
		for (int i = 0; i < items.Count; i++) {
			Item item = items[i];
			GameObject block = (GameObject) GameObject.Instantiate(templateBlock);
			block.name = "Item Block";
			block.transform.SetParent(displayPanel.transform);
			block.transform.localScale = new Vector3(1f, 1f, 1f);
			block.transform.localPosition = new Vector2(0f, -i * height);
			block.SetActive(true);

			ItemBlock itb = block.GetComponent<ItemBlock>();
			itb.dataobj = item;

			Utils.changeImage(block.transform.Find("Item Image"), item.getSprite());
			Utils.changeText(block.transform.Find("Text"), item.name);
		}
		RectTransform rt = displayPanel.GetComponent<RectTransform>();
		rt.sizeDelta = new Vector2(rt.sizeDelta.x, items.Count * height);
	}

	/// <summary>
	/// Reads the clicked block from the event system, so it has to be wired as the click handler of
	/// an item block.
	/// </summary>
	public void selectItem() {
		GameObject obj = EventSystem.current.currentSelectedGameObject;
		ItemBlock itemBlock = obj.GetComponent<ItemBlock>();
		SoundManager.play("beep");
		scene.showItemInfo(itemBlock.dataobj, mode);
	}
}
