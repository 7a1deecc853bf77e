/*
 * Runs a scripted, step-by-step tutorial in which the integer `_state` selects what `process`
 * does: which line the teacher or student speaks, which button or sprite gets a pointing
 * indicator, and which dialogs are enabled, disabled or hidden. A run begins with `start`, which
 * sets `_state` one below the target step so that `play`'s sequence check passes. The run then
 * moves forward through `doShowNextTutorial`: if a message is still typing, that call finishes the
 * message, and otherwise it plays the next step. The `speaking` flag is set in `speakMessage` and
 * cleared by the `TextTyper` finish callback or by `doShowNextTutorial`. Some steps save the state
 * to `GameData`, and static helpers compare that saved value with fixed thresholds.
 */
using UnityEngine;
using DG.Tweening;

public class Tutorial : MonoBehaviour {

	public const int BEGIN_STATE = 1;
	/// <summary>
	/// Saved by `finish` and assigned by `resetStateAsFinish`. `isFinishedAll` tests for this exact
	/// value, and no case in `process` handles 900.
	/// </summary>
	public const int FINISH_STATE = 900;
	/// <summary>
	/// Steps 1000 to 1002 are handled in `process`. `isThiefTutorial` accepts up to 1003 as well,
	/// so the state one past the last handled step still counts as part of the thief tutorial.
	/// </summary>
	public const int THIEF_TUTORIAL_STATE = 1000;

	/// <summary>
	/// Length in seconds of the slide-in and slide-out tweens for the teacher and student.
	/// </summary>
	private const float ANIM_DURATION = 0.5f; 


	public MyScene scene;
	public GameObject teacher;
	public GameObject student;

	/// <summary>
	/// Filled in `Awake` from the scene layout. The show and hide helpers slide the characters to
	/// and from these positions, so they have to be read before any tween moves the characters.
	/// </summary>
	private Vector2 orgTeacherPos = Vector2.zero;
	private Vector2 orgStudentPos = Vector2.zero;

	/// <summary>
	/// The character whose `SpeakDlg` last began typing. `displayFullMessage` and `stop` work on
	/// this character's dialog.
	/// </summary>
	private GameObject speaker;
	/// <summary>
	/// True from the start of typing until `didSpeak` runs or `doShowNextTutorial` reveals the full
	/// text. While it is true, `speakMessage` drops new messages.
	/// </summary>
	private bool speaking;

	/// <summary>
	/// Current step number. `play` only accepts a target equal to this value plus one.
	/// </summary>
	private int _state; 


	/// <summary>
	/// Runs before any tween can move the characters, so the recorded positions are their layout
	/// positions.
	/// </summary>
	void Awake() {
		orgTeacherPos = teacher.transform.position;
		orgStudentPos = student.transform.position;
	}

	public void reset() {
	}

	/// <summary>
	/// Loads the saved step without playing it, so the static checks and `state` agree until
	/// `start` is called.
	/// </summary>
	public void init() {
		_state = GameData.instance.tutorialState;
	}

	public int state { 
		get { return _state; }
	}

	public void resetStateAsFinish() {
		_state = Tutorial.FINISH_STATE;
	}

	/// <summary>
	/// Each call does one of two things. If text is typing, it reveals the whole message and clears
	/// `speaking`. Otherwise it advances. For example, during typing at step 3 the first call
	/// completes the text and the second plays step 4.
	/// </summary>
	public void doShowNextTutorial() {
		if (speaking) {
			displayFullMessage();
			speaking = false;
		} else {
			play(_state+1);
		}
	}

	/// <summary>
	/// Hides both characters and their speech bubbles before playing, so a restart at any step
	/// begins with nothing on screen. An `aState` of -1 resumes from the saved step.
	/// </summary>
	public void start(int aState=-1, bool bShouldDelay=true) {
		speaking = false;

		teacher.SetActive(false); 
		GameObject speakDlg1 = teacher.transform.Find("SpeakDlg").gameObject;
		speakDlg1.SetActive(false);

		student.SetActive(false); 
		GameObject speakDlg2 = student.transform.Find("SpeakDlg").gameObject;
		speakDlg2.SetActive(false);

		int nextState = (aState == -1) ? GameData.instance.tutorialState : aState;
		// Rewinds one step so the check in `play` passes. For example, a saved value of 38 gives
		// `_state` 37 and then `play(38)`. `bJustStarted` tells saving steps not to save again the
		// state that was just loaded.
		_state = nextState - 1;
		play(nextState, true, bShouldDelay);
	}

