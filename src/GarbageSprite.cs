/*
 * Collectable garbage in the game scene that wraps a Garbage data object. getInstance() clones the
 * Garbage prefab, attaches the data object and sets its sprite from main_atlas, returning null if
 * the prefab fails to load. Collecting it credits the item's value to the player's money, removes
 * it from the GameScene and from GameData, and counts it toward total collected garbage.
 */
using UnityEngine;

public class GarbageSprite : CollectableObject {
	private Garbage dataobj;

	public static GarbageSprite getInstance(Garbage aDataobj)
	{
		GameObject pref = Resources.Load("Prefabs/Garbage", typeof(GameObject)) as GameObject;
		if(pref != null)
		{
			GameObject obj = Instantiate (pref, Vector3.zero, Quaternion.identity) as GameObject;

			GarbageSprite script = obj.GetComponent<GarbageSprite>();
			script.dataobj = aDataobj;

			// change sprites
			Sprite sprite = script.getSprite();
			if(sprite != null){
				Utils.changeSprite(obj, sprite);
			}
			else{
				Utils.logWarning("cannot find sprite!");
			}
			return script;
		}
		else{
			Utils.logWarning("cannot load prefab");
		}
		return null;
	}

	public Sprite getSprite()
	{
		var sprName = dataobj.getSpriteFilename();
		// The sprite name comes from the data object, so getSprite() requires dataobj to be set
		// first.
		return Utils.getSpriteFromSheet(sprName, "main_atlas");
	}

	protected override void OnCollect ()
	{
		Utils.log("collect garbage: " + dataobj.value);
		var money = dataobj.value;
		GameData.instance.playerData.increaseMoney(money);
		// The value is zeroed after being read, so a second collect of the same data object
		// credits nothing.
		dataobj.value = 0;
		SoundManager.playPickUp();

		// effects
		if(GameScene.instance != null){
			var pos = transform.position;
			GameScene.instance.showFlyingGainedMoney(money, pos);
			GameScene.instance.showPlayerInfo(true);

			GameScene.instance.removeGarbage(this);
		}

		GameData.instance.removeGarbage(dataobj);

		GameData.instance.increaseTotalCollectedGarbages();
	}
}
