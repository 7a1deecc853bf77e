/*
 * Drives the machines and pickups on the shop floor with the host's commands. Each test first puts
 * a machine, items or loot into the save data, enters the shop, and then taps objects, calls
 * dialog methods and waits seconds of game time, checking the data after each step. Drops go into
 * lost lists of materials, items and gold. They move into the player's stores only when their
 * floor object is tapped. The List string is the shared step that waits for the item list dialog
 * and picks its item block.
 */
using System.IO;
using Xunit;

// The decomposer, transformer and duplicator, pickups on the shop floor, reward videos.
public class MachineTests : GameTest
{
	// A machine set on the floor.
	Equipment Place(Equipment.Type type)
	{
		// Place runs before EnterShop, so the machine exists only in the data until the shop scene
		// builds it. The fixed spot puts a single clone on the floor at a known name.
		Equipment eq = Equipment.getInstance(type);
		eq.x = 2; eq.y = 1;
		data.addEquipment(eq);
		return eq;
	}

	/// <summary>
	/// Waits for the item list, selects the entry named Item Block, then waits for the info dialog
	/// that the next command drives.
	/// </summary>
	const string List = "wait 2\ncall \"GameScene/itemListDlg/displayPanel/Item Block\" selectItem\nwait 2\n";

	[Fact]
	public void DecomposeItemDropsMaterialsToPickUp()
	{
		Place(Equipment.Type.Decomposer);
		Item sword = Weapon.getInstance(Weapon.Type.Sword, 1);
		data.addStashItem(sword);
		int total = 0;
		// The expected drop count is the total of all material amounts, because each unit lies on
		// the floor as its own lost material; amounts of 2 and 1 give 3.
		foreach (int n in sword.getMaterialsForDecompose().Values) total += n;
		EnterShop();
		// Running, a tap on the machine opens nothing; paused, it lists the items.
		Run("click \"GameScene/objectLayer/decomposer(Clone)\"\nwait 1");
		Assert.Equal("", Run("tree GameScene/itemListDlg"));
		// Pausing makes the tap open the list, List picks the sword, and the decompose button asks
		// for confirmation.
		Run("call GameScene doSwitchPause\nwait 1\nclick \"GameScene/objectLayer/decomposer(Clone)\"\n" + List + "call GameScene/itemInfoDlg doDecompose\nwait 1");
		Assert.Contains("Break this item down", Run("tree GameScene/confirmDlg"));
		Run("call GameScene/confirmDlg doOkay\nwait 2");
		// Just after confirming, the sword is still in the stash; it leaves only when the machine
		// finishes, a few seconds later.
		Assert.Single(data.getStashItems());
		Run("wait 4");
		Assert.Empty(data.getStashItems());
		Assert.Equal(total, data.getLostMaterials().Count);
		Assert.Contains("ItemMaterial(Clone)", Run("tree GameScene/objectLayer"));
		ItemMaterial.Type type = data.getLostMaterials()[0];
		int held = data.getMaterialNumber(type);
		// A tap picks up one piece: the lost list shrinks by one and that type's count rises by
		// one.
		Run("click \"GameScene/objectLayer/ItemMaterial(Clone)\"\nwait 1");
		Assert.Equal(total - 1, data.getLostMaterials().Count);
		Assert.Equal(held + 1, data.getMaterialNumber(type));
	}

	[Fact]
	public void TransformItemNeedsAllAdditivesAndDropsItOnce()
	{
		Place(Equipment.Type.Transformer);
		// Four swords make one target and three additives.
		for (int i = 0; i < 4; i++) data.addStashItem(Weapon.getInstance(Weapon.Type.Sword, 1));
		Item target = data.getStashItems()[0];
		// Kept so the bonus can be measured after the transform.
		float factor = target.extraFactor;
		EnterShop();
		Run("call GameScene doSwitchPause\nwait 1\nclick \"GameScene/objectLayer/transformer(Clone)\"\nwait 2");
		Run("call GameScene/transformDlg/targetBlock doSetTarget\n" + List + "call GameScene/itemInfoDlg doChoose\nwait 1\ncall GameScene/transformDlg doStart\nwait 1");
		// A target alone is refused; the three additive slots are filled next.
		Assert.Contains("Put in a target item and an additive first.", Run("tree GameScene/alertDlg"));
		Run("call GameScene/alertDlg doOkay\nwait 1");
		for (int i = 0; i < 3; i++)
			Run("call \"GameScene/transformDlg/additiveBlocks " + i + "\" doSetAdditive\n" + List + "call GameScene/itemInfoDlg doChoose\nwait 1");
		Run("call GameScene/transformDlg doStart\nwait 6");
		Assert.Empty(data.getStashItems());
		// The additives are used up and the target lies on the floor as the only lost item, so the
		// stash is empty.
		Assert.Equal(new[] { target }, data.getLostItems());
		Assert.True(target.bTransformed);
		// The bounds sit slightly outside 0.05 and 0.30 to allow for float error.
		Assert.InRange(target.extraFactor - factor, 0.049f, 0.301f);	// +5-30 %
		// Picked up into the depository; a second transform is refused.
		Run("click \"GameScene/objectLayer/CollectableItem(Clone)\"\nwait 1");
		Assert.Equal(new[] { target }, data.getStashItems());
		// The same item, back in the stash, is chosen as the target again.
		Run("call GameScene doSwitchPause\nwait 1\nclick \"GameScene/objectLayer/transformer(Clone)\"\nwait 2\ncall GameScene/transformDlg/targetBlock doSetTarget\n" + List + "call GameScene/itemInfoDlg doChoose\nwait 1");
		Assert.Contains("already been transformed", Run("tree GameScene/alertDlg"));
	}