	/// <summary>
	/// Rejects any step that is not exactly the next one, logs a warning, returns false and leaves
	/// `_state` unchanged. For example, with `_state` 10, `play(12)` fails. On success `_state` is
	/// set at once, before a delayed `process` runs, and true is returned even if `process` has no
	/// case for the step.
	/// </summary>
	public bool play(int aState, bool bJustStarted=false, bool bShouldDelay=false) { 
		if (_state != aState-1) {
			Utils.logWarning("wrong state! current state: " + state + ", target state: " + aState);
			return false;
		}

		this._state = aState;
		if (bShouldDelay) {
			Utils.delayProcess(1.0f, () => {
				this.process(bJustStarted);
			});
		} else {
			process(bJustStarted);
		}

		return true;
	}

	public void show() {
		this.gameObject.SetActive(true);
	}

	public void hide() {
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Switches on `_state`. The scene singletons are null when their scene is not loaded, and only
	/// some cases check for that. Returns false only through `default`, which covers steps such as
	/// 41–49, 68–99 and 116–149. `play` ignores this return value.
	/// </summary>
	private bool process(bool bJustStarted=false) {
		bool processed = true;
		string tutorialKey = null;

		GameScene gameScene = GameScene.instance; 
		MarketScene marketScene = MarketScene.Instance; 
		MapScene mapScene = MapScene.instance; 
		AdventureScene advScene = AdventureScene.instance;

		// Vertical offset that places an indicator below a button, used by most of the button
		// steps.
		float deltaY = -130.0f;

		Utils.log(">>> state: " + state);
		switch(this._state) {
		// Resumes the game scene and slides the teacher in. The first line is spoken only when
		// that tween completes.
		case 1:
			gameScene.hideMask();
			gameScene.resume(false); 

			show();
			showTeacher("S_TUTORIAL_1");
			break;

		case 2:
			silent(teacher);
			showStudent("S_TUTORIAL_2");
			break;

		case 3:
			// Closes the student's bubble. The one-argument `speak` always talks through the
			// teacher.
			silent(student);
			speak("S_TUTORIAL_3");
			break;

		case 4:
			silent(student);
			speak("S_TUTORIAL_4");
			gameScene.btnMaterial.SetActive(true);

			Vector2 offset4 = new Vector2(50.0f, deltaY);
			GameObject indicator4 = scene.showIndicatorAtTarget(gameScene.btnMaterial, offset4
				, 1.0f, false, false, false);
			break;

		case 5:
			// The panel is hidden last because `hideStudent` and `hideTeacher` only act while this
			// object is active in the hierarchy.
			silent(student);
			hideStudent();
			hideTeacher();
			hide();
			break;

		case 6:
			speak("S_TUTORIAL_5");
			break;

		case 7:
			speak("S_TUTORIAL_6");
			break;

		case 8:
			// Grants 30 of each of the three materials and 5000 money. The flying animations start
			// 0.1 seconds apart.
			int delta = 30;
			GameData.instance.increaseMaterial(ItemMaterial.Type.Wood_1, delta);
			GameData.instance.increaseMaterial(ItemMaterial.Type.Ore_1, delta);
			GameData.instance.increaseMaterial(ItemMaterial.Type.Herb_1, delta);
			scene.playFlyingMaterialAnimation(ItemMaterial.Type.Wood_1, 1);
			Utils.delayProcess(0.1f, () => {
				scene.playFlyingMaterialAnimation(ItemMaterial.Type.Ore_1, 1);
			});
			Utils.delayProcess(0.2f, () => {
				scene.playFlyingMaterialAnimation(ItemMaterial.Type.Herb_1, 1);
			});

			GameData.instance.playerData.increaseMoney(5000);
			scene.playFlyingGoldAnimation(1);

			Utils.delayProcess(1.0f, () => {
				// The material list opens only if the player is still on step 8 a second later,
				// because the tutorial may have moved on by then.
				if (this.state == 8) {
					gameScene.showMaterialListDlg(false);
				} 

				gameScene.showPlayerInfo(true);
			});
			break;

		case 9:
			gameScene.materialListDlg.enableGUI();
			gameScene.hideMaterialListDlg();
			speak("S_TUTORIAL_7");
			break;

		case 10:
			speak("S_TUTORIAL_8");
			break;

		case 11:
			hide();
			gameScene.hideMaterialListDlg();

			Vector2 offset7 = new Vector2(0, -120);
			scene.showIndicatorAtTarget(gameScene.weaponMaker.gameObject, offset7
				, 1.0f, false, false, false);
			break;

		case 12:
			hide();
			scene.clearIndicators();
			scene.hideTargetedMask();

			// The delayed `speak` calls `show` through `speakMessage`, so the panel that `hide`
			// just closed appears again three seconds later.
			Utils.delayProcess(3.0f, () => {
				speak("S_TUTORIAL_9");
			});
			break;

		case 13:
			speak("S_TUTORIAL_10");
			gameScene.btnEquipment.SetActive(true);

			Vector2 offset10 = new Vector2(50.0f, deltaY);
			GameObject indicator8 = scene.showIndicatorAtTarget(gameScene.btnEquipment, offset10
				, 1.0f, false, false, false);

			gameScene.eqListDlg.disableGUI();
			break;

		case 14:
			hide();
			break;

		case 15:
			// This key is a format string that takes the names of the level 1 weapon rack and the
			// level 1 checkout counter.
			tutorialKey = "S_TUTORIAL_11";
			string weaponRackName = Equipment.getNameByTypeAndLevel(Equipment.Type.WeaponRack, 1);
			string counterName = Equipment.getNameByTypeAndLevel(Equipment.Type.CheckoutCounter, 1);
			string tripeLine1 = Utils.getString(tutorialKey, weaponRackName, counterName);
			speakMessage(tripeLine1, teacher);

			// With `deltaY` at -130, the y offset here is -340, which places the indicator lower
			// on the first equipment block.
			Vector2 offset11 = new Vector2(150.0f, deltaY - 210);
			GameObject targetBlock = gameScene.eqListDlg.getBlockAt(0);
			GameObject indicator11 = scene.showIndicatorAtTarget(targetBlock, offset11
				, 1.0f, false, false, false);
			break;

		case 16:
			hide();
			break;

		case 17:
			gameScene.eqListDlg.hide();
			gameScene.eqListDlg.enableGUI();

			speak("S_TUTORIAL_12");

			gameScene.clearIndicators();
			gameScene.btnArrange.SetActive(true);

			Vector2 offset12 = new Vector2(50.0f, deltaY);
			GameObject indicator12 = scene.showIndicatorAtTarget(gameScene.btnArrange, offset12
				, 1.0f, false, false, false);
			break;

		case 18:
			hide();
			break;

		case 19:
			gameScene.clearIndicators();

			speak("S_TUTORIAL_13");

			gameScene.btnArrange.SetActive(true);

			EquipmentSprite targetSprite = gameScene.getStashEquipment(0);
			Vector2 offset13 = new Vector2(50.0f, -50);
			GameObject indicator13 = scene.showIndicatorAtTarget(targetSprite.gameObject, offset13
				, 1.0f, false, false, false);

			Vector2 screenSize = Utils.getScreenSize();
			Vector2 centerScreen = new Vector2(screenSize.x / 2, screenSize.y / 2);
			// The indicator moves linearly from the first stash item toward the screen centre over
			// 2 seconds. `SetLoops(-1)` repeats the move without end, and each loop restarts from
			// the item.
			indicator13.transform.DOMove(centerScreen, 2f)
					.SetEase(Ease.Linear).SetLoops(-1);
			break;

		case 20:
			hide();
			break;

		case 21:
			speak("S_TUTORIAL_14");

			gameScene.btnArrange.SetActive(true);

			Vector2 offset14 = new Vector2(50.0f, deltaY);
			GameObject indicator14 = scene.showIndicatorAtTarget(gameScene.btnArrange, offset14
				, 1.0f, false, false, false);
			break;

		case 22:
			hide();
			break;

		case 23:
			gameScene.clearIndicators();
			gameScene.hideTargetedMask();

			speak("S_TUTORIAL_15");

			Vector2 offset15 = new Vector2(0, -120);
			scene.showIndicatorAtTarget(gameScene.weaponMaker.gameObject, offset15
				, 1.0f, false, false, false);
			break;

		case 24:
			hide();
			break;

		case 25:
			gameScene.clearIndicators();

			speak("S_TUTORIAL_16");

			GameObject itemBlock = gameScene.itemMakerDlg.getItemBlockAt(1);
			Vector2 blockSize = itemBlock.GetSize();
			// Half the block width centres the indicator horizontally on the item block at index
			// 1.
			Vector2 offset17 = new Vector2(blockSize.x / 2, -160);
			scene.showIndicatorAtTarget(itemBlock, offset17
				, 1.0f, false, false, false);
			
			gameScene.itemMakerDlg.disableGUI();
			gameScene.itemInfoDlg.disableGUI();
			break;

		case 26:
			hide();
			break;

		case 27:
			speak("S_TUTORIAL_17");

			scene.clearIndicators();

			Vector2 offset18 = new Vector2(0, -110);
			gameScene.showIndicatorAtTarget(gameScene.itemPrototypeDlg.btnBuild, offset18
				, 1.0f, false, false, false);
			break;

		case 28:
			hide();
			break;

		case 29:
			gameScene.itemMakerDlg.enableGUI();
			gameScene.itemInfoDlg.enableGUI();

			speak("S_TUTORIAL_18");
			break;
		
		case 30:
			speak("S_TUTORIAL_19");
			break;
		
		case 31:
			speak("S_TUTORIAL_20");
			
			gameScene.btnPause.SetActive(true);
			scene.clearIndicators();

			Vector2 offset20 = new Vector2(50.0f, deltaY);
			gameScene.showIndicatorAtTarget(gameScene.btnPause, offset20
				, 1.0f, false, false, false);
			break;

		case 32:
			hide();
			break;

		case 33:
			speak("S_TUTORIAL_21");

			scene.clearIndicators();

			Vector2 offset21 = new Vector2(0, -110);
			// If no rack is found, the line is still spoken but no indicator or mask is shown.
			RackSprite rackSprite = gameScene.getARandomRack(Item.Kind.Unknown, false);
			if (rackSprite != null) {
				gameScene.showIndicatorAtTarget(rackSprite.gameObject, offset21
					, 1.0f, false, false, false);

				gameScene.showTargetedMask(rackSprite.gameObject.transform.position, 2.0f);
			}
			break;

		case 34:
			hide();
			break;

		case 35:
			speak("S_TUTORIAL_22");

			gameScene.hideTargetedMask();

			gameScene.itemListDlg.enableGUI();
			gameScene.itemInfoDlg.enableGUI();

			scene.clearIndicators();

			GameObject itemBlockCell = gameScene.itemListDlg.getItemBlockAt(0);
			if (itemBlockCell != null) {
				Vector2 sizeOfItem = itemBlockCell.GetSize();
				Vector2 offset22 = new Vector2(sizeOfItem.x / 2, -250);
				scene.showIndicatorAtTarget(itemBlockCell, offset22
					, 1.0f, false, false, false);
			}
			break;

		case 36:
			hide();
			break;

		case 37:
			speak("S_TUTORIAL_23");
			break;

		case 38:
			// Turns the game buttons back on, so a game resumed at this step has them. The save
			// that follows runs only when this step is reached by advancing, not when `start`
			// resumes here.
			if (gameScene != null) {
				gameScene.hideMask();
				gameScene.resume(false); 

				speak("S_TUTORIAL_24");

				gameScene.btnPause.SetActive(true); 
				gameScene.btnMaterial.SetActive(true); 
				gameScene.btnEquipment.SetActive(true); 
				gameScene.btnArrange.SetActive(true); 
			}

			if (!bJustStarted)
				save(this._state);

			break;

		case 39:
			speak("S_TUTORIAL_25");
			gameScene.btnMarketArea.SetActive(true);

			Vector2 offset27 = new Vector2(20, 90);
			GameObject indicator27 = gameScene.showIndicatorAtTarget(gameScene.btnMarketArea, offset27
				, 1.0f, false, false, false);
			// A y scale of -1 mirrors the indicator vertically. It is paired with a positive y
			// offset, and the same pattern appears for the market back button and the map and okay
			// buttons.
			indicator27.transform.localScale = new Vector2(1f, -1f);
			break;

		case 40:
			hide();
			break;

		// Steps 41–49 have no case, so advancing one step at a time through them shows nothing.
		// `start(50)` reaches this step directly by setting `_state` to 49.
		case 50:
			if (marketScene != null) {
				speak("S_TUTORIAL_50");

				Vector2 offset50 = new Vector2(0, -150);
				marketScene.showIndicatorAtTarget(marketScene.tavern, offset50
					, 1.0f, false, false, true);
			}
			break;

		case 51:
			hide();
			break;

		case 52:
			if (marketScene != null) {
				marketScene.clearIndicators();
				speak("S_TUTORIAL_51");
			}
			break;

		case 53:
			if (marketScene != null) {
				speak("S_TUTORIAL_52");
				GameData.instance.increaseGem(30);
				scene.playFlyingGemAnimation(1);
				Utils.delayProcess(1.0f, () => {
					marketScene.showPlayerInfo(true);
				});
			}
			break;

		case 54:
			hide();
			break;

		case 55:
			if (marketScene != null) {
				speak("S_TUTORIAL_53");
				marketScene.btnBack.SetActive(true);

				Vector2 offset53 = new Vector2(-20, 90);
				GameObject indicator53 = marketScene.showIndicatorAtTarget(marketScene.btnBack, offset53
					, 1.0f, false, false, false);
				indicator53.transform.localScale = new Vector2(1f, -1f);
			}
			break;

		case 56:
			// In the market scene this step hides the panel and saves. If the tutorial is resumed
			// at 56 in the game scene, it advances straight to 57 instead.
			if (marketScene != null) {
				hide();

				if (!bJustStarted)
					save(this._state);
			} else if (gameScene != null) {
				doShowNextTutorial();
			}
			break;

		case 57:
			if (gameScene != null) {
				gameScene.hideMask();
				gameScene.resume(false); 
				gameScene.btnMaterial.SetActive(true); 
				gameScene.btnEquipment.SetActive(true); 
				gameScene.btnArrange.SetActive(true); 
				gameScene.btnMarketArea.SetActive(true); 

				gameScene.generateMonster();
				speak("S_TUTORIAL_54");
			}
			break;

		case 58:
			speak("S_TUTORIAL_55");
			break;

		case 59:
			speak("S_TUTORIAL_56");
			gameScene.btnCustomer.SetActive(true);

			Vector2 offset57 = new Vector2(50.0f, deltaY);
			gameScene.showIndicatorAtTarget(gameScene.btnCustomer, offset57
				, 1.0f, false, false, false);
			break;

		case 60:
			hide();
			break;

		case 61:
		case 62:
		case 63:
		case 64:
		case 65:
		case 66:
			// Steps 61 to 66 use the key four lower than the step number. For example, 61 uses
			// `S_TUTORIAL_57` and 66 uses `S_TUTORIAL_62`.
			tutorialKey = "S_TUTORIAL_" + (this.state-4);
			speak(tutorialKey);
			break;

		case 67:
			// Ends the basic part. Both characters slide out, and the panel is hidden after 0.5
			// seconds, which equals `ANIM_DURATION`, so it stays visible while they leave.
			gameScene.finishBasicTutorial();

			if (!bJustStarted)
				save(this._state);

			gameScene.clearIndicators();
			gameScene.hideTargetedMask();

			hideTeacher(false);
			hideStudent(false);

			Utils.delayProcess(0.5f, () => {
				hide();
			});
			break;
		
		// advance games
		case 100:
			// The advanced part starts here, and any item the player is building is stopped first.
			if (gameScene != null) {
				Player player = gameScene.getPlayer();
				player.stopBuildingItem();
			}


			show();
			showTeacher("S_TUTORIAL_100");
			break;

		case 101:
			speak("S_TUTORIAL_101");
			break;

		case 102:
			speak("S_TUTORIAL_102");
			gameScene.btnMapArea.SetActive(true);

			Vector2 offset104 = new Vector2(-20, 90);
			GameObject indicator102 = gameScene.showIndicatorAtTarget(
				gameScene.btnMapArea, offset104
				, 1.0f, false, false, false);
			indicator102.transform.localScale = new Vector2(1f, -1f);
			break;

		case 103:
			hide();

			if (!bJustStarted)
				save(this._state);
			break;

		case 104:
			if (mapScene != null) {
				speak("S_TUTORIAL_103");
				// Points at the first land sprite returned for index 1.
				var residentialLandSprites = mapScene.getLandSpritesByIndex(1);
				LandSprite landSprite = residentialLandSprites[0];

				Vector2 offset106 = new Vector2(20, -120);
				GameObject indicator104 = mapScene.showIndicatorAtTarget(landSprite.gameObject, offset106
					, 1.0f, false, false, false);
			}
			break;

		case 105:
			hide();
			break;

		case 106:
			speak("S_TUTORIAL_104");
			scene.clearIndicators();

			Vector2 offset108 = new Vector2(50, -90);
			mapScene.showIndicatorAtTarget(mapScene.landInfoDlg.btnPick, offset108
				, 1.0f, false, false, false);

			// The land info dialog stays disabled until step 114 enables it again.
			mapScene.landInfoDlg.disableGUI();
			break;

		case 107:
			hide();
			break;

		case 108:
			scene.clearIndicators();
			speak("S_TUTORIAL_105");
			break;

		case 109:
			speak("S_TUTORIAL_106");
			break;

		case 110:
			speak("S_TUTORIAL_107");

			scene.clearIndicators();
			Vector2 offset111 = new Vector2(70, -200);
			GameObject companionBlock = mapScene.companionListDlg.getBlockAt(0);
			if (companionBlock != null) {
				mapScene.showIndicatorAtTarget(companionBlock, offset111
					, 1.0f, false, false, false);

				// The companion list is disabled while the indicator points at its first block.
				mapScene.companionListDlg.disableGUI();

			} else {
				logWarning("should not happen this!");
			}
			break;

		case 111:
			hide();
			break;

		case 112:
			speak("S_TUTORIAL_108");
			scene.clearIndicators();

			Vector2 offset112 = new Vector2(-10, 90);
			GameObject indicator112 = mapScene.showIndicatorAtTarget(mapScene.companionListDlg.btnOkay, offset112
				, 1.0f, false, false, false);
			indicator112.transform.localScale = new Vector2(1f, -1f);
			break;

		case 113:
			hide();
			break;

		case 114:
			speak("S_TUTORIAL_109");
			scene.clearIndicators();

			Vector2 offset114 = new Vector2(200, -110);
			mapScene.showIndicatorAtTarget(mapScene.landInfoDlg.btnAdventure, offset114
				, 1.0f, false, false, false);
			mapScene.landInfoDlg.enableGUI();
			break;

		case 115:
			hide();

			if (!bJustStarted)
				save(this._state);
			break;

		// advance 02
		case 150:
			// Pauses the adventure scene and builds the key from the step number, so step 150 uses
			// `S_TUTORIAL_150`. Steps 151 to 155 follow the same rule. From step 158 on, the keys
			// no longer follow the step numbers.
			if (AdventureScene.instance != null) {
				scene.pause();
				speak("S_TUTORIAL_" + this._state);
			}
			break;

		case 151:
		case 152:
		case 153:
		case 154:
		case 155:
			speak("S_TUTORIAL_" + this._state);
			break;
	
		case 156:
			speak("S_TUTORIAL_156");

			scene.clearIndicators();

			MonsterSprite monsterSprite = advScene.getRandomMonster(); 
			if (monsterSprite != null) {
				Vector2 offset160 = new Vector2(0, -50);
				GameObject indicator160 = advScene.showIndicatorAtTarget(monsterSprite.gameObject, offset160
					, 1.0f, false, false, true);

				// move
				Vector2 advScreenSize = Utils.getScreenSize();
				// The loop's end point is 300 to the right of and 50 above the indicator's
				// starting position. The indicator moves there over 2 seconds and restarts each
				// loop.
				Vector3 endPos = indicator160.transform.position;
				endPos.x += 300.0f;
				endPos.y += 50.0f;
				indicator160.transform.DOMove(endPos, 2f)
								.SetEase(Ease.Linear).SetLoops(-1);
			}
			break;

		case 157:
			// Resumes the scene so the player can act on the monster, and step 158 pauses it
			// again.
			hide();

			scene.clearIndicators();
			scene.resume(false);
			break;

		case 158:
			scene.pause();

			speak("S_TUTORIAL_157");
			advScene.btnCommand.SetActive(true);

			scene.clearIndicators();

			Vector2 offset163 = new Vector2(0, deltaY);
			advScene.showIndicatorAtTarget(advScene.btnCommand, offset163
				, 1.0f, false, false, false);
			break;

		case 159:
			hide();
			break;

		case 160:
			speak("S_TUTORIAL_158");
			break;

		case 161:
			speak("S_TUTORIAL_159");
			advScene.btnBribe.SetActive(true);

			scene.clearIndicators();

			Vector2 offset166 = new Vector2(0, deltaY);
			advScene.showIndicatorAtTarget(advScene.btnBribe, offset166
				, 1.0f, false, false, false);
			break;

		case 162:
			hide();
			break;

		case 163:
			speak("S_TUTORIAL_160");
			break;

		case 164:
			speak("S_TUTORIAL_161");
			advScene.btnTotem.SetActive(true);

			scene.clearIndicators();

			Vector2 offset169 = new Vector2(0, deltaY);
			advScene.showIndicatorAtTarget(advScene.btnTotem, offset169
				, 1.0f, false, false, false);
			break;

		case 165:
			hide();
			break;

		case 166:
			speak("S_TUTORIAL_162");
			break;

		case 167:
			speak("S_TUTORIAL_163");
			break;

		case 168:
			speak("S_TUTORIAL_164");
			break;

		case 169:
			// `finish` saves `FINISH_STATE`, so `isFinishedAll` returns true from here on.
			finish();
			scene.resume(false);
			advScene.btnPause.SetActive(true); 
			break;

		// Thief related tutorial
		case THIEF_TUTORIAL_STATE:
			// Pauses the scene, shows the teacher and points at the thief monster if one exists.
			scene.pause();
			show();
			showTeacher("S_TUTORIAL_THIEF_1");

			if (gameScene != null) { 
				MonsterSprite thief = gameScene.getThiefMonster();
				if (thief != null) {
					Vector2 bodyPos = thief.getBodyPos();
					Vector3 deltaPos = new Vector3(0, -60, 0);
					// The body position is converted from world to screen pixels and then moved 60
					// pixels down. The mask is centred on the body's world position.
					Vector3 previewPos = Camera.main.WorldToScreenPoint(bodyPos) + deltaPos;
					gameScene.showIndicator(previewPos, 1.0f, false);
					gameScene.showTargetedMask(bodyPos, 2.0f);
				} else {
					logWarning("cannot get the thief monster!");
				}
			}
			break;

		case THIEF_TUTORIAL_STATE+1:
			speak("S_TUTORIAL_THIEF_2");
			break;

		case THIEF_TUTORIAL_STATE+2:
			hideStudent();
			hideTeacher();
			hide();
			break;

		default:
			processed = false;
			break;
		}

		return processed;
	}

	/// <summary>
	/// Writes the step into `GameData`, saves it, and shows the saving mask of the current scene.
	/// </summary>
	public void save(int aState)
	{
		GameData.instance.tutorialState = aState;
		GameData.save(null);
		GameManager.Instance.getCurrScene().showSavingMask();
	}

	/// <summary>
	/// These threshold checks read the saved step, not `_state`, so they change only after `save`.
	/// Because `FINISH_STATE` is 900, a finished tutorial passes every one of them.
	/// </summary>
	public static bool isFinishedPreBasic() 
	{
		return GameData.instance.tutorialState >= 56;
	}

	public static bool isFinishedBasic() 
	{
		return GameData.instance.tutorialState >= 67;
	}

	public static bool isStartedAdvance()
	{
		return GameData.instance.tutorialState >= 100;
	}

	public static bool isFinishedAdvance()
	{
		return GameData.instance.tutorialState >= 115;
	}

	public static bool isFinishedAll()
	{
		return GameData.instance.tutorialState == Tutorial.FINISH_STATE;
	}

	public bool isThiefTutorial()
	{
		// True for steps 1000 to 1003 inclusive.
		return _state >= Tutorial.THIEF_TUTORIAL_STATE && _state <= Tutorial.THIEF_TUTORIAL_STATE+3;
	}

	/// <summary>
	/// Saves `FINISH_STATE`, clears indicators and the mask, slides both characters out, and hides
	/// the panel once the 0.5 second tweens are done.
	/// </summary>
	public void finish() {
		Utils.log("!!!!!!!!!!!!! did finish all tutorial !!!!!!!!!!!!!!!");
		save(FINISH_STATE);

		scene.clearIndicators();
		scene.hideTargetedMask();

		hideTeacher(false);
		hideStudent(false);

		Utils.delayProcess(0.5f, () => {
			hide();
		});
	}

	/// <summary>
	/// Moves the teacher to x = -300 at its recorded y, then tweens it back to its recorded
	/// position over `ANIM_DURATION`. The entry sound plays 0.2 seconds in.
	/// </summary>
	private void showTeacher(string msgKey) {
		Vector2 offset = new Vector2(-300, orgTeacherPos.y);
		teacher.transform.position = offset;
		teacher.SetActive(true);

		teacher.transform.DOMove(orgTeacherPos, ANIM_DURATION).OnComplete(()=> {
			// If the teacher was hidden while the tween ran, the line is not spoken.
			if (teacher.activeInHierarchy)
				speak(msgKey);
		});

		Utils.delayProcess(0.2f, () => {
			SoundManager.play("person_show_up");
		});
	}

	/// <summary>
	/// Deactivates the teacher at once, or slides it back to x = -300 and deactivates it when that
	/// tween completes. Nothing happens except a log line if the panel or the teacher is already
	/// inactive.
	/// </summary>
	private void hideTeacher(bool bImmediately=true) {
		if (this.gameObject.activeInHierarchy && teacher.activeInHierarchy) {
			if (bImmediately) {
				teacher.SetActive(false);	
			} else {
				Vector2 offset = new Vector2(-300.0f, orgTeacherPos.y);
				teacher.transform.DOMove(offset
					, ANIM_DURATION).OnComplete(()=> {
						teacher.SetActive(false);
						});
				SoundManager.play("person_disappear"); 
			}
		} else {
			Utils.log("teacher is already invisible...");
		}
	}

	/// <summary>
	/// Works like `showTeacher`, except the student enters from x = 1000, to the right, and speaks
	/// through its own bubble.
	/// </summary>
	private void showStudent(string msgKey) {
		Vector2 offset = new Vector2(1000, orgStudentPos.y);
		student.transform.position = offset;
		student.SetActive(true);

		student.transform.DOMove(orgStudentPos, ANIM_DURATION).OnComplete(()=> {
			if (student.activeInHierarchy)
				speak(msgKey, student);
		});

		Utils.delayProcess(0.2f, () => {
			SoundManager.play("person_show_up");
		});
	}

	private void hideStudent(bool bImmediately=true) {
		if (this.gameObject.activeInHierarchy && student.activeInHierarchy) {
			if (bImmediately) {
				student.SetActive(false);	
			} else {
				Vector2 offset = new Vector2(1000.0f, orgStudentPos.y);
				student.transform.DOMove(offset, ANIM_DURATION).OnComplete(()=> {
					student.SetActive(false);
				});
				SoundManager.play("person_disappear");
			}
		} else {
			Utils.log("student is already invisible...");
		}
	}

	private void speak(string msgKey) {
		speak(msgKey, teacher);
	}

	private void speak(string msgKey, GameObject target) {
		speakMessage(Utils.getString(msgKey), target);
	}

	/// <summary>
	/// Ignored while `speaking` is true, so a message asked for mid-typing is dropped. Otherwise it
	/// shows the panel and the speaker, then starts the `TextTyper` with `didSpeak` as its finish
	/// callback.
	/// </summary>
	private void speakMessage(string msg, GameObject target) {
		if (!speaking) {
			show();
			speaking = true;

			speaker = target;
			speaker.SetActive(true);

			// The `TextTyper` is found through the path `SpeakDlg`, `Scroll View`, `Viewport`,
			// `Content`. This method, `displayFullMessage` and `stop` all rely on that hierarchy.
			GameObject speakDlg = speaker.transform.Find("SpeakDlg").gameObject;
			speakDlg.SetActive(true);

			Transform child1 = speakDlg.transform.Find("Scroll View");
			Transform child2 = child1.transform.Find("Viewport");
			Transform child3 = child2.transform.Find("Content");
			TextTyper textTyper = child3.GetComponent<TextTyper>();

			textTyper.onFinishCB = didSpeak;
			textTyper.begin(msg);
		}
	}

	/// <summary>
	/// Has an effect only after something has been spoken, since `speaker` is set in
	/// `speakMessage`. It makes sure the bubble is active and shows the whole message.
	/// </summary>
	private void displayFullMessage() {
		if (speaker != null) {
			GameObject speakDlg = speaker.transform.Find("SpeakDlg").gameObject;
			speakDlg.SetActive(true);

			Transform child1 = speakDlg.transform.Find("Scroll View");
			Transform child2 = child1.transform.Find("Viewport");
			Transform child3 = child2.transform.Find("Content");
			TextTyper textTyper = child3.GetComponent<TextTyper>();
			textTyper.displayFull();
		}
	}

	/// <summary>
	/// Stops the current speaker's typing. It does not change the `speaking` flag.
	/// </summary>
	public void stop() {
		if (speaker != null) {
			GameObject speakDlg = speaker.transform.Find("SpeakDlg").gameObject;
			speakDlg.SetActive(true);

			Transform child1 = speakDlg.transform.Find("Scroll View");
			Transform child2 = child1.transform.Find("Viewport");
			Transform child3 = child2.transform.Find("Content");
			TextTyper textTyper = child3.GetComponent<TextTyper>();
			textTyper.stop();
		}
	}

	/// <summary>
	/// Hides only the speech bubble. The character itself stays visible.
	/// </summary>
	private void silent(GameObject target) {
		GameObject speakDlg = target.transform.Find("SpeakDlg").gameObject;
		speakDlg.SetActive(false);
	}

	private void didSpeak() {
		speaking = false;
	}
	
	public void log(string str) {
		Utils.log(str);
	}
	
	public void logWarning(string str) {
		Utils.logWarning(str);
	}
	
	public void logError(string str) {
		Utils.logError(str);
	}
}
