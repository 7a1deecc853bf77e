/*
 * Shows a skill tree where the player spends points on skills, working on a copy of the saved
 * skill levels and point count that is written back only by doOkay. show loads that copy with
 * initData, redraws every skill block with updateDisplay and shifts the grid inside its parent.
 * Clicking a block once shows its info popup, and clicking the same block again tries to buy one
 * level after checking points, maximum level, parent skill and player level. doErase drops the
 * unsaved clicks by reloading from GameData, while doRest charges gems to clear the saved skills
 * and restore every point. The info popup is placed beside the clicked block and hidden again by a
 * coroutine after a fixed delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

/**
 * Skill Tree Dialog
 */
public class SkillTreeDialog : MyDialog
{
    /// <summary>
    /// Seconds the info popup stays up before hideSkillInfo hides it; each new showInfo restarts
    /// this wait.
    /// </summary>
    public const float AUTO_HIDE_INFO_DIALOG_DURATION = 5;

    /// <summary>
    /// Label showing unspent points; initText places it just right of the title text.
    /// </summary>
    public GameObject lblPoints;
    /// <summary>
    /// Shown only while no points have been clicked this session; it swaps with btnErase in
    /// updateDisplay.
    /// </summary>
    public GameObject btnReset;
    /// <summary>
    /// Shown only while clickedPoints is above zero, to discard the unsaved level-ups.
    /// </summary>
    public GameObject btnErase;

    /// <summary>
    /// Popup whose "Name", "Desc" and "Anchor" children are looked up by name in showInfo.
    /// </summary>
    public MyDialog skillInfoPanel;

    /// <summary>
    /// Handle of the pending auto-hide coroutine, kept so showInfo can restart the timer and
    /// doHideSkillInfo can cancel it.
    /// </summary>
    private IEnumerator autoHideDlgCoroutine;

    /// <summary>
    /// Working skill levels by type; a missing key means level 0. doClose and doOkay set it to
    /// null, so getSkillLevel needs show to rebuild it first.
    /// </summary>
    private Dictionary<PlayerSkill.Type, int> dataDic;
    /// <summary>
    /// Unspent points in the working copy, lowered by one for each level bought.
    /// </summary>
    private int skillPoints;
    /// <summary>
    /// Points spent since the last load; above zero means there are unsaved level-ups.
    /// </summary>
    private int clickedPoints;

    /// <summary>
    /// Block clicked last; a second click on this same block is what buys a level.
    /// </summary>
    private GameObject selectedSkillBlock;

    public SkillTreeDialog() : base()
    {
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        // The popup stays hidden until a block is clicked.
        skillInfoPanel.gameObject.SetActive(false);
    }

    protected override void initText()
    {
        base.initText();

        string text = null;
        text = Utils.getString("S_SKILL_TREE_DLG_TITLE") + ":";
        Utils.changeText(lblTitle, text);

        // Puts the points label 10 units past the rendered title text, e.g. title at x = -200 with
        // width 150 gives x = -40.
        float w = Utils.getActualWidth(lblTitle);
        Vector3 pos = lblPoints.transform.localPosition;
        pos.x = lblTitle.transform.localPosition.x + w + 10;
        lblPoints.transform.localPosition = pos;
    }

    private void initData()
    {
        // Copying into a new dictionary keeps level-ups made here out of the dictionary returned
        // by getSkillData until doOkay saves them.
        dataDic = new Dictionary<PlayerSkill.Type, int>(GameData.instance.getSkillData());
        skillPoints = GameData.instance.getSkillPoints();
        clickedPoints = 0;
        
        selectedSkillBlock = null;
    }

    public override bool show(AnimationMode mode = AnimationMode.Slide, bool bPlaySoundEffect = true)
    {
        bool bSuccess = base.show(mode, bPlaySoundEffect);
        if (bSuccess)
        {
            // Reloading on every show drops any unsaved changes left from an earlier session.
            initData();
            updateDisplay();

            RectTransform prt = displayPanel.GetComponent<RectTransform>();
            Vector2 prtSize = RectTransformExtensions.GetSize(prt);

            var sv = displayPanel.transform.parent;
            RectTransform svrt = sv.GetComponent<RectTransform>();
            Vector2 svSize = RectTransformExtensions.GetSize(svrt);

            // Shifts the panel left by half of how much wider it is than its parent, e.g. 1200
            // wide inside 800 gives x = -200.
            float x = -(prtSize.x - svSize.x) / 2;

            displayPanel.transform.localPosition = new Vector2(x, 0);            
            
            return true;
        }
        return false;
    }

