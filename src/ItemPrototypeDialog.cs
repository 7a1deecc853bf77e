/*
 * Fills an item-info dialog with prototype build data for one item, then handles the build, the
 * familiarity tooltip and the build-count slider. show first lets the base dialog run and only
 * then lays out the familiarity row (three icons plus a graded label) and a wrapped grid of
 * material blocks cloned from a hidden template. The slider and TempData.instance.lastBuildNumber
 * are kept in step: show reads the stored count into the slider, and onChangeBuildNumber writes it
 * back. doBuild copies that count into remainBuildNumber before handing the item to the game
 * scene. The familiarity tooltip is a toggle whose automatic hide runs as a stored coroutine, so a
 * manual hide can cancel it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ItemPrototypeDialog : ItemInfoDialog
{
    public GameObject btnBuild;

    public GameObject prototypePanel;

    public GameObject lblFamiliarity;

    public GameObject materialBlockTemplate;

    public Slider numberSlider;

    public GameObject lblBuildNumber;

    public MyDialog familiarityDescPanel;

    /// <summary>
    /// Holds the pending auto-hide coroutine so that a second click on the familiarity button can
    /// stop it before hiding the panel by hand.
    /// </summary>
    IEnumerator autoHideDlgCoroutine;

    /// <summary>
    /// Returns false without building any of the prototype layout when the base show fails;
    /// otherwise it rebuilds every part on each call and returns true.
    /// </summary>
    public bool show(MyScene aScene, Item it)
    {
        familiarityDescPanel.gameObject.SetActive(false);
        // The template stays inactive; only its clones are shown, each switched on after it is
        // parented.
        materialBlockTemplate.SetActive(false);

        if (base.show(aScene, it))
        {
            Vector2 pos = Vector2.zero;
            Vector2 size = Vector2.zero;
            RectTransform rect;
            // init number slider
            float proposedNumber = ((float)TempData.instance.lastBuildNumber - 1)/ 9;
            // The stored build count of 1 to 10 is mapped onto the slider's 0 to 1 range, the
            // inverse of onChangeBuildNumber; a count of 4 gives (4 - 1) / 9 = 0.333.
            numberSlider.value = proposedNumber;

            // init familiarity
            GameObject target = prototypePanel.transform.Find("Familiarity Field").gameObject;

            Utils.changeText(target, Utils.getString("S_PROTOTYPE_FAMILIAR") + ":");

            float mainTitleActualWidth = Utils.getActualWidth(target);

            GameObject familiaritySlot = prototypePanel.transform.Find("Familiarity Panel").gameObject;
            Utils.setOpacity(familiaritySlot, 0f);

            pos = familiaritySlot.transform.localPosition;
            // The icon row starts 20 units to the right of the measured label text, so it follows
            // the localized label's length.
            pos.x = mainTitleActualWidth + 20;
            familiaritySlot.transform.localPosition = pos;

            int type = Item.getType(item);
            int familiarity = GameData.instance.getPrototypeFamiliar(item.kind, type, item.level);
            // Three icons are fixed, and the first 'familiarity' of them keep their material while
            // the rest are filled; a familiarity of 2 lights Icons 1 and 2 and fills Icon 3.
            for (int i = 0; i < 3; i++)
            {
                Transform child = familiaritySlot.transform.Find("Icon " + (i + 1));
                bool isLighted = i < familiarity;
                if (isLighted)
                {
                    Utils.resetMaterial(child.gameObject);
                }
                else
                {
                    Utils.fillColor(child.gameObject);
                }
            }

            pos = lblFamiliarity.transform.localPosition;

            // The label sits after the label text, a 20 gap, the icon row's width and another 10
            // gap.
            pos.x = mainTitleActualWidth + 20 + Utils.getBoundarySize(familiaritySlot).x + 10;

            lblFamiliarity.transform.localPosition = pos;

            string familiarityText = getFamiliarityText(familiarity);
            GameObject textObj = lblFamiliarity.transform.Find("Text").gameObject;
            Utils.changeText(textObj, "(" + familiarityText + ")");

            Color familiarityColor = getFamiliarityColor(familiarity);
            Utils.setColor(textObj, familiarityColor);

            // init materials
            target = prototypePanel.transform.Find("Materials Field").gameObject;

            Utils.changeText(target, Utils.getString("S_MATERIALS") + ":");

            mainTitleActualWidth = Utils.getActualWidth(target);
            GameObject materialsPanel = prototypePanel.transform.Find("Materials Panel").gameObject;

            Utils.removeAllChildren(materialsPanel);

            Utils.setOpacity(materialsPanel, 0f);

            pos = materialsPanel.transform.localPosition;
            pos.x = mainTitleActualWidth + 20;
            materialsPanel.transform.localPosition = pos;

            size = Utils.getBoundarySize(materialsPanel);
            // The panel is stretched to the prototype panel's right edge minus 5; this width is
            // the bound the material blocks wrap against.
            size.x = Utils.getBoundarySize(prototypePanel).x - pos.x - 5;

            rect = materialsPanel.GetComponent<RectTransform>();
            rect.SetSize(size);

            float boundWidth = size.x;

            Dictionary<ItemMaterial.Type, int> materials = item.getMaterials();
            if (materials != null)
            {
                int i = 0;
                int lineNumber = 0;
                foreach (ItemMaterial.Type matType in materials.Keys)
                {
                    GameObject matBlock = GameObject.Instantiate(materialBlockTemplate);
                    matBlock.transform.SetParent(materialsPanel.transform);
                    matBlock.name = "Material Block";
                    Utils.setOpacity(matBlock, 0f);

                    rect = matBlock.GetComponent<RectTransform>();
                    rect.localScale = new Vector2(1, 1);
                    matBlock.SetActive(true);

                    float actualWidth = Utils.getBoundarySize(matBlock).x;
                    float offsetX = 7;
                    // Blocks go left to right with a 7-unit gap. Once one would cross the bound,
                    // the index of that first overflowing block becomes the per-line count and
                    // later blocks are placed by modulo and integer division, 45 units per line.
                    // With 60-wide blocks and a 200 bound, block 3 at x 201 overflows, so 3 fit
                    // per line: block 3 goes to (0, -45) and block 4 to (67, -45).
                    float posX = i * (rect.sizeDelta.x + offsetX);
                    float posY = 0f;

                    if (posX + actualWidth > boundWidth)
                    {
                        if(lineNumber == 0)
                        {
                            lineNumber = i;
                        }
                        posX = (i % lineNumber) * (rect.sizeDelta.x + offsetX);
                        posY -= (i / lineNumber) * 45;
                    }

                    rect.localPosition = new Vector2(posX, posY);

                    //children icon setting
                    string spriteName = ItemMaterial.getSpriteFilenameByType(matType);
                    Sprite sprite = Utils.getSpriteFromSheet(spriteName, "main_atlas");
                    GameObject matIcon = matBlock.transform.Find("Icon").gameObject;
                    Utils.changeImage(matIcon, sprite);

                    // number setting
                    GameObject numberObj = matBlock.transform.Find("Number").gameObject;
                    int number = materials[matType];
                    Utils.changeText(numberObj, number + "");

                    i++;
                }
            }
            else
            {
                Utils.logWarning("cannot get the materials data!");
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// A familiarity outside 0 to 3 matches no case and returns null, which show then wraps in
    /// parentheses.
    /// </summary>
    string getFamiliarityText(int familiarity)
    {
        string target = null;
        switch (familiarity)
        {
            case 0:
                target = Utils.getString("S_PROTOTYPE_FAMILIAR_NONE");
                break;
            case 1:
                target = Utils.getString("S_PROTOTYPE_FAMILIAR_ROOKIE");
                break;
            case 2:
                target = Utils.getString("S_PROTOTYPE_FAMILIAR_ADVANCED");
                break;
            case 3:
                target = Utils.getString("S_PROTOTYPE_FAMILIAR_EXPERT");
                break;
            default:
                break;
        }
        return target;
    }

    /// <summary>
    /// Shares the 0 to 3 grading of getFamiliarityText; any other value keeps the transparent
    /// default.
    /// </summary>
    Color getFamiliarityColor(int familiarity)
    {
        Color target = MyColor.transparent;
        switch (familiarity)
        {
            case 0:
                target = MyColor.gray;
                break;
            case 1:
                target = MyColor.yellow;
                break;
            case 2:
                target = MyColor.green;
                break;
            case 3:
                target = new Color32(36, 219, 255, 255);
                break;
            default:
                break;
        }
        return target;
    }

    public void doBuild()
    {
        GameScene gameScene = GameScene.instance;
        if (gameScene == null)
        {
            Utils.logWarning("cannot find gameScene variable!!!!!!!!!!!");
            return;
        }
        if (gameScene.bTutorialEnabled)
        {
            gameScene.clearIndicators();          
        }

        // The count chosen on the slider becomes the remaining number to build, read before the
        // scene starts making the item.
        TempData.instance.remainBuildNumber = TempData.instance.lastBuildNumber;

        gameScene.readyToMakeItem(item);
    }

    public void doViewFamiliarity()
    {
        // Toggles the tooltip: a visible panel is hidden at once after cancelling any pending
        // auto-hide.
        if (familiarityDescPanel.isVisible())
        {
            if (autoHideDlgCoroutine != null)
            {
                StopCoroutine(autoHideDlgCoroutine);
                autoHideDlgCoroutine = null;
            }
                
            familiarityDescPanel.hide();
        }
        else
        {
            familiarityDescPanel.gameObject.SetActive(true);
            GameObject desc = familiarityDescPanel.transform.Find("Text").gameObject;
            int type = Item.getType(item);
            int familiarityValue = GameData.instance.getPrototypeFamiliar(item.kind, type, item.level);
            // The description text is given ten times the familiarity level as its number; a level
            // of 2 passes 20.
            int experience = 10 * familiarityValue;

            string text = Utils.getString("S_PROTOTYPE_FAMILIAR_DESC", experience);
            Utils.changeText(desc, text);

            float width = Utils.getActualWidth(desc);
            float orgWidth = familiarityDescPanel.GetWidth();
            // The panel is resized to the measured text width plus 20 units, so it fits the
            // localized string.
            familiarityDescPanel.SetWidth(width + 20);

            Vector3 parentPos = lblFamiliarity.transform.position;
            // Placed in world space 50 units left of and 70 below the familiarity label.
            familiarityDescPanel.transform.position = new Vector2(parentPos.x - 50, parentPos.y - 70);

            familiarityDescPanel.show(AnimationMode.Slide);
            // Starts a three-second auto-hide, kept in the field so the toggle branch above can
            // stop it.
            autoHideDlgCoroutine = hideFamiliarity(3);
            StartCoroutine(autoHideDlgCoroutine);
        }
    }

    public IEnumerator hideFamiliarity(float delay = 0)
    {
        yield return new WaitForSeconds(delay);
        familiarityDescPanel.hide();
    }

    public void onChangeBuildNumber()
    {
        float sliderValue = numberSlider.value;
        GameData gData = GameData.instance;
        if(gData != null)
        {
            // Turns the slider's 0 to 1 value back into a whole count of 1 to 10; a value of 0.7
            // gives 1 + RoundToInt(6.3) = 7, which is stored and shown.
            int num = 1 + Mathf.RoundToInt(sliderValue * 9);
            TempData.instance.lastBuildNumber = num;
            Utils.changeText(lblBuildNumber, num + "");
        }


    }
}
