/*
 * Each successful show rebuilds the label from GameData and then fits the scroll panel to it.
 * updateText must run before the height is measured, because the panel's height is read from the
 * label after the new text is in place.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shop's running totals (items sold by kind, money earned, customers, reviews) in a scroll
/// view sized to the text. The text is rebuilt on every show.
/// </summary>
public class AnalyticsDialog : MyDialog {
	public GameObject	textobj;

	protected override void Start() {
		base.Start();
		Utils.changeText(this.lblTitle, Utils.getString("S_ANALYTSIS_DLG_TITLE"));
	}

	public override bool show(AnimationMode mode = AnimationMode.Slide, bool bPlaySoundEffect = true) {
		if (!base.show(mode, bPlaySoundEffect)) {
			return false;
		}

		this.updateText();
		// Puts the content back at its origin, so an earlier scroll position does not carry over.
		displayPanel.transform.localPosition = new Vector2(0, 0);
		RectTransform rect = displayPanel.GetComponent<RectTransform>();
		// Only the height follows the text; the width stays as laid out.
		rect.sizeDelta = new Vector2(rect.sizeDelta.x, Utils.getActualHeight(textobj) + 3);
		return true;
	}

	private void updateText() {
		GameData data = GameData.instance;
		int weapons = data.getTotalSoldWeapons();
		int armors = data.getTotalSoldArmors();
		int potions = data.getTotalSoldPotions();

		string desc = string.Empty;
		desc += Utils.getString("S_ANALYTSIS_SOLD_WEAPONS") + ": " + weapons + "\n";
		desc += Utils.getString("S_ANALYTSIS_SOLD_ARMORS") + ": " + armors + "\n";
		desc += Utils.getString("S_ANALYTSIS_SOLD_POTIONS") + ": " + potions + "\n";
		desc += Utils.getString("S_ANALYTSIS_EARNED_MONEY") + ": " + data.getTotalEarnedMoney() + "\n";
		desc += Utils.getString("S_ANALYTSIS_CUSTOMERS") + ": " + data.getCustomers().Count + "\n";
		// The average score is shown with one decimal: for example, 4.26 shows as 4.3.
		desc += Utils.getString("S_ANALYTSIS_REVIEWS") + ": " + data.getReviews().Count
			+ " (" + data.getAvgReviewScores().ToString("F1") + ")";
		Utils.changeText(this.textobj, desc);
	}
}