    public override bool hide(AnimationMode mode = AnimationMode.Unknow, bool bPlaySoundEffect = true)
    {
        bool bSuccess = base.hide(mode, bPlaySoundEffect);
        if (bSuccess)
        {
            // Closing the dialog also closes the popup so it does not stay on screen alone.
            skillInfoPanel.hide();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Redraws the points label, swaps Reset and Erase, and for each skill block highlights it if
    /// learned and writes its level into "Lv Panel/Level".
    /// </summary>
    public void updateDisplay()
    {
        string strText = skillPoints.ToString();
        Utils.changeText(lblPoints, strText);

        if (clickedPoints > 0)
        {
            btnErase.SetActive(true);
            btnReset.SetActive(false);
        }
        else
        {
            btnErase.SetActive(false);
            btnReset.SetActive(true);

            // Reset is enabled only when some saved points have been spent, e.g. level 10 with 9
            // unspent gives 0 and a disabled button.
            int consumed = getConsumedPoints();
            if (consumed > 0)
            {
                Utils.enableButton(btnReset);
            }
            else
            {
                Utils.disableButton(btnReset);
            }
        }

        // Children of displayPanel are taken as rows and their children as blocks; objects without
        // a SkillBlock are skipped.
        foreach (Transform row in displayPanel.transform)
        {
            foreach (Transform col in row)
            {
                SkillBlock sb = col.GetComponent<SkillBlock>();
                if (sb != null)
                {                    
                    if (sb.skillType != PlayerSkill.Type.None)
                    {
                        int lv = getSkillLevel(sb.skillType);
                        if (lv > 0)
                        {
                            sb.highlight();
                        }
                        else
                        {
                            sb.restoreColor();
                        }
                        // set panel's level
                        var panel = sb.transform.Find("Lv Panel");
                        var txtLevel = panel.Find("Level");
                        Utils.changeText(txtLevel, lv.ToString());
                    }
                    else
                    {
                        logWarning("unknown skill type!");
                    }
                }
            }
        }
    }

    /// <summary>
    /// First click on a block selects it and shows a preview; a repeat click buys a level if, in
    /// this order, points remain, the level is below MAX_LEVEL, any parent skill has a level, and
    /// the player level meets the requirement. Each failed check plays the error sound and growls
    /// its own message.
    /// </summary>
    public void doSelectBlock()
    {
        GameObject objBlock = Utils.getSelectedGUI();
        var sb = objBlock.GetComponent<SkillBlock>();
        // Only a warning; the method carries on with type None.
        if (sb.skillType == PlayerSkill.Type.None)
        {
            logWarning("unknown skill type!!!");
        }   

        if (selectedSkillBlock != objBlock)
        {
            selectedSkillBlock = objBlock;
            showInfo(sb, true, true);
        }
        else
        {
            if (skillPoints > 0)
            {
                int level = getSkillLevel(sb.skillType);
                if (level < PlayerSkill.MAX_LEVEL)
                {
                    PlayerSkill.Type parentType = PlayerSkill.getParentSkill(sb.skillType);
                    bool bValidParent = false;
                    if (parentType != PlayerSkill.Type.None)
                    {
                        int parentLv = getSkillLevel(parentType);
                        // A child skill unlocks once its parent has at least one level.
                        bValidParent = (parentLv > 0);
                    }
                    else
                    {
                        bValidParent = true;
                    }
                    if (bValidParent == true)
                    {
                        // The requirement is looked up with the current level, so each step of the
                        // same skill can have its own threshold.
                        int reqLevel = PlayerSkill.getRequiredLevel(sb.skillType, level);
                        int playerLevel = GameData.instance.playerData.level;
                        if (playerLevel >= reqLevel)
                        {
                            // The point moves from skillPoints to clickedPoints, so the two still
                            // add up to the loaded count and doErase can undo it by reloading.
                            --skillPoints;
                            ++clickedPoints;
                            // level one skill
                            increaseSkillLevel(sb.skillType);
                            SoundManager.play("beep3");
                            updateDisplay();
                            // Refreshes the popup after the level-up with bPreview false and no
                            // extra sound.
                            showInfo(sb, false, false);
                        }
                        else
                        {
                            SoundManager.playError();
                            string text = Utils.getString("S_GROWL_SKILL_REQ_LEVEL", reqLevel);
                            scene.growl(text);
                        }
                    }
                    else
                    {
                        SoundManager.playError();
                        scene.growl("S_GROWL_SKILL_IS_LOCKED");
                    }
                }
                else
                {
                    SoundManager.playError();
                    scene.growl("S_GROWL_SKILL_LEVEL_REACHES_MAXIMUM");
                }
            }
            else
            {
                SoundManager.playError();
                scene.growl("S_GROWL_SKILL_POINTS_NOT_ENOUGH");
            }
        }
    }

    /// <summary>
    /// Fills the popup with the skill's name and description at its current level, sizes it to the
    /// text and places it by the block. The auto-hide timer restarts even when no skill instance is
    /// found.
    /// </summary>
    public void showInfo(SkillBlock sb, bool bPreview, bool bPlaySoundEffect)
    {
        if (sb == null)
        {
            logWarning("skill block is null!");
            return;
        }

        GameObject objBlock = sb.gameObject;
        int lv = getSkillLevel(sb.skillType);
        PlayerSkill ps = PlayerSkill.getInstance(sb.skillType, lv);

        if (ps != null)
        {
            skillInfoPanel.gameObject.SetActive(true);
            GameObject r0c1 = skillInfoPanel.transform.Find("Name").gameObject;
            GameObject objText = skillInfoPanel.transform.Find("Desc").gameObject;
            Utils.changeText(r0c1, ps.getName());
            Utils.changeText(objText, ps.getDesc(bPreview));

            float textH = Utils.getActualHeight(objText);
            float textT = Utils.getRTTop(objText);
            float textB = Utils.getRTBottom(objText);
            // Height is the rendered text height plus the text's top and bottom insets.
            skillInfoPanel.SetHeight(textH + textT + textB);

            Vector3 pos = objBlock.transform.position;
            Vector2 size = Utils.getBoundarySize(objBlock);

            float x = 0;
            float sy = 0;
            Vector2 anchorPos = new Vector2(60, 11);
            // Horizontal placement follows the block's world x: past 400 the popup moves 160 left
            // and its anchor moves to x = 220, past 100 it moves 30 left, otherwise 20 left. E.g.
            // a block at x = 450 gives a popup at x = 290.
            if (pos.x > 400)
            {
                x = -160;
                anchorPos.x = 220;
            }
            else if (pos.x > 100)
            {
                x = -30;
            }
            else
            {
                x = -20;
            }

            // Blocks low on the screen get the popup above them: e.g. a popup 100 high gives sy =
            // 215 and puts the anchor at y = -111, below the popup.
            if (pos.y < 300)
            {
                Vector2 dlgSize = Utils.getBoundarySize(skillInfoPanel);
                sy = dlgSize.y + 115;
                anchorPos.y = -(dlgSize.y + 11);
            }
            // By default the popup sits 10 units below the block's bottom edge; sy lifts it when
            // flipped.
            skillInfoPanel.transform.position = new Vector2(pos.x + x, pos.y - size.y - 10 + sy);

            GameObject anchor = skillInfoPanel.transform.Find("Anchor").gameObject;
            anchor.transform.localPosition = anchorPos;
            // The anchor is mirrored vertically when it sits below the popup.
            anchor.transform.localScale = (anchorPos.y > 0) ? new Vector2(1, 1) : new Vector2(1, -1);

            skillInfoPanel.completeAnimation();
            skillInfoPanel.show(AnimationMode.Slide, bPlaySoundEffect);
        }
        else
        {
            logWarning("there is no skill existed.");
        }

        // Stopping the previous timer leaves only one pending hide, so each showInfo gets the full
        // delay.
        if (autoHideDlgCoroutine != null)
        {
            StopCoroutine(autoHideDlgCoroutine);
        }
        autoHideDlgCoroutine = hideSkillInfo(AUTO_HIDE_INFO_DIALOG_DURATION);
        StartCoroutine(autoHideDlgCoroutine);
    }

    /// <summary>
    /// Hides the popup at once and forgets the timer so it cannot fire later.
    /// </summary>
    public void doHideSkillInfo()
    {
        skillInfoPanel.hide(AnimationMode.Unknow, true);
        if (autoHideDlgCoroutine != null)
        {
            StopCoroutine(autoHideDlgCoroutine);
            autoHideDlgCoroutine = null;
        }
    }

    public IEnumerator hideSkillInfo(float delay = 0)
    {
        yield return new WaitForSeconds(delay);
        skillInfoPanel.hide(AnimationMode.Unknow, true);
    }

    /// <summary>
    /// Closing without doOkay discards the working copy; nothing is written to GameData.
    /// </summary>
    public override void doClose()
    {
        base.doClose();

        dataDic = null;
        skillPoints = 0;
        clickedPoints = 0;
    }

    /// <summary>
    /// Commits only when isAbleToClickButton allows it; otherwise it growls and plays the error
    /// sound.
    /// </summary>
    public void doOkay()
    {
        if (isAbleToClickButton() == true)
        {
            // The working dictionary itself is handed over, and then this dialog drops its
            // reference.
            GameData.instance.setSkillData(dataDic);
            GameData.instance.setSkillPoints(skillPoints);
            dataDic = null;
            skillPoints = 0;
            clickedPoints = 0;
            hide();
        }
        else
        {
            scene.growl("S_GROWL_DISABLE_UI_TEMPORARILY");            
            SoundManager.play("error");
        }
    }
    
    // Skill Dialog
    // 1 point -> 3 gems

    private int getConsumedPoints()
    {
        // One point per player level above 1, so consumed = (level - 1) - unspent; e.g. level 10
        // with 4 unspent gives 5.
        int totalPoints = GameData.instance.playerData.level - 1;
        return totalPoints - skillPoints;
    }

    /// <summary>
    /// Asks to reset all skills for 3 gems per consumed point, e.g. 5 points cost 15 gems. After
    /// confirming, it clears the saved skills only if decreaseGem returns true, sets the points to
    /// level - 1 and reloads the working copy.
    /// </summary>
    public void doRest()
    {
        // up to user's level
        int total = getConsumedPoints();
        Sprite icon = Utils.getSpriteFromSheet("icon_gem");
        int reqNumber = total * 3;
        string text = reqNumber.ToString();
        scene.confirmCust("S_CONFIRM_RESET_PLAYER_SKILL", delegate
        {
            if (GameData.instance.decreaseGem(reqNumber) == true)
            {
                int level = GameData.instance.playerData.level;
                GameData.instance.clearSkillData();
                GameData.instance.setSkillPoints(level - 1);
                initData();
                updateDisplay();
                scene.showPlayerInfo(true);
                SoundManager.play("reset");    
            }
            else
            {
                SoundManager.playError();
                scene.alert("S_ALERT_GEM_IS_NOT_ENOUGH");
            }
        }, null, icon, text);
    }
    
    /// <summary>
    /// Reloading from GameData throws away every unsaved level-up and sets clickedPoints back to 0.
    /// </summary>
    public void doErase()
    {
        initData();
        updateDisplay();
    }

    /// <summary>
    /// Skills not in the dictionary count as level 0.
    /// </summary>
    public int getSkillLevel(PlayerSkill.Type skillType)
    {
        if (dataDic.ContainsKey(skillType) == true)
        {
            return dataDic[skillType];
        }
        return 0;
    }
    
    /// <summary>
    /// Adds one level, starting a new entry at 1, and refuses type None or a skill already at
    /// MAX_LEVEL. It returns whether the level changed; doSelectBlock has already checked the cap
    /// before calling.
    /// </summary>
    public bool increaseSkillLevel(PlayerSkill.Type skillType)
    {
        bool bSuccess = false;

        log(">>>>> skillType: " + skillType);
        if (skillType != PlayerSkill.Type.None)
        {            
            if (dataDic.ContainsKey(skillType) == true)
            {
                int level = dataDic[skillType];
                if (level < PlayerSkill.MAX_LEVEL)
                {
                    dataDic[skillType] += 1;
                    bSuccess = true;
                }
            }
            else
            {
                dataDic[skillType] = 1;
                bSuccess = true;
            }
        }
        else
        {
            logWarning("unknown skill type!");
        }

        return bSuccess;
    }
}
