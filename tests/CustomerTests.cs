using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CustomerTests : GameTest
{
	// The shop as a player sets it up: a weapon rack holding swords and a checkout counter on the floor. A watchful
	// owner has seen the thief tutorial (which stops the game at the first theft) and trained the Monitor skill.
	Rack OpenShop(int swords = 1, bool bWatchful = true)
	{
		if (bWatchful)
		{
			data.increaseTipCount("THIEF_TUTORIAL");
			data.setSkillData(new Dictionary<PlayerSkill.Type, int> { [PlayerSkill.Type.Monitor] = 10 });
		}
		Rack rack = Rack.getInstance(Equipment.Type.WeaponRack);
		Equipment counter = Equipment.getInstance(Equipment.Type.CheckoutCounter);
		counter.x = 1; counter.y = 1;
		data.addEquipment(rack);
		data.addEquipment(counter);
		for (int i = 0; i < swords; i++) rack.addItem(Weapon.getInstance(Weapon.Type.Sword, 1));
		EnterShop();
		return rack;
	}

	// Waits (game seconds, up to a limit) for a customer in the given state, standing still if asked, and names it
	// "Customer" for the host's paths.
	MonsterSprite WaitForCustomer(Predicate<MonsterSprite> state, bool bStanding = false, int seconds = 600)
	{
		var last = new Dictionary<MonsterSprite, Vector3>();
		for (int i = 0; i < seconds * 5; i++)
		{
			MonsterSprite ms = GameScene.instance.getMonsters().Find(m => state(m) && (!bStanding || last.GetValueOrDefault(m) == m.transform.position));
			if (ms != null) { ms.name = "Customer"; return ms; }
			foreach (MonsterSprite m in GameScene.instance.getMonsters()) last[m] = m.transform.position;
			Run("wait 0.2");
		}
		throw new Exception("no customer came");
	}

	// A customer who was walking in when the player last left the shop.
	static Monster Returning(Monster m)
	{
		m.status = Monster.Status.Coming;
		m.shopPosition = new Vector3(0, -3.4f, 0);
		TempData.instance.addPresentedMonster(m);
		return m;
	}

	static int Total(string key) => (int)data.toJSON()[key];

	// A customer was carrying a sword to the counter when the player last left the shop.
	MonsterSprite CustomerAtTheCounter()
	{
		Monster m = Returning(GameManager.createNewMonsterData(0));
		m.status = Monster.Status.CheckOut;
		m.chosenItems.Add(Weapon.getInstance(Weapon.Type.Sword, 1));
		m.increaseMoney(1000);
		OpenShop(0);
		return WaitForCustomer(x => x.dataobj == m && x.isWaitingResponse(), false, 60);
	}

	[Fact]
	public void SellAnItemToACustomerAtTheCounter()
	{
		MonsterSprite ms = CustomerAtTheCounter();
		Item sword = ms.dataobj.chosenItems[0];
		// The item sells at its price times the counter's selling factor.
		int price = Mathf.RoundToInt(sword.getAcutalPrice() * data.getEquipments(Equipment.Type.CheckoutCounter)[0].getCheckoutCounterSellingFactor());
		int wallet = ms.dataobj.money, reviews = data.getReviews().Count;

		// The player walks to the counter and serves the customer (tapping again if another customer took the tap).
		for (int i = 0; i < 100 && !Run("tree GameScene/monsterLayer/Player").Contains("Thank you!"); i++)
			Run((i % 25 == 0 && ms.isWaitingResponse() ? "click GameScene/monsterLayer/Customer\n" : "") + "wait 0.2");
		Assert.Contains("Thank you!", Run("tree GameScene/monsterLayer/Player"));
		Assert.Equal(price, data.playerData.money);
		Assert.Equal(wallet - price, ms.dataobj.money);
		Assert.Equal(1, data.getTotalSoldWeapons());
		Assert.Equal(reviews + 1, data.getReviews().Count);
		Assert.Empty(ms.dataobj.chosenItems);
	}

	[Fact]
	public void ACustomerLeftWaitingComplains()
	{
		MonsterSprite ms = CustomerAtTheCounter();
		Item sword = ms.dataobj.chosenItems[0];
		// After 20 s unserved it gives a bad review and drops the sword.
		Run("wait 30");
		Assert.Contains(data.getReviews(), r => r.score == Review.Score.Bad || r.score == Review.Score.Poor);
		Assert.True(data.getLostItems().Contains(sword) || sword.rack != null || data.getStashItems().Contains(sword));
		Assert.Equal(0, data.playerData.money);
	}

	[Fact]
	public void InviteAPasserByAndRecommendAnItem()
	{
		OpenShop();
		data.addStashItem(Weapon.getInstance(Weapon.Type.Sword, 1));
		// An invitation works 40% of the time: the player keeps asking passers-by walking on until one turns back.
		for (int i = 0; i < 30 && Total("totalInvitedCustomers") == 0; i++)
		{
			MonsterSprite guest = WaitForCustomer(m => m.dataobj.status == Monster.Status.Leaving && !m.dataobj.bVisistedShop);
			Run("click GameScene/monsterLayer/Customer\nwait 6");
			guest.name = "Asked";
		}
		Assert.Equal(1, Total("totalInvitedCustomers"));

		// A recommendation is heard 30% of the time; then the game pauses on the list of the shop's items.
		for (int i = 0; i < 30 && !GameScene.instance.isPaused(); i++)
		{
			MonsterSprite ms = WaitForCustomer(m => m.isShopping() && Utils.isPosInsideArea(m.getFootPos(), GameScene.instance.gridArea), true);
			Run("click GameScene/monsterLayer/Customer\nwait 5");
			ms.name = "Asked";
		}
		Assert.Contains("Recommend an Item", Run("tree GameScene/itemListDlg"));
		MonsterSprite shopper = GameScene.instance.waitingRecommendMonster;
		shopper.name = "Shopper";
		Run("call \"GameScene/itemListDlg/displayPanel/Item Block\" selectItem\nwait 1\ncall GameScene/itemInfoDlg doChoose\nwait 0.5");
		Assert.Equal(1, Total("totalRecommendItems"));
		Assert.Contains("Thanks", Run("tree GameScene/monsterLayer/Shopper"));
		Assert.NotEmpty(shopper.dataobj.chosenItems);
	}

	[Fact]
	public void CloseAndOpenTheShop()
	{
		OpenShop();
		MonsterSprite ms = WaitForCustomer(m => m.isInShop());
		Assert.Contains("Close the shop?", Run("click GameScene/switcher\nwait 1\ntree GameScene/confirmDlg"));
		Run("call GameScene/confirmDlg doOkay\nwait 0.1");
		Assert.True(TempData.instance.bShopClosed);
		Assert.Equal(Monster.Status.Leaving, ms.dataobj.status);
		Run("wait 5");
		Assert.Equal(-0.43f, GameScene.instance.leftDoor.transform.position.x, 0.01f);

		Assert.Contains("Open the shop?", Run("click GameScene/switcher\nwait 1\ntree GameScene/confirmDlg"));
		Run("call GameScene/confirmDlg doOkay\nwait 5.1");
		Assert.False(TempData.instance.bShopClosed);
		Assert.Equal(-1.1f, GameScene.instance.leftDoor.transform.position.x, 0.01f);
	}

	[Fact]
	public void RunAPromotion()
	{
		EnterShop();
		// Costs 30 gold a player level: refused while short of it.
		Assert.Contains("30", Run("click GameScene/adBoard\nwait 1\ntree GameScene/confirmDlg"));
		Assert.Contains("Not enough gold", Run("call GameScene/confirmDlg doOkay\nwait 1\ntree GameScene/alertDlg"));
		Assert.False(data.isInPromotion());

		data.playerData.increaseMoney(100);
		Run("call GameScene/alertDlg doClose\nwait 1\nclick GameScene/adBoard\nwait 1\ncall GameScene/confirmDlg doOkay\nwait 1");
		Assert.Equal(70, data.playerData.money);
		Assert.True(data.isInPromotion());
		Run("wait 9");
		Assert.Equal(0, data.remainPromotionMonsterWaves);
		Assert.Contains("already running", Run("click GameScene/adBoard\nwait 1\ntree GameScene/alertDlg"));
	}

	[Fact]
	public void CatchAThief()
	{
		Returning(GameManager.createNewMonsterData(0)).bThief = true;
		Rack rack = OpenShop(3, false);
		// The first theft stops the game for the thief tutorial; a tap on the thief catches it.
		MonsterSprite thief = WaitForCustomer(m => m.isStealing());
		Item stolen = thief.dataobj.stolenItem;
		Assert.DoesNotContain(stolen, rack.getItems());
		Assert.Contains("That customer is a thief!", Run("wait 5\ntree GameScene/tutorial"));
		Assert.True(GameScene.instance.isPaused());
		Run("click GameScene/monsterLayer/Customer\nwait 1");
		Assert.False(thief.isStealing());
		// The stolen item drops on the floor (the player may already have picked it up).
		Assert.True(data.getLostItems().Contains(stolen) || stolen.rack != null || data.getStashItems().Contains(stolen));
		Assert.False(GameScene.instance.isPaused());

		// Later thieves are caught in play and counted.
		Run("call GameScene doMap\nwait 2");
		Returning(GameManager.createNewMonsterData(0)).bThief = true;
		Run("call MapScene doBack\nwait 2");
		thief = WaitForCustomer(m => m.isStealing());
		Run("click GameScene/monsterLayer/Customer\nwait 1");
		Assert.False(thief.isStealing());
		Assert.Equal(1, Total("totalCatchedThieves"));
	}

	// A level-10 customer with a worn sword and money to spare was heading in when the player last left the shop,
	// which has only the given machine. The customer waits at it; the player answers and picks the sword.
	Weapon ServeAt(Equipment.Type machine)
	{
		Monster m = GameManager.createNewMonsterData(0);
		m.assignLevel(10);
		Weapon sword = Weapon.getInstance(Weapon.Type.Sword, 1);
		sword.durability = 500;
		m.feedItem(sword);
		m.increaseMoney(10000);
		Returning(m);
		Equipment eq = Equipment.getInstance(machine);
		eq.x = 1; eq.y = 1;
		data.addEquipment(eq);
		EnterShop();
		WaitForCustomer(x => x.isWaitingResponse(), false, 60);
		Assert.Contains("Sword", Run("click GameScene/monsterLayer/Customer\nwait 3\ntree GameScene/monsterEqDlg"));
		Assert.True(GameScene.instance.isPaused());
		Run("call \"GameScene/monsterEqDlg/displayPanel/Item Block\" selectItem\nwait 1");
		return sword;
	}

	void GiveMaterials(int count)
	{
		foreach (ItemMaterial.Type t in Enum.GetValues(typeof(ItemMaterial.Type))) data.increaseMaterial(t, count);
	}

	[Fact]
	public void EnchantACustomersItem()
	{
		Weapon sword = ServeAt(Equipment.Type.Enchanter);
		int wallet = sword.owner.money, cost = sword.getEnchantCost(), attrs = sword.attrList.Count, need = sword.getEnchantMaterialNumber();
		Run("call GameScene/itemInfoDlg doEnchant\nwait 1");
		string block = "\"GameScene/enchantItemDlg/displayPanel/templateBlock(Clone)\"";
		// Without the material the enchantment is refused.
		data.clearMaterials();
		Assert.Contains("Not enough materials", Run("call " + block + " doSelectAttr\nwait 1\ncall GameScene/confirmDlg doOkay\nwait 1\ntree GameScene/alertDlg"));
		Assert.Equal(attrs, sword.attrList.Count);

		GiveMaterials(5);
		Assert.Contains("Critical hit chance", Run("call GameScene/alertDlg doClose\nwait 1\ncall " + block + " doSelectAttr\nwait 1\ntree GameScene/confirmDlg"));
		Run("call GameScene/confirmDlg doOkay\nwait 8");
		Assert.Equal(attrs + 1, sword.attrList.Count);
		Assert.Equal(wallet - cost, sword.owner.money);
		Assert.Equal(cost, data.playerData.money);
		Assert.Equal(5 - need, data.getMaterialNumber(ItemAttr.getRequiredMaterialType(sword.attrList[attrs].type)));
		Assert.Equal(1, Total("totalEnchantCount"));
	}

	[Fact]
	public void RepairACustomersItem()
	{
		Weapon sword = ServeAt(Equipment.Type.Repairer);
		int wallet = sword.owner.money, cost = sword.getRepairCost();
		Run("call GameScene/itemInfoDlg doRepair\nwait 8");
		Assert.Equal(sword.maxDurability, sword.durability);
		Assert.Equal(wallet - cost, sword.owner.money);
		Assert.Equal(cost, data.playerData.money);
		Assert.Equal(1, Total("totalRepairCount"));
	}

	[Fact]
	public void UpgradeACustomersItem()
	{
		Weapon sword = ServeAt(Equipment.Type.Upgrader);
		int wallet = sword.owner.money, cost = sword.getUpgradeCost();
		// The materials are checked once the player agrees.
		data.clearMaterials();
		Assert.Contains("Upgrade this item?", Run("call GameScene/itemInfoDlg doUpgrade\nwait 1\ntree GameScene/confirmDlg"));
		Assert.Contains("Not enough materials", Run("call GameScene/confirmDlg doOkay\nwait 1\ntree GameScene/alertDlg"));

		GiveMaterials(50);
		Run("call GameScene/alertDlg doClose\nwait 1\ncall GameScene/itemInfoDlg doUpgrade\nwait 1\ncall GameScene/confirmDlg doOkay\nwait 8");
		Assert.Equal(2, sword.level);
		Assert.Equal(wallet - cost, sword.owner.money);
		Assert.Equal(cost, data.playerData.money);
		Assert.Equal(1, Total("totalUpgradeCount"));
	}
}
