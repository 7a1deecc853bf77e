/*
 * Displays one piece of shop equipment from an Equipment data object and runs its machine
 * behaviour. getInstance loads a prefab, attaches the data object and calls init, which ends in
 * resume. Update accumulates time for a once-per-second tick that generates Duplicator materials,
 * and each frame it animates whichever machine is operating until finishOperating consumes or
 * returns its items. Dragging is wired through Draggable callbacks: onDrag records orgPos, and
 * onDrop either commits the new position to the data object or tweens back. orgPos is the shared
 * rest position: shaking offsets from it, and pause, stop and finish snap back to it.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;

public class EquipmentSprite : MyObject
{
    /// <summary>
    /// Return true to accept the drop at the current position; false makes onDrop tween the sprite
    /// back to orgPos.
    /// </summary>
    public delegate bool OnPutDelete(EquipmentSprite rack);
    /// <summary>
    /// When left null, every drop is accepted.
    /// </summary>
    public OnPutDelete onPutCB;

    /// <summary>
    /// Must be assigned before items are chosen or drops are handled, since those paths call into
    /// it without checking for null.
    /// </summary>
    [HideInInspector] public GameScene gameScene = null;
    [HideInInspector] public MonsterSprite occupiedMonster = null;

	public Equipment dataobj = null;
    /// <summary>
    /// Added to the position in setBasePosition and subtracted from the collider offset in init, so
    /// the art shifts while the collider stays over the base spot.
    /// </summary>
    public Vector2 basePosOffset = Vector2.zero; /// it plus the transform's original position

    /// <summary>
    /// Decomposer run length; Update finishes the run once operatingTime reaches it and shrinks the
    /// item mask in proportion.
    /// </summary>
    public const float DECOMPOSER_OPERATING_TIME = 5f;
    /// <summary>
    /// Local position of the decomposer's item mask; Update lowers its y by up to 0.3 as the run
    /// progresses.
    /// </summary>
    public const float DECOMPOSER_ITEM_X = -0.485f;
    public const float DECOMPOSER_ITEM_Y = 0.5f;
    
    // Dynamic properties
    bool bPaused = false;
    /// <summary>
    /// Set by startOperating and cleared by stopOperating or finishOperating; it gates the
    /// per-frame animation in Update and the Duplicator output in tick.
    /// </summary>
    bool bOperating = false; /// Decomposer, Duplicator, Transformer
    /// <summary>
    /// Update subtracts 1 each time this passes 1, so the remainder carries over into the next
    /// tick.
    /// </summary>
    float elapsedTime = 0f; /// no. of seconds from last tick.
    /// <summary>
    /// Reset to 0 by setChosenItem, but not by startOperating or resume, so a paused run continues
    /// where it stopped.
    /// </summary>
    float operatingTime = 0f; /// seconds
    /// <summary>
    /// The item being decomposed or transformed; while held, its bDisappear flag hides it from its
    /// rack.
    /// </summary>
    Item chosenItem = null;
    /// <summary>
    /// Extra Transformer inputs: they are consumed in finishOperating and returned to racks in
    /// stopOperating.
    /// </summary>
    List<Item> otherItems = new List<Item>();
    /// <summary>
    /// Starts at zero and is set by onDrag, updatePos and initPosition.
    /// </summary>
    Vector2 orgPos = Vector2.zero;

    // the x y coordinates of the signal animation
    Vector2 orgSignalPos = Vector2.zero;
    /// <summary>
    /// Position the signals jump back to after travelling signalWidth past the first signal's
    /// start.
    /// </summary>
    Vector2 orgSignalPos2 = Vector2.zero;
    float signalWidth = 0f;

    /// <summary>
    /// Returns null with a warning when the data object is null, has no prefab name, or no prefab
    /// exists under Resources/Prefabs. The prefab must carry an EquipmentSprite component.
    /// </summary>
    public static EquipmentSprite getInstance(Equipment aDataobj)
    {
        if (aDataobj != null)
        {
            string prefabName = aDataobj.getPrefabName();
            if (prefabName != null)
            {
                // Load the prefab
                UnityEngine.Object temp = Resources.Load<GameObject>("Prefabs/" + prefabName);
                if (temp != null)
                {
                    GameObject go = (GameObject)Instantiate(temp, Vector3.zero, Quaternion.identity);
                    go.SetActive(true);

                    EquipmentSprite sprite = go.GetComponent<EquipmentSprite>();
                    sprite.dataobj = aDataobj;
                    // init reads dataobj for the sprite and type, so dataobj has to be assigned
                    // before this call.
                    sprite.init();

                    return sprite;
                }
                else
                    Utils.logWarning("cannot load prefab. type: " + aDataobj.type);
            }
            else
                Utils.logWarning("cannot get prefab name. type: " + aDataobj.type);
        }
        else
            Utils.logWarning("dataobj is null!");

        return null;
    }

    /// <summary>
    /// Applies the data object's sprite, shifts the collider and records the Transformer signal
    /// start points. It finishes with resume, which starts operating if a chosen item or material
    /// already exists.
    /// </summary>
    protected virtual void init()
    {
        Sprite sprite = dataobj.getSprite();
        if (sprite != null)
        {
            Utils.changeSprite(this, sprite);
        }
        else
        {
            logWarning("cannot get the sprite data!");
        }

        BoxCollider2D boxCollider = GetComponent<BoxCollider2D>();
        Vector2 bcOffset = boxCollider.offset;
        // Example: an offset of (0, 0.3) turns a collider offset of (0, 0.5) into (0, 0.2).
        bcOffset -= basePosOffset;
        boxCollider.offset = bcOffset;

        // A Transformer prefab must contain children named Signal and Signal 2; otherwise the
        // lookups below yield null.
        if (dataobj.type == Equipment.Type.Transformer)
        {
            Transform sig1 = this.transform.Find("Signal");
            Transform sig2 = this.transform.Find("Signal 2");
            orgSignalPos = (Vector2)sig1.localPosition;
            orgSignalPos2 = (Vector2)sig2.localPosition;
            // The travel range of both signals is taken from the first signal's width.
            signalWidth = Utils.getBoundarySize(sig1.gameObject).x;
        }

        resume();
    }

    public override string ToString()
    {
        return "EquipmentSprite >> " + dataobj.ToString();
    }

    #region built-in functions

    protected override void Awake()
    {
        base.Awake();
        _bDetectClickingByCheckMousePos = true;
    }

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Nothing runs while paused. Otherwise the per-second tick is driven first, then the per-frame
    /// animation for the operating machine type.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        if (bPaused == false)
        {
            elapsedTime += Time.deltaTime;
            // Only one tick fires per frame. For example, 2.5 s accumulated in a long frame fires
            // once, leaves 1.5, and fires again on the next frame.
            if (elapsedTime > 1.0f)
            {
                elapsedTime -= 1.0f;
                tick();
            }

            if (bOperating)
            {
                operatingTime += Time.deltaTime;

                if (dataobj != null)
                {
                    if (dataobj.type == Equipment.Type.Decomposer)
                    {
                        if (operatingTime < DECOMPOSER_OPERATING_TIME)
                        {
                            float distance = 0.01f;
                            // The direction index advances every 0.03 s; at 0.1 s it is 3, which
                            // shaking maps to its second position.
                            int whichDirection = (int)(operatingTime / 0.03f);
                            shaking(whichDirection, distance);

                            // This falls from 1 to 0 over the run. At 2 s the value is 0.6, so the
                            // mask is 60% tall and y = 0.5 − 0.3 × 0.4 = 0.38.
                            float percent = (1.0f - operatingTime / DECOMPOSER_OPERATING_TIME);
                            updateItemSpriteMask(percent);

                            // The mask object exists only when createChosenItemSprite was called
                            // with a mask.
                            Transform spriteMask = this.transform.Find("Item Sprite Mask");
                            if (spriteMask != null)
                            {
                                float x = DECOMPOSER_ITEM_X;
                                float y = DECOMPOSER_ITEM_Y - 0.3f * (1.0f - percent);
                                spriteMask.localPosition = new Vector2(x, y);
                            }
                        }
                        else
                        {
                            // finishOperating clears bOperating, so this branch runs once per run.
                            finishOperating();
                        }
                    }
                    else if (dataobj.type == Equipment.Type.Transformer)
                    {
                        // The Transformer run length is fixed at 5 seconds here rather than taken
                        // from a constant.
                        if (operatingTime < 5.0f)
                        {
                            float distance = 0.005f;
                            int whichDirection = (int)(operatingTime / 0.03f);
                            shaking(whichDirection, distance);

                            // Signals move a fixed local distance per frame, so their speed
                            // follows the frame rate.
                            float signalMove = 0.001f;

                            Transform signal1 = this.transform.Find("Signal");
                            Vector3 signalPos = signal1.localPosition;
                            signalPos.x += signalMove;
                            // Example: with orgSignalPos.x = 0 and signalWidth = 0.5, a signal
                            // reaching 0.501 jumps back to orgSignalPos2.
                            if (signalPos.x > orgSignalPos.x + signalWidth)
                            {
                                signalPos = orgSignalPos2;
                            }
                            
                            signal1.localPosition = signalPos;

                            Transform signal2 = this.transform.Find("Signal 2");
                            signalPos = signal2.localPosition;
                            signalPos.x += signalMove;
                            // The second signal is compared against the first signal's start and
                            // width, not its own.
                            if (signalPos.x > orgSignalPos.x + signalWidth)
                            {
                                signalPos = orgSignalPos2;
                            }
                            
                            signal2.localPosition = signalPos;
                        }
                        else
                        {
                            finishOperating();
                        }
                    }
                    else if (dataobj.type == Equipment.Type.Duplicator)
                    {
                        // The Duplicator has no end time in Update. Its output comes from tick,
                        // and this branch only shows or hides the lightning child at random each
                        // frame.
                        Transform lightning = this.transform.Find("Lightning");
                        if (lightning != null)
                        {
                            bool bResult = Utils.chance(10);
                            lightning.gameObject.SetActive(bResult);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs about once a second and only for an operating Duplicator with a material chosen. Each
    /// material is recorded in GameData first, then shown by a coroutine. Example: a count of 3
    /// spawns visuals at 0, 0.2 and 0.4 s. The percent label refreshes even when no material is
    /// chosen.
    /// </summary>
    void tick()
    {
        // Duplicator
        if (dataobj != null && dataobj.type == Equipment.Type.Duplicator && bOperating)
        {
            ItemMaterial.Type matType = dataobj.chosenMaterialType;

            if (matType != ItemMaterial.Type.Any)
            {
                int matCount = dataobj.getGeneratedMaterialCount();

                for (int i = 0; i < matCount; i++)
                {
                    GameData.instance.addLostMaterial(matType);

                    float delay = i * 0.2f;
                    StartCoroutine(createMaterial(matType, delay));
                }
            }

            updatePercentText();
        }
    }

    /// <summary>
    /// Stops Update and the animation but keeps bOperating and the chosen item, so resume can
    /// restart the same run.
    /// </summary>
    public void pause()
    {
        bPaused = true;

        if (bOperating)
        {
            stopAnimation();
        }

        // Snapping back to orgPos undoes any offset left by shaking.
        if (dataobj.type == Equipment.Type.Decomposer || dataobj.type == Equipment.Type.Transformer)
        {
            // The restore is skipped when either coordinate of orgPos is zero, which includes the
            // initial value before any position has been recorded.
            if (orgPos.x != 0f && orgPos.y != 0)
            {
                this.transform.position = orgPos;
            }
        }
    }

    /// <summary>
    /// Clears the pause flag and restarts operation from the existing state. For a Decomposer or
    /// Transformer, that happens only with a chosen item, plus a looping "machine" sound. For a
    /// Duplicator, it happens only with a material other than Any. operatingTime is kept.
    /// </summary>
    public void resume()
    {
        bPaused = false;

        if (bOperating)
        {
            playAnimation();
        }

        if (dataobj.type == Equipment.Type.Decomposer || dataobj.type == Equipment.Type.Transformer)
        {
            if (chosenItem != null)
            {
                startOperating();
                SoundManager.play("machine", 0f, true);
            }
        }

        if (dataobj.type == Equipment.Type.Duplicator)
        {
            if (dataobj.chosenMaterialType != ItemMaterial.Type.Any)
            {
                startOperating();
            }
        }
    }

    public Vector2 getOrgPos()
    {
        return orgPos;
    }

    #endregion

    #region Event handler

    /// <summary>
    /// Does nothing while a monster is selected. Otherwise it stores this sprite as
    /// gameScene.selectedEQ, so the dialog that opens acts on it. The machine types are checked
    /// before the rack and occupiable cases.
    /// </summary>
    virtual protected void onTrigger()
    {
        if (gameScene.selectedMonster != null)
        {
            return;
        }
        
        gameScene.selectedEQ = this;
        
        if (dataobj.type == Equipment.Type.Decomposer)
        {
            gameScene.showAllItemListDlg(ItemInfoDialog.Mode.Decompose);
        }
        else if (dataobj.type == Equipment.Type.Transformer)
        {
            gameScene.showTransformDialog();
        }
        else if (dataobj.type == Equipment.Type.Duplicator)
        {
            if (dataobj.chosenMaterialType == ItemMaterial.Type.Any)
            {
                gameScene.showMaterialListDlg(true);
            }
            else
            {
                Sprite sprite = ItemMaterial.getSpriteByType(dataobj.chosenMaterialType);
                // With a material already set, a confirmation showing the current material comes
                // first, and the material list opens only on confirmation.
                gameScene.confirmCust("S_CONFIRM_CHANGE_DUPLICATOR_MATERIAL", () => {
                    gameScene.showMaterialListDlg(true);
                }, null, sprite);
            }
        }
        else if (dataobj.isRack())
        {
            // The cast requires every rack equipment to be a RackSprite instance.
            gameScene.showItemListDlg((RackSprite)this);
        }
        else if (dataobj.isAbleToBeOccupied())
        {
            gameScene.showEquipmentInfo(dataobj);
        }
        else
        {
            gameScene.growl("S_GROWL_NOTHING_HAPPENED");
        }
    }

    /// <summary>
    /// Acts only outside edit mode and only while this sprite is paused; onTrigger then runs after
    /// a 0.03 s delay instead of immediately.
    /// </summary>
    override protected void didClick()
    {
        base.didClick();
        
        if (gameScene != null && gameScene.isInEditMode() == false && bPaused)
        {
            // Execute some logic after a delay
            Utils.delayProcess(0.03f, onTrigger);
        }
    }

    override protected void didDoubleClick()
    {
        base.didDoubleClick();
    }

    override protected void didLongPressed()
    {
        base.didLongPressed();
    }

    /// <summary>
    /// Adding a second Draggable is refused with a warning, so the drag callbacks are wired only
    /// once.
    /// </summary>
    virtual public void makeDraggable()
    {
        if (gameObject.GetComponent<Draggable>() == null)
        {
            Draggable draggable = gameObject.AddComponent<Draggable>();
            draggable.onDragCB = onDrag;
            draggable.onDropCB = onDrop;
            draggable.onDraggingCB = onDragging;
        }
        else
            logWarning("the game object has draggable component already.");
    }

    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, so isDraggable can still return true
    /// within the same frame.
    /// </summary>
    virtual public void removeDraggable()
    {
        Draggable draggable = GetComponent<Draggable>();
        if (draggable != null)
        {
            Destroy(draggable);
        }
        else
            logWarning("the game object doesn't have draggable component.");
    }

    public bool isDraggable()
    {
        Draggable draggable = GetComponent<Draggable>();
        return draggable != null;
    }

    public bool isRack()
    {
        return dataobj.isRack();
    }

    /// <summary>
    /// Raises the position by 0.5 and applies basePosOffset. Example: pos (1, 2) with offset (0.1,
    /// 0) gives (1.1, 2.5).
    /// </summary>
    public void setBasePosition(Vector2 pos)
    {
        pos.y += 0.5f;
        pos += basePosOffset;
        transform.position = pos;
    }

    /// <summary>
    /// Called while dragging, so the grid display follows the sprite's current position.
    /// </summary>
    virtual protected void onDragging(Vector2 pos)
    {
        if (gameScene != null)
        {
            // Show/hide grids
            gameScene.checkGrids(this);
        }
    }
    
    /// <summary>
    /// Saves orgPos as the fallback for a rejected drop and lifts the sorting order to 32000 so the
    /// sprite draws above others. It disables a Scrollable parent so the drag does not scroll the
    /// view. The transform must have a parent.
    /// </summary>
    virtual protected void onDrag()
    {
        orgPos = transform.position;
        setSortingOrder(32000);

        Transform parent = transform.parent;
        Scrollable s = parent.GetComponent<Scrollable>();
        if (s != null)
        {
            s.disable();
        }
    }

    /// <summary>
    /// An accepted drop writes the position into dataobj and restores normal layering. A rejected
    /// drop tweens back to orgPos over 0.3 s; then it restores layering only for equipment that is
    /// not stashed and refreshes both grid displays.
    /// </summary>
    virtual protected void onDrop()
    {
        bool bOkay = true;
        if (onPutCB != null)
        {
            bOkay = onPutCB(this);
        }

        if (bOkay)
        {
            SoundManager.play("something_dropped");

            updatePos();
            initSortingOrder();
        }
        else
        {
            SoundManager.playError();

            // Go back to the original position and hide icons in grids
            transform.DOMove(orgPos, 0.3f).OnComplete(() => {
                if (dataobj.bStashed == false)
                {
                    initSortingOrder();
                }

                gameScene.checkGrids(this);
                gameScene.checkEdgeGrids(this);
            });
        }
    }

    /// <summary>
    /// Example with z = 100: children named Bar, Glass, Front or Device get 103, other children get
    /// 101, and their children get 102. Children of the four named objects are not touched.
    /// </summary>
    public override void setSortingOrder(int z)
    {
        Utils.setSortingOrder(this, z);

        // Top child has biggest z value in these children
        foreach (Transform child in transform)
        {
            if (child.name.CompareTo("Bar") == 0 || child.name.CompareTo("Glass") == 0 ||
                child.name.CompareTo("Front") == 0 || child.name.CompareTo("Device") == 0)
            {
                Utils.setSortingOrder(child.gameObject, z + 3);
            }
            else
            {
                Utils.setSortingOrder(child.gameObject, z + 1);
                foreach (Transform g in child)
                    Utils.setSortingOrder(g.gameObject, z + 2);
            }
        }
    }

    #endregion

    // Position update
    protected void updatePos()
    {
        // Commits the dragged position to the data object and makes it the new rest position; z is
        // dropped.
        Vector3 newPos = transform.position;
        dataobj.x = newPos.x;
        dataobj.y = newPos.y;
        orgPos = newPos;
    }

    /// <summary>
    /// The reverse of updatePos: places the sprite at the saved data position and makes that the
    /// rest position.
    /// </summary>
    public void initPosition()
    {
        Vector3 pos = (Vector3)getPosition();
        transform.position = pos;
        orgPos = pos;
    }

    public Vector2 getPosition()
    {
        return new Vector2(dataobj.x, dataobj.y);
    }

    /// <summary>
    /// Clamps only x to the range −2.4 to 2.4; y is returned unchanged. Example: x = 3.0 becomes
    /// 2.4.
    /// </summary>
    Vector2 checkBoundary(Vector2 pos)
    {
        float boundary = 2.4f; // x = -2.4 ~ 2.4
        if (pos.x > boundary)
        {
            pos.x = boundary;
        }
        else if (pos.x < -boundary)
        {
            pos.x = -boundary;
        }

        return pos;
    }

    /// <summary>
    /// Counter-like types get a fixed spot to the left of the base. Other types get a random spot
    /// just below it, so several visitors do not stack. Example: a Bookcase with base (2.5, −1)
    /// gives (2.1, −1.1).
    /// </summary>
    public Vector2 getVisitPos()
    {
        Vector2 pos = getCenterBottomPos();

        float offsetX = 0f;
        float offsetY = 0f;

        switch (dataobj.type)
        {
            case Equipment.Type.CheckoutCounter:
            case Equipment.Type.Repairer:
            case Equipment.Type.Enchanter:
            case Equipment.Type.TrainingStation:
            case Equipment.Type.DiyStation:
                offsetX = -0.7f;
                offsetY = -0.1f;
                break;

            case Equipment.Type.Bookcase:
                offsetX = -0.4f;
                offsetY = -0.1f;
                break;

            case Equipment.Type.Upgrader:
                offsetX = -0.6f;
                offsetY = -0.1f;
                break;

            default:
                // The random offsets are x in −0.3 to 0.3 and y in −0.4 to −0.15.
                offsetX = Utils.randomWithin(-0.3f, 0.3f);
                offsetY = Utils.randomWithin(-0.4f, -0.15f);
                break;
        }

        pos.x += offsetX;
        pos.y += offsetY;

        pos = checkBoundary(pos);

        return pos;
    }

    /// <summary>
    /// Mirrors getVisitPos on the right-hand side, but only for some types: TrainingStation,
    /// DiyStation and Bookcase fall to the default, 0.2 straight below. Example: a Repairer at
    /// (2.0, 0) gives (2.7, −0.1), which is clamped to (2.4, −0.1).
    /// </summary>
    public Vector2 getOperatePos()
    {
        Vector2 pos = getCenterBottomPos();
        
        float offsetX = 0f;
        float offsetY = 0f;
        
        switch (dataobj.type)
        {
            case Equipment.Type.CheckoutCounter:
            case Equipment.Type.Repairer:
            case Equipment.Type.Enchanter:
                offsetX = 0.7f;
                offsetY = -0.1f;

                break;

            case Equipment.Type.Upgrader:
                offsetX = 0.6f;
                offsetY = -0.1f;
                
                break;
                
            default:
                offsetY = -0.2f;
                break;
        }
        
        pos.x += offsetX;
        pos.y += offsetY;
        
        pos = checkBoundary(pos);
        
        return pos;
    }

    /// <summary>
    /// Rebuilds the child visuals from the current state: a Duplicator shows its material icon and
    /// percent label, a Decomposer shows its item under the mask, and a Transformer shows nothing
    /// here.
    /// </summary>
    virtual public void updateDisplay()
    {
        if (dataobj != null)
        {
            switch (dataobj.type)
            {
                case Equipment.Type.Duplicator:
                    {
                        if (dataobj.chosenMaterialType != ItemMaterial.Type.Any)
                        {
                            createChosenMaterialSprite(dataobj.chosenMaterialType);

                            Transform percentObj = this.transform.Find("Percent");
                            if (percentObj != null)
                            {
                                percentObj.gameObject.SetActive(true);
                                updatePercentText();
                            }
                        }
                    }
                    break;

                case Equipment.Type.Decomposer:
                    {
                        if (chosenItem != null)
                        {
                            Vector2 pos = new Vector2(DECOMPOSER_ITEM_X, DECOMPOSER_ITEM_Y);
                            createChosenItemSprite(chosenItem, pos, true);
                        }
                    }
                    break;
                case Equipment.Type.Transformer:
                    break;
            }
        }
    }

    /// <summary>
    /// Releases the previous item's hide flag and stores the new one. A Decomposer or Transformer
    /// hides the item from its rack and redraws unless told not to. Any non-null item resets
    /// operatingTime. Null removes the item sprite. Operation itself starts only through resume or
    /// startOperating.
    /// </summary>
    public void setChosenItem(Item item, bool bDontUpdateDisplay = false)
    {
        if (this.chosenItem != null)
        {
            this.chosenItem.bDisappear = false;
        }

        this.chosenItem = item;

        if (item != null)
        {
            if (dataobj.type == Equipment.Type.Decomposer || dataobj.type == Equipment.Type.Transformer)
            {
                item.bDisappear = true;
                gameScene.updateRackByItem(item);

                if (!bDontUpdateDisplay)
                {
                    updateDisplay();
                }
            }            
            operatingTime = 0f;
        }
        else
        {
            removeChosenItemSprite();
        }
    }

    /// <summary>
    /// Only the Transformer accepts extra items. Null is ignored, and an item added twice is listed
    /// twice.
    /// </summary>
    public void addOtherItem(Item item)
    {
        if (item != null && dataobj.type == Equipment.Type.Transformer)
        {
            item.bDisappear = true;
            gameScene.updateRackByItem(item);
            otherItems.Add(item);
        }
    }

    /// <summary>
    /// Makes each listed item visible on its rack again, then empties the list.
    /// </summary>
    public void clearOtherItems()
    {
        foreach (Item item in otherItems)
        {
            item.bDisappear = false;
            gameScene.updateRackByItem(item);
        }

        otherItems.Clear();
    }

    /// <summary>
    /// Update drives the run from the next frame; operatingTime is not reset here.
    /// </summary>
    public void startOperating()
    {
        bOperating = true;
        playAnimation();
    }

    /// <summary>
    /// Cancels a run: the chosen and extra items go back to their racks unconsumed. finishOperating
    /// instead consumes them.
    /// </summary>
    public void stopOperating()
    {
        bOperating = false;
        transform.position = orgPos;

        stopAnimation();

        if (dataobj != null)
        {
            if (dataobj.type == Equipment.Type.Decomposer || dataobj.type == Equipment.Type.Transformer)
            {
                // For return back the decomposed or transformed items
                if (chosenItem != null)
                {
                    chosenItem.bDisappear = false;
                    gameScene.updateRackByItem(chosenItem);
                }
                clearOtherItems();

                removeChosenItemSprite();
                chosenItem = null;
            }
        }
        else
            logWarning("dataobj is null!");
    }

    /// <summary>
    /// Completes a run by removing the chosen item from the shop data. A Decomposer yields its
    /// decomposition materials, each staggered per type; for example {A: 2, B: 1} spawns A at 0 and
    /// 0.2 s and B at 0. A Transformer consumes its extra items, boosts the chosen item, and drops
    /// it back into the scene.
    /// </summary>
    void finishOperating()
    {
        bOperating = false;
        transform.position = orgPos;

        stopAnimation();

        if (dataobj != null)
        {
            if (dataobj.type == Equipment.Type.Decomposer || dataobj.type == Equipment.Type.Transformer)
            {
                if (chosenItem != null)
                {
                    GameData.instance.removeShopItem(chosenItem);
                    removeChosenItemSprite();

                    if (dataobj.type == Equipment.Type.Decomposer)
                    {
                        Dictionary<ItemMaterial.Type, int> dicMaterial = chosenItem.getMaterialsForDecompose();
                        foreach (ItemMaterial.Type matType in dicMaterial.Keys)
                        {
                            int count = dicMaterial[matType];
                            for (int i = 0; i < count; i++)
                            {
                                GameData.instance.addLostMaterial(matType);

                                float delay = i * 0.2f;
                                StartCoroutine(createMaterial(matType, delay));
                            }
                        }
                    }
                    else if (dataobj.type == Equipment.Type.Transformer)
                    {
                        // Remove other items
                        foreach (Item otherItem in otherItems)
                        {
                            GameData.instance.removeShopItem(otherItem);
                        }
                        otherItems.Clear();

                        // Increase status of chosen item
                        float percent = Utils.randomWithin(0.05f, 0.30f);
                        chosenItem.increaseExtraAttr(percent);
                        chosenItem.bDisappear = false;
                        chosenItem.bTransformed = true;

                        Vector3 pos = this.transform.position;
                        // The item starts 0.5 below the machine's position when dropped.
                        Vector2 startShift = new Vector2(0, -0.5f);
                        gameScene.dropItem(chosenItem, pos, startShift, 0f);
                    }

                    chosenItem = null;
                }
                else
                    logWarning("item is null!");
            }
        }
        else
            logWarning("dataobj is null!");
    }

    /// <summary>
    /// The Animator is optional, but a Transformer must have a Gear child carrying MyRotater as
    /// well as both Signal children.
    /// </summary>
    void playAnimation()
    {
        Animator anim = GetComponent<Animator>();
        if (anim != null)
        {
            anim.enabled = true;
        }

        if (dataobj.type == Equipment.Type.Transformer)
        {
            Transform gear = this.transform.Find("Gear");
            MyRotater rotateScript = gear.GetComponent<MyRotater>();
            rotateScript.speed = 0.5f;

            Transform signal1 = this.transform.Find("Signal");
            Transform signal2 = this.transform.Find("Signal 2");
            signal1.gameObject.SetActive(true);
            signal2.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Mirrors playAnimation: the animator is disabled, the gear speed is set to zero, and the
    /// signals are hidden.
    /// </summary>
    void stopAnimation()
    {
        Animator anim = GetComponent<Animator>();
        if (anim != null)
        {
            anim.enabled = false;
        }

        if (dataobj.type == Equipment.Type.Transformer)
        {
            Transform gear = this.transform.Find("Gear");
            MyRotater rotateScript = gear.GetComponent<MyRotater>();
            rotateScript.speed = 0.0f;

            Transform signal1 = this.transform.Find("Signal");
            Transform signal2 = this.transform.Find("Signal 2");
            signal1.gameObject.SetActive(false);
            signal2.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// index mod 4 alternates between just two positions: 0 and 2 give (−d, −d/2), while 1 and 3
    /// give (+d, +d/2). Example: d = 0.01 with orgPos (1, 1) gives (0.99, 0.995) and (1.01, 1.005).
    /// Offsets are always taken from orgPos, so the shaking does not drift.
    /// </summary>
    private void shaking(int index, float distance)
    {
        int which = index % 4;
        float plusX = which == 0 || which == 2 ? -distance : distance;
        float plusY = which == 1 || which == 3 ? distance / 2.0f : -distance / 2.0f;
        Vector2 pos = new Vector2(orgPos.x + plusX, orgPos.y + plusY);
        transform.position = pos;
    }

    /// <summary>
    /// Resetting the generation time restarts the percent label from 0% for the new material.
    /// </summary>
    public void setChosenMaterial(ItemMaterial.Type matType)
    {
        dataobj.chosenMaterialType = matType;
        dataobj.resetGenerateMaterialTime();
        startOperating();

        SoundManager.play("buy");

        updateDisplay();
    }

    /// <summary>
    /// Removes the old item sprite first. With a mask, the sprite sits at local zero under a new
    /// "Item Sprite Mask" object placed at pos; Update and removeChosenItemSprite find it by that
    /// name. Weapons always use scale 0.6.
    /// </summary>
    void createChosenItemSprite(Item item, Vector2 pos, bool bWithMask = false)
    {
        if (item != null)
        {
            removeChosenItemSprite();

            Transform parent = this.transform;

            if (bWithMask)
            {
                // Add parent game object for mask
                GameObject maskObj = new GameObject();
                maskObj.name = "Item Sprite Mask";
                maskObj.transform.SetParent(parent);
                maskObj.transform.localPosition = pos;
                maskObj.AddComponent<SpriteMask>();
                maskObj.AddComponent<MeshRenderer>();

                parent = maskObj.transform;
                pos = Vector2.zero;
            }

            Sprite sprite = item.getSprite();
            GameObject checkoutGO = Utils.createSpriteGameObject(sprite);
            checkoutGO.name = "Item Sprite";
            checkoutGO.transform.SetParent(parent);
            checkoutGO.transform.localPosition = pos;
            float scale = item.getDisplayScale();
            if (item.isWeapon)
                scale = 0.6f;
            checkoutGO.transform.localScale = new Vector2(scale, scale);
            
            initSortingOrder();
        }
        else
            logWarning("the item is null!");
    }

    /// <summary>
    /// Destroying the mask also destroys the item sprite nested in it. The second lookup searches
    /// only direct children, so it finds only an unmasked sprite.
    /// </summary>
    void removeChosenItemSprite()
    {
        Transform parent = this.transform;
        Transform maskObj = parent.Find("Item Sprite Mask");
        if (maskObj != null)
        {
            UnityEngine.Object.Destroy(maskObj.gameObject);
        }

        Transform itemObj = parent.Find("Item Sprite");
        if (itemObj != null)
        {
            UnityEngine.Object.Destroy(itemObj.gameObject);
        }
    }

    /// <summary>
    /// Width stays 1 and height follows percent; for example, 0.6 keeps 60% of the height.
    /// </summary>
    void updateItemSpriteMask(float percent)
    {
        Transform parent = this.transform;
        Transform maskObj = parent.Find("Item Sprite Mask");
        if (maskObj != null)
        {
            GameObject go = maskObj.gameObject;
            SpriteMask mask = go.GetComponent<SpriteMask>();
            mask.size = new Vector2(1f, percent);
            mask.updateSprites();
        }
        else
            logWarning("cannot find sprite mask game object.");
    }

    /// <summary>
    /// Replaces any existing "Chosen Material" child with a new icon at a fixed local position and
    /// scale 0.3.
    /// </summary>
    void createChosenMaterialSprite(ItemMaterial.Type matType)
    {
        if (matType != ItemMaterial.Type.Any)
        {
            Transform child = this.transform.Find("Chosen Material");
            if (child != null)
            {
                UnityEngine.Object.Destroy(child.gameObject);
            }
            
            Sprite sprite = ItemMaterial.getSpriteByType(matType);
            GameObject checkoutGO = Utils.createSpriteGameObject(sprite);
            checkoutGO.name = "Chosen Material";
            checkoutGO.transform.SetParent(this.transform);
            checkoutGO.transform.localPosition = new Vector2(-0.272f, -0.063f);
            float scale = 0.3f;
            checkoutGO.transform.localScale = new Vector2(scale, scale);

            initSortingOrder();
        }
        else
            logWarning("the material type is unknown.");
    }

    /// <summary>
    /// Divides the seconds since the last generation by 14400 and caps the result at 100%. Example:
    /// 7200 s gives "50%", and 20000 s gives "100%".
    /// </summary>
    void updatePercentText()
    {
        Transform percentObj = this.transform.Find("Percent");
        if (percentObj != null)
        {
            int elapsed = dataobj.getElapsedSecondsFromLastGenerateMaterialTime();

            // 3600 seconds: 1 hour
            // 14400 seconds: 4 hours
            float percent = (float)elapsed / 14400f;
            if (percent > 1f)
            {
                percent = 1f;
            }

            string strPercent = Mathf.RoundToInt(percent * 100f) + "%";
            Utils.changeText(percentObj, strPercent);
        }
    }

    /// <summary>
    /// The caller has already recorded the material in GameData before starting this coroutine.
    /// After the delay, the material object appears at the machine's position, its trigger flag is
    /// turned off, and it jumps away.
    /// </summary>
    IEnumerator createMaterial(ItemMaterial.Type matType, float delay = 0f)
    {
        yield return new WaitForSeconds(delay);

        ItemMaterial im = gameScene.createLostMaterial(matType);
        
        Vector3 pos = transform.position;
        im.transform.position = pos;
        
        im.setTriggerFlag(false);
        im.jumpRandomly(new Vector2(0, -0.5f), 1.0f);
        
        SoundManager.playJump();
    }
}
