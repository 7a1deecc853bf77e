/*
 * Shows a dialog that lets the player pick one attribute to enchant onto a weapon or armor item.
 * show() checks the item and rebuilds the list in a fixed order: offensive then elemental damage
 * for weapons, defensive then elemental resist for armor, then extra stats for both. Each row
 * comes from createAttrBlock, which stacks it under the previous one and disables it when
 * materials are short. attrList is filled in the same order as the row indices, so doSelectAttr
 * can map a clicked row back to its attribute type. Selecting a row highlights it and opens a
 * confirmation; confirmedEnchant and cancelUpgrade both restore the highlight, and only a confirm
 * passes the item to the player for enchanting.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class EnchantItemDialog : MyDialog
{
    const float SHOW_NEXT_DATA_DELAY = 0.02f;

    /// <summary>
    /// Tint applied to the row the player clicked, until the confirmation is answered.
    /// </summary>
    private Color selectedBlockColor = MyColor.teal;

    /// <summary>
    /// Height the display panel needs; each new row overwrites it, so after show() it reflects the
    /// last (lowest) row.
    /// </summary>
    private float totalHeight;
    private Item item = null;
    private GameObject selectedBlock;
    /// <summary>
    /// Position of the chosen row, parsed back from the row's "Index" label; it indexes attrList.
    /// </summary>
    private int selectedIndex;
    /// <summary>
    /// Original row color saved by highlightBlock so unhighlightBlock can put it back.
    /// </summary>
    private Color blockColor;
    /// <summary>
    /// Attribute types in row order; entry i belongs to the row labelled i.
    /// </summary>
    List<ItemAttr.Type> attrList;

	public EnchantItemDialog() : base()
    {
    }

	// Awake
	protected override void Awake()
	{
		base.Awake();

        // The template stays hidden and is only cloned; each clone is activated in
        // createAttrBlock.
        templateBlock.SetActive(false);
	}

    /// <summary>
    /// Returns false without opening anything when the item is null or is neither weapon nor armor,
    /// or when the base dialog refuses to show.
    /// </summary>
    public bool show(Item it)
    {
        if (it == null)
        {
            Utils.logWarning("!!!!!!! there is no item object!");
            return false;
        }

        if (it.isWeapon == false && it.isArmor == false)
        {
            Utils.log("wrong item kind... " + it.kind);
            return false;
        }

        item = it;

        // Rows are built only after the base dialog agrees to open, so a refused show leaves the
        // previous list untouched.
        if (base.show(AnimationMode.Slide, true) == true)
        {
            int index = 0;
            List<ItemAttr.Type> attrTypeList = null;
            // Rebuilt on every show so its order matches the freshly created rows.
            attrList = new List<ItemAttr.Type>();

            // 무기나 방어구가 갖을 수 있는 속성의 종류
            int maxEnalbleAttrCount = 10 - item.attrList.Count;

            // The title shows how many more attributes fit, e.g. an item with 3 attributes gives
            // 10 - 3 = 7.
            string title = Utils.getString("S_UPGRADE_ITEM_DLG_TITLE", maxEnalbleAttrCount);
            Utils.changeText(lblTitle, title);

            // remove all buttons first!
            Utils.removeAllChildren(displayPanel);

            if (item.isWeapon == true)
            {
                // 공격 종합
                attrTypeList = ItemAttr.getOffensiveAttrTypeList();
                foreach (ItemAttr.Type attrType in attrTypeList)
                {
                    attrList.Add(attrType);

                    // Attribute types not covered by the switch keep an empty label but still get
                    // a row and an index.
                    string text = string.Empty;

                    switch (attrType)
                    {
                        case ItemAttr.Type.CriticalChance: text = Utils.getString("S_CRITICAL_HIT_CHANCE"); break;
                        case ItemAttr.Type.StunChance: text = Utils.getString("S_STUN_CHANCE"); break;
                        case ItemAttr.Type.LifeSteal: text = Utils.getString("S_LIFE_STEAL"); break;
                    }

                    createAttrBlock(attrType, text, index++);
                }

                // 원소 데미지 
                attrTypeList = ItemAttr.getElementalDamageAttrTypeList();
                foreach (ItemAttr.Type attrType in attrTypeList)
                {
                    attrList.Add(attrType);

                    string text = string.Empty;

                    switch (attrType)
                    {
                        case ItemAttr.Type.FireDmg: text = Utils.getString("S_ELEMENTAL_ADJ_FIRE"); break;
                        case ItemAttr.Type.IceDmg: text = Utils.getString("S_ELEMENTAL_ADJ_ICE"); break;
                        case ItemAttr.Type.LightningDmg: text = Utils.getString("S_ELEMENTAL_ADJ_LIGHTNING"); break;
                        case ItemAttr.Type.PoisonDmg: text = Utils.getString("S_ELEMENTAL_ADJ_POISON"); break;
                    }

                    // Non-Asian languages need a space between the element word and the damage
                    // word; Asian languages join them directly.
                    if (GameData.isAsiaLanguage == false)
                    {
                        text += " ";
                    }

                    text += Utils.getString("S_DAMAGE");

                    createAttrBlock(attrType, text, index++);
                }
            }
            else if (item.isArmor == true)
            {
                // 방어 종합
                attrTypeList = ItemAttr.getDefensiveAttrTypeList();
                foreach (ItemAttr.Type attrType in attrTypeList)
                {
                    attrList.Add(attrType);

                    string text = string.Empty;

                    switch (attrType)
                    {
                        case ItemAttr.Type.DodgeChance: text = Utils.getString("S_DODGE"); break;
                        case ItemAttr.Type.RegenHp: text = Utils.getString("S_REGEN_HP"); break;
                        case ItemAttr.Type.RegenMp: text = Utils.getString("S_REGEN_MP"); break;
                    }

                    createAttrBlock(attrType, text, index++);
                }

                // 상성
                attrTypeList = ItemAttr.getElementalResistAttrTypeList();
                foreach (ItemAttr.Type attrType in attrTypeList)
                {
                    attrList.Add(attrType);

                    string text = string.Empty;

                    switch (attrType)
                    {
                        case ItemAttr.Type.FireResist: text = Utils.getString("S_ELEMENTAL_ADJ_FIRE"); break;
                        case ItemAttr.Type.IceResist: text = Utils.getString("S_ELEMENTAL_ADJ_ICE"); break;
                        case ItemAttr.Type.LightningResist: text = Utils.getString("S_ELEMENTAL_ADJ_LIGHTNING"); break;
                        case ItemAttr.Type.PoisonResist: text = Utils.getString("S_ELEMENTAL_ADJ_POISON"); break;
                    }

                    if (GameData.isAsiaLanguage == false)
                    {
                        text += " ";
                    }

                    text += Utils.getString("S_RESIST");

                    createAttrBlock(attrType, text, index++);
                }
            }

            // 추가 능력
            attrTypeList = ItemAttr.getExtraAttrTypeList();
            // Extra stat attributes are offered to both weapons and armor, after the kind-specific
            // groups.
            foreach (ItemAttr.Type attrType in attrTypeList)
            {
                attrList.Add(attrType);

                string text = string.Empty;

                switch (attrType)
                {
                    case ItemAttr.Type.ExtraHp: text = Utils.getString("S_HP"); break;
                    case ItemAttr.Type.ExtraMp: text = Utils.getString("S_MP"); break;
                    case ItemAttr.Type.ExtraCon: text = Utils.getString("S_CON"); break;
                    case ItemAttr.Type.ExtraStr: text = Utils.getString("S_STR"); break;
                    case ItemAttr.Type.ExtraDex: text = Utils.getString("S_DEX"); break;
                    case ItemAttr.Type.ExtraInt: text = Utils.getString("S_INT"); break;
                    case ItemAttr.Type.ExtraExp: text = Utils.getString("S_EXTRA_EXP"); break;
                }

                createAttrBlock(attrType, text, index++);
            }

            // adjust display panel size by the number of items
            RectTransform rt = displayPanel.GetComponent<RectTransform>();
            // Keeps the panel's width and sets its height to cover every row, so the scroll area
            // reaches the last one.
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, totalHeight);
            
            // change position of the panels.
            displayPanel.transform.localPosition = new Vector2(0f, 0f);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Clones the template into the display panel at slot index, labels it, and returns the clone,
    /// or null when there is no template.
    /// </summary>
    private GameObject createAttrBlock(ItemAttr.Type attrType, string text, int index)
    {
        if (templateBlock != null)
        {
            Vector2 blockSize = templateBlock.GetSize();
            int blockHeight = (int)blockSize.y;

            GameObject block = Instantiate(templateBlock);
            block.transform.SetParent(displayPanel.transform);
            block.transform.localScale = new Vector2(1f, 1f);

            // Vertical gap between consecutive rows.
            float width = 10f;

            // fill index
            Transform indexTr = block.transform.Find("Index");
            if (indexTr != null)
            {
                Utils.changeText(indexTr, index.ToString());
            }

            // 설명
            Transform lblDescTransform = block.transform.Find("Text");
            if (lblDescTransform != null)
            {
                text = "+ " + text;
                Utils.changeText(lblDescTransform.gameObject, text);
            }

            // 강화 재료 있는지 확인해서 버튼 disable
            ItemMaterial.Type materialType = ItemAttr.getRequiredMaterialType(attrType);
            int materialCount = GameData.instance.getMaterialNumber(materialType);
            // The required material count depends on the item, while the material type depends on
            // the attribute, so affordability is checked per row.
            int requiredMaterialCount = item.getEnchantMaterialNumber();
            // Rows the player cannot pay for are disabled but still listed, so their indices stay
            // aligned with attrList.
            if (materialCount < requiredMaterialCount)
            {
                // doesn't have material... disable the button
                Utils.disableButton(block);
            }

            // udpate position
            float yPos = index * -(blockHeight + width);
            // Rows stack downward by row height plus gap, e.g. height 60 puts index 4 at 4 * -(60
            // + 10) = -280.
            block.transform.localPosition = new Vector2(0f, yPos);

            // adjust the width of block by the panel width
            RectTransform rt = block.GetComponent<RectTransform>();
            // Zero horizontal offsets stretch the row to the panel's full width.
            rt.offsetMin = new Vector2(0f, rt.offsetMin.y);
            rt.offsetMax = new Vector2(0f, rt.offsetMax.y);

            // show the block
            block.SetActive(true);

			// With the numbers above, the panel needs 280 + 60 = 340 units to show row 4
			// completely.
			totalHeight = (-yPos) + blockSize.y;

            return block;
        }

        return null;
    }

    public void doSelectAttr()
    {
        // The button the player just clicked is the one the event system reports as currently
        // selected.
        GameObject selectedObj = EventSystem.current.currentSelectedGameObject;
        if (selectedObj != null)
        {
            // 현재 아이템의 속성 갯수
            int attrCount = item.attrList.Count;
            // Once the item holds Item.MAX_ATTRS attributes, no row can be chosen and the
            // confirmation never opens.
            if (attrCount >= Item.MAX_ATTRS)
            {
                scene.alert("S_ALERT_ITEM_CANNOT_BE_UPGRADED");
                SoundManager.play("error");
                return;
            }

            // remember it
            selectedBlock = selectedObj.gameObject;
            // highlight it
            highlightBlock();

            // find index 
            Transform indexTr = selectedBlock.transform.Find("Index");
            if (indexTr != null)
            {
                Text texts = indexTr.GetComponent<Text>();
                // The row's label text is its position, which is also its slot in attrList.
                selectedIndex = int.Parse(texts.text);
            }

            // 필요한 아이템 이미지 
            int requiredMaterialCount = item.getEnchantMaterialNumber();

            // text into ...
            string textInto = string.Empty;
            // 설명
            Transform lblDescTransform = selectedBlock.transform.Find("Text");
            if (lblDescTransform != null)
            {
                Text textField = lblDescTransform.GetComponent<Text>();
                if (textField != null)
                {
                    // The "+ " prefix added in createAttrBlock is two characters, which
                    // Substring(2) removes before the name goes into the prompt.
                    textInto = textField.text;
                    // get rid of the first prefix (e.g. + xxx)
                    textInto = textInto.Substring(2);
                }
            }

            // 속성 강화하시겠습니까?
            // 선택한 속성: 치명타 적중률
            // 필요한 재료: doll pices
            // 계속 하시겠습니까?
            string text = Utils.getString("S_CONFIRM_ENCHANT_ITEM", textInto);

            ItemAttr.Type attrType = attrList[selectedIndex];

            ItemMaterial.Type materialType = ItemAttr.getRequiredMaterialType(attrType);
            string spriteFilename = ItemMaterial.getSpriteFilenameByType(materialType);
            Sprite materialSprite = Utils.getSpriteFromSheet(spriteFilename);

            string optionalText = requiredMaterialCount.ToString();

            // The dialog shows the material's sprite and the required count; the answer is
            // delivered later through confirmedEnchant or cancelUpgrade.
            scene.confirmCust(text, confirmedEnchant, cancelUpgrade, materialSprite, optionalText);
        }
        else
        {
            Utils.logWarning("cannot find the selected button.");
        }
    }

    private void confirmedEnchant()
    {
        Utils.log("reform the item! selectedIndex: " + selectedIndex);

        // unhighlight the selected block
        unhighlightBlock();
        // Clearing the selection makes a later unhighlight a no-op until another row is clicked.
        selectedBlock = null;

        if (item.owner != null)
        {
            // 강화 수수료 
            int gold = item.getEnchantCost();
            // Money and materials are checked again here because they can change while the
            // confirmation is open.
            if (item.owner.money >= gold)
            {
                // 강화할 수 있는 속성 종류
                ItemAttr.Type attrType = attrList[selectedIndex];

                // 강화 재료
                ItemMaterial.Type requiredMaterialType = ItemAttr.getRequiredMaterialType(attrType);
                int requiredMaterialCount = item.getEnchantMaterialNumber();

                // 재료 갯수 확인
                int materialCount = GameData.instance.getMaterialNumber(requiredMaterialType);
                if (materialCount >= requiredMaterialCount)
                {
                    // 강화 재료가 충분하면 강화 연출을 시작한다.
                    MonsterSprite monsterSprite = GameScene.instance.findMonsterSpriteByData(item.owner);
                    if (monsterSprite != null)
                    {
                        EquipmentSprite equiSprite = monsterSprite.getTargetEquipment();
                        // Enchanting proceeds only when the owner's target equipment is an
                        // Enchanter; otherwise just a warning is logged.
                        if (equiSprite != null && equiSprite.dataobj.type == Equipment.Type.Enchanter)
                        {
                            Player player = scene.getPlayer();
                            player.setOperatingEquipment(equiSprite);
                            // Passes the item and chosen attribute to the player as an enchanting
                            // craft on that equipment, then closes the owner's equipment dialog.
                            player.setCraftingItem(item, Const.CraftingItemType.EnchantingItem, attrType);

                            // diassmiss the owner button dialog
                            GameScene.instance.hideMonsterEquipmentDlg();
                        }
                        else
                        {
                            logWarning("wrong target equipment!");
                        }
                    }
                    else
                    {
                        logWarning("cannot find monster sprite!");
                    }
                }
                else
                {
                    scene.alert("S_ALERT_MATERIALS_ARE_NOT_ENOUGH");
                    SoundManager.playError();
                }
            }
            else
            {
                scene.alert("S_ALERT_MONSTER_CANNOT_AFFORD");
                SoundManager.playError();
            }
        }
        else
        {
            logWarning("cannot find item owner!");
        }
    }

    private void cancelUpgrade()
    {
        // unhighlight the selected block
        unhighlightBlock();
        selectedBlock = null;
    }

    private void highlightBlock()
    {
        // backup color first!
        if (selectedBlock != null)
        {
            Image image = selectedBlock.GetComponent<Image>();
            // Saves the current color before tinting, so unhighlightBlock restores exactly what
            // the row had.
            blockColor = image.color;
            image.color = selectedBlockColor;
        }
    }

    private void unhighlightBlock()
    {
        // restore color first!
        if (selectedBlock != null)
        {
            Image image = selectedBlock.GetComponent<Image>();
            // Nothing happens when no row is selected, so calling this twice is harmless.
            image.color = blockColor;
        }
    }

    public Item getItem()
    {
        return item;
    }
}
