/*
 * Shows the details of one map land before an adventure and starts the trip. show fills the title
 * and type icon, the enemy level range and enemy icons (a question mark for creatures not
 * unlocked), and then either a scrolling quest description or a grid of wood, ore and herb icons,
 * with a question mark for any unrevealed material. It then loads the selected team as companions
 * through didPickCompanions, which holds the companion payment, the total cost and a copy of the
 * monster list in fields. doAdventure reads those fields, checks gold and stamina, deducts them
 * and pays each companion, or offers a gem restore or alert instead. It then copies the companions
 * into TempData and, after a one-second sound, sends the map scene to the adventure. Start must
 * run first because it caches the map scene that later calls use.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class LandInfoDialog : MyDialog
{
    const bool TESTING_SHOW_LAND_INDEX = false;

    const int MATERIAL_ICON_SIZE = 64;

    /// <summary>
    /// Cast from the base scene in Start; doPickCompanions, doAdventure and readyToGo all call
    /// through it.
    /// </summary>
    MapScene mapScene;
    Land land;

    public GameObject iconType;

    public GameObject lblEnemyLvField;
    public GameObject lblEnemyLv;
    public GameObject enemiesPanel;

    public GameObject lblResourcesField;
    public GameObject resourcesPanel;

    public GameObject lblQuestField;
    public GameObject cpQuestDesc;
    public GameObject svQuestDesc;

    public GameObject lblCompanions;
    public GameObject companionsPanel;
    public GameObject lblCostField;
    public GameObject lblCost;

    public GameObject lblStaminaField;
    public GameObject lblStamina;

    public GameObject btnAdventure;
    public GameObject btnPick;

    /// <summary>
    /// Set once the player has committed to leaving; doAdventure refuses to run again after that,
    /// so the money and stamina are taken only once.
    /// </summary>
    bool bReadyToGo;

    /// <summary>
    /// Land cost plus companion payment, refreshed by didPickCompanions and read by doAdventure.
    /// </summary>
    int cost;
    int companionPayment;
    List<Monster> goingMonsterList;

    protected override void Start()
    {
        base.Start();
        // The template block is kept hidden; didPickCompanions clones it for each companion icon.
        templateBlock.SetActive(false);
        mapScene = (MapScene)scene;
    }

    protected override void initText()
    {
        base.initText();
        string text = null;
        float width = 0;

        text = Utils.getString("S_ENEMIES") + ":";
        Utils.changeText(lblEnemyLvField, text);
        width = Utils.getActualWidth(lblEnemyLvField);
        // Each value label is moved to the right of its measured localized caption so that
        // captions of any length do not overlap their values.
        lblEnemyLv.transform.localPosition = new Vector2(width + 20, lblEnemyLv.transform.localPosition.y);


        text = Utils.getString("S_RESOURCES") + ":";
        Utils.changeText(lblResourcesField, text);
        Utils.setColor(resourcesPanel, MyColor.transparent);

        Utils.setColor(enemiesPanel, MyColor.transparent);


        text = Utils.getString("S_COMPANIONS");
        Utils.changeText(lblCompanions, text);
        width = Utils.getActualWidth(lblCompanions);
        // The pick button follows the companions caption with a 40-unit gap.
        btnPick.transform.localPosition = new Vector2(width + 40, btnPick.transform.localPosition.y);


        //cost
        text = Utils.getString("S_TOTAL_ADVENTURE_COST") + ":";
        Utils.changeText(lblCostField, text);
        width = Utils.getActualWidth(lblCostField);
        lblCost.transform.localPosition = new Vector2(width + 30, lblCost.transform.localPosition.y);


        text = Utils.getString("S_LETS_GO");
        GameObject textObj = btnAdventure.transform.FindChild("Text").gameObject;
        Utils.changeText(textObj, text);

        // stamina
        text = Utils.getString("S_REQ_STAMINA") + ":";
        Utils.changeText(lblStaminaField, text);
        width = Utils.getActualWidth(lblStaminaField);
        lblStamina.transform.localPosition = new Vector2(width + 30, lblStamina.transform.localPosition.y);
    }

    public bool show(Land l)
    {
        if (l == null)
        {
            Utils.logWarning("!!!!!!! there is no land object!");
            return false;
        }
            

        // base.show runs before land is set, so a failed show leaves the previous land in place.
        if (!base.show(AnimationMode.Slide))
            return false;

        land = l;

        Utils.changeText(lblTitle, land.name);

		// The land name is replaced by a quest title when the land came from a quest.
		if(isFromQuest())
		{
			string text = Utils.getString("S_QUEST") + ": " + l.quest.getName();
            Utils.changeText(lblTitle, text);
		}
    

        string imageName = land.getTypeIconSpriteName();
        Sprite sprite = Utils.getSpriteFromSheet(imageName);
        Utils.changeImage(iconType, sprite);

        float width = Utils.getActualWidth(lblTitle);

        Vector3 titlePos = lblTitle.transform.localPosition;
        Vector3 pos = iconType.transform.localPosition;
        // The type icon sits 20 units right of the end of the title text.
        pos.x = titlePos.x + width + 20;
        iconType.transform.localPosition = pos;

        // init the monster lv text
        string monsterLvText = "Lv " + land.minMonsterLv + " ~ " + land.maxMonsterLv;
        Utils.changeText(lblEnemyLv, monsterLvText);


        // init monster icons
        Utils.removeAllChildren(enemiesPanel);
        int i = 0;
        foreach(Monster.Type type in land.enemyTypes)
        {
            createEnemyIcon(type, i++, 80f);
        }

        // A land with a description is shown as a quest: the resources row and type icon are
        // hidden and the description text is shown in a scroll view instead.
        if (land.desc != null)
        {
            lblResourcesField.SetActive(false);
            resourcesPanel.SetActive(false);
            iconType.SetActive(false);


            string tt = Utils.getString("S_QUEST_DESC") + ":";
            Utils.changeText(lblQuestField, tt);

            lblQuestField.SetActive(true);
            cpQuestDesc.SetActive(true);
            Utils.changeText(cpQuestDesc, land.desc);


            float height = Utils.getActualHeight(cpQuestDesc) + 5;
            RectTransform cpRect = cpQuestDesc.GetComponent<RectTransform>();
            // The text box height is set to its measured text height plus 5, then pinned to the
            // top left, so the scroll view can scroll over its full length.
            cpRect.sizeDelta = new Vector2(cpRect.sizeDelta.x, height);

            cpRect.SetLeftTopPosition(Vector2.zero);

            MyScrollRect mySV = svQuestDesc.GetComponent<MyScrollRect>();
            if (mySV != null)
            {
                mySV.startAutoScrolling();
            }
            
        }
        else
        {
            lblResourcesField.SetActive(true);
            resourcesPanel.SetActive(true);
            iconType.SetActive(true);

            lblQuestField.SetActive(false);
            cpQuestDesc.SetActive(false);

            Utils.removeAllChildren(resourcesPanel);

            List<ItemMaterial.Type> revealedMatList = GameData.instance.getRevealedMaterials(l.index);

            // One running index spans woods, ores and herbs, so the three groups fill one grid in
            // that order without gaps.
            i = 0;

            // wood icons
            foreach (ItemMaterial.Type type in land.woodTypes)
            {
                createMaterialIcon(revealedMatList, type, i++, MATERIAL_ICON_SIZE);
            }

            // ore icons
            foreach (ItemMaterial.Type type in land.oreTypes)
            {
                createMaterialIcon(revealedMatList, type, i++, MATERIAL_ICON_SIZE);
            }

            // herb icons
            foreach (ItemMaterial.Type type in land.herbTypes)
            {
                createMaterialIcon(revealedMatList, type, i++, MATERIAL_ICON_SIZE);
            }
        }

        // monster icons
        int gtIndex = GameData.instance.selectedTeamIndex;

        // Companions start as the currently selected team, priced by the map scene and passed
        // through the same path as a manual pick.
        List<Monster> gtList = GameData.instance.getTeamMonsterList(gtIndex);

        int payment = MapScene.instance.calculateCompanionsCost(gtList);
        didPickCompanions(gtList, payment);

        // final cost calculation
        cost = land.getCost() + companionPayment;
        Utils.changeText(lblCost, cost + "");

        // stamina
        int stamina = getReqStamina();
        Utils.changeText(lblStamina, stamina + "");

        // Overridden below with an empty body, so this call changes no layout here.
        adjustContentHeight();
        return true;
    }

    /// <summary>
    /// Auto-scrolling of the quest description stops only when the base hide succeeds.
    /// </summary>
    public override bool hide(AnimationMode mode = AnimationMode.Unknow, bool bPlaySoundEffect = true)
    {
        if (base.hide(mode, bPlaySoundEffect))
        {
            MyScrollRect mySV = svQuestDesc.GetComponent<MyScrollRect>();
            if (mySV != null)
            {
                mySV.stopAutoScrolling();
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Places one material icon in a top-left anchored grid of 7 per row with the icon size as the
    /// step. With size 64, index 9 is column 2 and row 1, so it sits at (32 + 128, -32 - 64) =
    /// (160, -96). Materials missing from the revealed list, or all of them when the list is null,
    /// show the question-mark sprite.
    /// </summary>
    void createMaterialIcon(List<ItemMaterial.Type> revealedMatList, ItemMaterial.Type type, int index, float size)
    {
        string spriteName = null;

        if (revealedMatList != null && revealedMatList.Contains(type))
        {
            spriteName = ItemMaterial.getSpriteFilenameByType(type);
        }
        else
        {
            spriteName = "icon_question";
        }

        GameObject obj = Utils.createImageGameObject(spriteName);
        if (obj != null)
        {
            float originSize = size;
            int perRow = 7;
            obj.name = type.ToString();

            obj.transform.SetParent(resourcesPanel.transform);
            obj.transform.localScale = new Vector2(1, 1);

            RectTransform rt = obj.GetComponent<RectTransform>();
            rt.anchorMin = new Vector2(0, 1);
            rt.anchorMax = new Vector2(0, 1);

            float posX = size / 2 + (index % perRow) * originSize;
            float posY = -size / 2 - (index / perRow) * originSize;
            rt.localPosition = new Vector2(posX, posY);

            rt.sizeDelta = new Vector2(size, size);
        }
    }

    /// <summary>
    /// Places one enemy icon in a 9-per-row grid stepped by 56 units, which is tighter than the 80
    /// size, so neighbours overlap. With size 80, index 10 lands at column 1 and row 1: (-16 + 40 +
    /// 56, 8 - 40 - 56) = (80, -88). A locked creature gets the question mark, moved 10 units
    /// further down.
    /// </summary>
    void createEnemyIcon(Monster.Type type, int index, float size)
    {
        GameObject obj = null;

        float offsetY = 0;
        List<Monster.Type> unlockedCreatures = GameData.instance.getUnlockedCreatureTypes();
        if (unlockedCreatures.Contains(type))
        {
            obj = Monster.createImageObjByType(type, 1, MyColor.white, size);
        } else
        {
            obj = Utils.createImageGameObject("icon_question");
            offsetY = -10;
        }
        

        if (obj != null)
        {
            float originSpace = 56;
            int perRow = 9;
            obj.name = type.ToString();

            obj.transform.SetParent(enemiesPanel.transform);
            obj.transform.localScale = new Vector2(1, 1);

            RectTransform rt = obj.GetComponent<RectTransform>();
            rt.anchorMin = new Vector2(0, 1);
            rt.anchorMax = new Vector2(0, 1);

            float posX = -16 + size / 2 + (index % perRow) * originSpace;
            float posY = 8 + offsetY - size / 2 - (index / perRow) * originSpace;
            rt.localPosition = new Vector2(posX, posY);


            rt.sizeDelta = new Vector2(size, size);
        } else
        {
            logWarning("cannot find sprite!");
        }
    }

    protected override void adjustContentHeight()
    {
    }


    // pick companion
    public void doPickCompanions()
    {
        // In the tutorial, the next tutorial step waits for the slide animation's duration so it
        // appears once the companions dialog is on screen.
        mapScene.showCompanionsDlg();

        if (mapScene.bTutorialEnabled)
        {
            Utils.delayProcess(ANIM_DURATION_SLIDE, delegate
            {
                mapScene.showTutorial(108);
            }, null);
        }
    }

    /// <summary>
    /// Called from show and as the callback for a new pick. It stores the payment, recomputes and
    /// shows the total cost, and rebuilds the companion icons. land must already be set, because
    /// the cost uses land.getCost().
    /// </summary>
    public void didPickCompanions(List<Monster> list, int payment)
    {
        companionPayment = payment;
        cost = land.getCost() + companionPayment;
        Utils.changeText(lblCost, cost + "");

        Utils.removeAllChildren(companionsPanel.gameObject);

        int i = 0;
        float boundWidth = companionsPanel.GetWidth();
        float boundHeight = companionsPanel.GetHeight();
        float icon_size = 100;

        // Space is split so four 100-unit icons fit with five equal gaps; a 600-wide panel gives
        // (600 - 400) / 5 = 40, putting icon 2 at x = 40 + 2 * 140 = 320.
        float spacingX = (boundWidth - icon_size * 4) / 5;

        foreach (Monster m in list)
        {
            // make a monster icon
            GameObject mon = GameObject.Instantiate(templateBlock);
            mon.name = "Monster";
            mon.transform.SetParent(companionsPanel.transform);
            mon.SetActive(true);

            float posX = spacingX + i * (icon_size + spacingX);

            RectTransform rt = mon.GetComponent<RectTransform>();
            rt.anchorMin = new Vector2(0, 1);
            rt.anchorMax = new Vector2(0, 1);
            rt.pivot = new Vector2(0, 1);
            rt.sizeDelta = new Vector2(icon_size, icon_size);

            rt.localScale = new Vector2(1, 1);
            // Every icon uses y 0 with a top-left pivot, so all companions sit on one row.
            rt.localPosition = new Vector2(posX, 0);
            Utils.log(rt.localPosition.ToString());
            i++;

            // Monster Icon Set
            Transform imagePanel = mon.transform.Find("ImagePanel");
            if (imagePanel != null)
            {
                // The four body parts come from the monsters atlas by lower-cased type filename,
                // with the head also keyed by style, and each part is tinted with the monster's
                // display color.
                string filename = Monster.getFilenameByType(m.type).ToLower();

                //head                   
                string spriteName = filename + "-head_" + m.style;
                Sprite sprite = Utils.getSpriteFromSheet(spriteName, "monsters_atlas");
                GameObject spriteObj = imagePanel.transform.Find("Head").gameObject;
                Utils.changeImage(spriteObj, sprite);
                Utils.setColor(spriteObj, m.displayColor);

                //hands
                spriteName = filename + "-hands";
                sprite = Utils.getSpriteFromSheet(spriteName, "monsters_atlas");
                spriteObj = imagePanel.transform.Find("Hands").gameObject;
                Utils.changeImage(spriteObj, sprite);
                Utils.setColor(spriteObj, m.displayColor);

                //legs
                spriteName = filename + "-legs";
                sprite = Utils.getSpriteFromSheet(spriteName, "monsters_atlas");
                spriteObj = imagePanel.transform.Find("Legs").gameObject;
                Utils.changeImage(spriteObj, sprite);
                Utils.setColor(spriteObj, m.displayColor);

                //body
                spriteName = filename + "-body";
                sprite = Utils.getSpriteFromSheet(spriteName, "monsters_atlas");
                spriteObj = imagePanel.transform.Find("Body").gameObject;
                Utils.changeImage(spriteObj, sprite);
                Utils.setColor(spriteObj, m.displayColor);
            }


            // Monster Level Set
            Transform levelText = mon.transform.Find("Level");
            if (levelText != null)
            {
                Utils.changeText(levelText, "Lv " + m.level);
                levelText.gameObject.SetActive(true);
            }
            else
            {
                Utils.logWarning("cannot find level text object");
            }

            // Monster favorite icon
            Transform favoriteIcon = mon.transform.Find("Favorite Icon");
            if(favoriteIcon != null)
            {
                favoriteIcon.gameObject.SetActive(m.bFavorite);
            }
            else
            {
                Utils.logWarning("cannot find favorite icon object");
            }
        }


        // A copy is kept so later edits to the caller's list do not change who goes on the
        // adventure.
        goingMonsterList = new List<Monster>(list);
    }

    public bool isFromQuest()
    {
        // Holds only when the land is marked as from a quest and also carries a quest object.
        return land != null && land.bFromQuest && land.quest != null;
    }

    /// <summary>
    /// Stamina needed is 5 by default, 7 for a Loot quest and 10 for an Attack_Village quest.
    /// </summary>
    int getReqStamina()
    {
        int stamina = 5;

        if (isFromQuest())
        {
            if (land.quest.type == Quest.Type.Loot)
            {
                stamina = 7;
            } else if (land.quest.type == Quest.Type.Attack_Village)
            {
                stamina = 10;
            }
        }

        return stamina;
    }

    // adventure
    public void doAdventure()
    {
        // Blocked both while buttons are locked and after a departure has begun.
        if (isAbleToClickButton() && !bReadyToGo)
        {
            bool canGo = false;
            // A zero or negative cost skips the gold and stamina checks and deductions entirely.
            if (cost > 0)
            {
                // check the stamina
                
                int reqStamina = getReqStamina();
                int gold = GameData.instance.playerData.money;
                int stamina = GameData.instance.stamina;

                if (gold >= cost)
                {
                    if (stamina >= reqStamina)
                    {
                        // Gold and stamina are deducted only when both checks pass, then the
                        // stamina display is refreshed.
                        GameData.instance.playerData.decreaseMoney(cost);
                        SoundManager.play("money_dropped");


                        // check the stamina
                        GameData.instance.decreaseStamina(reqStamina);

                        if (mapScene != null)
                        {
                            mapScene.updateStamina(true);
                        }
                            

                        if(goingMonsterList != null)
                        {
                            int emcIndex = 0;
                            foreach (Monster m in goingMonsterList)
                            {
                                // Each departing companion is credited with its own adventure
                                // cost.
                                m.increaseMoney(m.getAdventureCost());
                                emcIndex++;
                            }
                        }
                        canGo = true;

                    } else
                    {
                        // confirm the using gem to restore the stamina
                        Sprite sprite = Utils.getSpriteFromSheet("icon_gem");
                        // Short on stamina: the player is offered 10 gems for 100 stamina. canGo
                        // stays false, so after restoring, the player has to press the button
                        // again.
                        int reqNumber = 10;
                        scene.confirmCust("S_CONFIRM_RESTORE_STAMINA", delegate {
                            if (GameData.instance.decreaseGem(reqNumber))
                            {
                                GameData.instance.increaseStamina(100);

                                if (mapScene != null)
                                {
                                    mapScene.showPlayerInfo(true);

                                    mapScene.updateStamina(true);
                                }
                                SoundManager.play("buy");
                            }
                            else
                            {
                                scene.alert("S_ALERT_GEM_IS_NOT_ENOUGH");
                                SoundManager.playError();
                            }
                        }, null, sprite, reqNumber+"", 50);

                        SoundManager.playError();
                    }
                }
                else
                {
                    mapScene.alert("S_ALERT_MONEY_IS_NOT_ENOUGH");
                    SoundManager.playError();
                }
            }
            else
            {
                canGo = true;
            }

            // In the tutorial the trip proceeds even when the gold or stamina checks above did not
            // pass.
            if(scene.bTutorialEnabled)
            {
                canGo = true;
            }


            if (canGo)
            {
                bReadyToGo = true;
                mapScene.showPlayerInfo(true);
                // Per-adventure experience and kill counts are reset, and the companions are
                // copied into TempData for the adventure to read.
                TempData.instance.clearEarnedExpDic();
				TempData.instance.clearKillCountDic();

                // init companions
                TempData.instance.companions = null;
                if (goingMonsterList != null)
                {
                    TempData.instance.companions = new List<Monster>(goingMonsterList);
                }

                StartCoroutine(readyToGo());
            }
        }
        else
        {
            scene.showDisableUIMsg();
        }
    }

    /// <summary>
    /// The sound plays first and the scene changes one second later; bReadyToGo is already set, so
    /// repeat clicks are refused during the wait.
    /// </summary>
    IEnumerator readyToGo()
    {
        SoundManager.play("lets_go");
        yield return new WaitForSeconds(1);

        mapScene.goToAdventure(land);
    }



}
