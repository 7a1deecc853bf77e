/*
 * Shows the current game event and lets the player complete or abandon it. show reads the event
 * from GameData each time the dialog opens and fills in the description, target icon, a quality
 * badge for item orders, the reward and the remaining time. doGive fetches the event again and
 * removes the matching items or materials when enough are owned. It then pays the gold reward plus
 * one gem, clears the event and hides the dialog and the scene's event button. doAbandon clears
 * the event the same way after the player confirms.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class EventInfoDialog : MyDialog
{
    public GameObject btnGive;
    public GameObject btnAbandon;

    public GameObject lblDesc;
    public GameObject orderIcon;
    public GameObject qualityIcon;

    public GameObject rewardPanel;
    public GameObject rewardField;
    public GameObject rewardGem;
    public GameObject rewardGold;
    public GameObject lblRemainTime;

    public EventInfoDialog() {
    }
    
    protected override void Start()
    {
        base.Start();
    }
    
    protected override void initText ()
    {
        string key = "S_EVENT_INFO_DLG_TITLE";
        string text = Utils.getString(key);
        Utils.changeText(this.lblTitle, text);

        key = "S_OFFER";
        text = Utils.getString(key);
        GameObject textObj = btnGive.transform.Find("Text").gameObject;
        Utils.changeText(textObj, text);

        key = "S_ABANDON";
        text = Utils.getString(key);
        textObj = btnAbandon.transform.Find("Text").gameObject;
        Utils.changeText(textObj, text);
    }
    
    /// <summary>
    /// Fills the fields only when an event exists; with no event the dialog still opens, and the
    /// fields keep whatever they last showed.
    /// </summary>
    public bool show() {
        if (base.show(MyDialog.AnimationMode.Slide)) {
            GameEvent evt = GameData.instance.getEvent();
            
            log("event: " + evt);
            
            if (evt != null) {
                string desc = evt.getDescription();
                Utils.changeText(lblDesc, desc);

                Sprite target = evt.getTargetSprite();
                if (target != null) {
                    Utils.changeImage(orderIcon, target);
                }

                // The quality badge appears only for item orders; Normal quality hides it, and
                // Magic, Rare and Epic get their color and a single letter.
                if (evt.type == GameEvent.Type.OrderItems) {
                    qualityIcon.SetActive(true);
                    GameObject textObj = qualityIcon.transform.Find("Text").gameObject;
                    Color color = Item.getColorByQuality(evt.targetQuality);
                    Color textColor = Item.getTextColorByQuality(evt.targetQuality);
                    switch(evt.targetQuality) {
                    case Item.Quality.Normal:
                        qualityIcon.gameObject.SetActive(false);
                        break;
                    case Item.Quality.Magic:
                        Utils.setColor(qualityIcon.gameObject, color);
                        Utils.setColor(textObj, textColor);
                        Utils.changeText(textObj, "M");
                        break;
                    case Item.Quality.Rare:
                        Utils.setColor(qualityIcon.gameObject, color);
                        Utils.setColor(textObj, textColor);
                        Utils.changeText(textObj, "R");
                        break;
                    case Item.Quality.Epic:
                        Utils.setColor(qualityIcon.gameObject, color);
                        Utils.setColor(textObj, textColor);
                        Utils.changeText(textObj, "E");
                        break;
                    }
                }
                else {
                    qualityIcon.SetActive(false);
                }

                Utils.changeText(rewardField, Utils.getString("S_REWARD_2") + ":");
                // The gem reward shown is fixed at 1, matching the increaseGem(1) call in doGive.
                Utils.changeText(rewardGem, 1.ToString());
                Utils.changeText(rewardGold, evt.reward.ToString());

                // The absolute value is shown, so the sign returned by getElapsedSeconds does not
                // affect the displayed time.
                int remainSeconds = Mathf.Abs(Utils.getElapsedSeconds(evt.endTime));
				log("remainTime: " + remainSeconds);

				string text = Utils.getTimeString(remainSeconds, true);
				Utils.changeText(lblRemainTime, text);
            }

            return true;
        }

        return false;
    }
    
    public void doGive() {
        GameScene gameScene = GameScene.instance;
        if (gameScene == null) {
            return;
        }

        bool bEventFinished = false;
        GameEvent evt = GameData.instance.getEvent();
        if (evt != null) {
            int targetNumber = evt.targetNumber;

            if (evt.type == GameEvent.Type.OrderItems) {
                List<Item> selectedList = new List<Item>();
                // Collects the shop items whose kind, type, level and quality all match the order.
                List<Item> items = GameData.instance.getAllShopItems(true);
                foreach (Item aItem in items) {
                    int aItemType = Item.getType(aItem);
                    if (aItem.kind == evt.targetItemKind && aItemType == evt.targetItemType &&
                        aItem.level == evt.targetItemLv && aItem.quality == evt.targetQuality) {
                        selectedList.Add(aItem);
                    }
                }
            
                if (selectedList.Count >= targetNumber) {
                    #region give items
                    // When more items match than the order needs, the one with the highest
                    // evalPrice is dropped once per surplus item, so the cheaper ones are handed
                    // over. Example: 5 matches for a target of 3 drops the 2 priciest.
                    int exceedingCount = selectedList.Count - targetNumber;
                    for (int i = 0; i < exceedingCount; i++) {
                        Item expItem = null;
                        int maxPrice = 0;
                        foreach (Item anItem in selectedList) {
                            int price = anItem.evalPrice();
                            if (price > maxPrice) {
                                expItem = anItem;
                                maxPrice = price;
                            }
                        }

                        if (expItem != null) {
                            selectedList.Remove(expItem);
                        }
                    }

                    foreach (Item anItem in selectedList) {
                        // Items on a rack are taken off it and their rack sprite is refreshed; any
                        // other item is removed from the stash.
                        if (anItem.rack != null) {
                            RackSprite rackSprite = gameScene.findRackSpriteByData(anItem.rack);
				            anItem.rack.removeItem(anItem);
                            anItem.rack = null;

                            if (rackSprite != null) {
                                rackSprite.updateDisplay();
                            }
				        }
				        else {
                            GameData.instance.removeStashItem(anItem);
                        }
                    }

                    bEventFinished = true;
                    #endregion
                }
            }
            else if (evt.type == GameEvent.Type.OrderMaterials) {
                ItemMaterial.Type materialType = evt.targetMaterialType;
                int number = GameData.instance.getMaterialNumber(materialType);

                // A material order needs at least targetNumber of that material and deducts
                // exactly that many.
                if (number >= targetNumber) {
                    GameData.instance.decreaseMaterial(materialType, targetNumber);
                    bEventFinished = true;
                }
            }
        }

        if (bEventFinished) {
            GameData.instance.playerData.increaseMoney(evt.reward);
            GameData.instance.increaseGem(1);
            GameData.instance.clearEvent();

            // One flying coin per 100 gold, with a minimum of one: a reward of 250 gives 2 coins,
            // and 50 gives 1.
            int numberOfGold = evt.reward / 100;
            if (numberOfGold < 1) {
                numberOfGold = 1;
            }
            scene.playFlyingGoldAnimation(numberOfGold);
            scene.playFlyingGemAnimation(1);

            hide(AnimationMode.Unknow);
            gameScene.hideEventButton();

            SoundManager.play("buy");
                            
            // The player info is refreshed one second after the reward is paid.
            Utils.delayProcess(1, () => {
                scene.showPlayerInfo(true);
            });
        }
        else {
            // Reached when there is no event, not enough matching items or materials are owned, or
            // the event is of another type.
            scene.alert("S_ALERT_EVENT_FINISH_FAILED");
            SoundManager.playError();
        }
    }
    
    public void doAbandon() {
        // Clears the event only if the player confirms; cancelling leaves the event and the dialog
        // as they were.
        scene.confirm("S_CONFIRM_GIVEUP_EVENT", delegate {
            GameData.instance.clearEvent();
            this.hide(AnimationMode.Unknow);
            if (GameScene.instance != null) {
                GameScene.instance.hideEventButton();
            }
        });
    }
}
