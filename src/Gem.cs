/*
 * Collectable gem cloned from the gem prefab with a given value. On collect, a gem flagged
 * bFromPlayer is added to the player's gem count, and any other gem goes to the picked-gem tally
 * in GameData. In an adventure scene, a flying-gem effect and the player info are shown.
 */
using UnityEngine;

public class Gem : CollectableObject {
	public int value = 0;
	public bool bFromPlayer = false;

	public static Gem getInstance(int val = 0)
	{
		GameObject pref = Resources.Load("Prefabs/gem", typeof(GameObject)) as GameObject;
		if(pref != null)
		{
			GameObject obj = Instantiate (pref, Vector3.zero, Quaternion.identity) as GameObject;

			Gem script = obj.GetComponent<Gem>();
			script.value = val;
			return script;
		}
		else{
			Utils.logWarning("cannot load prefab");
		}
		return null;
	}

	protected override void OnCollect ()
	{
		// increase gems
		if(bFromPlayer){
			GameData.instance.increaseGem(value);
		}
		else{
			GameData.instance.increasePickedGems(value);
		}

		// effects
		if(adventureScene != null){
			// Passes the local position, whereas Gold passes its world position.
			var pos = transform.localPosition;
			adventureScene.showFlyingGainedGem(pos);
			adventureScene.showPlayerInfo(true);
		}
	}
}
