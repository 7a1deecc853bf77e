/*
 * A collectable recipe pickup. getInstance loads the shared recipe prefab, instantiates it and
 * attaches a Recipe built from the given kind, type and level. If the prefab cannot be loaded, it
 * logs a warning and returns null. On collection, the pickup chooses an unlock message and a
 * sprite filename according to the recipe's item kind. It then shows both through the adventure
 * scene and records the recipe as picked.
 */
using UnityEngine;

// Recipe resource for hidden.
public class RecipeObject : CollectableObject
{
	private Recipe dataobj;

	// It's a factory method
	public static RecipeObject getInstance(Item.Kind kind, int type, int level)
	{
		GameObject obj = Resources.Load("Prefabs/recipe", typeof(GameObject)) as GameObject;
		if (obj != null)
		{
			GameObject go = Instantiate(obj, Vector3.zero, Quaternion.identity) as GameObject;
			RecipeObject ro = go.GetComponent<RecipeObject>();
			ro.dataobj = Recipe.getInstance(kind, type, level);
			return ro;
		}
		else
		{
			Utils.logWarning("cannot load prefab");
			return null;
		}
	}

	protected override void OnCollect()
	{
		string info = null;   // the information to be shown for telling player what item is unlocked
		string sprName = null;

		if (dataobj.itemKind == Item.Kind.Weapon)
		{
			info = Utils.getString("S_ALERT_UNLOCK_WEAPON_PROTOTYPE");
			// itemType is stored as an int and is cast to the enum matching the recipe's item
			// kind.
			sprName = Weapon.getSpriteFilenameByTypeAndLevel((Weapon.Type)dataobj.itemType, 
			                                                 dataobj.itemLevel);
		}
		else if (dataobj.itemKind == Item.Kind.Armor)
		{
			info = Utils.getString("S_ALERT_UNLOCK_ARMOR_PROTOTYPE");
			sprName = Armor.getSpriteFilenameByTypeAndLevel((Armor.Type)dataobj.itemType, 
			                                                dataobj.itemLevel);
		}
		else if (dataobj.itemKind == Item.Kind.Potion)
		{
			info = Utils.getString("S_ALERT_UNLOCK_POTION_PROTOTYPE");
			sprName = Potion.getSpriteFilenameByTypeAndLevel((Potion.Type)dataobj.itemType, 
			                                                 dataobj.itemLevel);
		}

		// A kind other than weapon, armor or potion leaves info null, so nothing is shown or
		// recorded. The same happens when no adventure scene is set.
		if (info != null && adventureScene != null) {
			adventureScene.showUnlockedItemPrototype(info, sprName);

			// give player reward
			GameData.instance.increasePickedRecipe(dataobj);
		}
	}	// OnCollect()
}
