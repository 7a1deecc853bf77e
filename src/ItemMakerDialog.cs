/*
 * Turns the item list into a maker's menu. show(maker) fills an info panel with the maker's level,
 * production speed, epic chance and extra quality. It then builds the maker's prototype list from
 * the stored minimum display level and passes it to the base show in Unknown mode.
 * doSwitchDisplayLevel cycles that stored level and rebuilds through updateDisplay, which reuses
 * the maker kept by the last show call. Start sets bShowFamiliarity, and doUpgrade opens the maker
 * upgrade dialog in place of the base depository flow.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemMakerDialog : ItemListDialog
{
	public GameObject infoPanel;
	public GameObject itemsPanelTitle;
	public GameObject lblDisplayLevel;
	
	/// <summary>
	/// Set by show. updateDisplay, doUpgrade and the display-level methods all read it, so
	/// show(maker) must run first.
	/// </summary>
	ItemMaker maker;

	protected override void Start()
	{
		base.Start();
		bShowFamiliarity = true;
	}
	
	public void updateDisplay() {
		show(maker);
	}
	
	public void show(ItemMaker aMaker) 
	{
		maker = aMaker;
		
		gameObject.SetActive(true);

		string menuTitle = null;
		List<Item> itemList = null;
		
		switch (maker.type) 
		{
			case ItemMaker.Type.WeaponMaker:
				menuTitle = Utils.getString("S_FORGE_MENU_TITLE");
				// The minimum display level comes from GameData, and the last argument (10, or 5
				// for potions) matches the wrap limit in doSwitchDisplayLevel. Each typed list is
				// converted to List<Item> for the base dialog.
				itemList = Weapon.getPrototypeList(
				        true, 
				        GameData.instance.weaponMakerDisplayLevelMin,
				        10).ConvertAll<Item>(delegate(Weapon x) {
            		return x;
    			});
				break;
			case ItemMaker.Type.ArmorMaker:
				menuTitle = Utils.getString("S_ARMOR_MENU_TITLE");
				itemList = Armor.getPrototypeList(
				        true, 
				        GameData.instance.armorMakerDisplayLevelMin,
				        10).ConvertAll<Item>(delegate(Armor x) {
            		return x;
    			});
				break;
			case ItemMaker.Type.PotionMaker:
				menuTitle = Utils.getString("S_ALCHEMY_MENU_TITLE");
				itemList = Potion.getPrototypeList(
				        true, 
				        GameData.instance.potionMakerDisplayLevelMin,
				        5).ConvertAll<Item>(delegate(Potion x) {
            		return x;
    			});
				break;
		}
		
		string title = maker.getName();
		
		Utils.changeText(itemsPanelTitle, menuTitle);
		showDisplayLevel();
		
		// Each info row puts its value label right after the text of its field label: x = label x
		// + min(text width, label box width) + gap. A label at x 20 with 80-wide text in a
		// 120-wide box puts the value at 110.
		float actualWidth = 0f;
		float size = 0f;
		float gap = 10f;
	
		string str = null;
		string str2 = null;
		GameObject label = null;
		GameObject value = null;
		
		// level
		label = infoPanel.transform.Find("Level Field").gameObject;
		value = infoPanel.transform.Find("Level Value").gameObject;
		str = Utils.getString("S_LEVEL");
		Utils.changeText(label, str + ":");
		Utils.changeText(value, maker.level.ToString());
		size = Utils.getBoundarySize(label).x;
		actualWidth = Utils.getActualWidth(label);
		if (actualWidth > size) {
			actualWidth = size;
		}
		value.transform.localPosition = new Vector2(label.transform.localPosition.x + actualWidth + gap, value.transform.localPosition.y);
		
		// production speed
		label = infoPanel.transform.Find("Production Speed Field").gameObject;
		value = infoPanel.transform.Find("Production Speed Value").gameObject;
		str = Utils.getString("S_PRODUCTION_SPEED");
		// A factor shown as a percent: 1.5 becomes 150%.
		str2 = (maker.getProductionSpeed() * 100) + "%";
		Utils.changeText(label, str + ":");
		Utils.changeText(value, str2);
		size = Utils.getBoundarySize(label).x;
		actualWidth = Utils.getActualWidth(label);
		if (actualWidth > size) {
			actualWidth = size;
		}
		value.transform.localPosition = new Vector2(label.transform.localPosition.x + actualWidth + gap, value.transform.localPosition.y);
		
		// epic item chance
		label = infoPanel.transform.Find("Epic Item Chance Field").gameObject;
		value = infoPanel.transform.Find("Epic Item Chance Value").gameObject;
		if (maker.type == ItemMaker.Type.WeaponMaker) {
			str = Utils.getString("S_EPIC_WEAPON_CHANCE");
		}
		else if (maker.type == ItemMaker.Type.ArmorMaker) {
			str = Utils.getString("S_EPIC_ARMOR_CHANCE");
		}
		else if (maker.type == ItemMaker.Type.PotionMaker) {
			str = Utils.getString("S_EPIC_POTION_CHANCE");
		}
		// Divided by 10 and formatted with no decimals, so 250 shows as 25%.
		str2 = (maker.getEpicItemChance() / 10f).ToString("F0") + "%";
		Utils.changeText(label, str + ":");
		Utils.changeText(value, str2);
		size = Utils.getBoundarySize(label).x;
		actualWidth = Utils.getActualWidth(label);
		if (actualWidth > size) {
			actualWidth = size;
		}
		value.transform.localPosition = new Vector2(label.transform.localPosition.x + actualWidth + gap, value.transform.localPosition.y);
		
		// extra quality
		label = infoPanel.transform.Find("Extra Quality Field").gameObject;
		value = infoPanel.transform.Find("Extra Quality Value").gameObject;
		if (maker.type == ItemMaker.Type.WeaponMaker) {
			str = Utils.getString("S_EXTRA_WEAPON_QUALITY");
		}
		else if (maker.type == ItemMaker.Type.ArmorMaker) {
			str = Utils.getString("S_EXTRA_ARMOR_QUALITY");
		}
		else if (maker.type == ItemMaker.Type.PotionMaker) {
			str = Utils.getString("S_EXTRA_POTION_QUALITY");
		}
		str2 = (maker.getExtraQualityFactor() * 100) + "%";
		Utils.changeText(label, str + ":");
		Utils.changeText(value, str2);
		size = Utils.getBoundarySize(label).x;
		actualWidth = Utils.getActualWidth(label);
		if (actualWidth > size) {
			actualWidth = size;
		}
		value.transform.localPosition = new Vector2(label.transform.localPosition.x + actualWidth + gap, value.transform.localPosition.y);

		// Must come before the button setup below, because the base show hides btnUpgrade.
		show(title, itemList, ItemInfoDialog.Mode.Unknown);

		// Below level 5 the upgrade button shows. It is enabled and shining only when the player
		// meets BossItem.getReqPlayerLevel for the current maker level.
		if (maker.level < 5)
		{
			btnUpgrade.SetActive(true);

			int reqPlayerLevel = BossItem.getReqPlayerLevel(maker.level);
	        int playerLevel = GameData.instance.playerData.level;

	        if (playerLevel < reqPlayerLevel)
	        {
				Utils.disableButton(btnUpgrade);
			}
			else {
				Utils.enableButton(btnUpgrade);
				Utils.shineObject(btnUpgrade);
			}
		}
		else
		{
			btnUpgrade.SetActive(false);
		}
	}
	
	protected override void didFinishShowData() {
	}
	
	public override bool hide(AnimationMode mode = AnimationMode.Unknow, bool bPlaySoundEffect = true)
	{
		// Returns whatever the base hide returns; nothing else happens on close.
		if (base.hide(mode, bPlaySoundEffect)) 
		{
			return true;
		}
		return false;
	}
	
	public override void doUpgrade()
	{
		GameScene gameScene = GameScene.instance;
		if (gameScene != null && gameScene.bTutorialEnabled) {
			gameScene.showDisableUIMsg();
			return;
		}

		// Uses the same level-5 cap and player-level check as the button state in show; a passing
		// check opens the maker upgrade dialog through GameScene.
		if (maker.level < 5)
		{
            int reqPlayerLevel = BossItem.getReqPlayerLevel(maker.level);
            int playerLevel = GameData.instance.playerData.level;

            if (playerLevel < reqPlayerLevel)
            {
                string msg = Utils.getString("S_ALERT_UPGRADE_TOOL_REQ_LEVEL", new object[] { maker.getName(), reqPlayerLevel });
                scene.alert(msg);
            }
            else if (GameScene.instance != null)
            {
                GameScene.instance.showUpgradeMakerDlg(maker);
            }
		}
		else
		{
			SoundManager.playError();
			string msg = Utils.getString("S_GROWL_SOMETHING_LEVEL_REACHES_MAXIMUM", new object[]{maker.getName()});
			scene.growl(msg);
		}
	}
	
	public void doSwitchDisplayLevel()
	{
		// Raises the stored minimum display level by one and wraps it: weapons and armor go from
		// 10 back to 1, potions from 5 back to 1. The list is then rebuilt with the new level.
		switch (maker.type) {
		case ItemMaker.Type.WeaponMaker:
			GameData.instance.weaponMakerDisplayLevelMin++;
			if (GameData.instance.weaponMakerDisplayLevelMin > 10) {
				GameData.instance.weaponMakerDisplayLevelMin = 1;
			}
			break;
		case ItemMaker.Type.ArmorMaker:
			GameData.instance.armorMakerDisplayLevelMin++;
			if (GameData.instance.armorMakerDisplayLevelMin > 10) {
				GameData.instance.armorMakerDisplayLevelMin = 1;
			}
			break;
		case ItemMaker.Type.PotionMaker:
			GameData.instance.potionMakerDisplayLevelMin++;
			if (GameData.instance.potionMakerDisplayLevelMin > 5) {
				GameData.instance.potionMakerDisplayLevelMin = 1;
			}
			break;
		}
		
		updateDisplay();
	}
	
	public void showDisplayLevel() {
		int intValue = 0;
		switch (maker.type) {
		case ItemMaker.Type.WeaponMaker:
			intValue = GameData.instance.weaponMakerDisplayLevelMin;
			break;
		case ItemMaker.Type.ArmorMaker:
			intValue = GameData.instance.armorMakerDisplayLevelMin;
			break;
		case ItemMaker.Type.PotionMaker:
			intValue = GameData.instance.potionMakerDisplayLevelMin;
			break;
		}
		
		// Shown as L plus the level, such as L3; an unmatched maker type shows L0.
		string s = "L" + intValue;
		Utils.changeText(lblDisplayLevel, s);
	}
}
