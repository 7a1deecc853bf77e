/*
 * Shows a game event as a character who slides in, types out a message, and then offers an order,
 * a reward and an accept/deny choice. show() resets the panels and replaces the character image.
 * It then fills the order and reward texts and tweens the character to its original x, after which
 * speak() starts the TextTyper. didSpeak() reveals the order, reward and choice panels. doAccept()
 * and doDeny() both go through hide(), which finishes the message, slides the character out and
 * deactivates the view before resuming the GameScene; only doAccept() also stores the event in
 * GameData.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class EventView : MonoBehaviour {
	/// <summary>
	/// World x the character is placed at in show() and tweened back to in hide().
	/// </summary>
	private const float INIT_POS_X = -400f;
	public GameObject character;
	public GameObject speakDlg;
	public GameObject orderPanel;
	public GameObject orderField;
	public GameObject orderIcon;
	public GameObject qualityIcon;
	public GameObject orderNumber;
	public GameObject rewardPanel;
	public GameObject rewardField;
	public GameObject rewardGem;
	public GameObject rewardGold;
	public GameObject choicePanel;
	public GameObject lblChoiceTitle;
	public GameObject btnAccept;
	public GameObject btnDeny;
	/// <summary>
	/// Set while the typer runs, so a second speak() call cannot restart it; didSpeak() clears it.
	/// </summary>
	private bool speaking = false;
	private GameEvent eventData = null;
	/// <summary>
	/// Character position taken from the scene layout in Awake; show() reuses its y and tweens back
	/// to its x.
	/// </summary>
	private Vector2 orgCharacterPos = Vector2.zero;

	// Use this for initialization
	void Awake () {
		// Must be read before show() replaces the character, because it comes from the layout's
		// original object.
		orgCharacterPos = character.transform.position;
		character.SetActive(false);
		speakDlg.SetActive(false);
		orderPanel.SetActive(false);
		rewardPanel.SetActive(false);
		choicePanel.SetActive(false);
	}

	void Start () {
		Utils.changeText(lblChoiceTitle, Utils.getString("S_YOUR_ANSWER"));
		var txt = btnAccept.transform.Find("Text");
		Utils.changeText(txt, Utils.getString("S_ACCEPT"));
		txt = btnDeny.transform.Find("Text");
		Utils.changeText(txt, Utils.getString("S_DENY"));
	}

	// Update is called once per frame
	protected void Update () {
	}

	public void show(GameEvent ev)
	{
		eventData = ev;
		if(eventData != null){
			gameObject.SetActive(true);

			// reset
			speakDlg.SetActive(false);
			orderPanel.SetActive(false);
			rewardPanel.SetActive(false);

			// character
			Destroy(character);
			// The new image object is named "Character" so that hide() can find it by name.
			character = Monster.createImageObjByType(eventData.characterType, 1, Color.white);
			character.name = "Character";
			character.transform.SetParent(transform);

			// change positions to match design
			Vector2 pos = new Vector2(INIT_POS_X, orgCharacterPos.y);
			character.transform.position = pos;
			// A negative x scale mirrors the character horizontally.
			Vector2 scale = new Vector2(-1f, 1f);
			character.transform.localScale = scale;

			Sprite sp = eventData.getTargetSprite();
			if(sp != null){
				Utils.changeImage(orderIcon, sp);
			}

			// Only item orders use the quality badge. Normal quality hides the badge again right
			// after it was activated, while Magic, Rare and Epic get their quality colors and a
			// one-letter label.
			if(eventData.type == GameEvent.Type.OrderItems){
				qualityIcon.SetActive(true);
				GameObject icon = qualityIcon.transform.Find("Text").gameObject;
				Color backColor = Item.getColorByQuality(eventData.targetQuality);
				Color textColor = Item.getTextColorByQuality(eventData.targetQuality);
				switch(eventData.targetQuality){
				case Item.Quality.Normal:
					qualityIcon.gameObject.SetActive(false);
					break;
				case Item.Quality.Magic:
					Utils.setColor(qualityIcon.gameObject, backColor);
					Utils.setColor(icon, textColor);
					Utils.changeText(icon, "M");
					break;
				case Item.Quality.Rare:
					Utils.setColor(qualityIcon.gameObject, backColor);
					Utils.setColor(icon, textColor);
					Utils.changeText(icon, "R");
					break;
				case Item.Quality.Epic:
					Utils.setColor(qualityIcon.gameObject, backColor);
					Utils.setColor(icon, textColor);
					Utils.changeText(icon, "E");
					break;
				}
			}
			else{
				qualityIcon.SetActive(false);
			}
			Utils.changeText(orderField, Utils.getString("S_ORDER") + ":");
			Utils.changeText(orderNumber, eventData.targetNumber.ToString());

			Utils.changeText(rewardField, Utils.getString("S_REWARD_2") + ":");
			// The gem reward text is always 1, while the gold reward comes from the event.
			Utils.changeText(rewardGem, 1.ToString());
			Utils.changeText(rewardGold, eventData.reward.ToString());

			// animation
			character.transform.DOMoveX(orgCharacterPos.x, 0.5f, false).OnComplete(() => {
				speak(eventData.getMessage());
			});
			// character sound
			Utils.delayProcess(0.1f, () => {
				SoundManager.play("person_show_up");
			});
		}
		else{
			Utils.logWarning("event data is null!");
		}
	}

	public void hide()
	{
		// Completes any typing at once before the dialog is hidden.
		displayFullMessage();
		speakDlg.SetActive(false);
		choicePanel.SetActive(false);

		// Finds the current character by the name given in show(); this local shadows the field.
		var character = transform.Find("Character").gameObject;
		character.transform.DOMoveX(INIT_POS_X, 0.5f, false).OnComplete(() => {
			// The view deactivates and the GameScene resumes only when the slide-out completes.
			gameObject.SetActive(false);
			if(GameScene.instance != null){
				GameScene.instance.resume();
			}
		});
		// character sound
		Utils.delayProcess(0.1f, () => {
			SoundManager.play("person_disappear");
		});
	}

	/// <summary>
	/// Resolves msgKey to localized text and types it with the TextTyper found under the dialog's
	/// Scroll View/Viewport/Content path, with didSpeak set as its finish callback.
	/// </summary>
	private void speak(string msgKey)
	{
		if(speakDlg != null)
		{
			if(!speaking)
			{
				speaking = true;
				speakDlg.SetActive(true);

				var scroll = speakDlg.transform.Find("Scroll View");
				var viewport = scroll.transform.Find("Viewport");
				var content = viewport.transform.Find("Content");
				var typer = content.GetComponent<TextTyper>();

				var msg = Utils.getString(msgKey);
				typer.onFinishCB = didSpeak;
				typer.begin(msg);
			}
		}
	}

	private void didSpeak()
	{
		speaking = false;
		orderPanel.SetActive(true);
		rewardPanel.SetActive(true);
		choicePanel.SetActive(true);
	}

	private void displayFullMessage()
	{
		if(speakDlg != null)
		{
			speakDlg.SetActive(true);

			var scroll = speakDlg.transform.Find("Scroll View");
			var viewport = scroll.transform.Find("Viewport");
			var content = viewport.transform.Find("Content");
			var typer = content.GetComponent<TextTyper>();

			typer.displayFull();
		}
	}

	public void doAccept()
	{
		hide();

		// Stores the accepted event and, when a GameScene exists, shows its event button.
		GameData.instance.setEvent(eventData);
		if(GameScene.instance != null){
			GameScene.instance.showEventButton();
		}
	}

	public void doDeny()
	{
		hide();
	}
}
