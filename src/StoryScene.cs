/*
 * Plays a scripted intro: the player talks, two humans walk up and attack, the player walks left
 * while the camera follows, and a tap then loads GameScene. One integer, state, drives the script.
 * gotoNextState schedules an increment after a delay, and playAnimByState then runs the step for
 * the new value. Each step passes control on through a speech callback, an explicit timed
 * gotoNextState, or the player's arrival reported through OnPlayerArrived. Start builds the dirt,
 * clouds, player and humans before the first step runs.
 */
using UnityEngine;

/// <summary>
/// The story scene's controller class.
/// </summary>
public class StoryScene : MainScene {

	#region Public Variables

	public GameObject lblTouchScreen;
	public GameObject btnSkip;

	#endregion

	#region Private Variables

	/// <summary>
	/// Current script step. Start sets it to -1 so the first delayed increment lands on 0. Values
	/// with no case only log.
	/// </summary>
	private int state;
	/// <summary>
	/// Set at the final step. Update then treats the next Fire1 press as the request to leave.
	/// </summary>
	private bool bReadyToLeave = false;

	#endregion

	#region Override Methods

	///<summary>
	/// Awake is called when the script instance is being loaded.
	///</summary>
	public static StoryScene theInstance = null;
	override protected void Awake() {

		base.Awake();

		// Keeps the first instance in the static field, and a later duplicate destroys its own
		// GameObject. Destroy does not return early, so the label setup below still runs for the
		// duplicate.
		if (theInstance==null) {
			theInstance = this;
		} else if (theInstance!=this) {
			Destroy(gameObject);
		}

		Utils.changeText(lblTouchScreen, Utils.getString("S_TOUCH_TO_CONTINUE"));
		Utils.changeButtonText(btnSkip, Utils.getString("S_SKIP"));

	}

	///<summary>
	/// Use this for initialize the scene.
	///</summary>
	override protected void Start() {

		Singleton<GameManager>.Instance.setCurrentScene(this);

		lblTouchScreen.SetActive(false);
		// Hides the prompt and fades it out so showTouchScreenText can fade it back in at the end.
		Fade.Out(lblTouchScreen, 0.05f);

		SoundManager.playBGM("BGM_game");

		// Lays a 9 by 4 grid of dirt at integer positions. Step 7 lays a second grid 9 units to
		// the left, where the player walks.
		for (int i = 0; i<9; i++) {
			for (int j = 0; j<4; j++) {
				Vector2 pos = new Vector2((float)i, (float)j);
				createDirt(pos);
			}
		}

		for (int i = 0; i<10; i++) {
			createCloud();
		}

		createPlayer();

		// Parks two humans to the right of the start, at foot positions (9.2, 0.5) and (9.7, 1.5),
		// until step 5 activates them.
		for (int i = 0; i<2; i++) {
			MonsterSprite ms = createHuman();
			ms.dataobj.feedHumanItems();
			Vector2 pos = ms.getFootPos();
			pos.x = (i == 0) ? 9.2f : 9.7f;
			pos.y = (i == 0) ? 0.5f : 1.5f;
			ms.setFootPos(pos);
			ms.initSortingOrder(0);
		}

		pauseParallaxObjects();

		player.changeDirection(true);
		player.idle();

		// gotoNextState increments before dispatching, so -1 makes the first step 0, after the
		// default two-second delay.
		state = -1;
		gotoNextState();

	}

	///<summary>
	/// Update is called once per frame.
	///</summary>
	override protected void Update() {

		float diff = Time.deltaTime;
		elapsedTime += diff;
		// Keeps elapsedTime within 0 to 1 by wrapping; for example, 1.02 becomes 0.02.
		if (elapsedTime > 1) {
			elapsedTime--;
		}

		if (Input.GetButtonDown("Fire1")) {
			if (bReadyToLeave) {
				bReadyToLeave = false;
				exit();
				return;
			}
		}

	}

	#endregion

	#region Other Methods

	public void exit() {
		// bLeaving stops a second scene change if exit is called again.
		if (!bLeaving) {
			bLeaving = true;
			Singleton<GameManager>.Instance.changeScene("GameScene", false);
		}
	}

	/// <summary>
	/// Defers the increment through Utils.delayProcess, so state changes only when the delay ends.
	/// Overlapping calls each advance the state once.
	/// </summary>
	private void gotoNextState(float delay = 2) {
		Utils.delayProcess(delay, delegate() {

			state++;
			playAnimByState();

		});
	}

