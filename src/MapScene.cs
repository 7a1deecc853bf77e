/*
 * Shows a world map of land sprites that the player pans by arrow keys or a one-finger drag, with
 * the camera clamped to edges computed from the map and the overlaid panels. Awake binds each map
 * child's LandSprite to a Land, replays saved unlocks, and, once all tutorials are done, attaches
 * saved quests and spawns new random ones; Start then restores the saved camera center, animates
 * any pending unlock and places bosses. initBoundary's four limits are shared by checkBoundary,
 * getCameraPosPercent and updateCameraPos, so they are recomputed whenever the zoom scale changes.
 * The camera position is saved on pause and on exit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapScene : MyScene
{
	private const bool TESTING_SHOW_INDEX = false;
	private const string SETTING_ZOOM_IN_KEY = "map_scene_zoom_in";
	private const float ZOOM_IN_SCALE = 1.5f;

	/// <summary>
	/// A second MapScene destroys its own GameObject; the first one stays registered here.
	/// </summary>
	public static MapScene instance = null;
	public GameObject map;
	public LandInfoDialog landInfoDlg;
	public CompanionListDialog companionListDlg;
 	public GameObject btnZoomInOut;
	public GameObject bottomPanel;
	public GameObject lblStaminaField;
	public GameObject lblStamina;
	/// <summary>
	/// World-space positions from getTouchPos: the point under the finger when the touch began, and
	/// the latest one.
	/// </summary>
	private Vector2 startTouchPos;
	private Vector2 lastTouchPos;
	/// <summary>
	/// World-space limits for the camera view. The map's extent is widened by the bottom panel's
	/// height below and by the player info panel's height above.
	/// </summary>
	private float leftBoundary;
	private float rightBoundary;
	private float bottomBoundary;
	private float topBoundary;
	private bool bDraggingMap;
	/// <summary>
	/// Kept so each new pan can stop the pending reset and restart its 0.1 second timer.
	/// </summary>
	private IEnumerator resetFlagCoroutine;
	private List<Land> lands;
	private List<GameObject> questSprites;

	protected override void Awake()
	{
		base.Awake ();
		if (instance == null) 
		{
			instance = this;
		}
		else if (instance != this) 
		{
			Destroy (gameObject);
		}

		showPlayerInfo (true);
		// Boundaries are computed after the zoom scale is applied, the same order
		// doSwitchZoomInOut uses.
		updateMapSpriteScale ();
		updateZoomInOutButton ();
		initBoundary ();

		// lands
		lands = new List<Land> ();
		if (map != null)
		{
			foreach (Transform child in map.transform) 
			{
				// Every direct child of map is expected to carry a LandSprite; unlike
				// getLandSpritesByIndex, this loop does not check for null.
				LandSprite ls = child.GetComponent<LandSprite> ();
				Land land = Land.getInstance (ls.index);
				ls.dataobj = land;
				lands.Add (land);
			}
		}

		// unlocked lands
		List<int> landIdxs = GameData.instance.getUnlockedLandIndexs ();
		foreach (int landIdx in landIdxs) {
			unlockLand (landIdx);
		}

		// quests
		questSprites = new List<GameObject> ();
		// Quests are attached and spawned only once every tutorial is finished.
		if (Tutorial.isFinishedAll ())
		{
			List<Quest> quests = GameData.instance.getQuests ();
			foreach (Quest quest in quests) {
				List<LandSprite> lss = this.getLandSpritesByIndex (quest.belongLandIndex);
				// The first sprite with the quest's land index holds the Land the quest is bound
				// to, so at least one such sprite must exist.
				LandSprite ls = lss[0];
				Land land = ls.dataobj;
				quest.belongLand = land;
				land.quest = quest;
				Vector3 pos = ls.transform.position;
				this.createQuestSprite (pos, quest);
			}

			// Spawns up to newCount random quests and stops at the first failure, either when no
			// free unlocked land is left or when GameData refuses the quest.
			int newCount = GameData.instance.getNewQuestCount ();
			for (int i = 0; i < newCount; i++) {
				if (!this.createRandomQuest ()) {
					break;
				}
			}
		}

		this.setupDialog (landInfoDlg);
		this.setupDialog (companionListDlg);
	}

	protected override void Start ()
	{
		base.Start ();
		playerInfoPanel.gameObject.SetActive (true);

		// The saved center is passed as a translation from the camera's current position and
		// clamped so the view stays inside the boundaries.
		Vector2 mapCenter = GameData.instance.getMapCenter ();
		Vector2 vect = checkBoundary (mapCenter);
		Camera.main.transform.Translate (vect);

		SoundManager.playBGM ("BGM_game");

		// A nonzero unlockedLandIndex not yet recorded as unlocked is a pending unlock, which the
		// coroutine animates and then records.
		int landIdx = GameData.instance.unlockedLandIndex;
		if (landIdx > 0 && !GameData.instance.isUnlockedLandIndex(landIdx)) {
			StartCoroutine (processUnlockLand ());
		}

		GameData.instance.checkStamina ();
		// Sets the label without animation on entry.
		updateStamina (false);

		showBosses ();
		bool tf = Tutorial.isFinishedAdvance ();
		if (!tf) {
			displayTutorialMode ();
		}
	}

	protected override void initText ()
	{
		base.initText ();
		string title = Utils.getString ("S_STAMINA") + ":";
		Utils.changeText (lblStaminaField, title);
	}

	protected override void detectKeyCode ()
	{
		base.detectKeyCode ();
		// Debug keys: F6 resets unlocks to land 1, F7 plays an unlock for a random land, F8
		// unlocks lands 1 to 44, F9 spawns one random quest.
		if (Input.GetKeyUp (KeyCode.F6)) {
			//testing
			GameData.instance.clearUnlockedLandIndex ();
			GameData.instance.addUnlockedLandIndex (1);
		} else if (Input.GetKeyUp (KeyCode.F7)) {
			GameData.instance.unlockedLandIndex = Utils.randomIntWithin (2, 7);
			StartCoroutine (processUnlockLand ());
		} else if (Input.GetKeyUp (KeyCode.F8)) {
			testing_unlockAllLands ();
			for (int i = 0; i < 44; i++) {
				int landIdx = i + 1;
				unlockLand (landIdx);
			}
		} else if (Input.GetKeyUp (KeyCode.F9)) {
			createRandomQuest ();
		}
	}

	//--------------------------------
	// public
	//--------------------------------
	public void updateStamina (bool bAnimate = true)
	{
		int now_stamina = GameData.instance.stamina;
		Text txt = lblStamina.GetComponent<Text> ();
		// The label must already hold an integer, because int.Parse throws otherwise. The text
		// changes, and optionally animates, only when the stored stamina differs.
		int cur_stamina = int.Parse (txt.text);
		if (now_stamina != cur_stamina) {
			Utils.changeText (lblStamina, now_stamina.ToString ());
			if (bAnimate) 
			{
				Utils.animateText (lblStamina);
			}
		}
	}

	//--------------------------------
	// private
	//--------------------------------
	private void initBoundary ()
	{
		// Example: map centered at (0,0) with size 20x10, bottom panel 1 and top panel 0.5 after
		// the pixel ratio gives left -10, right 10, bottom -6, top 5.5.
		Vector2 size = Utils.getBoundarySize (map);
		Vector3 center = map.transform.position;
		float topOffset = 0f;
		if (playerInfoPanel != null) 
		{
			topOffset = playerInfoPanel.gameObject.GetSize ().y;
			topOffset *= Utils.getPixelRatio ();
		}
		float bottomOffset = bottomPanel.gameObject.GetSize ().y;
		bottomOffset *= Utils.getPixelRatio ();

		leftBoundary = center.x - size.x / 2;
		rightBoundary = center.x + size.x / 2;
		bottomBoundary = center.y - size.y / 2 - bottomOffset;
		topBoundary = center.y + size.y / 2 + topOffset;
	}

	/// <summary>
	/// Returns the translation adjusted so the camera bounds after moving stay within the limits.
	/// Example: bounds center x 0, extents x 4, left -10, translate x -8 puts the left edge at -12,
	/// so 2 is added and x becomes -6. If the view is wider than the limits, only the left or
	/// bottom correction applies.
	/// </summary>
	private Vector2 checkBoundary (Vector2 translate)
	{
		Bounds bounds = Utils.getCameraBounds ();
		Vector2 targetPos = (Vector2)bounds.center + translate;
		if (targetPos.x - bounds.extents.x < leftBoundary) {
			float diff = leftBoundary - (targetPos.x - bounds.extents.x);
			translate.x += diff;
		} else if (targetPos.x + bounds.extents.x > rightBoundary) {
			float diff = (targetPos.x + bounds.extents.x) - rightBoundary;
			translate.x -= diff;
		}

		if (targetPos.y - bounds.extents.y < bottomBoundary) {
			float diff = bottomBoundary - (targetPos.y - bounds.extents.y);
			translate.y += diff;
		} else if (targetPos.y + bounds.extents.y > topBoundary) {
			float diff = (targetPos.y + bounds.extents.y) - topBoundary;
			translate.y -= diff;
		}

		return translate;
	}

	/// <summary>
	/// Gives the camera's place within its scrollable range as a fraction, 0 at the left or bottom
	/// limit and 1 at the right or top. Example: limits -10 to 10, view width 8, camera x 0: range
	/// 12, offset 0-4+10=6, so x is 0.5.
	/// </summary>
	private Vector2 getCameraPosPercent ()
	{
		Vector2 mapSize = Utils.getBoundarySize (map);
		Vector3 size = Utils.getCameraBounds().size;
		Vector3 position = Camera.main.transform.position;

		float tmpWidth = rightBoundary - leftBoundary - size.x;
		float tmpHeight = topBoundary - bottomBoundary - size.y;
		float leftW = position.x - size.x/2 - leftBoundary;
		float bottomH = position.y - size.y/2 - bottomBoundary;
		float percentX = leftW/tmpWidth;
		float percentY = bottomH/tmpHeight;

		return new Vector2(percentX, percentY);
	}

	/// <summary>
	/// Inverse of getCameraPosPercent, applied to the current limits: posX = left + fraction*range
	/// + half the view width. Depth is fixed at -10.
	/// </summary>
	private void updateCameraPos (Vector2 percentVect)
	{
		Vector2 mapSize = Utils.getBoundarySize (map);
		Vector3 position = map.transform.position;
		Vector3 size = Utils.getCameraBounds().size;

		float tmpWidth = rightBoundary - leftBoundary - size.x;
		float tmpHeight = topBoundary - bottomBoundary - size.y;
		float percentX = percentVect.x;
		float percentY = percentVect.y;

		float posX = leftBoundary + percentX*tmpWidth + size.x/2;
		float posY = bottomBoundary + percentY*tmpHeight + size.y/2;

		Camera.main.transform.position = new Vector3(posX, posY, -10f);
	}

	private void updateMapSpriteScale ()
	{
		int val = GameData.instance.getSettingVal (SETTING_ZOOM_IN_KEY);
		// A setting value of 1 means zoomed in at 1.5; any other value gives scale 1. Both this
		// object and objectLayer are scaled together.
		if (val == 1) 
		{
			Vector2 scaleVect = new Vector2 (ZOOM_IN_SCALE, ZOOM_IN_SCALE);
			transform.localScale = scaleVect;
			objectLayer.localScale = scaleVect;
		} 
		else 
		{
			Vector2 scaleVect = new Vector2 (1, 1);
			transform.localScale = scaleVect;
			objectLayer.localScale = scaleVect;
		}
	}

	private void updateZoomInOutButton ()
	{
		int zoomIn = GameData.instance.getSettingVal (SETTING_ZOOM_IN_KEY);
		// The icon shows the opposite action: zoomed in shows zoom-out.
		string spriteName = (zoomIn == 1) ? "btn_zoom_out" : "btn_zoom_in";
		Transform child = btnZoomInOut.transform.Find ("Image");

		GameManager.SpriteData spriteData = Utils.getSpriteFromSheet (spriteName);
		Utils.changeImage (child, spriteData);
	}
		
	private void displayTutorialMode ()
	{
		bTutorialEnabled = true;
		testingPanel.gameObject.SetActive (false);
		// Tutorial step 104 is played while the advance tutorial is unfinished, with the testing
		// panel hidden.
		tutorial.play (104, true, true);
	}

	protected override void Update ()
	{
		base.Update ();
		float maxSpeed = 10f;
		// The horizontal axis drives x and the vertical axis drives y, at 10 world units per
		// second.
		int inputY = (int)Input.GetAxisRaw ("Horizontal");
		int inputX = (int)Input.GetAxisRaw ("Vertical");
		if (inputX != 0 || inputY != 0) {
			Vector2 translate = new Vector2 (inputY * Time.deltaTime * maxSpeed, inputX * Time.deltaTime * maxSpeed);
			translate = checkBoundary (translate);
			Camera.main.transform.Translate (translate);

			// Each pan sets the dragging flag and restarts the timer that clears it 0.1 seconds
			// after the last movement.
			bDraggingMap = true;
			if (resetFlagCoroutine != null) {
				StopCoroutine (resetFlagCoroutine);
			}
			resetFlagCoroutine = resetDraggingFlag ();
			StartCoroutine (resetFlagCoroutine);
		}

		if (Input.touchCount == 1) {
			Touch touch0 = Input.GetTouch (0);
			if (touch0.phase == TouchPhase.Began) {
				startTouchPos = getTouchPos ();
			}

			// lastTouchPos is measured through the already-moved camera, so translating by the
			// start-to-current offset keeps the world point first touched under the finger, except
			// where clamping stops the camera.
			if (touch0.phase == TouchPhase.Moved) {
				lastTouchPos = getTouchPos ();
				Vector2 tmpVect = lastTouchPos - startTouchPos;
				Vector2 translate = new Vector2 (-tmpVect.x, -tmpVect.y);
				translate = checkBoundary (translate);
				Camera.main.transform.Translate (translate);

				bDraggingMap = true;
				if (resetFlagCoroutine != null) {
					StopCoroutine (resetFlagCoroutine);
				}
				resetFlagCoroutine = resetDraggingFlag ();
				StartCoroutine (resetFlagCoroutine);
			}
		}
	}

	protected override void OnApplicationPause (bool paused)
	{
		if (paused) {
			// The camera position is saved only when pausing, not when resuming.
			GameData.instance.setMapCenter (Camera.main.transform.position);
		}
		base.OnApplicationPause (paused);
	}

	public override void onExit ()
	{
		GameData.instance.setMapCenter (Camera.main.transform.position);
		base.onExit ();
	}

	private IEnumerator processUnlockLand ()
	{
		// The index is read after the one second wait, so a value set during the wait is the one
		// unlocked.
		yield return new WaitForSeconds (1f);

		int index = GameData.instance.unlockedLandIndex;
		GameObject prefab = Resources.Load ("Prefabs/anim_cast_magic_prefab") as GameObject;
		if (prefab != null)
		{
			List<LandSprite> list = getLandSpritesByIndex (index);
			foreach (LandSprite ls in list) {
				float scale = 1;
				GameObject tmpObj = (GameObject)Instantiate (prefab);
				tmpObj.transform.SetParent (map.transform);
				tmpObj.name = "cast magic animation";
				tmpObj.transform.localScale = new Vector2 (scale, scale);
				Vector3 pos = ls.transform.localPosition;
				// Each effect is placed at its sprite's local position and removed after 0.7
				// seconds. The sound plays even when the prefab fails to load.
				tmpObj.transform.position = pos;
				Destroy (tmpObj, 0.7f);
			}
		}
		SoundManager.play ("cast_magic", 0f, false);

		GameData.instance.addUnlockedLandIndex (index);
		// Clearing the pending index to 0 keeps Start from replaying this unlock.
		GameData.instance.unlockedLandIndex = 0;
		unlockLand (index);
	}

	public List<LandSprite> getLandSpritesByIndex (int index)
	{
		List<LandSprite> list = new List<LandSprite> ();
		// Only direct children of map are searched, in child order; the list is empty when no
		// sprite has the index.
		foreach (Transform child in map.transform) {
			LandSprite ls = child.GetComponent<LandSprite> ();
			if (ls != null && ls.index == index) {
				list.Add (ls);
			}
		}

		return list;
	}

	public void unlockLand (int index)
	{
		List<LandSprite> list = getLandSpritesByIndex (index);
		foreach (LandSprite ls in list) {
			ls.unlock ();
		}

		// The land's boss is placed only if it has not been killed yet.
		Monster.Type boss = GameManager.getBossTypeByIndex (index);
		bool tf = GameData.instance.isBossKilled(boss);
		if (!tf) {
			showBossByLandIndex (index);
		}
	}

	private List<Land> getUnlockedLands ()
	{
		List<Land> lands = new List<Land> ();
		foreach (Land l in this.lands) {
			if (!l.bLocked) {
				lands.Add (l);
			}
		}
		return lands;
	}

	/// <summary>
	/// Candidates for new quests: unlocked lands with no quest attached.
	/// </summary>
	private List<Land> getLandsWithoutQuest ()
	{
		List<Land> lands = getUnlockedLands ();
		List<Land> retArr = new List<Land> ();
		foreach (Land l in lands) {
			if (l.quest == null) {
				retArr.Add (l);
			}
		}
		return retArr;
	}

	protected override void dialogWillHide (MyDialog dlg)
	{
		base.dialogWillHide (dlg);

		// Closing the land info dialog also closes the companion list.
		if (dlg.gameObject == landInfoDlg.gameObject) 
		{
			hideCompanionsDlg ();
		}
	}

	//--------------------------------
	// coroutine
	//--------------------------------
	private IEnumerator resetDraggingFlag ()
	{
		yield return new WaitForSeconds(0.1f);
		bDraggingMap = false;
	}

	//--------------------------------
	// interface
	//--------------------------------
	public void doBack ()
	{
		if (!bTutorialEnabled) {
			if (!bLeaving) {
				SoundManager.play ("beep");
				bLeaving = true;
				Singleton<GameManager>.Instance.changeScene ("GameScene", false);
			}
		} else {
			showDisableUIMsg ();
		}
	}

	public override bool isShowingPopupDlg ()
	{
		bool isShowing = true;
		// True when the base class reports a popup; otherwise true when either of this scene's two
		// dialogs is visible.
		if(!base.isShowingPopupDlg() )
		{
			isShowing = landInfoDlg.isVisible ()
				|| companionListDlg.isVisible ();
		}
		return isShowing;
	}

	public bool isDraggingMap ()
	{
		return bDraggingMap;
	}

	public void showLandInfoDlgByQuest (Quest quest)
	{
		Land land = quest.createLand ();
		// quest.createLand can return null, in which case only a warning is logged and no dialog
		// opens.
		if (land != null) {
			showLandInfoDlg (land);
		} else {
			Utils.logWarning ("there is no suitable land for adventeure!");
		}
	}

	public void showLandInfoDlg (Land land)
	{
		bgMask.SetActive (true);
		landInfoDlg.show (land);
	}

	public void hideLandInfoDlg ()
	{
		landInfoDlg.hide ();
	}

	/// <summary>
	/// The first companion in the list is free and the rest add their cost. Example: costs 3, 5, 2
	/// give 7; an empty or one-item list gives 0.
	/// </summary>
	public int calculateCompanionsCost (List<Monster> companions)
	{
		int cost = 0;
		int cnt = 0;
		foreach (Monster comp in companions) {
			int d = comp.getAdventureCost ();
			if (cnt > 0) {
				cost += d;
			}
			cnt++;
		}
		return cost;
	}

	public void didPickCompanions (List<Monster> list, int payment)
	{
		landInfoDlg.didPickCompanions (list, payment);
	}

	public void showCompanionsDlg ()
	{
		bgMask.SetActive (true);
		companionListDlg.show (MyDialog.AnimationMode.Slide, true);
	}

	public void hideCompanionsDlg ()
	{
		companionListDlg.hide ();
	}

	public void goToAdventure (Land land)
	{
		// bLeaving blocks a second scene change; the land is handed to the next scene through
		// TempData.
		if (!bLeaving) {
			bLeaving = true;
			land.initResourceAmount ();
			land.logData ();
			TempData.instance.currLand = land;
			Singleton<GameManager>.Instance.changeScene ("AdventureScene", true);
		}
	}

	//--------------------------------
	// get/set
	//--------------------------------
	private Vector2 getTouchPos ()
	{
		Touch touch = Input.GetTouch (0); 
		// Converts the first touch to world coordinates, dropping z.
		return (Vector2)Camera.main.ScreenToWorldPoint (touch.position);
	}

	//-------------------------------
	// quest/quest sprite
	//-------------------------------
	private bool createRandomQuest ()
	{
		List<Land> lands = getLandsWithoutQuest ();
		if (lands.Count > 0) {
			int rndIdx = Utils.randomInt (lands.Count) + 1;
			Land land = lands [rndIdx-1];

			List<LandSprite> lss = this.getLandSpritesByIndex (land.index);
			LandSprite ls = lss [0];

			Quest quest = Quest.getInstance (Quest.Type.Unknown, ls.dataobj);

			// The quest is bound to the land and shown only if GameData accepts it; the result is
			// true only in that case.
			if (GameData.instance.addQuest (quest)) 
			{
				land.quest = quest;

				Vector3 pos = ls.transform.position;
				createQuestSprite (pos, quest);
				return true;
			} 
			else 
			{
				Utils.log ("cannot add more quest...");
			}
		} 
		else 
		{
			Utils.log ("there is no suitable land...");
		}

		return false;
	}

	public GameObject createQuestSprite (Vector2 pos, Quest quest)
	{
		string prefabName = quest.getPrefabName ();
		GameObject prefab = Resources.Load ("Prefabs/" + prefabName) as GameObject;
		if (prefab != null) {
			// Quest sprites sit at depth -5 under objectLayer and are tracked in questSprites so
			// doTest2 can destroy them.
			Vector3 position = new Vector3 (pos.x, pos.y, -5f);
			GameObject questSprite = Instantiate (prefab, position, Quaternion.identity) as GameObject;
			questSprite.transform.SetParent (objectLayer);

			if (quest.type == Quest.Type.Attack_Village) {
				Transform child2 = questSprite.transform.Find ("Animation");
				if (child2 != null) {
					child2.gameObject.SetActive (true);
				}
			}

			MyObject myobj = questSprite.AddComponent<MyObject> ();
			// A click on the sprite is routed to didTouchQuest, which reads the quest back through
			// the attached QuestObject.
			myobj.onClickCB = new MyObject.OnClickDelegate (didTouchQuest);

			QuestObject questObj = questSprite.AddComponent<QuestObject> ();
			questObj.dataobj = quest;

			//list
			questSprites.Add (questSprite);

			return questSprite;
		} else {
			Utils.logWarning ("cannot load the prefab! prefabName: " + prefabName);
		}

		// Returns null when the prefab cannot be loaded.
		return null;
	}

	public void didTouchLand (LandSprite ls)
	{
		// A land with a quest opens through its quest, otherwise the land itself is shown; in
		// tutorial mode, step 106 follows after 0.3 seconds.
		if (ls.dataobj.quest != null) {
			showLandInfoDlgByQuest (ls.dataobj.quest);
		} else {
			showLandInfoDlg (ls.dataobj);
		}

		// tutorial mode 
		if (bTutorialEnabled) {
			Utils.delayProcess (0.3f, () => {
				showTutorial(106);
			});
		}
	}

	private void didTouchQuest (MyObject myobj)
	{
		if (myobj != null) 
		{
			QuestObject questObj = myobj.GetComponent<QuestObject> ();
			if (questObj != null) {
				Quest quest = questObj.dataobj;
				if (quest != null) {
					showLandInfoDlgByQuest (quest);
				} else {
					Utils.logWarning ("there is no quest component!");
				}
			} else {
				Utils.logWarning ("there is no quest object component!");
			}
		} else {
			Utils.logWarning ("the myobj is null!");
		}
	}

	//---------------------------------
	// boss
	//---------------------------------
	private void showBosses ()
	{
		// Walks boss types 1001 through 1009.
		int startBossId = 1001;
		int evoCnt = 9;
		for (int i = 0; i < evoCnt; i++) {
			Monster.Type bossType = (Monster.Type)(startBossId + i);
			bool bKilled = GameData.instance.isBossKilled (bossType);
			if (!bKilled) {
				int landIdx = GameManager.getLandIndexByBossType (bossType);
				bool bUnlocked = GameData.instance.isUnlockedLandIndex (landIdx);
				List<LandSprite> bossLss = getLandSpritesByIndex (landIdx);
				// Awake's unlockLand may have already placed a boss on the first sprite, so a
				// MonsterSprite child there marks it as shown and prevents a duplicate.
				bool bShown = bossLss.Count > 0 && bossLss [0].GetComponentInChildren<MonsterSprite> () != null;
				if (bUnlocked && !bShown) {
					showBossByLandIndex (landIdx);
				}
			}
		}
	}

	private void showBossByLandIndex (int landIdx)
	{
		Monster.Type bossType = GameManager.getBossTypeByIndex (landIdx);
		if (bossType != 0) {
			List<LandSprite> list = getLandSpritesByIndex (landIdx);
			if( list.Count > 0 )
			{
				// The boss is created at level 1.
				Monster monster = Monster.getInstance (bossType, 1, true);
				monster.bBoss = true;

				GameObject prefab = Resources.Load ("Prefabs/Monster") as GameObject;
				if (prefab != null) {
					GameObject monsterObj = Instantiate (prefab, Vector3.zero, Quaternion.identity) as GameObject;
					monsterObj.name = monster.type.ToString();
					MonsterSprite monsterSpr = monsterObj.GetComponent<MonsterSprite> ();
					monsterSpr.initWithData (monster);

					LandSprite ls = list [0];
					Vector3 parentScale = ls.transform.localScale;
					float targetScale = 0.5f;

					monsterObj.transform.SetParent (ls.transform);
					// Dividing by the sprite's scale gives the boss an effective scale of 0.5
					// whatever the sprite's scale; a sprite scaled 2 gives local scale 0.25.
					monsterObj.transform.localScale = new Vector2 (targetScale/parentScale.x, targetScale/parentScale.y);
					monsterObj.transform.localPosition = Vector2.zero;

					monsterSpr.idle ();
				}

			}
			else
			{
				logWarning ("land list is empty!");
			}
		}
	}
		
	public void doSwitchZoomInOut ()
	{
		// The camera's fraction is captured before rescaling and restored after the limits are
		// recomputed, so the view keeps its relative place on the map.
		Vector2 posPercent = getCameraPosPercent ();

		int zoomIn = GameData.instance.getSettingVal (SETTING_ZOOM_IN_KEY);
		// Any positive value toggles to 0, anything else to 1.
		zoomIn = zoomIn > 0 ? 0 : 1;
		GameData.instance.setSettingVal (SETTING_ZOOM_IN_KEY, zoomIn);

		updateMapSpriteScale ();

		updateZoomInOutButton ();

		initBoundary ();

		updateCameraPos (posPercent);
	}

	//--------------------------------------------
	// testing
	//--------------------------------------------
	private void testing_unlockAllLands ()
	{
		// Records lands 1 to 44 as unlocked without updating the sprites; F8 calls unlockLand
		// separately for that.
		for (int i = 0; i < 44; i++) {
			int landIdx = i + 1;
			GameData.instance.addUnlockedLandIndex (landIdx);
		}
	}

	public void doTest ()
	{
		List<Land> lList = getLandsWithoutQuest ();
		// Logs free lands over total lands, then tries up to three new quests.
		Utils.log ("======================[" + lList.Count + "/" + lands.Count + "]===========================");
		
		int moreCnt = 3;
		for (int i = 0; i < moreCnt; i++) {
			if (!createRandomQuest ()) {
				break;
			}
		}
	}

	public void doTest2 ()
	{
		// Quests are cleared in GameData, on every Land, and as sprites, so all three stay in
		// step.
		GameData.instance.clearQuests ();
		foreach (Land l in lands) {
			l.quest = null;
		}
		foreach (GameObject qs in questSprites) {
			Destroy (qs);
		}
		questSprites.Clear ();
	}

	public void doTest3 ()
	{
		Utils.clearAllTempObjects ();
	}

	protected override void testing ()
	{
		base.testing ();
	}

}
