/*
 * Displays an item maker in the store, switching between a level-0 placeholder and its built look.
 * init() runs from Start. Once the maker is built, init() loads its sprite, enables animation,
 * activates every child except the spark and raises the children's sorting orders above the maker.
 * The spark is shown and hidden separately, and getMakingPos() offsets the center-bottom point by
 * makingPosOffset.
 */
using UnityEngine;

public class ItemMakerSprite : MyObject {
	public ItemMaker dataobj = null;
	public Vector2 makingPosOffset = Vector2.zero;
	public GameObject spark = null;
	public bool bAnimating = false;

	// Use this for initialization
	protected override void Start ()
	{
		base.Start ();

		init();
	}
	
	public void init()
	{
		// An unbuilt maker shows a static placeholder with animation and all children turned off.
		if(!dataobj.isAlreadyBuilt())
		{
			displayAsLevel0();
		}
		else{
			var sprName = dataobj.getSpriteName();
			var sprite = Utils.getSpriteFromSheet(sprName, "store_atlas");
			Utils.changeSprite(this, sprite);

			// animation
			var anim = GetComponent<Animator>();
			if(anim != null){
				anim.enabled = true;
			}

			// turn on/off children and adjust sorting orders
			foreach(Transform child in transform){
				if(child.gameObject != spark){
					child.gameObject.SetActive(true);
				}
				else{
					child.gameObject.SetActive(false);
				}

				// Children that carry MyObject use initSortingOrder(10). Other children get the
				// maker's order plus 1, and the spark gets the maker's order plus 21; a maker at 5
				// gives 6 and 26.
				var child_my_script = child.GetComponent<MyObject>();
				if(child_my_script != null){
					child_my_script.initSortingOrder(10);
				}
				else{
					var val = Utils.getSortingOrder(gameObject);
					if(child.gameObject == spark){
						val += 20;
					}
					Utils.setSortingOrder(child.gameObject, val + 1);
				}
			}
		}
	}

	public void displayAsLevel0()
	{
		var sprite = Utils.getSpriteFromSheet("store_item_maker_level_0", "store_atlas");
		Utils.changeSprite(this, sprite);

		// animation
		var anim = GetComponent<Animator>();
		if(anim != null){
			anim.enabled = false;
		}

		// turn off children
		foreach(Transform child in transform){
			child.gameObject.SetActive(false);
		}
	}

	public void show()
	{
		gameObject.SetActive(true);
	}

	public void hide()
	{
		gameObject.SetActive(false);
	}

	public void showSpark()
	{
		if(spark != null){
			spark.gameObject.SetActive(true);
		}
	}

	public void hideSpark()
	{
		if(spark != null){
			spark.gameObject.SetActive(false);
		}
	}

	public Vector2 getMakingPos()
	{
		var pos = getCenterBottomPos();
		// The offset is added per axis to the center-bottom point.
		pos.x += makingPosOffset.x;
		pos.y += makingPosOffset.y;
		return pos;
	}
}
