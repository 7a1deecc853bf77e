/*
 * Each test seeds game data directly (money, equipment, materials, stash items, levels) and then
 * drives the shop through command scripts passed to Run: call, click, drag, wait and tree. It
 * asserts both on that data and on the dialog text that the tree commands return. Most flows check
 * a refusal first, such as too little gold, missing materials, a low level or a full depository.
 * They then fix the cause and check the success. The waits between commands let dialogs and timed
 * actions like building or crafting finish before the next step reads state.
 */
using UnityEngine;
using Xunit;

// Shop equipment, arranging the floor, item makers, crafting, stock and the depository.
public class ShopSetupTests : GameTest
{
	/// <summary>
	/// Selects the first block in the equipment list panel. It is appended after opening the list
	/// or switching its tab, so it picks whatever that tab shows first.
	/// </summary>
	const string EqBlock = "call GameScene/eqListDlg/displayPanel/Block doSelectBlock\nwait 1\n";

	/// <summary>
	/// Weapon racks are made through Rack.getInstance with a second argument of 1, and other types
	/// through Equipment.getInstance. The piece is registered in data and returned, so a test can
	/// later check its bStashed flag.
	/// </summary>
	Equipment Own(Equipment.Type type, bool bStashed, float x = 0, float y = 0)
	{
		Equipment eq = type == Equipment.Type.WeaponRack ? Rack.getInstance(type, 1) : Equipment.getInstance(type);
		eq.bStashed = bStashed;
		eq.x = x; eq.y = y;
		data.addEquipment(eq);
		return eq;
	}

	[Fact]
	public void BuyAndSellEquipment()
	{
		EnterShop();
		data.playerData.increaseMoney(1200);
		Run("call GameScene doShowEquipmentListDialog\nwait 1\n" + EqBlock);
		Assert.Contains("Buy the Wooden Weapon Rack?", Run("tree GameScene/confirmDlg"));
		Run("call GameScene/confirmDlg doOkay\nwait 1");
		Assert.Equal(700, data.playerData.money);
		// A bought piece lands in the stash with bStashed set rather than on the floor.
		Assert.True(Assert.Single(data.getStashEquipments()).bStashed);
		// The counter costs 1000: refused, nothing added.
		Run("call GameScene/eqListDlg/btnEqTab doSelectCategory\nwait 1\n" + EqBlock + "call GameScene/confirmDlg doOkay\nwait 1");
		Assert.Contains("Not enough gold", Run("tree GameScene/alertDlg"));
		Assert.Equal(700, data.playerData.money);
		Run("call GameScene/alertDlg doOkay\ncall GameScene/eqListDlg/btnStashTab doSelectCategory\nwait 1");
		// The price is read before selling because the piece leaves the stash; the expected total
		// is 700 plus this price.
		int price = data.getStashEquipments()[0].getSellingPrice();
		Assert.Contains("Selling price", Run("tree GameScene/eqListDlg"));
		Run(EqBlock + "call GameScene/confirmDlg doOkay\nwait 1");
		// After the only piece is sold, the query with Type.Unknown must come back empty.
		Assert.Empty(data.getEquipments(Equipment.Type.Unknown));
		Assert.Equal(700 + price, data.playerData.money);
	}

	[Fact]
	public void ConfigureEquipmentTargetWhilePaused()
	{
		Equipment eq = Own(Equipment.Type.Repairer, false, 1, 1);
		EnterShop();
		// The repairer is placed unstashed at (1,1), so it stands in the object layer and can be
		// clicked while paused. A single doSwitchTarget is expected to move its target to Vip.
		Run("call GameScene doSwitchPause\nwait 1\nclick \"GameScene/objectLayer/repairer(Clone)\"\nwait 1\ncall GameScene/eqInfoDlg doSwitchTarget\nwait 1");
		Assert.Equal(Equipment.TargetType.Vip, eq.targetType);
		Assert.Contains("VIP", Run("tree GameScene/eqInfoDlg"));
	}

