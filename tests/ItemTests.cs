/*
 * Checks item rules on items built directly, with no scene involved. One test sends items through
 * JSON and back and expects each to return as its own subclass with the same kind, type, level,
 * quality, durability and price. The other shows that price rises with level, falls with wear and
 * comes back after repair.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Xunit;

// The item rules that crafting, selling, repairing and the save file rest on.
public class ItemTests : GameTest
{
	[Fact]
	public void SavedItemsComeBackAsTheirKind()
	{
		List<Item> items = new List<Item> { Weapon.getInstance(Weapon.Type.Sword, 3, Item.Quality.Rare), Armor.getInstance(Armor.Type.Helm, 2, Item.Quality.Magic), Potion.getInstance(Potion.Type.Blue, 1, Item.Quality.Normal) };
		// The sword is worn first, so the round trip has to carry a changed durability and the
		// price that follows from it.
		items[0].decreaseDurability(120);
		// Each item is written with toJSON, turned into text and parsed back by LitJson, and only
		// then handed to the game's list parser.
		List<Item> loaded = GameManager.Instance.parseItemListJson(items.Select(i => JsonMapper.ToObject(i.toJSON().ToJson())).ToList());
		for (int i = 0; i < items.Count; i++)
		{
			Assert.IsType(items[i].GetType(), loaded[i]);
			Assert.Equal((items[i].kind, Item.getType(items[i]), items[i].level, items[i].quality, items[i].durability, items[i].evalPrice()),
				(loaded[i].kind, Item.getType(loaded[i]), loaded[i].level, loaded[i].quality, loaded[i].durability, loaded[i].evalPrice()));
		}
	}

	[Fact]
	public void PriceFollowsLevelAndWearAndRepairRestoresIt()
	{
		Weapon low = Weapon.getInstance(Weapon.Type.Sword, 1, Item.Quality.Normal, false), high = Weapon.getInstance(Weapon.Type.Sword, 4, Item.Quality.Normal, false);
		Assert.True(high.evalPrice(true) > low.evalPrice(true));
		// This is the price at full durability, the value that repair must bring back.
		int price = high.evalPrice(true);
		Assert.Equal(0, high.getRepairCost());
		high.decreaseDurability(high.maxDurability / 2);
		Assert.True(high.evalPrice(true) < price && high.getRepairCost() > 0 && high.isAvailable());
		high.repair();
		Assert.Equal((price, 0), (high.evalPrice(true), high.getRepairCost()));
		// Wear of twice the maximum has to stop at zero, and at zero the item is no longer
		// available.
		high.decreaseDurability(high.maxDurability * 2);
		Assert.Equal(0, high.durability);
		Assert.False(high.isAvailable());
	}
}
