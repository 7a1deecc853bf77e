/*
 * Shows the upgrade choices for an item maker and asks the player to confirm one. show stores the
 * maker and fills three blocks: production speed on the left, and epic-item chance and extra
 * quality for the maker's type on the right and bottom. It calls the base show last. doSelectBlock
 * reads the attribute from the pressed block's MyCustDataObj number and builds a confirmation
 * message. The confirm's accept callback passes the maker and the attribute to
 * GameScene.confirmedUpgradeMaker. show must run before doSelectBlock, because doSelectBlock reads
 * maker.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeItemMakerDialog : MyDialog
{
    /// <summary>
    /// Set by show and read by doSelectBlock and by the confirm callback.
    /// </summary>
    private ItemMaker maker;

    protected override void Start()
    {
        base.Start();
    }

    protected override void initText()
    {
        Utils.changeText(this.lblTitle, Utils.getString("S_UPGADE_ITEM_MAKER_DLG_TITLE"));
    }

    public void show(ItemMaker aMaker)
    {
        this.maker = aMaker;
        this.gameObject.SetActive(true);

        Transform tr = this.content.transform.Find("Left Block");
        GameObject txtGO = tr.Find("Text").gameObject;
        GameObject picGO = tr.Find("Image").gameObject;
        string des = Utils.getString("S_PRODUCTION_SPEED");
        Sprite sp = Utils.getSpriteFromSheet("item_maker_attribute_production_speed");
        Utils.changeText(txtGO, des);
        Utils.changeImage(picGO, sp);

        tr = this.content.transform.Find("Right Block");
        txtGO = tr.Find("Text").gameObject;
        picGO = tr.Find("Image").gameObject;
        // The label and icon depend on the maker's type. For any other type, des and sp keep the
        // left block's production-speed values.
        if (this.maker.type == ItemMaker.Type.WeaponMaker)
        {
            des = Utils.getString("S_EPIC_WEAPON_CHANCE");
            sp = Utils.getSpriteFromSheet("item_maker_attribute_epic_chance_weapon");
        }
        else if (this.maker.type == ItemMaker.Type.ArmorMaker)
        {
            des = Utils.getString("S_EPIC_ARMOR_CHANCE");
            sp = Utils.getSpriteFromSheet("item_maker_attribute_epic_chance_armor");
        }
        else if (this.maker.type == ItemMaker.Type.PotionMaker)
        {
            des = Utils.getString("S_EPIC_POTION_CHANCE");
            sp = Utils.getSpriteFromSheet("item_maker_attribute_epic_chance_potion");
        }
        Utils.changeText(txtGO, des);
        Utils.changeImage(picGO, sp);

        tr = this.content.transform.Find("Bottom Block");
        txtGO = tr.Find("Text").gameObject;
        picGO = tr.Find("Image").gameObject;
        if (this.maker.type == ItemMaker.Type.WeaponMaker)
        {
            des = Utils.getString("S_EXTRA_WEAPON_QUALITY");
            sp = Utils.getSpriteFromSheet("item_maker_attribute_extra_quality_weapon");
        }
        else if (this.maker.type == ItemMaker.Type.ArmorMaker)
        {
            des = Utils.getString("S_EXTRA_ARMOR_QUALITY");
            sp = Utils.getSpriteFromSheet("item_maker_attribute_extra_quality_armor");
        }
        else if (this.maker.type == ItemMaker.Type.PotionMaker)
        {
            des = Utils.getString("S_EXTRA_POTION_QUALITY");
            sp = Utils.getSpriteFromSheet("item_maker_attribute_extra_quality_potion");
        }
        Utils.changeText(txtGO, des);
        Utils.changeImage(picGO, sp);

        // The base show runs only after all three blocks are filled in.
        base.show();
    }

    public void doSelectBlock()
    {
        GameObject go = Utils.getSelectedGUI();
        if (go != null)
        {
            MyCustDataObj custData = go.GetComponent<MyCustDataObj>();
            if (custData != null)
            {
                // The block's number is cast to Attribute. An unknown value logs a warning but
                // still reaches the confirm, with empty name and value strings.
                ItemMaker.Attribute attr = (ItemMaker.Attribute)custData.number;
                string arrtName = string.Empty;
                string arrtValue = string.Empty;
                switch (attr)
                {
                    case ItemMaker.Attribute.ProductionSpeed:
                        arrtName = Utils.getString("S_PRODUCTION_SPEED");
                        // The displayed values are fixed: 25 for speed, 1 for epic chance (F0
                        // formats 1f as "1") and 5 for extra quality. They are used only in the
                        // message text.
                        arrtValue = 25.ToString();
                        break;
                    case ItemMaker.Attribute.EpicItemChance:
                        if (this.maker.type == ItemMaker.Type.WeaponMaker)
                        {
                            arrtName = Utils.getString("S_EPIC_WEAPON_CHANCE");
                        }
                        else if (this.maker.type == ItemMaker.Type.ArmorMaker)
                        {
                            arrtName = Utils.getString("S_EPIC_ARMOR_CHANCE");
                        }
                        else if (this.maker.type == ItemMaker.Type.PotionMaker)
                        {
                            arrtName = Utils.getString("S_EPIC_POTION_CHANCE");
                        }
                        arrtValue = 1f.ToString("F0");
                        break;
                    case ItemMaker.Attribute.ExtraQuality:
                        if (this.maker.type == ItemMaker.Type.WeaponMaker)
                        {
                            arrtName = Utils.getString("S_EXTRA_WEAPON_QUALITY");
                        }
                        else if (this.maker.type == ItemMaker.Type.ArmorMaker)
                        {
                            arrtName = Utils.getString("S_EXTRA_ARMOR_QUALITY");
                        }
                        else if (this.maker.type == ItemMaker.Type.PotionMaker)
                        {
                            arrtName = Utils.getString("S_EXTRA_POTION_QUALITY");
                        }
                        arrtValue = 5.ToString();
                        break;
                    default:
                        this.logWarning("wrong attribute value: " + custData.number);
                        break;
                }
                // The template is filled with the maker's name, the attribute name and the value.
                // The upgrade cost from getUpgradeCost is shown beside the gold icon.
                string content = Utils.getString("S_CONFIRM_UPGRADE_ITEM_MAKER", new object[] { this.maker.getName(), arrtName, arrtValue });
                Sprite sp = Utils.getSpriteFromSheet("icon_gold");
                string costContent = this.maker.getUpgradeCost().ToString();
                // The upgrade is requested only from the accept callback. The callback reads
                // this.maker when it runs, while attr is captured at the moment of the click.
                scene.confirmCust(content, delegate
                {
                    GameScene.instance.confirmedUpgradeMaker(this.maker, attr);
                }, null, sp, costContent, 50f);
            }
        }
    }
}