	[Fact]
	public void DuplicatorProducesChosenMaterialOverTime()
	{
		Equipment eq = Place(Equipment.Type.Duplicator);
		// Holding Wood_1 lets it appear in the material list, and the test picks that block.
		data.increaseMaterial(ItemMaterial.Type.Wood_1, 2);
		EnterShop();
		Run("call GameScene doSwitchPause\nwait 1\nclick \"GameScene/objectLayer/duplicator(Clone)\"\nwait 2");
		Assert.Contains("Choose a Material", Run("tree GameScene/materialListDlg"));
		Run("call \"GameScene/materialListDlg/displayPanel/Material Block 0\" selectMaterial\nwait 1");
		Assert.Equal(ItemMaterial.Type.Wood_1, eq.chosenMaterialType);
		// Nine hours later: two materials (one per 4 h), an hour kept toward the next.
		eq.lastGenerateMaterialTime = eq.lastGenerateMaterialTime.AddHours(-9);
		Run("call GameScene doSwitchPause\nwait 3");
		Assert.Equal(2, data.getLostMaterials().Count);
		// The hour kept is a quarter of the 4 h period, which the machine shows as 25%.
		Assert.Contains("\"25%\"", Run("tree \"GameScene/objectLayer/duplicator(Clone)\""));
		// Twenty hours: at most three, and the hours past them are lost.
		eq.lastGenerateMaterialTime = eq.lastGenerateMaterialTime.AddHours(-20);
		Run("wait 2");
		// The 2 earlier materials plus 3 new ones make 5, even though the kept hour plus 20 gives
		// 21 h, which would cover five.
		Assert.Equal(5, data.getLostMaterials().Count);
		// The progress restarts at 0% because the extra hours were dropped.
		Assert.Contains("\"0%\"", Run("tree \"GameScene/objectLayer/duplicator(Clone)\""));
		Run("click \"GameScene/objectLayer/ItemMaterial(Clone)\"\nwait 1");
		// Starting from 2 Wood_1, one pickup gives 3.
		Assert.Equal(3, data.getMaterialNumber(ItemMaterial.Type.Wood_1));
		Run("call GameScene doSwitchPause\nwait 1\nclick \"GameScene/objectLayer/duplicator(Clone)\"\nwait 2");
		// Once a material is chosen, tapping the machine asks whether to change it instead of
		// opening the list.
		Assert.Contains("Change the material to duplicate?", Run("tree GameScene/confirmDlg"));
	}

	[Fact]
	public void TapCollectsGoldGarbageAndItemsUntilDepositoryIsFull()
	{
		Place(Equipment.Type.Decomposer);
		data.addLostGold(50);
		data.lastGenerateGarbageTime = data.lastGenerateGarbageTime.AddSeconds(-2000);	// 2000 s away: 2 garbages
		for (int i = 0; i < 10; i++) data.addStashItem(Weapon.getInstance(Weapon.Type.Sword, 1));
		Item lost = Weapon.getInstance(Weapon.Type.Sword, 1);
		data.addLostItem(lost);
		EnterShop();
		// Saved gold and new garbage lie on the floor, away from the player's start, until tapped.
		Run("wait 3");
		Assert.Single(data.getLostGolds());
		Assert.Equal(2, data.getGarbages().Count);
		// The value is read before the tap removes a garbage; the money check expects the tapped
		// one to carry this value.
		int value = data.getGarbages()[0].value;
		Run("click \"GameScene/objectLayer/Gold(Clone)\"\nwait 1");
		// The fresh save starts with no money, so the tap adds exactly the 50 saved gold.
		Assert.Equal(50, data.playerData.money);
		Assert.Empty(data.getLostGolds());
		Run("click \"GameScene/objectLayer/Garbage(Clone)\"\nwait 1");
		Assert.Single(data.getGarbages());
		Assert.Equal(50 + value, data.playerData.money);
		// The depository holds 10: the item stays on the floor.
		Run("click \"GameScene/objectLayer/CollectableItem(Clone)\"");
		Assert.Contains("No room for more items!", Run("tree GameScene"));
		// The refused item stays in the lost list, and the stash stays at its limit of 10.
		Assert.Equal(new[] { lost }, data.getLostItems());
		Assert.Equal(10, data.getStashItems().Count);
	}

	[Fact]
	public void RewardVideoGivesGemsUntilNoneLeft()
	{
		// Two hours after the last one was used up, two videos are back.
		data.remainRewardVideo = 0;
		// The time is set relative to now, so the refill is measured against the current clock.
		data.lastGenerateRewardVideoTime = Utils.getNowDate().AddHours(-2);
		EnterShop();
		Run("click GameScene/crystalBall\nwait 2");
		// Each video grants 3 gems and uses up one of the two.
		Assert.Equal(3, data.getGem());
		Assert.Equal(1, data.remainRewardVideo);
		Assert.Contains("3", Run("tree GameScene/playerInfoPanel/lblGem"));
		// Granting gems writes the autosave file into the test's save folder.
		Assert.True(File.Exists(Path.Combine(saveDir, "SavedGames", "Data_AutoSave.gd")));
		// The third tap finds no video left, so the gems stay at 6.
		Run("click GameScene/crystalBall\nwait 2\nclick GameScene/crystalBall");
		Assert.Equal(6, data.getGem());
		Assert.Contains("No video available right now.", Run("tree GameScene"));
	}
}
