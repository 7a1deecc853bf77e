using UnityEngine;
using System.Collections.Generic;

public class RackSprite : EquipmentSprite
{
	private const float LONG_PRESS_DURATION = 0.4f;
	
	public GameObject itemsPanel;

	// It's a factory method.
	public static RackSprite getInstance(Rack aDataobj)
	{
		if (aDataobj != null)
		{
			string path = aDataobj.getPrefabName();
			if (path != null)
			{
				GameObject template = Resources.Load("Prefabs/" + path, typeof(GameObject)) as GameObject;
				if (template != null)
				{
					GameObject obj = Instantiate(template, Vector3.zero, Quaternion.identity) as GameObject;
					RackSprite sprite = obj.GetComponent<RackSprite>();
					sprite.dataobj = aDataobj;
					sprite.init();
					return sprite;
				}
				else {
					Utils.logWarning("cannot load prefab");
				}
			}
			else {
				Utils.logWarning("cannot get prefab name.");
			}
		}
		else {
			Utils.logWarning("dataobj is null!");
		}

		return null;
	}

	// property, for convenience.
	private Rack _data
	{
		get { return dataobj as Rack; }
	}

	protected override void init()
	{
		base.init();

		/* custom the sprite depended on the level */
		if (dataobj.type == Equipment.Type.WeaponRack)
		{
			// show or hide the weapon bar, because Weapon Racks at different levels are the same except bars.
			Transform weaponBar = transform.Find("Bar");
			if (weaponBar != null)
			{
				// Level 1 racks have no bar; from level 2 the bar sprite is the rack sprite name
				// plus "_bar" from store_atlas.
				if (dataobj.level < 2) {
					// hide the bar
					Destroy(weaponBar.gameObject);
				}
				else {
					string barSpriteName = _data.getSpriteName() + "_bar";
					Sprite barSprite = Utils.getSpriteFromSheet(barSpriteName, "store_atlas");
					weaponBar.changeSprite(barSprite);
				}
			}
		}
		else if (dataobj.type == Equipment.Type.PotionRack)
		{
			// show or hide the glass, because Potion Racks at different levels are the same except the glasses.
			Transform glass = transform.Find("Glass");
			// Potion racks below level 3 lose their glass.
			if (dataobj.level < 3 && glass != null) {
				Destroy(glass.gameObject);
			}
		}
	}

	public List<ItemSprite> getItemSprites()
	{
		List<ItemSprite> ls = new List<ItemSprite>();
		foreach (Transform child in transform)
		{
			ItemSprite sprite = child.GetComponent<ItemSprite>();
			if (sprite != null) {
				ls.Add(sprite);
			}
		}

		return ls;
	}

	public List<Item> getItems()
	{
		return _data.getAppearedItems();
	}

	public bool isCapacityEnough()
	{
		return _data.isCapacityEnough();
	}

	/// <summary>
	/// Returns Unknown when no data is set, unlike the other accessors, which cast dataobj without
	/// a check.
	/// </summary>
	public Item.Kind getAcceptableItemKind()
	{
		if (dataobj != null) {
			return _data.acceptableItemKind;
		}
		else {
			return Item.Kind.Unknown;
		}
	}

	public bool addItem(Item item)
	{
		return _data.addItem(item);
	}

	// @return boolean. Returns true if the rack is empty.
	public bool isEmpty()
	{
		return _data.getItems().Count == 0;
	}

	// show all items
	private void showItems()
	{
		// Only Weapon, Armor and Potion racks draw items; any other kind draws nothing.
		if (dataobj != null)
		{
			switch (_data.acceptableItemKind)
			{
			case Item.Kind.Weapon:
				showWeapons();
				break;
			case Item.Kind.Armor:
				showArmors();
				break;
			case Item.Kind.Potion:
				showPotions();
				break;
			}
		}
	}

	// clear items sprites.
	private void clearItemsSprites()
	{
		itemsPanel.removeAllChildren();
	}

	// Show the weapons in the rack.
	private void showWeapons()
	{
		// Weapons sit in one row 0.5 apart from x = -0.74; the third is at x = 0.26.
		Vector2 offset = new Vector2(-0.74f, 0f);
		int     num    = 0;

		clearItemsSprites();

		int sortingOrder = getSortingOrder();
		List<Item> ls = _data.getAppearedItems();
		foreach (Item item in ls)
		{
			string spriteName = item.getSpriteFilename();
			Sprite sprite = Utils.getSpriteFromSheet(spriteName, "items_atlas");
			// Items without a sprite are skipped and don't count toward displayNumber.
			if (sprite != null)
			{
				GameObject obj = new GameObject(spriteName);
				obj.transform.SetParent(itemsPanel.transform);

				// custom scale here...
				float sc = item.getDisplayScale();
				obj.transform.localScale = new Vector2(sc, sc);

				// vertically position
				float localX = offset.x + num * 0.5f;
				float localY = offset.y;

				obj.transform.localPosition = new Vector2(localX, localY);

				SpriteRenderer sr = obj.AddComponent<SpriteRenderer>();
				sr.sprite = sprite;

				// One above the rack so items draw in front of it.
				obj.setSortingOrder(sortingOrder + 1);

				// add item sprite to the item template for further action handling.
				WeaponSprite itemSprite = obj.AddComponent<WeaponSprite>();
				itemSprite.dataobj = item;

				// shining epic items
				if (item.quality == Item.Quality.Epic) {
					itemSprite.shining();
				}

				++num;

				// break while the number reached up to the setting number.
				if (num >= _data.displayNumber) {
					break;
				}
			}
		}	// while
	}	// showWeapons()

