/*
 * Runs a timed ending. A credits panel scrolls upward while a goblin and sixteen cloned monsters
 * in four rows walk on, turn, jump, march in loops and walk off. A tap prompt then appears, and
 * the sequence replays at 85 seconds. Awake lays out the credits and builds the monsters. Update
 * drives everything from elapsedTime and a phase counter, starting DOTween moves once per phase
 * and swapping sprite poses every frame through animate. Sprite names are derived from each
 * clone's GameObject name in changeChildImage. reset rewinds the timer, flags and positions so the
 * timeline can replay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class TheEndScene : MyScene {

	#region variables

	//GameObjects
	public GameObject creditPanel;
	public GameObject lblText;
	public GameObject logoPanel;
	public GameObject studioLogo;

	public GameObject monstersPanel;
	public GameObject goblin;

	public GameObject lblTouchScreen;

	/// <summary>
	/// Seconds since the sequence started or was reset. Every timeline check in Update compares
	/// against it.
	/// </summary>
	private float elapsedTime = 0;
	private float totalHeight;
	private float screenHeight;
	/// <summary>
	/// Credits scroll speed, in units per second.
	/// </summary>
	private const float SHIFT_POS_Y = 50;
	private const float JUMP_DISTANCE = 50;
	/// <summary>
	/// Pose changes per second in animate, so poses toggle every 1/3.5 ≈ 0.29 s.
	/// </summary>
	private const float INTERVAL_FACTOR = 3.5f;
	private bool bPlayingBGM = false;
	private bool bWalking = false;
	private bool bFighting = false;
	private bool bTurning = false;
	private bool bJumped = false;
	private bool bReadyToLeave = false;
	/// <summary>
	/// Timeline step, from 0 to 9. Each Update block requires its exact phase, so each block fires
	/// once and in order.
	/// </summary>
	private int phase = 0;
	private float beginGoblinY = 0;
	/// <summary>
	/// The four rows. Rows 1 and 3 start off the left edge facing right, and rows 2 and 4 start off
	/// the right edge.
	/// </summary>
	List<GameObject> monsters1 = new List<GameObject>();
	List<GameObject> monsters2 = new List<GameObject>();
	List<GameObject> monsters3 = new List<GameObject>();
	List<GameObject> monsters4 = new List<GameObject>();

	#endregion

	#region Override Methods

	///<summary>
	/// Awake is called when the script instance is being loaded.
	///</summary>
	public static TheEndScene instance = null;
	override protected void Awake() {

		base.Awake();

		if (instance==null) {
			instance = this;
		} else if (instance!=this) {
			Destroy(gameObject);
		}

		// Stacks the credit items downward from 0, each 150 below the bottom of the one before:
		// the text, then the logo panel, then the studio logo. For example, heights 1000, 200 and
		// 100 place the logo at -1150 and the studio logo at -1500, giving totalHeight 1750.
		float padding = 150;

		float posY = 0;

		Vector2 nextPos = Vector2.zero;

		lblTouchScreen.SetActive(false);
		Fade.Out(lblTouchScreen, 0.05f);

		float boundY = Utils.getActualHeight(lblText);
		posY -= boundY+padding;;

		nextPos = logoPanel.transform.localPosition;
		nextPos.y = posY;
		logoPanel.transform.localPosition = nextPos;
		boundY = Utils.getBoundarySize(logoPanel).y;
		posY -= boundY+padding;

		nextPos = studioLogo.transform.localPosition;
		nextPos.y = posY;
		studioLogo.transform.localPosition = nextPos;
		boundY = Utils.getBoundarySize(studioLogo).y;
		posY -= boundY+padding;

		totalHeight = Mathf.Abs(posY);
		screenHeight = Utils.getScreenSize().y;

		//Monsters
		monsters1.Add(createMonster(Monster.Type.Orc));
		monsters1.Add(createMonster(Monster.Type.Skeleton));
		monsters1.Add(createMonster(Monster.Type.Troglodyte));
		monsters1.Add(createMonster(Monster.Type.Minotaur));
		monsters2.Add(createMonster(Monster.Type.Gnoll));
		monsters2.Add(createMonster(Monster.Type.Cyclops));
		monsters2.Add(createMonster(Monster.Type.Vampire));
		monsters2.Add(createMonster(Monster.Type.Dark_Elf));
		monsters3.Add(createMonster(Monster.Type.Medusa));
		monsters3.Add(createMonster(Monster.Type.Mind_Flayer));
		monsters3.Add(createMonster(Monster.Type.Lich));
		monsters3.Add(createMonster(Monster.Type.Night_Hag));
		monsters4.Add(createMonster(Monster.Type.Swordman));
		monsters4.Add(createMonster(Monster.Type.Bowman));
		monsters4.Add(createMonster(Monster.Type.Knight));
		monsters4.Add(createMonster(Monster.Type.Wizard));
		// The goblin's starting y is the baseline, and the rows are placed below it at 220-unit
		// spacing.
		beginGoblinY = goblin.transform.position.y;
		initMonstersPosition();

	}

	private void initMonstersPosition() {
		
		Vector2 screenSize = Utils.getScreenSize();

		// The goblin starts at x = -100 facing right. Row i sits 220*(i+1) below it. On rows 0 and
		// 2, slot k is at x = -(100+150k), so -100, -250, -400, -550. On rows 1 and 3 this mirrors
		// to screen width + 100 + 150k.
		goblin.transform.position = new Vector3(-100, beginGoblinY, 0);
		turn(goblin, true);
		for (int i = 0; i<4; i++) {
			List<GameObject> monsters = null;
			if (i==0) {
				monsters = monsters1;
			} else if (i==1) {
				monsters = monsters2;
			} else if (i==2) {
				monsters = monsters3;
			} else if (i==3) {
				monsters = monsters4;
			}
			int index = 0;
			// Uses turn's convention: x scale -1 faces right and 1 faces left.
			float scaleX = (i%2==0) ? -1 : 1;
			foreach (GameObject monster in monsters) {
				float posX = -(100+index*150);
				if (scaleX>0) {
					posX = screenSize.x-posX;
				}
				float posY = beginGoblinY-220*(i+1);
				monster.transform.position = new Vector2(posX, posY);
				monster.transform.localScale = new Vector2(scaleX, 1);
				index++;
			}
		}

	}

	///<summary>
	/// Use this for initialize the scene.
	///</summary>
	override protected void Start() {

		base.Start();

		// Resets the scroll origin, and Update then raises the panel from y 0.
		creditPanel.transform.position = Vector2.zero;

		// When the credits are skippable, the prompt and tap-to-leave are enabled at once instead
		// of at 80 s.
		if (TempData.instance.bCreditSkippable) {
			showTouchScreenText();
			bReadyToLeave = true;
		}

	}

	protected override void initText() {

		base.initText();

		Utils.changeText(lblTouchScreen, Utils.getString("S_TOUCH_TO_CONTINUE"));

	}

	protected override void detectKeyCode() {

		base.detectKeyCode();

		// Debug keys: test0 brings everyone on quickly, test1 runs the circle march, and test2
		// rewinds.
		if (Input.GetKeyUp(Const.KeyCode.test0)) {
			testing_allEnter();
		} else if (Input.GetKeyUp(Const.KeyCode.test1)) {
			StartCoroutine(startWalkingCircle());
		} else if (Input.GetKeyUp(Const.KeyCode.test2)) {
			reset();
		} else if (Input.GetKeyUp(Const.KeyCode.test3)) {
		}

	}

	///<summary>
	/// Update is called once per frame.
	///</summary>
	override protected void Update() {

		base.Update();

		elapsedTime += Time.deltaTime;

		// Fire1 on release leaves only once bReadyToLeave is set. Clearing the flag first stops a
		// second exit.
		if (Input.GetButtonUp("Fire1")) {
			if (bReadyToLeave) {
				bReadyToLeave = false;
				processExit();
				return;
			}
		}

		Vector3 pos = creditPanel.transform.position;
		pos.y += SHIFT_POS_Y*Time.deltaTime;
		// Wraps the credits to y -100 once they rise past their full height plus one screen, so
		// the roll repeats.
		if (pos.y>(totalHeight+screenHeight)) {
			pos.y = -100;
		}
		creditPanel.transform.position = pos;

		// Starts the music on the first frame, and again after reset clears the flag.
		if (!bPlayingBGM) {
			SoundManager.playBGM("BGM_the_end");
			bPlayingBGM = true;
		}

		float timeBegin = 6;
		float walkInterval = 4;

		//goblin
		if (elapsedTime>timeBegin && elapsedTime<30 && phase==0) {
			phase++;
			move(goblin, 180);
			bFighting = true;
		}

		//monster1s
		if (elapsedTime>(timeBegin+walkInterval*1) && elapsedTime<30 && phase==1) {
			phase++;
			foreach (GameObject monster in monsters1) {
				move(monster, 640);
			}
		}

		//monster2s
		if (elapsedTime>(timeBegin+walkInterval*2) && elapsedTime<30 && phase==2) {
			phase++;
			foreach (GameObject monster in monsters2) {
				move(monster, -650);
			}
		}

		//monster3s
		if (elapsedTime>(timeBegin+walkInterval*3) && elapsedTime<30 && phase==3) {
			phase++;
			foreach (GameObject monster in monsters3) {
				move(monster, 640);
			}
		}

		//monster4s
		if (elapsedTime>(timeBegin+walkInterval*4) && elapsedTime<30 && phase==4) {
			phase++;
			foreach (GameObject monster in monsters4) {
				move(monster, -650);
			}
		}

		//turn
		if (elapsedTime>30 && elapsedTime<60) {
			// Between 30 and 60 s, animate flips every figure's facing on each pose tick.
			bTurning = true;
		} else {
			bTurning = false;
		}

		//jump 異步跳
		if (elapsedTime>40.7f && elapsedTime<60 && !bJumped) {
			// One staggered jump for all figures at 40.7 s. bJumped stops it from repeating each
			// frame.
			bJumped = true;
			jump(goblin);
			for (int i = 0; i<4; i++) {
				List<GameObject> monsters = null;
				if (i==0) {
					monsters = monsters1;
				} else if (i==1) {
					monsters = monsters2;
				} else if (i==2) {
					monsters = monsters3;
				} else if (i==3) {
					monsters = monsters4;
				}
				foreach (GameObject monster in monsters) {
					jump(monster);
				}
			}
		}

		//group move for leaving
		if (elapsedTime>43 && phase==5) {
			phase++;
			// All figures shift 250 units left with factor 50, which takes 5 s.
			float distance = -250;
			move(goblin, distance, 50);
			for (int i = 0; i<4; i++) {
				List<GameObject> monsters = null;
				if (i==0) {
					monsters = monsters1;
				} else if (i==1) {
					monsters = monsters2;
				} else if (i==2) {
					monsters = monsters3;
				} else if (i==3) {
					monsters = monsters4;
				}
				foreach (GameObject monster in monsters) {
					move(monster, distance, 50);
				}
			}
		}

		//walkCircle
		if (elapsedTime>50 && phase==6) {
			phase++;
			// Ten one-square steps run 1.55 s apart from 50 s. The last one finishes near 65.5 s,
			// before leaving starts at 66 s.
			StartCoroutine(startWalkingCircle());
		}

		//leaving
		if (elapsedTime>66 && phase==7) {
			phase++;
			//goblin
			leave(goblin, 0);
			for (int i = 0; i<4; i++) {
				List<GameObject> monsters = null;
				if (i==0) {
					monsters = monsters1;
				} else if (i==1) {
					monsters = monsters2;
				} else if (i==2) {
					monsters = monsters3;
				} else if (i==3) {
					monsters = monsters4;
				}
				int index = 0;
				foreach (GameObject monster in monsters) {
					leave(monster, index++);
				}
			}
		}

		// The prompt appears at 80 s. At 85 s reset replays the timeline but leaves the prompt and
		// bReadyToLeave as they are.
		if (elapsedTime>80 && phase==8) {
			phase++;
			showTouchScreenText();
			bReadyToLeave = true;
		}

		if (elapsedTime>85) {
			reset();
		}

		//animate
		animate(goblin);
		for (int i = 0; i<4; i++) {
			List<GameObject> monsters = null;
			if (i==0) {
				monsters = monsters1;
			} else if (i==1) {
				monsters = monsters2;
			} else if (i==2) {
				monsters = monsters3;
			} else if (i==3) {
				monsters = monsters4;
			}
			foreach (GameObject monster in monsters) {
				animate(monster);
			}
		}

	}

	private void animate(GameObject gobj) {
		if (bWalking) {
			// For example, elapsedTime 7.0 gives 24, which is even, so take; 7.2 gives 25, so
			// walk.
			int i = (int)(elapsedTime*INTERVAL_FACTOR);
			if (i%2==0) {
				stand(gobj);
			} else {
				walk(gobj);
			}
		} else if (bFighting) {
			int i = (int)(elapsedTime*INTERVAL_FACTOR);
			if (i%2==0) {
				take(gobj);
			} else {
				walk(gobj);
			}
		}
		// Checked separately from the pose branch above, so turning combines with whichever pose
		// is active.
		if (bTurning) {
			int i = (int)(elapsedTime*INTERVAL_FACTOR);
			if (i%2==0) {
				turn(gobj, true);
			} else {
				turn(gobj, false);
			}
		}
	}

	private GameObject createMonster(Monster.Type type) {

		// Each monster is a clone of the goblin and so has the same Head/Body/Hands/Legs children.
		// Its name becomes the type name, which later sprite lookups derive from.
		GameObject gobj = Instantiate(goblin, Vector3.zero, Quaternion.identity) as GameObject;
		gobj.name = type.ToString();

		string prefix = Monster.getFilenameByType(type);

		// Initial sprites use the type's filename prefix, and the head uses frame 1.
		changeHeadImage(gobj, 0, prefix+"-head_1");
		changeBodyImage(gobj, 0, prefix+"-body");
		changeHandsImage(gobj, 0, prefix+"-hands");
		changeLegsImage(gobj, 0, prefix+"-legs");

		//parent
		gobj.transform.SetParent(monstersPanel.transform);

		return gobj;

	}

	#endregion

	#region Other Method
	public void processExit() {
		Utils.log("process exit...");
		// Skippable credits return to MainScene. Otherwise play goes on to GameScene.
		if (TempData.instance.bCreditSkippable) {
			
			Singleton<GameManager>.Instance.changeScene("MainScene", false);
		} else {
			Singleton<GameManager>.Instance.changeScene("GameScene", false);
		}
	}

	private void reset() {
		// Pauses all running tweens, so moves in flight stop before positions are reset.
		DOTween.PauseAll();
		elapsedTime = 0;
		bWalking = false;
		bFighting = false;
		bTurning = false;
		bJumped = false;
		phase = 0;
		initMonstersPosition();
		SoundManager.stopBGM();
		bPlayingBGM = false;
	}

	private void showTouchScreenText() {
		// Sets opacity to 0 first so the fade starts from invisible even if the prompt is already
		// shown.
		Utils.setOpacity(lblTouchScreen, 0);
		lblTouchScreen.SetActive(true);
		Fade.In(lblTouchScreen);
	}

	private void stand(GameObject gobj) {
		changeHandsImage(gobj, 0);
		changeLegsImage(gobj, 0);
	}
	private void walk(GameObject gobj) {
		changeHandsImage(gobj, 0);
		changeLegsImage(gobj, 2);
	}
	private void take(GameObject gobj) {
		changeHandsImage(gobj, 2);
		changeLegsImage(gobj, 0);
	}
	private void changeHeadImage(GameObject gobj, int index, string newSpriteName=null) {
		changeChildImage(gobj, "Head", index, newSpriteName);
	}
	private void changeBodyImage(GameObject gobj, int index, string newSpriteName=null) {
		changeChildImage(gobj, "Body", index, newSpriteName);
	}
	private void changeHandsImage(GameObject gobj, int index, string newSpriteName=null) {
		changeChildImage(gobj, "Hands", index, newSpriteName);
	}
	private void changeLegsImage(GameObject gobj, int index, string newSpriteName=null) {
		changeChildImage(gobj, "Legs", index, newSpriteName);
	}
	/// <summary>
	/// With no explicit name, builds object name + "-" + child name, both lowercased, and appends
	/// _index when index is above 0. For example, an object named Orc with Hands index 2 looks up
	/// "orc-hands_2", and index 0 looks up "orc-hands". A missing sprite only logs a warning.
	/// </summary>
	private void changeChildImage(GameObject gobj, string childName, int index, string newSpriteName=null) {
		Transform tfm = gobj.transform.Find(childName);
		if (newSpriteName==null) {
			//goblin-head_0
			string gname = gobj.name.ToLower();
			newSpriteName = gname+"-"+childName.ToLower();
			if (index>0) {
				newSpriteName += "_"+index;
			}
		}
		if (newSpriteName!=null) {
			Sprite sprite = Utils.getSpriteFromSheet(newSpriteName, "monsters_atlas");
			if (sprite!=null) {
				Utils.changeImage(tfm, sprite);
			} else {
				logWarning("sprite is null! newSpriteName: "+newSpriteName);
			}
		}
	}

	private void move(GameObject gobj, float distance, float durFactor=100) {
		Vector3 vec = gobj.transform.position;
		vec.x += distance;
		// Duration scales with distance, so the default factor of 100 makes 640 units take 6.4 s.
		float dur = Mathf.Abs(distance/durFactor);
		gobj.transform.DOMove(vec, dur).SetEase(Ease.Linear);
	}

	private void moveVert(GameObject gobj, float distance, float durFactor=100) {
		Vector3 vec = gobj.transform.position;
		vec.y += distance;
		// Divides by 220/150 so a 220-unit vertical step takes the same 1.5 s as a 150-unit
		// horizontal step, keeping grid steps in time.
		float dur = Mathf.Abs(distance/durFactor)/(220.0f/150);
		gobj.transform.DOMove(vec, dur).SetEase(Ease.Linear);
	}

	private void moveByDirection(GameObject gobj, Const.Direction direction) {
		// Unknown matches no case, so the figure stays put for that step.
		switch (direction) {
			case Const.Direction.Left:
				move(gobj, -150);
				break;
			case Const.Direction.Right:
				move(gobj, 150);
				break;
			case Const.Direction.Down:
				moveVert(gobj, -220);
				break;
			case Const.Direction.Up:
				moveVert(gobj, 220);
				break;
		}
	}

	private void leave(GameObject gobj, int index, float durFactor=50) {
		Vector3 vec = gobj.transform.position;
		// Rows 2 and 4 return to the right edge, and everyone else, including the goblin, returns
		// to the left. The x slots use the same formula as initMonstersPosition.
		float scaleX = (monsters2.Contains(gobj) || monsters4.Contains(gobj)) ? 1 : -1;
		float differX = -(100+index*150);
		if (scaleX>0) {
			Vector2 screenSize = Utils.getScreenSize();
			differX = screenSize.x-differX;
		}

		float distance = Mathf.Abs(vec.x-differX);
		float dur = Mathf.Abs(distance/durFactor);
		vec.x = differX;
		// On arrival each figure turns back toward the screen, matching its starting facing.
		gobj.transform.DOMove(vec, dur).SetEase(Ease.Linear).OnComplete(() => {
			bool bRight = (scaleX<0) ? true : false;
			turn(gobj, bRight);
		});
	}

	private void jump(GameObject gobj) {
		Vector3 vec = gobj.transform.position;
		float posX = vec.x;
		float posY = vec.y;
		float distance = JUMP_DISTANCE;
		float power = 30;
		int count = 4;
		float duration = 0.55f;

		// Makes five hops 0.25 s apart. Each hop is a DOJump of 4 bounces over 0.55 s to +0, +50,
		// … +200 from the captured start x, so each hop begins before the last one ends.
		for (int i = 0; i<5; i++) {
			float dur = 0.25f*i;
			int step = i;
			Utils.delayProcess(dur, delegate() {

				float posX2 = posX+distance*step;
				Vector2 pos = new Vector2(posX2, posY);
				gobj.transform.DOJump(pos, power, count, duration).SetEase(Ease.Linear);

			});
		}
	}

	private void turn(GameObject gobj, bool bRight) {
		Vector3 vec = gobj.transform.localScale;
		vec.x = (bRight) ? -1 : 1;
		gobj.transform.localScale = vec;
	}

	IEnumerator startWalkingCircle() {

		log("startWalkingCircle...");

		int i = 0;
		// Five clockwise steps, then five counter-clockwise, 1.55 s apart, which is just longer
		// than each 1.5 s step.
		while (i<10) {
			bool bClockwise = (i<5) ? true : false;
			walkCircle(bClockwise);
			yield return new WaitForSeconds(1.55f);
			i++;
		}

	}

	private void walkCircle(bool bClockwise) {

		log("walkCircle...");
		// The outer ring holds twelve figures: all of rows 1 and 4 plus the end monsters of rows 2
		// and 3. The four middle monsters form the inner ring.
		List<GameObject> group1 = new List<GameObject>();
		group1.AddRange(monsters1);
		group1.Add(monsters2[0]);
		group1.Add(monsters2[3]);
		group1.Add(monsters3[0]);
		group1.Add(monsters3[3]);
		group1.AddRange(monsters4);

		List<GameObject> group2 = new List<GameObject>();
		group2.Add(monsters2[1]);
		group2.Add(monsters2[2]);
		group2.Add(monsters3[1]);
		group2.Add(monsters3[2]);

		// Figures above 800 are on the top side, below 200 on the bottom, and left of 120 or right
		// of 500 on a side. The top and bottom checks run first, so they decide corners. A figure
		// inside every edge gets Unknown and does not move.
		float edgeTop = 800;
		float edgeBottom = 200;
		float edgeLeft = 120;
		float edgeRight = 500;

		foreach (GameObject monster in group1) {

			Vector3 pos = monster.transform.position;
			float posX = pos.x;
			float posY = pos.y;

			Const.Direction direction = Const.Direction.Unknown;

			//up or down
			if (posY>edgeTop) {
				if (bClockwise) {
					//output: down, right
					if (posX>edgeRight) {
						direction = Const.Direction.Down;
					} else {
						direction = Const.Direction.Right;
					}
				} else {
					//output: left, down
					if (posX<edgeLeft) {
						direction = Const.Direction.Down;
					} else {
						direction = Const.Direction.Left;
					}
				}
			}
			else if (posY<edgeBottom) {
				if (bClockwise) {
					//output: left, up
					if (posX<edgeLeft) {
						direction = Const.Direction.Up;
					} else {
						direction = Const.Direction.Left;
					}
				} else {
					//output: right, up
					if (posX>edgeRight) {
						direction = Const.Direction.Up;
					} else {
						direction = Const.Direction.Right;
					}
				}
			}
			//left or right
			else if (posX<edgeLeft) {
				direction = (bClockwise) ? Const.Direction.Up : Const.Direction.Down;
			}
			else if (posX>edgeRight) {
				direction = (bClockwise) ? Const.Direction.Down : Const.Direction.Up;
			}

			moveByDirection(monster, direction);

		}

		foreach (GameObject monster in group2) {

			Vector3 pos = monster.transform.position;
			float posX = pos.x;
			float posY = pos.y;

			Const.Direction direction = Const.Direction.Unknown;

			//up or down
			if (posY>500) {
				if (posX>300) {
					//output: up, left
					if (bClockwise) {
						direction = Const.Direction.Left;
					} else {
						direction = Const.Direction.Down;
					}
				} else {
					//output: up, right
					direction = (bClockwise) ? Const.Direction.Down : Const.Direction.Right;
				}
			} else if (posX>300) {
				//output: down, left
				direction = (bClockwise) ? Const.Direction.Up : Const.Direction.Left;
			} else {
				//output: down, right
				direction = (bClockwise) ? Const.Direction.Right : Const.Direction.Up;
			}

			moveByDirection(monster, direction);

		}

	}

	#endregion

	#region Testing Method

	private void testing_allEnter() {
		// Factor 500 makes this entrance fast, so 640 units take 1.28 s.
		float dur = 500;
		move(goblin, 180, dur);
		for (int i = 0; i<4; i++) {
			List<GameObject> monsters = null;
			if (i==0) {
				monsters = monsters1;
			} else if (i==1) {
				monsters = monsters2;
			} else if (i==2) {
				monsters = monsters3;
			} else if (i==3) {
				monsters = monsters4;
			}
			foreach (GameObject monster in monsters) {
				float vec = (i%2==0) ? 640 : -650;
				move(monster, vec, dur);
			}
		}
	}

	protected override void testing() {

		base.testing();

		// Odd testingIndex values show the tap prompt, and even ones do nothing here.
		if (testingIndex%2==0) {
			
		} else {
			showTouchScreenText();
		}

	}

	#endregion

}
