/*
 * Sets up a Chest variant loaded from the Carriage prefab. It ignores clicks, fills itself with 15
 * each of wood, ore and herbs, and opens one unit further out than the base chest.
 */
using UnityEngine;

public class Carriage : Chest
{
	public static Carriage getInstance(AdventureScene aScene) {
		GameObject prefab = Resources.Load ("Prefabs/Carriage", typeof(GameObject)) as GameObject;
		if (prefab != null) {
			GameObject obj = GameObject.Instantiate(prefab);
			obj.gameObject.name = "Carriage";
			Carriage carriage = obj.GetComponent<Carriage> ();
			carriage.scene = aScene;

			return carriage;
		}
		return null;
	}

	protected override void OnMouseUpAsButton() {
		// The click handler is emptied, so a click never opens the carriage.
		return;
	}

	public override void initContent() {
		int total = 15;
		generateWoods (total, true);
		generateOres (total, true);
		generateHerbs (total, true);
		setupContents ();
		this.contentJumpPower = 2f;
	}


	public override Vector2 getOpenPos(bool bFromLeft) {
		Vector2 pos = base.getOpenPos (bFromLeft);
		float gap = 1f;
		if (bFromLeft) {
			pos.x += gap;
		} else {
			pos.x -= gap;
		}
		return pos;
	}
}