	// Show the armors in the rack.
	private void showArmors()
	{
		Vector2 offset = new Vector2(-0.64f, 0.25f);
		int     num    = 0;

		clearItemsSprites();

		int sortingOrder = getSortingOrder();
		List<Item> ls = _data.getAppearedItems();
		foreach (Item item in ls)
		{
			string spriteName = item.getSpriteFilename();
			Sprite sprite = Utils.getSpriteFromSheet(spriteName, "items_atlas");
			if (sprite != null)
			{
				GameObject obj = new GameObject(spriteName);
				obj.transform.SetParent(itemsPanel.transform);

				// Armours are placed in groups of four; i is the slot within the group.
				int i = num % 4;

				// custom scale here...
				float sc = item.getDisplayScale();
				obj.transform.localScale = new Vector2(sc, sc);

				// vertically position
				float localX = offset.x + i * 0.460f - (i >= 2 ? 0.1f : 0f);
				float localY = offset.y;

				// From level 2 the four slots form a diamond, and every item from the fifth on
				// moves 0.8 right.
				if (dataobj.level > 1)
				{
					float dx = 0.23f;
					float dy = 0.20f;
					switch (i)
					{
					case 0:
						localX = offset.x - 0.05f;
						localY = offset.y;
						break;
					case 1:
						localX = offset.x + dx * 2f + 0.04f;
						localY = offset.y;
						break;
					case 2:
						localX = offset.x + dx;
						localY = offset.y - dy;
						break;
					case 3:
						localX = offset.x + dx;
						localY = offset.y + dy;
						break;
					}

					if (num / 4 > 0) {
						localX += 0.8f;
					}
				}

				obj.transform.localPosition = new Vector2(localX, localY);

				SpriteRenderer sr = obj.AddComponent<SpriteRenderer>();
				sr.sprite = sprite;

				obj.setSortingOrder(sortingOrder + 1);
				// In the diamond the lower slot 2 draws in front and the upper slot 3 behind the
				// rack, so it looks deeper.
				if (dataobj.level > 1)
				{
					if (i == 2) {
						obj.setSortingOrder(sortingOrder + 2);
					}
					if (i == 3) {
						obj.setSortingOrder(sortingOrder - 3);
					}
				}

				// add item sprite to the item template for further action handling.
				ArmorSprite itemSprite = obj.AddComponent<ArmorSprite>();
				itemSprite.dataobj = item;

				// shining epic items
				if (item.quality == Item.Quality.Epic) {
					itemSprite.shining();
				}

				++num;

				// break while the number reached up to the setting number.
				if (num >= _data.displayNumber) {
					break;
				}
			}
		}	// while
	}	// showArmors()

	// Show the potions in the rack.
	private void showPotions()
	{
		Vector2 offset = new Vector2(-0.33f, 0.02f);

		int num = 0;
		clearItemsSprites();

		int sortingOrder = getSortingOrder();
		List<Item> ls = _data.getAppearedItems();
		foreach (Item item in ls)
		{
			string spriteName = item.getSpriteFilename();
			Sprite sprite = Utils.getSpriteFromSheet(spriteName, "items_atlas");
			if (sprite != null)
			{
				GameObject obj = new GameObject(spriteName);
				obj.transform.SetParent(itemsPanel.transform);

				// custom scale here...
				float sc = item.getDisplayScale();
				obj.transform.localScale = new Vector2(sc, sc);

				// vertically position
				float localX = offset.x + num % 3 * 0.330f + (num >= 6 ? 0.16f : 0f);
				float localY = offset.y + num / 3 * 0.22f;

				obj.transform.localPosition = new Vector2(localX, localY);

				SpriteRenderer sr = obj.AddComponent<SpriteRenderer>();
				sr.sprite = sprite;

				obj.setSortingOrder(sortingOrder + 1);

				// add item sprite to the item template for further action handling.
				PotionSprite itemSprite = obj.AddComponent<PotionSprite>();
				itemSprite.dataobj = item;

				// shining epic items
				if (item.quality == Item.Quality.Epic) {
					itemSprite.shining();
				}

				++num;

				// break while the number reached up to the setting number.
				if (num >= _data.displayNumber) {
					break;
				}
			}
		}	// while
	}	// showPotions()

	// Initial the sorting order of the sprite plus the offset. If not, all items as well.
	public override int initSortingOrder(int offset = 0)
	{
		int result = base.initSortingOrder(offset);

		showItems();

		return result;
	}

	public Rack getData()
	{
		return (Rack)dataobj;
	}

	// refresh this rack to display the items which is not sold...
	public override void updateDisplay()
	{
		showItems();
	}
}
