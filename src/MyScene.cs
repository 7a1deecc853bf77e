using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Base of every scene controller. It registers itself as the current scene, owns the shared
/// dialogs (alert, confirm, item info, monster info and equipment), the masks, the tutorial
/// indicators and the flying feedback, and keeps the paused state that the scenes extend.
/// </summary>
public class MyScene : MonoBehaviour {
	private const float GROWL_DURATION = 2.0f;
	private const float FLYING_TEXT_DURATION = 1.0f;
	private const float FLYING_ICON_DURATION = 1.0f;
	private const float SAVING_MASK_DURATION = 1.0f;
	private const int MAX_FLYING_ICONS = 10;

	public MyDialog testingPanel;
	public Tutorial tutorial;
	public Transform objectLayer;
	public Transform monsterLayer;
	public Transform effectLayer;
	public PlayerInfoPanel playerInfoPanel;
	public ItemInfoDialog itemInfoDlg;
	public MonsterInfoDialog monsterInfoDlg;
	public MonsterEquipmentDialog monsterEqDlg;
	public MyAlertDialog alertDlg;
	public MyConfirmDialog confirmDlg;
	public StoryView storyView;
	public MyLoadingAnimation loadingAnim;
	public GameObject alertMask;
	public GameObject bgMask;
	public GameObject mask;
	public GameObject savingMask;
	public GameObject targetedMask;
	public GameObject lblPaused;

	public bool bTutorialEnabled = false;

	protected Player player;
	protected bool bLeaving = false;
	protected bool bPaused = false;
	protected GameObject indicatedTarget;
	protected int testingIndex = 0;

	private List<GameObject> indicators = new List<GameObject>();

	protected virtual void Awake() {
		Singleton<GameManager>.Instance.setCurrentScene(this);
		// The session data lives from the first scene on.
		TempData.getInstance();
		initDialogs();
		// Masks and labels start hidden; each is shown only by its own call below.
		setActive(alertMask, false);
		setActive(bgMask, false);
		setActive(mask, false);
		setActive(savingMask, false);
		setActive(targetedMask, false);
		setActive(lblPaused, false);
		if(loadingAnim != null) {
			loadingAnim.hide();
		}
		if(storyView != null) {
			storyView.gameObject.SetActive(false);
		}
		if(tutorial != null) {
			// The tutorial resumes from the saved state; its steps show it when they speak.
			tutorial.scene = this;
			tutorial.init();
			tutorial.hide();
		}
	}

	protected virtual void Start() {
		initText();
		// The test panel is for developers only.
		if(testingPanel != null) {
			testingPanel.gameObject.SetActive(GameData.instance.bDeveloperMode);
		}
	}

	protected virtual void Update() {
		if(GameData.instance.bDeveloperMode) {
			detectKeyCode();
		}
	}

	protected virtual void initDialogs() {
		setupDialog(itemInfoDlg);
		setupDialog(monsterInfoDlg);
		setupDialog(monsterEqDlg);
		setupDialog(alertDlg);
		setupDialog(confirmDlg);
	}

	protected virtual void initText() {
	}

	protected virtual void detectKeyCode() {
		if(Input.GetKeyUp(KeyCode.T)) {
			testing();
		}
	}

	/// <summary>
	/// Wires the dialog to this scene: its hide callbacks come back to dialogWillHide and
	/// dialogDidHide, and it starts hidden until show is called.
	/// </summary>
	public void setupDialog(MyDialog dlg) {
		if(dlg != null) {
			dlg.scene = this;
			dlg.willHideCB = dialogWillHide;
			dlg.didHideCB = dialogDidHide;
			dlg.gameObject.SetActive(false);
		}
		else {
			logWarning("cannot setup a null dialog!");
		}
	}

	protected virtual void dialogWillHide(MyDialog dlg) {
		// The item info opened from the monster's equipment closes with it.
		if(dlg == monsterEqDlg && itemInfoDlg != null && itemInfoDlg.isVisible()) {
			itemInfoDlg.hide(MyDialog.AnimationMode.Slide, false);
		}
		if(dlg == monsterInfoDlg && monsterInfoDlg.extraInfoDlg != null && monsterInfoDlg.extraInfoDlg.isVisible()) {
			monsterInfoDlg.extraInfoDlg.hide(MyDialog.AnimationMode.Slide, false);
		}
	}

	protected virtual void dialogDidHide(MyDialog dlg) {
		// The background mask goes away with the last popup dialog.
		if(bgMask != null && bgMask.activeSelf && !isShowingPopupDlg()) {
			bgMask.SetActive(false);
		}
	}

