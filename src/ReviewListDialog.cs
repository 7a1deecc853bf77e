using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The customers' reviews, newest first, one row each: the reviewer's picture, the score as
/// stars, the message and when it was written. The title carries the average score. Rows are
/// rebuilt on show only when bUpdateDisplay is set (GameScene.notifyReviewDataChanged).
/// </summary>
public class ReviewListDialog : MyDialog {
	private const float PADDING = 10f;
	private const float STAR_SIZE = 20f;

	public bool bUpdateDisplay = true;

	protected override void Awake() {
		base.Awake();
		templateBlock.SetActive(false);
	}

	public override bool show(AnimationMode mode = AnimationMode.Slide, bool bPlaySoundEffect = true) {
		if (base.show(mode, bPlaySoundEffect)) {
			// Example title: "Reviews (4.3)".
			float avg = GameData.instance.getAvgReviewScores();
			Utils.changeText(lblTitle, Utils.getString("S_REVIEW_LIST_DLG_TITLE", avg.ToString("F1")));
			if (bUpdateDisplay) {
				updateDisplay();
			}
			displayPanel.transform.localPosition = new Vector2(0, 0);
			return true;
		}
		return false;
	}

	public void updateDisplay() {
		bUpdateDisplay = false;
		Utils.removeAllChildren(displayPanel);

		Vector2 size = Utils.getBoundarySize(templateBlock);
		float resultHeight = 0;
		int index = 0;
		foreach (Review r in GameData.instance.getReviews()) {
			GameObject block = (GameObject) GameObject.Instantiate(templateBlock);
			block.name = "Review " + (index + 1);
			block.transform.SetParent(displayPanel.transform);
			block.transform.localScale = new Vector2(1f, 1f);
			// Single column: row 2 sits at -2(h+10).
			float y = index * -(size.y + PADDING);
			block.transform.localPosition = new Vector2(0, y);
			RectTransform rt = block.GetComponent<RectTransform>();
			rt.offsetMin = new Vector2(0, rt.offsetMin.y);
			rt.offsetMax = new Vector2(0, rt.offsetMax.y);
			block.SetActive(true);

			GameObject picPanel = block.transform.Find("Picture Panel").gameObject;
			float picSize = Utils.getBoundarySize(picPanel).x;
			GameObject imgObj = Monster.createImageObjByType(r.monsterType, r.monsterStyle, r.monsterDisplayColor, picSize);
			if (imgObj != null) {
				imgObj.transform.SetParent(picPanel.transform);
				imgObj.transform.localPosition = new Vector2(picSize / 2, -picSize / 2);
			}

			createStars(block.transform.Find("Stars Panel").gameObject, (int)r.score);
			Utils.changeText(block.transform.Find("Message"), r.message);
			Utils.changeText(block.transform.Find("Time"), Utils.getTimestamp(r.createdTime));

			resultHeight = -y + size.y;
			index++;
		}

		RectTransform save_rt = displayPanel.GetComponent<RectTransform>();
		save_rt.sizeDelta = new Vector2(save_rt.sizeDelta.x, resultHeight);
	}

	/// <summary>
	/// One star per score point (Poor 1 to Excellent 5), left to right.
	/// </summary>
	private void createStars(GameObject panel, int number) {
		for (int i = 0; i < number; i++) {
			GameObject icon = Utils.createImageGameObject("icon_star");
			icon.name = "star icon";
			icon.transform.SetParent(panel.transform);
			icon.transform.localScale = new Vector2(1, 1);
			RectTransform rt = icon.GetComponent<RectTransform>();
			rt.sizeDelta = new Vector2(STAR_SIZE, STAR_SIZE);
			rt.localPosition = new Vector2(i * (STAR_SIZE + 1), 0);
		}
	}
}
