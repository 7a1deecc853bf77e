/*
 * Shows one item's details in a sliding dialog and offers the actions allowed by a Mode. show()
 * fills the picture, stars, level, quality-coloured name and durability. It then branches on
 * weapon, armor or potion to fill the attack or defense panel and build a newline-separated
 * description, places the price panel under it and resizes the scroll content. The item, mode and
 * scene stored by show() are the state every button handler reads later, so show() must have
 * succeeded first. Handlers that need confirmation pass a callback to scene.confirm, which
 * rechecks conditions and hands the work to GameScene, GameData or the Player.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The dialog instance is reused across calls to show(), so every piece of UI that one item type
/// changes is reset or overwritten on the next show.
/// </summary>
public class ItemInfoDialog : MyDialog {
	
	// UI controls
	public GameObject picture;
	/// <summary>
	/// Inspector references; lblDurability, pricePanel and the action buttons are null-checked in
	/// places, so a prefab may omit them, while the attribute panels, description controls and
	/// extraFactorStr are used without checks.
	/// </summary>
	public GameObject lblLevel;
	public GameObject iconDurability;
	public GameObject lblDurability;
	public GameObject attackAttrPanel;
	public GameObject damage;
	public GameObject accuracy;
	public GameObject fireDmg;
	public GameObject iceDmg;
	public GameObject lightningDmg;
	public GameObject poisonDmg;
	public GameObject defendAttrPanel;
	public GameObject ac;
	public GameObject dodge;
	public GameObject fireResist;
	public GameObject iceResist;
	public GameObject lightningResist;
	public GameObject poisonResist;
	public GameObject descPanel;
	public GameObject descContent;
	public GameObject descVal;
	public GameObject extraFactorStr;
	public GameObject pricePanel;
	public GameObject priceValue;
	public GameObject priceFactorStr;
	/// <summary>
	/// show() hides every non-null button, then activates at most the ones the current mode allows.
	/// </summary>
	public GameObject btnEnchant;
	public GameObject btnRepair;
	public GameObject btnUpgrade;
	public GameObject btnDecompose;
	public GameObject btnChoose;
	public GameObject btnPutStash;
	public GameObject btnPutRack;
	public GameObject btnTrashcan;
	
	// logic variables
	protected Item item;
	
	// mode
	public enum Mode {
		/// <summary>
		/// Unknown, the default of show(), matches no branch in the button logic, so no action
		/// button is shown.
		/// </summary>
		Unknown = 0,
		Depository,
		Rack,
		Enchant,
		Repair,
		Upgrade,
		CustomerPicked,
		Decompose,
		PickForRecommend,
		PickForTransformTarget,
		PickForTransformAdditive,
	};
	/// <summary>
	/// Read by the button logic in show(); the handlers themselves do not check it.
	/// </summary>
	protected Mode mode;
	
	/// <summary>
	/// Only forwards to MyDialog; kept as the override point for setup.
	/// </summary>
	protected override void Awake() {
		base.Awake();
	}

	// append the basic attributes to the given description string
	private string appendBaseAttrDesc(string descStr) {
		// Appends one "label: value" line ending in "\n" for each positive stat, in the order hp,
		// mp, con, str, dex, int; zero or negative stats add nothing, and a null item returns the
		// input unchanged.
		if (item != null) {
			if (item.hp > 0) {
				// Potions word hp and mp as restored, other items as increased; the same check
				// repeats for mp.
				string s = (item.isPotion ? Utils.getString("S_RESTORE_HP") : Utils.getString("S_INCR_HP"));
				descStr = descStr + s + ": " + item.hp + "\n";
			}
			if (item.mp > 0) {
				string s = (item.isPotion ? Utils.getString("S_RESTORE_MP") : Utils.getString("S_INCR_MP"));
				descStr = descStr + s + ": " + item.mp + "\n";
			}
			if (item.con > 0) {
				descStr = descStr + Utils.getString("S_INCR_CON") + ": " + item.con + "\n";
			}
			if (item.str > 0) {
				descStr = descStr + Utils.getString("S_INCR_STR") + ": " + item.str + "\n";
			} 
			if (item.dex > 0) {
				descStr = descStr + Utils.getString("S_INCR_DEX") + ": " + item.dex + "\n";
			}
			if (item.inte > 0) {
				descStr = descStr + Utils.getString("S_INCR_INT") + ": " + item.inte + "\n";
			}
		}
		return descStr;
	}

	/// <summary>
	/// Returns false without touching the stored item, mode or scene when the item is null or the
	/// base dialog refuses to show; otherwise fills all controls and returns true.
	/// </summary>
	virtual public bool show(MyScene aScene, Item it, Mode aMode = Mode.Unknown) {
		if (it == null) {
			Utils.logWarning("!!!!!!! there is no item object!");
			return false;
		}
		if (!base.show(MyDialog.AnimationMode.Slide, true)) {
			return false;
		}
		
		// Stored only after base.show succeeds; showStars, adjustContentHeight and all button
		// handlers read these fields.
		this.mode = aMode;
		this.item = it;
		this.scene = aScene;
		
		// item image
		string s = item.getSpriteFilename();
		Sprite sprite = Utils.getSpriteFromSheet(s, "items_atlas");
		Utils.changeImage(picture, sprite);
		// showStars reads this.item, so it must stay after the assignment above.
		showStars(picture);
		
		// item level
		string str = "L" + item.level.ToString();
		Utils.changeText(lblLevel, str);
		
		// item name
		Utils.changeText(lblTitle, item.name);
		Color c = Item.getColorByQuality(item.quality);
		Utils.setColor(lblTitle, c);

		// durability
		if (lblDurability != null) {
			// Durability is shown divided by ten and rounded up, e.g. 95 of 200 becomes
			// CeilToInt(9.5)=10 and 20, displayed as "10 / 20".
			int currentDurability = Mathf.CeilToInt((float)item.durability / 10.0f);
			int maxDurability = Mathf.CeilToInt((float)item.maxDurability / 10.0f);
			Utils.changeText(lblDurability, currentDurability + " / " + maxDurability);
			lblDurability.SetActive(true);
		}
		
		// Hidden by default so a bonus label from a previous item does not linger; the quality
		// sections below may show it again.
		extraFactorStr.SetActive(false);
		string descStr = string.Empty;
		
		// attributes
		if (item.isWeapon) {
			this.attackAttrPanel.SetActive(true);
			this.defendAttrPanel.SetActive(false);
			// isWeapon is relied on to mean the object really is a Weapon; otherwise this cast
			// throws InvalidCastException.
			Weapon weapon = (Weapon)item;
			string attackStr = null;
		
			// damage
			if (weapon.isStaff && weapon.bPrototype) {
				Utils.changeText(damage, "0");
			} else {
				attackStr = weapon.dmgMin + " ~ " + weapon.dmgMax;
				Utils.changeText(damage, attackStr);
			}
		
			// accuracy
			float f = (float)weapon.r_accuracy / 10.0f;
			attackStr = f.ToString("F0") + "%";
			Utils.changeText(accuracy, attackStr);
			
			// elemental damage
			if (weapon.isStaff && weapon.bPrototype) {
				attackStr = "0|" + weapon.dmgMin;
				Utils.changeText(fireDmg, attackStr);
				Utils.changeText(iceDmg, attackStr);
				Utils.changeText(lightningDmg, attackStr);
				Utils.changeText(poisonDmg, attackStr);
				
			} else {
				Utils.changeText(fireDmg, weapon.fireDmg.ToString());
				Utils.changeText(iceDmg, weapon.iceDmg.ToString());
				Utils.changeText(lightningDmg, weapon.lightningDmg.ToString());
				Utils.changeText(poisonDmg, weapon.poisonDmg.ToString());
			}
			
			// quality
			if (!item.bPrototype) {
				// Quality is the sum of the two factors as a percentage, e.g. 0.9 + 0.15 gives
				// "105%"; prototype items skip this line.
				float factor = (weapon.mainAttrFactor + weapon.extraFactor) * 100.0f;
				descStr += Utils.getString("S_QUALITY") + ": " + Mathf.RoundToInt(factor).ToString("F0") + "%\n";
				// The text is set now, holding only the quality line, so the width measured next
				// is that line's width.
				Utils.changeText(descVal, descStr);
				if (weapon.extraFactor > 0.0f) {
					extraFactorStr.SetActive(true);
					float width = Utils.getActualWidth(descVal);
					Vector3 vector = descVal.transform.localPosition; 
					// Places the bonus label 10 units right of the end of the quality text, e.g.
					// extraFactor 0.15 shows "(+15%)".
					vector.x += width + 10;
					extraFactorStr.transform.localPosition = vector;						
					Utils.changeText(extraFactorStr, "(+" + (weapon.extraFactor * 100.0f).ToString("F0") + "%)");						
				} else {
					extraFactorStr.SetActive(false);
				}
			}
			
			// attack speed
			descStr += Utils.getString("S_ATTACK_SPEED") + ": " + ((float)weapon.r_attackSpeed / 10.0f).ToString("F0") + "%\n";

			// attack range
			if (weapon.attackRange > 0) {
				descStr += Utils.getString("S_ATTACK_RANGE") + ": " + weapon.attackRange + "\n";
			}
			
			// spear attack twice
			if (weapon.type == Weapon.Type.Spear) {
				// Spears get a fixed line built from S_MULTI_ATTACK with the number 2.
				descStr += Utils.getString("S_MULTI_ATTACK", 2) + "\n";
			}
			
			// critical hit
			if (weapon.r_criticalChance > 0) {
				descStr += Utils.getString("S_CRITICAL_HIT_CHANCE") + ": " + ((float)weapon.r_criticalChance / 10.0f).ToString("F0") + "%\n";
			}
			
			// stun chance
			if (weapon.r_stunChance > 0) {
				descStr += Utils.getString("S_STUN_CHANCE") + ": " + ((float)weapon.r_stunChance / 10.0f).ToString("F0") + "%\n";
			}
			
			// life steal
			if (weapon.lifeSteal > 0) {
				descStr += Utils.getString("S_LIFE_STEAL") + ": " + weapon.lifeSteal + "\n";
			}
			
			// base attrs (hp, mp, str, int, dex, con)
			descStr = appendBaseAttrDesc(descStr);
			
			// Every appended line ends in "\n", so dropping the last character removes only the
			// final newline; an empty string is left alone.
			if (descStr.Length > 1) {
				descStr = descStr.Substring(0, descStr.Length - 1);
			}
			Utils.changeText(descVal, descStr);
		}
		else if (item.isArmor) {
			this.attackAttrPanel.SetActive(false);
			this.defendAttrPanel.SetActive(true);
			// Like the weapon cast, this requires isArmor to imply an Armor object.
			Armor armor = (Armor)item;
			
			// Armor class is shown as a plain integer, unlike the other defense values, which are
			// divided by ten and shown as percentages.
			Utils.changeText(ac, armor.ac.ToString());			

			// dodge
			string defString = ((float)armor.r_dodgeChance / 10.0f).ToString("F0") + "%";
			Utils.changeText(dodge, defString);

			// fire resist
			defString = ((float)armor.r_fireResist / 10.0f).ToString("F0") + "%";
			Utils.changeText(fireResist, defString);
			
			// ice resist
			defString = ((float)armor.r_iceResist / 10.0f).ToString("F0") + "%";
			Utils.changeText(iceResist, defString);
			
			// lightning resist
			defString = ((float)armor.r_lightningResist / 10.0f).ToString("F0") + "%";
			Utils.changeText(lightningResist, defString);
			
			// poison resist
			defString = ((float)armor.r_poisonResist / 10.0f).ToString("F0") + "%";
			Utils.changeText(poisonResist, defString);
			
			// quality
			if (!item.bPrototype) {
				// quality
				float factor = (armor.mainAttrFactor + armor.extraFactor) * 100.0f;
				descStr += Utils.getString("S_QUALITY") + ": " + Mathf.RoundToInt(factor).ToString("F0") + "%\n";
				Utils.changeText(descVal, descStr);
				if (armor.extraFactor > 0.0f) {
					extraFactorStr.SetActive(true);
					float width = Utils.getActualWidth(descVal);
					Vector3 vector = descVal.transform.localPosition; 
					vector.x += width + 10;
					extraFactorStr.transform.localPosition = vector;						
					Utils.changeText(extraFactorStr, "(+" + (armor.extraFactor * 100.0f).ToString("F0") + "%)");						
				} else {
					extraFactorStr.SetActive(false);
				}
			}

			// extra exp
			if (armor.r_extraExp > 0) {
				// Armor extra experience uses the same divide-by-ten percentage format as the r_
				// fields above.
				descStr += Utils.getString("S_EXTRA_EXP") + ": " + ((float)armor.r_extraExp / 10.0f).ToString("F0") + "%\n";
			}
			
			// regen hp and mp
			if (armor.regenHp > 0) {
				descStr += Utils.getString("S_REGEN_HP") + ": " + armor.regenHp + "\n";
			}
			if (armor.regenMp > 0) {
				descStr += Utils.getString("S_REGEN_MP") + ": " + armor.regenMp + "\n";
			}
			
			// base attrs (hp, mp, str, int, dex, con)
			descStr = appendBaseAttrDesc(descStr);
			
			if (descStr.Length > 1) {
				descStr = descStr.Substring(0, descStr.Length - 1);
			}
			Utils.changeText(descVal, descStr);
		}
		else if (item.isPotion) {
			this.attackAttrPanel.SetActive(false);
			this.defendAttrPanel.SetActive(false);
			// Potions hide both attribute panels, so everything about them goes into the
			// description text.
			Potion potion = (Potion)item;
			
			if (!item.bPrototype) {
				// quality
				float factor = (potion.mainAttrFactor + potion.extraFactor) * 100.0f;
				// Same quality line and bonus-label placement as for weapons and armor.
				descStr += Utils.getString("S_QUALITY") + ": " + Mathf.RoundToInt(factor).ToString("F0") + "%\n";
				Utils.changeText(descVal, descStr);
				if (potion.extraFactor > 0.0f) {
					extraFactorStr.SetActive(true);
					float width = Utils.getActualWidth(descVal);
					Vector3 vector = descVal.transform.localPosition; 
					vector.x += width + 10;
					extraFactorStr.transform.localPosition = vector;						
					Utils.changeText(extraFactorStr, "(+" + (potion.extraFactor * 100.0f).ToString("F0") + "%)");						
				} else {
					extraFactorStr.SetActive(false);
				}
			}
			
			// effect time
			if (potion.effectTime > 0) {
				// The duration line wraps effectTime in the S_SECONDS format string.
				descStr += Utils.getString("S_EFFECT_TIME") + ": " + Utils.getString("S_SECONDS", potion.effectTime) + "\n";
			}
			
			// base attrs (hp, mp, str, int, dex, con)
			descStr = appendBaseAttrDesc(descStr);

			// incr dmg
			if (potion.dmg > 0) {
				// The potion effect lines follow in a fixed order, each only when its value is
				// positive or its flag is set.
				descStr += Utils.getString("S_INCR_DMG") + ": " + potion.dmg + "\n";
			}
			
			// incr accurate
			if (potion.r_accuracy > 0) {
				descStr += Utils.getString("S_INCR_ACCURACY") + ": " + ((float)potion.r_accuracy / 10.0f).ToString("F0") + "%\n";
			}
			
			// incr critical hit
			if (potion.r_criticalChance > 0) {
				descStr += Utils.getString("S_INCR_CRITICAL_HIT") + ": " + ((float)potion.r_criticalChance / 10.0f).ToString("F0") + "%\n";
			}
			
			// incr ac
			if (potion.ac > 0) {
				descStr += Utils.getString("S_INCR_AC") + ": " + potion.ac + "\n";
			}
			
			// incr dodge
			if (potion.r_dodgeChance > 0) {
				descStr += Utils.getString("S_INCR_DODGE") + ": " + ((float)potion.r_dodgeChance / 10.0f).ToString("F0") + "%\n";
			}
			
			// resist
			if (potion.r_fireResist > 0) {
				descStr += Utils.getString("S_INCR_FIRE_RESIST") + ": " + ((float)potion.r_fireResist / 10.0f).ToString("F0") + "%\n";
			}
			if (potion.r_iceResist > 0) {
				descStr += Utils.getString("S_INCR_ICE_RESIST") + ": " + ((float)potion.r_iceResist / 10.0f).ToString("F0") + "%\n";
			}
			if (potion.r_lightningResist > 0) {
				descStr += Utils.getString("S_INCR_LIGHTNING_RESIST") + ": " + ((float)potion.r_lightningResist / 10.0f).ToString("F0") + "%\n";
			}
			if (potion.r_poisonResist > 0) {
				descStr += Utils.getString("S_INCR_POISON_RESIST") + ": " + ((float)potion.r_poisonResist / 10.0f).ToString("F0") + "%\n";
			}
			
			// resurrect
			if (potion.bResurrect) {
				descStr += Utils.getString("S_POTION_RESURRECT_DESC") + "\n";
			}
			
			// transform
			if (potion.bTransform) {
				descStr += Utils.getString("S_POTION_TRANSFORM_DESC") + "\n";
			}
			
			// gaint
			if (potion.bGaint) {
				descStr += Utils.getString("S_POTION_GAINT_DESC") + "\n";
			}
			
			// regen hp and mp
			if (potion.regenHp > 0) {
				descStr += Utils.getString("S_REGEN_HP") + ": " + potion.regenHp + "\n";
			}
			if (potion.regenMp > 0) {
				descStr += Utils.getString("S_REGEN_MP") + ": " + potion.regenMp + "\n";
			}
			
			// description
			if (descStr.Length > 1) {
				descStr = descStr.Substring(0, descStr.Length - 1);
			}
			Utils.changeText(descVal, descStr);
		}

		// content total height
		float descH = 0.0f;
		// Height stays zero when there is no description. Otherwise it is the rendered text height
		// minus descVal's local y, so a negative y (text placed below the origin) adds that offset
		// to the height.
		if (descStr.Length > 1) {
			descH = Utils.getActualHeight(descVal) - descVal.transform.localPosition.y;
		}

		// buttons
		if (btnTrashcan != null) btnTrashcan.SetActive(false);
		if (btnEnchant != null) btnEnchant.SetActive(false);
		if (btnRepair != null) btnRepair.SetActive(false);
		if (btnUpgrade != null) btnUpgrade.SetActive(false);
		if (btnDecompose != null) btnDecompose.SetActive(false);
		if (btnChoose != null) btnChoose.SetActive(false);
		if (btnPutStash != null) btnPutStash.SetActive(false);
		if (btnPutRack != null) btnPutRack.SetActive(false);
		// Action buttons appear only inside GameScene and for non-prototype items. These branches
		// call SetActive without null checks, so a prefab used in these modes must have the
		// buttons assigned.
		if (scene == GameScene.instance && !item.bPrototype) {
			if (mode == Mode.Depository) {
				btnPutRack.SetActive(true);
				btnTrashcan.SetActive(true);
			}
			else if (mode == Mode.Rack) {
				// Put-to-stash is offered only for items sitting on a rack; discard is always
				// offered in Rack mode.
				if (item.rack != null) {
					btnPutStash.SetActive(true);
				}
				btnTrashcan.SetActive(true);
			}
			else if (mode == Mode.Enchant || mode == Mode.Repair || mode == Mode.Upgrade) {
				// Enchant, repair and upgrade need an owned weapon or armor piece; otherwise no
				// button appears for these modes.
				if (item.owner != null) {
					if (item.isWeapon || item.isArmor) {
						GameObject gobj = null;
						bool bDisable = false;
						if (mode == Mode.Enchant) {
							gobj = btnEnchant;
							int num = item.attrList.Count;
							// The button is still shown but disabled when the item has no room for
							// more attributes, is already at full durability or is level 10 or
							// higher.
							if (num >= Item.MAX_ATTRS) {
								bDisable = true;
							}
						}
						else if (mode == Mode.Repair) {
							gobj = btnRepair;
							if (item.durability >= item.maxDurability) {
								bDisable = true;
							}
						}
						else if (mode == Mode.Upgrade) {
							gobj = btnUpgrade;
							if (item.level >= 10) {
								bDisable = true;
							}
						}
						// gobj was set by whichever of the three branches matched the mode, so it
						// is only null if that button is unassigned.
						gobj.SetActive(true);
						if (bDisable) {
							Utils.disableButton(gobj);
						} else {
							Utils.enableButton(gobj);
						}
					}
				}
			}
			else if (mode == Mode.Decompose) {
				btnDecompose.SetActive(true);
			}
			else if (mode == Mode.PickForRecommend || mode == Mode.PickForTransformTarget || mode == Mode.PickForTransformAdditive) {
				btnChoose.SetActive(true);
			}
		}
		
		// price
		if (pricePanel != null) {
			// The price panel is moved to y = -descH so it sits right under the description, and
			// descH then grows by the panel height plus a 10-unit gap so the scroll content covers
			// both.
			RectTransform rectTransform = pricePanel.GetComponent<RectTransform>();
			Vector3 vector = rectTransform.localPosition;
			vector.y = -descH;
			rectTransform.localPosition = vector;
			descH += rectTransform.GetHeight() + 10.0f;
			
			Utils.changeText(priceValue.gameObject, item.getAcutalPrice().ToString());
			float factor = item.getSellingFactor();
			// The markup label appears only for unowned, non-prototype items in GameScene, e.g. a
			// selling factor of 1.25 shows "(+25%)" to the right of the price.
			if (scene == GameScene.instance && !item.bPrototype && !item.bHasOwner && factor > 1.0f) {
				priceFactorStr.SetActive(true);
				float width = Utils.getActualWidth(priceValue);
				vector = priceValue.transform.localPosition; 
				vector.x += width + 10;
				priceFactorStr.transform.localPosition = vector;						
				Utils.changeText(priceFactorStr, "(+" + ((factor - 1.0f) * 100.0f).ToString("F0") + "%)");						
			} else {
				priceFactorStr.SetActive(false);
			}
		}

		// recalculate the content height
		adjustContentHeight(descH);
		
		// Resets the scroll content to the top each time the dialog is shown.
		descContent.transform.localPosition = new Vector2(3, 0);
		
		return true;
	}
	
	/// <summary>
	/// The shine is stopped first so the picture's material is restored before the dialog hides.
	/// </summary>
	public override bool hide(MyDialog.AnimationMode mode = MyDialog.AnimationMode.Unknow, bool bPlaySoundEffect = true) {
		stopShineItemPicture();
		return base.hide(mode, bPlaySoundEffect);
	}
	
	/// <summary>
	/// Draws one star per two attributes plus a half star for an odd remainder, e.g. 5 attributes
	/// give 2 full stars and 1 half star, 4 give 2. All existing children of the object are removed
	/// first so repeated shows do not stack icons. Each star is 16x16, left-anchored and placed 17
	/// units apart starting at x=6.
	/// </summary>
	private void showStars(GameObject gobj) {
		Utils.removeAllChildren(gobj);
		int num = item.attrList.Count;
		int numOfStars = num / 2;
		bool hasHalfStar = false;
		if (num % 2 == 1) {
			numOfStars++;
			hasHalfStar = true;
		}
		for (int i = 0; i < numOfStars; i++) {
			string imgName = "icon_star";
			if (i == numOfStars - 1 && hasHalfStar) {
				imgName = "icon_star_half";
			}
			GameObject star = Utils.createImageGameObject(imgName);
			star.name = "star icon";
			star.transform.SetParent(gobj.transform);
			star.transform.localScale = new Vector2(1.0f, 1.0f);
			Utils.setColor(star, new Color32(255, 128, 128, 255));
			RectTransform ownerRT = star.GetComponent<RectTransform>();
			ownerRT.sizeDelta = new Vector2(16, 16);
			ownerRT.pivot = new Vector2(0.0f, 0.5f);
			ownerRT.anchorMin = new Vector2(0.0f, 0.5f);
			ownerRT.anchorMax = new Vector2(0.0f, 0.5f);
			ownerRT.SetLeftTopPosition(new Vector2(6 + 17 * i, -3));
		}
	}
	
	/// <summary>
	/// Sets the description text and scroll content heights to descH. The description panel's top
	/// edge is moved down by offsetMax.y: 150 normally, 110 more when an attribute panel is active
	/// and 160 more for prototype items, e.g. a prototype weapon gets -420. If any of the three
	/// controls is missing, only a log line is written.
	/// </summary>
	protected void adjustContentHeight(float descH) {
		if (descVal != null && descPanel != null && descContent != null) {
			RectTransform rectTransform = null;
		
			// set size of desc value control
			rectTransform = descVal.GetComponent<RectTransform>();
			rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, descH);
			
			// activeInHierarchy is false while any parent is inactive, so this depends on the
			// dialog already being shown.
			bool bIsAttrVisible = attackAttrPanel.activeInHierarchy || defendAttrPanel.activeInHierarchy;
			float offset = 0.0f;
			if (item.bPrototype) {
				offset = bIsAttrVisible ? -420 : -310;
			} else {
				offset = bIsAttrVisible ? -260 : -150;
			}
			
			// recalculate the height of desc panel
			rectTransform = descPanel.GetComponent<RectTransform>();
			rectTransform.offsetMax = new Vector2(rectTransform.offsetMax.x, offset);
			
			// recalculate the height of desc content panel
			rectTransform = descContent.GetComponent<RectTransform>();
			rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, descH);
		}
		else {
			Utils.log("some variables are missing");
		}
	}
	
	/// <summary>
	/// Only forwards to MyDialog.
	/// </summary>
	public override void doClose() {
		base.doClose();
	}

	/// <summary>
	/// Blocked during the tutorial. Otherwise it opens the enchant dialog only when the item has
	/// fewer than 10 attributes and its owner can pay getEnchantCost; owner is used without a null
	/// check, which matches show() offering the button only for owned items.
	/// </summary>
	public void doEnchant() {
		GameScene gameScene = GameScene.instance;
		if (gameScene != null && gameScene.bTutorialEnabled) {
			gameScene.showDisableUIMsg();
			return;
		}
		if (gameScene != null) {
			int num = item.attrList.Count;
			// has room to further enchant the item?
			if (num < 10) {
				int cost = item.getEnchantCost();
				if (item.owner.money >= cost) {
					gameScene.showEnchantItemDlg(item);
				} else {
					scene.alert("S_ALERT_MONSTER_CANNOT_AFFORD");
					SoundManager.playError();
				}
			} else {
				scene.alert("S_ALERT_ITEM_CANNOT_BE_ENCHANTED");
				SoundManager.playError();
			}
		}
		else {
			Utils.logWarning("there is not in GameScene.");
		}
	}
	
	/// <summary>
	/// Does not charge anything itself. It checks durability and the owner's money, finds the
	/// owner's monster sprite and its target equipment, and only when that equipment is a Repairer
	/// does it give the item to the player for repairing and close the monster equipment dialog.
	/// </summary>
	public void doRepair() {
		GameScene gameScene = GameScene.instance;
		if (gameScene != null) {
			if (item.durability < item.maxDurability) {
				int cost = item.getRepairCost();
				if (item.owner != null && item.owner.money >= cost) {
					MonsterSprite monsterSprite = GameScene.instance.findMonsterSpriteByData(item.owner);
					if (monsterSprite != null) {
						// get target equipment, and ask player to operate it
						EquipmentSprite equipmentSprite = monsterSprite.getTargetEquipment();
						if (equipmentSprite != null && equipmentSprite.dataobj.type == Equipment.Type.Repairer) {
							// ok, let player operate the repair
							Player player = scene.getPlayer();
							player.setOperatingEquipment(equipmentSprite);
							player.setCraftingItem(item, Const.CraftingItemType.RepairingItem);
							GameScene.instance.hideMonsterEquipmentDlg();
						}
						else {
							logWarning("wrong target equipment!");
						}
					}
					else {
						logWarning("cannot find monster sprite!");
					}
				} else {
					scene.alert("S_ALERT_MONSTER_CANNOT_AFFORD");
					SoundManager.playError();
				}
			} else {
				scene.alert("S_ALERT_ITEM_CANNOT_BE_REPAIRED");
				SoundManager.playError();
			}
		}
		else {
			Utils.logWarning("there is not in GameScene.");
		}
	}
	
	/// <summary>
	/// Requires the owner's level to be at least ten times the item level, e.g. a level 3 item
	/// needs level 30, and enough money for getUpgradeCost. It then asks for confirmation, showing
	/// the required materials, and continues in confirmedUpgrade.
	/// </summary>
	public void doUpgrade() {
		GameScene gameScene = GameScene.instance;
		if (gameScene != null && gameScene.bTutorialEnabled) {
			gameScene.showDisableUIMsg();
			return;
		}
		if (gameScene != null) {
			// check monsters' level
			int reqLevel = item.level * 10;
			if (item.owner != null && item.owner.level >= reqLevel) {
				int upgradeCost = item.getUpgradeCost();
				if (item.owner.money >= upgradeCost) {
					// materials?
					GameObject panel = null;
					Dictionary<ItemMaterial.Type, int> dict = item.getMaterialsForUpgrade();
					if (dict != null) {
						// Builds a transparent panel 110 units wide per material type and 40 high;
						// it stays null when no materials are required, and confirm receives that
						// null.
						int count = dict.Keys.Count;
						float width = 110;
						float maxHeight = 40;
						panel = Utils.createUIPanel(MyColor.transparent);
						panel.SetSize(new Vector2(width * count, maxHeight));
						int i = 0;
						foreach(ItemMaterial.Type type in dict.Keys) {
							float x = 0;
							float y = maxHeight;
							float hspace = 0;
							int value = dict[type];
							string fname = ItemMaterial.getSpriteFilenameByType(type);
							Sprite sprite = Utils.getSpriteFromSheet(fname, null);
							string valueStr = value.ToString();
							GameObject one = Utils.createImageTextPanel("Material Block", maxHeight, sprite, valueStr);
							one.transform.SetParent(panel.transform);
							// hspace is zero, so each block sits at i * 110, e.g. the third
							// material at x=220, with y fixed at the panel height.
							x += i * (width + hspace);
							one.transform.localPosition = new Vector2(x, y);
							one.SetActive(true);
							i++;
						}
					}
					scene.confirm("S_CONFIRM_UPGRADE_ITEM", confirmedUpgrade, null, null, null, panel);
				} else {
					scene.alert("S_ALERT_MONSTER_CANNOT_AFFORD");
					SoundManager.playError();
				}
			} else {
				scene.alert("S_ALERT_MONSTER_CANNOT_EQUIP_ITEM");
				SoundManager.playError();
			}
		}
	}
	
	/// <summary>
	/// Runs after confirmation and counts materials again from GameData, stopping at the first type
	/// that is short. Only when all are available does it give the item to the player for upgrading
	/// at the owner's Upgrader equipment; money is not checked again here.
	/// </summary>
	private void confirmedUpgrade() {
		// has enought materials?
		bool enough = true;
		Dictionary<ItemMaterial.Type, int> dict = item.getMaterialsForUpgrade();
		if (dict != null) {
			foreach(ItemMaterial.Type type in dict.Keys) {
				int require = dict[type];
				int have = GameData.instance.getMaterialNumber(type);
				if (have < require) {
					enough = false;
					break;
				}
			}
		}
		
		if (enough) {
			if (item.owner != null) {
				// get monster sprite
				MonsterSprite monsterSprite = GameScene.instance.findMonsterSpriteByData(item.owner);
				if (monsterSprite != null) {
					EquipmentSprite equipmentSprite = monsterSprite.getTargetEquipment();
					if (equipmentSprite != null && equipmentSprite.dataobj.type == Equipment.Type.Upgrader) {
						// ok, let player operate the upgrader
						Player player = scene.getPlayer();
						player.setOperatingEquipment(equipmentSprite);
						player.setCraftingItem(item, Const.CraftingItemType.UpgradingItem);
						GameScene.instance.hideMonsterEquipmentDlg();
					}
					else {
						logWarning("wrong target equipment!");
					}
				}
				else {
					logWarning("cannot find monster sprite!");
				}
			}
			else {
				logWarning("cannot find item owner!");
			}
		}
		else {
			scene.alert("S_ALERT_MATERIALS_ARE_NOT_ENOUGH");
			SoundManager.playError();
		}
	}

	/// <summary>
	/// Same confirmation flow as doUpgrade, with 120 by 50 material blocks built from the materials
	/// the item yields when decomposed.
	/// </summary>
	public void doDecompose() {
		GameScene gameScene = GameScene.instance;
		if (gameScene != null && gameScene.bTutorialEnabled) {
			gameScene.showDisableUIMsg();
			return;
		}
		if (gameScene != null) {
			GameObject panel = null;
			Dictionary<ItemMaterial.Type, int> dict = item.getMaterialsForDecompose();
			if (dict != null) {
				int count = dict.Keys.Count;
				float width = 120;
				float maxHeight = 50;
				panel = Utils.createUIPanel(MyColor.transparent);
				panel.SetSize(new Vector2(width * count, maxHeight));
				int i = 0;
				foreach(ItemMaterial.Type type in dict.Keys) {
					float x = 0;
					float y = maxHeight;
					float hspace = 0;
					int value = dict[type];
					string fname = ItemMaterial.getSpriteFilenameByType(type);
					Sprite sprite = Utils.getSpriteFromSheet(fname, null);
					string valueStr = value.ToString();
					GameObject one = Utils.createImageTextPanel("Material Block", maxHeight, sprite, valueStr);
					one.transform.SetParent(panel.transform);
					x += i * (width + hspace);
					one.transform.localPosition = new Vector2(x, y);
					one.SetActive(true);
					i++;
				}
			}
			scene.confirm("S_CONFIRM_DECOMPOSE_ITEM", confirmedDecompose, null, null, null, panel);
		}
	}
	
	/// <summary>
	/// Decomposition is handed to GameScene.didChooseItem, the same call doChoose makes.
	/// </summary>
	public void confirmedDecompose() {
		GameScene gameScene = GameScene.instance;
		// let GameScene to handle the decomposing of a item, cause there might be some other logic in decomposing a item.
		if (gameScene != null) {
			gameScene.didChooseItem(item);
		}
		else {
			Utils.logWarning("this is not in GameScene.");
			SoundManager.playError();
		}
	}
	
	/// <summary>
	/// Blocked during the tutorial; otherwise passes the item to GameScene, which handles the
	/// selection.
	/// </summary>
	public void doChoose() {
		GameScene gameScene = GameScene.instance;
		if (gameScene != null && gameScene.bTutorialEnabled) {
			gameScene.showDisableUIMsg();
			return;
		}
		// let GameScene to handle the selecting of a item, cause there might be some other logic in selecting a item.
		if (gameScene != null) {
			gameScene.didChooseItem(item);
		}
		else {
			Utils.logWarning("this is not in GameScene.");
			SoundManager.playError();
		}
	}
	
	/// <summary>
	/// Moves a rack item into the stash when the stash has room. If the stash is full it returns
	/// early and the dialog stays open; on every other path the dialog hides at the end, even when
	/// the item was not moved.
	/// </summary>
	public void doPutStash() {
		GameScene gameScene = GameScene.instance;
		if (gameScene != null) {
			// whether the depository is full?
			if (GameData.instance.isAbleToPutStashItem()) {
				bool b = false;
				
				// does it come from rack?
				if (item.rack != null) {
					// The item is removed from its rack before the sprite lookup, and item.rack is
					// cleared only after findRackSpriteByData has used it.
					item.rack.removeItem(item);
					RackSprite rackSprite = gameScene.findRackSpriteByData(item.rack);
					if (rackSprite != null) {
						rackSprite.updateDisplay();
					}
					// Reopens the item list for that rack, even when no sprite was found and
					// rackSprite is null.
					gameScene.showItemListDlg(rackSprite);
					item.rack = null;
					b = true;
				}
				
				// done
				if (b) {
					GameData.instance.addStashItem(item);
					SoundManager.play("something_dropped", 0, false);
				} else {
					logWarning("cannot move item from a container!");
					SoundManager.playError();
				}
			} else {
				scene.growl("S_GROWL_DEPOSITORY_IS_FULL");
				SoundManager.playError();
				return;
			}
		}
		else {
			Utils.logWarning("there is not in GameScene.");
		}
		hide(AnimationMode.Unknow, true);
	}

	/// <summary>
	/// Moves a stash item onto a rack returned by getARandomRack for the item's kind, then
	/// refreshes the rack and the stash list. With no rack it growls and returns with the dialog
	/// still open.
	/// </summary>
	public void doPutRack() {
		GameScene gameScene = GameScene.instance;
		if (gameScene != null) {
			RackSprite rackSprite = gameScene.getARandomRack(item.kind, true);
			if (rackSprite != null) {
				GameData.instance.removeStashItem(item);
				rackSprite.addItem(item);
				rackSprite.updateDisplay();
				gameScene.showStashItemListDlg();
				SoundManager.play("something_dropped", 0, false);
			} else {
				gameScene.growl("S_GROWL_NO_SUITABLE_RACK_EXISTED");
				SoundManager.playError();
				return;
			}
		}
		else {
			Utils.logWarning("there is not in GameScene.");
		}
		hide(AnimationMode.Unknow, true);
	}
	
	/// <summary>
	/// Blocked during the tutorial; otherwise asks for confirmation and continues in
	/// confirmedDiscard.
	/// </summary>
	public void doDiscard() {
		GameScene gameScene = GameScene.instance;
		if (gameScene != null && gameScene.bTutorialEnabled) {
			gameScene.showDisableUIMsg();
			return;
		}
		if (gameScene != null) {
			scene.confirm("S_CONFIRM_DISCARD_ITEM", confirmedDiscard);
		}
		else {
			Utils.logWarning("there is not in GameScene.");
		}
	}
	
	/// <summary>
	/// Checks the tutorial flag again because it can change while the confirmation is open. The
	/// item is removed from its rack or, with no rack, from the stash; the rack's item list is
	/// refreshed only if it is visible, while the stash list is always reopened.
	/// </summary>
	private void confirmedDiscard() {
		GameScene gameScene = GameScene.instance;
		if (gameScene != null && gameScene.bTutorialEnabled) {
			gameScene.showDisableUIMsg();
			return;
		}
		if (gameScene != null) {
			if (item.rack != null) {
				item.rack.removeItem(item);
				RackSprite rackSprite = gameScene.findRackSpriteByData(item.rack);
				if (rackSprite != null) {
					rackSprite.updateDisplay();
				}
				if (gameScene.itemListDlg.isVisible()) {
					gameScene.showItemListDlg(rackSprite);
				}
			}
			else {
				GameData.instance.removeStashItem(item);
				gameScene.showStashItemListDlg();
			}
			SoundManager.play("discard_item", 0, false);
			hide();
		}
		else {
			Utils.logWarning("there is not in GameScene.");
		}
	}
	
	/// <summary>
	/// Starts the shine effect on the picture; hide() stops it through stopShineItemPicture.
	/// </summary>
	public void shineItemPicture() {
		Utils.shineObject(picture, 0.03f, 1.0f);
	}
	
	/// <summary>
	/// Stops every coroutine running on the picture and passes a null material name to
	/// Utils.changeMaterial, which ends the shine.
	/// </summary>
	public void stopShineItemPicture() {
		Utils.stopAllCoroutines(picture);
		Utils.changeMaterial(picture, (string)null);
	}
}