	[Fact]
	public void ArrangeEquipmentOnTheGridAndBackToTheStash()
	{
		Equipment rack = Own(Equipment.Type.WeaponRack, true);
		Equipment counter = Own(Equipment.Type.CheckoutCounter, true);
		for (int i = 0; i < 6; i++) Own(Equipment.Type.Repairer, true);
		EnterShop();
		Run("call GameScene doSwitchEditMode\nwait 1");
		// Eight pieces overflow the stash strip: it pages right, then back.
		Transform first = GameScene.instance.getStashEquipment(0).transform;
		// The first stash slot's x is recorded. Shifting right must move it by more than 0.5, and
		// shifting left must restore it to 3 decimal places.
		float x = first.position.x;
		Run("call GameScene doShiftRightDisplayPanel\nwait 1");
		Assert.True(first.position.x < x - 0.5f);
		Run("call GameScene doShiftLeftDisplayPanel\nwait 1");
		Assert.Equal(x, first.position.x, 3);
		Run("drag \"GameScene/stashArea/Display Panel/weapon_rack(Clone)\" -1 0\nwait 1");
		Assert.False(rack.bStashed);
		// Onto the rack's cells: refused, it slides back to the stash.
		Run("drag \"GameScene/stashArea/Display Panel/checkout_counter(Clone)\" -1 0\nwait 1");
		Assert.True(counter.bStashed);
		Run("drag \"GameScene/stashArea/Display Panel/checkout_counter(Clone)\" 1 1\nwait 1");
		Assert.False(counter.bStashed);
		// Dragging the placed rack 2.7 down returns it to the stash.
		Run("drag \"GameScene/objectLayer/weapon_rack(Clone)\" 0 -2.7\nwait 1");
		Assert.True(rack.bStashed);
		Run("call GameScene doSwitchEditMode\nwait 1");
		string floor = Run("tree GameScene/objectLayer");
		Assert.Contains("checkout_counter(Clone)", floor);
		Assert.DoesNotContain("weapon_rack", floor);
		// Once edit mode is off, the stash area is not in the tree. The 7 stashed pieces are the
		// six repairers plus the returned rack.
		Assert.Equal("", Run("tree GameScene/stashArea"));
		Assert.Equal(7, data.getStashEquipments().Count);
	}

	[Fact]
	public void BuildThenUpgradeAnItemMaker()
	{
		EnterShop();
		data.playerData.increaseMoney(500);
		Run("click GameScene/weaponMaker\nwait 1");
		Assert.Contains("Build the Forge?", Run("tree GameScene/confirmDlg"));
		Run("call GameScene/confirmDlg doOkay\nwait 1");
		Assert.Contains("Not enough gold", Run("tree GameScene/alertDlg"));
		Assert.Equal(0, data.weaponMaker.level);
		data.playerData.increaseMoney(3500);
		// Of the 4000 added in all, 3000 must remain after building. The wait of 4 gives the build
		// time to complete before the level is read.
		Run("call GameScene/alertDlg doOkay\nwait 1\nclick GameScene/weaponMaker\nwait 1\ncall GameScene/confirmDlg doOkay\nwait 4");
		Assert.Equal(1, data.weaponMaker.level);
		Assert.Equal(3000, data.playerData.money);
		// The first upgrade attempt alerts about the Forge. Setting the player level to
		// BossItem.getReqPlayerLevel(1) lets the second attempt reach the upgrade dialog.
		Run("click GameScene/weaponMaker\nwait 1\ncall GameScene/itemMakerDlg doUpgrade\nwait 1");
		Assert.Contains("Forge", Run("tree GameScene/alertDlg"));
		data.playerData.level = BossItem.getReqPlayerLevel(1);
		// The Right Block choice is the one checked below as a raise of EpicItemChance to 1, and
		// the 3000 cost must bring money to exactly 0.
		Run("call GameScene/alertDlg doOkay\ncall GameScene/itemMakerDlg doUpgrade\nwait 1\ncall \"GameScene/upgradeMakerDlg/content/Right Block\" doSelectBlock\nwait 1");
		Assert.Contains("3000", Run("tree GameScene/confirmDlg"));
		Run("call GameScene/confirmDlg doOkay\nwait 4");
		Assert.Equal(2, data.weaponMaker.level);
		Assert.Equal(0, data.playerData.money);
		Assert.Equal(1, data.weaponMaker.getAttrLevel(ItemMaker.Attribute.EpicItemChance));
	}

