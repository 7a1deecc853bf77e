using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Grid of the materials the player holds, in type order, each with its number. A tap shows the
/// material's information, or, when bForChoose is set (the duplicator), picks that material.
/// </summary>
public class MaterialListDialog : MyDialog {
	private const int NUMBER_PER_ROW = 5;
	private const float PADDING = 5f;

	public bool bForChoose = false;

	private List<ItemMaterial.Type> types = new List<ItemMaterial.Type>();

	protected override void Awake() {
		base.Awake();
		// The template is only cloned, never shown itself.
		templateBlock.SetActive(false);
	}

	/// <summary>
	/// Rebuilt on every show, since materials change all the time.
	/// </summary>
	public override bool show(AnimationMode mode = AnimationMode.Slide, bool bPlaySoundEffect = true) {
		if (base.show(mode, bPlaySoundEffect)) {
			string key = bForChoose ? "S_CHOOSE_MATERIAL" : "S_MATERIAL_LIST_DLG_TITLE";
			Utils.changeText(lblTitle, Utils.getString(key));
			updateDisplay();
			displayPanel.transform.localPosition = new Vector2(0, 0);
			return true;
		}
		return false;
	}

	public void updateDisplay() {
		Utils.removeAllChildren(displayPanel);

		Dictionary<ItemMaterial.Type, int> materials = GameData.instance.getMaterials();
		types = Utils.getKeyList(materials);
		types.Sort();

		RectTransform cprt = displayPanel.GetComponent<RectTransform>();
		// Square blocks: a 500 wide panel with 5 per row gives 100 x 100 blocks.
		float width = cprt.sizeDelta.x / NUMBER_PER_ROW;
		int index = 0;
		foreach (ItemMaterial.Type type in types) {
			GameObject block = (GameObject) GameObject.Instantiate(templateBlock);
			block.name = "Material Block " + index;
			block.transform.SetParent(displayPanel.transform);
			block.transform.localScale = new Vector2(1f, 1f);
			float x = (index % NUMBER_PER_ROW) * width;
			float y = -(index / NUMBER_PER_ROW) * width;
			block.transform.localPosition = new Vector2(x, y);
			RectTransform rt = block.GetComponent<RectTransform>();
			rt.sizeDelta = new Vector2(width - PADDING, width - PADDING);
			block.SetActive(true);

			Utils.changeImage(block.transform.Find("Image"), ItemMaterial.getSpriteByType(type));
			Utils.changeText(block.transform.Find("Number"), materials[type].ToString());
			index++;
		}

		// Rows round up: 7 materials at 5 per row need 2 rows.
		int rows = (index + NUMBER_PER_ROW - 1) / NUMBER_PER_ROW;
		cprt.sizeDelta = new Vector2(cprt.sizeDelta.x, rows * width);
	}

	/// <summary>
	/// Wired as the click handler of a material block; the block's place under the panel gives
	/// its material, since blocks are added in the order of types.
	/// </summary>
	public void selectMaterial() {
		if (!isAbleToClickButton()) {
			scene.showDisableUIMsg();
			return;
		}
		GameObject block = EventSystem.current.currentSelectedGameObject;
		if (block == null) {
			logWarning("there is no selected game object");
			return;
		}
		int index = block.transform.GetSiblingIndex();
		if (index < 0 || index >= types.Count) {
			logWarning("index exceeds the material list... " + index);
			return;
		}
		ItemMaterial.Type type = types[index];
		GameScene gameScene = GameScene.instance;
		if (gameScene == null) {
			return;
		}
		if (bForChoose) {
			gameScene.didChooseMaterial(type);
		}
		else {
			gameScene.showMaterialInfoDlg(type, block.transform.position);
		}
	}
}
