using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// One row per achievement: name, the current tier's goal as the description, progress (value /
/// goal) and the tier's gem reward. A reached tier can be claimed: the gems are paid and the
/// achievement moves on to its next tier. GameScene updates the prize cup halo when it hides.
/// </summary>
public class AchievementDialog : MyDialog {
	private const float PADDING = 10f;

	private List<Achievement> achievements;

	protected override void Awake() {
		base.Awake();
		templateBlock.SetActive(false);
	}

	protected override void Start() {
		base.Start();
		Utils.changeText(lblTitle, Utils.getString("S_ACHIEVEMENT_DLG_TITLE"));
	}

	public override bool show(AnimationMode mode = AnimationMode.Slide, bool bPlaySoundEffect = true) {
		if (base.show(mode, bPlaySoundEffect)) {
			// The snapshot values (money, gems, lands, ...) are refreshed before they are shown.
			GameData.instance.checkAchievements();
			updateDisplay();
			displayPanel.transform.localPosition = new Vector2(0, 0);
			return true;
		}
		return false;
	}

	public void updateDisplay() {
		Utils.removeAllChildren(displayPanel);
		achievements = GameData.instance.getAchievementList();
		if (achievements == null) {
			logWarning("there is no achievement data!");
			return;
		}

		Vector2 size = Utils.getBoundarySize(templateBlock);
		float resultHeight = 0;
		int index = 0;
		foreach (Achievement a in achievements) {
			GameObject block = (GameObject) GameObject.Instantiate(templateBlock);
			block.name = "Achievement " + (index + 1);
			block.transform.SetParent(displayPanel.transform);
			block.transform.localScale = new Vector2(1f, 1f);
			float y = index * -(size.y + PADDING);
			block.transform.localPosition = new Vector2(0, y);
			RectTransform rt = block.GetComponent<RectTransform>();
			rt.offsetMin = new Vector2(0, rt.offsetMin.y);
			rt.offsetMax = new Vector2(0, rt.offsetMax.y);
			block.SetActive(true);

			Utils.changeText(block.transform.Find("Name"), a.name);
			Utils.changeText(block.transform.Find("Desc"), a.desc);

			// The tier is shown 1-based, e.g. "2/3"; past the last tier it stays at 3/3.
			int tier = Mathf.Min(a.getCondition() + 1, a.goalArray.Length);
			Utils.changeText(block.transform.Find("Tier"), tier + "/" + a.goalArray.Length);

			// good_rating keeps ten times the score: 43 / 45 reads as 4.3 / 4.5.
			int value = a.getValue();
			int goal = a.getGoalByCondition();
			string progress = value + " / " + goal;
			if (a.key == "good_rating") {
				progress = (value / 10f).ToString("F1") + " / " + (goal / 10f).ToString("F1");
			}
			Utils.changeText(block.transform.Find("Progress"), progress);
			Utils.changeText(block.transform.Find("Reward"), a.getRewardByCondition().ToString());

			GameObject btnClaim = block.transform.Find("Claim Button").gameObject;
			string text = Utils.getString(a.isWon() ? "S_COMPLETED" : "S_CLAIM");
			Utils.changeButtonText(btnClaim, text);
			if (a.isReachGoal() && !a.isWon()) {
				Utils.enableButton(btnClaim);
			}
			else {
				Utils.disableButton(btnClaim);
			}

			resultHeight = -y + size.y;
			index++;
		}

		RectTransform save_rt = displayPanel.GetComponent<RectTransform>();
		save_rt.sizeDelta = new Vector2(save_rt.sizeDelta.x, resultHeight);
	}

	/// <summary>
	/// Wired to the claim button inside a row, so the row is the button's parent.
	/// </summary>
	public void doClaim() {
		GameObject obj = EventSystem.current.currentSelectedGameObject;
		if (obj == null || achievements == null) {
			logWarning("there is no selected game object");
			return;
		}
		int index = obj.transform.parent.GetSiblingIndex();
		if (index < 0 || index >= achievements.Count) {
			logWarning("index exceeds the achievement list... " + index);
			return;
		}

		Achievement a = achievements[index];
		if (a.isReachGoal() && !a.isWon()) {
			int reward = a.getRewardByCondition();
			GameData.instance.increaseGem(reward);
			GameData.instance.increaseAchievementCondition(a.key);
			SoundManager.play("buy");
			scene.playFlyingGemAnimation(Mathf.Max(1, reward / 5));
			scene.showPlayerInfo(true);
			updateDisplay();
		}
		else {
			SoundManager.playError();
			scene.growl("S_GROWL_ACHIEVEMENT_NOT_REACHED");
		}
	}
}
