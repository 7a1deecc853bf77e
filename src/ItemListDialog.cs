/*
 * Shows a grid of item tiles cloned from a template block, adding one tile per coroutine step so
 * the list fills in gradually. show opens the dialog and passes the list to updateDisplay.
 * updateDisplay clears the panel, copies the list into remainDatas and starts showNextData. Each
 * step takes the head of remainDatas, places a tile, counts it in total and resizes the panel to
 * fit. The ItemBlock flags set while a tile is built are later read by selectItem, which either
 * forwards the pick to GameScene or explains why it is locked. Subclasses hook the end of the
 * chain through didFinishShowData and can replace doUpgrade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ItemListDialog : MyDialog
{
	/// <summary>
	/// Columns per row in every mode except CustomerPicked, which uses 3.
	/// </summary>
	private const int NUMBER_PER_ROW = 5;
	private const float SHOW_NEXT_DATA_DELAY = 0.01f;
	/// <summary>
	/// Extra padding added to the panel height after the rows are counted.
	/// </summary>
	private const float TOTAL_HEIGHT_OFFSET = 7f;
	/// <summary>
	/// Player levels required per depository level, used by getReqLevel.
	/// </summary>
	private const int UPGRADE_REQ_LEVEL_GAP = 20;
	
	public GameObject btnUpgrade;
	/// <summary>
	/// When true, showNextData turns on each tile's familiarity icons; subclasses set it.
	/// </summary>
	protected bool bShowFamiliarity;
	
	/// <summary>
	/// Items not yet turned into tiles; showNextData always takes and removes index 0.
	/// </summary>
	List<Item> remainDatas;
	/// <summary>
	/// Tiles placed so far. It picks the grid cell of the next tile and gives the row count for the
	/// panel height; items skipped for lack of a sprite are not counted.
	/// </summary>
	int total;
	float totalHeight;
	ItemInfoDialog.Mode mode;
	
	protected override void Awake()
	{
		base.Awake();
		// Hides the template so that only its clones appear in the panel.
		templateBlock.SetActive(false);
	}

	public void show(string title, List<Item> aItems, ItemInfoDialog.Mode aMode) 
	{
		// Everything below runs only when the base dialog reports that it opened.
		if (base.show(AnimationMode.Slide, true))
		{
			mode = aMode;
		
			if (lblTitle != null) {
				Utils.changeText(lblTitle, title);
			}
			
			if (btnUpgrade != null) {
				// Hidden by default; ItemMakerDialog turns it back on after calling this.
				btnUpgrade.SetActive(false);
			}
			
			updateDisplay(aItems);
			// Resets the content panel's position so the list starts from its origin each time the
			// dialog opens.
			displayPanel.transform.localPosition = new Vector2(0f, 0f);
		}
	}
	
	public void updateDisplay(List<Item> aItems)
	{
		// Old tiles are removed first, and the copy lets the chain consume items without touching
		// the caller's list.
		Utils.removeAllChildren(displayPanel);
		
		remainDatas = new List<Item>(aItems);
		total = 0;
		
		// Only the first step is started here; each step starts the next one.
		StartCoroutine(showNextData());
	}
	
	IEnumerator showNextData()
	{
		// Cell size is recomputed on every step from the panel width. Cells are square, width =
		// panel width / columns, truncated to int; a 500-wide panel with 5 columns gives 100 by
		// 100 cells.
		RectTransform cprt = displayPanel.GetComponent<RectTransform>();
        int cw = (int) cprt.sizeDelta.x;
        int numberPerRow = mode == ItemInfoDialog.Mode.CustomerPicked ? 3 : NUMBER_PER_ROW;
		RectTransform trt = templateBlock.GetComponent<RectTransform>();
		int width = cw / numberPerRow;
		int height = width;

		// A null or empty remaining list ends the chain and calls didFinishShowData.
		if (remainDatas != null && remainDatas.Count > 0)
		{
			Item item = remainDatas[0];
			
			string spriteName = item.getSpriteFilename();
			Sprite sprite = Utils.getSpriteFromSheet(spriteName, "items_atlas");
			
			// The clone is created only after the sprite check; an item without a sprite is
			// skipped and the chain goes on with the next item.
			if (sprite != null)
			{
				GameObject block = (GameObject) GameObject.Instantiate(templateBlock);
				block.name = "Item Block";
				block.transform.SetParent(displayPanel.transform);
				block.SetActive(true);
				
				ItemBlock itb = block.GetComponent<ItemBlock>();
				itb.dataobj = item;
				
				GameObject imgObj = block.transform.Find("Item Image").gameObject;
				Utils.changeImage(imgObj, sprite);
				
				RectTransform rt = block.GetComponent<RectTransform>();
				rt.sizeDelta = new Vector2(width, height);
				rt.localScale = new Vector2(1f, 1f);
				// A top-left anchor and pivot make localPosition the tile's top-left corner, so x
				// grows to the right and rows go down as negative y.
				rt.anchorMin = new Vector2(0f, 1f);
				rt.anchorMax = new Vector2(0f, 1f);
				rt.pivot = new Vector2(0f, 1f);
		
				// The grid cell comes from the running count. With 5 columns and width 100, the
				// eighth tile (total = 7) lands in column 2, row 1, at (200, -100).
				float x = ((int) (total % numberPerRow)) * width;
				float y = - (total / numberPerRow) * height;
				rt.localPosition = new Vector2(x, y);
			    
				Transform icon = block.transform.Find("Quality Icon");
				if (icon != null) 
				{
					GameObject iconText = icon.transform.Find("Text").gameObject;
				
					Color color = Item.getColorByQuality(item.quality);
					Color textColor = Item.getTextColorByQuality(item.quality);
					
					// Normal items hide the badge; Magic, Rare and Epic get a tinted badge with
					// their initial.
					switch (item.quality) {
					case Item.Quality.Normal:
						icon.gameObject.SetActive(false);
						break;	
					case Item.Quality.Magic:
						Utils.setColor(icon.gameObject, color);
						Utils.setColor(iconText, textColor);
						Utils.changeText(iconText, "M");
						break;	
					case Item.Quality.Rare:
						Utils.setColor(icon.gameObject, color);
						Utils.setColor(iconText, textColor);
						Utils.changeText(iconText, "R");
						break;	
					case Item.Quality.Epic:
						Utils.setColor(icon.gameObject, color);
						Utils.setColor(iconText, textColor);
						Utils.changeText(iconText, "E");
						break;	
					}
				}
			
				if (item.bTransformed) 
				{
					sprite = Utils.getSpriteFromSheet("transformed_effect", null);
					GameObject effectObj = Utils.createImageGameObject(sprite);
					
					float size = Utils.getBoundarySize(block).x;
					
					effectObj.name = "Transformed Effect";
					effectObj.transform.SetParent(block.transform);
					// Moving the effect to the image's index pushes the image one place later, so
					// the effect draws behind the item image.
					int index = imgObj.transform.GetSiblingIndex();
					effectObj.transform.SetSiblingIndex(index);
					// Half the block size from the top-left pivot puts the effect at the block's
					// center.
					effectObj.transform.localPosition = new Vector2(size / 2, - size / 2);
					
					// set transformed effect image size
					effectObj.SetSize(new Vector2(size, size));
					
					// let transformed effect rotate
					MyRotater rotater = effectObj.AddComponent<MyRotater>();
					rotater.speed = MyDialog.ANIM_DURATION_SLIDE;
					rotater.bClockwise = false;
				}
				
				if (bShowFamiliarity) 
				{
					Transform fpanel = block.transform.Find("Familiarity Panel");
					if (fpanel != null)
					{
						int itemType = Item.getType(item);
						// Activates Icon 1 through Icon N for a familiarity of N. Icons missing
						// from the block are skipped, and with 0 the panel shows with no icon
						// turned on here.
						int familiar = GameData.instance.getPrototypeFamiliar(item.kind, itemType, item.level);
						for (int i = 0; i < familiar; i++)
						{
							Transform ficon = fpanel.Find("Icon " + (i + 1));
							if (ficon != null)
							{
								ficon.gameObject.SetActive(true);
							}
						}
						fpanel.gameObject.SetActive(true);
					}
				}
				
				GameScene gameScene = GameScene.instance;
				
				// In recommend mode, a tile gets a mark if the waiting monster cannot take it: the
				// monster needs tmpMoney of at least the actual price and a level of at least the
				// required level. The tile stays selectable.
				if (mode == ItemInfoDialog.Mode.PickForRecommend && gameScene.waitingRecommendMonster != null) {
					bool bAffordable = false;
					int cost = item.getAcutalPrice();
					int reqLv = item.getRequiredLevel();
					Monster mosnter = gameScene.waitingRecommendMonster.dataobj;
					if (mosnter.tmpMoney >= cost && mosnter.level >= reqLv) {
						bAffordable = true;
					}
					if (!bAffordable) {
						GameObject prefab = Resources.Load("Prefabs/Icon Improper", typeof(GameObject)) as GameObject;
						if (prefab != null) {
							GameObject iconX = (GameObject) GameObject.Instantiate(prefab);
							iconX.transform.SetParent(block.transform);
							Vector2 blockSize = Utils.getBoundarySize(block);
							iconX.transform.localPosition = new Vector2(blockSize.x/2-3f, -blockSize.y/2);
						}					
					}
				}
				
				// Prototype tiles start locked. Unlearned ones are color-filled and stay locked,
				// and learned ones below the required player level are grayscaled and stay locked.
				// Otherwise the tile unlocks, and it is only marked if the player lacks the money
				// or any material.
				if (item.bPrototype) {
					int reqLevel = item.getRequiredLevel();
					bool bLearned = item.isLearnedPrototype();
					
					itb.bLearnedPrototype = bLearned;
					itb.bLocked = true;
					
					if (!bLearned) {
						Utils.fillColor(imgObj);
					}
					else {
						int playerLv = GameData.instance.playerData.level; 
						bool bAvailable = playerLv >=  reqLevel;
						if (!bAvailable) {
							Utils.grayscale(imgObj);
						}
						else {
							itb.bLocked = false;
							
							bool bAffordable = true;
							int cost = item.price;
							if (GameData.instance.playerData.money < cost) {
								bAffordable = false;
							}
							
							if (bAffordable) {
								// A null material table only logs a warning and still counts as
								// affordable.
								Dictionary<ItemMaterial.Type, int> materials = item.getMaterials();
								if (materials != null) {
									// Stops at the first material the player has fewer of than
									// required.
									foreach (ItemMaterial.Type type in materials.Keys) {
										int reqNumber = materials[type];
										int number = GameData.instance.getMaterialNumber(type);
										if (number < reqNumber) {
											bAffordable = false;
											break;
										}
									}
								}
								else {
									Utils.logWarning("cannot find the item's material data!");
								}
							}
							
							if (!bAffordable) {
								GameObject prefab = Resources.Load("Prefabs/Icon Improper", typeof(GameObject)) as GameObject;
								if (prefab != null) {
									GameObject iconX = (GameObject) GameObject.Instantiate(prefab);
									iconX.transform.SetParent(block.transform);
									Vector2 blockSize = Utils.getBoundarySize(block);
									iconX.transform.localPosition = new Vector2(blockSize.x/2-3f, -blockSize.y/2);
								}		
							}
						}
					}
				}
				
				total++;
				remainDatas.RemoveAt(0);
				
				// A short pause between tiles; the rest of this step, the panel resize, runs after
				// it.
				yield return new WaitForSeconds(SHOW_NEXT_DATA_DELAY);
				StartCoroutine(showNextData());
			}
			else {
				// A skipped item starts the next step at once, without the delay, and is not
				// counted in total.
				remainDatas.RemoveAt(0);
				StartCoroutine(showNextData());
			}
		}
		else {
			didFinishShowData();
		}
		
		// Rows are rounded up: 7 tiles at 5 per row give 2 rows, so 100-high cells make the panel
		// 2*100 + 7 = 207 tall. An empty list leaves only the 7 offset.
		int rows = total / numberPerRow;
		if (total % numberPerRow > 0) {
			rows++;
		}
		totalHeight = rows * height + TOTAL_HEIGHT_OFFSET;
		cprt.sizeDelta = new Vector2(cprt.sizeDelta.x, totalHeight);		
	}
	
	/// <summary>
	/// Called when a step finds no items left; empty here.
	/// </summary>
	protected virtual void didFinishShowData() {
		
	}
	
	public ItemInfoDialog.Mode getMode()
	{
		return mode;
	}
	
	public void selectItem()
	{
		// The tile comes from the event system's current selection, so this must be wired to a
		// tile's click.
		GameObject obj = EventSystem.current.currentSelectedGameObject;
		ItemBlock itemBlock = obj.GetComponent<ItemBlock>();
		Item item = itemBlock.dataobj;
		// Unlocked tiles go to GameScene together with the dialog's mode; locked ones produce a
		// growl explaining why.
		if (itemBlock.bLocked == false) {
			GameScene gsc = GameScene.instance;
			if (gsc != null) {
				gsc.onSelectItem(item, mode);
			}
		}
		else {
			if (scene != null) {
				int playerLevel = GameData.instance.playerData.level;
				int reqLevel = item.getRequiredLevel();
				bool bLearned = itemBlock.bLearnedPrototype;
				string msg = null;
				// The message depends on two facts: level too low and not learned, level too low
				// only, or recipe not learned only. A learned tile with enough level is never
				// locked by showNextData, so that case only logs.
				if (reqLevel > playerLevel) {
					if (!bLearned) {
						msg = Utils.getString("S_ALERT_ITEM_LOCKED", new object[]{reqLevel});
					}
					else {
						msg = Utils.getString("S_ALERT_ITEM_LOCKED_BY_LEVEL", new object[]{reqLevel});
					}
				}
				else {
					if (!bLearned) {
						msg = Utils.getString("S_ALERT_ITEM_LOCKED_BY_RECIPE", new object[]{reqLevel});
					}
					else {
						Utils.logWarning("should not happen this...");
					}
				}
				
				if (msg != null) {
					scene.growl(msg);
					SoundManager.play("error", 0f, false);
				}
			}
		}
	}

    public GameObject getItemBlockAt(int index) {
        // Children are the tiles in creation order; an index at or past the child count logs a
        // warning and returns null.
        if (displayPanel.transform.childCount > index) {
            return displayPanel.transform.GetChild(index).gameObject;
        } else {
            Utils.logWarning("the index exceeds the children count... index: " + index + ", children count: " + displayPanel.transform.childCount);
            return null;
        }
    }

    /// <summary>
    /// The required player level is the depository level times 20, so depository level 3 needs
    /// player level 60.
    /// </summary>
    private int getReqLevel() {
        int toolLevel = GameData.instance.getToolLevel(BossItem.Type.Depository);
        int gap = UPGRADE_REQ_LEVEL_GAP;
        int reqLevel = toolLevel * gap;
        return reqLevel;
    }

    public virtual void doUpgrade()
    {
        GameScene gameScene = GameScene.instance;
        // Upgrades are blocked while the tutorial runs.
        if (gameScene != null && gameScene.bTutorialEnabled) {
            gameScene.showDisableUIMsg();
            return;
        }

        string name = Utils.getString("S_DEPOSITORY");
        int level = GameData.instance.getToolLevel(BossItem.Type.Depository);
        // Level 5 is the cap; at or above it only a max-level growl and an error sound follow.
        if (level < 5)
        {
            int reqLevel = getReqLevel();
            int playerLevel = GameData.instance.playerData.level;
            if (playerLevel < reqLevel)
            {
                string msg = Utils.getString("S_ALERT_UPGRADE_TOOL_REQ_LEVEL", new object[] { name, reqLevel });
                scene.alert(msg);
            }
            else
            {
                // Cost of the next level, shown with the gold icon in the confirmation.
                int cost = BossItem.getBuildCost(level + 1);
                Sprite moneySprite = Utils.getSpriteFromSheet("icon_gold", null);
                string intStr = cost.ToString();

                string msg3 = Utils.getString("S_CONFIRM_UPGRADE_BOSS_ITEM_DEPOSITORY", new object[] { 10 });
                scene.confirmCust(msg3, delegate()
                {
                    // Money is checked again here because the callback runs when the player
                    // confirms, not when the dialog opens.
                    if (GameData.instance.playerData.money >= cost)
                    {
                        GameData.instance.playerData.decreaseMoney(cost);
                        level = GameData.instance.increaseToolLevel(BossItem.Type.Depository);
                        SoundManager.play("build", 0f, false);
                        gameScene.updateDepositoryDisplayWithAnimation();
                        // After a successful upgrade the dialog closes and the player info is
                        // shown.
                        hide();
                        scene.showPlayerInfo(true);
                    }
                    else
                    {
                        SoundManager.playError();
                        scene.alertNoMoney();
                    }
                }, null, moneySprite, intStr, 50);
            }
        }
        else
        {
            SoundManager.playError();
            string msg4 = Utils.getString("S_GROWL_SOMETHING_LEVEL_REACHES_MAXIMUM", new object[] { name });
            scene.growl(msg4);
        }
    }
}
