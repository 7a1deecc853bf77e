using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The seven days of the login streak, each with its gem reward. Days up to the streak length
/// (GameData.serialLoginDays) that are not yet claimed can be claimed by tapping them; later days
/// are dimmed and claimed ones carry a mark. GameData.checkDailyReward moves the streak on.
/// </summary>
public class DailyRewardDialog : MyDialog {
	private const int TOTAL_DAYS = 7;
	private const float PADDING = 10f;

	/// <summary>
	/// Gems for days 1 to 7; the last day of the week gives the most.
	/// </summary>
	private static readonly int[] REWARD_GEMS = { 1, 1, 2, 2, 3, 3, 5 };

	protected override void Awake() {
		base.Awake();
		templateBlock.SetActive(false);
	}

	protected override void Start() {
		base.Start();
		Utils.changeText(lblTitle, Utils.getString("S_DAILY_REWARD_DLG_TITLE"));
	}

	public override bool show(AnimationMode mode = AnimationMode.Slide, bool bPlaySoundEffect = true) {
		if (base.show(mode, bPlaySoundEffect)) {
			updateDisplay();
			return true;
		}
		return false;
	}

	public static int getRewardGems(int day) {
		return REWARD_GEMS[day - 1];
	}

	public void updateDisplay() {
		Utils.removeAllChildren(displayPanel);

		int days = GameData.instance.serialLoginDays;
		Vector2 size = Utils.getBoundarySize(templateBlock);
		for (int i = 0; i < TOTAL_DAYS; i++) {
			int day = i + 1;
			GameObject block = (GameObject) GameObject.Instantiate(templateBlock);
			block.name = "Day " + day;
			block.transform.SetParent(displayPanel.transform);
			block.transform.localScale = new Vector2(1f, 1f);
			// One row, left to right: day 3 sits at 2(w+10).
			block.transform.localPosition = new Vector2(i * (size.x + PADDING), 0);
			block.SetActive(true);

			Utils.changeText(block.transform.Find("Day"), Utils.getString("S_DAY_N", day));
			Utils.changeText(block.transform.Find("Reward"), getRewardGems(day).ToString());

			bool bClaimed = GameData.instance.getDailyRewardClaimed(day);
			block.transform.Find("Claimed Icon").gameObject.SetActive(bClaimed);
			// Days not reached yet are dimmed.
			Utils.setOpacity(block, (day <= days) ? 1f : 0.5f);
		}
	}

	/// <summary>
	/// Wired as the click handler of a day block; the block's place gives the day.
	/// </summary>
	public void doClaim() {
		GameObject block = EventSystem.current.currentSelectedGameObject;
		if (block == null) {
			logWarning("there is no selected game object");
			return;
		}
		int day = block.transform.GetSiblingIndex() + 1;
		if (day < 1 || day > TOTAL_DAYS) {
			logWarning("wrong day... " + day);
			return;
		}

		if (day > GameData.instance.serialLoginDays) {
			scene.growl("S_GROWL_DAILY_REWARD_NOT_YET");
			SoundManager.playError();
		}
		else if (GameData.instance.getDailyRewardClaimed(day)) {
			scene.growl("S_GROWL_DAILY_REWARD_CLAIMED");
			SoundManager.playError();
		}
		else {
			int gems = getRewardGems(day);
			GameData.instance.setDailyRewardClaimed(day, true);
			GameData.instance.increaseGem(gems);
			SoundManager.play("buy");
			scene.playFlyingGemAnimation(gems);
			scene.showPlayerInfo(true);
			updateDisplay();
		}
	}
}
