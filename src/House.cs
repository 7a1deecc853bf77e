/*
 * Chest-like house in an adventure scene whose contents are regenerated, one more per kind, each
 * time it opens. initContent() generates equal counts of woods, ores and herbs, reparents them to
 * the house's parent at its center-bottom and hides them. open() reveals them with random jumps,
 * raises the level and generates the next set. Clicks on the house do nothing.
 */
using UnityEngine;

public class House : Chest {
	private const int INIT_CONTENT_COUNT = 3;
	private int level = 1;

	public static House getInstance(AdventureScene aScene)
	{
		GameObject pref = Resources.Load("Prefabs/House", typeof(GameObject)) as GameObject;
		if(pref != null)
		{
			GameObject obj = GameObject.Instantiate(pref) as GameObject;
			obj.name = "House";
			House script = obj.GetComponent<House>();
			script.scene = aScene;
			return script;
		}
		return null;
	}

	protected override void OnMouseUpAsButton ()
	{
		// don't do anything
	}

	public override void initContent()
	{
		// Clear() only drops the list references; the shown objects stay in the scene because they
		// were reparented.
		contents.Clear();
		// Three per kind at level 1 and one more for each level; level 3 gives 5 each.
		int num = INIT_CONTENT_COUNT + (level - 1);
		generateWoods(num);
		generateOres(num);
		generateHerbs(num);
		setupContents();
		contentJumpPower = 2f;
	}

	public override void open()
	{
		SoundManager.play("money_dropped");

		// change open/close
		showContents();
		// The level rises after the current contents are shown, so only the next set is larger.
		level++;

		// generate new contents
		initContent();
	}

	public override Vector2 getOpenPos (bool bFromLeft)
	{
		// Returns a fixed, far-away point whichever side is asked for.
		return new Vector2(-999999, -999999);
	}

	protected override void setupContents()
	{
		foreach(var go in contents){
			var script = go.GetComponent<MyObject>();
			script.transform.SetParent(transform.parent);
			script.transform.position = getCenterBottomPos();
			script.initSortingOrder(0);
			script.setVisible(false);
		}
	}

	protected override void showContents()
	{
		foreach(var go in contents){
			var script = go.GetComponent<MyObject>();
			script.setVisible(true);
			var vx = Utils.randomWithin(-1f, 1f) * contentJumpPower;
			// Horizontal velocity spreads both ways and vertical velocity is zero or downward;
			// both scale with contentJumpPower, which initContent() sets to 2.
			var vy = Utils.randomWithin(-0.4f, 0f) * contentJumpPower;
			script.jump(vx, vy, contentJumpPower);
		}
	}
}
