/*
 * Builds a language picker whose blocks are clones of a hidden template, stacked downward in the
 * display panel, and whose button text holds each language's index. When a button is pressed,
 * doSetLanguage highlights the enclosing block, parses the index back from the button text and
 * asks the scene to confirm. The confirm and cancel callbacks both restore the block's colour
 * through the shared selectedBlock and blockColor fields. Confirming also hides the dialog and,
 * only when the language differs from the stored one, applies it after a loading animation and
 * resets the main scene's text.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LanguageDialog : MyDialog {
	/// <summary>
	/// Set in doSetLanguage and read later by confirmedSelection, so it must be assigned before the
	/// confirm callback runs.
	/// </summary>
	Const.Language selectedLang;
	GameObject	selectedBlock;
	/// <summary>
	/// Colour of the block before highlighting, saved so confirm or cancel can put it back.
	/// </summary>
	Color 		blockColor;
	Color 		selectedBlockColor = MyColor.teal;

	public LanguageDialog() {

	}

	protected override void Awake() {
		base.Awake();

		// The template stays inactive so only its clones show in the panel.
		templateBlock.SetActive(false);
	}

	public override bool show(AnimationMode mode = AnimationMode.Slide,
	                          bool bPlaySoundEffect=true) {
		if (base.show(mode, bPlaySoundEffect)) {
			this.initSelections();
			return true;
		}
		return false;
	}

	protected override void initText() {
		string text = Utils.getString("S_MAIN_MENU_SET_LANGUAGE");
		Utils.changeText(lblTitle, text);
	}

	private List<Const.Language> getLanguageList() {
		List<Const.Language> list = new List<Const.Language>();
		// Lists the first three enum values (0, 1, 2) in order, so a list position equals the enum
		// value, which doSetLanguage relies on when casting the parsed index.
		int maxCount = 3;
		for (int i=0; i<maxCount; i++) {
			Const.Language lang = (Const.Language)i;
			list.Add(lang);
		}
		return list;
	}

	private string getLanguageName(Const.Language lang) {
		string text = null;
		switch (lang) {
		case Const.Language.English:
			text = "English";
			break;
		case Const.Language.TraditionalChinese:
			text = "繁體中文";
			break;
		case Const.Language.SimpleChinese:
			text = "简体中文";
			break;
		}
		return text;
	}

	public void initSelections() {
		float totalHeight = 0;
		float yOffset = 10;

		int n = 0;

		Vector2 size = templateBlock.GetSize();	// get block size
		// remove previous blocks
		Utils.removeAllChildren(displayPanel);

		// create a block for each language
		List<Const.Language> list = getLanguageList();
		foreach (var lang in list) {
			float x = 0;
			// Blocks stack downward; with a block height of 50 and yOffset 10, they sit at y 0,
			// -60 and -120.
			float y = n * -(size.y + yOffset);
			GameObject go = (GameObject)Instantiate(templateBlock);
			go.name = "Product " + n;

			go.transform.SetParent(displayPanel.transform);
			go.transform.localScale = new Vector2(1, 1);
			go.transform.localPosition = new Vector2(x, y);
			RectTransform rect = go.GetComponent<RectTransform>();
			rect.offsetMin = new Vector2(0, rect.offsetMin.y);	// left
			rect.offsetMax = new Vector2(0, rect.offsetMax.y);	// right
			go.SetActive(true);

			// setup the value of the button
			Transform stock = go.transform.Find("Button");
			// The button's text carries the index n, which doSetLanguage parses back to find the
			// language.
			Utils.changeText(stock, n.ToString());

			// display the attributes
			Transform desc = go.transform.Find("Title");
			string title = this.getLanguageName(lang);
			Utils.changeText(desc, title);

			// Ends as the bottom edge of the last block; with the example above, 120 + 50 = 170,
			// enough height to hold all blocks.
			totalHeight = -y + size.y;
			n++;
		}

		// set the total size of the display dialog
		RectTransform displayRect = displayPanel.GetComponent<RectTransform>();
		displayRect.sizeDelta = new Vector2(displayRect.sizeDelta.x, totalHeight);
		displayPanel.transform.localPosition = new Vector2(0, 0);
	}
	
	public void doSetLanguage() {
		// The pressed button; its parent is the language block, whose Image is recoloured as the
		// highlight.
		var selectedObject = EventSystem.current.currentSelectedGameObject;
		if (selectedObject != null) {
			var parent = selectedObject.transform.parent;
			var parentObject = parent.gameObject;
			if (parentObject) {
				this.selectedBlock = parentObject;
				var image = parentObject.GetComponent<Image>();
				this.blockColor = image.color;
				image.color = this.selectedBlockColor;
			}
			var textComp = selectedObject.GetComponent<Text>();
			if (textComp != null) {
				int index = 0;
				if (int.TryParse(textComp.text, out index)) {
					var list = this.getLanguageList();
					// Rejects parsed numbers past the end of the language list.
					if (index < list.Count) {
						this.selectedLang = (Const.Language)index;

						var titleTransform = this.selectedBlock.transform.Find("Title");
						var titleObj = titleTransform.gameObject;
						var titleComp = titleObj.GetComponent<Text>();
						var confirmMsg = Utils.getString("S_CONFIRM_CHANGE_LANGUAGE", titleComp.text);
						this.scene.confirm(confirmMsg, this.confirmedSelection, this.cancelSelection);
					} else {
						Utils.logWarning("index value is wrong! " + index);
					}
				} else {
					Utils.logWarning("cannot parse text to number");
				}
			} else {
				Utils.logWarning("there is no text component");
			}
		} else {
			Utils.logWarning("there is no selected game object");
		}
	}

	private void confirmedSelection() {
		if (this.selectedBlock != null) {
			var image = this.selectedBlock.GetComponent<Image>();
			image.color = this.blockColor;
			this.selectedBlock = null;
		}

		this.hide();

		var cur = GameData.instance.getLanguage();
		// The loading animation and text reset run only when the language actually changes, after
		// a 0.7 second delay.
		if (this.selectedLang != cur) {
			float duration = 0.7f;
			this.scene.showLoadingAnim(duration);
			Utils.delayProcess(duration, ()=>{
				this.scene.hideLoadingAnim();
				GameData.instance.setLanguage(this.selectedLang);
				MainScene.instance.resetText();
			});
		} else {
			Utils.log("it's the same language, no need to change.");
		}
	}
	
	private void cancelSelection() {
		if (this.selectedBlock != null) {
			var image = this.selectedBlock.GetComponent<Image>();
			image.color = this.blockColor;
			this.selectedBlock = null;
		}
	}
}
