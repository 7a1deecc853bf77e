using UnityEngine;

/// <summary>
/// The story panel that MyScene.showStory opens over a scene. Each tap shows the next line; after
/// the last line (or a skip) the panel closes and the scene resumes, except after the final story,
/// which goes on to the credits.
/// </summary>
public class StoryView : MonoBehaviour {

	/// <summary>
	/// The index is saved (GameData storyDic), so new stories are only appended at the end.
	/// </summary>
	public enum Index {
		Begin = 0,
		Final,
	}

	// The lines of each story are the keys <prefix>1 .. <prefix>n, in Index order.
	private static readonly string[] KEY_PREFIXES = { "S_STORY_BEGIN_", "S_STORY_FINAL_" };
	private static readonly int[] LINE_COUNTS = { 9, 3 };

	public GameObject lblText;
	public GameObject btnSkip;

	MyScene scene;
	Index index;
	int line;

	public void show(MyScene aScene, Index aIndex, bool bSkippable) {
		scene = aScene;
		index = aIndex;
		line = 0;
		gameObject.SetActive(true);
		if (btnSkip != null) {
			btnSkip.SetActive(bSkippable);
		}
		showNextLine();
	}

	// Tap on the panel.
	public void doNext() {
		SoundManager.play("beep");
		showNextLine();
	}

	public void doSkip() {
		SoundManager.play("beep");
		finish();
	}

	void showNextLine() {
		line++;
		int i = (int)index;
		if (line > LINE_COUNTS[i]) {
			finish();
			return;
		}
		Utils.changeText(lblText, Utils.getString(KEY_PREFIXES[i] + line));
	}

	void finish() {
		gameObject.SetActive(false);
		if (index == Index.Final) {
			// The credits after the final story cannot be skipped, and lead back to the shop.
			TempData.instance.bCreditSkippable = false;
			Singleton<GameManager>.Instance.changeScene("TheEndScene");
		}
		else if (scene != null) {
			scene.resume();
		}
	}
}
