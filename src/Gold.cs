/*
 * Collectable gold coin whose handling depends on the scene it is in. In an adventure scene, a
 * coin marked bForEnemy is a bribe reported to the scene. Other coins there credit money directly
 * when bFromPlayer is set, or otherwise go to the picked tally. In the game scene, the coin is
 * lost gold: it is removed from GameData and from the scene and then credited to the player.
 */
using UnityEngine;

public class Gold : CollectableObject {
	public int value = 0;
	public bool bFromPlayer = false;

	public static Gold getInstanceByLv(int monsterLv, float extraFactor = 1f)
	{
		// The factor grows linearly with level, from 1 at level 0 to 6 at level 99; for example,
		// level 33 with a roll of 15 gives 15 × (1 + 33/99 × 5) = 15 × 2.667 = 40.
		var factor = 1f + ((float)monsterLv / 99f) * 5f;
		var val = Mathf.RoundToInt((float)Utils.randomIntWithin(10, 20) * factor * extraFactor);
		return getInstance(val);
	}

	public static Gold getInstance(int val = 0)
	{
		GameObject pref = Resources.Load("Prefabs/Gold", typeof(GameObject)) as GameObject;
		if(pref != null)
		{
			GameObject obj = Instantiate (pref, Vector3.zero, Quaternion.identity) as GameObject;

			Gold script = obj.GetComponent<Gold>();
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
		// increase money
		if(adventureScene != null){
			// A bribe coin skips crediting and effects; the scene handles it.
			if(bForEnemy){
				adventureScene.onHumanPickedBribe();
			}
			else{
				if(bFromPlayer){
					GameData.instance.playerData.increaseMoney(value);
				}
				else{
					GameData.instance.increasePickedMoney(value);
					GameData.instance.increaseTotalCollectedGoldCoins(value);
				}

				// effects
				var pos = transform.position;
				adventureScene.showFlyingGainedMoney(value, pos);
				adventureScene.showPlayerInfo(true);
			}
		}
		else if(gameScene != null){
			GameData.instance.removeLostGold(value);
			gameScene.removeLostGold(this);

			GameData.instance.playerData.increaseMoney(value);

			// effects
			var pos = transform.position;
			// The flying effect starts 0.3 above the coin in the game scene.
			pos.y += 0.3f;
			gameScene.showFlyingGainedMoney(value, pos);
			gameScene.showPlayerInfo(true);
		}
	}

	protected override void afterJump ()
	{
		base.afterJump();

		// Once it lands, an enemy bribe is handed to the scene.
		if(adventureScene != null && bForEnemy){
			adventureScene.onBribeDropped(this);
		}
	}
}
