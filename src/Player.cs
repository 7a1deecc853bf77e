/*
 * Drives the player character on top of the shared MonsterSprite behaviour, in two kinds of scene:
 * a shop scene (gameScene) and an adventure scene (adventureScene). Mouse clicks become walks
 * unless a GUI element, a recent object click (clickingObj) or the skipMoving flag suppresses
 * them, and the object stored in targetObj decides what happens on arrival. In the shop, arrival
 * at an item maker or an equipment piece starts building or crafting. Each weapon swing
 * (onWaveWeapon) then adds a random share of progress until it reaches 1 and the matching
 * gameScene finish call runs. In the adventure, arrival gathers resources, opens chests or talks
 * to allies, and getting hurt or bribing costs a capped share of the player's money.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Player : MonsterSprite {
    public delegate void OnRemoveNearbyFog(Vector2 pos);

    /// <summary>
    /// Declared but not read anywhere in this class.
    /// </summary>
    private const bool ENABLE_SERIAL_CLICK_FASTER = false;
    /// <summary>
    /// Base walk speed used by resetWalkSpeed in the shop; setWalkSpeed then adds skill and aura
    /// bonuses on top.
    /// </summary>
    public const float STANDARD_SPEED = 1.3f;
    public const float STANDARD_SPEED_ADVENTURE = 1.3f;
    public const float ACCELERATE_VAL = 0.5f;
    /// <summary>
    /// Interval passed both to the adventure periodic coroutine and to moveRandom in the
    /// uncontrolled random-walk loop.
    /// </summary>
    public const float PERIODIC_CHECK_INTERVAL = 0.2f;
    public const int CHOP_MATERIAL_REQ_COUNT = 2;

    #region control speed by serial clicking
    private const int TRIGGER_SPEEDUP_CLICK_COUNT = 5;
    private const int MAX_SERIAL_CLICK_COUNT = 10;
    #endregion
    #region max drop money
    /// <summary>
    /// Upper cap for money lost in one hurt() call or paid in one bribe(), whatever the player's
    /// balance.
    /// </summary>
    private const int MAX_DROP_MONEY = 500;
    #endregion
    #region building item
    private const float BUILDING_ITEM_INTERVAL = 0.5f;
    #endregion
    #region invite customer
    /// <summary>
    /// Base percent chance that an invited passer-by turns back into the shop; the Speecher skill
    /// effect value is added to it.
    /// </summary>
    private const int SUCCESS_INVITE_CHANCE = 40;
    #endregion
    #region recommend item rate
    /// <summary>
    /// Base percent chance that a browsing customer accepts a recommendation; the Salesman skill
    /// effect value is added to it.
    /// </summary>
    private const int SUCCESS_RECOMMEND_CHANCE = 30;
    #endregion
    #region idle checking
    /// <summary>
    /// Seconds without moving or swinging before tick() may play an idle speech line; also the run
    /// time of the test operating routine.
    /// </summary>
    private const float IDLE_CEHCK_DURATION = 10f;
    #endregion
    #region building item precentage
    /// <summary>
    /// Each weapon swing adds a random fraction between these two bounds to the build or craft
    /// progress, which completes at 1.
    /// </summary>
    private const float BUILDING_ITEM_PRECENTAGE_MIN = 0.07f;
    private const float BUILDING_ITEM_PRECENTAGE_MAX = 0.10f;
    /// <summary>
    /// Fixed world y at which the building progress panel is shown, whatever the maker's height.
    /// </summary>
    private const float BUILDING_ITEM_POS_Y = 2.15f;
    private const float BUILDING_ITEM_DELAY = 0.1f;
    #endregion
    #region gathering resource
    /// <summary>
    /// If the player already stands within this distance of a resource's gather position, gathering
    /// starts without walking.
    /// </summary>
    private const float GATHERING_RESOURCE_AWAY_DISTANCE = 0.10f;
    #endregion
    #region asking for customer
    private const float RESET_ASKABLE_DELAY = 3f;
    #endregion
    /// <summary>
    /// Invoked with the player's visual center at Start and on every frame while moving, so the
    /// scene can clear fog around that point.
    /// </summary>
    public OnRemoveNearbyFog onRemoveFogCB;

    /// <summary>
    /// Object the player is heading to or working with; decideWhenArriveInShop and
    /// decideWhenArriveInAdventure read it to choose the arrival action.
    /// </summary>
    private GameObject targetObj;
    /// <summary>
    /// Set when an object is clicked and cleared 0.3 seconds later; while set, the delayed click
    /// handler in Update will not start a ground walk.
    /// </summary>
    private GameObject clickingObj;
    /// <summary>
    /// One-shot flag: the next delayed click handler consumes it and skips moving; skipMoving()
    /// also clears it after 0.3 seconds.
    /// </summary>
    private bool bSkipMoving = false;
    private bool bBuildingItem;
    private bool bCraftingItem;
    private bool bGatheringRes = false;
    /// <summary>
    /// True while the player is mid-speech; it blocks isActionable and new invite or recommend
    /// attempts.
    /// </summary>
    private bool bSpeaking = false;
    /// <summary>
    /// Cooldown flag for customer invites and recommendations; cleared when one starts, and reset
    /// by a delayed callback 3 or 5 seconds later.
    /// </summary>
    private bool bAskable = true;
    private bool bHealing = false;
    private bool bDisableClickMoving = false;
    private bool bSpeedup = false;
    private IEnumerator randomMoveCoroutine;
    private Coroutine clearClickingObjectCoroutine;
    /// <summary>
    /// Accumulated build progress in the range 0 to about 1.x; it is reset to 0 by stopBuildingItem
    /// and resetBuildingItemPercent.
    /// </summary>
    private float buildingItemPercent;
    private float craftingItemPercent;
    private Item buildingItem;
    private Item craftingItem;
    private Const.CraftingItemType craftingType;
    private ItemAttr.Type enchantAttrType = ItemAttr.Type.Unknown;
    /// <summary>
    /// Seconds since the last accepted move or weapon swing; tick() compares it with
    /// IDLE_CEHCK_DURATION.
    /// </summary>
    private float idleDuration = 0f;
    /// <summary>
    /// Added to the standard speed in resetWalkSpeed; it starts at 0 and this class never changes
    /// it.
    /// </summary>
    private float accelerate = 0f;
    private int serialClickCount = 0;
    /// <summary>
    /// Equipment being used for enchanting, repairing or upgrading; startCraftingItem needs it, and
    /// stopCraftingItem sets it back to null.
    /// </summary>
    private EquipmentSprite operatingEqs;
    private List<MonsterSprite> companions = new List<MonsterSprite>();

    protected override void Awake() {
        base.Awake();
    }

    protected override void Start() {
        base.Start();
        // Clears the fog around the spawn point once, before any movement has happened.
        removeNearbyFog();
    }

    protected override void Update() {
        base.Update();
        // Counts up every frame; moveTo and onWaveWeapon set it back to 0.
        idleDuration += Time.deltaTime;

        if (bActive && Input.GetButtonDown("Fire1")) {
            // The click is handled after a short delay: 0.1 s in the shop, 0.03 s in an adventure,
            // and 0 if neither scene is set.
            float delay = 0f;
            if (gameScene != null) {
                delay = 0.1f;
            } else if (adventureScene != null) {
                delay = 0.03f;
            }
            delayProcess(delay, ()=>{
                // Because the check runs only after the delay, a skipMoving or setClickingObj call
                // made for the same click within that window stops the walk.
                if (bSkipMoving) {
                    bSkipMoving = false;
                    return;
                }
                // order matters 
                if (!Utils.isClickingGUI() && !bDisableClickMoving && clickingObj == null) {
                    // Converts the mouse position to world space but keeps the player's own z, so
                    // only x and y change.
                    Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    pos.z = transform.position.z;
                    moveTo(pos);

                    // A plain ground click drops any previous target, so arrival will not trigger
                    // an object action.
                    targetObj = null;
                    if (adventureScene != null) {
                        adventureScene.onPlayerMoving();
                    }
                }
            });
        }

        if (bMoving) {
            // Fog is cleared only while the player moves, since the position is static otherwise.
            removeNearbyFog();
        }
    }

    public void makeCameraFollow() {
        // Snaps the camera onto the player at once while keeping the camera's own depth, then
        // hands over following to SmoothCamera2D.
        SmoothCamera2D cam = GameObject.Find("MainCamera").GetComponent<SmoothCamera2D>();
        Vector3 pos = transform.position;
        pos.z = cam.transform.position.z;
        cam.transform.position = pos;
        cam.target = transform;
    }

    protected override void periodicCall() {
        base.periodicCall();
    }

    protected override void tick() {
        base.tick();
        if (gameScene != null && !gameScene.bTutorialEnabled) {
            // Only in a shop without the tutorial, after 10 idle seconds, while actionable,
            // standing still and with no dialogue open; each such tick has a 15% chance to speak.
            if (idleDuration > IDLE_CEHCK_DURATION && isActionable() && !bMoving && !dialogue.activeInHierarchy) {
                if (Utils.chance(15)) {
                    string text = "S_SPEAK_IDLE_" + Utils.randomIntWithin(1, 5);
                    speak(text, 0.5f, true, 6f);
                }
            }
        }
    }

    protected override IEnumerator _processNextActionInAdventureRoutine() {
        yield return null;
    }

    protected override IEnumerator _processNextActionInShopRoutine(float delay = 0f, bool bShouldChangeStatus = true) {
        yield return null;
    }

    protected override IEnumerator _processNextActionInMarketRoutine() {
        yield return null;
    }

    /// <summary>
    /// Random-walk loop used while uncontrollable; it asks for a random move every 0.5 seconds
    /// until stopProcessRandomMoveRoutine stops it.
    /// </summary>
    IEnumerator processRandomMove() {
        while(true) {
            moveRandom(PERIODIC_CHECK_INTERVAL);
            yield return new WaitForSeconds(0.5f);
        }
    }

    void stopProcessRandomMoveRoutine() {
        // Guards against calls during destruction and against stopping a routine that was never
        // started.
        if (this != null && gameObject != null && randomMoveCoroutine != null) {
            StopCoroutine(randomMoveCoroutine);
            randomMoveCoroutine = null;
        }
    }

    public override bool isActionable() {
        // Besides the base conditions, crafting, speaking or healing all make the player not
        // actionable; building alone does not.
        return base.isActionable() && !bCraftingItem && !bSpeaking && !bHealing;
    }

    public bool isCraftingItem() {
        return (bBuildingItem || bCraftingItem);
    }

    /// <summary>
    /// In the shop, clicking the player while building or crafting (not paused, no tutorial) asks
    /// whether to cancel; the tool animation stops while the confirmation is open.
    /// </summary>
    protected override void didClick() {
        base.didClick();

        if (gameScene != null && !gameScene.isPaused() && !gameScene.bTutorialEnabled && isCraftingItem()) {
            stopHoldingWeaponAnim();
            gameScene.confirm("S_CONFIRM_CANCEL_BUILDING_ITEM", ()=> {
                // Crafting for a customer with an owner: that monster's sprite is told its
                // equipment action failed before crafting is stopped.
                if (craftingItem != null && craftingItem.owner != null) {
                    Monster owner = craftingItem.owner;
                    MonsterSprite mSprite = gameScene.findMonsterSpriteByData(owner);
                    if (mSprite != null) {
                        // stop its equipment action
                        mSprite.notifyEquipmentActionDone(false);
                    } else {
                        logWarning("cannot find monster sprite!");
                    }
                    stopCraftingItem();
                } else if (buildingItem != null) {
                    stopBuildingItem();
                }
            }, ()=> {
                // On decline the tool animation resumes; for building its period is 0.5 s divided
                // by the maker's production speed, for example 0.25 s at speed 2.
                if (bBuildingItem && buildingItem != null) {
                    ItemMakerSprite maker = gameScene.getItemMakerSpriteByItemKind(buildingItem.kind);
                    if (maker != null) {
                        float productionSpeed = maker.dataobj.getProductionSpeed();
                        float duration = 0.5f;
                        duration /= productionSpeed;
                        playHoldingWeaponAnim(duration, false);
                    } else {
                        logWarning("cannot get target maker!");
                    }
                } else {
                    playHoldingWeaponAnim(0.5f, false);
                }
            });
        }
    }

    protected override void didDoubleClick() {
        base.didDoubleClick();
        // A double click has a 15% chance, when actionable in the shop, to drop level-scaled gold
        // and play an annoyed line.
        if (gameScene != null && Utils.chance(15) && isActionable()) {
            int defaultVal = 5;
            int currentLevel = GameData.instance.playerData.level;
            // Example at level 10: factor 1.333, min rounds 3.33 to 3 and max rounds 10 to 10, so
            // gold is drawn by Utils.randomIntWithin(3, 10); at level 30 the factor is 2, giving 5
            // and 15.
            float faresFactor = 1 + (currentLevel / 30f);
            int minRand = Mathf.RoundToInt(defaultVal * 0.5f * faresFactor);
            int maxRand = Mathf.RoundToInt(defaultVal * 1.5f * faresFactor);
            int randomValue = Utils.randomIntWithin(minRand, maxRand);
            dropGold(randomValue, 2f, 1f, 1f, true);

            // show speaking
            bSpeaking = true;
            string text = "S_SPEAK_ANNOYED_" + Utils.randomIntWithin(1, 5);
            speak(text, 1f, true, 2.5f);
            delayProcess(1f, ()=>{
                bSpeaking = false;
            });
        }
    }

    protected override void onTriggerControl(Vector2 targetPos) {
        log("player do something........");
    }

    public void makeUncontrollable() {
        // Stops click walking and replaces any running random-walk loop, so at most one such loop
        // is active.
        disableClickMoving();
        stopProcessRandomMoveRoutine();
        randomMoveCoroutine = processRandomMove();
        StartCoroutine(randomMoveCoroutine);
    }

    public void makeControllable() {
        // Stopping the random walk here does not stop a walk already in progress.
        enableClickMoving();
        stopProcessRandomMoveRoutine();
    }

    public void disableClickMoving() {
        bDisableClickMoving = true;
    }

    public void enableClickMoving() {
        bDisableClickMoving = false;
    }

    public override void activate () {
        base.activate();

        if (adventureScene != null) {
            // The enumerator is reused if one is already stored; deactivate sets it to null, so
            // the next activation creates a fresh one.
            if (periodicCoroutine == null) {
                periodicCoroutine = processPeriodicRoutine(PERIODIC_CHECK_INTERVAL);
            }
            StartCoroutine(periodicCoroutine);
        }

        if (gameScene != null) {
            // Resuming crafting has priority over building; both fail with false if the player is
            // more than 0.3 from the work spot.
            bool bProcedCrafingItem = false;
            if (craftingItem != null) {
                bProcedCrafingItem = startCraftingItem();
            } else if (buildingItem != null) {
                bProcedCrafingItem = startBuildingItem();
            }

            if (!bProcedCrafingItem) {
                // If work could not resume, the player walks back to the target when it is a maker
                // or a waitable equipment piece.
                if (targetObj != null) {
                    ItemMakerSprite maker = targetObj.GetComponent<ItemMakerSprite>();
                    if (maker != null) {
                        moveToTargetObject(targetObj);
                    } else {
                        EquipmentSprite eqs = targetObj.GetComponent<EquipmentSprite>();
                        if (eqs != null && eqs.dataobj.isAbleToBeWaited()) {
                            moveToTargetObject(targetObj);
                        }
                    }
                } else {
                    // error handling...
                    bBuildingItem = false;
                    bCraftingItem = false;
                }
            }
        }
    }

    public override void deactivate () {
        base.deactivate();

        // Resets transient speech and click state so a later activation starts clean.
        bSkipMoving = false;
        bSpeaking = false;
        bAskable = true;
        // Building is interrupted on deactivation and the weapon maker's spark is hidden; the
        // build item and its progress are kept.
        if (bBuildingItem && gameScene != null) {
            bBuildingItem = false;

            gameScene.weaponMaker.hideSpark();
        }

        if (periodicCoroutine != null) {
            StopCoroutine(periodicCoroutine);
            periodicCoroutine = null;
        }
    }

    public override void setFootPos(Vector2 pos) {
        if (this != null && transform != null) {
            // Places the transform at the foot position with a fixed z of 1, ignoring the current
            // z.
            transform.position = new Vector3(pos.x, pos.y, 1);
        }
    }

    #region for adventure scene
    /// <summary>
    /// Runs when an adventure walk ends; the action depends on which component the target object
    /// carries, checked in the order resource, chest, monster.
    /// </summary>
    protected override void decideWhenArriveInAdventure() {
        base.decideWhenArriveInAdventure();

        if (targetObj != null) {
            Vector2 footPos = transform.position;
            Vector2 targetPos = Utils.getColliderPosition(targetObj);

            float dist = Utils.getDistance(footPos, targetPos);
            // Arrival farther than 1.7 from the target's collider does nothing.
            if (dist > 1.7f) {
                logWarning("the distance is too far! it should not happen this...");
                return;
            }

            ResourceObject ro = targetObj.GetComponent<ResourceObject>();
            Chest chest = targetObj.GetComponent<Chest>();
            MonsterSprite targetAlly = targetObj.GetComponent<MonsterSprite>();
            if (ro != null) {
                // Drawn one layer above the resource so the player appears in front of it while
                // gathering.
                int sortingOrder = ro.getSortingOrder() + 1;
                setSortingOrder(sortingOrder);

                startGatheringRes();
            } else if(chest != null) {
                // check direction
                bool bFaceRight = targetPos.x > footPos.x;
                changeDirection(bFaceRight);
                chest.open();
            } else if (targetAlly != null) {
                talkWith(targetAlly, Emotion.Talking);
                // The ally answers one second after the player starts talking; the null check
                // covers an ally destroyed in the meantime.
                delayProcess(1f, ()=>{
                    if (targetAlly != null) {
                        targetAlly.talkWith(this, Emotion.Happy);
                    } else {
                        log("targetAlly is null!");
                    }
                });
            }
        }
    }

    protected override void decideWhenArriveInShop() {
        // Pending crafting wins over building; startBuildingItem also returns false when no build
        // item is set or building is already running.
        bool bProcedCraftingItem = false;
        if (craftingItem != null) {
            bProcedCraftingItem = startCraftingItem();
        } else {
            bProcedCraftingItem = startBuildingItem();
        }

        if (bProcedCraftingItem) {
            return;
        }

        if (targetObj != null) {
            MonsterSprite targetMonster = targetObj.GetComponent<MonsterSprite>();
            if (targetMonster != null) {
                float dist = getDistance(targetObj);
                // A customer waiting on an equipment piece that can be waited on may be reached
                // from 0.5 farther than the normal talking distance.
                float limittedDist = MAX_TALKING_DISTANCE;
                if (targetMonster.isWaitingResponse()) {
                    EquipmentSprite eqs = targetMonster.getTargetEquipment();
                    if (eqs.dataobj.isAbleToBeWaited()) {
                        limittedDist += 0.5f;
                    }
                }

                if (dist < limittedDist) {
                    face(targetMonster);

                    // Three exclusive cases: answer a waiting customer, invite a passer-by who has
                    // not visited the shop, or recommend to a shopper.
                    if (targetMonster.isWaitingResponse()) {
                        targetMonster.processResponse();
                    } else if (targetMonster.isPassingBy() && !targetMonster.dataobj.bVisistedShop) {
                        if (!bSpeaking && bAskable) {
                            bSpeaking = true;
                            bAskable = false;

                            face(targetMonster);

                            // speak invite message
                            string text = "S_SPEAK_INVITE_ENTER_SHOP_" + Utils.randomIntWithin(1, MAX_SERIAL_CLICK_COUNT);
                            speak(text, 1f, true, 2.5f);
                            targetMonster.talking(()=> {
                                bSpeaking = false;

                                // chance to invite
                                int chance = SUCCESS_INVITE_CHANCE;
                                PlayerSkill.Type skillType = PlayerSkill.Type.Speecher;
                                PlayerSkill skill = PlayerSkill.getInstance(skillType);
                                int effectValue = skill.getEffectValue();
                                chance += effectValue;
                                if (Utils.chance(chance)) {
                                    targetMonster.turnBack();
                                    GameData.instance.increaseTotalInvitedCustomers();
                                    gameScene.updatePrizeCupDisplay();
                                }
                            }, true);

                            // New invitations are allowed again three seconds after this one
                            // started, whatever its outcome.
                            delayProcess(3f, ()=>{
                                bAskable = true;
                            });
                        }
                    } else if (targetMonster.isShopping() && !bSpeaking && bAskable) {
                        bSpeaking = true;
                        bAskable = false;

                        face(targetMonster);

                        speak("S_SPEAK_RECOMMEND_ITEM", 1f, true, 2.5f);
                        // The shopper is halted and turned to face the player so the talk plays
                        // before its own routine continues.
                        targetMonster.deactivate();
                        targetMonster.face(this);
                        targetMonster.hideThinkingBubble();

                        // chance to recommend
                        int chance = SUCCESS_RECOMMEND_CHANCE;
                        PlayerSkill.Type skillType = PlayerSkill.Type.Salesman;
                        PlayerSkill skill = PlayerSkill.getInstance(skillType);
                        int effectValue = skill.getEffectValue();
                        chance += effectValue;

                        if (Utils.chance(chance)) {
                            // The accepting customer is stored on the scene, then after one second
                            // the game pauses and opens the item list in recommend mode.
                            gameScene.waitingRecommendMonster = targetMonster;

                            // change to shopping mode
                            targetMonster.talking(()=>{
                                bSpeaking = false;
                                targetMonster.hideThinkingBubble();
                                targetMonster.speak("S_SPEAK_OKAY", 1f, true, 2.5f);
                                delayProcess(1f, ()=>{
                                    gameScene.pause();
                                    gameScene.showAllItemListDlg(ItemInfoDialog.Mode.PickForRecommend);
                                });
                            }, false);
                        } else {
                            targetMonster.talking(()=>{
                                bSpeaking = false;
                                targetMonster.hideThinkingBubble();
                                string txt = "S_SPEAK_COMPLAIN_" + Utils.randomIntWithin(1, 3);
                                targetMonster.speak(txt, 1f, true, 2.5f);
                                // A customer who refuses complains and resumes its own routine
                                // after one second.
                                targetMonster.activateAfter(1f);
                            }, true);
                        }

                        // reset asking for new customer
                        float d = 5f;
                        // Recommendations get a five second cooldown, longer than the three
                        // seconds used for invites.
                        delayProcess(d, ()=>{
                            bAskable = true;
                        });
                    }
                } else {
                    log("distance is too far! " + targetObj + ", distance: " + dist);
                }
            }
        }
    }
    #endregion

    public MonsterSprite getTalkingMonster() {
        // Returns the target's MonsterSprite component, or null when there is no target or the
        // target is not a monster.
        if (targetObj != null) {
            MonsterSprite obj = targetObj.GetComponent<MonsterSprite>();
            return obj;
        }
        return null;
    }

    /// <summary>
    /// Marks the next click handler to skip walking; the flag clears itself after 0.3 seconds if no
    /// click uses it.
    /// </summary>
    public void skipMoving() {
        bSkipMoving = true;
        delayProcess(0.3f, ()=>{
            bSkipMoving = false;
        });
    }

    public void clearTargetObj() {
        targetObj = null;
    }

    public void setClickingObj(GameObject aObj) {
        clickingObj = aObj;
        // Restarts the 0.3 second clearing timer so a second click does not get cut short by the
        // first click's timer.
        if (clearClickingObjectCoroutine != null) {
            StopCoroutine(clearClickingObjectCoroutine);
        }
        clearClickingObjectCoroutine = StartCoroutine(clearClickingObject());
    }

    IEnumerator clearClickingObject() {
        yield return new WaitForSeconds(0.3f);
        clickingObj = null;
    }

    public bool hasClickingObj() {
        return (clickingObj != null);
    }

    public void moveToTalk(MonsterSprite ms) {
        // (-9999, -9999) is a sentinel meaning that the talking spot should be computed from the
        // monster.
        moveToTalk(ms, new Vector2(-9999, -9999));
    }

    public void moveToTalk(MonsterSprite ms, Vector2 targetPos) {
        if (ms != null && ms != this) {
            bool isPlayable = false;
            if (gameScene != null || adventureScene != null) {
                isPlayable = true;
            }
            // Talking walks only happen when a shop or adventure scene is set.
            if (isPlayable) {
                targetObj = ms.gameObject;
                setClickingObj(ms.gameObject);

                Vector2 footPos = transform.position;
                Vector2 targetMonsterFootPos = ms.transform.position;
                // Both coordinates below -9000 mean no explicit spot; the player then stands on
                // the near side of the monster, facing it.
                if (targetPos.x < -9000f && targetPos.y < -9000f) {
                    bool bFaceRight = footPos.x < targetMonsterFootPos.x;
                    targetPos = ms.getTalkingPos(bFaceRight);
                }
                moveTo(targetPos);
            } else {
                logWarning("not proceeded...");
            }
        }
    }

    public override void moveToEquipment(EquipmentSprite eqs, bool bOperate = false) {
        if (eqs != null) {
            // The bOperate argument is ignored; the base is always asked to operate the equipment.
            base.moveToEquipment(eqs, true);

            targetObj = eqs.gameObject;
            setClickingObj(eqs.gameObject);
        } else {
            logWarning("eqs is null!");
        }
    }

    /// <summary>
    /// Chooses a destination from the object's component in the order resource, chest, monster,
    /// item maker, and either walks there or starts the action at once when already close.
    /// </summary>
    public void moveToTargetObject(GameObject obj) {
        targetObj = obj;
        setClickingObj(obj);

        Vector2 footPos = getFootPos();
        if (targetObj != null) {
            ResourceObject ro = targetObj.GetComponent<ResourceObject>();
            Chest chest = targetObj.GetComponent<Chest>();
            MonsterSprite talkingMonster = targetObj.GetComponent<MonsterSprite>();
            ItemMakerSprite maker = targetObj.GetComponent<ItemMakerSprite>();
            if (ro != null) {
                Vector2 targetPos = Utils.getColliderPosition(ro);
                // The side of the resource the player approaches from decides which gather spot is
                // used and which way the player faces.
                bool bFaceRight = footPos.x < targetPos.x;
                Vector2 tmpPos = ro.getGatherPos(bFaceRight);
                float dist = Utils.getDistance(footPos, tmpPos);
                if (dist < GATHERING_RESOURCE_AWAY_DISTANCE) {
                    startGatheringRes();
                } else {
                    moveTo(tmpPos);
                }
            } else if (chest != null) {
                Vector2 targetPos = Utils.getColliderPosition(chest);
                bool bFaceRight = footPos.x < targetPos.x;
                Vector2 tmpPos = chest.getOpenPos(bFaceRight);
                moveTo(tmpPos);
            } else if (talkingMonster != null) {
                // Only allied monsters are walked to; other monsters are ignored without a
                // warning.
                if (talkingMonster.bAlly) {
                    moveToTalk(talkingMonster);
                }
            } else if (maker != null) {
                Vector2 targetPos = maker.getMakingPos();
                float dist = Utils.getDistance(footPos, targetPos);
                // Within 0.3 the player is treated as arrived; bBuildingItem is cleared first
                // because startBuildingItem refuses to start while it is set.
                if (dist > 0.3f) {
                    moveTo(targetPos);
                } else {
                    bBuildingItem = false;
                    stop();
                    onArrive();
                }
            } else {
                logWarning("cannot find any suitable type to process!");
            }
        } else {
            logWarning("target object is null!");
        }
    }

    public override bool moveTo(Vector2 endPos) {
        // Side effects apply only when the base accepts the move: the idle time resets, building
        // is interrupted with its spark hidden, and gathering stops.
        if (base.moveTo(endPos)) {
            idleDuration = 0f;
            if (bBuildingItem && gameScene != null) {
                bBuildingItem = false;
                gameScene.weaponMaker.hideSpark();
            }
            if (bGatheringRes) {
                bGatheringRes = false;
            }
        }
        return false;
    }

    /// <summary>
    /// Called on each tool swing; in the shop it advances building or crafting, and in an adventure
    /// it yields materials while gathering.
    /// </summary>
    protected override void onWaveWeapon(WeaponSprite ws) {
        idleDuration = 0f;

        if (gameScene != null) {
            if (bBuildingItem && buildingItem != null) {
                // Each swing adds 0.07 to 0.10, so a weapon needs 10 to 15 swings; potions double
                // this to 0.14 to 0.20 and need 5 to 8.
                float percent = Utils.randomWithin(BUILDING_ITEM_PRECENTAGE_MIN, BUILDING_ITEM_PRECENTAGE_MAX);
                if (buildingItem.kind == Item.Kind.Potion) {
                    percent *= 2;
                }
                buildingItemPercent += percent;

                ItemMakerSprite maker = gameScene.getTargetMakerByItem(buildingItem);

                string workingMakerId = maker.dataobj.guid;
                // The progress panel is looked up by the maker's guid, the same id used when
                // startBuildingItem showed it.
                GameObject progressBarObject = gameScene.updateCraftingItemPanelWithPercent(workingMakerId, buildingItemPercent);

                if (buildingItem.kind == Item.Kind.Weapon) {
                    gameScene.weaponMaker.showSpark();
                }

                // Finishing notifies the scene before the build state is reset, because
                // stopBuildingItem sets buildingItem to null.
                if (buildingItemPercent >= 1) {
                    gameScene.onFinishBuildingItem(buildingItem, true);
                    stopBuildingItem();
                }
            } else if (bCraftingItem && craftingItem != null) {
                float percent = Utils.randomWithin(BUILDING_ITEM_PRECENTAGE_MIN, BUILDING_ITEM_PRECENTAGE_MAX);
                craftingItemPercent += percent;

                if (operatingEqs != null) {
                    string workingId = operatingEqs.dataobj.guid;
                    GameObject progressBarObject = gameScene.updateCraftingItemPanelWithPercent(workingId, craftingItemPercent);
                    if (progressBarObject != null) {
                        // For enchanting, a magic effect plays on the progress bar and is drawn
                        // three layers above it.
                        if (craftingType == Const.CraftingItemType.EnchantingItem) {
                            GameObject fxObj = playCastMagicAnimation(0.4f);
                            fxObj.transform.position = progressBarObject.transform.position;
                            int sortingOrder = Utils.getSortingOrder(progressBarObject);
                            Utils.setSortingOrder(fxObj, sortingOrder + 3);
                        }
                    }
                } else {
                    logWarning("operatingEqs is null.");
                }

                // The craft type picks the finish handler; operatingEqs is passed along before
                // stopCraftingItem sets it to null.
                if (craftingItemPercent >= 1) {
                    if (craftingType == Const.CraftingItemType.EnchantingItem) {
                        gameScene.onFinishEnchatingItem(craftingItem, operatingEqs, enchantAttrType);
                    } else if (craftingType == Const.CraftingItemType.RepairingItem) {
                        gameScene.onFinishRepairingItem(craftingItem, operatingEqs);
                    } else if (craftingType == Const.CraftingItemType.UpgradingItem) {
                        gameScene.onFinishUpgradingItem(craftingItem, operatingEqs);
                    }
                    stopCraftingItem();
                }
            }
        } else if (adventureScene != null && bGatheringRes) {
            generateMatieral();
        }
    }

    protected override void onMove() {
        base.onMove();
    }

    /// <summary>
    /// Produces one swing's worth of materials from the targeted resource and stops gathering once
    /// it is empty.
    /// </summary>
    void generateMatieral() {
        if (targetObj != null) {
            ResourceObject ro = targetObj.GetComponent<ResourceObject>();
            if (ro != null) {
                if (ro.type == ResourceObject.Type.Tree) {
                    Tree tree = (Tree)ro;
                    tree.shake();
                } else if (ro.type == ResourceObject.Type.Rock) {
                    Rock rock = (Rock)ro;
                    rock.spout();
                }

                // One material per swing, plus one more with a percent chance equal to the
                // Woodcutter or Miner effect value, for example 20 gives 20%.
                int matCount = 1;

                PlayerSkill.Type skillType = PlayerSkill.Type.Unknown;
                if (ro.type == ResourceObject.Type.Tree) {
                    skillType = PlayerSkill.Type.Woodcutter;
                } else if (ro.type == ResourceObject.Type.Rock) {
                    skillType = PlayerSkill.Type.Miner;
                }
                if (skillType != PlayerSkill.Type.Unknown) {
                    PlayerSkill skill = PlayerSkill.getInstance(skillType);
                    int effectValue = skill.getEffectValue();
                    if (Utils.chance(effectValue)) {
                        matCount++;
                    }
                }

                // Materials spawn 0.7 above the resource's bottom center, start with trigger off
                // and jump to random spots.
                Vector3 pos = ro.getCenterBottomPos();
                pos.y += 0.7f;
                for (int i = 0; i < matCount; i++) {
                    ItemMaterial mat = adventureScene.createMaterial(ro.matType, pos);
                    mat.setTriggerFlag(false);
                    mat.initSortingOrder(100);
                    mat.jumpRandomly();
                    playSoundEffect("material_dropped");
                }
                ro.decreaseAmount();
                
                // An empty resource ends gathering, which also puts the tool away.
                if (ro.amount <= 0) {
                    stopGatheringResource();
                }
            }
        }
    }

    public void setOperatingEquipment(EquipmentSprite eqs) {
        operatingEqs = eqs;
    }

    public EquipmentSprite getOperatingEquipment() {
        return operatingEqs;
    }

    /// <summary>
    /// Only records the job; startCraftingItem also needs setOperatingEquipment and the player to
    /// stand at the equipment's operate spot.
    /// </summary>
    public void setCraftingItem(Item aItem, Const.CraftingItemType aType, ItemAttr.Type attrType = ItemAttr.Type.Unknown) {
        craftingItem = aItem;
        craftingType = aType;
        enchantAttrType = attrType;
    }

    public bool startCraftingItem() {
        if (craftingItem != null && operatingEqs != null) {
            face(operatingEqs.gameObject);

            Vector2 footPos = getFootPos();
            Vector2 targetPos = operatingEqs.getOperatePos();
            float dist = Utils.getDistance(footPos, targetPos);
            // The player must be within 0.3 of the equipment's operate position; otherwise nothing
            // starts and the caller gets false.
            if (dist > 0.3f) {
                log("distance is too far... " + dist);
                return false;
            }

            bCraftingItem = true;

            Vector3 pos = operatingEqs.transform.position;
            pos.y += 0.2f;

            string objId = operatingEqs.dataobj.guid;
            // The panel is keyed by the equipment's guid so onWaveWeapon and stopCraftingItem can
            // find it again.
            gameScene.showCraftingItemPanel(craftingItem, pos, objId, craftingType, operatingEqs.gameObject);

            take();

            // Each craft type has its own tool: wand for enchanting, pliers for repairing, advance
            // hammer for upgrading.
            BossItem.Type bossItemType = BossItem.Type.Unknown;
            if (craftingType == Const.CraftingItemType.EnchantingItem) {
                bossItemType = BossItem.Type.Wand;
            } else if (craftingType == Const.CraftingItemType.RepairingItem) {
                bossItemType = BossItem.Type.Pliers;
            } else if (craftingType == Const.CraftingItemType.UpgradingItem) {
                bossItemType = BossItem.Type.AdvanceHammer;
            }

            if (bossItemType != BossItem.Type.Unknown) {
                // An already held item is kept, with no new tool and no restarted animation, and
                // the call still reports success.
                if (holdingItem == null) {
                    take();
                    createHoldingTool(bossItemType);
                    playHoldingWeaponAnim(0.5f, false);
                }
                return true;
            } else {
                logWarning("cannot find suitable tool.");
            }
        } else {
            logWarning("cannot get crafting item or operating equipment.");
        }

        return false;
    }

    public void setBuildingItem(Item item) {
        buildingItem = item;
    }

    /// <summary>
    /// Starts building only in an unpaused shop with a build item set and no build already running,
    /// and only within 0.3 of the maker's making spot.
    /// </summary>
    public bool startBuildingItem() {
        if (gameScene != null && !gameScene.isPaused() && buildingItem != null && !bBuildingItem) {
            ItemMakerSprite maker = gameScene.getTargetMakerByItem(buildingItem);
            if (maker != null) {
                Vector2 footPos = getFootPos();
                // If no maker is found the sentinel position makes the distance check fail, so
                // building does not start.
                Vector2 targetPos = new Vector2(-9999, -9999);
                float productionSpeed = 1f;

                ItemMakerSprite operatingMaker = gameScene.getTargetMakerByItem(buildingItem);
                if (operatingMaker != null) {                
                    targetPos = operatingMaker.getMakingPos();
                    productionSpeed = operatingMaker.dataobj.getProductionSpeed();
                } else {
                    logWarning("cannot get target maker!");
                }
                float dist = Utils.getDistance(footPos, targetPos);
                if (dist > 0.3f) {
                    log("distance is too far... " + dist);
                    return false;
                }

                // show crafting item panel
                Vector2 pos = maker.getCenterBottomPos();
                pos.y = BUILDING_ITEM_POS_Y;

                bBuildingItem = true;

                string objId = maker.dataobj.guid;

                gameScene.showCraftingItemPanel(buildingItem, pos, objId, Const.CraftingItemType.BuildingItem, this.gameObject);

                BossItem.Type bossItemType = BossItem.Type.Unknown;
                // The item kind picks the tool and facing: weapons use a hammer facing left, armor
                // a knife, potions a stick facing right.
                switch (buildingItem.kind) {
                    case Item.Kind.Weapon:
                        changeDirection(false);
                        bossItemType = BossItem.Type.Hammer;
                        break;
                    case Item.Kind.Armor:
                        bossItemType = BossItem.Type.Knife;
                        break;
                    case Item.Kind.Potion:
                        changeDirection(true);
                        bossItemType = BossItem.Type.Stick;
                        break;
                }

                if (bossItemType != BossItem.Type.Unknown) {
                    if (holdingItem == null) {
                        take();
                        createHoldingTool(bossItemType);

                        float duration = 0.5f;
                        // Faster makers give a shorter swing period, for example speed 2 gives
                        // 0.25 s between swings.
                        duration /= productionSpeed;
                        playHoldingWeaponAnim(duration, false, BUILDING_ITEM_DELAY);
                    }
                    return true;
                } else {
                    logWarning("cannot find suitable tool.");
                }
            } else {
                logWarning("cannot find target maker...");
            }
        }

        return false;
    }

    /// <summary>
    /// Expects gameScene to be set; it hides the build panel, clears progress and the build item,
    /// and returns the player to idle.
    /// </summary>
    public void stopBuildingItem() {
        if (buildingItem != null) {
            ItemMakerSprite maker = gameScene.getItemMakerSpriteByItemKind(buildingItem.kind);
            if (maker != null) {
                string objId = maker.dataobj.guid;
                gameScene.hideCraftingItemPanel(objId);
            }
        }

        bBuildingItem = false;
        buildingItemPercent = 0f;
        buildingItem = null;

        stopHoldingWeaponAnim();

        gameScene.weaponMaker.hideSpark();

        idle();
    }

    /// <summary>
    /// Also sets operatingEqs to null, so the next craft needs setOperatingEquipment again.
    /// </summary>
    public void stopCraftingItem() {
        if (operatingEqs != null) {
            string objId = operatingEqs.dataobj.guid;
            gameScene.hideCraftingItemPanel(objId);
        }

        bCraftingItem = false;
        craftingItemPercent = 0f;
        craftingItem = null;

        enchantAttrType = ItemAttr.Type.Unknown;

        stopHoldingWeaponAnim();

        operatingEqs = null;

        idle();
    }

    public void stopGatheringResource() {
        bGatheringRes = false;
        
        // The tool is hidden only if one is held; idle() always runs.
        if (holdingItem != null) {
            stopHoldingWeaponAnim();
            hideHoldingItem();
        }
        
        idle();
    }

    public void resetBuildingItemPercent() {
        buildingItemPercent = 0f;
    }

    public bool hasBuildingItem() {
        return (buildingItem != null);
    }

    public Item getBuildingItem() {
        return buildingItem;
    }

    public bool isBuildingItem() {
        return bBuildingItem;
    }

    /// <summary>
    /// When already gathering, a repeat call produces one batch of materials at once before the
    /// tool check.
    /// </summary>
    public void startGatheringRes() {
        if (targetObj == null) {
            logWarning("there is no target object!");
            return;
        }

        face(targetObj);

        if (bGatheringRes) {
            generateMatieral();
        }

        ResourceObject ro = targetObj.GetComponent<ResourceObject>();
        if (ro != null && ro.amount > 0) {
            // The resource type picks the tool, an axe for trees and a pickaxe for rocks; with a
            // tool already in hand nothing new is created.
            if (holdingItem == null) {
                ResourceObject.Type resType = ro.type;
                BossItem.Type bossItemType = BossItem.Type.Unknown;
                if (resType == ResourceObject.Type.Tree) {
                    bossItemType = BossItem.Type.Axe;
                } else if (resType == ResourceObject.Type.Rock) {
                    bossItemType = BossItem.Type.Pickaxe;
                }

                if (bossItemType != BossItem.Type.Unknown) {
                    take();
                    createHoldingTool(bossItemType);
                    playHoldingWeaponAnim(0.5f, false);
                }
            }

            bGatheringRes = true;
        } else {
            logWarning("there is not resource!");
            idle();
        }
    }    

    void adjustWalkSpeed() {
    }

    public void resetWalkSpeed() {
        // Adventure and shop speeds are currently equal; accelerate is added before setWalkSpeed
        // applies the bonuses.
        float speed = (adventureScene != null) ? STANDARD_SPEED_ADVENTURE : STANDARD_SPEED;
        speed += accelerate;
        setWalkSpeed(speed);
    }

    public override void setWalkSpeed(float speed) {
        PlayerSkill.Type type = PlayerSkill.Type.Adventurer;
        PlayerSkill stat = PlayerSkill.getInstance(type);
        // Example: speed 1.3, Adventurer factor 0.2 and a SpeedAura with 30 working points give
        // 1.3 + 0.2 + 0.3 = 1.8.
        float effectFactor = stat.getEffectFactor();
        float adjustedSpeed = speed + effectFactor;

        float additionalSpeed = 0;
        if (dataobj.hasEffect(Effect.Type.SpeedAura)) {
            Effect eff = dataobj.getEffect(Effect.Type.SpeedAura);
            additionalSpeed = eff.workingPoints / 100.0f;
            adjustedSpeed += additionalSpeed;
        }

        base.setWalkSpeed(adjustedSpeed);
    }

    /// <summary>
    /// In the shop, a blocked move shows a message and plays the error sound; adventures only get
    /// the base behaviour.
    /// </summary>
    protected override void onCantMove() {
        base.onCantMove();

        if (gameScene != null) {
            gameScene.growl("S_GROWL_CANT_MOVE");
            SoundManager.playError();
        }
    }

    public void comprehend() {
        // After a short delay, plays the take animation, sound and an effect object; the
        // animation's completion callback destroys that effect.
        delayProcess(0.03f, ()=>{
            playTakeAnim(delegate {
                Transform tr = specialIconsPanel.transform.Find("anim_comprehend");
                if (tr != null) {
                    Destroy(tr.gameObject);
                }
            });

            SoundManager.play("comprehend_item");

            GameObject prefab = Resources.Load("Prefabs/anim_comprehend", typeof(GameObject)) as GameObject;
            if (prefab != null) {
                GameObject obj = Instantiate(prefab);
                // The fixed name lets the completion callback find and destroy the object through
                // specialIconsPanel.
                obj.name = "anim_comprehend";
                obj.transform.SetParent(specialIconsPanel.transform);
                obj.transform.localPosition = new Vector2(0, 0.13f);
                int sortingOrder = getCanvasSortingOrder();
                Utils.setSortingOrder(obj, sortingOrder+1);
            }

            if (gameScene != null) {
                gameScene.growl("S_GROWL_COMPREHEND_ITEM");
            }
        });
    }

    /// <summary>
    /// Does nothing until a scene assigns onRemoveFogCB.
    /// </summary>
    void removeNearbyFog() {
        if (onRemoveFogCB != null) {
            Vector2 pos = getActualCenter();
            onRemoveFogCB(pos);
        }
    }

    /// <summary>
    /// Damage only applies in an adventure; in the shop the call does nothing.
    /// </summary>
    public override void hurt(int dmg, MonsterSprite attacker, bool bCritical = false) {
        if (adventureScene == null) {
            return;
        }

        base.hurt(dmg, attacker, bCritical);

        // 1% ~ 3%
        int playerMoney = GameData.instance.playerData.money;
        // Loss is 1% to 3% of current money, capped at 500; for example 10,000 money gives a draw
        // between 100 and 300, while 50,000 gives at least 500 and is capped to 500.
        int minDropMoney = (int)(playerMoney * 0.01f);
        int maxDropMoney = (int)(playerMoney * 0.03f);
        int randVal = Utils.randomIntWithin(minDropMoney, maxDropMoney);
        if (randVal > MAX_DROP_MONEY) {
            randVal = MAX_DROP_MONEY;
        }
        // Small balances can round both bounds to 0, in which case no money is lost or dropped.
        if (randVal > 0) {
            GameData.instance.playerData.decreaseMoney(randVal);
            adventureScene.showPlayerInfo(true);
            Gold tmpGold = dropGold(randVal, 1.5f, 0.3f, 0.3f, true);
            if (tmpGold != null) {
                // The dropped gold stays half transparent and cannot be picked up for three
                // seconds, then becomes solid and collectable.
                tmpGold.bAutoSetTriggerFlag = false;
                Utils.setOpacity(tmpGold.gameObject, 0.5f);
                delayProcess(3f, ()=>{
                    tmpGold.setTriggerFlag(true);
                    Utils.setOpacity(tmpGold.gameObject, 1f);
                });
            }
        }

        // Getting hit interrupts gathering.
        stopGatheringResource();

        if (adventureScene != null) {
            adventureScene.bloodyMask.SetActive(true);
            // The blood overlay flashes for 0.1 seconds.
            Utils.delayProcess(0.1f, ()=>{
                adventureScene.bloodyMask.SetActive(false);
            });
        }
    }

    public Gold bribe() {
        if (adventureScene == null) {
            return null;
        }

        // 2%
        int playerMoney = GameData.instance.playerData.money;
        // Bribe is 2% of money, capped at 500: 10,000 gives 200 and 40,000 gives 800, which is
        // capped to 500; below 50 money the result is 0 and null is returned.
        int bribeMoney = (int)(playerMoney * 0.02f);
        if (bribeMoney > MAX_DROP_MONEY) {
            bribeMoney = MAX_DROP_MONEY;
        }
        if (bribeMoney > 0) {
            GameData.instance.playerData.decreaseMoney(bribeMoney);
            adventureScene.showPlayerInfo(true);

            Gold tmpGold = Gold.getInstance(bribeMoney);
            if (tmpGold != null) {
                tmpGold.setTriggerFlag(false);
                tmpGold.adventureScene = adventureScene;
                tmpGold.transform.SetParent(adventureScene.getObjectLayer());

                // The bribe coin is shown at half scale with its own sprite and drawn ten layers
                // above the player.
                tmpGold.transform.localScale = new Vector2(0.5f, 0.5f);

                Sprite goldSprite = Utils.getSpriteFromSheet("bribe");
                Utils.changeSprite(tmpGold, goldSprite);

                Vector2 footPos = getFootPos();
                Vector2 bSize = Utils.getBoundarySize(tmpGold);
                footPos.y += bSize.y/2f;
                tmpGold.transform.position = footPos;
                tmpGold.initSortingOrder();
                int sortingOrder = getSortingOrder();
                Utils.setSortingOrder(tmpGold, sortingOrder + 10);

                Const.Direction dir = (bFaceRight)? Const.Direction.Right : Const.Direction.Left;
                tmpGold.jumpByDirection(dir, 0.5f);
                // Flagged for enemies and created with trigger off, so the player's own pickup
                // logic is not set up for it.
                tmpGold.bForEnemy = true;

                SoundManager.playJump();
                return tmpGold;
            }
        }

        return null;
    }

    protected override Gold dropGold(int value, float jumpPower = 1f, float offsetXRange = 0.3f, float offsetYRange = 0.3f, bool bPlaySoundEffect = true) {
        Gold tmpGold = base.dropGold(value, jumpPower, offsetXRange, offsetYRange, bPlaySoundEffect);
        if (tmpGold != null) {
            // Marks every coin dropped by the player so other code can tell it apart from monster
            // drops.
            tmpGold.bFromPlayer = true;
            return tmpGold;
        }
        return null;
    }

    public GameObject createTotem() {
        // decrease 25% hp
        int dmg = dataobj.maxHp / 4;
        if (dataobj.hp > dmg) {
            dataobj.hp -= dmg;
            showHealthBar(true);
            playSoundEffect("attack_punch");
            showFlyingDamage(dmg);

            GameObject prefab = Resources.Load("Prefabs/Totem", typeof(GameObject)) as GameObject;
            if (prefab != null) {
                GameObject obj = Instantiate(prefab);
                obj.name = "Totem";
                // Assumes an adventure scene, since the totem is placed on its object layer.
                obj.transform.SetParent(adventureScene.getObjectLayer());

                Vector2 bSize = Utils.getBoundarySize(obj);
                Vector2 footPos = getFootPos();
                footPos.y += bSize.y/2f;
                obj.transform.position = footPos;

                int sortingOrder = getSortingOrder();
                Utils.setSortingOrder(obj, sortingOrder + 10);

                MyObject myObj = obj.GetComponent<MyObject>();
                Const.Direction dir = (bFaceRight) ? Const.Direction.Right : Const.Direction.Left;
                myObj.jumpByDirection(dir, 0.5f);
                // When the jump ends, the totem's child named "Particle Effect" is switched on and
                // its sorting order is set from its new position.
                myObj.onJumpCB = (MyObject newObj)=>{
                    GameObject targetObj = newObj.transform.Find("Particle Effect").gameObject;
                    targetObj.SetActive(true);
                    newObj.initSortingOrder();
                };

                SoundManager.playJump();

                return obj;
            } else {
                logWarning("cannot get prefab!");
            }
        } else {
            adventureScene.growl("S_GROWL_GOBLIN_LOW_HP");
            SoundManager.playError();
        }

        return null;
    }

    /// <summary>
    /// The list allows duplicates; the return value is the new companion count.
    /// </summary>
    public int addCompanion(MonsterSprite ms) {
        companions.Add(ms);
        return companions.Count;
    }

    /// <summary>
    /// Removes one occurrence if present and returns the count afterwards.
    /// </summary>
    public int removeCompanion(MonsterSprite ms) {
        companions.Remove(ms);
        return companions.Count;
    }

    public static string getSkillName(Skill skill) {
        // The skill argument is not used; every skill maps to the same localized string.
        return Utils.getString("S_PLAYER_SKILL_1");
    }

    public override bool increaseExp(int val) {
        // The info panel of whichever scene is set is refreshed only when the base reports true.
        if (base.increaseExp(val)) {
            if (adventureScene != null) {
                adventureScene.showPlayerInfo(true);
            } else if (gameScene != null) {
                gameScene.showPlayerInfo(true);
            }
            return true;
        }
        return false;
    }

    public override void levelUp() {
        base.levelUp();
        // Each level up grants one skill point and, in the shop, refreshes the toolbar.
        GameData.instance.increaseSkillPoints();
        if (gameScene != null) {
            gameScene.updateToolbar();
        }
    }

    IEnumerator testing_startOperating() {
        take();
        float interval = 0.5f;
        if (holdingItem == null) {
            createHoldingTool(BossItem.Type.Hammer);
            playHoldingWeaponAnim(interval, false);
        }

        // Swings a hammer until elapsedOperatingTime reaches 10 seconds in 0.5 second steps, which
        // is 20 steps from 0, then destroys the tool and resets the timer.
        while(elapsedOperatingTime < IDLE_CEHCK_DURATION) {
            yield return new WaitForSeconds(interval);
            elapsedOperatingTime += interval;
        }

        if (holdingItem != null) {
            Destroy(holdingItem);
            holdingItem = null;
        }
        elapsedOperatingTime = 0f;

        yield return null;
    }

    protected override void testing() {
        base.testing();
    }
}