	/// <summary>
	/// Returns true only when the state changed, so a second pause does nothing.
	/// </summary>
	public virtual bool pause() {
		if(!bPaused) {
			bPaused = true;
			setActive(lblPaused, true);
			updatePauseButton();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns true when the scene was paused and runs again. bForce reports a change even when the
	/// scene was not paused, so the subclasses reactivate everything.
	/// </summary>
	public virtual bool resume(bool bForce = false) {
		if(bPaused || bForce) {
			bPaused = false;
			setActive(lblPaused, false);
			updatePauseButton();
			return true;
		}
		return false;
	}

	public bool isPaused() {
		return bPaused;
	}

	public virtual bool isShowingPopupDlg() {
		return isDialogVisible(itemInfoDlg) ||
			isDialogVisible(monsterInfoDlg) ||
			isDialogVisible(monsterEqDlg) ||
			isDialogVisible(alertDlg) ||
			isDialogVisible(confirmDlg) ||
			(storyView != null && storyView.gameObject.activeInHierarchy);
	}

	private bool isDialogVisible(MyDialog dlg) {
		return dlg != null && dlg.isVisible();
	}

	protected virtual void OnApplicationPause(bool paused) {
		if(paused) {
			GameData.save();
		}
	}

	public virtual void onExit() {
		GameData.save();
	}

	public virtual GameObject getPauseButton() {
		return null;
	}

	// Pause button clicked..
	public virtual void doSwitchPause() {
		SoundManager.play("beep");
		if(bPaused) {
			resume(true);
		}
		else {
			pause();
		}
		// The tutorial waits at step 32 for the pause button.
		if(bTutorialEnabled) {
			showTutorial(33);
		}
	}

	private void updatePauseButton() {
		GameObject btn = getPauseButton();
		if(btn != null) {
			Sprite sprite = Utils.getSpriteFromSheet(bPaused ? "btn_play" : "btn_pause");
			Utils.changeImage(btn.transform.Find("Image"), sprite);
		}
	}

	public virtual void onClickAlertMask() {
		if(alertDlg != null && alertDlg.isVisible()) {
			alertDlg.hide();
		}
		setActive(alertMask, false);
	}

	protected virtual void testing() {
		testingIndex++;
	}

	/// <summary>
	/// The player is made from "Prefabs/Player" with the saved player data, standing at pos.
	/// </summary>
	protected void createPlayer(Vector2 pos) {
		GameObject prefab = Resources.Load("Prefabs/Player", typeof(GameObject)) as GameObject;
		if(prefab != null) {
			GameObject gobj = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
			gobj.name = "Player";
			gobj.transform.SetParent(monsterLayer);
			player = gobj.GetComponent<Player>();
			player.initWithData(GameData.instance.playerData);
			player.setFootPos(pos);
		}
		else {
			logWarning("cannot get the player prefab!");
		}
	}

	public Player getPlayer() {
		return player;
	}

	public void log(string str) {
		Utils.log(str);
	}

	public void logWarning(string str) {
		Utils.logWarning(str);
	}

	// A key ("S_...") is localised; any other text is shown as it is.
	private string getText(string keyOrText) {
		if(keyOrText != null && keyOrText.StartsWith("S_")) {
			return Utils.getString(keyOrText);
		}
		return keyOrText;
	}

	private void setActive(GameObject obj, bool bActive) {
		if(obj != null) {
			obj.SetActive(bActive);
		}
	}

	#region messages
	public void alert(string msg) {
		if(alertDlg != null) {
			alertDlg.show(getText(msg));
		}
		else {
			logWarning("there is no alert dialog! " + msg);
		}
	}

	public void alertNoMoney() {
		alert("S_ALERT_MONEY_IS_NOT_ENOUGH");
	}

	/// <summary>
	/// A short message that floats up over the middle of the screen and goes away by itself.
	/// </summary>
	public void growl(string msg) {
		Vector2 pos = Camera.main.transform.position;
		GameObject obj = Utils.createTextMeshGameObject(getText(msg), pos, Color.white, 40);
		obj.name = "Growl";
		obj.transform.SetParent(transform);
		Utils.setSortingOrder(obj, 32000);
		obj.transform.DOMove(pos + new Vector2(0f, 0.5f), GROWL_DURATION).OnComplete(() => {
			Destroy(obj);
		});
	}

	public void showDisableUIMsg() {
		growl("S_GROWL_DISABLE_UI_TEMPORARILY");
		SoundManager.playError();
	}

	/// <summary>
	/// Asks a question. The extra panel (e.g. the materials an upgrade takes) is shown under it.
	/// </summary>
	public void confirm(string msg, MyConfirmDialog.OnOkayDelegate okayCB, MyConfirmDialog.OnCancelDelegate cancelCB = null,
	                    Sprite icon = null, string text = null, GameObject extraPanel = null) {
		confirmDlg.show(getText(msg), okayCB, cancelCB, icon, text, extraPanel);
	}

	/// <summary>
	/// Asks a question that shows a cost: an icon (gold, gem, material) and its number.
	/// </summary>
	public void confirmCust(string msg, MyConfirmDialog.OnOkayDelegate okayCB, MyConfirmDialog.OnCancelDelegate cancelCB,
	                        Sprite icon, string text = null, float iconSize = 40f) {
		confirmDlg.show(getText(msg), okayCB, cancelCB, icon, text, null, iconSize);
	}
	#endregion

	#region tutorial and masks
	public void showTutorial(int step) {
		if(tutorial != null) {
			tutorial.play(step);
		}
	}

	/// <summary>
	/// Points an arrow at the target, offset by screen pixels. While it is shown, the target is the
	/// only object the tutorial lets the player use.
	/// </summary>
	public GameObject showIndicatorAtTarget(GameObject target, Vector2 offset, float scale = 1f,
	                                        bool bFlipX = false, bool bFlipY = false, bool bAttachToTarget = false) {
		float ratio = Utils.getPixelRatio();
		Vector2 pos = (Vector2)target.transform.position + new Vector2(offset.x * ratio, offset.y * ratio);
		GameObject indicator = createIndicator(pos, scale, bFlipX, bFlipY);
		if(bAttachToTarget) {
			indicator.transform.SetParent(target.transform);
		}
		indicatedTarget = target;
		return indicator;
	}

	public GameObject showIndicator(Vector3 screenPos, float scale = 1f, bool bFlipY = false) {
		Vector2 pos = Camera.main.ScreenToWorldPoint(screenPos);
		return createIndicator(pos, scale, false, bFlipY);
	}

	private GameObject createIndicator(Vector2 pos, float scale, bool bFlipX, bool bFlipY) {
		GameObject indicator = Utils.createSpriteGameObject("indicator");
		indicator.name = "Indicator";
		indicator.transform.SetParent(effectLayer);
		indicator.transform.position = pos;
		indicator.transform.localScale = new Vector3(bFlipX ? -scale : scale, bFlipY ? -scale : scale, 1f);
		Utils.setSortingOrder(indicator, 32000);
		indicators.Add(indicator);
		return indicator;
	}

	public void clearIndicators() {
		foreach(GameObject indicator in indicators) {
			if(indicator != null) {
				Destroy(indicator);
			}
		}
		indicators.Clear();
		indicatedTarget = null;
	}

	/// <summary>
	/// Darkens everything but a circle of the given radius around pos.
	/// </summary>
	public void showTargetedMask(Vector3 pos, float radius) {
		if(targetedMask != null) {
			targetedMask.transform.position = pos;
			targetedMask.transform.localScale = new Vector3(radius, radius, 1f);
			targetedMask.SetActive(true);
		}
	}

	public void hideTargetedMask() {
		setActive(targetedMask, false);
	}

	public void showMask() {
		setActive(mask, true);
	}

	public void hideMask() {
		setActive(mask, false);
	}

	public void showSavingMask(bool bAutoHide = true) {
		setActive(savingMask, true);
		if(bAutoHide) {
			Utils.delayProcess(SAVING_MASK_DURATION, delegate() {
				setActive(savingMask, false);
			}, this);
		}
	}

	/// <summary>
	/// The loading animation fills once over duration seconds, or keeps going until
	/// hideLoadingAnim when bLoop is set.
	/// </summary>
	public void showLoadingAnim(float duration, bool bLoop = false) {
		if(loadingAnim != null) {
			loadingAnim.duration = duration;
			loadingAnim.bLoop = bLoop;
			loadingAnim.show();
		}
	}

	public void hideLoadingAnim() {
		if(loadingAnim != null) {
			loadingAnim.hide();
		}
	}
	#endregion

	#region animations
	public void playFlyingGemAnimation(int count) {
		GameObject target = (playerInfoPanel != null) ? playerInfoPanel.lblGem : null;
		playFlyingIcons(Utils.getSpriteFromSheet("icon_gem"), count, target);
	}

	public void playFlyingGoldAnimation(int count) {
		GameObject target = (playerInfoPanel != null) ? playerInfoPanel.lblMoney : null;
		playFlyingIcons(Utils.getSpriteFromSheet("icon_gold"), count, target);
	}

	public void playFlyingMaterialAnimation(ItemMaterial.Type type, int count) {
		playFlyingIcons(ItemMaterial.getSpriteByType(type), count, null);
	}

	/// <summary>
	/// Up to MAX_FLYING_ICONS icons fly from the middle of the screen to the target (or upwards),
	/// then the player info is refreshed.
	/// </summary>
	private void playFlyingIcons(Sprite sprite, int count, GameObject target) {
		Vector2 from = Camera.main.transform.position;
		Vector2 to = (target != null) ? (Vector2)target.transform.position : from + new Vector2(0f, 2f);
		int number = Mathf.Min(count, MAX_FLYING_ICONS);
		for(int i = 0; i < number; i++) {
			GameObject icon = Utils.createSpriteGameObject(sprite);
			icon.name = "Flying Icon";
			icon.transform.SetParent(effectLayer);
			icon.transform.position = from + new Vector2(Utils.randomWithin(-0.5f, 0.5f), Utils.randomWithin(-0.5f, 0.5f));
			Utils.setSortingOrder(icon, 32000);
			icon.transform.DOMove(to, FLYING_ICON_DURATION).OnComplete(() => {
				Destroy(icon);
			});
		}
		Utils.delayProcess(FLYING_ICON_DURATION, delegate() {
			showPlayerInfo(true);
		}, this);
	}

	public void playFireworks(int count) {
		Bounds bounds = Utils.getCameraBounds();
		for(int i = 0; i < count; i++) {
			// One firework every 0.3 s somewhere in the upper half of the view.
			Utils.delayProcess(i * 0.3f, delegate() {
				float x = Utils.randomWithin(bounds.center.x - bounds.extents.x, bounds.center.x + bounds.extents.x);
				float y = Utils.randomWithin(bounds.center.y, bounds.center.y + bounds.extents.y);
				GameObject firework = Utils.createSpriteGameObject("firework", "anim_atlas");
				firework.name = "Firework";
				firework.transform.SetParent(effectLayer);
				firework.transform.position = new Vector2(x, y);
				Utils.setSortingOrder(firework, 32000);
				firework.transform.DOScale(new Vector3(2f, 2f, 1f), 0.5f).OnComplete(() => {
					Destroy(firework);
				});
				SoundManager.play("firework");
			}, this);
		}
	}

	public void showFlyingText(string text, Vector2 pos, int fontSize, Color color) {
		GameObject obj = Utils.createTextMeshGameObject(text, pos, color, fontSize);
		obj.name = "Flying Text";
		obj.transform.SetParent(effectLayer);
		Utils.setSortingOrder(obj, 32000);
		obj.transform.DOMove(pos + new Vector2(0f, 1f), FLYING_TEXT_DURATION).OnComplete(() => {
			Destroy(obj);
		});
	}

	public void showFlyingGainedMoney(int money, Vector2 pos) {
		showFlyingText("+" + money, pos, 36, Color.yellow);
	}

	public void showFlyingGainedExp(int exp, Vector2 pos) {
		showFlyingText(Utils.getString("S_GAINED_EXP", exp), pos, 36, new Color(0.4f, 1f, 0.4f, 1f));
	}

	public void showFlyingLevelUp(Vector2 pos) {
		showFlyingText(Utils.getString("S_LEVEL_UP"), pos, 48, Color.yellow);
	}

	/// <summary>
	/// The sprite floats up (or stays, if bFlying is false), fades and destroys itself.
	/// </summary>
	public FlyingSprite showFlyingSprite(Sprite sprite, Vector2 pos, float scale, bool bFlying = true) {
		GameObject obj = Utils.createSpriteGameObject(sprite);
		obj.name = "Flying Sprite";
		obj.transform.SetParent(effectLayer);
		obj.transform.position = pos;
		obj.transform.localScale = new Vector3(scale, scale, 1f);
		Utils.setSortingOrder(obj, 32000);
		FlyingSprite fs = obj.AddComponent<FlyingSprite>();
		fs.bFlying = bFlying;
		return fs;
	}
	#endregion

	#region panels
	public void showPlayerInfo(bool bAnimate) {
		if(playerInfoPanel != null) {
			playerInfoPanel.show(bAnimate);
		}
	}

	public void showItemInfo(Item item, ItemInfoDialog.Mode mode) {
		itemInfoDlg.show(this, item, mode);
	}

	public void showMonsterInfo(Monster m) {
		monsterInfoDlg.show(m);
	}

	/// <summary>
	/// The customer's items, to enchant, repair or upgrade one of them. The game stays paused while
	/// the dialog is open for that.
	/// </summary>
	public void showMonsterEquipmentDlg(Monster m, ItemInfoDialog.Mode mode) {
		if(monsterEqDlg.show(m, mode) && monsterEqDlg.isForOperating()) {
			pause();
		}
	}

	public void hideMonsterEquipmentDlg() {
		monsterEqDlg.hide(MyDialog.AnimationMode.Unknow, true);
	}

	/// <summary>
	/// Plays the story once: it is marked as seen right away, and the scene pauses until it ends.
	/// </summary>
	public void showStory(StoryView.Index index, bool bSkippable) {
		if(storyView != null) {
			GameData.instance.setStoryTriggered(index);
			pause();
			storyView.show(this, index, bSkippable);
		}
	}
	#endregion
}
