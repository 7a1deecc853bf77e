/*
 * Drives one on-screen creature, drawn from separate head, body, hands and legs sprites, through
 * three scene modes: an adventure combat loop, a shop-customer state machine and a market walk.
 * activate() starts a one-second tick coroutine and the next-action coroutine of whichever scene
 * reference is set. Movement goes through the PolyNavAgent, whose events call onMove, onTurning,
 * onArrive and onCantMove; onArrive hands off to decideWhenArriveIn*, which usually schedules the
 * next action again. The Monster in dataobj, targetEnemy, targetEquipment, the waiting flags and
 * the stored coroutine handles are shared by all of these paths. initWithType or initWithData must
 * run before Start and activate, because both read dataobj without a null check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MonsterSprite : MyObject
{
	public const bool TESTING_DRAGGING_ARROW = true;
	public const bool SHOW_CHECK_POINT = false;
	/// <summary>
	/// Transform scale that counts as a display factor of 1. createHoldingItem and
	/// processChangeSizeRoutine divide localScale.x by it, so a creature at scale 1.35 gets factor
	/// 1.5 and its held item offsets grow to match.
	/// </summary>
	public const float DEFAULT_SCALE = 0.9f;
	public const int SORTING_ORDER_OFFSET = 1;
	public const float PROCESS_ACTION_DELAY = 2.0f;
	/// <summary>
	/// Delay the shop routine waits before it acts, and also its trailing wait, when it is
	/// restarted by reProcessNextActionRoutine, scheduleCancelWaiting or talking.
	/// </summary>
	public const float PROCESS_ACTION_IN_SHOP_DELAY = 0.7f;
	/// <summary>
	/// Seconds the adventure loop pauses after a stunned, frightened, potion or wandering step, and
	/// the interval between moveTo calls in the market loop.
	/// </summary>
	public const float WALK_DELAY = 1.0f;
	public const float DRINK_DELAY = 1.0f;
	/// <summary>
	/// Pause after a successful magic cast in the adventure loop, so the cast animation (destroyed
	/// after 0.7 s) finishes before the next decision.
	/// </summary>
	public const float CAST_MAGIC_DELAY = 0.7f;
	/// <summary>
	/// Period of the enemy scan in Update and the wait after each chase step in the adventure loop.
	/// </summary>
	public const float TRACE_ENEMY_DELAY = 0.35f;
	/// <summary>
	/// Critical hits multiply damage by this and round, so 7 damage becomes 21.
	/// </summary>
	public const float CRITICAL_HIT_FACTOR = 3f;
	public const float ATTACK_INTERVAL = 1f;

    /// <summary>
    /// Base seconds a customer waits at a counter or service station before giving up.
    /// getWaitingRemainTime halves it for rush customers and stretches it by the Calm player skill.
    /// </summary>
    public const float WAIT_RESPONSE_TIME = 20.0f;
	public const float THINKING_WAIT_TIME = 4f;
	public const int RETRY_MOVE_TO_COUNT = 12;
	/// <summary>
	/// Divisor applied to the waiting time of customers with bRush set.
	/// </summary>
	public const float RUSH_FACTOR = 2f;

	/// <summary>
	/// Radius used by detectEnemy when it searches for hostile targets.
	/// </summary>
	public const float DETECT_ENEMY_RANGE = 4f;
	public const float DETECT_NEARBY_RANGE = 0.5f;
	/// <summary>
	/// Radius within which friendly targets, including dead ones, are considered for healing or
	/// resurrection magic.
	/// </summary>
	public const float CAST_POSITIVE_MAGIC_DETECT_RANGE = 3f;
	/// <summary>
	/// Radius within which hostile targets are counted before a destructive area spell is cast.
	/// </summary>
	public const float CAST_DESTRUCTIVE_MAGIC_DETECT_RANGE = 4f;
	/// <summary>
	/// Dead creatures get their sorting order lowered by this so living ones draw over corpses; the
	/// dead shadow sits the same amount below the body.
	/// </summary>
	public const int SORTING_ORDER_OFFSET_DEAD = 200;
	public const float SOUND_EFFECT_OFFSET = 0.3f;

	/// <summary>
	/// Length of one thinking pause: the bubble duration in thinkSerially, the time bThinking stays
	/// set in processThinkRoutine and the idle time in talking.
	/// </summary>
	public const float THINK_DURATION = 2.5f;
	/// <summary>
	/// Distance under which onResponse lets the player talk to the customer at once instead of
	/// walking over first.
	/// </summary>
	public const float MAX_TALKING_DISTANCE = 1.2f;

	/// <summary>
	/// Longest single chase step made by getTargetMonsterNearPos; melee reach in
	/// isWithinHurtTargetDistance is this plus 0.5.
	/// </summary>
	public const float MAX_MOVE_DISTANCE = 1.0f;
	public const float SPEAKING_DEFAULT_DURATION = 2.5f;
	public const float TAKE_ANIMATION_DURATION = 2.0f;
	public const float EQUIPMENT_AWAY_DISANCE = 0.3f;
	/// <summary>
	/// Scales a weapon's attackRange into the chase range of the adventure loop; the same value is
	/// reused as the depth of the response area and the enlarged money-eye scale.
	/// </summary>
	const float ATTACK_RANGE_FACTOR = 0.6f;
	/// <summary>
	/// The normal shadow is drawn this many orders below the creature's base order.
	/// </summary>
	const int SHADOW_Z_OFFSET = 100;

	/// <summary>
	/// Chance values for the random decisions below, each passed to chance() or Utils.chance().
	/// This one decides whether a human is lured by dropped gold in attractByMoney.
	/// </summary>
	const int BRIBE_CHANCE = 70;
	/// <summary>
	/// Base chance of a passer-by entering the shop, adjusted by reviews and promotions in
	/// willEnterShop; hurt also uses it as the divisor for experience gained from taking damage.
	/// </summary>
	const int ENTER_SHOP_CHANCE = 20;
	const int CONTINUE_SHOPPING_CHANCE = 40;
	/// <summary>
	/// Chance per tick that an entering shop customer picks a wished item and starts thinking about
	/// it.
	/// </summary>
	const int THINKING_CHANCE = 7;
	const int DRINK_POTION_CHANCE = 80;
	const int CAST_SKILL_CHANCE = 70;
	const int CAST_MAGIC_CHANCE = 70;
	
	/// <summary>
	/// Each value maps to one emotion sprite in showEmotion, shown inside the dialogue node.
	/// </summary>
	public enum Emotion
	{
		Happy,
		Talking,
		Surprise,
		Disappoint,
		Angry
	}

	/// <summary>
	/// Only VIP is defined; showSign shows it in gold on lblSign for customers.
	/// </summary>
	public enum Sign
	{
		VIP,
	}

    /// <summary>
    /// Current body pose. checkAnimStatus compares it with the next pose to undo sprite swaps, and
    /// setSortingOrder draws legs above the body only while walking.
    /// </summary>
    public enum AnimStatus
	{
		Stand,
		Idle,
		Walk,
		Take,
		Dead
	}

	/// <summary>
	/// Starting tint of the checkout bubble; Update fades its green and blue channels toward 64 as
	/// the wait runs out.
	/// </summary>
	Color32 CHECKOUT_DIALOG_COLOR = new Color32(255, 230, 107, 255);

	public delegate List<MonsterSprite> GetMonstersDelagte();
	public delegate Player GetPlayerDelegate();
	public delegate void OnJoinDelegate(MonsterSprite m);
	public delegate void OnHurtDelegate(MonsterSprite m, int dmg);
	public delegate void OnDeadDelegate(MonsterSprite m);
	public delegate void OnRemoveDelegate(MonsterSprite m);
	public delegate void OnArriveDelegate(MonsterSprite m);
	protected delegate void WaitCallback();

    public GetMonstersDelagte getMonstersCB = null;
	public GetMonstersDelagte getHumansCB = null;
	public GetPlayerDelegate getPlayerCB = null;
	/// <summary>
	/// Hooks set by the owning scene: onJoinCB fires in talkWith, onHurtCB in hurt, onDeadCB
	/// shortly after death, onRemoveCB when a shop customer finishes or a market creature reaches
	/// its spawn area, and onArriveCB on every navigation arrival.
	/// </summary>
	public OnJoinDelegate onJoinCB = null;
	public OnHurtDelegate onHurtCB = null;
	public OnDeadDelegate onDeadCB = null;
	public OnRemoveDelegate onRemoveCB = null;
	public OnArriveDelegate onArriveCB = null;
	/// <summary>
	/// (-9999, -9999) marks an unset pivot; moveRandom only wanders around the pivot when both
	/// coordinates are above that value. The Hold command, followBoss and resetPivotPos set it.
	/// </summary>
	[HideInInspector] public Vector2 pivotPos = new Vector2(-9999f, -9999f);
	/// <summary>
	/// The scene this creature lives in; methods branch on which reference is non-null, so only one
	/// of the three is expected to be set.
	/// </summary>
	[HideInInspector] public GameScene gameScene = null;
	[HideInInspector] public AdventureScene adventureScene = null;
	[HideInInspector] public MarketScene marketScene = null;

	public Canvas canvas = null;
	public GameObject dialogue = null;
	public GameObject lblSign = null;
	public GameObject specialIconsPanel = null;
	public GameObject effectPanel = null;
	public GameObject stuffPanel = null;
	public GameObject healthBar = null;
	[HideInInspector] public GameObject thinkingBubble = null;
	public GameObject deadFace = null;
	public GameObject head = null;
	public GameObject body = null;
	public GameObject hands = null;
	public GameObject legs = null;
	public GameObject shadow = null;
	public GameObject deadShadow = null;
	public GameObject moneyEyes = null;
	/// <summary>
	/// Player this companion follows; set in assignBoss and read by getFollowPos.
	/// </summary>
	[HideInInspector] public Player boss = null;
	/// <summary>
	/// Creature that summoned this one; kills and damage by a summon are credited to it in
	/// checkDead and hurt.
	/// </summary>
	[HideInInspector] public MonsterSprite summoner = null;
	[HideInInspector] public Monster dataobj = null;
	/// <summary>
	/// Seconds left for a summoned creature; tick lowers it by one and calls removeSelf at zero.
	/// </summary>
	[HideInInspector] public int summonedRemainTime;
	[HideInInspector] public string attackSoundName;
	[HideInInspector] public MonsterSprite targetEnemy = null;
	/// <summary>
	/// Damage dealt to this creature per attacking monster, with summons counted under their
	/// summoner. checkDead splits experience and money by these shares; when null, no damage is
	/// tracked.
	/// </summary>
	[HideInInspector] public Dictionary<MonsterSprite, int> hurtDic = null;
	/// <summary>
	/// Gate for all autonomous behavior; activate and deactivate only act when this changes, and
	/// isActionable requires it.
	/// </summary>
	[HideInInspector] public bool bActive = false;
	[HideInInspector] public bool bHuman = false;
	/// <summary>
	/// While set, isActionable is false, so the creature does nothing until talkWith converts it
	/// into a companion.
	/// </summary>
	[HideInInspector] public bool bAlly = false;
	[HideInInspector] public bool bSummoned = false;
	/// <summary>
	/// Illusion copies: they wander instead of fighting, get no regeneration in tick and lose no
	/// item durability when hurt.
	/// </summary>
	[HideInInspector] public bool bFake = false;
	[HideInInspector] public bool bTransform = false;
	[HideInInspector] public bool bGaint = false;
	/// <summary>
	/// Set during drinking, resizing, reshaping, resurrection and guardian animations so
	/// isAttackable returns false while the creature is deactivated.
	/// </summary>
	[HideInInspector] public bool bInvincible = false;
	[HideInInspector] protected bool bFaceRight = false;
	[HideInInspector] public bool bMoving = false;
	[HideInInspector] protected bool bThinking = false;
	/// <summary>
	/// Ensures the surprise emotion plays once per encounter; reset when a scan finds no enemy.
	/// </summary>
	protected bool bSurprised = false;

	/// <summary>
	/// bWaitingResponse is set while a customer shows a waiting bubble; bHasResponsed blocks a
	/// second waiting bubble after the player has answered, until cleared.
	/// </summary>
	protected bool bWaitingResponse = false;
	protected bool bHasResponsed = false;
    /// <summary>
    /// Navigation agent cached in Awake; its events drive the walk animation, facing and arrival
    /// logic.
    /// </summary>
    protected PolyNavAgent _agent;
	/// <summary>
	/// Alpha applied whenever a part sprite is recolored by the restore and change sprite methods,
	/// so fades survive sprite swaps.
	/// </summary>
	protected float opacity = 1.0f;
	protected Item wishedItem = null;
	/// <summary>
	/// Stored coroutine handles, kept so an earlier run can be stopped before a new one starts or
	/// when the creature is deactivated.
	/// </summary>
	protected IEnumerator nextActionInAdventureCoroutine = null;
	protected IEnumerator nextActionInShopCoroutine = null;
	protected IEnumerator nextActionInMarketCoroutine = null;
	protected IEnumerator tickCoroutine = null;
	protected IEnumerator periodicCoroutine = null;
	protected IEnumerator hideHpbarCoroutine = null;
	protected IEnumerator punchCoroutine = null;
	protected IEnumerator takeAnimCoroutine = null;
	protected IEnumerator willCancelWaitingResponseCoroutine = null;
	protected IEnumerator willThinkCoroutine = null;
	protected IEnumerator operatingCoroutine = null;
	protected IEnumerator willCreateDraggingArrowCoroutine = null;
	protected GameObject holdingItem = null;

	protected Vector2 destinationPos = Vector2.zero;
	protected Monster orgDataobj = null;
	protected float movingDuration = 0f;
	protected float detectEnemyDuration = 0f;
	/// <summary>
	/// Counts seconds since the tick coroutine started, whether or not the creature could act; tick
	/// uses it for the extra mana point every five seconds.
	/// </summary>
	protected int tickCount = 0;
    /// <summary>
    /// Seconds left before another magic cast or skill use; tick lowers each by one down to zero.
    /// </summary>
    protected int magicCooldown = 0;
    protected int skillCooldown = 0;
	/// <summary>
	/// Equipment already visited by this customer; goShopping removes these from its candidates so
	/// the customer moves on. Created in Start.
	/// </summary>
	protected List<EquipmentSprite> browsedEquipments;
	/// <summary>
	/// Request to restart the adventure loop, consumed by Update on the next frame instead of by a
	/// coroutine.
	/// </summary>
	protected bool bReProcessAction = false;
	/// <summary>
	/// Cleared by hideThinkingBubble so the pending refreshes scheduled by thinkSerially do
	/// nothing.
	/// </summary>
	protected bool bThinkingSerially = false;
	protected Coroutine autoHideThinkCoroutine = null;
	protected Coroutine autoHideSpeakCoroutine = null;
	protected float elapsedWaitingTime = 0f;
	/// <summary>
	/// Seconds spent in the current operating session; sessions end at 10 seconds.
	/// </summary>
	protected float elapsedOperatingTime = 0f;
	protected EquipmentSprite targetEquipment = null;
	/// <summary>
	/// Set when the player drags a command onto this creature or when gold lures it; Update then
	/// skips enemy scanning and the adventure loop exits until onArrive clears it.
	/// </summary>
	protected bool bControlling = false;
	protected bool bOperating = false; // in training event.
	/// <summary>
	/// Last destination given to moveTo; reused after a thinking pause and by activate when a
	/// controlled move was interrupted.
	/// </summary>
	protected Vector2 orgTargetPos = Vector2.zero;
    /// <summary>
    /// Position of this companion relative to its boss, one of eight slots chosen by
    /// initFollowOffset.
    /// </summary>
    protected Vector2 followOffset = Vector2.zero;
	protected Vector2 mouseDownPos = Vector2.zero;
	Item diyItem = null;
	/// <summary>
	/// Rest positions of the parts, captured in init; idle bobbing offsets from these and
	/// checkAnimStatus restores them.
	/// </summary>
	Vector2 orgHeadPos = Vector2.zero;
	Vector2 orgBodyPos = Vector2.zero;
	Vector2 orgHandsPos = Vector2.zero;
	Vector2 orgLegsPos = Vector2.zero;
	AnimStatus animStatus = AnimStatus.Stand;
	/// <summary>
	/// Frame counter shared by the idle loop (0 to 2) and the walk loop (0 to 1); a new loop
	/// continues from whatever value the last one left.
	/// </summary>
	int animState = 0;
	IEnumerator currAnimCoroutine = null;

	protected int testingIndex = 0;
  
	/// <summary>
	/// Subscribes to the navigation events and hides the health bar, dialogue and sign without
	/// fading, so nothing shows before the creature is set up.
	/// </summary>
	protected override void Awake() 
    {
		base.Awake();
		_bDetectClickingByCheckMousePos = true;

        _agent = GetComponent<PolyNavAgent>();
        if (_agent != null)
        {
            // Navigation start plays the walk pose, arrival runs the scene decision, each waypoint
            // updates facing and an invalid destination falls back to idling.
            _agent.OnNavigationStarted += onMove;
            _agent.OnDestinationReached += onArrive;
            _agent.OnNavigationPointReached += onTurning;
            _agent.OnDestinationInvalid += onCantMove;
        }
        
		hideHealthBar(false);
        hideDialogue();
        hideSign();
	}

    /// <summary>
    /// Finishes setup after Awake: schedules the first sorting order, clears a leftover working
    /// potion, creates the browsed list, widens a centaur's shadow and shows the package if items
    /// are already chosen.
    /// </summary>
    protected override void Start() 
    {
        base.Start();

        // The 0.03 s delay follows the existing note; delayProcess is called here before anything
        // reads the position.
        delayProcess(0.03f, () => {
            // In order to initial correct sortingOrder, we must wait for a frame duration. 
            initSortingOrder(0);
        });

        // Don't attempt to drink the held potion after returning from battle.
		if (dataobj != null)
        {
			dataobj.workingPotion = null;
		}

		browsedEquipments = new List<EquipmentSprite>();

		// adjust shadow for centaur 
		if (dataobj != null && dataobj.type == Monster.Type.Centaur && shadow != null)
		{
			// Centaurs get a shadow 1.8 times wider and shifted to x 0.2 to match their longer
			// body.
			Vector3 shadowScale = shadow.transform.localScale;
			shadowScale.x *= 1.8f;
			shadow.transform.localScale = shadowScale;
			Vector3 shadowPos = shadow.transform.localPosition;
			shadowPos.x = 0.2f;
			shadow.transform.localPosition = shadowPos;
		}

		// A customer restored with chosen items shows the carried package at once.
		if (dataobj.chosenItems.Count > 0)
        {
			showPackage();
		}
	}
    
	// for debugging
	public override string ToString()
	{
		if (dataobj != null)
			return dataobj.ToString();

		return "[MonsterSprite] there is no dataobj...";
	}

	/// <summary>
	/// Builds the Monster through Monster.getInstance for the type and level, then runs init; this
	/// or initWithData must come before Start.
	/// </summary>
	public void initWithType(Monster.Type type, int level = 1)
    {
		dataobj = Monster.getInstance(type, level);
		init();
	}

	/// <summary>
	/// Uses an existing Monster as this creature's data and runs init.
	/// </summary>
	public void initWithData(Monster data)
    {
		dataobj = data;
		init();
	}

	/// <summary>
	/// Reloads all part sprites from dataobj, records each part's rest position for the idle and
	/// pose code, hides money eyes, then stands and sets walk speed from bRush.
	/// </summary>
	protected virtual void init()
    {
		hideHealthBar(false);
		restoreSprites();

		if (head != null)
			orgHeadPos = head.transform.localPosition;

		if (body != null)
			orgBodyPos = body.transform.localPosition;

		if (hands != null)
			orgHandsPos = hands.transform.localPosition;

		if (legs != null)
			orgLegsPos = legs.transform.localPosition;

		if (moneyEyes != null)
			moneyEyes.SetActive(false);

		stand();
		initWalkSpeed();
	}
    
	protected override void Update()
    {
		base.Update();

		// for monsters waiting for response
        if (bWaitingResponse)
        {
            // Time spent waiting is accumulated here and subtracted in getWaitingRemainTime, so
            // the bubble tint and the scheduled give-up both follow it.
            elapsedWaitingTime += Time.deltaTime;

            if (dialogue != null && dialogue.activeInHierarchy)
            {
                // percent is the share of the full 20 s left. At 0.5 the checkout tint becomes
                // green round(166 × 0.5) + 64 = 147 and blue round(43 × 0.5) + 64 = 86, so the
                // bubble darkens toward (255, 64, 64).
                float remainTime = getWaitingRemainTime();
                float percent = remainTime / WAIT_RESPONSE_TIME;

                // When Calm stretches the wait so more than 20 s remain, percent is at least 1 and
                // the tint is left as set by showWaitingCheckout.
                if (percent < 1)
                {
                    Color32 color = CHECKOUT_DIALOG_COLOR;
                    int greenMin = 64;
                    int greeValue = (int)Mathf.RoundToInt((color.g - greenMin) * percent) + greenMin;
                    int blueValue = (int)Mathf.RoundToInt((color.b - greenMin) * percent) + greenMin;
                    color = new Color32(255, (byte)greeValue, (byte)blueValue, 255);
                    Utils.setColor(dialogue, color);
                }
            }
        }

		// because when monster returning standard scale after get revived, 
		// we need an short delay to let physic engine work well in FixedUpdate function.
		// we don't wait for a time duration by coroutine, because we'll cancel all coroutines while it got attacked.
		if (bReProcessAction)
        {
			// Only adventure creatures restart their loop here; the flag is cleared first so the
			// restart is requested once.
			bReProcessAction = false;
            if (adventureScene != null)
                reProcessNextActionRoutine(0.1f);
		}
        else
        {
			if (bMoving)
            {
				// While moving, the sorting order is recomputed every frame so depth follows the
				// changing y position.
				movingDuration += Time.deltaTime;
				initSortingOrder(0);
			}

			// auto attack in the adventure if meet other monsters
			if (adventureScene != null && !bControlling)
            {
				// Enemy scans run every TRACE_ENEMY_DELAY seconds; subtracting instead of
				// resetting keeps the leftover time, so 0.4 s of accumulation leaves 0.05 s toward
				// the next scan.
				detectEnemyDuration += Time.deltaTime;
				if (detectEnemyDuration > TRACE_ENEMY_DELAY)
                {
					detectEnemyDuration -= TRACE_ENEMY_DELAY;

					// Scanning only happens while no target is held; a new target stops the
					// current walk and restarts the loop so the creature turns to it.
					if (targetEnemy == null)
                    {
						targetEnemy = detectEnemy();
						if (targetEnemy != null)
                        {
							stop();
							// look at the detected enemy immediatly
							reProcessNextActionRoutine(0.1f);
						}
					}
				}
			}
		}

        // Releasing the T key calls testing(), which subclasses can override.
        if (Input.GetKeyUp(KeyCode.T))
        {
            testing();
        }
	}

	/// <summary>
	/// While waiting for a response, the clickable area is extended below the ground by (0.4, 0.6);
	/// otherwise no extension is passed to the base class.
	/// </summary>
	public override Rect getResponsibleArea()
    {
		Vector2 belowGround = Vector2.zero;
		if (bWaitingResponse)
        {
			belowGround = new Vector2(0.4f, ATTACK_RANGE_FACTOR);
		}

		return base.getResponsibleArea(Vector2.zero, belowGround);
	}

	/// <summary>
	/// Runs after the press delay: clears its own handle first so didMouseUp sees it has finished,
	/// creates the blue semi-transparent command arrow, and, for a companion, stops the player and
	/// records this creature as the clicked object.
	/// </summary>
	IEnumerator willCreateDraggingArrow(float delay = 0f)
    {
		yield return new WaitForSeconds(delay);

		willCreateDraggingArrowCoroutine = null;
		if (dataobj.isMonster())
        {
			Color color = new Color32(44, 180, 243, 128);
			adventureScene.createDraggingArrow(color);
			
			if (!dataobj.isPlayer())
            {
				Player player = adventureScene.getPlayer();
				player.setClickingObj(this.gameObject);
				player.stop();
				player.idle();
			}
		}
	}
	
    ///////////////////////////////////////////////////////////
    //
    //  for monster behavior control
    //
    // 

	protected override void didMouseDown()
    {
		base.didMouseDown();

		if (adventureScene != null && isControllable())
        {
			mouseDownPos = Utils.getMousePos();
			if (willCreateDraggingArrowCoroutine != null)
            {
				StopCoroutine(willCreateDraggingArrowCoroutine);
			}
			willCreateDraggingArrowCoroutine = willCreateDraggingArrow(0.1f);
			StartCoroutine(willCreateDraggingArrowCoroutine);
		}
	}

	/// <summary>
	/// Keeps the command arrow stretched from the creature's feet to the cursor.
	/// </summary>
	protected override void didMouseMove()
    {
		base.didMouseMove();

		if (adventureScene != null && isControllable())
        {
			Vector2 mc = getFootPos();
			Vector3 mousePos = Utils.getMousePos();
			adventureScene.updateDraggingArrow(mc, mousePos);
		}
	}

	/// <summary>
	/// A release ends the command gesture: a drag longer than 0.1 world units sends this creature
	/// to the release point, a shorter one makes the player walk there instead, and the arrow is
	/// removed either way.
	/// </summary>
	protected override void didMouseUp()
    {
		base.didMouseUp();

		if (adventureScene != null && isControllable())
        {
			// if the mouse up so fast, didn't satisfy for this condition, stop the drawing flow.
			if (willCreateDraggingArrowCoroutine != null)
            {
				StopCoroutine(willCreateDraggingArrowCoroutine);
				willCreateDraggingArrowCoroutine = null;
			}

			if (adventureScene.isDraggingArrowExisted())
            {
				Vector3 mousePos = Utils.getMousePos();
				// calculate the drag distance
				float dragDistance = Utils.getDistance(mouseDownPos, mousePos);
				if (dragDistance > 0.1f)
                {
					onTriggerControl(mousePos);
				}
                else
                {
                    Player player = adventureScene.getPlayer();
                    player.moveTo(mousePos);
                }

                adventureScene.removeDraggingArrow();
			}
		}
	}

	/// <summary>
	/// Marks the creature as player-controlled, which pauses its own AI until onArrive, and walks
	/// it to the chosen point; under the Hold command the point also becomes its new pivot.
	/// </summary>
	protected virtual void onTriggerControl(Vector2 targetPos)
    {
		bControlling = true;
        moveTo(targetPos);

		// if command is hold, assign a new pivot pos.
		Const.Command command = adventureScene.getCommand();
		if (command == Const.Command.Hold)
			pivotPos = targetPos;
	}
	
	/// <summary>
	/// Plays a positional sound at this creature's position; nothing plays once the object is no
	/// longer valid.
	/// </summary>
	protected void playSoundEffect(string soundName)
    {
		if (isValid)
        {
			SoundManager.play(soundName, transform.position, 0f, -1f, false, 0.5f);
		}
	}

	public MonsterSprite getTargetEnemy()
    {
		return targetEnemy;
	}

    /// <summary>
    /// A jump changes the y position, so the sorting order is recomputed afterwards.
    /// </summary>
    protected override void afterJump()
    {
        base.afterJump();
        initSortingOrder(0);
    }

    /// <summary>
    /// Reactivates the creature if its scene is running, and in adventure also only while no popup
    /// is shown. Returns whether it did, so end-of-animation routines resume behavior only when
    /// play continues.
    /// </summary>
    bool shouldReactivate()
    {
        if (adventureScene != null && !adventureScene.isPaused() && !adventureScene.isShowingPopupDlg())
        {
			activate();
            return true;
		}
        
        if (gameScene != null && !gameScene.isPaused())
        {
            activate();
            return true;
        }
        
        if (marketScene != null && !marketScene.isPaused())
        {
            activate();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Schedules activate after the delay through delayProcess.
    /// </summary>
    public virtual void activateAfter(float delay)
    {
        delayProcess(delay, () => {
            activate();
        });
    }

    /// <summary>
    /// Starts behavior once: sets bActive, schedules a sorting order update, starts the tick
    /// coroutine (reusing a stored enumerator if one exists), then either resumes a controlled move
    /// or restarts the next-action loop of the owning scene. Calls while already active do nothing.
    /// </summary>
    public virtual void activate()
    {
        if (!isValid)
            return;

		if (!bActive)
        {
			bActive = true;
			
			delayProcess(0.03f, () => {
				initSortingOrder(0);
			});
			
			if (tickCoroutine == null)
				tickCoroutine = processTickRoutine();
			
			StartCoroutine(tickCoroutine);
			
			if (bControlling)
            {
                moveTo(orgTargetPos);
			}
            else
            {
                if (adventureScene != null)
                {
                    stopNextActionInAdventureRoutine();
                    processNextActionInAdventureRoutine();
                }
                else if (gameScene != null)
                {
                    stopNextActionInShopRoutine();
                    processNextActionInShopRoutine(0f, false);
                }
                else if (marketScene != null)
                {
                    stopNextActionInMarketRoutine();
                    processNextActionInMarketRoutine();
                }
            }
		}
	}

	/// <summary>
	/// Schedules deactivate after the delay through delayProcess.
	/// </summary>
	public virtual void deactivateAfter(float delay)
    {
		delayProcess(delay, () => {
			deactivate();
		});
	}

	/// <summary>
	/// Stops all autonomous behavior: halts movement, idles, clears dialogue and icons, drops
	/// waiting and thinking flags, and stops the waiting, next-action, tick, operating and arrow
	/// coroutines. Calls while already inactive do nothing.
	/// </summary>
	public virtual void deactivate()
    {
        if (!isValid)
            return ;

		if (bActive)
        {
			bActive = false;
            stop();
            idle();
			
			removeExtraDisplay(false);
			
			bWaitingResponse = false;
			bThinking = false;

			if (this != null && gameObject != null)
			{
                stopCanelWaitingRoutine();
                stopNextActionInAdventureRoutine();
                stopNextActionInShopRoutine();
                stopNextActionInMarketRoutine();

				if (tickCoroutine != null)
                {
					StopCoroutine(tickCoroutine);
					tickCoroutine = null;
				}

				if (operatingCoroutine != null)
                {
					StopCoroutine(operatingCoroutine);
					operatingCoroutine = null;
				}

				if (willCreateDraggingArrowCoroutine != null)
                {
					StopCoroutine(willCreateDraggingArrowCoroutine);
					willCreateDraggingArrowCoroutine = null;
				}

				clearAllTempCoroutines();
			}
		}
	}

	/// <summary>
	/// Shows the bar scaled on x by the hp share clamped to [0, 1]; hp 30 of 120 gives 0.25. Each
	/// call restarts the three-second auto-hide.
	/// </summary>
	public void showHealthBar(bool bFade = true)
    {
		float percent = (float)dataobj.hp / (float)dataobj.maxHp;
		if (percent < 0)
			percent = 0;
		else if (percent > 1)
			percent = 1;

        if (healthBar != null)
        {
            healthBar.SetActive(true);
            healthBar.transform.localScale = new Vector3(percent, healthBar.transform.localScale.y, healthBar.transform.localScale.z);
            if (bFade)
                Fade.In(healthBar, 0.3f);
            else
                Fade.Set(healthBar, 1.0f);
        }

		if (hideHpbarCoroutine != null)
			StopCoroutine(hideHpbarCoroutine);

		hideHpbarCoroutine = willHideHealthbar();
		StartCoroutine(hideHpbarCoroutine);
	}

	/// <summary>
	/// Sets alpha on every part at once and stores it so later sprite swaps keep it.
	/// </summary>
	public void setOpacity(float aOpacity)
    {
		opacity = aOpacity;
		Utils.setOpacity(head, opacity);
		Utils.setOpacity(hands, opacity);
		Utils.setOpacity(legs, opacity);
		Utils.setOpacity(body, opacity);
		Utils.setOpacity(deadFace, opacity);
	}

	/// <summary>
	/// Tweens every part with DOTween to the display color at full alpha; opacity is set at once so
	/// sprite swaps during the tween already use the target alpha.
	/// </summary>
	public void fadeIn(float duration = 1.0f)
    {
		opacity = 1.0f;
		Color c = dataobj.getDisplayColor();
		c.a = opacity;

		head.GetComponent<SpriteRenderer>().DOColor(c, duration);
		hands.GetComponent<SpriteRenderer>().DOColor(c, duration);
		legs.GetComponent<SpriteRenderer>().DOColor(c, duration);
		body.GetComponent<SpriteRenderer>().DOColor(c, duration);
		deadFace.GetComponent<SpriteRenderer>().DOColor(c, duration);
	}

	/// <summary>
	/// Tweens every part to transparent; when bDestroy is set the object is destroyed after the
	/// dead-face tween completes, which runs as long as the others.
	/// </summary>
	public void fadeOut(float duration = 1.0f, bool bDestroy = false)
    {
		opacity = 0f;
		Color c = dataobj.getDisplayColor();
		c.a = opacity;

		head.GetComponent<SpriteRenderer>().DOColor(c, duration);
		hands.GetComponent<SpriteRenderer>().DOColor(c, duration);
		legs.GetComponent<SpriteRenderer>().DOColor(c, duration);
		body.GetComponent<SpriteRenderer>().DOColor(c, duration);
		deadFace.GetComponent<SpriteRenderer>().DOColor(c, duration).OnComplete(() => {
			if (bDestroy)
				Destroy(gameObject);
		});
	}

    /// <summary>
    /// Hides the health bar with a fade three seconds after it was last shown.
    /// </summary>
    protected IEnumerator willHideHealthbar()
    {
		yield return new WaitForSeconds(3f);
		hideHealthBar(true);
	}

	/// <summary>
	/// Fades the bar out over 0.3 s and disables it afterwards, or disables it at once when bFade
	/// is false.
	/// </summary>
	public void hideHealthBar(bool bFade = true)
    {
        if (!isValid)
            return;

        if (healthBar != null)
        {
            if (bFade)
            {
                Fade.Out(healthBar, 0.3f, () => {
                    healthBar.SetActive(false);
                });
            }
            else
            {
                Fade.Set(healthBar, 0f);
                healthBar.SetActive(false);
            }
        }
	}

	/// <summary>
	/// Target the market loop walks toward on every iteration.
	/// </summary>
	public void assignDestinationPosition(Vector2 pos)
    {
		destinationPos = pos;
	}

	/// <summary>
	/// Returns the existing sweat icon if one is shown; otherwise creates one at half scale that
	/// slides from y -0.4 to -0.7 in 0.5 s and then destroys itself.
	/// </summary>
	public GameObject showSweatIcon()
	{
		string spriteName = "icon_sweat";
		GameObject sweatIco = getSpecialIcon(spriteName);
		if (sweatIco == null)
		{
			sweatIco = showSpecialIcon(spriteName, 0.5f);
			if (sweatIco != null)
			{
				sweatIco.transform.localPosition = new Vector2(0.25f, -0.4f);

				sweatIco.transform.DOLocalMoveY(-0.7f, 0.5f).OnComplete(() => {
					Destroy(sweatIco);
				});
			}
		}

		return sweatIco;
	}

	/// <summary>
	/// Replaces any existing thief icon with a dark one that shakes vertically through MyShaker.
	/// </summary>
	public GameObject showThiefIcon()
    {
        hideThiefIcon();

		GameObject thiefIcon = showSpecialIcon("icon_thief", 0.7f);
        if (thiefIcon != null)
        {
            // make the black thief icon
			Utils.setColor(thiefIcon, new Color32(32, 32, 32, 255));

            // using shaker to make it shake around
			var shaker = thiefIcon.AddComponent<MyShaker>();
            shaker.direction = MyShaker.Direction.Vertical;
            shaker.speed = 30.0f;
            shaker.distance = 0.5f;
        }
        else
        {
            logWarning("cannot create sprite object...");
        }

		return thiefIcon;
	}

	bool hideThiefIcon()
    {
		return hideSpecialIcon("icon_thief");
	}

	/// <summary>
	/// True only if the thief icon exists under the icons panel and is active in the hierarchy.
	/// </summary>
	public bool isThiefIconExist()
	{
		GameObject thiefIconObj = Utils.getChild(specialIconsPanel, "icon_thief");
		if (thiefIconObj != null)
			return thiefIconObj.activeInHierarchy;

		return false;
	}

	/// <summary>
	/// Returns an existing icon of that name, or creates one under the icons panel scaled by the
	/// creature's own scale and drawn one order above the canvas.
	/// </summary>
	public GameObject showSpecialIcon(string spriteName, float scale = 1f)
    {
        if (isValid)
        {
            if (spriteName != null && canvas != null)
            {
                Transform sprTransform = specialIconsPanel.transform.Find(spriteName);
                if (sprTransform != null)
                {
                    return sprTransform.gameObject;
                }
                else
                {
                    GameObject spriteObj = Utils.createSpriteGameObject(spriteName, null);
                    if (spriteObj != null)
                    {
                        spriteObj.name = spriteName;
                        spriteObj.transform.SetParent(specialIconsPanel.transform);
                        
                        // A 0.7 icon on a creature at scale 0.9 becomes 0.63; facing right negates
                        // x because the whole transform is turned 180 degrees about y, which would
                        // otherwise mirror the icon.
                        scale *= transform.localScale.x;
                        float scaleX = (bFaceRight) ? -scale : scale;
                        spriteObj.transform.localScale = new Vector2(scaleX, scale);
                        
                        spriteObj.transform.localPosition = new Vector2(0, 0);
                        
                        int canvasSortingOrder = getCanvasSortingOrder();
                        Utils.setSortingOrder(spriteObj, canvasSortingOrder + 1);
                    }
                    else
                    {
                        logWarning("create sprite object failed! spriteName: " + spriteName);
                    }
                    
                    return spriteObj;
                }
            }
            else
            {
                logWarning("spriteName is null!");
            }
        }
        
        return null;
	}

	/// <summary>
	/// Looks the icon up by name under the icons panel; null when not found or when the panel is
	/// missing.
	/// </summary>
	public GameObject getSpecialIcon(string spriteName)
    {
        if (isValid && specialIconsPanel != null)
        {
            Transform sprTransform = specialIconsPanel.transform.Find(spriteName);
            if (sprTransform != null)
            {
                return sprTransform.gameObject;
            }
        }
		return null;
	}

	/// <summary>
	/// Removes the named icon through the base class and returns its result.
	/// </summary>
	public bool hideSpecialIcon(string spriteName)
	{
		return removeChild(specialIconsPanel, spriteName);
	}

	/// <summary>
	/// Destroys the bubble and clears serial thinking so pending refreshes scheduled by
	/// thinkSerially stop.
	/// </summary>
	public void hideThinkingBubble()
    {
        if (thinkingBubble != null)
        {
            Destroy(thinkingBubble);
            thinkingBubble = null;
        }

        bThinkingSerially = false;
	}

	/// <summary>
	/// Clears the dialogue node, places it over the head at unit scale with a white tint, and adds
	/// the sprite one sorting order above the bubble.
	/// </summary>
	public virtual void showDialogue(Sprite sprite, float scale = 1f)
    {
        if (isValid)
        {
            if (dialogue != null && sprite != null)
            {
                Utils.removeAllChildren(dialogue);

                // set the dialogue node. default position is around the monster's head.
				dialogue.transform.localScale = new Vector2(1, 1);
				dialogue.transform.localPosition = new Vector2(-0.15f, 1.73f);
				Utils.setColor(dialogue, MyColor.white);

				
				// create sprite object in the dialogue node
				dialogue.SetActive(true);
				Utils.setSortingOrder(dialogue, getCanvasSortingOrder());

				GameObject spriteObj = Utils.createSpriteGameObject(sprite);
                if (spriteObj != null)
                {
                    spriteObj.name = "Sprite";
                    spriteObj.transform.SetParent(dialogue.transform);
                    spriteObj.transform.localScale = new Vector2(scale, scale);
                    spriteObj.transform.localPosition = new Vector2(0, 0.06f);
                    
                    // sorting
                    SpriteRenderer sprR = spriteObj.GetComponent<SpriteRenderer>();
                    sprR.sortingLayerName = dialogue.GetComponent<SpriteRenderer>().sortingLayerName;
                    sprR.sortingOrder = dialogue.GetComponent<SpriteRenderer>().sortingOrder + 1;
                }
                else
                {
                    logWarning("create sprite object failed! sprite: " + sprite);
                }
            }
            else
            {
                logWarning("dialogue or sprite is null!");
            }
        }
	}

	/// <summary>
	/// Hides the dialogue node without removing its children; the next show call clears them.
	/// </summary>
	public void hideDialogue()
    {
        if (dialogue != null)
		    dialogue.SetActive(false);
	}

	/// <summary>
	/// Maps the emotion to its sprite and shows it in the dialogue at 0.8 of the creature's scale.
	/// </summary>
	public void showEmotion(Emotion type)
    {
        if (isValid)
        {
            string spriteName = null;
            switch (type)
            {
            case Emotion.Happy:
                spriteName = "emotion_happy";
                break;
            case Emotion.Talking:
                spriteName = "emotion_talking";
                break;
            case Emotion.Surprise:
                spriteName = "emotion_surprise";
                break;
            case Emotion.Disappoint:
                spriteName = "emotion_disappoint";
                break;
            case Emotion.Angry:
                spriteName = "emotion_angry";
                break;
            }

            if (spriteName != null)
            {
                Sprite sprite = Utils.getSpriteFromSheet(spriteName);
                float scale = transform.localScale.x * 0.8f;
                showDialogue(sprite, scale);
            }
            else
            {
                logWarning("spriteName is null!");
            }
        }
	}

	public void hideEmotion()
    {
		hideDialogue();
	}
    
	/// <summary>
	/// Shows localized text typed into an enlarged dialogue bubble. The text sits on the side the
	/// creature faces, the per-character delay is 0.03 divided by speed (0.7 gives about 0.043 s),
	/// and the bubble hides after duration seconds; zero or less keeps it open.
	/// </summary>
	public void speak(string key, float speed = 1.0f, bool bSpeedUp = true, float duration = SPEAKING_DEFAULT_DURATION, Utils.MyCallback callback = null)
    {
        if (isValid)
        {
            if (dialogue == null)
            {
                logWarning("there is no dialogue object!");
                return;
            }


		string str = Utils.getString(key);


		int fontSize = 15;
        if (dialogue != null)
        {
            Utils.removeAllChildren(dialogue);
            
            // set the dialogue node. default position is around the monster's head.
            dialogue.transform.localScale = new Vector2(1.6f, 1.6f);
            dialogue.transform.localPosition = new Vector2(-0.25f, 2.0f);
            
            // create sprite object in the dialogue node
            dialogue.SetActive(true);
            Utils.setSortingOrder(dialogue, getCanvasSortingOrder());
            
            float diffX = (bFaceRight) ? 0.45f : -0.45f;
            Vector2 msgPos = new Vector2(diffX, 0.32f);
            // Text is drawn at 17 instead of 15 when the game language is not English.
            fontSize = (GameData.isEnglish) ? 15 : 17;
            GameObject msgLabel = Utils.createTextMeshGameObject("", msgPos, MyColor.black, fontSize);
            msgLabel.name = "Message";
            msgLabel.transform.SetParent(dialogue.transform);
            msgLabel.transform.localPosition = msgPos;
            msgLabel.transform.localScale = new Vector2(0.7f, 0.7f);
            Utils.setSortingOrder(msgLabel, getCanvasSortingOrder() + 1);
            
            // make the text face camera, and typing the text
            CameraFacingBillboard billboard = msgLabel.AddComponent<CameraFacingBillboard>();
            // The message label gets a camera-facing component with reverseFace set;
            // changeDirection separately mirrors the label's x position when the creature turns.
            billboard.reverseFace = true;
            
            TextMesh tmesh = msgLabel.GetComponent<TextMesh>();
            tmesh.alignment = TextAlignment.Left;
            
            TextTyper tt = msgLabel.AddComponent<TextTyper>();
            tt.bSpeedUp = bSpeedUp;
            tt.bSeperatedByChar = GameData.isAsiaLanguage;
            tt.maxWidth = 1.4f;
            tt.maxHeight = 0.9f;
            tt.onFinishCB = callback;

			float speedFactor = 0.03f / speed;
            tt.begin(str, speedFactor);
            
            // close the dialogue after a short while.
            if (autoHideSpeakCoroutine != null)
            {
                StopCoroutine(autoHideSpeakCoroutine);
                autoHideSpeakCoroutine = null;
            }

            if (duration > 0)
            {
                autoHideSpeakCoroutine = delayProcess(duration, () => {
                    hideDialogue();
                });
            }
        }
        }
	}
    
	/// <summary>
	/// Shows the VIP sign for customers; other creatures get null and no sign.
	/// </summary>
	public GameObject showSign()
	{
		if (dataobj.bCustomer)
			return showSign(Sign.VIP);

		return null;
	}

	/// <summary>
	/// Writes the sign's text and color to lblSign and enables it; returns lblSign, or null when no
	/// text is defined for the value.
	/// </summary>
	public GameObject showSign(Sign sign)
	{
		string str = null;
        Color32 color = MyColor.transparent;
        bool bBlink = false;

        switch (sign)
            {
            case Sign.VIP:
                str = "VIP";
				color = MyColor.gold;
                break;
            }

        if (str != null)
        {
			Utils.changeText(lblSign, str);
			Utils.setColor(lblSign, color);
            lblSign.SetActive(true);
            if (bBlink)
            {
                Utils.blinkFadeOut(lblSign, 60f, 240, false, () => {
                    hideSign();
                });
            }
            return lblSign;
        }

		return null;
	}

	public void hideSign()
    {
        if (lblSign != null)
		    lblSign.SetActive(false);
	}

	/// <summary>
	/// Shows the service icon small in the dialogue, coughs and schedules the give-up timer with no
	/// extra cleanup. Returns true so the caller sets bWaitingResponse.
	/// </summary>
	public bool showWaitingResponse(Sprite sprite)
	{
		if (dialogue == null)
        {
			logWarning("there is no dialogue object!");
			return false;
		}

        float dialogSpriteScale = 0.6f;
		showDialogue(sprite, dialogSpriteScale);

		SoundManager.play("cough", 0.3f);

		stopCanelWaitingRoutine();
		willCancelWaitingResponseCoroutine = scheduleCancelWaiting(() => {
		});
		StartCoroutine(willCancelWaitingResponseCoroutine);

		return true;
	}	

    /// <summary>
    /// Needs at least one chosen item; shows the checkout icon in the checkout tint and schedules a
    /// give-up that drops the chosen items and hides the package.
    /// </summary>
    public bool showWaitingCheckout()
    {
        if (dialogue == null)
        {
            logWarning("there is no dialogue object!");
            return false;
        }

        if (dataobj.chosenItems.Count <= 0)
        {
            logWarning("there is no chosen items!");
            return false;
        }

		SoundManager.play("cough", 0.3f);

        Sprite sprite = Utils.getSpriteFromSheet("icon_checkout");
        float scale = 0.5f;
        showDialogue(sprite, scale);
        Utils.setColor(dialogue, CHECKOUT_DIALOG_COLOR);

        stopCanelWaitingRoutine();
        willCancelWaitingResponseCoroutine = scheduleCancelWaiting(() => {
            dropAllChosenItems();

			hidePackage();
        });
        StartCoroutine(willCancelWaitingResponseCoroutine);

        return true;
    }

    /// <summary>
    /// Keeps the bubble alive for duration with refreshes every 0.3 s. For 2.5 s, count = round(2.2
    /// / 0.3) = 7, so after a random first thought the wished item is shown again at 0.3, 0.6 … 2.1
    /// s, each for 0.3 s.
    /// </summary>
    public void thinkSerially(float duration)
    {
        bThinkingSerially = true;

        float remainDuration = 0.3f;
        float interval = 0.3f;
        int count = Mathf.RoundToInt((duration - remainDuration) / interval);
        float delay = remainDuration;

        think(duration, -1);

        for (int i = 0; i < count; i ++)
        {
            delayProcess(delay, () => {
                if (bThinkingSerially)
                    think(interval, 2);
            });

            delay += interval;
        }
    }

	/// <summary>
	/// Category -1 picks 0, 1 or 2 at random: gold, gem, or the wished item. Without a wished item
	/// the dream weapon is shown at level level / 10 + 1, so a level 25 customer thinks of a level
	/// 3 weapon.
	/// </summary>
	public void think(float duration, int category = -1)
    {
        Sprite sprite = null;
        float scale = 0f;
        float offsetY = 0.1f;

        if (category < 0)
        {
            int rnd = Utils.randomInt(100);
            category = rnd % 3;
        }

        switch (category)
        {
        case 0:
            {
                string spriteName = "icon_gold";
                sprite = Utils.getSpriteFromSheet(spriteName, "main_atlas");
                scale = 0.4f;
            }
        break;
        case 1:
            {
                string spriteName = "icon_gem";
                sprite = Utils.getSpriteFromSheet(spriteName, "main_atlas");
                scale = 0.4f;
            }
        break;
        case 2:
            {
                Item item = dataobj.getAWishedItem();
                if (item == null)
                {
                    int itemLevel = dataobj.level / 10 + 1;
                    item = Weapon.getInstance(dataobj.dreamWeapon, itemLevel);
                }

                string spriteName = item.getSpriteFilename();
                sprite = Utils.getSpriteFromSheet(spriteName, "items_atlas");
                scale = 0.5f;
            }
        break;
        }

        if (sprite != null)
        {
            think(duration, sprite, scale, offsetY);
        }
        else
        {
            logWarning("sprite is null!");
        }
	}

    /// <summary>
    /// Shows the item's sprite from the items atlas in the bubble at scale 0.5; a missing sprite is
    /// logged and the bubble still opens.
    /// </summary>
    public void think(float duration, Item item)
    {
        string spriteName = item.getSpriteFilename();
        Sprite sprite = Utils.getSpriteFromSheet(spriteName, "items_atlas");
        if (sprite == null)
        {
            logWarning("sprite is null! spriteName: " + spriteName);
        }
		think(duration, sprite, 0.5f, 0.1f);
    }

	/// <summary>
	/// Only active creatures think. Reuses or creates the bubble above the head, replaces its
	/// content, and cancels the previous auto-hide so the new duration counts from now.
	/// </summary>
	public void think(float duration, Sprite sprite, float scale = 1.0f, float offsetY = 0f)
    {
        if (!bActive)
            return;

        if (autoHideThinkCoroutine != null)
        {
            StopCoroutine(autoHideThinkCoroutine);
            autoHideThinkCoroutine = null;
        }

        if (thinkingBubble == null)
        {
            GameObject prefab = Resources.Load("Prefabs/anim_thinking_bubble_prefab", typeof(GameObject)) as GameObject;
            if (prefab != null)
            {
                GameObject bubble = GameObject.Instantiate(prefab) as GameObject;
                bubble.transform.name = "thinking bubble";
                bubble.transform.SetParent(transform);
                float diffX = (bFaceRight) ? 0.1f : -0.1f;
                bubble.transform.localPosition = new Vector2(diffX, 1.8f);
                Utils.setSortingOrder(bubble, getCanvasSortingOrder());

                thinkingBubble = bubble;
            }
            else
            {
                logWarning("the prefab is null! prefab: " + prefab);
            }
        }
        
        if (sprite != null && thinkingBubble != null)
        {
            // remove other's sprite object
            GameObject bubble = thinkingBubble;
            Utils.removeAllChildren(bubble);
            
            GameObject spriteObj = Utils.createSpriteGameObject(sprite);
            spriteObj.name = "Sprite";
            spriteObj.transform.SetParent(bubble.transform);
            scale *= transform.localScale.x;
            spriteObj.transform.localScale = new Vector2(scale, scale);
            spriteObj.transform.localPosition = new Vector2(0, offsetY);
            
            // sorting
            SpriteRenderer sprR = spriteObj.GetComponent<SpriteRenderer>();
            sprR.sortingLayerName = bubble.GetComponent<SpriteRenderer>().sortingLayerName;
            sprR.sortingOrder = bubble.GetComponent<SpriteRenderer>().sortingOrder + 1;

            Animator animator = bubble.GetComponent<Animator>();
            // The content stays hidden until half the clip length has passed, measured against the
            // animator's normalized time, so it appears as the bubble finishes opening.
            float animationLength = animator.GetCurrentAnimatorStateInfo(0).length;
            float currTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
            float targetTime = animationLength / 2f;
            float remainTime = targetTime - currTime;
            bool visibleFlag = (currTime > targetTime);

            if (remainTime > 0)
            {
                spriteObj.SetActive(false);
                delayProcess(remainTime, () => {
                    if (spriteObj != null)
                        spriteObj.SetActive(true);
                });
            }
            else
            {
                spriteObj.SetActive(true);
            }
        }
        else
        {
            logWarning("the sprite is null!");
        }

        // close automatically
        autoHideThinkCoroutine = delayProcess(duration, () => {
            hideThinkingBubble();
        });
	}

	/// <summary>
	/// Stops and forgets the scheduled give-up so answering or rescheduling cannot also trigger it.
	/// </summary>
	void stopCanelWaitingRoutine()
    {
		if (willCancelWaitingResponseCoroutine != null)
        {
			StopCoroutine(willCancelWaitingResponseCoroutine);
			willCancelWaitingResponseCoroutine = null;
		}
	}

	/// <summary>
	/// Seconds left before a waiting customer gives up. 20 s, halved to 10 for rush, times 1.5 with
	/// a Calm effect factor of 0.5 gives 15; after 4 s of waiting 11 remain. The result can drop
	/// below zero.
	/// </summary>
	float getWaitingRemainTime()
    {
        float remainTime = WAIT_RESPONSE_TIME;
        if (dataobj.bRush)
        {
            remainTime /= RUSH_FACTOR;
        }

		PlayerSkill.Type skillType = PlayerSkill.Type.Calm;
		PlayerSkill calmSkill = PlayerSkill.getInstance(skillType);
		float calmFactor = 1f + calmSkill.getEffectFactor();

        remainTime *= calmFactor;
        remainTime -= elapsedWaitingTime;
        return remainTime;
	}
    
	/// <summary>
	/// Waits the remaining time measured at start, then gives up: clears waiting, shows
	/// disappointment, releases the equipment it held, posts a bad review (poor for rush) and after
	/// a second runs the callback and restarts the shop routine with a status change.
	/// </summary>
	IEnumerator scheduleCancelWaiting(Utils.MyCallback callback = null)
    {
        float delay = getWaitingRemainTime();
        yield return new WaitForSeconds(delay);
        
        bWaitingResponse = false;
        elapsedWaitingTime = 0f;
        
        showEmotion(Emotion.Disappoint);
        SoundManager.play("disappoint");

        if (targetEquipment != null)
        {
            if (targetEquipment.occupiedMonster == this)
            {
                targetEquipment.occupiedMonster = null;
            }

            targetEquipment = null;
        }
        
        Review.Score reviewScore = Review.Score.Bad;
        if (dataobj.bRush)
        {
            reviewScore = Review.Score.Poor;
        }

        string reviewMsg = Review.generateMessageByNoCheckoutScore(reviewScore);
        addReview(reviewScore, reviewMsg);
        
        yield return new WaitForSeconds(1f);  // let dizzy icon to finish the display
        
        if (callback != null)
            callback();
        
        processNextActionInShopRoutine(PROCESS_ACTION_IN_SHOP_DELAY, true);
    }

	/// <summary>
	/// Customers walking to the shop or browsing inside it.
	/// </summary>
	public bool isShopping()
    {
		return (dataobj.status == Monster.Status.Coming || dataobj.status == Monster.Status.Shopping);
	}

	/// <summary>
	/// Same as isShopping, plus customers waiting at checkout.
	/// </summary>
	public bool isInShop()
    {
		return (dataobj.status == Monster.Status.Coming || dataobj.status == Monster.Status.Shopping || dataobj.status == Monster.Status.CheckOut);
	}

	/// <summary>
	/// Customers walking along the street, before or after a visit.
	/// </summary>
	public bool isPassingBy()
    {
		return (dataobj.status == Monster.Status.Entering || dataobj.status == Monster.Status.Leaving);
	}

	public bool isWaitingResponse()
    {
		return bWaitingResponse;
	}

	/// <summary>
	/// A stolen item is held only while the customer is a thief who has not been caught.
	/// </summary>
	public bool isStealing()
    {
		return (dataobj.stolenItem != null);
	}

	/// <summary>
	/// Returns the named sprite under the effect panel, creating it at the offset with the canvas
	/// sorting order if absent; null when the creature is invalid or the sprite cannot be made.
	/// </summary>
	public GameObject createEffectSprite(string spriteName, Vector2 offset)
    {
        if (isValid)
        {
            Transform tf = effectPanel.transform.Find(spriteName);
            if (tf == null)
            {
                GameObject spriteObj = Utils.createSpriteGameObject(spriteName, null);
                if (spriteObj != null)
                {
                    spriteObj.name = spriteName;
                    spriteObj.transform.SetParent(effectPanel.transform);
                    
			        spriteObj.transform.localPosition = offset;
                    Utils.setSortingOrder(spriteObj, canvas.sortingOrder);
                    return spriteObj;
                }
                else
                {
                    logWarning("cannot create sprite object! spriteName: " + spriteName);
                }
            }
            else
            {
                return tf.gameObject;
            }
        }

		return null;
	}

	/// <summary>
	/// Destroys the named effect child; false when it is not found.
	/// </summary>
	public bool removeEffectSprite(string spriteName)
    {
        if (isValid && effectPanel != null)
        {
            Transform tf = effectPanel.transform.Find(spriteName);
            if (tf != null)
            {
                Destroy(tf.gameObject);
                return true;
            }
        }

		return false;
	}
    
    /// <summary>
    /// Fixed nominal size of 1 by 1.5625 world units, not scaled by the creature.
    /// </summary>
    public override Vector2 getSize()
    {
        Vector2 size = new Vector2(1f, 6.25f / 4);
        return size;
	}
    
    /// <summary>
    /// Centre found from the feet up by half the sprite height.
    /// </summary>
    public override Vector2 getActualCenter()
    {
        Vector2 actualCenter = Vector2.zero;
        if (isValid)
        {
            actualCenter = getFootPos();
            float height = getSpriteSize().y;
            actualCenter.y += height / 2;
        }

        return actualCenter;
    }

	/// <summary>
	/// Width is the wider of head and body, height the sum of head, body and legs, both times the
	/// scale and fixed trim factors. Widths 1.0 and 0.8 with heights 0.6, 0.5 and 0.4 at scale 0.9
	/// give about 0.80 by 1.14.
	/// </summary>
	public virtual Vector2 getSpriteSize()
	{
		if (isValid)
		{
			float headWRatio = Utils.getSpriteActualSize(head).x;
			float bodyWRatio = Utils.getSpriteActualSize(body).x;
			float wRatio = (headWRatio > bodyWRatio) ? headWRatio : bodyWRatio;

			float hRatio1 = Utils.getSpriteActualSize(head).y;
			float hRatio2 = Utils.getSpriteActualSize(body).y;
			float hRatio3 = Utils.getSpriteActualSize(legs).y;
			float hRatio = hRatio1 + hRatio2 + hRatio3;

            float wFactor = 0.891f;
            float hFactor = 0.8434f;

			float scale = transform.localScale.x;
			float w = wRatio * scale * wFactor;
			float h = hRatio * scale * hFactor;
			return new Vector2(w, h);
		}

		return Vector2.zero;
	}
    
    // center bottom
    public override Vector2 getCenterBottomPos()
    {
        return getFootPos();
    }

    ///////////////////////////////////////////////////////////
    //
    //  for monster position
    //

    public Vector2 getFootPos()
    {
        Vector2 footPos = Vector2.zero;
        if (isValid)
        {
            footPos = transform.position;
        }

        return footPos;
	}

	/// <summary>
	/// Places the feet at the point with z fixed at -1.
	/// </summary>
	public virtual void setFootPos(Vector2 pos)
	{
        if (isValid)
        {
            transform.position = new Vector3(pos.x, pos.y, -1);
        }
	}

    /// <summary>
    /// Spot beside the creature where another character stands to talk. A sprite width of 0.8 at
    /// scale 0.9 gives (0.4 + 0.3) × 0.9 = 0.63 to the chosen side, with up to 0.1 of random
    /// vertical offset.
    /// </summary>
    public Vector2 getTalkingPos(bool bFromLeft)
	{
		Vector2 pos = Vector2.zero;
        if (isValid)
        {
            float scale = transform.localScale.x;
            pos = getFootPos();
            float wOffset = getSpriteSize().x / 2;
			float diffXOffset = 0.3f;
            float offsetX = (wOffset + diffXOffset) * scale;
            float offsetY = Utils.randomWithin(-0.1f, 0.1f);
            pos.x += (bFromLeft) ? -offsetX : offsetX;
            pos.y += offsetY;
        }
		
		return pos;
	}
    
    /// <summary>
    /// Point just above the feet, 0.1 scaled by the creature.
    /// </summary>
    public Vector2 getTriggerPos()
    {
		Vector2 pos = Vector2.zero;
        if (isValid)
		{
			float scale = transform.localScale.x;
			pos = getFootPos();
			float hOffset = 0.1f * scale;
			pos.y += hOffset;
		}

		return pos;
	}

	/// <summary>
	/// Point 0.42 scaled units above the feet, roughly mid-body.
	/// </summary>
	public Vector2 getBodyPos()
	{
		Vector2 pos = Vector2.zero;
        if (isValid)
        {
            float scale = transform.localScale.x;
            pos = getFootPos();
            float hOffset = 0.42f * scale;
			pos.y += hOffset;
        }

		return pos;
	}

    /// <summary>
    /// Body point with random spread of up to 0.2 in x and 0.3 in y, so hits do not all land on one
    /// spot.
    /// </summary>
    public Vector2 getHitPos()
    {
        Vector2 hitPos = getBodyPos();
        float diffX = Utils.randomWithin(-0.2f, 0.2f);
        float diffY = Utils.randomWithin(-0.3f, 0.3f);
        hitPos.x += diffX;
        hitPos.y += diffY;
        return hitPos;
    }

	/// <summary>
	/// Feet raised by the full sprite height.
	/// </summary>
	public Vector2 getHeadPos()
	{
		Vector2 pos = Vector2.zero;
        if (isValid)
        {
            pos = getFootPos();
            float hOffset = getSpriteSize().y;
            pos.y += hOffset;
        }

		return pos;
	}
	
	public Vector2 getHigherHeadPos()
	{
		Vector2 pos = getHeadPos();
		pos.y += 0.2f;
		return pos;
	}

    /// <summary>
    /// Point in front of the creature on the side it faces, 0.45 out and 0.54 up, scaled.
    /// </summary>
    public Vector2 getHandPos()
    {
		Vector2 pos = Vector2.zero;
        if (isValid)
		{
			float scale = transform.localScale.x;
			pos = getFootPos();
			float wOffset = ((bFaceRight) ? 0.45f : -0.45f) * scale;
			float hOffset = 0.54f * scale;
			pos.x += wOffset;
			pos.y += hOffset;
		}

		return pos;
	}

	/// <summary>
	/// Chest point on the back side relative to facing, at a random height between 0.30 and 0.5,
	/// scaled.
	/// </summary>
	public Vector2 getBloodSplashPos()
	{
		Vector2 pos = Vector2.zero;
		if (isValid)
		{
			float scale = transform.localScale.x;
			pos = getFootPos();
			float wOffset = ((bFaceRight) ? -0.27f : 0.27f) * scale;
            float hOffset = Utils.randomWithin(0.30f, 0.5f) * scale;  // chest
			pos.x += wOffset;
			pos.y += hOffset;
		}

		return pos;
	}

    ///////////////////////////////////////////////////////////
    //
    //  for actions
    //
    
    protected Potion findHealingPotion()
    {
        if (this != null && dataobj != null && dataobj.potions.Count > 0)
        {
            foreach (Potion pt in dataobj.potions)
            {
                if (pt.isHealingPotion())
                    return pt;
            }
        }

        return null;
    }
    
    protected Potion findManaPotion()
    {
        if (this != null && dataobj != null && dataobj.potions.Count > 0)
        {
            foreach (Potion pt in dataobj.potions)
            {
				if (pt.isManaPotion())
                    return pt;
            }
        }

        return null;
    }
    
    /// <summary>
    /// White potions are the resurrect kind; checkDead revives a creature whose working potion is
    /// White.
    /// </summary>
    protected Potion findResurrectPotion()
    {
		return findPotion(Potion.Type.White);
	}

	protected Potion findRevivePotion()
	{
		return findPotion(Potion.Type.Revive);
	}

    protected Potion findPowerUpPotion()
	{
        if (this != null && dataobj != null && dataobj.potions.Count > 0)
        {
            foreach (Potion pt in dataobj.potions)
            {
                if (pt.isPowerUpPotion())
                    return pt;
            }
        }

        return null;
	}
    
    protected Potion findDefenceUpPotion()
    {
        if (this != null && dataobj != null && dataobj.potions.Count > 0)
        {
            foreach (Potion pt in dataobj.potions)
            {
                if (pt.isDefenceUpPotion())
                    return pt;
            }
        }
        
        return null;
    }

	/// <summary>
	/// First potion of the exact type, or null.
	/// </summary>
	protected Potion findPotion(Potion.Type type)
	{
		if (this != null && dataobj != null && dataobj.potions.Count > 0)
		{
			foreach (Potion pt in dataobj.potions)
			{
				if (pt.type == type)
					return pt;
			}
		}

		return null;
	}

	/// <summary>
	/// Stops and forgets the adventure loop; the this and gameObject checks skip the call on a
	/// destroyed object.
	/// </summary>
	void stopNextActionInAdventureRoutine()
	{
		if (this != null && gameObject != null && nextActionInAdventureCoroutine != null)
		{
			StopCoroutine(nextActionInAdventureCoroutine);
			nextActionInAdventureCoroutine = null;
		}
	}

	void stopNextActionInShopRoutine()
	{
		if (this != null && gameObject != null && nextActionInShopCoroutine != null)
		{
			StopCoroutine(nextActionInShopCoroutine);
			nextActionInShopCoroutine = null;
		}
	}

    void stopNextActionInMarketRoutine()
    {
        if (this != null && gameObject != null && nextActionInMarketCoroutine != null)
        {
            StopCoroutine(nextActionInMarketCoroutine);
            nextActionInMarketCoroutine = null;
        }
    }
    
    /// <summary>
    /// Replaces the stored handle without stopping an old run, so callers stop the previous loop
    /// first.
    /// </summary>
    protected virtual void processNextActionInAdventureRoutine()
    {
		nextActionInAdventureCoroutine = _processNextActionInAdventureRoutine();
		StartCoroutine(nextActionInAdventureCoroutine);
	}
    
	/// <summary>
	/// Main battle AI. Each pass tries, in order: stunned standing, fearful or illusory wandering,
	/// a potion, a skill, healing magic, area magic, summoning, then fighting the nearest enemy;
	/// with none of these, it moves by the party command. Passes repeat every 0.05 s until the
	/// creature cannot act, the scene pauses or the player takes control.
	/// </summary>
	protected virtual IEnumerator _processNextActionInAdventureRoutine()
    {
		// delay a short while, wait monster transforming to the final size.
		yield return new WaitForSeconds(0.1f);
        
		while (isActionable() && !adventureScene.isPaused())
        {
			if (bControlling)
            {
				break;
            }

            Const.Command command = adventureScene.getCommand();
            bool bDidAction = false;

			// Stun and fear are checked separately, so a creature with both stands and then
			// wanders in one pass.
			if (dataobj.hasEffect(Effect.Type.Stunned))
            {
				// cancel attacking.
				stand();
                
                yield return new WaitForSeconds(WALK_DELAY);

                bDidAction = true;
			}

			if (dataobj.hasEffect(Effect.Type.Fear) || bFake)
            {
				moveRandom(0.2f);
                yield return new WaitForSeconds(WALK_DELAY);

                bDidAction = true;
			}

            if (!bDidAction)
            {
                // chance() is rolled first, so attemptDrinkPotion runs only when it passes.
                if (chance(DRINK_POTION_CHANCE) && attemptDrinkPotion())
                {
                    yield return new WaitForSeconds(WALK_DELAY);
                    bDidAction = true;
                }
            }

			if (!bDidAction && dataobj.hasActiveSkill() && chance(CAST_SKILL_CHANCE))
			{
				bDidAction = atteptPerformSkill();
			}


            if (!bDidAction && dataobj.hasPostiveMagic() && chance(CAST_MAGIC_CHANCE))
            {
                // positive magic
				List<MonsterSprite> friends = adventureScene.getFriendlyNonSummonedFakeTargetsWithin(this, CAST_POSITIVE_MAGIC_DETECT_RANGE, true, false);
				Utils.shuffle(friends);
				foreach (MonsterSprite m in friends)
				{
					if (!m.isAlive()) // dead
					{
						if (dataobj.hasMagic(Magic.Type.Resurrect))
						{
							attemptCastMagic(Magic.Type.Resurrect, m, false);
						}
					}
					else if (m.isHpLower(0.7f))
					{
						bool bGoAhead = true;

						List<Magic.Type> exceptList = new List<Magic.Type>();
						exceptList.Add(Magic.Type.Resurrect);
						Magic.Type mt = dataobj.getARandomPostiveMagic(exceptList);
                        if (mt != Magic.Type.Unknown)
                        {
                            // Don't cast Rejuvenation if target has restore-hp effect.
                            if (mt == Magic.Type.Rejuvenation && m.dataobj.hasEffect(Effect.Type.RestoreHp))
                            {
                                bGoAhead = false;
                                log("gets restore-hp effect...");
                            }

                            if (bGoAhead && attemptCastMagic(mt, m, false))
                            {
                                yield return new WaitForSeconds(CAST_MAGIC_DELAY);
                                bDidAction = true;
                                break;
                            }
                        }
                    }
                }
            }

			if (!bDidAction && dataobj.hasDestructiveMagic() && chance(CAST_MAGIC_CHANCE))
            {
                // destructive magic, multi attack
                List<MonsterSprite> enemies = adventureScene.getHostileTargetsWithin(this, CAST_DESTRUCTIVE_MAGIC_DETECT_RANGE, false);
                // attackable only
                enemies = adventureScene.getTargetsAttackableFromList(enemies);

                // Area spells are only cast when at least three attackable enemies are within
                // range.
                if (enemies.Count >= 3)  // for good performance, cast magic if more than 3 targets.
                {
					Magic.Type mt = dataobj.getARandomDestructiveMagic();
					if (attemptCastMagic(mt, null, false))
					{
						yield return new WaitForSeconds(CAST_MAGIC_DELAY);
						bDidAction = true;
					}
                }
			}

			if (!bDidAction && dataobj.hasSummonMagic() && chance(CAST_MAGIC_CHANCE))
			{
				// summon magic

                MonsterSprite target = adventureScene.getARandomAttackableHostileTargetWithin(this, 5f);
                if (target != null)
                {
					Magic.Type mt = dataobj.getARandomSummonMagic();
					if (attemptCastMagic(mt, null, false))
					{
						yield return new WaitForSeconds(CAST_MAGIC_DELAY);
						bDidAction = true;
					}
                }
			}

            if (!bDidAction)
            {
                // Under Taunt the current target is kept; otherwise the nearest enemy is picked
                // again each pass.
                if (dataobj.hasEffect(Effect.Type.Taunt) && targetEnemy != null)
                {
                    // do nothing, keep targetEnemy as is.
                }
                else
                {
				    targetEnemy = detectEnemy();
                }

				if (targetEnemy != null)
                {
                    if (dataobj.bBoss)
                    {
                        // A boss starts the boss music only when its story is shown.
                        if (adventureScene.showStoryByBoss(dataobj.type))
                        {
                            SoundManager.playBGM("BGM_adventure_boss");
                        }
                    }

					// The surprise pause happens once per encounter; the target is checked again
					// after it because it may have died in the meantime.
					if (!bSurprised)
					{
						bSurprised = true;
						stand();
						stop();
						showEmotion(Emotion.Surprise);
						yield return new WaitForSeconds(0.4f);
					}
                    
                    // recheck if enemy is still existed.
					if (targetEnemy != null)
					{
						Vector2 currPos = getFootPos();
						Vector2 enemyPos = targetEnemy.getFootPos();

                        if (targetEnemy.bHuman)
                        {
                            GameData.instance.unlockCreatureType(targetEnemy.dataobj.type);
                        }

						// An attackRange of 1 gives a reach of 1 + 0.6 = 1.6 with a vertical limit
						// of 0.5; an attackRange of 3 gives 2.8 with a vertical limit of 1.5.
						float range = 1f;
						float rangeY = 0.5f;
                        float attackRange = dataobj.attackRange;
                        if (attackRange >= 2f)
                            rangeY = attackRange / 2;
                        range += attackRange * ATTACK_RANGE_FACTOR;
						
						float distance = Vector2.Distance(currPos, enemyPos);
						float diffY = Mathf.Abs(enemyPos.y - currPos.y);
						if (distance <= range && diffY <= rangeY)
						{
                            bool bAttackTarget = true;
                            if (dataobj.isMonster())
                            {
                                // idle in somewhere, don't chase enemy monster too far.
                                if (command == Const.Command.Follow)
                                {
                                    Vector2 followPos = getFollowPos();
                                    distance = Utils.getDistance(followPos, currPos);
                                    if (distance > 4f)
                                        bAttackTarget = false;
                                }
                            }

                            if (bAttackTarget)
                            {
                                face(targetEnemy);
                                yield return new WaitForSeconds(0.15f);

                                // attack returns the attack interval, which is waited so swings do
                                // not overlap.
                                float duration = attack(false);
                                yield return new WaitForSeconds(duration);
                                bDidAction = true;
                            }
						}
						else
						{
                            bool bMoveToTarget = true;
                            if (dataobj.isMonster())
                            {
                                if (command == Const.Command.Follow)
                                {
                                    // move to other place if stucked at the situation that can't overcome any enemy,
                                    // and move into a narrow space where other monster can't attack it.
                                    pivotPos = getFollowPos();
                                }

                                // Following and holding companions stop chasing enemies more than
                                // 4 units from their pivot, so they stay near the party.
                                if (command == Const.Command.Follow || command == Const.Command.Hold)
                                {
                                    distance = Utils.getDistance(pivotPos, enemyPos);
                                    if (distance > 4f)
                                    {
                                        bMoveToTarget = false;
                                    }
                                }
                            }

                            if (bMoveToTarget)
                            {
                                // Each chase step heads to a spot half a unit short of the enemy,
                                // capped at MAX_MOVE_DISTANCE.
                                Vector2 targetPos = getTargetMonsterNearPos(targetEnemy);
                                moveTo(targetPos);
                                bDidAction = true;
                            }
						    yield return new WaitForSeconds(TRACE_ENEMY_DELAY);
						}
					}
                }
                else
                {
                    bSurprised = false;
                }
            }

            // With nothing else to do, companions follow the boss closely, loosely while fighting,
            // or return to their pivot on Hold; other creatures wander around their pivot.
            if (!bDidAction)
            {
				if (dataobj.isMonster())
                {
					switch (command)
                    {
					case Const.Command.Follow: {
						followBoss(0.02f);
					}
					break;
					case Const.Command.Fight: {
						followBoss(0.3f);
					}
					break;
					case Const.Command.Hold: {
						idle();
						moveTo(pivotPos);
					}
					break;
					}
				}
                else
                {
					moveRandom(0.2f);
				}

        		yield return new WaitForSeconds(WALK_DELAY);
			}

            yield return new WaitForSeconds(0.05f);
        }
        
        // After the loop ends the coroutine waits two more seconds before finishing.
        yield return new WaitForSeconds(2f);
	}

    /// <summary>
    /// Replaces the stored market handle with a new loop and starts it.
    /// </summary>
    protected virtual void processNextActionInMarketRoutine()
    {
        nextActionInMarketCoroutine = _processNextActionInMarketRoutine();
        StartCoroutine(nextActionInMarketCoroutine);
    }

    /// <summary>
    /// Walks toward destinationPos again every WALK_DELAY seconds while the creature can act and
    /// the market is not paused.
    /// </summary>
    protected virtual IEnumerator _processNextActionInMarketRoutine()
    {
        // delay a short while, wait monster transforming to the final size.
        yield return new WaitForSeconds(0.1f);

        while (isActionable() && !marketScene.isPaused())
        {
            moveTo(destinationPos);
            yield return new WaitForSeconds(WALK_DELAY);
        }
    }

	/// <summary>
	/// Decides whether a passer-by walks in: never while closed, always for thieves, else base 20
	/// shifted by (average review − 3) × 8 once there are more than 10 reviews, plus 5 during a
	/// promotion. An average of 4.5 gives 32, an average of 2 gives 12.
	/// </summary>
	bool willEnterShop()
    {
		if (GameScene.instance.isShopClosed()) {
			return false;
		}

		if (dataobj.bThief) {
			return true;
		}

		int factor = ENTER_SHOP_CHANCE;
		int count = GameData.instance.getReviews().Count;
		if (count > 10) {
			float avgReviewScore = GameData.instance.getAvgReviewScores();
			if (avgReviewScore > 0) {
				float diff = avgReviewScore - 3f;
				factor += (int)(diff * 8);
			}
		}

        if (GameData.instance.isInPromotion()) {
            factor += 5;
        }

		return chance(factor);
	}

	/// <summary>
	/// Advances the customer's shop status. Entering becomes Leaving, or Coming if it is outside
	/// the door and decides to enter; Coming becomes Shopping; Shopping keeps shopping with
	/// CONTINUE_SHOPPING_CHANCE and otherwise moves to CheckOut whatever it holds; CheckOut with no
	/// items becomes Leaving; Leaving becomes Finished on a spawn area.
	/// </summary>
	public void changeStatusInShop()
    {
		if (dataobj.status == Monster.Status.Entering)
        {
			dataobj.status = Monster.Status.Leaving;

			if (gameScene.isMonsterOnOutsideArea(this) && willEnterShop())
            {
				dataobj.status = Monster.Status.Coming;
				dataobj.bVisistedShop = true;
			}
		}
        else if (dataobj.status == Monster.Status.Coming)
        {
			dataobj.status = Monster.Status.Shopping;
        }
        else if (dataobj.status == Monster.Status.Shopping)
        {
			if (chance(CONTINUE_SHOPPING_CHANCE))
            {
				// keep shopping
			}
            else if (dataobj.chosenItems.Count >= 0)
            {
                // Don't care that if there is no chose item.
				dataobj.status = Monster.Status.CheckOut;
			}
            else
            {
				dataobj.status = Monster.Status.Leaving;
			}
		}
        else if (dataobj.status == Monster.Status.CheckOut)
        {
            if (dataobj.chosenItems.Count == 0)
            {
				dataobj.status = Monster.Status.Leaving;
			}
		}
        else if (dataobj.status == Monster.Status.Leaving)
        {
			if (gameScene.isMonsterOnSpawnArea(this))
            {
				dataobj.status = Monster.Status.Finished;
			}
		}
        else if (dataobj.status == Monster.Status.Finished)
        {

		}
    }

    /// <summary>
    /// After the delay, stops and restarts the next-action loop of the owning scene; the shop
    /// version also advances the status.
    /// </summary>
    public void reProcessNextActionRoutine(float delay = 0.1f)
    {
        delayProcess(delay, () => {
            if (gameScene != null)
            {
                stopNextActionInShopRoutine();
                processNextActionInShopRoutine(PROCESS_ACTION_IN_SHOP_DELAY, true);
            }
            else if (adventureScene != null)
            {
                stopNextActionInAdventureRoutine();
                processNextActionInAdventureRoutine();
            }

            else if (marketScene != null)
            {
                stopNextActionInMarketRoutine();
                processNextActionInMarketRoutine();
            }
        });
    }

	/// <summary>
	/// Replaces the stored shop handle with a new run and starts it; runs already in progress are
	/// not stopped here.
	/// </summary>
	protected virtual void processNextActionInShopRoutine(float delay = 0.7f, bool bShouldChangeStatus = true)
    {
		nextActionInShopCoroutine = _processNextActionInShopRoutine(delay, bShouldChangeStatus);
		StartCoroutine(nextActionInShopCoroutine);
	}

	/// <summary>
	/// The status is advanced before the delay and captured, so the action after the delay matches
	/// that status even if it changes meanwhile. Most actions start a walk whose arrival calls
	/// decideWhenArriveInShop, which continues the cycle.
	/// </summary>
	protected virtual IEnumerator _processNextActionInShopRoutine(float delay = 0.7f, bool bShouldChangeStatus = true)
    {
        if (bShouldChangeStatus)
        {
            changeStatusInShop();
        }

		Monster.Status status = dataobj.status;
        
        yield return new WaitForSeconds(delay);
        
		if (isActionable() && !gameScene.isPaused())
        {
            if (status == Monster.Status.Entering)
            {
                // is in Entering status
				goOutsideArea();
			}
            else if (status == Monster.Status.Coming || status == Monster.Status.Shopping)
            {
                if (targetEquipment != null)
                {
                    moveToEquipment(targetEquipment);
                }
				else
                {
					goShopping();
				}
			}
            else if (status == Monster.Status.CheckOut)
            {
				readyToCheckout();
			}
            else if (status == Monster.Status.Leaving)
            {
                // Rush customers who came in and bought nothing have a 30 in 100 draw to post a
                // review: draws below 15 give Bad, the rest Poor.
                if (dataobj.bVisistedShop && !dataobj.bDidShopping && !dataobj.bThief)
                {
                    int chanceNum = 30;
                    int num = Utils.randomInt(100);
                    if (dataobj.bRush && num < chanceNum)
                    {
                        Review.Score reviewScore = (num < (chanceNum / 2)) ? Review.Score.Bad : Review.Score.Poor;
                        string reviewMsg = Review.generateMessageByNoPurchaseScore(reviewScore);
                        addReview(reviewScore, reviewMsg);
                        
                        showEmotion(Emotion.Disappoint);
                        SoundManager.play("disappoint");

                        stop();
                        yield return new WaitForSeconds(0.7f);
                    }
                }

				leaving();
			}
            else if (status == Monster.Status.Finished)
            {
                // Finished thieves keep their items; other customers drop anything still chosen
                // before the scene removes them.
                if (!dataobj.bThief)
                {
                    dropAllChosenItems();
                }

                if (onRemoveCB != null)
                {
                    onRemoveCB(this);
                }
			}
		}
        
        yield return new WaitForSeconds(PROCESS_ACTION_IN_SHOP_DELAY);
	}

	public EquipmentSprite getTargetEquipment()
    {
		return targetEquipment;
	}

	/// <summary>
	/// Calls periodicCall every interval while the creature can act; periodicCall does nothing here
	/// and is meant for subclasses.
	/// </summary>
	protected virtual IEnumerator processPeriodicRoutine(float interval = 0.3f)
    {
		while (true)
        {
			yield return new WaitForSeconds(interval);

			if (isActionable())
            {
				periodicCall();
			}
		}
	}

	protected virtual void periodicCall()
    {
	}

	/// <summary>
	/// Calls tick once a second while the creature can act; tickCount advances every second either
	/// way.
	/// </summary>
	protected virtual IEnumerator processTickRoutine()
    {
		while (true)
        {
			yield return new WaitForSeconds(1f);

			if (isActionable())
            {
				tick();
			}
            tickCount ++;
		}
	}

	/// <summary>
	/// Per-second upkeep: counts down cooldowns, and in adventure runs potion and effect timers,
	/// regeneration, summon lifetime and aura skills. Shop and market customers may start a
	/// thinking pause.
	/// </summary>
	protected virtual void tick()
    {
        if (magicCooldown > 0)
            magicCooldown --;

        if (skillCooldown > 0)
            skillCooldown--;
        
        if (adventureScene != null && !adventureScene.isPaused())
        {
            int regenHp = dataobj.regenHp;
            int regenMp = dataobj.regenMp;
            
            // consume potion's effect time
            if (dataobj.workingPotion != null)
            {
                if (dataobj.workingPotion.decreseEffectRemainTime())
                {
                    dataobj.workingPotion = null;
                }
            }
            
            // remove current effect
            Dictionary<Effect.Type, Effect> effects = dataobj.getEffects();
            List<Effect.Type> eList = new List<Effect.Type>();
            foreach (Effect e in effects.Values)
            {
                if (e.type == Effect.Type.RestoreHp)
                {
                    // RestoreHp adds its points per second; HealingAura adds a share of max hp, so
                    // maxHp 200 and 5 points give 10 per second.
                    regenHp += e.workingPoints;
                }
                else if (e.type == Effect.Type.HealingAura)
                {
                    int restoreHp = dataobj.maxHp * e.workingPoints / 100;
                    regenHp += restoreHp;
                }

                // Expired effects are gathered and removed after the loop, because the dictionary
                // cannot change while it is enumerated.
                if (e.decreseRemainTime())
                {
                    eList.Add(e.type);
                }
            }

            foreach (Effect.Type eType in eList)
            {
                dataobj.removeEffect(eType);
            }
            
            if (!bFake)
            {
                if (regenHp > 0)
                {
                    increaseHp(regenHp);
                }
                
                if (regenMp > 0)
                {
                    increaseMp(regenMp);
                }
                
                // One extra mana point each time tickCount is a multiple of 5; the count is raised
                // after tick runs, so the first tick already grants it.
                if (tickCount % 5 == 0)
                { // regen mp every 5s.
                    increaseMp(1);
                }
            }
            
            if (bSummoned)
            {
                summonedRemainTime -= 1;
                if (summonedRemainTime <= 0)
                {
                    removeSelf();
                }
            }
            
            Skill aSkill = dataobj.skill;
            if (aSkill != null && aSkill.isAura())
            {
                // Aura skills are applied to allies within 5 units every second.
                List<MonsterSprite> allies = adventureScene.getFriendlyTargetsWithin(this, 5f, false, true);
                aSkill.perform(this, allies, null);
            }
        }

        if (gameScene != null && !gameScene.isPaused() && !dataobj.isPlayer())
        {
            bool bDo = Utils.chance(THINKING_CHANCE);
            // Only entering customers without a wish may start thinking; the wish is kept so
            // goShopping can look for it.
            if (!bThinking && bDo && dataobj.status == Monster.Status.Entering && wishedItem == null)
            {
				wishedItem = dataobj.getAWishedItem();
				if (wishedItem != null && willThinkCoroutine == null)
                {
					willThinkCoroutine = processThinkRoutine(() => {
						think(THINK_DURATION, wishedItem);
					});
					StartCoroutine(willThinkCoroutine);
				}
            }
        }

        // Market creatures think about a random thing with a 3 in 100 draw per second when no
        // thought is pending.
        if (marketScene != null && !marketScene.isPaused() && !dataobj.isPlayer() && !bThinking && Utils.chance(3) && willThinkCoroutine == null)
        {
            willThinkCoroutine = processThinkRoutine(() => {
				think(THINK_DURATION, -1);
			});
			StartCoroutine(willThinkCoroutine);
		}
	}

	/// <summary>
	/// Stops and idles the creature; setting bThinking makes isActionable false, so loops and moves
	/// pause. After THINK_DURATION it walks on to its last destination and clears its handle so
	/// another thought can start.
	/// </summary>
	protected IEnumerator processThinkRoutine(Utils.MyCallback callback)
    {
		bThinking = true;
		stop();
		idle();
		
		if (callback != null)
        {
			callback();
		}

		yield return new WaitForSeconds(THINK_DURATION);
		
		bThinking = false;
		moveTo(orgTargetPos);
		willThinkCoroutine = null;
	}

	/// <summary>
	/// A new effect is added, linked to this creature and applied. An existing one has its time
	/// refreshed; Anger and Bloodlust also stack points up to 50 (30 + 30 becomes 50) and apply
	/// again.
	/// </summary>
	public void affectEffect(Effect.Type eType, int remainTime, int workingPoints)
    {
		Effect e = dataobj.getEffect(eType);
		if (e == null)
        {
			e = dataobj.addEffect(eType, remainTime, workingPoints);
			e.owner = dataobj;
			e.ownerSprite = this;
			e.affectMonster();
		}
        else
        {
			e.remainTime = remainTime;
			if (eType == Effect.Type.Anger || eType == Effect.Type.Bloodlust)
            {
				e.workingPoints += workingPoints;
				if (e.workingPoints > 50)
                {
					e.workingPoints = 50;
				}
				e.affectMonster();
			}
		}
	}

	/// <summary>
	/// Walks to a random point in the door's outside area, where changeStatusInShop lets the
	/// customer decide to enter.
	/// </summary>
	protected void goOutsideArea()
    {
		if (gameScene != null)
        {
			GameObject area = gameScene.doorOutsideArea;
			Vector2 pos = Utils.getRandomPosWithin(area);
			moveTo(pos);
		}
	}

	/// <summary>
	/// Picks equipment to visit. A wish limits the choice to racks of its kind; otherwise all racks
	/// plus every service station the customer can afford are candidates. Already browsed ones are
	/// removed and one is chosen at random. Occupiable equipment is claimed and its visit count
	/// raised; with nothing left the customer goes to checkout.
	/// </summary>
	protected void goShopping()
    {
		if (gameScene == null)
        {
            logWarning("gameScene is null!");
            return;
        }
		
		if (targetEquipment == null)
        {
			List<EquipmentSprite> targets = new List<EquipmentSprite>();
			
            if (wishedItem != null)
            {
				// monster comes for specific kind of items.
				List<RackSprite> list = gameScene.getRacks(wishedItem.kind);
				foreach (RackSprite rs in list)
                {
					targets.Add(rs);
				}

				// still can't find the wish, check out.
				if (targets.Count == 0)
                {
					wishedItem = null;
				}
			}
            else
            {
                List<RackSprite> list = gameScene.getRacks(Item.Kind.Unknown);
				foreach (RackSprite rs in list)
                {
					targets.Add(rs);
				}

                List<EquipmentSprite> ls = null;

                if (isAbleToEnchant())
                {
					ls = gameScene.getEquipmentSprites(Equipment.Type.Enchanter, true);
					targets.AddRange(ls);
				}

				if (isAbleToRepair())
                {
					ls = gameScene.getEquipmentSprites(Equipment.Type.Repairer, true);
					targets.AddRange(ls);
				}

				if (isAbleToUpgrade())
                {
					ls = gameScene.getEquipmentSprites(Equipment.Type.Upgrader, true);
					targets.AddRange(ls);
				}

				if (isAbleToTraining())
                {
					ls = gameScene.getEquipmentSprites(Equipment.Type.TrainingStation, true);
					targets.AddRange(ls);
				}
                
                if (isAbleToReadBook())
                {
					ls = gameScene.getEquipmentSprites(Equipment.Type.Bookcase, true);
					targets.AddRange(ls);
				}

				if (isAbleToDIY())
				{
					ls = gameScene.getEquipmentSprites(Equipment.Type.DiyStation, true);
					targets.AddRange(ls);
				}
			}
            
			if (targets.Count > 0)
            {
				// remove browsed targets
				foreach (EquipmentSprite eqs in browsedEquipments)
                {
					targets.Remove(eqs);
				}
                
                // random select one from targets
                if (targets.Count > 0)
                {
				    int index = Utils.randomInt(targets.Count);
				    targetEquipment = targets[index];
                }
			}
		}
		
        if (targetEquipment != null)
        {
			moveToEquipment(targetEquipment);

			if (targetEquipment.dataobj.isAbleToBeOccupied())
            {
				targetEquipment.occupiedMonster = this;

				targetEquipment.dataobj.visitCount++;
			}

            // check out for operation during the shopping.
            if (targetEquipment.dataobj.isAbleToBeOperated())
            {
                // Operating sessions start from zero each time the equipment is chosen.
                elapsedOperatingTime = 0f;
            }
		}
        else
        {
            // going to check out if can't find any balanced item.
			dataobj.status = Monster.Status.CheckOut;
			readyToCheckout();
		}
	}

    /// <summary>
    /// Marks the customer as a fleeing thief: shows the icon, walks at speed 2, switches to Leaving
    /// and counts the theft.
    /// </summary>
    public void becomeThief()
    {
        showThiefIcon();
        setWalkSpeed(2);
        dataobj.status = Monster.Status.Leaving;
        dataobj.stealCount++;
        gameScene.showThiefTutorial();
    }

    /// <summary>
    /// Takes one random item off the rack, removes it from the rack's data and display, shows the
    /// package and turns the customer into a thief.
    /// </summary>
    protected void stealRackItems(RackSprite rs)
    {
		log("is going to steal items.");
        
        if (isActionable())
        {
            List<Item> items = rs.getItems();
            if (items.Count > 0)
            {
                int index = Utils.randomInt(items.Count);
                Item targetItem = items[index];

                dataobj.stolenItem = targetItem;
				targetItem.rack.removeItem(targetItem);
				targetItem.rack = null;
				rs.updateDisplay();

				showPackage();
				SoundManager.play("thief");
                becomeThief();
            }
        }
	}

	/// <summary>
	/// Chooses one item from a shuffled copy of the rack's items and returns it only if the
	/// customer can equip it. Whenever nothing is returned, the wish is cleared.
	/// </summary>
	protected Item browseItems(List<Item> items, Item.Kind targetKind)
    {
		if (isActionable() && items != null)
        {
			int count = items.Count;
            int index = -1;

            if (count > 0)
            {
				Utils.shuffle(items);

				switch (targetKind)
                {
				case Item.Kind.Weapon: {
					// Weapons must beat the current weapon's price times familiarity. With the
					// current one at 100 × 1.0, a 150 weapon at factor 0.8 (120) is taken over it,
					// then a 130 at 1.0 replaces that; a favorite ends the search at once.
					float equippedFactor = 0f;
					if (dataobj.weapon != null && dataobj.weapon.isAvailable())
                    {
                        float favorFactor = dataobj.getEquippedWeaponFamiliarFactor();
						equippedFactor = dataobj.weapon.evalPrice(false) * favorFactor;
					}

					for (int index2 = 0; index2 < count; index2++)
                    {
						Weapon weapon = (Weapon)items[index2];
						int requiredLevel = weapon.getRequiredLevel();

						Monster.WeaponFamiliar familiar = dataobj.getWeaponFamiliar(weapon);
						float favorFactor = dataobj.getWeaponFamiliarFactor(familiar);

						int price = weapon.evalPrice(false);
						float actualValue = price * favorFactor;
                        if (dataobj.level >= requiredLevel && actualValue > equippedFactor)
                        {
							// A wished weapon of the same type and level is taken regardless of
							// value.
							if (wishedItem != null && wishedItem.isWeapon)
                            {
								// the monster have a wish, try to find it, doesn't care it's price and favor
								Weapon w = (Weapon)wishedItem;
								if (w.type == weapon.type && w.level == weapon.level)
                                {
									index = index2;
									break;
								}
							}
                            else
                            {
								if (familiar == Monster.WeaponFamiliar.Favorite) 
                                {
									index = index2;
                                    equippedFactor = actualValue;
									break;
								}
                                else if (familiar == Monster.WeaponFamiliar.Terrible && equippedFactor > 0)
                                {
                                    // don't consider the terrible weapon if has weapon alreay.
                                    continue;
								}
                                else
                                {
									index = index2;
                                    equippedFactor = actualValue;
                                    // cntinue to find the best one.                                    
								}
							}
						}
					}
				}
				break;
				case Item.Kind.Armor: {
					int equippedPrice = 0;
					for (int index2 = 0; index2 < count; index2++)
                    {
						Armor armor = (Armor)items[index2];
						int price = armor.evalPrice(false);
						int requiredLevel = armor.getRequiredLevel();

						if (dataobj.level >= requiredLevel)
                        {
							if (wishedItem != null && wishedItem.isArmor)
                            {
								Armor a = (Armor)wishedItem;
								if (a.type == armor.type && a.level == armor.level)
                                {
									index = index2;
									break;
								}
							}
                            else
                            {
                                // For a slot already filled, the armor with the largest price gain
                                // is kept; an empty slot is filled with the first suitable armor
                                // at once.
                                Armor currArmor = dataobj.getArmor(armor.type);
								if (currArmor != null && currArmor.isAvailable())
                                {
                                    int currPrice = currArmor.evalPrice(false);
									int priceDiff = price - currPrice;
									if (priceDiff > equippedPrice)
                                    {
                                        index = index2;
                                        equippedPrice = priceDiff;
                                    }
                                }
								else 
                                {
                                    index = index2;
									equippedPrice = price;
									break;
								}
							}
						}
					}
				}
				break;
				case Item.Kind.Potion: {
                    // The first affordable potion within level is taken; mana potions only by wise
                    // creatures with mana regeneration below 3 that know at least one spell.
                    if (dataobj.isAbleToCarryMorePotions())
                    {
                        for (int i = 0; i < count; i ++)
                        {
                            Potion pt = (Potion)items[i];
                            int requiredLevel = pt.getRequiredLevel();

                            int cost = pt.getAcutalPrice();

                            if (dataobj.level >= requiredLevel && dataobj.money >= cost)
                            {
                                if (pt.isManaPotion())
                                {
                                    if (dataobj.isWiseMonster() && dataobj.regenMp < 3 && dataobj.magics.Count > 0)
                                    {
                                        index = i;
                                        break;
                                    }
                                    else
                                    {
                                        log(dataobj.getName() + " is not a wise monster, don't buy blue potion.");
                                    }
                                }
                                else
                                {
                                    index = i;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        log("can't carry more potions...");
                    }
				}
				break;
				}

                if (index >= 0)
                {
                    Item item = items[index];

                    if (dataobj.isAbleToEquipItem(item))
                    {
                        return item;
                    }
                }
			}

            // clear requiring
            wishedItem = null;
		}
        else
        {
			log("the monster is not actionable.");
		}

		return null;
	}

	/// <summary>
	/// Shows the package carried in front of the hands, one sorting order above them, in shop
	/// scenes only; an existing package is replaced.
	/// </summary>
	protected void showPackage()
    {
        if (isValid)
        {
            if (gameScene != null && stuffPanel != null)
            {
                hidePackage();

                string spriteName = "package";
                GameObject spriteObj = Utils.createSpriteGameObject(spriteName, null);
                if (spriteObj != null)
                {
				    stuffPanel.transform.localPosition = Vector2.zero;

                    spriteObj.name = "Package";
                    spriteObj.transform.SetParent(stuffPanel.transform);
                    spriteObj.transform.localScale = new Vector2(-1, 1);
                    spriteObj.transform.localPosition = new Vector2(-0.32f, 0.27f);
                    
                    int handSortingOrder = Utils.getSortingOrder(hands);
                    Utils.setSortingOrder(spriteObj, handSortingOrder + 1);
                }
                else
                {
                    logWarning("cannot create sprite object! spriteName: " + spriteName);
                }
            }
        }
	}
    
	/// <summary>
	/// Removes the package child from the stuff panel.
	/// </summary>
	protected void hidePackage()
    {
		Utils.removeChild(stuffPanel, "Package");
	}
    
    /// <summary>
    /// With items, walks to a checkout counter. With no counter, drops the items, complains, posts
    /// a bad or poor review and leaves after 3 s. With no items, leaves after 1 s. Returns whether
    /// a counter was found.
    /// </summary>
    bool readyToCheckout()
    {
        bool bReadySuccess = false;
        if (dataobj.chosenItems.Count > 0)
        {
            EquipmentSprite eqs = gameScene.getACheckoutCounter();
            if (eqs != null)
            {
                targetEquipment = eqs;
                moveToEquipment(targetEquipment);
                bReadySuccess = true;
            }
            else
            {
                // no checkout counter now
                dropAllChosenItems();
                hidePackage();

                speak("S_SPEAK_CANNOT_CHECKOUT", 0.7f, true, SPEAKING_DEFAULT_DURATION, null);
                
                // create review
                Review.Score reviewScore = Review.Score.Bad;
                if (dataobj.bRush)
                {
                    reviewScore = Review.Score.Poor;
                }

                string reviewMsg = Review.generateMessageByNoCheckoutScore(reviewScore);
                addReview(reviewScore, reviewMsg);

                // change status for leaving
                stop();
                delayProcess(3.0f, () => {
                    showEmotion(Emotion.Disappoint);
                    SoundManager.play("disappoint");

                    dataobj.status = Monster.Status.Leaving;
                    decideWhenArriveInShop();
                });
            }
        }
        else
        {
            delayProcess(1.0f, () => {
                dataobj.status = Monster.Status.Leaving;
                decideWhenArriveInShop();
            });
        }
        
        return bReadySuccess;
    }

	/// <summary>
	/// Makes the customer leave at once at speed 4, dropping chosen items and stopping any
	/// operation.
	/// </summary>
	public void forceLeaving()
    {
		dropAllChosenItems();
		hidePackage();

        if (bOperating)
        {
            stopOperating();
        }

		setWalkSpeed(4f);
        bWaitingResponse = false;

		dataobj.status = Monster.Status.Leaving;
		decideWhenArriveInShop();
	}

    /// <summary>
    /// Drops each chosen item without sound, empties the list and plays one jump sound for all of
    /// them.
    /// </summary>
    protected void dropAllChosenItems()
    {
		// drop items that chosen but not purchased yet
		if (dataobj.chosenItems.Count > 0)
        {
			foreach (Item it in dataobj.chosenItems)
            {
				dropItem(it, false);
			}
		
			dataobj.chosenItems.Clear();
			SoundManager.playJump();
		}
	}

	/// <summary>
	/// Records the item as lost and spawns a collectable at the customer's feet that jumps up to
	/// 0.3 to either side and cannot be triggered by the player; returns null on failure.
	/// </summary>
	public CollectableItem dropItem(Item it, bool bPlaySound = true)
    {
		CollectableItem co = null;
		if (it != null)
        {
            GameData.instance.addLostItem(it);
			co = gameScene.createCollectableItem(it);

			if (co != null)
            {
				// ensure that the item can't be triggered by player
				co.setTriggerFlag(false);

				co.transform.position = transform.position;
				float targetOffsetX = Utils.randomWithin(-0.3f, 0.3f);
				float targetOffsetY = Utils.random(0.3f);
				co.jump(targetOffsetX, targetOffsetY);
                
                if (bPlaySound)
				    SoundManager.playJump();
			}
            else
            {
				logWarning("cannot create collectable item!");
			}
		}
        else
        {
			logWarning("passed item parameter is null!");
		}

		return co;
	}

	/// <summary>
	/// In the shop, records the lost gold and spawns a jumping coin within the offset ranges. In
	/// adventure, creates gold on the object layer that jumps randomly. Zero or negative values
	/// drop nothing.
	/// </summary>
	protected virtual Gold dropGold(int value, float jumpPower = 1f,
                                                     float offsetXRange = 0.3f, float offsetYRange = 0.3f, bool bPlaySoundEffect = true)
    {
		if (value <= 0)
			return null;

        if (gameScene != null)
        {
			GameData.instance.addLostGold(value);
			Gold money = gameScene.createLostGold(value);
			if (money != null)
            {
				// ensure that the item can't be triggered by player
				money.setTriggerFlag(false);
				money.transform.position = transform.position;
				float targetOffsetX = Utils.randomWithin(-offsetXRange, offsetXRange);
				float targetOffsetY = Utils.randomWithin(-offsetYRange, offsetYRange);
				money.jump(targetOffsetX, targetOffsetY, jumpPower);
		
                if (bPlaySoundEffect)
				    SoundManager.playJump();

				return money;
			}
            else
            {
				logWarning("create lost gold failed!");
			}
		}
        else if (adventureScene != null)
        {
            Gold money = Gold.getInstance(value);
            money.setTriggerFlag(false);
            
            money.adventureScene = adventureScene;
            money.transform.SetParent(adventureScene.getObjectLayer());
            money.transform.position = transform.position;
            money.initSortingOrder(0);
            money.jumpRandomly(jumpPower);

			if (bPlaySoundEffect)
				SoundManager.play("money_dropped");

			return money;
		}

		return null;
	}

    /// <summary>
    /// Caught thief: drops chosen items and the stolen one and removes the package and thief icon.
    /// </summary>
    public void catchedStealing()
    {
		dropAllChosenItems();
		
		if (dataobj.stolenItem != null)
        {
			dropItem(dataobj.stolenItem);
			dataobj.stolenItem = null;
		}
		
		hidePackage();
		hideThiefIcon();
	}

    /// <summary>
    /// Deactivates the customer, drops chosen items, releases all equipment and scene selections
    /// pointing at it, shows anger, then after 2 s fades it out over 1 s and destroys it.
    /// </summary>
    public void kickout()
    {
        deactivate();

		dropAllChosenItems();
		hidePackage();
		
		if (gameScene != null)
        {
            List<EquipmentSprite> ls = gameScene.getEquipmentSprites(Equipment.Type.Unknown, false);
            foreach (EquipmentSprite eqs in ls)
            {
                if (eqs.occupiedMonster == this)
                {
                    eqs.occupiedMonster = null;
                }
            }

			if (gameScene.selectedMonster == this)
			{
				gameScene.selectedMonster = null;
			}

            if (gameScene.waitingRecommendMonster == this)
            {
                gameScene.waitingRecommendMonster = null;
            }
		}
		
		showEmotion(Emotion.Angry);
		SoundManager.play("angry");
		
		delayProcess(2.0f, () => {
			removeExtraDisplay(false);
			fadeOut(1.0f, true);
		});
	}
    
	/// <summary>
	/// Talking to a customer: at equipment the player must be within 0.3 of its operating spot,
	/// otherwise within 1.2 of the customer. In range the response runs at once; otherwise the
	/// player walks over with that spot.
	/// </summary>
	public void onResponse()
    {
		log("on response.........");
		Player player = gameScene.getPlayer();
        float distance = getDistance(player.gameObject);
        float range = MAX_TALKING_DISTANCE;
		
        Vector2 orgPos = new Vector2(-9999f, -9999f);
		if (targetEquipment != null)
        {
			orgPos = targetEquipment.getOperatePos();

			Vector2 playerPos = player.transform.position;
			distance = Utils.getDistance(playerPos, orgPos);

			range = 0.3f;
		}

		if (distance < range)
        {
			// if in the talking range, interact directly.
			player.stop();
			player.idle();
			
            processResponse();
        }
        else
        {
			log("player move to talk with " + dataobj.getName());
			player.moveToTalk(this, orgPos);
		}
	}

    public float getDistance(MonsterSprite another)
    {
        return getDistance(another.gameObject);
    }

	/// <summary>
	/// Distance between the two transforms; 999999 when either is missing, so such objects count as
	/// out of range.
	/// </summary>
	public float getDistance(GameObject aObj)
    {
		if (isValid && aObj != null)
        {
			Vector2 v1 = transform.position;
			Vector2 v2 = aObj.transform.position;
			return Utils.getDistance(v1, v2);
		}

		return 999999f;
	}

    /// <summary>
    /// Ends the wait and acts by the equipment: a counter completes checkout, speaks and resumes
    /// shopping; enchanters, repairers and upgraders open the matching dialog.
    /// </summary>
    public void processResponse()
    {
        log("processResponse...");
        if (gameScene == null)
        {
            logWarning("gameScene is null!");
            return ;
        }

		bWaitingResponse = false;
        bHasResponsed = true;
		stopCanelWaitingRoutine();
		elapsedWaitingTime = 0f;

        hideDialogue();
        
        if (targetEquipment != null)
        {
            Equipment.Type eqType = targetEquipment.dataobj.type;
            switch (eqType)
            {
                case Equipment.Type.CheckoutCounter:
                    processCheckout(dataobj.chosenItems);
                    dataobj.chosenItems.Clear();

                    hidePackage();

                    targetEquipment = null;

                    // player should speak with monster after it's done.
					string spStr = "S_SPEAK_CHECKOUT";
					Player player = gameScene.getPlayer();
					player.speak(spStr, 1.0f, true, SPEAKING_DEFAULT_DURATION);

                    processNextActionInShopRoutine();
                break;
                case Equipment.Type.Enchanter:
                    processEnchant();
                break;
                case Equipment.Type.Repairer:
                    processRepair();
                break;
                case Equipment.Type.Upgrader:
                    processUpgrade();
                break;
            }
        }
        else
        {
            logWarning("targetEquipment is null!");
        }
    }

    /// <summary>
    /// Charges each item at its price times the counter's selling factor, rounded, so 200 at 1.1
    /// costs 220, and pays the shop. The review is the rounded average item score, raised by one if
    /// more than 14 of 20 s were left and lowered by one if fewer than 4 were.
    /// </summary>
    void processCheckout(List<Item> itemList)
    {
        if (itemList != null && itemList.Count > 0)
        {
            int reviewScoreSum = 0;
            int totalMoney = 0;
            foreach (Item it in itemList)
			{
				int act = it.getAcutalPrice();

				if (targetEquipment != null && targetEquipment.dataobj.type == Equipment.Type.CheckoutCounter)
                {
					float factor = targetEquipment.dataobj.getCheckoutCounterSellingFactor();
					act = Mathf.RoundToInt(act * factor);
				}

                if (dataobj.decreaseMoney(act, true))
                {
                    // rollback temporary money of monster right now,
                    // and decide how to deduct according to the paths later on.
                    dataobj.tmpMoney -= act;

                    gameScene.increaseMoney(act);
                    totalMoney += act;
                }
                
                GameData.instance.increaseTotalSoldItems(it);
                GameData.instance.increaseTotalEarnedMoney(act);


                // check up item value
                if (dataobj.checkItemValue(it))
                {
                    dataobj.feedItem(it);
                }

				reviewScoreSum += (int)calculateReviewScore(it);
			}

            dataobj.feedAttr(1f);

		    gameScene.showFlyingGainedMoney(totalMoney, getHeadPos());

            // build comment for checkout counter.
            int count = itemList.Count;
            int index = Utils.randomInt(count);
            Item reviewItem = itemList[index];
            int score = Mathf.RoundToInt((float)reviewScoreSum / (float)count);

			if (targetEquipment != null && targetEquipment.dataobj.type == Equipment.Type.CheckoutCounter)
			{
				float remainTime = getWaitingRemainTime();
				if (remainTime > (WAIT_RESPONSE_TIME * 0.7f))
				{
					score++; // served quickly
				}
				else if (remainTime < (WAIT_RESPONSE_TIME * 0.2f))
				{
					score--; // waited too long
				}
			}

            addReviewByItem((Review.Score)score, reviewItem);
        }
        else
        {
            log("there is no chosen item!");
        }
    }

	/// <summary>
	/// Restarts the operating coroutine for the current equipment, stopping an earlier one.
	/// </summary>
	void processOperating()
	{
		if (targetEquipment != null)
		{
            if (operatingCoroutine != null)
            {
				StopCoroutine(operatingCoroutine);
			}

			operatingCoroutine = startOperating();
			StartCoroutine(operatingCoroutine);
		}
	}

	/// <summary>
	/// Runs a 10 s session. Training swings every attack interval, so 0.8 s gives 13 swings; a
	/// bookcase turns a page every 1.5 s, 7 times; a DIY station hammers every 0.5 s while filling
	/// a progress panel. finishOperating then settles the session.
	/// </summary>
	IEnumerator startOperating()
	{
		if (targetEquipment != null)
		{
			bOperating = true;
            targetEquipment.startOperating();
            
            if (targetEquipment.dataobj.type == Equipment.Type.TrainingStation)
            {
				createHoldingWeapon(dataobj.weapon);

				float interval = getAttackInterval();
				while (elapsedOperatingTime < 10.0f)
				{
					attack(true);
					
					SoundManager.play("training");
					yield return new WaitForSeconds(interval);
					
					elapsedOperatingTime += interval;
				}
			}
			else if (targetEquipment.dataobj.type == Equipment.Type.Bookcase)
			{
				take();
				
				GameObject prefab = Resources.Load("Prefabs/anim_reading_book", typeof(GameObject)) as GameObject;
				if (prefab != null)
				{
					var gobj = GameObject.Instantiate(prefab) as GameObject;
					gobj.name = "Book";
					
					var its = gobj.AddComponent<ItemSprite>();
					its.setOffset(-0.45f, 0.53f);
					createHoldingItem(gobj);
				}
				
				float interval = 1.5f;
				while (elapsedOperatingTime < 10.0f)
				{
					SoundManager.play("turn_page");
					yield return new WaitForSeconds(interval);
					
					elapsedOperatingTime += interval;
				}
			}
			else if (targetEquipment.dataobj.type == Equipment.Type.DiyStation)
			{
				// find a suitable item for diy
				if (diyItem == null)
				{
					// Up to five wished items are tried; one is used only if it is a learned
					// prototype with enough materials and the customer can pay for it. With none
					// found the session ends at once.
					for (int i = 0; i < 5; i++)
					{
						Item item = dataobj.getAWishedItem();
						if (item != null && item.isLearnedPrototype())
						{
							int cost = item.evalPrice(false);
							if (item.checkMaterialsEnough() && dataobj.money >= cost)
							{
								diyItem = item;
								break;
							}
						}
					}
				}

				if (diyItem != null)
				{
					take();
					
					Vector3 displayPos = targetEquipment.transform.position;
					displayPos.y += 0.2f;
					string refId = targetEquipment.dataobj.guid;
					gameScene.showCraftingItemPanel(diyItem, displayPos, refId, Const.CraftingItemType.DiyingItem, targetEquipment.gameObject);

					float interval = 0.5f;
					while (elapsedOperatingTime < 10.0f)
					{
                        // A fresh hammer is created and swung each step and destroyed after it, so
                        // each 0.5 s step plays one swing.
                        if (holdingItem == null)
                        {
						    createHoldingTool(BossItem.Type.Hammer);
						    playHoldingWeaponAnim(interval);
                        }

						yield return new WaitForSeconds(interval);
						elapsedOperatingTime += interval;

						float percent = elapsedOperatingTime / 10.0f;
						gameScene.updateCraftingItemPanelWithPercent(refId, percent);

                        if (holdingItem != null)
                        {
                            Destroy(holdingItem);
                            holdingItem = null;
                        }
					}
				}
			}

			finishOperating();
        }

        yield return null;
	}

	/// <summary>
	/// Cancels an operation this customer holds without charging: releases the equipment, hides the
	/// tool and any crafting panel and stops the operating coroutine.
	/// </summary>
	void stopOperating()
	{
        if (targetEquipment != null && targetEquipment.occupiedMonster == this)
        {
            elapsedOperatingTime = 0f;
            bOperating = false;

            hideHoldingItem();

			string refId = targetEquipment.dataobj.guid;
			Equipment.Type eqType = targetEquipment.dataobj.type;

            targetEquipment.stopOperating();
			targetEquipment.occupiedMonster = null;

			// if diy is not finished, hide the aniamtion.
			if (eqType == Equipment.Type.DiyStation)
			{
				gameScene.hideCraftingItemPanel(refId);
				diyItem = null;
			}
            
            targetEquipment = null;

            if (operatingCoroutine != null)
            {
				StopCoroutine(operatingCoroutine);
                operatingCoroutine = null;
			}
		}
	}

	/// <summary>
	/// Settles a session this customer holds: charges the price, rolls the result, posts a review,
	/// pays the shop and sends the customer back to shopping. The price is charged whether the
	/// result succeeds or fails.
	/// </summary>
	void finishOperating()
	{
        if (targetEquipment != null && targetEquipment.occupiedMonster == this)
        {
            elapsedOperatingTime = 0f;
			bOperating = false;
			hideHoldingItem();

			string refId = targetEquipment.dataobj.guid;
			Equipment.Type eqType = targetEquipment.dataobj.type;

			targetEquipment.stopOperating();
            targetEquipment.occupiedMonster = null;
            
			int price = 0;
			bool bResult = false;
            if (eqType == Equipment.Type.TrainingStation)
            {
				price = dataobj.getTraningCost();
				if (dataobj.decreaseMoney(price, false))
                {
					Review.Score reviewScore = Review.Score.Normal;
					if (Utils.chance(50))
					{
						bResult = true;
						int expNeeded = dataobj.getNextLvDiffExp();
						// Success grants 3 to 10 percent of the experience to the next level; 1000
						// needed at 0.05 gives 50. A factor above 0.086 raises the review by two,
						// any other success by one.
						float factor = Utils.randomWithin(0.03f, 0.1f);
						expNeeded = Mathf.RoundToInt(expNeeded * factor);
						increaseExp(expNeeded);
						
						// update review over the normal attribute
						float diff = 0.1f - 0.03f;
                        float lowFactor = 0.03f + diff * 0.8f;
                        if (factor > lowFactor)
                            reviewScore += 2;
                        else if (factor > 0.03f)
							reviewScore ++;
					}
					else
                    {
						reviewScore = Review.Score.Bad;
						if (dataobj.bRush)
                        {
							reviewScore = Review.Score.Poor;
						}
					}
					
					string reviewMsg = Review.generateMessageByTrainingScore(reviewScore);
					addReview(reviewScore, reviewMsg);
					
					targetEquipment.dataobj.income += price;
					GameData.instance.increaseTotalEarnedMoney(price);
				}
                else
                {
					logWarning("should not happen this.");
				}
			}
            else if (eqType == Equipment.Type.Bookcase)
            {
                price = dataobj.getTraningMagicCost();

				if (dataobj.decreaseMoney(price, false))
                {
					Review.Score reviewScore = Review.Score.Normal;
					Magic.Type mType = Magic.Type.Unknown;

					// Half the sessions try to learn a spell: a new one raises the review by two,
					// an already known one by one.
					if (Utils.chance(50))
					{
						int currMagicCount = dataobj.magics.Count;
						mType = dataobj.attemptLearnMagic();
						if (mType != Magic.Type.Unknown)
						{
							bResult = true;
							
							Vector2 posY = getHigherHeadPos();
							string str = Utils.getString("S_LEARNED_MAGIC");
							gameScene.showFlyingText(str, posY, 36, MyColor.purple);
							
							// update review over the normal attribute
							int magicCount = dataobj.magics.Count;
							if (magicCount > currMagicCount)
								reviewScore += 2;
							else
								reviewScore++; // already learned it, more normal.
						}
					}
					else
                    {
						reviewScore = Review.Score.Bad;
						if (dataobj.bRush)
                        {
							reviewScore = Review.Score.Poor;
						}
					}
					
					string reviewMsg = Review.generateMessageByMagicTrainingScore(reviewScore, mType);
					addReview(reviewScore, reviewMsg);
					
					targetEquipment.dataobj.income += price;
					GameData.instance.increaseTotalEarnedMoney(price);
				}
                else
                {
					logWarning("should not happen this.");
				}
			}
			else if (eqType == Equipment.Type.DiyStation)
			{
				gameScene.hideCraftingItemPanel(refId);

				if (diyItem != null)
                {
					price = diyItem.evalPrice(false);
					if (dataobj.decreaseMoney(price, false))
                    {
						bResult = true;
						// consume materials
						Dictionary<ItemMaterial.Type, int> materials = diyItem.getMaterials();
                        foreach (ItemMaterial.Type key in materials.Keys)
                        {
                            int count = materials[key];
							if (!GameData.instance.decreaseMaterial(key, count))
								logWarning("material is not enough. should not happen this!");
						}

						// create new diy item, but not decide quality yet
						Item newItem = GameManager.getPrototypeItem(diyItem);
						newItem.bPrototype = false;
						
						newItem.decideQuality();
						newItem.decideFactors();
						newItem.feedAttr(false, true);
						
						// evaluate price after feedAttr
						newItem.evalPrice(true);
						
						// show the diy item's name at the diy station
						Color newItemColor = Item.getColorByQuality(newItem.quality);
						Vector3 displayPos = targetEquipment.transform.position;
						displayPos.y += 0.5f;
						gameScene.showFlyingText(newItem.name, displayPos, 36, newItemColor);
						
						// show flying materials for diy
						displayPos = targetEquipment.transform.position;
						List<ItemMaterial.Type> matList = new List<ItemMaterial.Type>();
                        Dictionary<ItemMaterial.Type, int> matDict = newItem.getMaterials();
                        foreach (ItemMaterial.Type key in matDict.Keys)
                        {
                            matList.Add(key);
						}

						gameScene.showFlyingMaterials(matList, displayPos, 0.5f);

						dataobj.feedItem(newItem);
						Review.Score reviewScore = calculateReviewScore(newItem);
						string msg = Review.generateMessageByDIYScore(reviewScore, newItem);
						addReview(reviewScore, msg);

						targetEquipment.dataobj.income += price;
						GameData.instance.increaseTotalEarnedMoney(price);
					}
                    else
                    {
						logWarning("should not happen this. consume money failed.");
					}
					
					diyItem = null;
				}
			}
			
			targetEquipment = null;

			if (bResult)
			{
				showEmotion(Emotion.Happy);
			}
            else
            {
    			showEmotion(Emotion.Disappoint);
    			SoundManager.play("disappoint");
            }
			
			// A positive price is added to the shop's money and shown flying above the head.
			if (price > 0)
            {
				gameScene.increaseMoney(price);
				gameScene.showFlyingGainedMoney(price, getHigherHeadPos());
			}

            // after above operations, back to shopping again
			dataobj.bDidShopping = true;
			processNextActionInShopRoutine();
        }
        else
        {
			logWarning("there is no target equipment.");
		}
	}

    /// <summary>
    /// Releases the equipment, clears the answered flag, marks that the customer shopped, shows
    /// happiness or talk by the result and resumes shopping.
    /// </summary>
    public void notifyEquipmentActionDone(bool result)
    {
        if (targetEquipment != null && targetEquipment.occupiedMonster == this)
        {
            targetEquipment.occupiedMonster = null;
        }

        bHasResponsed = false;
        targetEquipment = null;

        dataobj.bDidShopping = true;
        if (result)
        {
            showEmotion(Emotion.Happy);
        }
        else
        {
            showEmotion(Emotion.Talking);    
        }
        processNextActionInShopRoutine();
    }

    /// <summary>
    /// Training needs enough money and a level below 99.
    /// </summary>
    bool isAbleToTraining()
    {
        int cost = dataobj.getTraningCost();
        return (dataobj.money >= cost) && (dataobj.level < 99);
    }

	bool isAbleToReadBook()
	{
		int cost = dataobj.getTraningMagicCost();
		return (dataobj.money >= cost) && (dataobj.isWiseMonster());
	}

    /// <summary>
    /// The DIY station is offered only to customers holding at least 1000 money.
    /// </summary>
    bool isAbleToDIY()
    {
		return dataobj.money >= 1000;
    }

    /// <summary>
    /// True if the weapon or any armor has fewer than 10 attributes and its enchant cost is
    /// affordable.
    /// </summary>
    bool isAbleToEnchant()
    {
        int money = dataobj.money;
        if (dataobj.weapon != null)
        {
            // check if max attribute added already
            if (dataobj.weapon.attrList.Count < 10)
            {
                int cost = dataobj.weapon.getEnchantCost();
                if (money >= cost)
                {
                    return true;
                }
            }
        }

        foreach (Armor arm in dataobj.armors.Values)
        {
            if (arm != null)
            {
                // check if max attribute added already
                if (arm.attrList.Count < 10)
                {
                    int cost = arm.getEnchantCost();
                    if (money >= cost)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Opens the enchant dialog for this customer when it still qualifies.
    /// </summary>
    void processEnchant()
    {
        if (gameScene != null && isAbleToEnchant())
        {
            gameScene.showMonsterEquipmentDlg(dataobj, ItemInfoDialog.Mode.Enchant);
            hideDialogue();
        }
        else
        {
            log("there is no weapon or armor!");
        }
    }

    /// <summary>
    /// True if the weapon or any armor is below max durability and its repair cost is affordable.
    /// </summary>
    bool isAbleToRepair()
    {
        int money = dataobj.money;
        if (dataobj.weapon != null)
        {
            //  current durability is lower that max value
            if (dataobj.weapon.durability < dataobj.weapon.maxDurability)
            {
                int repairCost = dataobj.weapon.getRepairCost();
                if (money >= repairCost)
                {
                    return true;
                }
            }
        }

        foreach (Armor arm in dataobj.armors.Values)
        {
            if (arm != null)
            {
                //  current durability is lower that max value
                if (arm.durability < arm.maxDurability)
                {
                    int repairCost = arm.getRepairCost();
                    if (money >= repairCost)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Opens the repair dialog for this customer when it still qualifies.
    /// </summary>
    void processRepair()
    {
        if (gameScene != null && isAbleToRepair())
        {
            gameScene.showMonsterEquipmentDlg(dataobj, ItemInfoDialog.Mode.Repair);
            hideDialogue();
        }
        else
        {
            log("there is no weapon or armor!");
        }
    }

    /// <summary>
    /// True if the weapon or any armor is below its max level, the customer's level is at least ten
    /// times the item level, and the upgrade is affordable; a level 3 weapon needs level 30.
    /// </summary>
    bool isAbleToUpgrade()
    {
        int money = dataobj.money;
        if (dataobj.weapon != null)
        {
            //  max level of this item is 10, and condition is fulfilled
            if (dataobj.weapon.level < Weapon.MAX_LEVEL)
            {
                int requiredLevel = dataobj.weapon.level * 10;
                if (dataobj.level >= requiredLevel)
                {
                    int upgradeCost = dataobj.weapon.getUpgradeCost();
                    if (money >= upgradeCost)
                    {
                        return true;
                    }
                }
            }
        }
        
        foreach (Armor arm in dataobj.armors.Values)
        {
            if (arm != null)
            {
                //  max level of this item is 10, and condition is fulfilled
                if (arm.level < Armor.MAX_LEVEL)
                {
                    int requiredLevel = arm.level * 10;
                    if (dataobj.level >= requiredLevel)
                    {
                        int upgradeCost = arm.getUpgradeCost();
                        if (money >= upgradeCost)
                        {
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

	/// <summary>
	/// Opens the upgrade dialog for this customer when it still qualifies.
	/// </summary>
	void processUpgrade()
	{
        if (gameScene != null && isAbleToUpgrade())
        {
            gameScene.showMonsterEquipmentDlg(dataobj, ItemInfoDialog.Mode.Upgrade);
            hideDialogue();
        }
        else
        {
            log("there is no weapon or armor!");
        }
    }

	public void resetHasResponsedFlag()
    {
		bHasResponsed = false;
	}

	/// <summary>
	/// Starts at Normal: favorite weapons give Excellent and terrible ones Poor, a new armor slot
	/// adds one, an item two or more tiers below the customer (level / 10 + 1, potions counting
	/// double) loses one, Rare quality or better adds one. The result is scaled by the item's main
	/// attribute factor and rounded.
	/// </summary>
	Review.Score calculateReviewScore(Item purchasedItem)
    {
        Review.Score basicScore = Review.Score.Normal;
        
        // decide the factor of mainAttr
		float factor = purchasedItem.mainAttrFactor;

		// update with the special case.
		if (purchasedItem.kind == Item.Kind.Weapon)
        {
			Weapon weapon = (Weapon)purchasedItem;
            Monster.WeaponFamiliar familiar = dataobj.getWeaponFamiliar(weapon);
            if (familiar == Monster.WeaponFamiliar.Favorite)
            {
                basicScore = Review.Score.Excellent;
            }
            else if (familiar == Monster.WeaponFamiliar.Terrible)
            {
                basicScore = Review.Score.Poor;
            }
		}
        else if (purchasedItem.kind == Item.Kind.Armor)
        {
            Armor armor = (Armor)purchasedItem;
            Armor currArmor = dataobj.getArmor(armor.type);
            if (currArmor == null)
                basicScore++;
		}

        int level = purchasedItem.level;
        if (purchasedItem.kind == Item.Kind.Potion)
        {
            level *= 2;
        }
        int diffLv = (dataobj.level / 10 + 1) - level;
        if (diffLv >= 2)
        {
            basicScore --;
        }

		if ((int)purchasedItem.quality >= (int)Item.Quality.Rare)
        {
			basicScore ++;
		}

		Review.Score feedbackResult = (Review.Score)Mathf.RoundToInt((int)basicScore * factor);
        return feedbackResult;
	}

	/// <summary>
	/// Builds a review with this customer's look and stores it globally, then tells the shop to
	/// refresh.
	/// </summary>
	void addReview(Review.Score score, string msg)
    {
        Review review = Review.getInstance(dataobj.type, dataobj.style, dataobj.getDisplayColor(), msg, score);
		GameData.instance.addReview(review);
        gameScene.notifyReviewDataChanged();
	}

    /// <summary>
    /// Posts a review whose message is generated from the score and item; a null item only logs a
    /// warning.
    /// </summary>
    void addReviewByItem(Review.Score score, Item item)
    {
        if (item != null)
        {
            string msg = Review.generateMessageByScoreAndItem(score, item);
            addReview(score, msg);
        }
        else
        {
            logWarning("item is null!");
        }
    }

	/// <summary>
	/// Walks to a random point in the spawn area on the side the customer is heading.
	/// </summary>
	protected void leaving()
    {
		GameObject area = (dataobj.bDirectionRight) ? gameScene.rightSpawnArea
		                                            : gameScene.leftSpawnArea;
		Vector2 pos = Utils.getRandomPosWithin(area);
		moveTo(pos);
	}

	/// <summary>
	/// Stops the shop routine and stands idle for THINK_DURATION, then runs the callback and,
	/// unless told not to, resumes shopping without advancing the status.
	/// </summary>
	public void talking(Utils.MyCallback callback = null, bool bContinueAction = true)
    {
        stopNextActionInShopRoutine();

		stop();
		idle();

		// idle for a while
		delayProcess(THINK_DURATION, () => {
			if (callback != null)
				callback();

			if (bContinueAction)
				processNextActionInShopRoutine(PROCESS_ACTION_IN_SHOP_DELAY, false);
		});
	}
    
	/// <summary>
	/// Invites a passer-by who has not visited yet: it switches to Coming and is marked as visited.
	/// </summary>
	public void turnBack()
    {
		if (isPassingBy() && !dataobj.bVisistedShop)
        {
			showEmotion(Emotion.Happy);
			SoundManager.play("invited", 0.3f);
			dataobj.status = Monster.Status.Coming;
			dataobj.bVisistedShop = true;
		}
	}

    /// <summary>
    /// Companion slots around the boss one unit apart: four diagonals first, then above and below,
    /// then left and right. The ninth companion reuses the first slot.
    /// </summary>
    void initFollowOffset(int index)
    {
        float offset = 1.0f;
        switch (index % 8)
        {
        case 0:
            followOffset.x = -offset;
            followOffset.y = offset;
        break;
        case 1:
            followOffset.x = offset;
            followOffset.y = offset;
        break;
        case 2:
            followOffset.x = -offset;
            followOffset.y = -offset;
        break;
        case 3:
            followOffset.x = offset;
            followOffset.y = -offset;
        break;
        case 4:
            followOffset.x = 0;
            followOffset.y = offset;
        break;
        case 5:
            followOffset.x = 0;
            followOffset.y = -offset;
        break;
        case 6:
            followOffset.x = -offset;
            followOffset.y = 0;
        break;
        case 7:
            followOffset.x = offset;
            followOffset.y = 0;
        break;
        }
    }

	/// <summary>
	/// Links the companion to the player and picks its slot from one less than addCompanion's
	/// return value; optionally places it there at once.
	/// </summary>
	public void assignBoss(Player aBoss, bool bSetPosition = true)
	{
		boss = aBoss;

		if (boss != null)
        {
			int index = boss.addCompanion(this) - 1;
            initFollowOffset(index);

			// set position if required
			if (bSetPosition)
            {
				Vector2 destPos = boss.transform.position + (Vector3)followOffset;
                setFootPos(destPos);
			}
		}
	}
    
	/// <summary>
	/// When the boss moves under Follow, an idle companion that is not controlled follows after 0.1
	/// s.
	/// </summary>
	public void onBossMoving()
    {
        Const.Command command = adventureScene.getCommand();
		if (command == Const.Command.Follow && targetEnemy == null && !bControlling)
        {
			delayProcess(0.1f, () => {
				followBoss(0.02f);
			});
		}
	}

	/// <summary>
	/// Switching to Hold pins each monster companion to where it stands.
	/// </summary>
	public void onCommandChange()
    {
        if (dataobj.isMonster())
        {
            Const.Command command = adventureScene.getCommand();
            if (command == Const.Command.Hold)
            {
                resetPivotPos();
            }
        }
    }

    public void resetPivotPos()
    {
		pivotPos = transform.position;
    }

    /// <summary>
    /// Boss position plus this companion's slot offset; (-9999, -9999) when there is no boss.
    /// </summary>
    Vector2 getFollowPos()
    {
        if (boss != null)
        {
		    return (Vector2)boss.transform.position + followOffset;
        }
        else
        {
            logWarning("there is no boss to follow!");
            return new Vector2(-9999f, -9999f);
        }
    }

    /// <summary>
    /// Makes the follow slot the pivot and walks there with a random offset of integer steps from
    /// -5 to 5 times offsetFactor on each axis.
    /// </summary>
    void followBoss(float offsetFactor = 0.02f)
    {
		Vector2 offsetedPos = getFollowPos();
        
		pivotPos = offsetedPos;
		
		// set range then follow.
		if (offsetFactor > 0)
        {
			float offsetX = Utils.randomIntWithin(-5, 5) * offsetFactor;
			float offsetY = Utils.randomIntWithin(-5, 5) * offsetFactor;
			offsetedPos.x += offsetX;
			offsetedPos.y += offsetY;
		}
		
		moveTo(offsetedPos);
	}

	/// <summary>
	/// Only starts a wander when not already moving; wanders around the pivot when one is set, else
	/// around the current position, by integer steps times factor.
	/// </summary>
	protected void moveRandom(float factor = 0.2f)
    {
        if (!bMoving)
        {
            Vector2 currPos = getFootPos();

            Vector2 pos = currPos;
            if (pivotPos.x > -9999f && pivotPos.y > -9999f)
            {
                pos = pivotPos;
            }

		    Vector2 endPos = Vector2.zero;

		    float offsetX = Utils.randomIntWithin(-5, 5) * factor;
		    float offsetY = Utils.randomIntWithin(-5, 5) * factor;

            endPos.x = pos.x + offsetX;
            endPos.y = pos.y + offsetY;
		
            moveTo(endPos);
        }
	}

	/// <summary>
	/// Target spot half a unit short of the enemy on this creature's side with a random vertical
	/// spread, trimmed to at most MAX_MOVE_DISTANCE from here; (-9999, -9999) when invalid or
	/// without a target.
	/// </summary>
	protected Vector2 getTargetMonsterNearPos(MonsterSprite target)
    {
		Vector2 retPos = new Vector2(-9999f, -9999f);

        if (!isValid)
            return retPos;

        if (target == null)
        {
            logWarning("target monster is null!!");
            return retPos;
        }

        Vector2 currPos = getFootPos();
        retPos = target.getFootPos();
		
		// calculate a new endpoint
        float offset = 0.5f;
        if (retPos.x > currPos.x)
        {
            retPos.x -= offset;
        }
        else
        {
            retPos.x += offset;
        }

        float offsetY = Utils.randomInt(10) * 0.1f - 0.5f;
        retPos.y += offsetY;
        
        float d = Utils.getDistance(currPos, retPos);
        if (d > MAX_MOVE_DISTANCE)
        {
            retPos = Utils.getPosBetween2PosByDistance(currPos, retPos, MAX_MOVE_DISTANCE);
        }
		return retPos;
	}

    /// <summary>
    /// Walks to the equipment's visit or operating spot; within 0.3 no walk starts, so the arrival
    /// logic is called directly because no navigation event would fire.
    /// </summary>
    public virtual void moveToEquipment(EquipmentSprite eqs, bool bOperate = false)
    {
        if (eqs == null)
        {
            logWarning("the passed equipment variable is null!");
            return ;
        }

        Vector2 endPos = (bOperate) ? eqs.getOperatePos() : eqs.getVisitPos();
        
        Vector2 currPos = getFootPos();
        float distance = Utils.getDistance(currPos, endPos);
        if (distance > 0.3f)
        {
            moveTo(endPos);
        }
        else
        {
            decideWhenArriveInShop();
        }
    }

    public void moveTo(float x, float y)
    {
        moveTo(new Vector2(x, y));
    }

    /// <summary>
    /// Records the destination, faces it and hands it to the agent after stopping the current path.
    /// Returns false when the creature cannot act, the agent is missing or the destination is
    /// rejected; bMoving is set before the agent is asked.
    /// </summary>
    public virtual bool moveTo(Vector2 endPos)
    {
		movingDuration = 0f;

		if (!isActionable())
        {
			return false;
		}

		Vector2 currPos = getFootPos();
		orgTargetPos = endPos;

		bMoving = true;
		if (endPos.x != currPos.x)
        {
            changeDirection((endPos.x > currPos.x));
		}

		PolyNavAgent agent = GetComponent<PolyNavAgent>();
        if (agent != null)
        {
		    agent.Stop();
            if (agent.SetDestination(endPos))
            {
                return true;
            }
        }
        else
        {
		    logError("cannot get the PolyNavAgent object!!!");
        }		

		return false;
	}

	/// <summary>
	/// Clears the moving and clicking flags and stops the agent without changing the animation.
	/// </summary>
	public virtual void stop()
    {
		bClicking = false;
		bMoving = false;

        if (_agent != null)
            _agent.Stop();
    }

	public void face(MonsterSprite another)
    {
        if (isValid && another != null)
        {
		    face(another.gameObject);
        }
	}

	/// <summary>
	/// Faces left or right depending on whether the object is right of this one.
	/// </summary>
	public void face(GameObject gobj)
    {
        if (isValid)
        {
		    Vector2 p1 = transform.position;
		    Vector2 p2 = gobj.transform.position;
		    bool rightFlag = p2.x > p1.x;
		    changeDirection(rightFlag);
        }
	}
    
	/// <summary>
	/// Turning right rotates the whole transform 180 degrees about y, which mirrors every child.
	/// The message label's x is negated so the text stays beside the head, and the money eyes get
	/// their own offset and scale.
	/// </summary>
	public void changeDirection(bool bRight)
    {
        if (isValid)
        {
            if (bRight != bFaceRight)
		    {
			    if (bRight)
			    {
				    transform.rotation = Quaternion.Euler(0, 180, 0);
			    }
			    else
                {
				    transform.rotation = Quaternion.Euler(0, 0, 0);
			    }
			    
			    bFaceRight = bRight;
			    
			    // change the message label
			    if (dialogue != null && dialogue.activeInHierarchy)
			    {
			        Transform tf = dialogue.transform.Find("Message");
			        if (tf != null)
                    {
			            Vector3 pos = tf.localPosition;
			            pos.x *= -1;
			            tf.localPosition = pos;
			        }
			    }

                // changing position and scale for moneyEyes with different direction
                if (moneyEyes != null)
                {
                    if (bRight)
                    {
        				moneyEyes.transform.localPosition = new Vector2(-0.15f, 0f);
        				moneyEyes.transform.localScale = new Vector3(-1f, 1f, 1f);
                    }
                    else
                    {
        				moneyEyes.transform.localPosition = new Vector2(0f, 0f);
        				moneyEyes.transform.localScale = new Vector3(1f, 1f, 1f);
                    }
                }
		    }
        }
	}

    /// <summary>
    /// Rush customers walk at speed 3, others at 1.
    /// </summary>
    public void initWalkSpeed()
    {
        if (dataobj.bRush)
        {
            setWalkSpeed(3f);
        }
        else
        {
            setWalkSpeed(1f);
        }
    }

    /// <summary>
    /// Sets the agent's maximum speed.
    /// </summary>
    public virtual void setWalkSpeed(float speed)
    {
        PolyNavAgent agent = GetComponent<PolyNavAgent>();
        agent.maxSpeed = speed;
	}

    /// <summary>
    /// At each waypoint, faces the next point of the path.
    /// </summary>
    protected virtual void onTurning(Vector2 pos)
    {
		Vector2 destPoint = _agent.nextPoint;

        changeDirection((destPoint.x > pos.x));
	}

	/// <summary>
	/// At navigation start, plays the walk pose and faces the first path point.
	/// </summary>
	protected virtual void onMove()
    {
        walk();

        // compute new direction
        Vector2 startPos = _agent.position;
        Vector2 destPoint = _agent.nextPoint;

        changeDirection((destPoint.x > startPos.x));
    }

    /// <summary>
    /// Ends a move: a controlled move hands control back and requests a loop restart, with hooks
    /// for bribed humans and the tutorial. Then it idles, updates depth, fires onArriveCB and runs
    /// the scene's arrival decision.
    /// </summary>
    protected virtual void onArrive()
    {
        bMoving = false;
        if (bControlling)
        {
            bControlling = false;
            bReProcessAction = true;

            // for trigger human to speak with player
            if (dataobj.isHuman(false))
            {
                adventureScene.onHumanPickedBribe();
            }
            else if (dataobj.isMonster(false) && adventureScene.bTutorialEnabled)
            {
                adventureScene.clearIndicators();
                adventureScene.showTutorial(158);
            }
        }

        idle();
        initSortingOrder(0);
        
        if (onArriveCB != null)
            onArriveCB(this);

        if (adventureScene != null)
        {
            decideWhenArriveInAdventure();
        }
        else if (gameScene != null)
        {
            decideWhenArriveInShop();
        }
        else if (marketScene != null)
        {
            decideWhenArriveInMarket();
        }
    }

	/// <summary>
	/// Nothing happens on arrival in adventure; the adventure loop makes the next decision.
	/// </summary>
	protected virtual void decideWhenArriveInAdventure()
	{
	}

	/// <summary>
	/// Decides what a customer does at its destination: shoppers look over the equipment and act
	/// after a delay, checkout customers start waiting, and if nothing happens the shop routine
	/// continues.
	/// </summary>
	protected virtual void decideWhenArriveInShop()
	{
		if (!isActionable() || bWaitingResponse)
			return ;
		
        bool didAction = false;
		if (targetEquipment != null)
        {
			face(targetEquipment.gameObject);
		}
		
		if (isShopping())
        {
			// try to browse item, operate the equipment...
            if (targetEquipment != null && targetEquipment.dataobj.isAbleToBeVisited()) {
                face(targetEquipment.gameObject);
                
                float delay = Utils.randomWithin(0.1f, 0.3f);
				
				// Racks and unused DIY stations get a long look: thinking starts after 1–2 s and
				// lasts 2.5 s, then 2–4 s more pass. With 1.5 and 3 the delay is 7 s; rush
				// customers halve it twice to 2.5 s. Other equipment waits 0.1–0.3 s.
				if (targetEquipment.isRack() || ((targetEquipment.dataobj.type == Equipment.Type.DiyStation) && diyItem == null))
				{
					delay = Utils.randomWithin(1f, 2f);
					delayProcess(delay, () => {
						thinkSerially(THINK_DURATION);
					});
					delay += THINK_DURATION;
					
					if (dataobj.bRush)
					{
						delay /= 2f;
					}
					
					delay += Utils.randomWithin(2f, 4f);
					
					if (dataobj.bRush)
					{
						delay /= 2f;
					}
				}

				// after staring at the equipment, do some jobs.
				delayProcess(delay, () => {
  					hideThinkingBubble();

					if (targetEquipment == null) {
						logWarning("should not happen this!!");
						return ;
					}

					// record browsed counter, avoid go there again.
					if (!browsedEquipments.Contains(targetEquipment))
						browsedEquipments.Add(targetEquipment);

					if (targetEquipment.isRack())
                    {
						RackSprite rs = (RackSprite)targetEquipment;
                        if (dataobj.bThief)
                        {
                            stealRackItems(rs);
                        }
                        else
                        {
						    // browse items on rack
						    List<Item> itemList = new List<Item>(rs.getItems());
						    Item.Kind kind = rs.getAcceptableItemKind();
						    Item it = browseItems(itemList, kind);

                            if (it != null)
                            {
                                if (addChosenItem(it))
                                {
                                    SoundManager.play("choose_item", 0.3f);
							    }
                            }
                        }
						
						targetEquipment = null;
						processNextActionInShopRoutine();
					}
					else if (targetEquipment.dataobj.isAbleToBeWaited())
					{
                        // wait for a while, show icon according the type of equipment.
						if (!bWaitingResponse && !bHasResponsed)
                        {
							Sprite waitSpr = null;
							switch (targetEquipment.dataobj.type)
							{
							case Equipment.Type.Enchanter:
								waitSpr = Utils.getSpriteFromSheet("icon_enchant_item");
								break;
							case Equipment.Type.Repairer:
								waitSpr = Utils.getSpriteFromSheet("icon_repair_item");
								break;
							case Equipment.Type.Upgrader:
								waitSpr = Utils.getSpriteFromSheet("icon_upgrade_item");
								break;
							}

							if (showWaitingResponse(waitSpr))
							{
								bWaitingResponse = true;
							}
						}
                        else
                        {
							log("already waiting for response...");
						}
					}
                    else if (targetEquipment.dataobj.isAbleToBeOperated())
                    {
                        // operate the equipment ...
                        processOperating();
                    }
				});
				
                didAction = true;
			}
		}
        else if (dataobj.status == Monster.Status.CheckOut)
        {
			// waiting for response. 
			if (!bWaitingResponse && !bHasResponsed)
            {
				didAction = showWaitingCheckout();  // check out
				if (didAction)
                {
					bWaitingResponse = true;
				}
			}
            else
            {
				log("already waiting for checkout...");
			}
		}
		
		if (!didAction)
        {
			// monster doesn't do any action at the equipment
			processNextActionInShopRoutine();
		}
	}

	/// <summary>
	/// Market creatures that reach a spawn area are handed to onRemoveCB.
	/// </summary>
	protected virtual void decideWhenArriveInMarket()
	{
        if (marketScene.isMonsterOnTheSpawnArea(this))
        {
            if (onRemoveCB != null)
                onRemoveCB(this);
        }
    }

    /// <summary>
    /// Reserves the item against tmpMoney, marks the customer as having shopped and removes the
    /// item from its rack or from the stash. Fails for too little money or too low a level,
    /// optionally with an alert.
    /// </summary>
    public bool addChosenItem(Item item, bool bShowAlert = false)
    {
		// lower price on sale
		int price = item.getAcutalPrice();
        int requiredLevel = item.getRequiredLevel();
		
		if (dataobj.tmpMoney >= price)
        {
            if (dataobj.level >= requiredLevel)
            {
			    dataobj.tmpMoney -= price;
			
			    dataobj.chosenItems.Add(item);
				dataobj.bDidShopping = true;

				if (item.rack != null)
				{
					// remove the item from rack, update rack display
					RackSprite rs = gameScene.findRackSpriteByData(item.rack);
					item.rack.removeItem(item);
					item.rack = null;
					
					if (rs != null)
					{
						rs.updateDisplay();
					}
				}
				else
				{
					// remove item from stash
					GameData.instance.removeStashItem(item);
				}

                showPackage();

                return true;
            }
			else
            {
				if (bShowAlert)
                {
					gameScene.alert("S_ALERT_MONSTER_CANNOT_EQUIP_ITEM");
					SoundManager.playError();
				}
			}
		}
        else
        {
			log("doesn't have enough money to purchase the item. tmpMoney: " + dataobj.tmpMoney);
			
			if (bShowAlert)
            {
				gameScene.alert("S_ALERT_MONSTER_CANNOT_AFFORD");
				SoundManager.playError();
			}
		}

        return false;
	}

    /// <summary>
    /// An unreachable destination stops the creature; in the shop it goes back to the shopping
    /// routine.
    /// </summary>
    protected virtual void onCantMove()
    {
        logWarning("can't move...");

        stop();
        idle();
        
        if (gameScene != null)
        {
            // if destination is unreachable, let monster goes back to shopping.
            processNextActionInShopRoutine();
        }
    }

	/// <summary>
	/// Dead creatures are placed 200 orders lower so they draw under the living.
	/// </summary>
	public override int initSortingOrder(int offset = SORTING_ORDER_OFFSET)
    {
		if (!isAlive())
        {
			offset -= SORTING_ORDER_OFFSET_DEAD;
		}

        return base.initSortingOrder(offset);
	}

	/// <summary>
	/// Orders from base z: body and legs at z and z+1 (legs on top while walking), head and hands
	/// z+2, dead face z+3, canvas z+4, icons z+5, shadow z-100, dead shadow z-200.
	/// </summary>
	public override void setSortingOrder(int z)
    {
		int currOrder = getSortingOrder();
		
		if (deadFace != null)
        {
			Utils.setSortingOrder(deadFace, z + 3);
		}
		
		if (head != null)
        {
			Utils.setSortingOrder(head, z + 2);
		}

		if (hands != null)
        {
			Utils.setSortingOrder(hands, z + 2);
		}
		
        if (shadow != null)
        {
            Utils.setSortingOrder(shadow, z - SHADOW_Z_OFFSET);
        }
        
        if (deadShadow != null)
        {
            Utils.setSortingOrder(deadShadow, z - SORTING_ORDER_OFFSET_DEAD);
        }

		if (legs != null && body != null) {
			if (animStatus == AnimStatus.Walk) {
				Utils.setSortingOrder(legs, z + 1);
				Utils.setSortingOrder(body, z);
			} else {
				Utils.setSortingOrder(legs, z);
				Utils.setSortingOrder(body, z + 1);
			}
		}

		canvas.sortingOrder = z + 4;
		
		// Canvas children use the new canvas order.
		foreach (Transform tf in canvas.transform)
		{
			Utils.setSortingOrder(tf.gameObject, canvas.sortingOrder);
		}

		foreach (Transform tf in specialIconsPanel.transform)
		{
			Utils.setSortingOrder(tf.gameObject, canvas.sortingOrder + 1);
		}

		Utils.setSortingOrder(effectPanel, canvas.sortingOrder + 1);
		// Effect children keep their offset from the old base; one at -90 with an old base of 10
		// moves to -70 when the base becomes 30.
		foreach (Transform tf in effectPanel.transform)
        {
		    int o = Utils.getSortingOrder(tf.gameObject);
			int diff = o - currOrder;
			Utils.setSortingOrder(tf.gameObject, z + diff);
		}
        
        // change sortingOrder of the holding item
        if (stuffPanel != null)
        {
            // The package is kept one order above the hands.
            Transform tf = stuffPanel.transform.Find("Package");
            if (tf != null)
            {
                int handSortingOrder = Utils.getSortingOrder(hands);
                Utils.setSortingOrder(tf.gameObject, handSortingOrder + 1);
            }
        }
	}
    
    /// <summary>
    /// Inverse of setSortingOrder: the base is four below the canvas.
    /// </summary>
    public override int getSortingOrder()
    {
        return canvas.sortingOrder - 4;
    }

    public int getCanvasSortingOrder()
    {
        return canvas.sortingOrder;
    }

    /// <summary>
    /// Only one timed potion can work at once; instant potions can be drunk anytime. Returns
    /// whether drinking started.
    /// </summary>
    public bool drink(Potion pt)
    {
		if (pt.effectTime > 0 && dataobj.workingPotion != null)
        {
			// already has a effecting potion, return; only take one effect potion at the same time.
			return false;
		}

        StartCoroutine(processDrinkRoutine(pt));
		return true;
    }

	/// <summary>
	/// Deactivates the creature and makes it invincible for 0.5 s, applies the potion, shows it
	/// tilted 30 degrees in hand, shows restored numbers in adventure and removes it from the
	/// inventory. After a second it idles and reactivates, unless the potion plays an animation
	/// that does so itself.
	/// </summary>
	IEnumerator processDrinkRoutine(Potion pt)
    {
		if (pt != null)
        {
			if (pt.isAvailable() && isActionable())
            {
				log("drink potion: " + pt);
				// don't be attacked while drinking - 
				bInvincible = true;
				deactivate();
                stop();

                pt.affectEffectWithMonster(this);
                
				take();
				hideDialogue();
				
				if (dataobj.isHuman(false))
                {
					log("############## bFaceRight: " + bFaceRight);
				}
				
				PotionSprite obj = createHoldingPotion(pt);
				if (obj != null)
                {
                    int angle = (bFaceRight) ? 30 : -30;
					obj.transform.Rotate(Vector3.forward * angle);
				}
				
				// play drink effect.
				playSoundEffect("drink");

				// write flying numbers if it has healing.
				if (pt.hp > 0 && adventureScene != null)
                {
					showFlyingRestoredHp(pt.hp);
                    showHealthBar();
				}
				
				if (pt.mp > 0 && adventureScene != null)
                {
					showFlyingRestoredMp(pt.mp);
				}

				// consume current working potion
				if (pt.effectTime > 0)
                {
                    // long time effect
					dataobj.workingPotion = pt;
				}

				// remove from potion list
				dataobj.removePotion(pt);
				
				yield return new WaitForSeconds(0.5f);
				bInvincible = false;

				yield return new WaitForSeconds(0.5f);
				idle();
				if (!pt.willPlayAnimation())
                {
					// animation process will handle this in the end if animation played.
					shouldReactivate();
				}
			}
		}
	}
    
    protected void showFlyingDamage(int val)
    {
        if (adventureScene != null)
        {
            Vector2 currPos = getHigherHeadPos();
            adventureScene.showFlyingDamage(val, currPos);
        }
    }
    
    void showFlyingCriticalHit()
    {
        if (adventureScene != null)
        {
            Vector2 currPos = getHigherHeadPos();
            currPos.x -= 0.2f;
            currPos.y += 0.2f;
            adventureScene.showFlyingCriticalHit(currPos);
        }
    }

    void showFlyingMiss()
    {
        if (adventureScene != null)
        {
            Vector2 currPos = getHigherHeadPos();
            adventureScene.showFlyingMiss(currPos);
        }
    }
    
    void showFlyingRestoredHp(int val)
    {
        if (adventureScene != null)
        {
            Vector2 currPos = getHigherHeadPos();
            adventureScene.showFlyingRestoredHp(val, currPos);
        }
    }
    
    void showFlyingRestoredMp(int val)
    {
        if (adventureScene != null)
        {
            Vector2 currPos = getHigherHeadPos();
            currPos.y += 0.04f;
            currPos.x += 0.3f;
            adventureScene.showFlyingRestoredMp(val, currPos);
        }
    }

    /// <summary>
    /// Seconds per attack, 1000 divided by attack speed; speed 1250 gives 0.8 s.
    /// </summary>
    public float getAttackInterval()
    {
        float duration = 1.0f;
        float speedFactor = 1000f / dataobj.getActualAttackSpeed();
        duration *= speedFactor;
        return duration;
    }

	/// <summary>
	/// Swings the weapon, or punches without one, at an attackable target or in a simulated
	/// training swing. Returns the attack interval even when no attack happens.
	/// </summary>
	public virtual float attack(bool bSimulate = false)
    {
		float duration = getAttackInterval();
		if (targetEnemy != null && targetEnemy.isAttackable() || bSimulate)
        {
			stop();
			face(targetEnemy);

			take();
			hideDialogue();
		
            createHoldingWeapon(dataobj.weapon);
            if (holdingItem != null)
            {
				playHoldingWeaponAnim(duration, bSimulate);
            }
            else
            {
			    playPunchAnim(duration, bSimulate);
            }
		}
        else
        {
            stopHoldingWeaponAnim();
		}

        return duration;
	}

    /// <summary>
    /// Applies damage to an attackable creature: shows numbers, clamps hp at zero, gives monsters
    /// experience for being hit, wears equipment, records the damage share, then runs death or
    /// shows the health bar and triggers Anger.
    /// </summary>
    public virtual void hurt(int dmg, MonsterSprite attacker, bool bCritical = false)
    {
		if (isAttackable())
        {
            if (bCritical)
            {
                showFlyingCriticalHit();
            }
            showFlyingDamage(dmg);

            dataobj.hp -= dmg;
            if (dataobj.hp < 0)
            {
                dataobj.hp = 0;
            }
            
			if (dataobj.isMonster() && attacker != null)
            {
				// gain exp while hurt.
				int dmgExp = attacker.dataobj.calculateDeadExp() / ENTER_SHOP_CHANCE;
				increaseExp(dmgExp);
			}
            if (!bFake && !bSummoned)
            {
                dataobj.decreaseItemDurabilityWhenHurt(bCritical);
            }
            
            if (hurtDic != null)
            {
				// Damage from a summon is recorded under its summoner; only monster attackers are
				// recorded.
				MonsterSprite tmpMon = attacker;
				if (attacker != null && attacker.bSummoned && attacker.summoner != null)
                {
					tmpMon = attacker.summoner;
				}
				
				if (tmpMon != null && tmpMon.dataobj.isMonster(false))
                {
					int prevDmg = 0;
					if (hurtDic.ContainsKey(tmpMon))
						prevDmg = hurtDic[tmpMon];

					prevDmg += dmg;
					hurtDic[tmpMon] = prevDmg;
                }
			}

            if (dataobj.hp == 0)
            {
				checkDead(attacker);
            }
            else
            {
				// if human or monster didn't die, show healthbar
                showHealthBar();

				if (dataobj.hasSkill(Skill.Type.Anger))
				{
					affectEffect(Effect.Type.Anger, dataobj.skill.duration, dataobj.skill.effectPoints);
				}
            }

            if (onHurtCB != null)
            {
                onHurtCB(this, dmg);
            }
        }
	}

    /// <summary>
    /// Creates a tool at level 1 and puts it in the hands; sticks are drawn 100 orders above the
    /// base.
    /// </summary>
    public GameObject createHoldingTool(BossItem.Type type)
    {
		GameObject obj = new GameObject();
		obj.name = "Tool";
		obj.AddComponent<SpriteRenderer>();
		BossItem bossItem = obj.AddComponent<BossItem>();
		
        bossItem.type = type;
        bossItem.level = 1;
		bossItem.init(false);
		
        createHoldingItem(obj);
        
        if (type == BossItem.Type.Stick)
        {
			Utils.setSortingOrder(obj, getSortingOrder() + 100);
		}

        return obj;
	}

	/// <summary>
	/// The held weapon's component, or null when nothing or a non-weapon is held.
	/// </summary>
	WeaponSprite getHoldingWeapon()
    {
		if (holdingItem != null)
        {
			WeaponSprite sp = holdingItem.GetComponent<WeaponSprite>();
			return sp;
        }

		return null;
	}

	/// <summary>
	/// Creates a held weapon sprite at the weapon's display scale; null for a missing or
	/// unavailable weapon.
	/// </summary>
	public virtual WeaponSprite createHoldingWeapon(Weapon weapon)
    {
		if (weapon != null && weapon.isAvailable())
        {
			string spriteName = weapon.getSpriteFilename();
		    GameObject obj = Utils.createSpriteGameObject(spriteName, "items_atlas");
        
		    if (obj != null)
            {
			    obj.name = "weapon";
			    WeaponSprite sp = obj.AddComponent<WeaponSprite>();
			    sp.dataobj = weapon;
                float scale = sp.dataobj.getDisplayScale();
                sp.transform.localScale = new Vector2(scale, scale);
			    sp.init(bFaceRight);
			    createHoldingItem(obj);

				return sp;
			}
            else
            {
				logWarning("cannot get sprite data!!! spriteName: " + spriteName);
			}
		}

		return null;
	}
    
	/// <summary>
	/// The held potion's component, or null when nothing or a non-potion is held.
	/// </summary>
	PotionSprite getHoldingPotion()
    {
		if (holdingItem != null)
        {
			PotionSprite sp = holdingItem.GetComponent<PotionSprite>();
			return sp;
        }

		return null;
	}

    /// <summary>
    /// Creates a held potion sprite at the potion's display scale with its offset set.
    /// </summary>
    public virtual PotionSprite createHoldingPotion(Potion potion)
    {
        if (potion != null)
        {
			string spriteName = potion.getSpriteFilename();
            GameObject obj = Utils.createSpriteGameObject(spriteName, "items_atlas");

            if (obj != null)
            {
                obj.name = "potion";
                PotionSprite sp = obj.AddComponent<PotionSprite>();
                sp.dataobj = potion;
                float scale = sp.dataobj.getDisplayScale();
                sp.transform.localScale = new Vector2(scale, scale);
                sp.initOffset();
                createHoldingItem(obj);

				return sp;
			}
            else
            {
				logWarning("cannot get sprite data!!! spriteName: " + spriteName);
			}
		}

		return null;
	}
    
    /// <summary>
    /// Replaces the held item. Its offset and scale grow with the creature's scale over
    /// DEFAULT_SCALE, bosses get a small extra offset, it is drawn above the hands and flipped when
    /// facing right.
    /// </summary>
    public virtual void createHoldingItem(GameObject obj)
    {
        if (isValid)
        {
            // remove existing holding weapon, if any.
            if (holdingItem != null)
            {
                Destroy(holdingItem);
            }

            // create new one
            ItemSprite it = obj.GetComponent<ItemSprite>();
            it.master = this;

            float factor = transform.localScale.x / DEFAULT_SCALE;

            Vector2 pos = transform.position;
            Vector2 itPos = it.getOffset();

            if (dataobj.bBoss)
            {
                itPos.x -= 0.1f;
                itPos.y += 0.06f;
            }

            itPos.x *= factor;
            itPos.y *= factor;
            pos += itPos;

            obj.transform.position = pos;
            obj.transform.SetParent(transform);
        
            int handSortingOrder = Utils.getSortingOrder(hands) + 1;
            Utils.setSortingOrder(obj, handSortingOrder);

            // game ojbect resize
		    float localScaleY = Mathf.Abs(obj.transform.localScale.y);
            localScaleY *= factor;
		    obj.transform.localScale = new Vector2(localScaleY, localScaleY);
		    if (bFaceRight)
            {
			    it.flipHorizontalAsRight();
		    }

            holdingItem = obj;
        }
    }

    public virtual void hideHoldingItem()
    {
        if (holdingItem != null)
        {
            Destroy(holdingItem);
            holdingItem = null;
        }
    }

	/// <summary>
	/// Starts the weapon swing; its callback runs the hit logic, and simulated swings play the miss
	/// sound.
	/// </summary>
	public void playHoldingWeaponAnim(float duration = 1.0f, bool bSimulate = false, float delay = 0f)
    {
		WeaponSprite sp = getHoldingWeapon();
		if (sp != null)
        {
			sp.startAnimation(duration, (WeaponSprite aWeaponSprite) => {
				onWaveWeapon(aWeaponSprite);
				if (bSimulate)
                {
					// play sound for miss
					playSoundEffect("attack_miss");
				}
			}, delay);
		}
        else
        {
			logWarning("there is no holding weapon.");
		}
	}
    
	/// <summary>
	/// Stops the held weapon's swing if one is held.
	/// </summary>
	public void stopHoldingWeaponAnim()
    {
		WeaponSprite sp = getHoldingWeapon();
        if (sp != null)
        {
            sp.stopAnimation();
        }
	}

    /// <summary>
    /// Melee reach: within 1.5 units of the target's body.
    /// </summary>
    protected bool isWithinHurtTargetDistance()
    {
        if (isValid && targetEnemy != null)
        {
            Vector2 pos = transform.position;
            Vector2 targetPos = targetEnemy.getBodyPos();
            float dis = Utils.getDistance(pos, targetPos);
            return (dis <= MAX_MOVE_DISTANCE + 0.5f);
        }

        return false;
    }

	/// <summary>
	/// A melee swing in reach hits the target, then up to maxAttackNumber - 1 creatures allied with
	/// it within 0.5 units at 0.1 s steps; with 3 that is two extra hits at 0.1 and 0.2 s.
	/// Durability drops by one except while operating.
	/// </summary>
	protected virtual void onWaveWeapon(WeaponSprite ws)
    {
        // 1) for monsters who have clear weapons
        Weapon wep = (Weapon)ws.dataobj;
        if (wep != null && !wep.isRangedWeapon() && isWithinHurtTargetDistance())
        {
			attemptHurtTarget(targetEnemy, wep.soundName);
            if (dataobj.maxAttackNumber > 1)
			{
                List<MonsterSprite> targets = adventureScene.getFriendlyTargetsWithin(targetEnemy, 0.5f, true, false);
				for (int i = dataobj.maxAttackNumber - 1, j = 0; j < i; j++)
				{
					float d = (1 + j) * 0.1f;
                    if (j < targets.Count)
                    {
                        MonsterSprite tmpE = targets[j];
						delayProcess(d, () => {
							attemptHurtTarget(tmpE, wep.soundName, true);
						});
					}
				}
			}
		}

        if (!bOperating)
            wep.decreaseDurability(1);
		ws.stopAnimation();
	}

	/// <summary>
	/// Plays smoke, removes the creature from the scene's lists and destroys it after 0.1 s; a
	/// failed removal leaves it in place and logs a warning.
	/// </summary>
	public void removeSelf(bool bPlayAnimation = true)
    {
		if (bPlayAnimation)
			playSmokeAnimation(false);
			
		bool removeFlag = false;
		if (bHuman)
        {
			removeFlag = adventureScene.removeHuman(this);
		}
        else
        {
			removeFlag = adventureScene.removeMonster(this);
		}

		if (removeFlag && gameObject != null)
        {
			GameObject.Destroy(gameObject, 0.1f);
		}
        else
        {
			logWarning("remove monster failed!!! " + dataobj.getName());
		}
	}
    
    /// <summary>
    /// Boundary size of the head sprite, used to scale the smoke.
    /// </summary>
    public virtual Vector2 getBoundarySize()
    {
        Vector2 size = Utils.getBoundarySize(head);
        return size;
    }

    /// <summary>
    /// Smoke is scaled to the head width against 1.8 units, so a 0.9 wide head gives 0.5; it is
    /// parented to the creature's parent so it stays after removal.
    /// </summary>
    public void playSmokeAnimation(bool bPlaySoundEffect = true)
    {
        // change from default size with 1.8m x 1.8m
        float factor = 1.8f;
        Vector2 headSize = getBoundarySize();
        float scale = headSize.x / factor;

        GameObject prefab = Resources.Load("Prefabs/anim_smoke_prefab", typeof(GameObject)) as GameObject;
        if (prefab != null)
        {
            var aniObj = GameObject.Instantiate(prefab) as GameObject;
            aniObj.transform.SetParent(transform.parent); // always play in background.
            aniObj.name = "Smoke Animation";
            aniObj.transform.position = transform.position + new Vector3(0, 0.992f, 0);
            aniObj.transform.localScale = new Vector2(scale, scale);
            Utils.setSortingOrder(aniObj, getSortingOrder() + 4);

            if (bPlaySoundEffect)
                playSoundEffect("smoke_puff");
        }
        else
        {
            logWarning("cannot get the prefab!");
        }
    }
    
	/// <summary>
	/// Plays a punch, taking for half the interval then standing, and hurts the target at once if
	/// in reach; simulated punches only play the sound.
	/// </summary>
	protected virtual void playPunchAnim(float duration, bool bSimulate = false)
    {
		if (punchCoroutine != null)
        {
			StopCoroutine(punchCoroutine);
		}

		punchCoroutine = startPunch(duration);
		StartCoroutine(punchCoroutine);
		
		if (bSimulate)
        {
			playSoundEffect("attack_punch");
		}
        else 
        {
            if (isWithinHurtTargetDistance())
            {
                attemptHurtTarget(targetEnemy);
            }
		}
	}

    protected IEnumerator startPunch(float duration)
    {
        take();
        float delay = duration / 2f;
        yield return new WaitForSeconds(delay);
        stand();
        yield return new WaitForSeconds(delay);
    }
    
    /// <summary>
    /// Restarts the two-second take animation after a 0.03 s delay.
    /// </summary>
    public void playTakeAnim(Utils.MyCallback callback = null)
    {
		if (takeAnimCoroutine != null)
        {
			StopCoroutine(takeAnimCoroutine);
		}

		takeAnimCoroutine = processTakeAnim(0.03f, TAKE_ANIMATION_DURATION, callback);
		StartCoroutine(takeAnimCoroutine);
	}
    
	/// <summary>
	/// Deactivates the creature and makes it invincible, holds the take pose for duration, then
	/// idles, ends invincibility, reactivates if possible and runs the callback.
	/// </summary>
	IEnumerator processTakeAnim(float delay = 0f, float duration = 1.0f, Utils.MyCallback callback = null)
    {
		bInvincible = true;
		deactivate();
		
		yield return new WaitForSeconds(delay);
		take();
		
		yield return new WaitForSeconds(duration);
		
		idle();
		bInvincible = false;
        shouldReactivate();

        if (callback != null)
			callback();
	}

	/// <summary>
	/// Damage against the current target; zero without a target.
	/// </summary>
	public int decideDamage()
    {
		int dmg = 0;
		if (targetEnemy != null)
        {
			dmg = dataobj.calculateOverallDamage(targetEnemy.dataobj);
		}

		return dmg;
	}

    /// <summary>
    /// Rolls on a 0–1000 scale. Accuracy 900 against dodge 100 hits 900 × 900 / 1000 = 810 times in
    /// 1000. Accuracy over 1000 is cut to 1000 with the excess taken from dodge, so 1200 against
    /// 100 always hits. Attacks on the player add ten dodge per Luck point.
    /// </summary>
    protected bool isHit(MonsterSprite target)
    {
        int actualAccuracy = dataobj.r_accuracy;
		int actualDodge = target.dataobj.getActualDodge();
        if (actualAccuracy > 1000)
        {
            int extraDodge = actualAccuracy - 1000;
            actualDodge -= extraDodge;
            actualAccuracy = 1000;
        }

		if (target.dataobj.isPlayer())
		{
			PlayerSkill.Type skillType = PlayerSkill.Type.Luck;
			PlayerSkill skill = PlayerSkill.getInstance(skillType);
			int luckValue = skill.getEffectValue();
			actualDodge += luckValue * 10;
		}

        int hitChance = actualAccuracy * (1000 - actualDodge) / 1000;
        int rnd = Utils.randomInt(1000);
        return rnd < hitChance;
    }

	/// <summary>
	/// Rolls a critical on the same 0–1000 scale.
	/// </summary>
	protected bool isCriticalHit()
    {
        int rnd = Utils.randomInt(1000);
		return rnd < dataobj.r_criticalChance;
	}

	/// <summary>
	/// Rolls a stun on the same 0–1000 scale.
	/// </summary>
	protected bool isStunned()
    {
        int rnd = Utils.randomInt(1000);
		return rnd < dataobj.r_stunChance;
	}

	/// <summary>
	/// Resolves one hit: a hit rolls damage and criticals and, for normal attacks, stun, life
	/// steal, Bloodlust and Fear before hurting the target; a miss shows Miss. Batter may chain
	/// another attack 0.3 s later, and since the chain is not excluded, extra attacks can chain
	/// again.
	/// </summary>
	public int attemptHurtTarget(MonsterSprite target, string soundName = null, bool bExtraAttack = false)
    {
		int dmg = 0;
		if (isValid)
        {
			if (target != null && target.isAlive())
            {
				if (isHit(target))
                {
					dmg = decideDamage();
                    bool bCritical = isCriticalHit();
                    if (bCritical)
                    {
                        dmg = Mathf.RoundToInt(dmg * CRITICAL_HIT_FACTOR);
                    }

                    if (!bExtraAttack)  // extra attack does not have effect 
                    {
                        if (isStunned())
                        {
                            target.affectEffect(Effect.Type.Stunned, 2, 0);
                        }

                        if (dataobj.lifeSteal > 0)
                        {
                            increaseHp(dataobj.lifeSteal);
                        }

                        if (dataobj.hasSkill(Skill.Type.Bloodlust))
                        {
                            affectEffect(Effect.Type.Bloodlust, dataobj.skill.duration, dataobj.skill.effectPoints);
                        }

                        if (dataobj.hasSkill(Skill.Type.Fear))
                        {
                            int chance = dataobj.skill.effectPoints;
                            if (Utils.chance(chance))
                            {
                                target.affectEffect(Effect.Type.Fear, dataobj.skill.duration, 0);
                                target.bReProcessAction = true;
                            }
                        }
                    }

					target.playBloodAnimation();
					target.hurt(dmg, this, bCritical);
				}
                else
                {
					target.showFlyingMiss();
				}

                if (dataobj.hasSkill(Skill.Type.Batter))
                {
                    int chance = dataobj.skill.effectPoints;
                    int rnd = Utils.randomInt(100);
                    if (rnd < chance)
                    {
                        delayProcess(0.3f, () => {
                            attemptHurtTarget(target, soundName, true);
                        });
                    }
                }
            }
            else
            {
				logWarning("there is no target enemy, or it's already dead.");
			}
			
			// Damage plays the weapon sound or a punch; no damage plays the miss sound.
			if (dmg > 0)
            {
				if (soundName != null)
					playSoundEffect(soundName);
				else
					playSoundEffect("attack_punch");
			}
            else
            {
				playSoundEffect("attack_miss");
			}
		}

		return dmg;
	}
    
    /// <summary>
    /// Blood sprays at the chest point, drawn three orders above the base and mirrored when facing
    /// left.
    /// </summary>
    void playBloodAnimation(float scaleFactor = 1f)
    {
        // display some blood for hurting
		Vector2 pos = getBloodSplashPos();
        
        GameObject prefab = Resources.Load("Prefabs/anim_blood_splash_prefab", typeof(GameObject)) as GameObject;
        if (prefab != null)
        {
            var aniObj = GameObject.Instantiate(prefab) as GameObject;
            aniObj.transform.SetParent(transform.parent);
            aniObj.name = "blood animation";
            aniObj.transform.position = pos;
            float scale = aniObj.transform.localScale.x * scaleFactor;
            aniObj.transform.localScale = new Vector2(scale, scale);
            Utils.setSortingOrder(aniObj, getSortingOrder() + 3);
            
            if (!bFaceRight)
            {
                Vector3 scaled = aniObj.transform.localScale;
                scaled.x *= -1;
                aniObj.transform.localScale = scaled;
            }
        }
    }

    /// <summary>
    /// Cast flash at the hand above the hands order, destroyed after 0.7 s.
    /// </summary>
    protected GameObject playCastMagicAnimation(float scale = 0.2f)
    {
    	GameObject prefab = Resources.Load("Prefabs/anim_cast_magic_prefab", typeof(GameObject)) as GameObject;
        if (prefab != null)
        {
            var aniObj = GameObject.Instantiate(prefab) as GameObject;
            aniObj.transform.SetParent(effectPanel.transform);
            aniObj.name = "cast magic animation";
			
			aniObj.transform.position = getHandPos();
			aniObj.transform.localScale = new Vector2(scale, scale);

            int handSortingOrder = Utils.getSortingOrder(hands) + 1;
			Utils.setSortingOrder(aniObj, handSortingOrder);

            Destroy(aniObj, 0.7f);
            
            return aniObj;
        }

        return null;
    }

    /// <summary>
    /// Centaurs get effect sprites 1.5 times wider and moved to x 0.2 to fit their body.
    /// </summary>
    void adjustEffectSpriteScaleAndPos(GameObject gobj)
    {
        if (gobj != null && dataobj != null)
        {
			if (dataobj.type == Monster.Type.Centaur)
			{
				Vector3 scale = gobj.transform.localScale;
				scale.x *= 1.5f;
				gobj.transform.localScale = scale;
				Vector3 pos = gobj.transform.localPosition;
				pos.x = 0.2f;
				gobj.transform.localPosition = pos;
			}
		}
	}

    /// <summary>
    /// Returns the named aura or creates it at the feet, tinted and drawn under the body.
    /// </summary>
    public GameObject createAuraAnimation(string name, Color color)
    {
        if (isValid && effectPanel != null)
        {
            Transform tf = effectPanel.transform.Find(name);
            if (tf != null)
                return tf.gameObject;

            GameObject prefab = Resources.Load("Prefabs/aura_anim_prefab", typeof(GameObject)) as GameObject;
            if (prefab != null)
            {
                var gobj = GameObject.Instantiate(prefab) as GameObject;
                gobj.transform.SetParent(effectPanel.transform);
				gobj.name = name;
				gobj.transform.rotation = Quaternion.Euler(0, 0, 0);
                gobj.transform.position = getFootPos();

                int sortingOrder = getSortingOrder() - 101;  // 1 - 101 = -100
                Utils.setSortingOrder(gobj, sortingOrder);
				Utils.setColor(gobj, color);

				adjustEffectSpriteScaleAndPos(gobj);
				return gobj;
			}
            else
            {
				logWarning("cannot get the prefab: " + prefab);
			}
		}

		return null;
	}
    
    /// <summary>
    /// Returns the named effect or creates it just above the feet, tinted and drawn under the body.
    /// </summary>
    public GameObject createEffect1Animation(string name, Color color)
    {
        if (isValid && effectPanel != null)
        {
            Transform tf = effectPanel.transform.Find(name);
            if (tf != null)
                return tf.gameObject;

            GameObject prefab = Resources.Load("Prefabs/effect1_anim_prefab", typeof(GameObject)) as GameObject;
            if (prefab != null)
            {
                var gobj = GameObject.Instantiate(prefab) as GameObject;
                gobj.transform.SetParent(effectPanel.transform);
				gobj.name = name;
				gobj.transform.rotation = Quaternion.Euler(0, 0, 0);
                Vector2 pos = getFootPos();
				pos.y += 0.13f;
                gobj.transform.position = pos;

                int sortingOrder = getSortingOrder() - 101;  // 1 - 101 = -100
                Utils.setSortingOrder(gobj, sortingOrder);
				Utils.setColor(gobj, color);

				adjustEffectSpriteScaleAndPos(gobj);
				return gobj;
			}
            else
            {
				logWarning("cannot get the prefab: " + prefab);
			}
		}

		return null;
	}
    
	/// <summary>
	/// Returns the named fear icon or creates it above the head, five orders above the base.
	/// </summary>
	public GameObject createFearAnimation(string name)
    {
        if (isValid && effectPanel != null)
        {
            Transform tf = effectPanel.transform.Find(name);
            if (tf != null)
                return tf.gameObject;

            GameObject prefab = Resources.Load("Prefabs/fear_anim_prefab", typeof(GameObject)) as GameObject;
            if (prefab != null)
            {
                var gobj = GameObject.Instantiate(prefab) as GameObject;
                gobj.transform.SetParent(effectPanel.transform);
				gobj.name = name;
				Vector2 pos = getHigherHeadPos();
                gobj.transform.position = pos;

				int sortingOrder = getSortingOrder() + 5;
                Utils.setSortingOrder(gobj, sortingOrder);
				return gobj;
			}
            else
            {
				logWarning("cannot get the prefab: " + prefab);
			}
		}

		return null;
	}
    
    /// <summary>
    /// Returns the named chaos icon or creates it above the head, five orders above the base.
    /// </summary>
    public GameObject createChaosAnimation(string name)
    {
        if (isValid && effectPanel != null)
        {
            Transform tf = effectPanel.transform.Find(name);
            if (tf != null)
                return tf.gameObject;

            GameObject prefab = Resources.Load("Prefabs/chaos_anim_prefab", typeof(GameObject)) as GameObject;
            if (prefab != null)
            {
                var gobj = GameObject.Instantiate(prefab) as GameObject;
                gobj.transform.SetParent(effectPanel.transform);
                gobj.name = name;
				Vector2 pos = getHigherHeadPos();
                gobj.transform.position = pos;

				int sortingOrder = getSortingOrder() + 5;
                Utils.setSortingOrder(gobj, sortingOrder);
				return gobj;
			}
            else
            {
				logWarning("cannot get the prefab: " + prefab);
			}
		}

		return null;
    }

    /// <summary>
    /// Returns the named stun icon or creates it above the head, five orders above the base.
    /// </summary>
    public GameObject createStunnedAnimation(string name)
    {
        if (isValid && effectPanel != null)
        {
            Transform tf = effectPanel.transform.Find(name);
            if (tf != null)
                return tf.gameObject;

            GameObject prefab = Resources.Load("Prefabs/stun_anim_prefab", typeof(GameObject)) as GameObject;
            if (prefab != null)
            {
                var gobj = GameObject.Instantiate(prefab) as GameObject;
                gobj.transform.SetParent(effectPanel.transform);
                gobj.name = name;
				Vector2 pos = getHigherHeadPos();
                gobj.transform.position = pos;

				int sortingOrder = getSortingOrder() + 5;
                Utils.setSortingOrder(gobj, sortingOrder);
				return gobj;
			}
            else
            {
				logWarning("cannot get the prefab: " + prefab);
			}
		}

		return null;
    }

	/// <summary>
	/// Returns the named fragile icon or creates it above the head, five orders above the base.
	/// </summary>
	public GameObject createFragileAnimation(string name)
	{
		if (isValid && effectPanel != null)
		{
			Transform tf = effectPanel.transform.Find(name);
			if (tf != null)
				return tf.gameObject;

			GameObject prefab = Resources.Load("Prefabs/fragile_anim_prefab", typeof(GameObject)) as GameObject;
			if (prefab != null)
			{
				var gobj = GameObject.Instantiate(prefab) as GameObject;
				gobj.transform.SetParent(effectPanel.transform);
				gobj.name = name;
				Vector2 pos = getHigherHeadPos();
				gobj.transform.position = pos;

				int sortingOrder = getSortingOrder() + 5;
				Utils.setSortingOrder(gobj, sortingOrder);
                return gobj;
			}
			else
			{
				logWarning("cannot get the prefab: " + prefab);
			}
		}

		return null;
	}

	/// <summary>
	/// Returns the named taunt icon or creates it above the head, five orders above the base.
	/// </summary>
	public GameObject createTauntAnimation(string name)
	{
		if (isValid && effectPanel != null)
		{
			Transform tf = effectPanel.transform.Find(name);
			if (tf != null)
				return tf.gameObject;

			GameObject prefab = Resources.Load("Prefabs/taunt_anim_prefab", typeof(GameObject)) as GameObject;
			if (prefab != null)
			{
				var gobj = GameObject.Instantiate(prefab) as GameObject;
				gobj.transform.SetParent(effectPanel.transform);
				gobj.name = name;
				Vector2 pos = getHigherHeadPos();
				gobj.transform.position = pos;

				int sortingOrder = getSortingOrder() + 5;
				Utils.setSortingOrder(gobj, sortingOrder);
                return gobj;
			}
			else
			{
				logWarning("cannot get the prefab: " + prefab);
			}
		}

		return null;
	}
    
	/// <summary>
	/// Returns the named particle effect or creates it at the feet plus offset.
	/// </summary>
	public GameObject createParticleEffect1(string name, Vector2 offset)
    {
        if (isValid && effectPanel != null)
        {
            Transform tf = effectPanel.transform.Find(name);
            if (tf != null)
                return tf.gameObject;

            Vector2 pos = getFootPos() + offset;
            GameObject gobj = Utils.createParticleEffectGameObject("particle_1", pos, effectPanel.transform);
            if (gobj != null)
            {
                gobj.name = name;
                return gobj;
            }
            else
            {
                logWarning("cannot create particle effect game object!");
            }
        }

        return null;
    }
    
	/// <summary>
	/// Faces the other and shows the emotion. If the other is the player and this creature is a
	/// waiting ally in adventure, it joins the party, and 2.5 s later onJoinCB fires and a
	/// first-time type unlock is shown.
	/// </summary>
	public void talkWith(MonsterSprite monster, Emotion emotion)
    {
		if (isValid && monster != null && monster.transform != null)
        {
			face(monster);
            showEmotion(emotion);
			
            // If the monster is cured, let it be controlled by the player
            Player player = monster.GetComponent<Player>();
            if (player != null && bAlly && adventureScene != null)
            {
                bAlly = false;
                assignBoss(player, false);
                player.hideDialogue();
                playSoundEffect("monster_join");

				delayProcess(2.5f, () => {
					if (onJoinCB != null)
					    onJoinCB(this);

                    // if new creature is shown first time, show alert
                    bool bShowUnlock = GameData.instance.unlockCreatureType(dataobj.type);
                    if (bShowUnlock)
                    {
                        adventureScene.showUnlockMonsterAlert(dataobj.type);
                    }
				});
            }
		}
	}

    /// <summary>
    /// Idle pose with a repeating bob; skipped for dead creatures.
    /// </summary>
    public virtual void idle()
    {
        if (!isAlive())
            return ;

		removeExtraDisplay();

		checkAnimStatus(AnimStatus.Idle);
		if (currAnimCoroutine != null)
		{
			StopCoroutine(currAnimCoroutine);
            currAnimCoroutine = null;
		}

		currAnimCoroutine = idleCoroutine();
		StartCoroutine(currAnimCoroutine);
		animStatus = AnimStatus.Idle;
	}
    
    /// <summary>
    /// Three 0.2 s steps: all parts at rest, then the head lowered 0.03, then head, body, hands and
    /// carried stuff lowered, then back to rest.
    /// </summary>
    IEnumerator idleCoroutine()
    {
        float offset = 0.03f;
        Vector2 newHeadPos = orgHeadPos;
        Vector2 newBodyPos = orgBodyPos;
        Vector2 newHandsPos = orgHandsPos;
        newHeadPos.y -= offset;
        newBodyPos.y -= offset;
        newHandsPos.y -= offset;
        
        while (true)
        {
			yield return new WaitForSeconds(0.2f);
            if (isValid)
            {
			    head.transform.localPosition = (animState < 1) ? orgHeadPos : newHeadPos;
			    body.transform.localPosition = (animState < 2) ? orgBodyPos : newBodyPos;
			    hands.transform.localPosition = (animState < 2) ? orgHandsPos : newHandsPos;
                stuffPanel.transform.localPosition = (animState < 2) ? Vector2.zero : new Vector2(0f, -offset);

			    animState ++;
			    if (animState > 2)
                {
				    animState = 0;
			    }
            }
		}
	}

	/// <summary>
	/// Swaps between the two legs sprites every 0.2 s.
	/// </summary>
	IEnumerator walkCoroutine()
    {
		while (true)
        {
			if (animState == 0)
            {
                changeLegsSprite();
            }
            else
            {
                restoreLegsSprite();
            }
            
			animState ++;
			if (animState > 1)
            {
				animState = 0;
			}
			
			yield return new WaitForSeconds(0.2f);
		}
	}

    /// <summary>
    /// Walking pose driven by walkCoroutine; skipped for dead creatures.
    /// </summary>
    public virtual void walk()
    {
		if (!isAlive())
        {
			logWarning("the monster is still alive, can't process...");
			return ;
		}

        removeExtraDisplay();
		checkAnimStatus(AnimStatus.Walk);
		if (currAnimCoroutine != null)
        {
			StopCoroutine(currAnimCoroutine);
			currAnimCoroutine = null;
		}
		
		currAnimCoroutine = walkCoroutine();
		StartCoroutine(currAnimCoroutine);

		animStatus = AnimStatus.Walk;
    }
    
    /// <summary>
    /// Undoes what the current pose changed when leaving it: hands after taking, legs after
    /// walking, carried stuff after idling, and the dead face, shadows and rotation after dying
    /// (leaving the creature facing left). Then all parts return to rest.
    /// </summary>
    void checkAnimStatus(AnimStatus nextStatus)
    {
        if (isValid)
        {
		if (nextStatus != AnimStatus.Take && animStatus == AnimStatus.Take)
        {
			restoreHandsSprite();
		}

		if (nextStatus != AnimStatus.Walk && animStatus == AnimStatus.Walk)
        {
			restoreLegsSprite();
		}
		
		if (nextStatus != AnimStatus.Dead && animStatus == AnimStatus.Dead)
        {
			restoreHeadSprite();
			if (deadFace != null)
				deadFace.SetActive(false);
			if (deadShadow != null)
				deadShadow.SetActive(false);
			if (shadow != null)
				shadow.SetActive(true);
			bFaceRight = false;
			transform.rotation = Quaternion.Euler(0, 0, 0);
		}

        if (nextStatus != AnimStatus.Idle && animStatus == AnimStatus.Idle)
        {
            stuffPanel.transform.localPosition = Vector2.zero;
        }

		if (head != null)
			head.transform.localPosition = orgHeadPos;

		if (body != null)
			body.transform.localPosition = orgBodyPos;

		if (hands != null)
			hands.transform.localPosition = orgHandsPos;

		if (legs != null)
			legs.transform.localPosition = orgLegsPos;
        }
	}

	/// <summary>
	/// Switches to the second hands sprite and stops the pose loop; skipped for dead creatures.
	/// </summary>
	public virtual void take()
    {
        if (!isAlive())
        {
            logWarning("the monster is still alive, can't process...");
            return ;
        }

		checkAnimStatus(AnimStatus.Take);
        if (currAnimCoroutine != null)
        {
			StopCoroutine(currAnimCoroutine);
			currAnimCoroutine = null;
		}

		changeHandsSprite();
		animStatus = AnimStatus.Take;
	}

	/// <summary>
	/// Reloads every part from the current data, for example after a reshape; a creature in the
	/// take pose gets its take hands again.
	/// </summary>
	public void restoreSprites()
    {
		restoreHeadSprite();
		restoreHandsSprite();
		restoreLegsSprite();
		restoreBodySprite();

		// display the take animatin.
		if (animStatus == AnimStatus.Take)
        {
			changeHandsSprite();
		}
	}

	void restoreHeadSprite()
    {
		if (head != null)
        {
            string spriteName = dataobj.getFilename() + "-head";
            if (!dataobj.bBoss)
            {
                spriteName += "_" + dataobj.style;
            }
			Sprite spr = Utils.getSpriteFromSheet(spriteName, "monsters_atlas");
			Utils.changeSprite(head, spr);
			Color dColor = dataobj.getDisplayColor();
			dColor.a = opacity;
			Utils.setColor(head, dColor);
		}
		
		if (deadFace != null)
        {
			string dIconName = dataobj.getFilename() + "-dead";
			Sprite spr = Utils.getSpriteFromSheet(dIconName, "monsters_atlas");
			Utils.changeSprite(deadFace, spr);
			Color dColor = dataobj.getDisplayColor();
			dColor.a = opacity;
			Utils.setColor(deadFace, dColor);
			deadFace.SetActive(false);
		}
	}

	void changeHandsSprite()
    {
		if (hands != null)
        {
			string spriteName = dataobj.getFilename() + "-hands_2";
			Sprite spr = Utils.getSpriteFromSheet(spriteName, "monsters_atlas");
			Utils.changeSprite(hands, spr);
			Color dColor = dataobj.getDisplayColor();
			dColor.a = opacity;
			Utils.setColor(hands, dColor);
		}
	}
	
	void restoreHandsSprite()
    {
		if (hands != null)
        {
			string spriteName = dataobj.getFilename() + "-hands";
			Sprite spr = Utils.getSpriteFromSheet(spriteName, "monsters_atlas");
			Utils.changeSprite(hands, spr);
			Color dColor = dataobj.getDisplayColor();
			dColor.a = opacity;
			Utils.setColor(hands, dColor);
		}
	}

	void changeLegsSprite()
    {
		if (legs != null)
        {
			string spriteName = dataobj.getFilename() + "-legs_2";
			Sprite spr = Utils.getSpriteFromSheet(spriteName, "monsters_atlas");
			Utils.changeSprite(legs, spr);
			Color dColor = dataobj.getDisplayColor();
			dColor.a = opacity;
			Utils.setColor(legs, dColor);
		}
	}
	
	void restoreLegsSprite()
    {
		if (legs != null)
        {
			string spriteName = dataobj.getFilename() + "-legs";
			Sprite spr = Utils.getSpriteFromSheet(spriteName, "monsters_atlas");
			Utils.changeSprite(legs, spr);
			Color dColor = dataobj.getDisplayColor();
			dColor.a = opacity;
			Utils.setColor(legs, dColor);
		}
	}
	
	void restoreBodySprite()
    {
		if (body != null)
        {
			string spriteName = dataobj.getFilename() + "-body";
			Sprite spr = Utils.getSpriteFromSheet(spriteName, "monsters_atlas");
			Utils.changeSprite(body, spr);
			Color dColor = dataobj.getDisplayColor();
			dColor.a = opacity;
			Utils.setColor(body, dColor);
		}
	}

	/// <summary>
	/// Static standing pose; skipped for dead creatures.
	/// </summary>
	public virtual void stand()
    {
		if (!isAlive()) {
			logWarning("the monster is still alive, can't process...");
			return ;
		}
        
		removeExtraDisplay();
		checkAnimStatus(AnimStatus.Stand);
		if (currAnimCoroutine != null)
        {
			StopCoroutine(currAnimCoroutine);
			currAnimCoroutine = null;
		}

		animStatus = AnimStatus.Stand;
	}

	/// <summary>
	/// Lies down by rotating -90 degrees about z, shows the dead face and dead shadow and clears
	/// every extra display.
	/// </summary>
	public virtual void die(bool bChangeSortingOrder = true)
    {
        if (isValid)
        {
            removeExtraDisplay(true);
            hideHealthBar(false);

            if (bChangeSortingOrder)
                initSortingOrder(0);

            checkAnimStatus(AnimStatus.Dead);
            if (currAnimCoroutine != null)
            {
                StopCoroutine(currAnimCoroutine);
                currAnimCoroutine = null;
            }

            if (deadFace != null)
                deadFace.SetActive(true);

			float defAngle = -90f;
			transform.rotation = Quaternion.Euler(0, 0, defAngle);

			if (shadow != null)
				shadow.SetActive(false);

            if (deadShadow != null)
			    deadShadow.SetActive(true);

            animStatus = AnimStatus.Dead;
		}
	}
    
	/// <summary>
	/// Stops the swing and hides dialogue, bubble and held item; the complete version also clears
	/// all effects and icons, while the normal one removes only cast animations.
	/// </summary>
	public virtual void removeExtraDisplay(bool bComplete = false)
    {
		if (isValid)
        {
            stopHoldingWeaponAnim();
			
            if (bComplete)
            {
                Utils.removeAllChildren(effectPanel);
                Utils.removeAllChildren(specialIconsPanel);
                hideHealthBar();
            }
            else
            {
				// Destroy all the animation by existing name
				foreach (Transform child in effectPanel.transform)
                {
					if (string.Compare("cast magic animation", child.name) == 0) 
                    {
						GameObject.Destroy(child.gameObject);
					}
				}
            }

			hideDialogue();
			hideThinkingBubble();
			hideHoldingItem();
		}
        else
        {
            logWarning("the object or transform is null!!!");
        }
	}

	/// <summary>
	/// Handles hp reaching zero: stops everything, resets the data, removes a summon or lays the
	/// body down, removes its summons, then resurrects it or pays out the kill and reports the
	/// death.
	/// </summary>
	public virtual void checkDead(MonsterSprite killer)
    {
		stop();
		StopAllCoroutines();

        // 1) static data
        dataobj.prepareForAdventure();

        // 2) scene modifying
		restoreSprites();
        
        hideMoneyEyes();

        // 3) animation
        if (bSummoned)
        { // summoned creature can't resurrect, play smoke puff animation directly.
			removeSelf();
		}
        else
        {		
			die();
		}

        // remove illusion objects or summoned objects immediately
        List<MonsterSprite> targets = adventureScene.getFriendlyTargets(this, true, false);
        foreach (MonsterSprite m in targets)
        {
            if (m != null && m.gameObject != null)
            {
                if (m.bSummoned && m.summoner == this)
                {
                    m.stop();
                    m.StopAllCoroutines();
                    m.removeSelf();
                }
            }
        }

        // 4) for resurrect
        int resurrectHp = 0;
        // AngelBless may revive at full hp; otherwise a working White potion revives with the
        // potion's hp.
        if (dataobj.hasSkill(Skill.Type.AngelBless))
        {
            int chance = dataobj.skill.effectPoints;
            if (Utils.chance(chance))
            {
                dataobj.bResurrect = true;
                resurrectHp = dataobj.maxHp;
            }
        }
        else if (dataobj.workingPotion != null && dataobj.workingPotion.type == Potion.Type.White)
        {
			dataobj.bResurrect = true;
            resurrectHp = dataobj.workingPotion.hp;
        }

        if (dataobj.bResurrect)
        {
			dataobj.bResurrect = false;
			resurrect(2f, resurrectHp);
		}
        else 
        {
            // remove the working potion without effect on next battle
            if (dataobj.workingPotion != null)
            {
                dataobj.workingPotion.removeEffectWithMonster();
                dataobj.workingPotion = null;
            }

            // killer gains exp and money
            MonsterSprite target = killer;

            // if summoned creature kills enemy, its summoner acquires the exp
            if (killer != null && killer.summoner != null)
            {
                target = killer.summoner;
            }

            // killer only acquire exp and money for monster
            if (target != null && target.dataobj.isMonster())
            {
                target.dataobj.onKillEnemy(dataobj);

                if (adventureScene != null)
                {
                    if (target.orgDataobj != null)
                    {
                        TempData.instance.increaseMonsterKillCount(target.orgDataobj);
                    }
                    else
                    {
                        TempData.instance.increaseMonsterKillCount(target.dataobj);
                    }
                }
            }

            // calculate the share exp and money for monsters in hurtDic
            if (hurtDic != null)
            {
                // The killer monster takes a quarter first, then the rest is split by damage
                // share. With 100 experience and 40 money the killer gets 25 and 10; damage of 60
                // and 40 then splits 75 and 30 into 45 and 18 and 30 and 12.
                int exp = dataobj.calculateDeadExp();
                int money = dataobj.getReward();
                
                if (target != null && target.dataobj.isMonster())
                {
                    // award to killer
                    float killerFactor = 0.25f;
                    int killerExp = Mathf.RoundToInt(exp * killerFactor);
                    int killerMoney = Mathf.RoundToInt(money * killerFactor);
                    target.increaseExp(killerExp);
                    target.increaseMoney(killerMoney);
                    
                    // subtract from main total value.
                    exp -= killerExp;
                    money -= killerMoney;
                }
				
                int totalDmg = 0;
                foreach (KeyValuePair<MonsterSprite, int> item in hurtDic)
                {
                    int dmg = item.Value;
                    totalDmg += dmg;
                }
				
                if (totalDmg > 0)
                {
                    foreach (KeyValuePair<MonsterSprite, int> item in hurtDic)
                    {
                        MonsterSprite key = item.Key;
                        int value = item.Value;
                        
                        // calculate how much it contributes on making the monster dead
                        float factor = (float)value / (float)totalDmg;
                        
                        int anExp = Mathf.RoundToInt(exp * factor);
                        int aMoney = Mathf.RoundToInt(money * factor);
                        key.increaseExp(anExp);
                        key.increaseMoney(aMoney);
                    }
                }
            }
		
            // check if any boss won in adventure scene
            if (dataobj.bBoss && !bFake && adventureScene != null)
            {
                adventureScene.showStoryByBoss(dataobj.type, true);
            }
            
            // deal with reward and rebate, remove the dead monster
            dataobj.onDead();

            // The death hook runs after a short delay through a new coroutine, since all earlier
            // ones were stopped above.
            StartCoroutine(processDeadCB(0.1f));
        }
    }

    IEnumerator processDeadCB(float delay)
    {
        yield return new WaitForSeconds(delay);

        if (onDeadCB != null)
            onDeadCB(this);
    }

	/// <summary>
	/// Shows restored hp only when the data accepted the increase.
	/// </summary>
	public bool increaseHp(int val)
    {
        if (dataobj.increaseHp(val))
        {
            showFlyingRestoredHp(val);
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Shows restored mana only when the data accepted the increase.
    /// </summary>
    public bool increaseMp(int val)
    {
        if (dataobj.increaseMp(val))
        {
            showFlyingRestoredMp(val);
            return true;
        }

		return false;
    }

	/// <summary>
	/// Only monsters gain money; the credited amount is shown near the head in adventure.
	/// </summary>
	public void increaseMoney(int val)
    {
		if (val > 0)
        {
			if (dataobj.isMonster())
            {
                int actVal = dataobj.increaseMoney(val);
			    if (adventureScene != null)
                {
				    float offsetX = Utils.randomWithin(-0.3f, 0.3f);
				    float offsetY = Utils.randomWithin(-0.1f, 0.1f);
				    Vector2 pos = getHeadPos() + new Vector2(offsetX, offsetY);
				    adventureScene.showFlyingGainedMoney(actVal, pos);
                }
			}
		}
    }

	/// <summary>
	/// Gives monsters and the player experience, records it for the adventure summary (under the
	/// original data while reshaped) or shows it in the shop, and checks for a level-up while
	/// alive.
	/// </summary>
	public virtual bool increaseExp(int val)
    {
		if (val > 0)
        {
			if (dataobj.isMonster() || dataobj.isPlayer())
            {
				int actVal = dataobj.increaseExp(val);
				Vector2 pos = getHeadPos();
				
				if (adventureScene != null)
                {
                    if (orgDataobj != null)
                    {
                        TempData.instance.increaseMonsterEarnedExp(orgDataobj, actVal);
                    }
                    else
                    {
                        TempData.instance.increaseMonsterEarnedExp(dataobj, actVal);
                    }
				} 
				else if (gameScene != null)
                {
					gameScene.showFlyingGainedExp(actVal, pos);
				}

				if (isAlive())
					return checkLevelUp();
			}
            else
            {
				// don't work for human monsters
			}
		}

		return false;
	}

	/// <summary>
	/// Runs the level-up display when the data reports a new level.
	/// </summary>
	protected bool checkLevelUp()
    {
		int magicCount = dataobj.magics.Count;
		if (dataobj.levelUp())
        {
			levelUp();
			return true;
		}
		
		return false;
	}
    
    /// <summary>
    /// Shows the level-up text and plays the take animation, which pauses the creature for two
    /// seconds.
    /// </summary>
    public virtual void levelUp()
    {
        log("level up!!!");
        stop();
		hideHealthBar(false);

        playSoundEffect("level_up");

        Vector2 pos = getHigherHeadPos();  // position for the flying text
        if (gameScene != null)
        {
			gameScene.showFlyingLevelUp(pos);
		}
        else if (adventureScene != null)
        {
			adventureScene.showFlyingLevelUp(pos);
		}

		playTakeAnim();
    }
    
    // deal with enemy battle system
    
    MonsterSprite detectEnemy()
    {
        MonsterSprite enemy = null;
        
        if (isValid)
        {
            // 1) find enemies
            List<MonsterSprite> targets = adventureScene.getHostileTargetsWithin(this, DETECT_ENEMY_RANGE, true);
            // characters in the same faction don't attack friends
            List<MonsterSprite> afterFilterTargets = adventureScene.getTargetsAttackableFromList(targets);
            
            // 2) find the closet one, and will attack it.
            enemy = adventureScene.getClosestTargetFromList(afterFilterTargets, this);
        }
        
        return enemy;
    }

    /// <summary>
    /// Alive, not invincible and not invisible.
    /// </summary>
    public bool isAttackable()
    {
        return (isAlive() && !bInvincible && !dataobj.hasEffect(Effect.Type.Invisible));
    }

	/// <summary>
	/// Alive, active, not thinking and not a waiting ally.
	/// </summary>
	public virtual bool isActionable()
    {
		return (isAlive() && bActive && !bThinking && !bAlly);
	}
    
    public bool isAlive()
    {
		if (dataobj != null)
			return dataobj.hp > 0;

		return false;
	}

	/// <summary>
	/// Under 30 percent of max hp or under 30 hp.
	/// </summary>
	public bool isDangerous()
    {
        if (isHpLower(0.3f) || dataobj.hp < 30)
        {
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// True when hp divided by max hp is below the given share.
	/// </summary>
	public bool isHpLower(float percent)
    {
		int hp = dataobj.hp;
		int maxHp = dataobj.maxHp;
		float p = (float)hp / (float)maxHp;
		return (p < percent);
	}

    /// <summary>
    /// Only the player and monsters that can act, are real and are neither frightened nor taunted
    /// take drag commands.
    /// </summary>
    private bool isControllable()
    {
        if (dataobj.isPlayer() || dataobj.isMonster())
        {
            if (isActionable() && !bFake && !dataobj.hasEffect(Effect.Type.Fear) && !dataobj.hasEffect(Effect.Type.Taunt))
            {
                return true;
            }
        }

        return false;
    }

	/// <summary>
	/// Fires from the held weapon or the hand, raised for staffs; arrows, bolts, fireballs and ice
	/// arrows stop 0.2 short toward the shooter.
	/// </summary>
	public Bullet shootBullet(Bullet.Type btype, MonsterSprite target, WeaponSprite ws = null, bool bPlaySoundEffect = true)
    {
		if (target != null && target.isAttackable())
        {
			Vector2 posStart = (ws != null) ? (Vector2)ws.transform.position : getHandPos();
            Vector2 posEnd = target.getHitPos();

			if (dataobj.weapon != null && dataobj.weapon.isStaff)
            {
                posStart.x += (bFaceRight) ? 0.19f : -0.19f;
                posStart.y += 0.21f;
            }
            
			if (btype == Bullet.Type.Arrow || btype == Bullet.Type.Crossbow_Arrow || btype == Bullet.Type.Fireball || btype == Bullet.Type.IceArrow)
            {
				float diffX = 0.2f;
				posEnd.x += (posEnd.x < posStart.x) ? diffX : -diffX;
			}
			
			Bullet ball = Bullet.getInstance(btype, posStart, posEnd, this, target);
			if (ball != null && bPlaySoundEffect)
            {
				ball.playSoundEffect();
			}
			
			return ball;
		}
		
        return null;
	}

    /// <summary>
    /// Draws lightning from the hand or staff tip to the target, then resolves a normal hit.
    /// </summary>
    public void castLightning(MonsterSprite target, WeaponSprite ws = null)
    {
        if (target != null && target.isAttackable())
        {
			Vector2 posStart = getHandPos();
            if (ws != null)
            {
                posStart = ws.transform.position;
                posStart.x += (bFaceRight) ? 0.16f : -0.16f;
                posStart.y += 0.18f;
            }
            Vector2 posEnd = target.getHitPos();
            
            adventureScene.magicSystem.playLightningAnim(posStart, posEnd);

			playSoundEffect("attack_lightning");
            attemptHurtTarget(target);
		}
	}

    /// <summary>
    /// Uses the skill when off cooldown and an attackable enemy is within 4 units; success starts
    /// the cooldown and plays a 0.7 s cast pose. Summoned creatures never use skills.
    /// </summary>
    public bool atteptPerformSkill()
    {
        if (adventureScene != null && !dataobj.isSummonedCreature() &&  dataobj.skill != null)
        {
            if (skillCooldown <= 0)
            {
                List<MonsterSprite> friends = adventureScene.getFriendlyTargetsWithin(this, 4f, false, true);
                List<MonsterSprite> enemies = adventureScene.getHostileTargetsWithin(this, 4f, false);
                enemies = adventureScene.getTargetsAttackableFromList(enemies);
                if (enemies.Count > 0)
                {
                    if (dataobj.skill.perform(this, friends, enemies))
                    {
                        // cooldown
                        skillCooldown = dataobj.skill.cooldown;

                        take();
						playCastMagicAnimation();
						delayProcess(0.7f, () => {
							idle();
						});

                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Tries potions in order: resurrect when a target exists, healing when in danger, revive under
    /// 70 percent hp, then power and defence boosts when a target exists. Stops at the first one
    /// drunk.
    /// </summary>
    bool attemptDrinkPotion()
    {
        bool bDid = false;
        
        if (!bDid && !dataobj.bResurrect && targetEnemy != null)
        {
            // Attempt to use resurrect potion when battle baigins.
            Potion resurrectPt = findResurrectPotion();
            if (resurrectPt != null)
            {
                bDid = drink(resurrectPt);
            }
        }

        if (!bDid && isDangerous())
        {
            // Attempt to use healing potion.
            Potion healingPt = findHealingPotion();
            if (healingPt != null)
            {
                bDid = drink(healingPt);
            }
        }

        if (!bDid && isHpLower(0.7f))
        {
            // Attempt to use revive potion.
            Potion revivePt = findRevivePotion();
            if (revivePt != null)
            {
                bDid = drink(revivePt);
            }
        }
        
        if (!bDid && targetEnemy != null)
        {
            // Attempt to use power up potion.
            Potion powerUpPt = findPowerUpPotion();
            if (powerUpPt != null)
            {
                bDid = drink(powerUpPt);
            }
        }
        
        if (!bDid && targetEnemy != null)
        {
            // Attempt to use defence up potion.
            Potion powerUpPt = findDefenceUpPotion();
            if (powerUpPt != null)
            {
                bDid = drink(powerUpPt);
            } 
        }

        return bDid;
    }
    
    /// <summary>
    /// Casts a level 1 instance of the spell when off cooldown or told to skip it; success starts
    /// the cooldown and plays the cast pose. Summoned creatures never cast.
    /// </summary>
    public bool attemptCastMagic(Magic.Type type, MonsterSprite target = null, bool bSkipCheckCoolDown = false)
    {
        if (type != Magic.Type.Unknown && adventureScene != null && !dataobj.isSummonedCreature())
        {
            if (magicCooldown <= 0 || bSkipCheckCoolDown)
            {
                Magic mc = Magic.getInstance(type, 1);
                mc.magicSystem = adventureScene.magicSystem;

                if (mc.perform(this, target))
                {
                    // cooldown
                    magicCooldown = mc.cooldownTime;

                    take();
					playCastMagicAnimation();
                    delayProcess(0.7f, () => {
                        idle();
                    });

                    return true;
                }
            }
        }

        return false;
    }
    
    /// <summary>
    /// Grows to 1.5 times after the delay.
    /// </summary>
    public void becomeGaint(float delay = 1.0f)
    {
		log("become gaint...");
		
        bGaint = true;
		StartCoroutine(processChangeSizeRoutine(1.5f, delay));
	}
    
	/// <summary>
	/// Shrinks to half size after the delay.
	/// </summary>
	public void becomeTiny(float delay = 1.0f)
    {
		log("become tiny...");
		StartCoroutine(processChangeSizeRoutine(0.5f, delay));
	}
	
	/// <summary>
	/// Returns to normal size; dead creatures do so at once.
	/// </summary>
	public void restoreNormalSize(float delay = 1.0f)
    {
		log("restore normal size...");
        
		bGaint = false;
        if (!isAlive())
        {
            // when restore size for fake monster, they have already dead, and the display coroutine has stopped yet.
            // so no delay to restore size properly.
            delay = 0f;
        }

		StartCoroutine(processChangeSizeRoutine(1.0f, delay));
	}

    /// <summary>
    /// Deactivates the creature and makes it invincible, grows in 11 steps of 1/11 s with feet
    /// pinned, then scales stats and keeps hp and mana shares. From 1.0 to 1.5 the step is 0.5 / 6,
    /// giving 1.083, 1.042, 1.167, 1.083 and so on, ending at 1.5.
    /// </summary>
    public IEnumerator processChangeSizeRoutine(float factor, float delay = 1.0f)
    {
        yield return new WaitForSeconds(delay);
        
        if (isValid)
        {
            bInvincible = true;

            // make the monster stop moving and finish all actions
            deactivate();
            stop();

            int shakeCount = 11;
            
            // fix foot position
            Vector2 currPos = getFootPos();
            
            float displayFactor = transform.localScale.x / DEFAULT_SCALE;
            float diff = (factor - displayFactor) / (shakeCount / 2 + 1);
            float duration = 1f / shakeCount;
            for (int i = 0; i < shakeCount; i++)
            {
                // make a shaking animation condition, divide with remainder.
                float f = displayFactor + (i / 2 + 1) * diff * ((i % 2 == 0) ? 1f : 0.5f);
                
                float scale = DEFAULT_SCALE * f;
                transform.localScale = new Vector2(scale, scale);
                
                // make footPos and currPos always match
                Vector2 footPos = getFootPos();
                float diffY = footPos.y - currPos.y;
                Vector3 pos = transform.position;
                pos.y -= diffY;
                transform.position = pos;
                
                yield return new WaitForSeconds(duration);
            }
            
            float hpPercent = (float)dataobj.hp / (float)dataobj.maxHp;
            float mpPercent = (float)dataobj.mp / (float)dataobj.maxMp;
            dataobj.feedAttr(factor);
            dataobj.hp = Mathf.RoundToInt(dataobj.maxHp * hpPercent);
            dataobj.mp = Mathf.RoundToInt(dataobj.maxMp * mpPercent);

            if (isAlive())
            {
				stand();
			}
            else
            {
				die();
			}

            // update sorting order for scene objects
            initSortingOrder(0);
            
            bInvincible = false;

            shouldReactivate();
		}
    }

    /// <summary>
    /// Marks the creature as transformed and starts the reshape.
    /// </summary>
    public void changeShape()
    {
		log("change shape...");
		bTransform = true;  // currently transforming
		
		StartCoroutine(processChangeShapeRoutine());
	}
    
    /// <summary>
    /// Runs once per transform: keeps the original data, becomes a Succubus if human or Angel and a
    /// Dracula otherwise at the same level, carries over the working potion and keeps hp and mana
    /// shares.
    /// </summary>
    public IEnumerator processChangeShapeRoutine(float delay = 1.0f)
    {
        if (orgDataobj == null)
        {
            yield return new WaitForSeconds(delay);

            bInvincible = true;

            // make the monster stop moving and finish all actions
            deactivate();
            stop();
            
            orgDataobj = dataobj;

            playSmokeAnimation();
            yield return new WaitForSeconds(0.5f);

            Monster.Type newType = (dataobj.isHuman(false) || dataobj.type == Monster.Type.Angel) ? Monster.Type.Succubus
                                                                                                  : Monster.Type.Dracula;
            dataobj = new Monster();
            dataobj.initWithType(newType, true);
			dataobj.assignLevel(orgDataobj.level, true);
            dataobj.workingPotion = orgDataobj.workingPotion;
            GameData.instance.unlockCreatureType(newType);

            float hpPercent = (float)orgDataobj.hp / (float)orgDataobj.maxHp;
            float mpPercent = (float)orgDataobj.mp / (float)orgDataobj.maxMp;
            dataobj.hp = Mathf.RoundToInt(dataobj.maxHp * hpPercent);
            dataobj.mp = Mathf.RoundToInt(dataobj.maxMp * mpPercent);

            restoreSprites();

            if (isAlive())
            {
				stand();
			}
            else
            {
				die();
			}
            
            initSortingOrder(0);

            yield return new WaitForSeconds(1.0f);
            
            bInvincible = false;

            shouldReactivate();
        }
        else
        {
            logWarning("the monster has already been changed shape...");
        }
    }

    /// <summary>
    /// Restores the original shape, at once for dead creatures.
    /// </summary>
    public void restoreShape()
    {
		log("restore shape...");
		bTransform = false;

		float delay = 1.0f;
        if (!isAlive())
        {
            delay = 0f;
        }
		StartCoroutine(processRestoreShapeRoutine(delay));
	}

    /// <summary>
    /// Copies the hp and mana shares back to the original data, restores it and redraws the
    /// creature.
    /// </summary>
    public IEnumerator processRestoreShapeRoutine(float delay = 1.0f)
    {
        if (orgDataobj != null)
        {
            yield return new WaitForSeconds(delay);

            bInvincible = true;

            // make the monster stop moving and finish all actions
            deactivate();
            stop();

			float hpPercent = (float)dataobj.hp / (float)dataobj.maxHp;
			float mpPercent = (float)dataobj.mp / (float)dataobj.maxMp;
			orgDataobj.hp = Mathf.RoundToInt(orgDataobj.maxHp * hpPercent);
			orgDataobj.mp = Mathf.RoundToInt(orgDataobj.maxMp * mpPercent);
            
			dataobj = orgDataobj;
            orgDataobj = null;
            
            // play restoring shape animation
			playSmokeAnimation();
            
            restoreSprites();

            if (isAlive())
            {
				stand();
			}
            else
            {
				die();
			}

            yield return new WaitForSeconds(1.0f);
            
            bInvincible = false;

            shouldReactivate();
        }
        else
        {
            logWarning("the monster has not been changed shape yet...");
        }
    }
    
    /// <summary>
    /// Starts the guardian angel animation.
    /// </summary>
    public void playAngelGuardianAnim()
    {
        StartCoroutine(processAngelGaurdianRoutine());
    }
    
    /// <summary>
    /// Deactivates the creature and makes it invincible for a second while angel wings show behind
    /// it, then reactivates it.
    /// </summary>
    IEnumerator processAngelGaurdianRoutine(float delay = 1f)
    {
        if (adventureScene != null)
        {
            yield return new WaitForSeconds(delay);

            bInvincible = true;

            // make the monster stop moving and finish all actions
            deactivate();
            stop();

            Sprite spr = Utils.getSpriteFromSheet("angel_wings", "main_atlas");
            Vector2 pos = getBodyPos();
            FlyingSprite fs = adventureScene.showFlyingSprite(spr, pos, 1f, false);
            int order = getSortingOrder() - 4;
            Utils.setSortingOrder(fs.gameObject, order);
			playSoundEffect("angel_guardian");

            yield return new WaitForSeconds(1f);
            
            bInvincible = false;

            shouldReactivate();
        }
    }

    /// <summary>
    /// Starts resurrection after the delay with the given hp.
    /// </summary>
    public void resurrect(float delay = 2.0f, int restoreHP = 0) 
    {
        StartCoroutine(processResurrectRoutine(delay, restoreHP));
    }
    
    /// <summary>
    /// Resets conditions, sets hp and plays the revival effect above the corpse layers, then stands
    /// the creature, ends invincibility and reactivates it.
    /// </summary>
    IEnumerator processResurrectRoutine(float delay, int restoreHP)
    {
        yield return new WaitForSeconds(delay);
        
        if (isValid)
        {
            // make the monster stop moving and finish all actions
            bInvincible = true;
            deactivate();
            stop();
            
            hideHealthBar(false);
            
            dataobj.restoreAttributesAndCondition(false);
            dataobj.hp = restoreHP;

            if (adventureScene != null)
            {
                // The effect order adds back the dead and shadow offsets so it draws above the
                // corpse and its shadow.
                int order = getSortingOrder() + SORTING_ORDER_OFFSET_DEAD + SHADOW_Z_OFFSET;  
                adventureScene.playResurrectAnimation(transform.position, order);
            }

            yield return new WaitForSeconds(0.3f);
            
            stand();
            initSortingOrder(0);

            yield return new WaitForSeconds(1.0f);
            
            bInvincible = false;

            shouldReactivate();
        }
    }

    /// <summary>
    /// Asks the adventure scene for illusion copies of this creature.
    /// </summary>
    public List<MonsterSprite> createIllusions(int count, float hpFactor, int duration)
    {
        return adventureScene.createIllusions(this, count, hpFactor, duration);
    }

    /// <summary>
    /// Stores the position in the data so the shop can restore it.
    /// </summary>
    public void savePositionInShop()
    {
        if (isValid && dataobj != null)
        {
            dataobj.shopPosition = transform.position;
        }
    }

    // load position from outside world
    public virtual void loadPositionInShop()
    {
        if (isValid && dataobj != null)
        {
            Vector3 pos = dataobj.shopPosition;
            if (pos.x > -9000f && pos.y > -9000f && pos.z > -9000f)
            {
                transform.position = pos;
            }
        }
    }

    public bool isFaceRight()
    {
        return bFaceRight;
    }
    
    /// <summary>
    /// Humans that can act have a BRIBE_CHANCE draw to chase dropped gold; a lured human shows
    /// money eyes.
    /// </summary>
    public void attractByMoney(Gold g)
    {
        if (!bControlling && g != null && g.gameObject != null && g.transform != null && dataobj.isHuman(false) && !bFake && isActionable())
        {
            if (Utils.chance(BRIBE_CHANCE))
            {
                showMoneyEyes();
                
                bControlling = true;  // to override pivot pos and go with a mind of itself.
				Vector3 pos = g.transform.position;
                moveTo(pos);
            }
        }
    }
    
    /// <summary>
    /// Ends a lure, hides the money eyes and requests a loop restart.
    /// </summary>
    public void unattract()
    {
        if (bControlling)
        {
            hideMoneyEyes();
            bControlling = false;
            bReProcessAction = true;
        }
    }
    
	/// <summary>
	/// Shows money eyes and restarts their pulsing.
	/// </summary>
	public void showMoneyEyes()
    {
        if (moneyEyes != null)
        {
		    moneyEyes.SetActive(true);

			if (moneyEyesCoroutine != null)
				StopCoroutine(moneyEyesCoroutine);
			moneyEyesCoroutine = playMoneyEyeAnimation(0.4f);
			StartCoroutine(moneyEyesCoroutine);
        }
	}
	
	/// <summary>
	/// Hides money eyes and stops their pulsing.
	/// </summary>
	public void hideMoneyEyes()
    {
        if (moneyEyes != null)
        {
		    moneyEyes.SetActive(false);

			if (moneyEyesCoroutine != null)
				StopCoroutine(moneyEyesCoroutine);
        }
	}
    
	protected IEnumerator moneyEyesCoroutine = null;
	/// <summary>
	/// Pulses both eyes between 0.4 and 0.6 every half duration; 0.4 gives a switch every 0.2 s.
	/// </summary>
	IEnumerator playMoneyEyeAnimation(float duration)
    {
		while (true)
        {
			float delay = duration / 2f;
			yield return new WaitForSeconds(delay);
			
            GameObject leftEye = moneyEyes.transform.Find("Left Eye").gameObject;
            GameObject rightEye = moneyEyes.transform.Find("Right Eye").gameObject;
            
            float scale = leftEye.transform.localScale.x;
            if (scale < 0.41f)
            {
                float targetScale = ATTACK_RANGE_FACTOR; // 0.6f;
                leftEye.transform.localScale = new Vector2(targetScale, targetScale);
                rightEye.transform.localScale = new Vector2(targetScale, targetScale);
            }
            else
            {
                float targetScale = 0.4f;
                leftEye.transform.localScale = new Vector2(targetScale, targetScale);
                rightEye.transform.localScale = new Vector2(targetScale, targetScale);
            }
		}
	}

    // for debugging
    public override void log(string str)
    {
        // Log lines are prefixed with the creature's name.
        str = "[" + dataobj.getName() + "] >>> " + str;
        base.log(str);
    }

    public override void logWarning(string str)
    {
        str = "[" + dataobj.getName() + "] >>> " + str;
        base.logWarning(str);
    }
    
    public override void logError(string str)
    {
        str = "[" + dataobj.getName() + "] >>> " + str;
        base.logError(str);
    }

    /// <summary>
    /// Called when T is released in Update; here it only counts presses in testingIndex.
    /// </summary>
    protected virtual void testing()
    {
        testingIndex ++;
    }
}
