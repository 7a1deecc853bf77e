/*
 * Shows a tabbed list of rack types, equipment types or the player's stashed equipment, and lets
 * the player buy a shop entry or sell a stashed one. Selecting a tab sets the category, then
 * updateDisplay recolors the tabs, sets the title, rebuilds dataList and starts showNextData. That
 * coroutine creates one block per entry with a short pause between them, starting a fresh instance
 * of itself after each block until the list runs out. Each block stores its dataList position in a
 * MyObject component, and doSelectBlock reads it back to find the entry to confirm. While the
 * tutorial is on, choices are restricted and indicator arrows are moved onto blocks or tabs.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class EquipmentListDialog : MyDialog
{
	/// <summary>
	/// Pause in seconds between creating successive blocks, so the list fills in progressively
	/// rather than all in one frame.
	/// </summary>
	private const float SHOW_NEXT_DATA_DELAY = 0.02f;

    public GameObject btnRackTab;
    public GameObject btnEqTab;
    public GameObject btnStashTab;

    /// <summary>
    /// doSelectCategory casts a tab's MyObject.custValue straight to this enum, so tabs must carry
    /// 0 for Rack, 1 for Equipment and 2 for Stash.
    /// </summary>
    public enum Category{
    	Rack,
    	Equipment,
    	Stash
    };
    
    /// <summary>
    /// Entries currently shown; each block's custValue is an index into this list, and the list is
    /// replaced on every updateDisplay.
    /// </summary>
    private List<Equipment> dataList;
    /// <summary>
    /// index is the next dataList position showNextData will render; total counts blocks already
    /// placed and sets each new block's vertical offset.
    /// </summary>
    private int index = 0;
    private int total = 0;
    /// <summary>
    /// Starts as Rack, the enum's zero value, until selectCategory assigns another category.
    /// </summary>
    private Category category;

    private Color32 NORMAL_TAB_COLOR = (Color32)Color.white;
    private Color32 NORMAL_TAB_TEXT_COLOR = new Color32(50, 50, 50, 255);
    private Color32 SELECTED_TAB_COLOR = new Color32(28, 180, 255, 255);
    private Color32 SELECTED_TAB_TEXT_COLOR = new Color32(255, 255, 255, 255);
    public bool bUpdateDisplay = true;

    public EquipmentListDialog() {
    }
    
    protected override void Start()
    {
        base.Start();
        // The template is only cloned; each clone is activated individually in showNextData.
        templateBlock.SetActive(false);
    }
    
    protected override void initText ()
    {
        base.initText();

        string text = null;
        text = Utils.getString("S_RACK");
        Utils.changeText(btnRackTab.transform.Find("Text"), text);

        text = Utils.getString("S_EQUIPMENT");
        Utils.changeText(btnEqTab.transform.Find("Text"), text);

        text = Utils.getString("S_STASH");
        Utils.changeText(btnStashTab.transform.Find("Text"), text);
    }
    
    public void updateDisplay() {
        // Old blocks are removed first; otherwise the new blocks, which start again at y = 0,
        // would overlap them.
        Utils.removeAllChildren(displayPanel);

        // change tap colors
        Utils.setColor(btnRackTab, NORMAL_TAB_COLOR);
        Utils.setColor(btnEqTab, NORMAL_TAB_COLOR);
        Utils.setColor(btnStashTab, NORMAL_TAB_COLOR);

        GameObject rackText = btnRackTab.transform.Find("Text").gameObject;
        Utils.setColor(rackText, NORMAL_TAB_TEXT_COLOR);

        GameObject eqText = btnEqTab.transform.Find("Text").gameObject;
        Utils.setColor(eqText, NORMAL_TAB_TEXT_COLOR);

        GameObject stashText = btnStashTab.transform.Find("Text").gameObject;
        Utils.setColor(stashText, NORMAL_TAB_TEXT_COLOR);

        switch(category) {
        case Category.Rack:
        	Utils.setColor(btnRackTab, SELECTED_TAB_COLOR);
        	Utils.setColor(rackText, SELECTED_TAB_TEXT_COLOR);
        	break;
        case Category.Equipment:
        	Utils.setColor(btnEqTab, SELECTED_TAB_COLOR);
        	Utils.setColor(eqText, SELECTED_TAB_TEXT_COLOR);
        	break;
    	case Category.Stash:
        	Utils.setColor(btnStashTab, SELECTED_TAB_COLOR);
        	Utils.setColor(stashText, SELECTED_TAB_TEXT_COLOR);
        	break;
        }

        if (category == Category.Rack) {
            string rackName = Utils.getString("S_RACK");
            string title = Utils.getString("S_EQUIPMENT_LIST_DLG_TITLE", rackName);
            Utils.changeText(lblTitle, title);

        	dataList = new List<Equipment>();
	        // Rack entries come from types 1 to 3, each expanded to one instance per level; a type
	        // whose max level is 3 adds levels 1, 2 and 3. Rack instances fit in a
	        // List<Equipment>, so Rack derives from Equipment.
	        for (int i = 0, count = 3; i < count; i++) {
	            Equipment.Type type = (Equipment.Type) (1 + i);
	            
	            int maxLevel = Equipment.getMaxLevelByType(type);
	            for (int j = 0; j < maxLevel; j++) {
	                int lv = j + 1;
	                Rack data = Rack.getInstance(type, lv);
	                dataList.Add(data);
	            }
	        }
        }
        else if (category == Category.Equipment) {
            string eqName = Utils.getString("S_EQUIPMENT");
            string title = Utils.getString("S_EQUIPMENT_LIST_DLG_TITLE", eqName);
            Utils.changeText(lblTitle, title);

        	dataList = new List<Equipment>();
	        // Equipment entries cover types 4 through 13 (4 + i for i = 0..9), again one instance
	        // per level.
	        for (int i = 0, count = 10; i < count; i++) {
	            Equipment.Type type = (Equipment.Type) (4 + i);

	            int maxLevel = Equipment.getMaxLevelByType(type);
	            for (int j = 0; j < maxLevel; j++) {
	                int lv = j + 1;
	                Equipment data = Equipment.getInstance(type, lv);
	                dataList.Add(data);
	            }
	        }
        }
        else {
            string title = Utils.getString("S_EQUIPMENT_LIST_DLG_TITLE_STASH");
            Utils.changeText(lblTitle, title);

        	// The stash tab shows the list returned by GameData rather than building a catalog.
        	dataList = GameData.instance.getStashEquipments();
        }

        // Reset so the new coroutine renders from the first entry and places it at the top.
        index = 0;
        total = 0;
        StartCoroutine(showNextData());

        if (GameScene.instance != null) {
			Utils.delayProcess(0.5f, GameScene.instance.updateToolbar);
        }
    }

    public override bool show(AnimationMode mode = AnimationMode.Slide, bool bPlaySoundEffect = true) {
        if (base.show(mode, bPlaySoundEffect)) {
            updateDisplay();
            // Scrolls the content back to the top whenever the dialog opens.
            displayPanel.transform.localPosition = new Vector2(0, 0);

            return true;
        }

        return false;
    }

	/// <summary>
	/// Renders one entry per call: it builds its block, waits SHOW_NEXT_DATA_DELAY, starts the next
	/// instance, then resizes the content panel. The chain stops when dataList is null or index
	/// reaches its count.
	/// </summary>
	IEnumerator showNextData() {
		RectTransform cprt = displayPanel.GetComponent<RectTransform>();

    	if (dataList != null && index < dataList.Count) {
    		Equipment eq = dataList[index++];

    		bool bLocked = false;
    		int playerLv = GameData.instance.playerData.level;
			int reqLv = eq.getRequiredLevel();
			// An entry is locked when the player's level is below its required level; in the shop
			// tabs, locked entries get a filled image and question-mark text.
			if (playerLv < reqLv) {
				bLocked = true;
			}

			GameObject gobj = Instantiate(templateBlock);
			gobj.name = "Block";
			gobj.transform.SetParent(displayPanel.transform);
			gobj.SetActive(true);

			MyObject myobj = gobj.AddComponent<MyObject>();
			// index was already advanced at the read above, so subtracting one gives this entry's
			// position in dataList.
			myobj.custValue = index - 1; // data index

			// English text gets blocks that are 40 units taller.
			if (GameData.isEnglish) {
				float blockH = gobj.GetHeight();
				blockH += 40;
				gobj.SetHeight(blockH);
			}

			Sprite sprite = eq.getSprite();
			if (sprite != null) {
				GameObject imgObj = Utils.createImageGameObject(sprite);
				if (imgObj != null) {
					GameObject imgPanelObj = gobj.transform.Find("Img Panel").gameObject;
					imgObj.transform.SetParent(imgPanelObj.transform);

					Vector2 panelSize = Utils.getBoundarySize(imgPanelObj);
					Vector2 imgSize = Utils.getSpriteActualSize(imgObj);
					// Scales the sprite down while keeping its aspect ratio. Example: a 200×100
					// image in a 150×150 panel has ratio 0.5 and becomes 150×75.
					float ratio = imgSize.y / imgSize.x;
					if (imgSize.x > panelSize.x) {
						imgSize.x = panelSize.x;
						imgSize.y = imgSize.x * ratio;
					}
					else if (imgSize.y > panelSize.y) {
						imgSize.y = panelSize.y;
						imgSize.x = imgSize.y / ratio;
					}

					RectTransform imgRt = imgObj.GetComponent<RectTransform>();
					imgRt.SetSize(imgSize);
					// Centers the image in its panel, measured from the top-left with y decreasing
					// downward.
					imgObj.transform.localPosition = new Vector2(panelSize.x / 2, -panelSize.y / 2);

					if (category != Category.Stash && bLocked) {
						// Only shop entries are filled when locked; stash items are never filled
						// here.
						Utils.fillColor(imgObj);
					}
				}
			}
			else {
				string spriteName = eq.getSpriteName();
				logWarning("there is no sprite! " + spriteName);
			}

			GameObject panelObj = gobj.transform.Find("Info Panel").gameObject;
			GameObject fieldObj = null;
			GameObject valueObj = null;
			float fieldX = 0;
			float fieldW = 0;
			float valueGap = 10;

			fieldObj = panelObj.transform.Find("Name").gameObject;
			if (category != Category.Stash && bLocked) {
				Utils.changeText(fieldObj, "??????");
			}
			else {
				Utils.changeText(fieldObj, eq.getName());
			}

			GameObject descObj = panelObj.transform.Find("Desc").gameObject;
			if (category != Category.Stash && bLocked) {
				Utils.changeText(descObj, "????????????");
			}
			else {
				Utils.changeText(descObj, eq.getDesc());
			}

			fieldObj = panelObj.transform.Find("Price Field").gameObject;
			valueObj = panelObj.transform.Find("Price Value").gameObject;
			GameObject iconObj = panelObj.transform.Find("Icon Gold").gameObject;
			if (category != Category.Stash && bLocked) {
				Utils.changeText(fieldObj, "??????");
				valueObj.SetActive(false);
				iconObj.SetActive(false);
			}
			else {
				// The stash shows the selling price, and the shop tabs show the purchase price.
				string text = category == Category.Stash ? Utils.getString("S_SELLING_PRICE")
					: Utils.getString("S_PRICE");
				Utils.changeText(fieldObj, text + ":");
				text = category == Category.Stash ? eq.getSellingPrice().ToString() : eq.getPrice().ToString();
				Utils.changeText(valueObj, text);

				fieldX = fieldObj.transform.localPosition.x;
				fieldW = Utils.getActualWidth(fieldObj);
				float iconW = 24;
				
				// Puts the gold icon valueGap after the label's measured width and the value after
				// the 24-unit icon. For a label at x = 0 and width 80, the icon lands at 90 and
				// the value at 114.
				iconObj.transform.localPosition = new Vector2(fieldX + fieldW + valueGap, iconObj.transform.localPosition.y);
				valueObj.transform.localPosition = new Vector2(fieldX + fieldW + valueGap + iconW, valueObj.transform.localPosition.y);
			}
			
			RectTransform rt = gobj.GetComponent<RectTransform>();
			float height = rt.GetHeight();
			// The block stretches across the panel width and is anchored to the top with a
			// top-left pivot, so localPosition.y measures downward from the top.
			rt.sizeDelta = new Vector2(0, height);
			rt.localScale = new Vector2(1, 1);
			rt.anchorMin = new Vector2(0, 1);
			rt.anchorMax = new Vector2(1, 1);
			rt.pivot = new Vector2(0, 1);
			
			float gap = 10;
			// Stacks blocks downward; with height 120 and gap 10, the third block (total = 2) sits
			// at y = −260.
			float y = -total * (height + gap);
			rt.localPosition = new Vector2(0, y);

			if (!bLocked) {
				// Only unlocked entries are recorded as viewed for their type and level.
				GameData.instance.setEquipmentTypeAsViewed(eq.type, eq.level);
			}
			
			total++;

			yield return new WaitForSeconds(SHOW_NEXT_DATA_DELAY);
            // StartCoroutine runs the next instance up to its first yield before returning, so
            // total may already include the following block here. The last instance finds no data
            // and leaves total alone, so the final resize covers all n blocks: three blocks of 120
            // with gap 10 give 380.
            StartCoroutine(showNextData());

			float totalHeight = total * height + (total - 1) * gap;
            cprt.sizeDelta = new Vector2(cprt.sizeDelta.x, totalHeight);
		}
    }

    /// <summary>
    /// Reads the tapped tab's MyObject.custValue and converts it to a Category.
    /// </summary>
    public void doSelectCategory() {
    	GameObject obj = Utils.getSelectedGUI();
        MyObject myObj = obj.GetComponent<MyObject>();
        Category category = (Category) myObj.custValue;
        
        selectCategory(category);
    }

    public void selectCategory(Category aCategory) {
        SoundManager.play("beep");

    	category = aCategory;
        updateDisplay();

		GameScene gs = GameScene.instance;
		// In the tutorial, the arrow is moved to the first block of the newly built list.
		if (gs != null && gs.bTutorialEnabled) {
			scene.clearIndicators();

			Vector2 arrowPos = new Vector2(150, -220);
			GameObject target = gs.eqListDlg.getBlockAt(0);
			GameObject arrowObj = scene.showIndicatorAtTarget(target, arrowPos);
		}
    }

    /// <summary>
    /// Finds the tapped entry from the block's stored index, checks the tutorial and level rules,
    /// then asks for confirmation to sell or buy.
    /// </summary>
    public void doSelectBlock() {
        SoundManager.play("beep");

		GameObject obj = Utils.getSelectedGUI();
        MyObject myObj = obj.GetComponent<MyObject>();
        int myDataIndex = myObj.custValue;
        Equipment data = dataList[myDataIndex];
        string eqName = data.getName();

		GameScene gameScene = GameScene.instance;
        if (gameScene != null && gameScene.bTutorialEnabled) {
        	// During the tutorial, only a weapon rack or a checkout counter can be picked, and
        	// each only while the list fetched with Type.Unknown holds none of that type.
        	List<Equipment> list = GameData.instance.getEquipments(Equipment.Type.Unknown);
        	if (data.type != Equipment.Type.WeaponRack && data.type != Equipment.Type.CheckoutCounter) {
        		gameScene.showDisableUIMsg();
        		return;
        	}

        	if (data.type == Equipment.Type.WeaponRack) {
        		foreach (Equipment eq in list) {
        			if (eq.type == Equipment.Type.WeaponRack) {
	        			gameScene.showDisableUIMsg();
	        			return;
        			}
	        	}
	        }
	        else {
	        	foreach (Equipment eq in list) {
        			if (eq.type == Equipment.Type.CheckoutCounter) {
	        			gameScene.showDisableUIMsg();
	        			return;
        			}
	        	}
	        }
        }

		// The level requirement applies only to shop tabs; stashed items can be sold regardless of
		// level.
		if (category != Category.Stash) {
			int playerLv = GameData.instance.playerData.level;
			int reqLv = data.getRequiredLevel();
			if (playerLv < reqLv) {
				string msg = Utils.getString("S_ALERT_UNLOCK_REQ_LEVEL", reqLv);
				scene.alert(msg);
				SoundManager.playError();
				return;
			}
		}

        string key = category == Category.Stash ? "S_CONFIRM_SELL_EQUIPMENT" : "S_CONFIRM_PURCHASE_EQUIPMENT";
        string msgText = Utils.getString(key, eqName);

        // show confirm dialog
        scene.confirm(msgText, delegate {
			// This runs only after the player confirms; data is the entry captured when the block
			// was tapped.
			if (category == Category.Stash) {	// sell equiment
				int price = data.getSellingPrice();

				// remove the selected data from the stash
				GameData.instance.removeEquipment(data);
				GameData.instance.playerData.increaseMoney(price);

				scene.showPlayerInfo(true);
				SoundManager.play("sell");

				updateDisplay();
			}
			else {
				int price = data.getPrice();
				// The purchase goes ahead only when decreaseMoney reports success. The stash gets
				// a copy marked bStashed, and the catalog instance in dataList is left as is.
				if (GameData.instance.playerData.decreaseMoney(price)) {
					Equipment newEq = data.copy();
					newEq.bStashed = true;
					GameData.instance.addEquipment(newEq);

					scene.showPlayerInfo(true);
					SoundManager.play("buy");

					// check tutorial
					if (scene.bTutorialEnabled) {
						if (data.type == Equipment.Type.WeaponRack) {
							scene.clearIndicators();

							// After a weapon rack is bought in the tutorial, the arrow moves to
							// the Equipment tab.
							Vector2 arrowPos = new Vector2(0, -90);
							GameObject target = gameScene.eqListDlg.getBlockAt(0);
							GameObject arrowObj = scene.showIndicatorAtTarget(btnEqTab, arrowPos);
						}

						bool bWeaponRack = false;
						bool bCounter = false;
						List<Equipment> list = GameData.instance.getEquipments(Equipment.Type.Unknown);
						foreach (Equipment eq in list) {
		        			if (eq.type == Equipment.Type.WeaponRack) {
			        			bWeaponRack = true;
		        			}
		        			else if (eq.type == Equipment.Type.CheckoutCounter) {
			        			bCounter = true;
		        			}
			        	}

		        		// Once the list holds both a weapon rack and a checkout counter, tutorial
		        		// step 17 is shown.
		        		if (bWeaponRack && bCounter) {
							scene.showTutorial(17);
		        		}
					}
		        }
		        else {
					scene.alert("S_ALERT_MONEY_IS_NOT_ENOUGH");
					SoundManager.playError();
		        }
	        }
		});
    }

    /// <summary>
    /// Returns the block at the given child position, or logs a warning and returns null when the
    /// panel has no child there.
    /// </summary>
    public GameObject getBlockAt(int index) {
    	if (displayPanel.transform.childCount > index) {
			return displayPanel.transform.GetChild(index).gameObject;
    	}
    	else {
    		Utils.logWarning("the index exceeds the children count... index: " + index + ", children count: " + displayPanel.transform.childCount);
    		return null;
    	}
    }
}
