/*
 * Runs the title screen: an animated menu of buttons over an endlessly scrolling background, with
 * a small looping scene in which the player meets humans, flees, and comes back followed by
 * monsters. Awake wires up dialogs and restores saved volumes, Start builds the background and
 * player, and Update drives the encounter once per second by watching the shared humans and
 * monsters lists. Player arrival callbacks move the encounter to its next stage, and pause and
 * resume of every parallax object goes through one shared flag. Button handlers open dialogs,
 * change settings, save, load, reset or leave for another scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Singleton scene object; the static instance lets other code reach the title screen while it is
/// loaded.
/// </summary>
public class MainScene : MyScene 
{
	/// <summary>
	/// Cloud sprites are named cloud_1 through cloud_6; this is the count passed to the random
	/// pick.
	/// </summary>
	private const int CLOUD_TYPES = 6;
	/// <summary>
	/// Tip keys are S_TIP_1 through S_TIP_11; showNextTip wraps back to 1 after this value.
	/// </summary>
	private const int MAX_TIPS = 11;
	
	public MyDialog menuPanel = null;
	public MyDialog settingDlg = null;
	public MyDialog languageDlg = null;
	public MyInputDialog redeemCodeDlg = null;
	public Button btnPlay = null;
	public Button btnSetting = null;
	public Button btnCredit = null;
	public Button btnReset = null;
	public Button btnBackup = null;
	public Button btnLanguage = null;
	public Button btnContact = null;
	public Button btnSwitchTip = null;
	public Button btnNextTip = null;
	public Button btnDisableTip = null;
	public GameObject lblSfx = null;
	public GameObject lblBgm = null;
	public GameObject tmpDirtArea = null;
	public GameObject hammer = null;
	public GameObject spark = null;
	public GameObject[] buttons = null;
	public Slider sfxSlider = null;
	public Slider bgmSlider = null;
	public MyAlertDialog tipDlg = null;
	public MyDialog creditDlg = null;
	public GameObject lblVersion = null;

	/// <summary>
	/// Accumulates frame time so that Update runs its encounter logic in one-second ticks.
	/// </summary>
	protected float elapsedTime = 0f;
	public GameObject parallaxLayer = null;
	public GameObject paraCloud = null;
	/// <summary>
	/// Shared by pause and resume so that each acts only on a real state change, unless forced.
	/// </summary>
	protected bool bParallaxPaused = false;
	
	protected List<GameObject> dirtList = new List<GameObject>();
	protected List<MonsterSprite> monsters = new List<MonsterSprite>();
	protected List<MonsterSprite> humans = new List<MonsterSprite>();

	public static MainScene instance = null;
	private Vector2 orgHammerPos = Vector2.zero;
	
	/// <summary>
	/// bMenuPresented is the logical state, and bMenuAnimating locks out new show or hide requests
	/// while the staggered button animations run.
	/// </summary>
	private bool bMenuPresented = false;
	private bool bMenuAnimating = false;
	private bool bCreditPresented = false;
	
	protected override void Awake() 
	{
		base.Awake();
		
		// The first scene to wake becomes the instance, and any later copy destroys its own
		// GameObject.
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			Destroy(this.gameObject);
		}
		
		if (tmpDirtArea != null) {
			tmpDirtArea.SetActive(false);
		}
		if (hammer != null) {
			orgHammerPos = hammer.transform.position;
		}
		Utils.changeText(lblVersion, "v"+Application.version);
		if (spark != null) {
			spark.SetActive(false);
		}
		if (menuPanel != null) {
			menuPanel.transform.localScale = new Vector2(1f, 1f);
			// Buttons start hidden so that showMenu can reveal them one by one.
			Utils.hideAllChildren(menuPanel.gameObject);
		}
		if (creditDlg != null) {
			creditDlg.hide(MyDialog.AnimationMode.Immediately, true);
		}
		
		if (GameData.instance != null) {
			if (sfxSlider != null) {
				sfxSlider.value = GameData.instance.sfxVolume;
			}
			if (bgmSlider != null) {
				bgmSlider.value = GameData.instance.bgmVolume;
			}
		}
		
		// paraCloud is only a template, kept inactive; createCloud clones it and activates each
		// clone.
		if (paraCloud != null) {
			paraCloud.SetActive(false);
		}
		
		if (languageDlg != null) {
			setupDialog(languageDlg);
		}
		if (settingDlg != null) {
			setupDialog(settingDlg);
		}
		if (redeemCodeDlg != null) {
			setupDialog(redeemCodeDlg);
			// The redeem dialog reports its confirmed input back through didInputRedeemCode.
			redeemCodeDlg.didOkayCB = didInputRedeemCode;
		}
		// In uGUI, sibling order sets draw order, so the tip dialog is moved to the alert mask's
		// index to be drawn in the mask's layer.
		if (tipDlg != null && alertMask != null) {
			int newOrder = alertMask.transform.GetSiblingIndex();
			tipDlg.transform.SetSiblingIndex(newOrder);
		}
	}
	
	protected override void Start()
	{
		base.Start();
		SoundManager.playBGM("BGM_game");
		
		// Lays out a 9 by 4 grid of dirt tiles at integer positions, x 0 to 8 and y 0 to 3, giving
		// 36 tiles.
		for (int i = 0; i < 9; i++) {
			for (int j = 0; j < 4; j++) {
				Vector2 pos = new Vector2(i, j);
				createDirt(pos);
			}
		}
		
		for (int k = 0; k < 10; k++) {
			createCloud();
		}
		
		// Each tree and rock is created off to the right, then moved to an even x so the scene
		// starts already populated.
		for (int l = 0; l < 2; l++) {
			GameObject tree = createTree();
			Vector3 newPos = tree.transform.position;
			newPos.x = Utils.randomInt(4) * 2;
			tree.transform.position = newPos;
			GameObject rock = createRock();
			newPos = rock.transform.position;
			newPos.x = Utils.randomInt(4) * 2;
			rock.transform.position = newPos;
		}
		
		createPlayer();
		updateTipButton();
		
		// A random start index is used because showNextTip increments before reading; an index of
		// 11 becomes 12 and wraps to 1.
		if (GameData.instance.bShowTip) {
			TempData.instance.tipIndex = Utils.randomInt(MAX_TIPS);
			showNextTip();
		}
		
		// The menu appears half a second after the scene starts.
		Utils.delayProcess(0.5f, delegate {
			showMenu();
		});
		
		Singleton<ADManager>.Instance.cacheStaticAD();
		Singleton<ADManager>.Instance.cacheVideoAD();
	}
	
	/// <summary>
	/// Debug keys F6 to F12 each reinitialise the game manager with init(true); most then run one
	/// consistency check. F11 and F12 only reinitialise.
	/// </summary>
	protected override void detectKeyCode()
	{
		base.detectKeyCode();
		
		if (Input.GetKeyUp(KeyCode.F6)) {
			Singleton<GameManager>.Instance.init(true);
			GameManager.checkWeaponScore();
		} else if (Input.GetKeyUp(KeyCode.F7)) {
			Singleton<GameManager>.Instance.init(true);
			GameManager.checkAllMonsters();
		} else if (Input.GetKeyUp(KeyCode.F8)) {
			Singleton<GameManager>.Instance.init(true);
			GameManager.checkMonsterReqExp();
		} else if (Input.GetKeyUp(KeyCode.F9)) {
			Singleton<GameManager>.Instance.init(true);
			// Passes levelID+1, so the logged costs cover levels 1 to 99 while the printed index
			// runs from 0 to 98.
			for (int levelID = 0; levelID < 99; levelID++) {
				int cost = Monster.getAdventureCost(levelID+1);
				log("########## ["+levelID+"] cost = "+cost);
			}
		} else if (Input.GetKeyUp(KeyCode.F10)) {
			Singleton<GameManager>.Instance.init(true);
			GameManager.checkAllLands();
		} else if (Input.GetKeyUp(KeyCode.F11)) {
			Singleton<GameManager>.Instance.init(true);
		} else if (Input.GetKeyUp(KeyCode.F12)) {
			Singleton<GameManager>.Instance.init(true);
		}
	}
	
	/// <summary>
	/// Public entry point to the protected initText, used to reapply labels after the language or
	/// game data changes.
	/// </summary>
	public void resetText()
	{
		initText();
	}
	
	/// <summary>
	/// Each button used here must have a child named Text; Transform.Find returns null otherwise,
	/// and the .gameObject access would throw.
	/// </summary>
	protected override void initText()
	{
		base.initText();
		
		string text = string.Empty;
		GameObject obj = null;
		
		text = Utils.getString("S_MAIN_MENU_SETTING");
		obj = btnSetting.transform.Find("Text").gameObject;
		Utils.changeText(obj, text);
		
		text = Utils.getString("S_MAIN_MENU_CONTACT");
		obj = btnContact.transform.Find("Text").gameObject;
		Utils.changeText(obj, text);
		
		text = Utils.getString("S_MAIN_MENU_CREDIT");
		obj = btnCredit.transform.Find("Text").gameObject;
		Utils.changeText(obj, text);
		
		text = Utils.getString("S_MAIN_MENU_RESET");
		obj = btnReset.transform.Find("Text").gameObject;
		Utils.changeText(obj, text);
		
		text = Utils.getString("S_MAIN_MENU_BACKUP");
		obj = btnBackup.transform.Find("Text").gameObject;
		Utils.changeText(obj, text);
		
		text = Utils.getString("S_MAIN_MENU_SETTING");
		Utils.changeText(settingDlg.lblTitle, text);
		
		text = Utils.getString("S_MAIN_MENU_SET_LANGUAGE");
		obj = btnLanguage.transform.Find("Text").gameObject;
		Utils.changeText(obj, text);
		
		text = Utils.getString("S_MAIN_MENU_SFX");
		Utils.changeText(lblSfx, text);
		
		text = Utils.getString("S_MAIN_MENU_BGM");
		Utils.changeText(lblBgm, text);
		
		text = Utils.getString("S_NEXT_TIP");
		obj = btnNextTip.transform.Find("Text").gameObject;
		Utils.changeText(obj, text);
		
		text = Utils.getString("S_DISABLE_TIP");
		obj = btnDisableTip.transform.Find("Text").gameObject;
		Utils.changeText(obj, text);
		
		// The play button label depends on save state, not only on the language, so it is
		// refreshed on every text reset.
		updatePlayButton();
	}
	
	protected override void Update()
	{
		base.Update();

		float dt = Time.deltaTime;
		elapsedTime += dt;
		
		// Subtracting 1 instead of zeroing keeps the remainder, so ticks stay about one second
		// apart on average.
		if (elapsedTime > 1f) {
			elapsedTime -= 1f;
			
			if (!bParallaxPaused) {
				for (int i = 0; i < humans.Count; i++) {
					MonsterSprite human = humans[i];
					Vector2 playerPos = player.getFootPos();
					Vector2 humanPos = human.getFootPos();
					Vector2 size = Utils.getWorldSize();
					MyParallax para = human.GetComponent<MyParallax>();
					
					// A human that has moved past the right edge of the world by 2 units, with
					// negative parallax speed, is removed; i-- keeps the loop from skipping the
					// next element after RemoveAt.
					if (humanPos.x > size.x + 2 && para.speed < 0) {
						Destroy(human.gameObject);
						humans.RemoveAt(i);
						i--;
					} else if (monsters.Count == 0) {
						float dx = humanPos.x - playerPos.x;
						
						// Once a human comes within 2 units ahead of the player, scrolling stops
						// and the player is surprised, then after 0.4 s runs left to x = -1.5.
						// That arrival is handled by OnPlayerArrived's x < 0 branch.
						if (dx < 2f) {
							pauseParallaxObjects();
							player.idle();
							player.showEmotion(MonsterSprite.Emotion.Surprise);
							Utils.delayProcess(0.4f, delegate {
								player.setWalkSpeed(3);
								playerPos.x = -1.5f;
								player.moveTo(playerPos);
							});
						}
					}
				}
			
				for (int i = 0; i < monsters.Count; i++) {
					MonsterSprite monster = monsters[i];
					Vector2 pos = monster.getFootPos();
					
					// Monsters drifting past x = -1.2 on the left are removed, again with i--
					// after RemoveAt.
					if (pos.x < -1.2f) {
						Destroy(monster.gameObject);
						monsters.RemoveAt(i);
						i--;
					}
				}
			}
			
			// When both lists are empty the encounter starts again with two new humans.
			if (humans.Count == 0 && monsters.Count == 0) {
				for (int i = 0; i < 2; i++) {
					createHuman();
				}
			}
		}
		
		// In developer mode, Backspace resets the game data and reapplies the localized texts.
		if (Input.GetKeyUp(KeyCode.Backspace) && GameData.instance != null && GameData.instance.bDeveloperMode) {
			GameData.reset(true);
			resetText();
		}
	}
	
	/// <summary>
	/// Freezes every parallax child of the layer and every human; humans are parented to
	/// monsterLayer, not parallaxLayer, so they need their own loop. bForce reapplies the pause
	/// even when the flag is already set.
	/// </summary>
	protected void pauseParallaxObjects(bool bForce = false)
	{
		if (!bParallaxPaused || bForce) {
			foreach (Transform child in parallaxLayer.transform) {
				MyParallax para = child.GetComponent<MyParallax>();
				if (para != null) {
					para.bPaused = true;
				}
			}
			foreach (MonsterSprite human in humans) {
				MyParallax para = human.GetComponent<MyParallax>();
				if (para != null) {
					para.bPaused = true;
				}
			}
			bParallaxPaused = true;
		}
	}
	
	/// <summary>
	/// Mirror of pauseParallaxObjects, and it also puts the player back into the walk animation so
	/// the player seems to move with the scrolling ground.
	/// </summary>
	protected void resumeParallaxObjects(bool bForce = false)
	{
		if (bParallaxPaused || bForce) {
			foreach (Transform child in parallaxLayer.transform) {
				MyParallax para = child.GetComponent<MyParallax>();
				if (para != null) {
					para.bPaused = false;
				}
			}
			foreach (MonsterSprite human in humans) {
				MyParallax para = human.GetComponent<MyParallax>();
				if (para != null) {
					para.bPaused = false;
				}
			}
			player.walk();
			bParallaxPaused = false;
		}
	}
	
	protected void createCloud(float offsetX = 0)
	{
		GameObject newCloud = (GameObject)GameObject.Instantiate(paraCloud);
		newCloud.transform.SetParent(parallaxLayer.transform);
		newCloud.SetActive(true);
		
		MyParallax para = newCloud.GetComponent<MyParallax>();
		// The callback runs now and again each time the parallax resets this cloud, so a reused
		// cloud gets a new height and sprite.
		para.onResetPositionCB = OnResetCloudPosition;
		OnResetCloudPosition(para);
		
		Vector3 newPos = newCloud.transform.position;
		// Spreads the initial clouds over even x positions; offsetX shifts the whole spread.
		newPos.x = Utils.randomInt(4) * 2 + offsetX;
		newCloud.transform.position = newPos;
	}
	
	void OnResetCloudPosition(MyParallax para)
	{
		Vector3 pos = para.transform.position;
		// Clouds sit high in the sky, at 8 plus Utils.random(2f).
		pos.y = Utils.random(2f) + 8f;
		para.transform.position = pos;
		
		int i = Utils.randomInt(CLOUD_TYPES) + 1;
		string imageName = "cloud_"+i;
		Sprite img = Utils.getSpriteFromSheet(imageName, "parallax_atlas");
		Utils.changeSprite(para, img);
	}

	/// <summary>
	/// Picks tree_1 or tree_2 and starts it beyond the right edge of the world, 3 to 5 units out,
	/// with sorting order -10 so it draws behind the characters.
	/// </summary>
	protected GameObject createTree()
	{
		int i = Utils.randomInt(2) + 1;
		string imageName = "tree_"+i;
		ResourceObject obj = ResourceObject.getInstance(imageName);
		
		if (obj != null) {
			obj.transform.SetParent(parallaxLayer.transform);
			MyParallax para = obj.gameObject.AddComponent<MyParallax>();
			para.onResetPositionCB = onResetPositionTree;
			
			Vector3 newPos = obj.transform.position;
			newPos.x = Utils.getWorldSize().x + Utils.randomWithin(3f, 5f);
			newPos.y = Utils.random(2.5f) + 2f;
			obj.transform.position = newPos;
			
			obj.initSortingOrder(-10);
		}
		// Callers use the returned object to override its x position.
		return obj.gameObject;
	}
	
	/// <summary>
	/// Same scheme as createTree, but rocks start closer, 1 to 3 units beyond the edge, and lower
	/// on screen.
	/// </summary>
	protected GameObject createRock()
	{
		int i = Utils.randomInt(2) + 1;
		string imageName = "rock_"+i;
		ResourceObject obj = ResourceObject.getInstance(imageName);
		
		if (obj != null) {
			obj.transform.SetParent(parallaxLayer.transform);
			MyParallax para = obj.gameObject.AddComponent<MyParallax>();
			para.onResetPositionCB = onResetPositionRock;
			
			Vector3 newPos = obj.transform.position;
			newPos.x = Utils.getWorldSize().x + Utils.randomWithin(1f, 3f);
			newPos.y = Utils.random(2.8f) + 0.7f;
			obj.transform.position = newPos;
			
			obj.initSortingOrder(-10);
		}
		return obj.gameObject;
	}
	
	/// <summary>
	/// Instead of moving the same object, a reset destroys the tree and creates a new one, so its
	/// sprite and height are rolled again.
	/// </summary>
	void onResetPositionTree(MyParallax para)
	{
		Destroy(para.gameObject);
		createTree();
	}
	
	void onResetPositionRock(MyParallax para)
	{
		Destroy(para.gameObject);
		createRock();
	}
	
	protected GameObject createDirt(Vector2 pos)
	{
		GameObject prefab = Utils.getPrefab("Dirt");
		
		if (prefab != null) {
			GameObject instance = (GameObject)GameObject.Instantiate(prefab);
			instance.transform.SetParent(parallaxLayer.transform);
			instance.transform.localScale = new Vector2(1.05f, 1.05f);
			instance.transform.position = pos;
			// -32767 is the lowest 16-bit sorting order, so dirt always draws beneath everything
			// else.
			Utils.setSortingOrder(instance, -32767);
			
			MyParallax para = instance.AddComponent<MyParallax>();
			// Dirt scrolls at speed 1; the 1.05 scale overlaps neighbouring tiles slightly.
			para.speed = 1f;
			para.offsetX = 0.95f;
			
			dirtList.Add(instance);
			
			return instance;
		}
		
		Utils.logWarning("cannot find the prefab!");
		
		return null;
	}
	
	protected void createPlayer()
	{
		// The player starts at x = 3, and OnPlayerArrived treats x > 2 as having returned to this
		// home position.
		Vector2 pos = new Vector2(3f, 0.8f);
		base.createPlayer(pos);
		
		player.disableClickMoving();
		player.changeDirection(true);
		player.walk();
		player.initSortingOrder(0);
		// Every stage of the encounter after a moveTo continues in OnPlayerArrived.
		player.onArriveCB = OnPlayerArrived;
		player.activate();
	}
	
	protected virtual void OnPlayerArrived(MonsterSprite ms)
	{
		Utils.log("player arrived...");
		Vector2 playerPos = player.getFootPos();
		
		// Arrival left of x = 0 ends the escape: the player walks back to x = 3 at speed 1, and
		// four monsters appear behind it.
		if (playerPos.x < 0f) {
			player.setWalkSpeed(1);
			playerPos.x = 3f;
			player.moveTo(playerPos);
			for (int i = 0; i < 4; i++) {
				MonsterSprite monster = createMonster();
				monster.walk();
				monster.changeDirection(true);
			}
		} else if (playerPos.x > 2f) {
			resumeParallaxObjects();
			foreach (MonsterSprite human in humans) {
				MyParallax para = human.GetComponent<MyParallax>();
				if (para != null) {
					Destroy(para);
					human.activate();
					Vector2 humanPos = human.getFootPos();
					humanPos.x = Utils.getWorldSize().x + 2;
					human.moveTo(humanPos);
				}
			}
			foreach (MonsterSprite monster in monsters) {
				MyParallax para = monster.GetComponent<MyParallax>();
				if (para != null) {
					para.bPaused = true;
				}
			}
			// After 3 s the monsters drift left slowly at speed 0.2 until Update culls them past x
			// = -1.2.
			Utils.delayProcess(3f, delegate {
				foreach (MonsterSprite monster in monsters) {
					MyParallax para = monster.GetComponent<MyParallax>();
					if (para != null) {
						para.speed = 0.2f;
						para.bPaused = false;
					}
				}
				foreach (MonsterSprite human in humans) {
					MyParallax para = human.GetComponent<MyParallax>();
					if (para != null) {
						para.speed = 1f;
						human.idle();
						human.changeDirection(false);
					}
				}
			});
		}
	}
	
	protected MonsterSprite createMonster()
	{
		GameObject prefab = Resources.Load("Prefabs/monster", typeof(GameObject)) as GameObject;
		if (prefab != null) {
			GameObject instance = (GameObject)GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
			// Monsters go under monsterLayer, not parallaxLayer, so they are only moved by the
			// MyParallax added here.
			instance.transform.SetParent(this.monsterLayer);
			
			MonsterSprite ms = instance.GetComponent<MonsterSprite>();
			ms.initWithType(Monster.Type.Unknown, 1);
			instance.name = ms.dataobj.type.ToString();
			monsters.Add(ms);
			
			MyParallax para = ms.gameObject.AddComponent<MyParallax>();
			para.speed = -1;
			para.offsetX = 3;
			
			Vector2 playerPos = player.getFootPos();
			
			// Places the monster 0.3 to 2 units behind the player's current x, at a random height
			// from 0.2 to 2.5.
			float offsetX = Utils.randomWithin(-2f, -0.3f) + playerPos.x;
			float offsetY = Utils.randomWithin(0.2f, 2.5f);
			
			Vector2 pos = new Vector2(offsetX, offsetY);
			ms.setFootPos(pos);
			ms.initSortingOrder(0);
			
			return ms;
		}
		
		return null;
	}
	
	protected MonsterSprite createHuman()
	{
		GameObject prefab = Resources.Load("Prefabs/Monster", typeof(GameObject)) as GameObject;
		if (prefab != null) {
			GameObject instance = (GameObject)GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
			instance.transform.SetParent(this.monsterLayer);
			
			MonsterSprite ms = instance.GetComponent<MonsterSprite>();
			// Humans are always level-1 Swordman sprites, flagged bHuman.
			Monster.Type t = Monster.Type.Swordman;
			ms.initWithType(t, 1);
			ms.bHuman = true;
			ms.onArriveCB = OnHumanArrived;
			instance.name = ms.dataobj.type.ToString();
			ms.idle();
			humans.Add(ms);
			
			MyParallax para = ms.gameObject.AddComponent<MyParallax>();
			para.onResetPositionCB = onResetHumanPosition;
			// Applying the reset callback at once gives the new human a random height before it is
			// placed 10 to 12 units to the right.
			onResetHumanPosition(para);
			
			Vector2 pos = ms.getFootPos();
			pos.x = Utils.randomWithin(10f, 12f);
			ms.setFootPos(pos);
			ms.initSortingOrder(0);

			return ms;
		}
		
		return null;
	}
	
	/// <summary>
	/// Called when a human finishes the walk-off started in OnPlayerArrived.
	/// </summary>
	protected virtual void OnHumanArrived(MonsterSprite ms) 
	{
		humans.Remove(ms);
		Destroy(ms.gameObject);
	}
	
	void onResetHumanPosition(MyParallax para)
	{
		MonsterSprite ms = para.GetComponent<MonsterSprite>();
		Vector2 pos = ms.getFootPos();
		pos.y = Utils.random(2.5f);
		ms.setFootPos(pos);
		ms.initSortingOrder(0);
	}
	
	/// <summary>
	/// With no GameData the new-game label is used.
	/// </summary>
	void updatePlayButton()
	{
		string text = "New Game";
		if (GameData.instance != null && !GameData.instance.bNewGame) {
			text = Utils.getString("S_MAIN_MENU_CONTINUE");
		} else {
			text = Utils.getString("S_MAIN_MENU_NEW_GAME");
		}
		Transform obj = btnPlay.transform.Find("Text");
		Utils.changeText(obj, text);
	}
	
	/// <summary>
	/// Coroutine that reveals one button after its delay and strikes it with the hammer at the
	/// button's upper right: x plus width - 100, y plus height.
	/// </summary>
	IEnumerator showButton(GameObject btn, float delay)
	{
		yield return new WaitForSeconds(delay);
		btn.SetActive(true);
		Vector3 pos = btn.transform.position;
		Vector2 size = Utils.getBoundarySize(btn);
		pos.x += size.x - 100;
		pos.y += size.y;
		
		animateHammer(pos);
	}
	
	IEnumerator hideButton(GameObject btn, float delay, float duration)
	{
		yield return new WaitForSeconds(delay);
		int index = btn.transform.GetSiblingIndex();
		Vector3 orgPos = btn.transform.position;
		
		// Buttons at even sibling indices slide out left to x = -1000 and odd ones right to x =
		// 1000.
		float posX = (index % 2 == 0) ? -1000f : 1000f;
		btn.transform.DOMoveX(posX, duration).SetEase(Ease.Linear).OnComplete(delegate {
			btn.SetActive(false);
			// Restoring the original position after hiding lets showButton reveal the button in
			// place next time.
			btn.transform.position = orgPos;
		});
	}
	
	void animateHammer(Vector2 pos)
	{
		// The hammer swings 60 degrees about a point (60, -60) from the strike spot, a spark
		// flashes, and after 0.1 s both reset.
		hammer.transform.position = pos;
		Vector2 rotatePos = pos + new Vector2(60, -60);
		hammer.transform.RotateAround(rotatePos, Vector3.forward, 60);
	
		Vector2 sparkPos = pos + new Vector2(-50, -150);
		spark.transform.position = sparkPos;
		spark.SetActive(true);
		SoundManager.play("metal_hit");
		
		Utils.delayProcess(0.1f, delegate {
			hammer.transform.rotation = Quaternion.Euler(0, 0, 0);
			hammer.transform.position = pos;
			spark.SetActive(false);
		});
	}
	
	public void showMenu()
	{
		if (!bMenuPresented && !bMenuAnimating) {
			bMenuPresented = true;
			bMenuAnimating = true;
			
			float delay = 0;
			// Buttons appear 0.2 s apart; with five buttons the last starts at 0.8 s and the lock
			// clears at 1.0 s, when the hammer returns to its resting spot.
			foreach (GameObject btn in buttons) {
				StartCoroutine(showButton(btn, delay));
				delay += 0.2f;
			}
			
			Utils.delayProcess(delay, delegate {
				hammer.transform.position = orgHammerPos;
				bMenuAnimating = false;
			});
		}
	}
	
	public void hideMenu(bool bAnimate = true)
	{
		if (bMenuPresented) {
			if (bAnimate) {
				if (!bMenuAnimating) {
					bMenuPresented = false;
					bMenuAnimating = true;
					
					SoundManager.play("dialog_hide");
					float delay = 0f;
					float duration = 0.4f;
					// Buttons leave 0.03 s apart over 0.4 s each; with five buttons the loop ends
					// at a delay of 0.15 s and the lock clears at 0.55 s.
					foreach (GameObject btn in buttons) {
						StartCoroutine(hideButton(btn, delay, duration));
						delay += 0.03f;
					}
					
					Utils.delayProcess(delay + duration, delegate {
						bMenuAnimating = false;
					});
				}
			} else {
				// The instant path ignores bMenuAnimating and hides all children at once.
				bMenuPresented = false;
				Utils.hideAllChildren(menuPanel.gameObject);
			}
		}
	}
	
	#region event handlers
	public void doPlay()
	{
		SoundManager.play("beep");
		if (GameData.instance != null) {
			GameData.instance.bNewGame = false;
		}
		// bLeaving blocks a second scene change from repeated clicks.
		if (!bLeaving) {
			bLeaving = true;
			
			// The first play goes through the opening story, which is marked as triggered before
			// the switch so it runs only once.
			if (!GameData.instance.isStoryTriggered(StoryView.Index.Begin)) {
				GameData.instance.setStoryTriggered(StoryView.Index.Begin);
				Singleton<GameManager>.Instance.changeScene("StoryScene");
			} else {
				Singleton<GameManager>.Instance.changeScene("GameScene");
			}
		}
	}
	
	public void doReset()
	{
		confirm("S_CONFIRM_RESET_GAME", confirmedReset);
	}
	
	/// <summary>
	/// Runs only after the confirm dialog is accepted. It clears saved and temporary data, then
	/// relabels the play button.
	/// </summary>
	void confirmedReset()
	{
		GameData.reset();
		TempData.reset();
		settingDlg.hide(MyDialog.AnimationMode.Unknow, true);
		SoundManager.play("reset");
		updatePlayButton();
	}
	
	public void doLanguage()
	{
		languageDlg.show(MyDialog.AnimationMode.Slide, true);
	}
	
	public override bool isShowingPopupDlg()
	{
		// Besides the base popups, the language and setting dialogs also count as open popups.
		bool result = base.isShowingPopupDlg();
		if (!result) {
			result = (languageDlg.isVisible() || settingDlg.isVisible());
		}
		return result;
	}
	
	public void doSwitchMenu()
	{
		if (bMenuPresented) {
			hideMenu();
		} else {
			showMenu();
		}
	}
	
	public void doFacebook()
	{
		log ("facebook");
		SoundManager.play("beep");
		Application.OpenURL("http://www.facebook.com/examplegamepage");
	}
	
	public void doShowRedeemCodeDlg()
	{
		Utils.changeText(redeemCodeDlg.lblTitle, Utils.getString("S_REDEEM_CODE_DLG_TITLE"));
		redeemCodeDlg.setPlaceholderText(Utils.getString("S_CODE"));
		redeemCodeDlg.clearInputtedText();
		redeemCodeDlg.show(MyDialog.AnimationMode.Slide, true);
	}
	
	public void doSetting()
	{
		settingDlg.show(MyDialog.AnimationMode.Slide, true);
	}
	
	public void doContact()
	{
		Utils.log("do contact...");
		SoundManager.play("beep");
		Application.OpenURL("http://studio.example/game/contact");
	}

	public void doCredit()
	{
		// Once the final boss is dead, credits play as the full end scene, which may be skipped;
		// before that a static credit dialog is shown.
		if (GameData.instance.isFinalBossKilled()) {
			TempData.instance.bCreditSkippable = true;
			Singleton<GameManager>.Instance.changeScene("TheEndScene");
		} else {
			SoundManager.play("beep");
			bCreditPresented = !bCreditPresented;
			creditDlg.show(MyDialog.AnimationMode.Immediately, true);
		}
	}

	public void doLoad()
	{
		confirm("S_CONFIRM_LOAD_GAME", confirmedLoad);
	}
	
	void confirmedLoad()
	{
		// Loads the manual save, then continues through the same path as the play button.
		GameData.loadManualSavedData();
		doPlay();
	}
	
	public void doSave()
	{
		// Writes to the manual save file read by confirmedLoad, not to the default save.
		string path = GameData.getManualSaveFilePath();
		GameData.save(path);
		Singleton<GameManager>.Instance.getCurrScene().showSavingMask(true);
		growl("S_GROWL_GMAE_DATA_SAVED");
	}
	
	public void onChangeSFXVolume()
	{
		// SFX volume is only stored; BGM volume is also applied immediately to the playing music.
		float value = sfxSlider.value;
		if (GameData.instance != null) {
			GameData.instance.sfxVolume = value;
		}
	}
	
	public void onChangeBGMVolume()
	{
		float value = bgmSlider.value;
		SoundManager.setBGMVolume(value);
		if (GameData.instance != null) {
			GameData.instance.bgmVolume = value;
		}
	}
	
	#endregion
	
	public void didInputRedeemCode(MyInputDialog dlg)
	{
		// The dialog is hidden before the input is handled.
		redeemCodeDlg.hide(MyDialog.AnimationMode.Unknow, true);
		string text = dlg.getInputtedText();
		// An exact match with the literal "downgrade" clears bFullVersion locally with no server
		// call.
		if (text.CompareTo("downgrade") == 0) {
			GameData.instance.bFullVersion = false;
			SoundManager.play("level_up");
		} else {
			alertMask.SetActive(true);
			showLoadingAnim(1f);
			// The callback hides the loading animation whatever the result.
			Singleton<ConnManager>.Instance.sendRedeemCode(text, delegate(bool result) {
				hideLoadingAnim();
			});
		}
	}
	
	void updateTipButton()
	{
		// The tip icon is shown in colour when tips are on and in grayscale when off.
		GameObject iconObj = btnSwitchTip.transform.Find("Image").gameObject;
		if (GameData.instance.bShowTip) {
			Utils.changeMaterial(iconObj);
		} else {
			Utils.grayscale(iconObj);
		}
	}
	
	public void doSwitchTip()
	{
		SoundManager.play("beep");
		GameData.instance.bShowTip = !GameData.instance.bShowTip;
		
		updateTipButton();
		
		if (GameData.instance.bShowTip) {
			showNextTip();
		}
	}
	
	public void doDisableTip()
	{
		GameData.instance.bShowTip = false;
		tipDlg.hide();
		updateTipButton();
	}
	
	public void showNextTip()
	{
		// Tips are not shown for a new game.
		if (tipDlg != null && !GameData.instance.bNewGame) {
			TempData.instance.tipIndex++;
			// Tip indices cycle from 1 to MAX_TIPS.
			if (TempData.instance.tipIndex > MAX_TIPS) {
				TempData.instance.tipIndex = 1;
			}
			string tipKey = "S_TIP_" + TempData.instance.tipIndex;
			string text = Utils.getString(tipKey);
			tipDlg.show(text);
		} else {
			Utils.logWarning("cannot find tip dialog object!");
		}
	}
	
	public override void onClickAlertMask()
	{
		base.onClickAlertMask();
		
		// A click on the alert mask also closes the tip dialog.
		if (tipDlg.isVisible()) {
			tipDlg.hide();
		}
	}

	#region testing
	public void testing_doDisableDeveloperMode()
	{
		GameData.instance.bDeveloperMode = false;
		testingPanel.hide(MyDialog.AnimationMode.Immediately, false);
	}
	
	public void testing_doSkipTutorial()
	{
		// 999 is written as the tutorial state, and the data is saved at once.
		GameData.instance.tutorialState = 999;
		GameData.save();
		Singleton<GameManager>.Instance.getCurrScene().showSavingMask(true);
	}
	
	public void testing_doBattle()
	{
		if (!bLeaving) {
			bLeaving = true;
			// Clearing currLand before entering AdventureScene lets the battle start with no land
			// selected.
			TempData.instance.currLand = null;
			Singleton<GameManager>.Instance.changeScene("AdventureScene", true);
		}
	}
	
	public void testing_goLoadingScene()
	{
		Singleton<GameManager>.Instance.changeScene("LoadingScene");
	}
	
	public void testing_clearSavedData()
	{
		GameData.clearSavedData();
	}
	
	public virtual void doTest()
	{
		Utils.log("test...");
		// Shows the cached static ad after a delay of 1 second.
		Singleton<ADManager>.Instance.showStaticAD(1f);
	}
	
	protected override void testing()
	{
		base.testing();
	}
	#endregion
}