	[Fact]
	public void CraftAnItemAtTheForge()
	{
		// Level 1 is set before entering so the forge exists already built.
		data.weaponMaker.level = 1;
		EnterShop();
		data.playerData.increaseMoney(1000);
		const string Build = "click GameScene/weaponMaker\nwait 1\ncall \"GameScene/itemMakerDlg/displayPanel/Item Block\" selectItem\nwait 1\ncall GameScene/itemPrototypeDlg doBuild\nwait 1";
		Assert.Contains("Not enough materials!", Run(Build + "\ntree GameScene"));
		foreach (ItemMaterial.Type t in new[] { ItemMaterial.Type.Wood_1, ItemMaterial.Type.Ore_1, ItemMaterial.Type.Herb_1 })
			data.increaseMaterial(t, 30);
		// Wait 2 lets the materials message clear first. Wait 20 lets the craft finish and drop a
		// finished, non-prototype weapon in the stash.
		Run("wait 2\n" + Build + "\nwait 20");
		Item made = Assert.Single(data.getStashItems());
		Assert.Equal(Item.Kind.Weapon, made.kind);
		Assert.False(made.bPrototype);
		// Only a drop is checked, not fixed costs: gold falls below 1000 and wood plus ore below
		// their 60 combined.
		Assert.True(data.playerData.money < 1000);
		Assert.True(data.getMaterialNumber(ItemMaterial.Type.Wood_1) + data.getMaterialNumber(ItemMaterial.Type.Ore_1) < 60);
		// The level-2 prototypes are locked.
		Run("click GameScene/weaponMaker\nwait 1\ncall GameScene/itemMakerDlg doSwitchDisplayLevel\nwait 1");
		Assert.Contains("Locked.", Run("call \"GameScene/itemMakerDlg/displayPanel/Item Block\" selectItem\nwait 0.5\ntree GameScene"));
		// Selecting a locked prototype shows the message but never opens the prototype dialog.
		Assert.Equal("", Run("tree GameScene/itemPrototypeDlg"));
	}

	[Fact]
	public void CancelABuildKeepsGoldAndMaterials()
	{
		data.weaponMaker.level = 1;
		data.increaseMaterial(ItemMaterial.Type.Wood_1, 30);
		data.increaseMaterial(ItemMaterial.Type.Ore_1, 30);
		EnterShop();
		data.playerData.increaseMoney(1000);
		Run("click GameScene/weaponMaker\nwait 1\ncall \"GameScene/itemMakerDlg/displayPanel/Item Block\" selectItem\nwait 1\ncall GameScene/itemPrototypeDlg doBuild\nwait 4");
		// Clicking the player while crafting offers to stop.
		Assert.Contains("Stop crafting", Run("click GameScene/monsterLayer/Player\nwait 1\ntree GameScene/confirmDlg"));
		// Waiting 20 after cancelling makes sure nothing completes later, so gold and wood must be
		// back at their starting values.
		Run("call GameScene/confirmDlg doOkay\nwait 20");
		Assert.Empty(data.getStashItems());
		Assert.Equal(1000, data.playerData.money);
		Assert.Equal(30, data.getMaterialNumber(ItemMaterial.Type.Wood_1));
	}

