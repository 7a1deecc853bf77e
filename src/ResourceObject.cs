/*
 * The base class for gatherable world resources such as trees and rocks. getInstance instantiates
 * a named prefab and passes it the adventure scene, which a click later uses to send the player to
 * the resource. decideAmount rolls how much can be gathered, and each decreaseAmount spends one
 * unit. At zero, the object stops taking touches and switches to its empty sprite through the
 * subclass hook. It also increments the tree or rock statistic and fades out and destroys itself
 * after half a second.
 */
using UnityEngine;

public abstract class ResourceObject : MyObject
{
	public enum Type {
		Unknown,
		Tree,
		Rock
	}

	public const int AMOUNT_DEFAULT = 7;

	public float gatherOffsetPosX;
	public float gatherOffsetPosY;
	public Type type;
	public ItemMaterial.Type matType;

	protected AdventureScene scene;
	protected int _amount;

	// It's a factory method
	public static ResourceObject getInstance(string prefabName, AdventureScene aScene = null)
	{
		GameObject template = Resources.Load("Prefabs/" + prefabName, typeof(GameObject)) as GameObject;
		if (template)
		{
			GameObject obj = Instantiate(template) as GameObject;
			obj.name = prefabName;

			ResourceObject resource = obj.GetComponent<ResourceObject>();

			// scene
			resource.scene = aScene;

			return resource;
		}
		else {
			return null;
		}
	}
	
	protected override void OnMouseUpAsButton()
	{
		log("did click resource object...");

		base.OnMouseUpAsButton();

		if (scene != null) {
			scene.makePlayerGoToTarget(gameObject);
		}
	}

	// A hook for subclass to cope with exhausting situation.
	public abstract void changeToEmptySprite();


	/* Get/Set... */

	public int amount { get { return _amount; }}

	public void decideAmount()
	{
		// amount
		int delta  = 2;
		int low    = AMOUNT_DEFAULT - delta;
		int high   = AMOUNT_DEFAULT + delta;
		if (low < 1)
			low = 1;
		// With the default of 7 and a delta of 2, the bounds passed are 5 and 9.
		_amount    = Utils.randomIntWithin(low, high);
	}

	public Vector2 getGatherPos(bool bFromLeft)
	{
		Vector2 pos  = Utils.getColliderPosition(this);
		Vector2 size = Utils.getColliderSize(this);
		// The position starts from the collider's bottom edge before the offsets are applied.
		// Approaching from the left mirrors the X offset to the negative side.
		pos.y -= size.y / 2;
		pos.y += gatherOffsetPosY;
		pos.x += (bFromLeft ? -gatherOffsetPosX : gatherOffsetPosX);

		return pos;
	}

	public void initSortingOrder()
	{
		// Trees sort 20 below the base order, and rocks and other types sort 5 below it.
		int offset = (type == Type.Tree) ? -20 : -5;
		base.initSortingOrder(offset);
	}

	public void disableCollider()
	{
		GetComponent<BoxCollider2D>().enabled = false;
	}

	public void enableCollider()
	{
		GetComponent<BoxCollider2D>().enabled = true;
	}

	// Decrease amount. When the amount comes to 0, this resource object can be disappeared.
	public void decreaseAmount()
	{
		// The amount never drops below zero.
		if (_amount > 0) {
			--_amount;
		}

		// if the resource is exhusted
		if (_amount == 0)
		{
			disableTouch();
			changeToEmptySprite();

			// statistics...
			if (type == Type.Tree) {
				GameData.instance.increaseTotalCuttedTrees();
			}
			else if (type == Type.Rock) {
				GameData.instance.increaseTotalDugRocks();
			}

			// 0.5 second...
			Utils.delayProcess(0.5f, () => {
				fadeOut();
				return;
			}, null);
		}
	}

	public virtual void fadeOut()
	{
		Fade.OutAndDestroy(gameObject, 0.5f);
	}
}
