/*
 * Lists the tavern's current monsters as blocks that can be invited as customers for gems, with a
 * paid refresh and a countdown based on time since the last tavern refresh. show rebuilds the
 * blocks from GameData, creating each one in its own delayed coroutine; when
 * checkLastRefreshTavernTime returns true the blocks appear with sounds and a longer stagger.
 * Update redraws the countdown about once per second. Clicking a block stores its child position
 * in selectedIdx, dims it and asks for confirmation. The confirm callback charges 5, 30 or 200
 * gems by monster tier, adds the monster as a customer, removes it from the tavern list and
 * rebuilds. Selection is matched by child position, so the block order has to follow the order of
 * getTavernMonsters.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TavernDialog : MyDialog
{
    public GameObject lblRefreshTimeField;
    public GameObject lblRefreshTimeValue;
    public GameObject btnRefresh;

    private List<GameObject> blocks = new List<GameObject>();
    
    /// <summary>
    /// Color a stronger monster's block fades to over one second.
    /// </summary>
    private Color strongerBlockColor = new Color32(0xff, 0x50, 0x50, 0xff);
    /// <summary>
    /// Flash color of a super monster's blinking block.
    /// </summary>
    private Color superBlockColor = new Color32(0xff, 0x4d, 0xb8, 0xff);

    /// <summary>
    /// The template's own color, read in Awake before any block is tinted; used as the off phase of
    /// the blink.
    /// </summary>
    private Color blockColor;

    /// <summary>
    /// Monster count of the latest rebuild; the coroutine for index total - 1 clears
    /// bUpdatingBlocks.
    /// </summary>
    private int total;

    /// <summary>
    /// True while staggered block creation is still under way.
    /// </summary>
    private bool bUpdatingBlocks;

    /// <summary>
    /// Handle of the blink coroutine, stopped on each rebuild.
    /// </summary>
    private IEnumerator blinkRoutine;

    /// <summary>
    /// Handles of the creation coroutines, kept so a rebuild can cancel blocks not yet created.
    /// </summary>
    private List<Coroutine> createRoutines = new List<Coroutine>();

    /// <summary>
    /// Frame time added up until it passes one second.
    /// </summary>
    private float elapsedTime;

    /// <summary>
    /// Index of the block waiting on the invite prompt, -1 when none; shared by the click handler
    /// and the confirm and cancel callbacks.
    /// </summary>
    private int selectedIdx = -1;

    public TavernDialog()
    {
    }

    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();

        // The template stays hidden so only its clones show.
        templateBlock.SetActive(false);
        blockColor = templateBlock.GetComponent<Image>().color;
    }

    protected override void Start()
    {
        base.Start();

        string text = Utils.getString("S_TAVERN_DLG_TITLE");
        Utils.changeText(lblTitle, text);

        text = Utils.getString("S_REFRESH");
        var textRefresh = btnRefresh.transform.Find("Text");
        Utils.changeText(textRefresh, text); 
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();

        // Once the total passes 1 second it resets to 0 and the remainder is dropped, e.g. 1.02 s
        // of frames runs tick once.
        elapsedTime += Time.deltaTime;
        if (elapsedTime > 1.0f)
        {
            elapsedTime = 0;
            tick();
        }
    }

    private void tick()
    {
        updateRefreshTime();
    }

    public override bool show(AnimationMode mode = AnimationMode.Slide, bool bPlaySoundEffect = true)
    {
        bool bSuccess = base.show(mode, bPlaySoundEffect);
        if (bSuccess == true)
        {
            // True means blocks appear 0.5 s apart with sounds; otherwise they appear 0.1 s apart
            // in silence.
            if (GameData.instance.checkLastRefreshTavernTime() == true)
            {
                updateMonsterBlocks(true, 0.5f);
            }
            else
            {
                // update blocks
                updateMonsterBlocks(false, 0.1f);
            }
            
            updateRefreshTime();
            return true;
        }
        return false;
    }

    private void updateRefreshTime()
    {
        int elapsed = GameData.instance.getElapsedSecondsFromLastRefreshTavernTime();
        // Counts down from 4 hours (14400 s), e.g. 3600 s elapsed shows 10800 s; the value is not
        // clamped at zero.
        int remaining = 60 * 60 * 4 - elapsed;
        
        string text = Utils.getTimeStringShort(remaining);
        Utils.changeText(lblRefreshTimeValue, text);
    }

    // Update monster blocks
    public void updateMonsterBlocks(bool bProcessEffect = false, float interval = 0)
    {
        foreach (Coroutine routine in createRoutines)
        {
            if (routine != null)
            {
                StopCoroutine(routine);
            }
        }
        createRoutines.Clear();
        // Cleared first so a cancelled rebuild never leaves it set; it is set again below if
        // blocks are staggered.
        bUpdatingBlocks = false;

        Utils.removeAllChildren(displayPanel);

        if (blinkRoutine != null)
        {
            StopCoroutine(blinkRoutine);
            blinkRoutine = null;
        }        

        List<Monster> monsters = GameData.instance.getTavernMonsters();

        total = monsters.Count;
        int i = 0;
        foreach (Monster monster in monsters)
        {
            float delay = i * interval;
            createMonsterBlock(monster, delay, i, bProcessEffect);
            ++i;
        }

        // With interval 0 the flag stays false.
        if (interval > 0 && total > 0)
        {
            bUpdatingBlocks = true;
        }
    }

    public void createMonsterBlock(Monster m, float delay, int index, bool bProcessEffect = false)
    {
        // The handle is stored so the next updateMonsterBlocks can stop this coroutine before it
        // runs.
        createRoutines.Add(StartCoroutine(_createMonsterBlock(m, delay, index, bProcessEffect)));
    }

    /// <summary>
    /// After the delay, clones the template into row index and fills in the picture, tier marks,
    /// level, skill text and growth stars, then grows the panel to fit.
    /// </summary>
    private IEnumerator _createMonsterBlock(Monster m, float delay, int index, bool bProcessEffect = false)
    {
        yield return new WaitForSeconds(delay);

        float panelH = Utils.getBoundarySize(displayPanel).y;
        Vector2 blockSize = Utils.getBoundarySize(templateBlock);
        float padding = 10.0f;
        
        Vector2 pos = Vector2.zero;

        GameObject block = Instantiate(templateBlock) as GameObject;
        block.transform.SetParent(displayPanel.transform);

        float x = 0;
        // Rows stack downward, e.g. block height 150 and padding 10 put index 2 at y = -320.
        float y = index * -(blockSize.y + padding);

        block.transform.SetParent(displayPanel.transform);
        block.transform.localScale = new Vector2(1, 1);
        block.transform.localPosition = new Vector2(x, y);
        RectTransform rt = block.GetComponent<RectTransform>();
        // Zeroing the left and right offsets keeps the block flush with the panel edges on the x
        // axis.
        rt.offsetMin = new Vector2(0, rt.offsetMin.y);
        rt.offsetMax = new Vector2(0, rt.offsetMax.y);

        block.SetActive(true);

        GameObject picPanel = block.transform.Find("Picture Panel").gameObject;
        float picSize = Utils.getBoundarySize(picPanel).x;

        GameObject imgObj = m.createImageObj(picSize);
        imgObj.transform.SetParent(picPanel.transform);
        // Centers the image inside the picture panel, measured from its top-left corner.
        imgObj.transform.localPosition = new Vector2(picSize / 2, -picSize / 2);
        
        GameObject iconStronger = picPanel.transform.Find("Stronger Icon").gameObject;
        // Stronger monsters show the icon in their tier color; a super one also blinks, and others
        // fade to the stronger color.
        if (m.isStronger() == true)
        {
            if (bProcessEffect == true)
            {
                // The tier sound plays only when effects are on, as after a refresh.
                string soundName = m.isSuper() ? "super_monster" : "stronger_monster";
                SoundManager.play(soundName);
            }

            iconStronger.SetActive(true);

            Color iconColor = m.isSuper() ? Monster.getSuperColor() : Monster.getStrongerColor();
            Utils.setColor(iconStronger, iconColor);
            if (m.isSuper() == true)
            {
                blinkRoutine = processBlinkBlock(block);
                StartCoroutine(blinkRoutine);
            }
            else
            {
                var imgobj = block.GetComponent<Image>();
                imgobj.DOColor(this.strongerBlockColor, 1.0f);
            }
        }
        else
        {
            iconStronger.SetActive(false);
        }

        GameObject lblLevel = block.transform.Find("Level").gameObject;
        string text = Utils.getString("S_LEVEL") + " " + m.level.ToString();
        Utils.changeText(lblLevel, text);

        Transform skPanel = block.transform.Find("Skill Panel");
        GameObject lblSkillName = skPanel.Find("Skill Name").gameObject;
        text = (m.skill != null) ? m.skill.getName() : Utils.getString("S_NONE");
        Utils.changeText(lblSkillName, text);

        GameObject svDesc = skPanel.Find("Skill Desc Scroll View").gameObject;
        GameObject content = svDesc.transform.Find("Viewport").Find("Content").gameObject;
        text = (m.skill != null) ? m.skill.getDesc() : string.Empty;
        Utils.changeText(content, text);

        // Sizing the content to its text and pinning it top-left lets the scroll view scroll long
        // descriptions; auto-scroll starts if a MyScrollRect is present.
        float descH = Utils.getActualHeight(content);
        var cprt = content.GetComponent<RectTransform>();
        Vector2 cpos = Vector2.zero;
        cprt.sizeDelta = new Vector2(cprt.sizeDelta.x, descH);
        cprt.SetLeftTopPosition(cpos);

        MyScrollRect msr = svDesc.GetComponent<MyScrollRect>();
        if (msr != null)
        {
            msr.startAutoScrolling(1.0f, 2.0f);
        }

        GameObject growlPanel = block.transform.Find("GrowlPanel").gameObject;
        // Labels come first so each stars panel is placed just after its label's width.
        initAttrFieldAndValue(growlPanel, "Con Field", "S_CON", "Con Stars Panel");
        initAttrFieldAndValue(growlPanel, "Str Field", "S_STR", "Str Stars Panel");
        initAttrFieldAndValue(growlPanel, "Dex Field", "S_DEX", "Dex Stars Panel");
        initAttrFieldAndValue(growlPanel, "Int Field", "S_INT", "Int Stars Panel");

        initAttrStars(growlPanel, "Con Stars Panel", m.growCon);
        initAttrStars(growlPanel, "Str Stars Panel", m.growStr);
        initAttrStars(growlPanel, "Dex Stars Panel", m.growDex);
        initAttrStars(growlPanel, "Int Stars Panel", m.growInte);

        if (bProcessEffect == true)
        {
            SoundManager.play("generate_tavern_monster");
        }

        // The last block ends the staggered update; earlier blocks leave the flag alone.
        if (index == total - 1)
        {
            bUpdatingBlocks = false;
        }

        // update panel's height
        float totalHeight = - block.transform.localPosition.y + blockSize.y;
        var dprt = displayPanel.GetComponent<RectTransform>();
        dprt.sizeDelta = new Vector2(dprt.sizeDelta.x, totalHeight);
        // Scrolls back to the top after each block is added.
        displayPanel.transform.localPosition = new Vector2(0, 0);
    }
    
    /// <summary>
    /// Switches between the flash color and the template color every 0.1 s until the coroutine is
    /// stopped.
    /// </summary>
    public IEnumerator processBlinkBlock(GameObject block)
    {
        while (true)
        {
            Utils.setColor(block, this.superBlockColor);
            yield return new WaitForSeconds(0.1f);
            Utils.setColor(block, blockColor);
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Writes the localized label followed by a colon and moves the value panel 5 units past the
    /// label's text width and 3 units up.
    /// </summary>
    private void initAttrFieldAndValue(GameObject container, string fieldObjName, string fieldTextName, string valueObjName)
    {
        float offsetX = 5f;
        float offsetY = 3f;

        GameObject fieldObj = container.transform.Find(fieldObjName).gameObject;
        string text = Utils.getString(fieldTextName) + ":";
        Utils.changeText(fieldObj, text);

        // For Asian languages the label's scale is set back to 1.
        if (GameData.isAsiaLanguage == true)
        {
            fieldObj.transform.localScale = new Vector2(1, 1);
        }

        float w = Utils.getActualWidth(fieldObj);

        Vector3 pos = fieldObj.transform.localPosition;
        pos.x += w + offsetX;
        pos.y += offsetY;

        GameObject valueObj = container.transform.Find(valueObjName).gameObject;
        valueObj.transform.localPosition = pos;
    }

    /// <summary>
    /// Draws one full star per whole unit, plus a half star at the end for any fraction, each 21
    /// units apart. E.g. 2.5 or 2.2 give full, full, half, while 3.0 gives three full stars.
    /// </summary>
    private void initAttrStars(GameObject container, string panelObjName, float number)
    {
        float size = 20f;
        
        var panel = container.transform.Find(panelObjName);
        Utils.removeAllChildren(panel);

        // This local total shadows the field of the same name.
        int total = (int)number;
        bool bHalf = false;
        float remain = number - total;
        if (remain > 0)
        {
            total += 1;
            bHalf = true;
        }

        for (int i = 0; i < total; ++i)
        {
            string iconID = "icon_star";
            if (i == total - 1 && bHalf == true)
            {
                iconID = "icon_star_half";
            }
            var icon = Utils.createImageGameObject(iconID);
            icon.name = "star icon";
            icon.transform.SetParent(panel.transform);
            icon.transform.localScale = new Vector2(1, 1);
            var rt = icon.GetComponent<RectTransform>();
            rt.pivot = new Vector2(0, 1);
            rt.sizeDelta = new Vector2(size, size);
            rt.anchorMin = new Vector2(0, 1);
            rt.anchorMax = new Vector2(0, 1);
            rt.localPosition = new Vector2(i * (size + 1), 0);
        }
    }

    /// <summary>
    /// Position of the block among displayPanel's children, or -1 if it is not one of them.
    /// </summary>
    private int findBlockIndex(GameObject block)
    {
        int i = 0;
        foreach (Transform trans in displayPanel.transform)
        {
            if (block == trans.gameObject)
            {
                return i;
            }
            ++i;
        }
        return -1;
    }

    /// <summary>
    /// Child at the given position, or null when index is out of range.
    /// </summary>
    private GameObject getBlockByIndex(int index)
    {
        int i = 0;
        foreach (Transform trans in displayPanel.transform)
        {
            if (i == index)
            {
                return trans.gameObject;
            }
            ++i;
        }
        return null;
    }

    /// <summary>
    /// A refresh costs a flat 1 gem; the prompt hands confirmation to confirmedRefreshOk.
    /// </summary>
    public void doRefresh()
    {
        int gem = 1;
        string text = Utils.getString("S_CONFIRM_REFRESH_TAVERN_MONSTERS", gem);
        Sprite icon = Utils.getSpriteFromSheet("icon_gem");
        string num = gem.ToString();
        
        scene.confirmCust(text, this.confirmedRefreshOk, null, icon, num);
    }

    /// <summary>
    /// Checks the gem balance again before charging, then regenerates the monsters and rebuilds
    /// with effects. A shortfall shows the alert after 0.1 s.
    /// </summary>
    public void confirmedRefreshOk()
    {
        List<Monster> monsters = GameData.instance.getTavernMonsters();
        int gem = GameData.instance.getGem();
        int reqGems = 1;
        
        if (gem >= reqGems)
        {
            GameData.instance.decreaseGem(reqGems);
            scene.showPlayerInfo(true);

            // update monsters
            GameData.instance.generateTavernMonsters();

            // update blocks
            updateMonsterBlocks(true, 0.5f);

            updateRefreshTime();
        }
        else
        {
            Utils.delayProcess(0.1f, delegate
            {
                string gemMsg = Utils.getString("S_ALERT_GEM_IS_NOT_ENOUGH", reqGems);
                scene.alert(gemMsg);
                SoundManager.playError();
            });
        }
    }

    /// <summary>
    /// Undoes the previous selection, then takes the clicked control's parent as the block and its
    /// position as selectedIdx. The price shown here uses the same tiers as confirmedInviteOk, so
    /// the two must stay in step.
    /// </summary>
    public void doClickMonsterBlock()
    {
        restoreSelectedBlockColor();
        selectedIdx = -1;

        GameObject selectedGUI = EventSystem.current.currentSelectedGameObject;
        if (selectedGUI != null)
        {
            var blockObj = selectedGUI.transform.parent.gameObject;
            selectedIdx = findBlockIndex(blockObj);

            highlightSelectedBlockColor();
            
            List<Monster> monsters = GameData.instance.getTavernMonsters();
            if (selectedIdx >= 0 && selectedIdx < monsters.Count)
            {
                var monster = monsters[selectedIdx];
                // Super is checked before stronger: 200 gems, then 30, otherwise 5.
                int gem = 5;
                if (monster.isSuper())
                {
                    gem = 200;
                }
                else if (monster.isStronger())
                {
                    gem = 30;
                }
                string text = Utils.getString("S_CONFIRM_INVITE_MONSTER", gem);
                Sprite gemIcon = Utils.getSpriteFromSheet("icon_gem");
                string gemText = gem.ToString();
                scene.confirmCust(text, confirmedInviteOk, cancelInvite, gemIcon, gemText);
            }
        }
        else
        {
            Utils.logWarning("there is no selected game object");
        }
    }

    /// <summary>
    /// Re-reads the list and rechecks the index and gems before charging. Gems are taken only if
    /// addCustomer returns true; after that the dialog hides, tutorial step 55 shows when tutorials
    /// are on, and the monster is removed and the blocks rebuilt.
    /// </summary>
    private void confirmedInviteOk()
    {
        List<Monster> monsters = GameData.instance.getTavernMonsters();
        if (selectedIdx >= 0 && selectedIdx < monsters.Count)
        {
            var monster = monsters[selectedIdx];
            int gem = GameData.instance.getGem();
            int reqGems = 5;
            
            if (monster.isSuper())
            {
                reqGems = 200;
            }
            else if (monster.isStronger())
            {
                reqGems = 30;
            }
            if (gem >= reqGems)
            {
                // Set before addCustomer, so it is also set when adding fails.
                monster.bNew = true;

                if (GameData.instance.addCustomer(monster) == true)
                {
                    SoundManager.play("welcome");
                    GameData.instance.decreaseGem(reqGems);
                    scene.showPlayerInfo(true);

                    if (MarketScene.Instance != null)
                    {
                        MarketScene.Instance.showInvitedMonster(monster);
                    }
                    
                    hide();

                    if (scene != null && scene.bTutorialEnabled == true)
                    {
                        scene.showTutorial(55);
                    }
                    
                    // Removal uses selectedIdx, which is reset to -1 only after this branch.
                    GameData.instance.removeTavernMonsterAt(selectedIdx);
                    updateMonsterBlocks(false, 0.1f);

                    GameData.instance.increaseTotalInvitedTavernMonsters();
                }
                else
                {
                    logWarning("can't add customer...");
                    SoundManager.playError();
                    scene.alert("S_ALERT_CUSTOMERS_REACH_THE_MAXIMUM");
                }
                selectedIdx = -1;
            }
            else
            {
                // A shortfall shows the alert after 0.1 s and also clears the selection.
                Utils.delayProcess(0.1f, delegate
                {
                    string gemMsg = Utils.getString("S_ALERT_GEM_IS_NOT_ENOUGH", reqGems);
                    scene.alert(gemMsg);
                    SoundManager.playError();
                    restoreSelectedBlockColor();
                    selectedIdx = -1;
                });
            }
        }
        else
        {
            logWarning("index exceeds monsters list... " + selectedIdx);
        }
    }

    /// <summary>
    /// Cancelling the prompt restores the dimmed block and clears the selection.
    /// </summary>
    private void cancelInvite()
    {
        restoreSelectedBlockColor();
        selectedIdx = -1;
    }

    /// <summary>
    /// Sets the selected block back to full opacity; does nothing when there is no selection.
    /// </summary>
    private void restoreSelectedBlockColor()
    {
        if (selectedIdx >= 0)
        {
            GameObject block = getBlockByIndex(selectedIdx);
            Utils.setOpacity(block, 1.0f);
        }
    }

    /// <summary>
    /// Dims the selected block to 0.8 opacity while its invite prompt is open.
    /// </summary>
    private void highlightSelectedBlockColor()
    {
        if (selectedIdx >= 0)
        {
            GameObject block = getBlockByIndex(selectedIdx);
            Utils.setOpacity(block, 0.8f);
        }
    }
}