	[Fact]
	public void MoveStockBetweenDepositoryAndRackThenDiscard()
	{
		Own(Equipment.Type.WeaponRack, false, 1, 1);
		Item sword = Weapon.getInstance(Weapon.Type.Sword, 1);
		data.addStashItem(sword);
		EnterShop();
		// Selects the first item in the open list and opens its info dialog.
		const string Pick = "wait 1\ncall \"GameScene/itemListDlg/displayPanel/Item Block\" selectItem\nwait 1\n";
		// The sword goes from the depository onto the floor rack, which holds it as its only item.
		Run("click GameScene/depository\n" + Pick + "call GameScene/itemInfoDlg doPutRack\nwait 1");
		Assert.Empty(data.getStashItems());
		Assert.Same(sword, Assert.Single(((Rack)data.getEquipments(Equipment.Type.WeaponRack)[0]).getItems()));
		// A full depository refuses the item; with room it goes back.
		for (int i = 0; i < 10; i++) data.addStashItem(Weapon.getInstance(Weapon.Type.Sword, 1));
		// Closes the list, pauses, and clicks the rack on the floor to list its items.
		const string Rack = "call GameScene/itemListDlg doClose\nwait 1\ncall GameScene doSwitchPause\nwait 1\nclick \"GameScene/objectLayer/weapon_rack(Clone)\"\n";
		Assert.Contains("The depository is full!", Run(Rack + Pick + "call GameScene/itemInfoDlg doPutStash\nwait 0.5\ntree GameScene"));
		// Freeing one slot lets the retry from the still-open info dialog succeed and clears the
		// sword's rack link.
		data.removeStashItem(data.getStashItems()[0]);
		Run("call GameScene/itemInfoDlg doPutStash\nwait 1");
		Assert.Contains(sword, data.getStashItems());
		Assert.Null(sword.rack);
		Run("call GameScene/itemListDlg doClose\nwait 1\nclick GameScene/depository\n" + Pick + "call GameScene/itemInfoDlg doDiscard\nwait 1");
		Assert.Contains("Throw this item away?", Run("tree GameScene/confirmDlg"));
		Run("call GameScene/confirmDlg doOkay\nwait 1");
		// 10 extra swords plus the returned sword make 11. Minus the removed one and the discarded
		// one leaves 9.
		Assert.Equal(9, data.getStashItems().Count);
	}

	[Fact]
	public void UpgradeTheDepository()
	{
		EnterShop();
		const string Upgrade = "click GameScene/depository\nwait 1\ncall GameScene/itemListDlg/btnUpgrade doUpgrade\nwait 1";
		// The depository upgrade is gated at player level 20 before any gold check.
		Assert.Contains("requires level 20", Run(Upgrade + "\ntree GameScene/alertDlg"));
		data.playerData.level = 20;
		data.playerData.increaseMoney(2000);
		Run("call GameScene/alertDlg doOkay\ncall GameScene/itemListDlg doClose\nwait 1\n" + Upgrade);
		Assert.Contains("3000", Run("tree GameScene/confirmDlg"));
		// 2000 gold is short of the 3000 shown, so confirming alerts instead.
		Assert.Contains("Not enough gold", Run("call GameScene/confirmDlg doOkay\nwait 1\ntree GameScene/alertDlg"));
		data.playerData.increaseMoney(1000);
		// The extra 1000 covers the 3000 exactly. Level 2 is then expected to give a capacity of
		// 20 and leave 0 gold.
		Run("call GameScene/alertDlg doOkay\ncall GameScene/itemListDlg/btnUpgrade doUpgrade\nwait 1\ncall GameScene/confirmDlg doOkay\nwait 4");
		Assert.Equal(2, data.getToolLevel(BossItem.Type.Depository));
		Assert.Equal(20, data.getDepositoryCapacity());
		Assert.Equal(0, data.playerData.money);
	}
}
