/*
 * Lets the player choose a target item and a set of additive items, then passes them to the
 * transformer equipment. doSetTarget and doSetAdditive open the item list and record the pressed
 * block. didSelectItem then sends the picked item to setTargetItem or setAdditiveItem, depending
 * on that block. While an item is held it is flagged bDisappear, and the flag is cleared when the
 * item is replaced or the selection is reset. doStart only proceeds once every additive block
 * holds an item matching the target.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TransformDialog : MyDialog
{
    public GameObject targetPanel;
    public GameObject additivePanel;
    public GameObject lblTargetTitle;
    public GameObject lblAdditiveTitle;
    public GameObject targetBlock;
    public GameObject[] additiveBlocks;
    public GameObject btnStart;

    /// <summary>
    /// The block that was selected when the item list opened. didSelectItem and setAdditiveItem
    /// read it later to decide where the picked item goes.
    /// </summary>
    private GameObject selectedBlock;
    private Item targetItem;
    /// <summary>
    /// Keyed by the index getAdditiveBlockIndex returns for the chosen block, so each slot holds at
    /// most one item.
    /// </summary>
    private Dictionary<int, Item> additiveItems = new Dictionary<int, Item>();

    protected override void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
    }

    public override bool show(AnimationMode mode = AnimationMode.Slide, bool bPlaySoundEffect = true)
    {
        if (base.show(mode, bPlaySoundEffect))
        {
            // The forced reset runs even when no target is held. Both blocks show empty, and the
            // additive slots start disabled.
            setTargetItem(null, true);

            string title = Utils.getString("S_TRANSFORM_DLG_TITLE");
            Utils.changeText(this.lblTitle, title);

            string s = Utils.getString("S_TRANSFORMER_TARGET");
            Utils.changeText(lblTargetTitle, s);
            s = Utils.getString("S_TRANSFORMER_ADDITIVE");
            Utils.changeText(lblAdditiveTitle, s);

            s = Utils.getString("S_START");
            Transform trText = this.btnStart.transform.Find("Text");
            Utils.changeText(trText, s);

            this.displayPanel.transform.localPosition = new Vector2(0, 0);

            return true;
        }
        else
        {
            return false;
        }
    }

    public void doSetTarget()
    {
        GameScene.instance.showAllItemListDlg(ItemInfoDialog.Mode.PickForTransformTarget);
        // Remembers the currently selected GUI object as the block that will receive the picked
        // item.
        this.selectedBlock = Utils.getSelectedGUI();
    }

    public void doSetAdditive()
    {
        GameScene.instance.showAllItemListDlg(ItemInfoDialog.Mode.PickForTransformAdditive);
        this.selectedBlock = Utils.getSelectedGUI();
    }

    /// <summary>
    /// With bTemporary the sprite is drawn filled at half opacity and the quality badge is left
    /// untouched, which gives a placeholder look. A null item hides both the image and the badge.
    /// </summary>
    private void updateBlockImage(GameObject block, Item item, bool bTemporary = false)
    {
        GameObject picGO = block.transform.Find("Image").gameObject;
        GameObject borderGO = block.transform.Find("Quality Icon").gameObject;

        if (item != null)
        {
            Sprite sp = item.getSprite();
            Utils.changeImage(picGO, sp);
            if (bTemporary)
            {
                Utils.fillColor(picGO);
                Utils.setOpacity(picGO, 0.5f);
            }
            else
            {
                Utils.resetMaterial(picGO);
                Utils.setOpacity(picGO, 1f);
            }
            picGO.SetActive(true);

            if (borderGO != null && !bTemporary)
            {
                GameObject txtGO = borderGO.transform.Find("Text").gameObject;
                Color c = Item.getColorByQuality(item.quality);
                Color tc = Item.getTextColorByQuality(item.quality);
                // Normal quality hides the badge. Magic, Rare and Epic show it tinted by quality,
                // with a one-letter label.
                switch (item.quality)
                {
                    case Item.Quality.Normal:
                        borderGO.SetActive(false);
                        break;
                    case Item.Quality.Magic:
                        Utils.setColor(borderGO, c);
                        Utils.setColor(txtGO, tc);
                        Utils.changeText(txtGO, "M");
                        borderGO.SetActive(true);
                        break;
                    case Item.Quality.Rare:
                        Utils.setColor(borderGO, c);
                        Utils.setColor(txtGO, tc);
                        Utils.changeText(txtGO, "R");
                        borderGO.SetActive(true);
                        break;
                    case Item.Quality.Epic:
                        Utils.setColor(borderGO, c);
                        Utils.setColor(txtGO, tc);
                        Utils.changeText(txtGO, "E");
                        borderGO.SetActive(true);
                        break;
                }
            }
        }
        else
        {
            picGO.SetActive(false);
            borderGO.SetActive(false);
        }
    }

    /// <summary>
    /// Compares blocks by reference and returns -1 when aBlock is not one of additiveBlocks, for
    /// example the target block.
    /// </summary>
    int getAdditiveBlockIndex(GameObject aBlock)
    {
        for (int index = 0; index < this.additiveBlocks.Length; ++index)
        {
            GameObject go = this.additiveBlocks[index];
            if (aBlock == go)
            {
                return index;
            }
        }
        return -1;
    }

    public void didSelectItem(Item item)
    {
        // Does nothing when no item was picked or no block was recorded.
        if (item != null && this.selectedBlock != null)
        {
            if (this.selectedBlock == this.targetBlock)
            {
                //target block
                this.setTargetItem(item);
            }
            else
            {
                //additive block
                this.setAdditiveItem(item);
            }

            // Redraws the rack sprite holding the item, if there is one, so the rack reflects the
            // item's bDisappear state.
            if (item.rack != null)
            {
                RackSprite rs = GameScene.instance.findRackSpriteByData(item.rack);
                if (rs != null)
                {
                    rs.updateDisplay();
                }
            }
        }
    }

    public Item getTargetItem()
    {
        return this.targetItem;
    }

    /// <summary>
    /// Acts only when the new item differs by reference or bForce is set, so picking the same
    /// target again changes nothing. Any change of target also drops all additives, since they were
    /// matched against the old one.
    /// </summary>
    private void setTargetItem(Item item, bool bForce = false)
    {
        if (!object.ReferenceEquals(this.targetItem, item) || bForce)
        {
            // The previous target and every additive are released: their flag is cleared and their
            // racks are refreshed before the dictionary is emptied.
            if (this.targetItem != null)
            {
                this.targetItem.bDisappear = false;
                GameScene.instance.updateRackByItem(this.targetItem);
            }

            {
                foreach (Item it in this.additiveItems.Values)
                {
                    it.bDisappear = false;
                    GameScene.instance.updateRackByItem(it);
                }
                this.additiveItems.Clear();
            }

            this.targetItem = item;

            if (this.targetItem != null)
            {
                this.targetItem.bDisappear = true;
            }

            this.updateBlockImage(targetBlock, item);

            // Each additive slot shows the new target as a translucent placeholder. The slots are
            // clickable only while a target exists; with a null target they are disabled and show
            // the improper icon.
            for (int i = 0; i < this.additiveBlocks.Length; ++i)
            {
                GameObject go = this.additiveBlocks[i];

                this.updateBlockImage(go, item, true);
                GameObject improperSign = go.transform.Find("Improper Icon").gameObject;

                if (this.targetItem != null)
                {
                    Utils.enableButton(go);
                    improperSign.SetActive(false);
                }
                else
                {
                    Utils.disableButton(go);
                    improperSign.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Returns null for a slot that holds nothing.
    /// </summary>
    public Item getAdditiveItem(int index)
    {
        if (this.additiveItems.ContainsKey(index))
        {
            return this.additiveItems[index];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Accepts the item only when a target exists and the item matches the target's kind,
    /// Item.getType and level. Otherwise it growls, plays the error sound and returns false.
    /// </summary>
    private bool setAdditiveItem(Item item)
    {
        bool result = false;
        if (item != null && this.targetItem != null)
        {
            if (item.kind == this.targetItem.kind)
            {
                int type1 = Item.getType(item);
                int type2 = Item.getType(this.targetItem);
                if (type1 == type2 && item.level == this.targetItem.level)
                {
                    result = true;
                }
            }
        }

        if (result)
        {
            // If the slot is occupied, the old item is unflagged and removed first, so that Add
            // does not meet an existing key.
            int index = this.getAdditiveBlockIndex(this.selectedBlock);
            if (this.additiveItems.ContainsKey(index))
            {
                Item other = this.additiveItems[index];
                if (other != null)
                {
                    other.bDisappear = false;
                    this.additiveItems.Remove(index);
                }
            }

            // Marks the item as taken before storing it and drawing it in its block.
            item.bDisappear = true;
            this.additiveItems.Add(index, item);
            this.updateBlockImage(this.selectedBlock, item);
        }
        else
        {
            GameScene.instance.growl("S_GROWL_WRONG_ITEM");
            SoundManager.playError();
        }

        return result;
    }

    public override void doClose()
    {
        base.doClose();
        // Closing releases the target and all additives after the base close has run.
        this.setTargetItem(null, true);
    }

    public void doStart()
    {
        // With three additive blocks and only two filled, the alert is shown instead and nothing
        // is handed over.
        if (this.additiveItems.Count == this.additiveBlocks.Length)
        {
            this.hide(AnimationMode.Unknow, true);
            EquipmentSprite es = GameScene.instance.getTransformer();
            // The target and the additives go to the transformer, and the game scene resumes.
            es.setChosenItem(this.targetItem, false);
            es.clearOtherItems();
            foreach (Item it in this.additiveItems.Values)
            {
                es.addOtherItem(it);
            }
            GameScene.instance.resume(true);
        }
        else
        {
            this.scene.alert("S_ALERT_TRANSFORMER_START_FAILED");
            SoundManager.playError();
        }
    }
}