	private void playAnimByState() {

		Utils.log(">>> state: "+state);
		Vector2 playerFootPos = player.getFootPos();

		switch (state) {
			case 0:
				pauseParallaxObjects();
				player.changeDirection(true);
				player.idle();
				playerSpeak("S_STORY_BEGIN_1", onPlayerFinishSpeak);
				break;
			case 1:
				pauseParallaxObjects();
				player.idle();
				playerSpeak("S_STORY_BEGIN_2", onPlayerFinishSpeak);
				break;
			case 2:
				resumeParallaxObjects();
				gotoNextState(4);
				break;
			case 3:
				pauseParallaxObjects();
				player.idle();
				player.showEmotion(MonsterSprite.Emotion.Surprise);
				gotoNextState();
				break;
			case 4:
				pauseParallaxObjects();
				player.idle();
				playerSpeak("S_STORY_BEGIN_3", onPlayerFinishSpeak);
				break;
			case 5:
				pauseParallaxObjects();
				player.hideDialogue();
				// Turns the player left, then flips its facing at 0.5, 1.0, 1.5 and 2.0 s.
				// totalDur3 reaches 2.5, so the next step starts at 2.5 s.
				float oneDur3 = 0.5f;
				float totalDur3 = 0;
				player.changeDirection(false);
				totalDur3 += oneDur3;
				Utils.delayProcess(totalDur3, delegate() {
					player.changeDirection(true);
				});
				totalDur3 += oneDur3;
				Utils.delayProcess(totalDur3, delegate() {
					player.changeDirection(false);
				});
				totalDur3 += oneDur3;
				Utils.delayProcess(totalDur3, delegate() {
					player.changeDirection(true);
				});
				totalDur3 += oneDur3;
				Utils.delayProcess(totalDur3, delegate() {
					player.changeDirection(false);
				});
				totalDur3 += oneDur3;
				gotoNextState(totalDur3);
				// Sends the humans to points just off the player, at (+0.3, -0.3) and (+0.5,
				// +0.3). OnHumanArrived makes each one attack when it gets there.
				int humanIndex0 = 0;
				foreach (MonsterSprite human in humans) {
					human.activate();
					human.targetEnemy = player;
					Vector2 humanFootPos = playerFootPos;
					humanFootPos.x += (humanIndex0==0) ? 0.3f : 0.5f;
					humanFootPos.y += (humanIndex0==0) ? -0.3f : 0.3f;
					human.moveTo(humanFootPos);
					humanIndex0++;
				}
				break;
			case 6:
				pauseParallaxObjects();
				player.idle();
				playerSpeak("S_STORY_BEGIN_4", onPlayerFinishSpeak);
				break;
			case 7:
				// Sends the player 9 units left at walk speed 5. The script advances only when
				// OnPlayerArrived fires. New dirt and clouds are built at the -9 offset so the
				// destination is dressed.
				float speed7 = -9;
				Vector2 humanFootPos7 = playerFootPos;
				humanFootPos7.x += speed7;
				player.setWalkSpeed(5);
				player.moveTo(humanFootPos7);
				foreach (MonsterSprite human in humans) {
					human.idle();
				}
				for (int i = 0; i<9; i++) {
					for (int j = 0; j<4; j++) {
						Vector2 pos = new Vector2((float)i+speed7, (float)j);
						createDirt(pos);
					}
				}

				for (int i = 0; i<10; i++) {
					createCloud(speed7);
				}
				pauseParallaxObjects(true);
				break;
			case 8:
				pauseParallaxObjects();
				float speed8 = -9;
				// Pans the camera 9 units left by setting SmoothCamera2D's target, matching the
				// player's walk, then advances after 2 s.
				SmoothCamera2D camera8 = GameObject.Find("MainCamera").GetComponent<SmoothCamera2D>();
				Vector3 cameraPos8 = camera8.transform.position;
				Vector3 targetCameraPos8 = cameraPos8;
				targetCameraPos8.x += speed8;
				camera8.targetPosition = targetCameraPos8;
				gotoNextState(2);
				break;
			case 13:
				pauseParallaxObjects();
				player.changeDirection(true);
				player.idle();
				string key = "S_STORY_BEGIN_9";
				playerSpeak(key, onPlayerFinishSpeak);
				break;
			case 9:
			case 10:
			case 11:
			case 12:
			case 14:
			case 15:
			case 16:
			case 17:
			case 18:
				pauseParallaxObjects();
				player.idle();
				// Subtracts 4 to get the text key, so states 9-12 use keys 5-8 and states 14-18
				// use keys 10-14. State 13 is handled above with key 9.
				string key2 = "S_STORY_BEGIN_"+(state-4);
				playerSpeak(key2, onPlayerFinishSpeak);
				break;
			// If OnPlayerArrived fires for this final walk, state moves to 20, which reaches the
			// default case and only logs.
			case 19:
				Utils.log("story finished...");
				float speed19 = -9;
				Vector2 humanFootPos19 = playerFootPos;
				humanFootPos19.x += speed19;
				player.setWalkSpeed(1);
				player.moveTo(humanFootPos19);
				showTouchScreenText();
				bReadyToLeave = true;
				break;
			default:
				Utils.log("unknow state: "+state);
				break;
		}

	}

	override protected void OnHumanArrived(MonsterSprite ms) {
		ms.attack(true);
	}

	private void onPlayerFinishSpeak() {
		Utils.log("player finished speaking...");
		gotoNextState();
	}

	/// <summary>
	/// Uses a short 0.1 s delay because arrival is already the cue that the walking step has
	/// finished.
	/// </summary>
	override protected void OnPlayerArrived(MonsterSprite ms) {
		Utils.log("player arrived...");
		gotoNextState(0.1f);
	}

	private void showTouchScreenText() {
		lblTouchScreen.SetActive(true);
		Fade.In(lblTouchScreen);
	}

	private void playerSpeak(string key, Utils.MyCallback callback=null) {
		player.speak(key, callback: callback);
	}

	#endregion

	#region Testing

	public override void doTest() {
		testing();
	}

	override protected void testing() {

		base.testing();
		Utils.log("testing...");

		// State 99 means a speech callback here moves to 100 and hits the default case, so the
		// script does not resume.
		state = 99;
		pauseParallaxObjects();
		player.idle();

		// testingIndex alternates the sample between Traditional Chinese and English.
		if (testingIndex%2==0) {
			GameData.instance.setLanguage(Const.Language.TraditionalChinese);
			string text = "大江東去，浪淘盡，千古風流人物。故壘西邊，人道是，三國周郎赤壁。亂石崩雲，驚濤裂岸，捲起千堆雪。";
			playerSpeak(text, onPlayerFinishSpeak);
		} else {
			GameData.instance.setLanguage(Const.Language.English);
			string text = "Many of his plays were published in editions of varying quality and accuracy during his lifetime.";
			playerSpeak(text, onPlayerFinishSpeak);
		}

	}

	#endregion

}
