// The market's gem shop, material shop, pawnshop and tavern, its passers-by and the way back.
using System.Linq;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// Each test drives the market through command scripts passed to Run, then checks both the shared
/// data object and the text of the printed scene tree.
/// </summary>
public class MarketTests : GameTest
{
	/// <summary>
	/// Presses Okay on the market's confirm dialog and waits a second; purchase calls append it so
	/// the purchase has finished before the next command or assertion.
	/// </summary>
	const string Confirm = "call MarketScene/confirmDlg doOkay\nwait 1\n";

	/// <summary>
	/// Gems are added after the shop is entered but before the market opens, and the two-second
	/// wait lets the scene change finish before any market object is looked up.
	/// </summary>
	void EnterMarket(int gems)
	{
		EnterShop();
		data.increaseGem(gems);
		Run("call GameScene doMarket\nwait 2");
	}

	/// <summary>
	/// The alert's tree text is captured before doOkay dismisses it, so the message can still be
	/// asserted while the closed dialog no longer blocks later taps.
	/// </summary>
	string Alert() => Run("tree MarketScene/alertDlg") + Run("call MarketScene/alertDlg doOkay\nwait 1");

	[Fact]
	public void GemShopPurchaseFailsUnpaidAndAnApprovedGemPackAddsGems()
	{
		EnterMarket(0);
		Run("click MarketScene/gemShop/area\nwait 1");
		Assert.Contains("Product Full Version", Run("tree MarketScene/iapDlg"));

		// No purchase has been approved at this point, so buying the full version ends in the
		// failure alert and bFullVersion stays false.
		Run("call \"MarketScene/iapDlg/displayPanel/Product Full Version/Button\" doClickProduct\nwait 1\n" + Confirm);
		Assert.Contains("The purchase failed.", Alert());
		Assert.False(data.bFullVersion);

		// Approving the next purchase lets the gem pack through: it grants 40 gems, leaves the
		// full-version flag alone and updates the gem label in the player info panel.
		StandInStore.approveNextPurchase = true;
		Run("call \"MarketScene/iapDlg/displayPanel/Product Gem 2/Button\" doClickProduct\nwait 1\n" + Confirm);
		Assert.Contains("You got 40 gems.", Alert());
		Assert.Equal(40, data.getGem());
		Assert.False(data.bFullVersion);
		Assert.Contains("lblGem [Text, Runner] \"40\"", Run("tree MarketScene/playerInfoPanel"));
	}

	[Fact]
	public void MaterialShopNeedsEnoughGemsAndRefillsEveryTwoHours()
	{
		EnterMarket(0);
		// The product and the current stock are read before buying, because the bought product
		// leaves the list afterwards.
		MaterialProduct p = data.getMaterialProducts()[0];
		int before = data.getMaterialNumber(p.type);
		string buy = "call \"MarketScene/exMatDlg/displayPanel/Product 1/Button\" doClickProduct\nwait 1\n" + Confirm;
		// With zero gems the purchase is refused, and the list still holds three products.
		Run("click MarketScene/materialShop/area\nwait 1\n" + buy);
		Assert.Contains("Not enough gems!", Alert());
		Assert.Equal(3, data.getMaterialProducts().Count);

		// Exactly the product's price is added, so the purchase brings the balance back to zero: 0
		// + p.gems - p.gems = 0.
		data.increaseGem(p.gems);
		Run(buy);
		Assert.Equal(0, data.getGem());
		Assert.Equal(before + p.amount, data.getMaterialNumber(p.type));
		// After the sale the product is gone from the data, the dialog has no third row, and the
		// crate no longer shows paper.
		Assert.DoesNotContain(p, data.getMaterialProducts());
		Assert.DoesNotContain("Product 3", Run("tree MarketScene/exMatDlg"));
		Assert.DoesNotContain("paper", Run("tree \"MarketScene/materialCrates 2\""));

		// Two hours later the market has a new product in the empty crate.
		data.lastGenerateMaterialProductTime = data.lastGenerateMaterialProductTime.AddSeconds(-7200);
		// The dialog is closed and the market is left and entered again, and the refill to three
		// products is checked only after that re-entry.
		Run("call MarketScene/exMatDlg hide\nwait 1\ncall MarketScene doBack\nwait 2\ncall GameScene doMarket\nwait 2");
		Assert.Equal(3, data.getMaterialProducts().Count);
		Assert.Contains("paper", Run("tree \"MarketScene/materialCrates 2\""));
	}

	[Fact]
	public void PawnshopExchangesGemsForGold()
	{
		// Starting with 60 gems, product 2 costs 50 and gives 6000 gold, leaving 10 gems; product
		// 3 is then refused, and neither gems nor money change.
		EnterMarket(60);
		// The {0} slot takes the product number in string.Format.
		string buy = "call \"MarketScene/exGoldDlg/displayPanel/Product {0}/Button\" doClickProduct\nwait 1\n" + Confirm;
		Run("click MarketScene/pawnshop/area\nwait 1\n" + string.Format(buy, 2));
		Assert.Equal(10, data.getGem());
		Assert.Equal(6000, data.playerData.money);

		Run(string.Format(buy, 3));
		Assert.Contains("Not enough gems!", Alert());
		Assert.Equal(10, data.getGem());
		Assert.Equal(6000, data.playerData.money);
	}

	[Fact]
	public void TavernHiresForItsPriceAndRefreshesForOneGem()
	{
		EnterMarket(0);
		Monster m = data.getTavernMonsters()[0];
		// This mirrors the tavern's hire cost: 200 gems for a super monster, 30 for a stronger
		// one, 5 otherwise. The expected confirm text is built from it.
		int price = m.isSuper() ? 200 : m.isStronger() ? 30 : 5;
		// Opens the tavern and taps the Level of the first cloned monster block; with no gems the
		// hire is refused and no customer is added.
		string hire = "click MarketScene/tavern/area\nwait 1\ncall \"MarketScene/tavernDlg/displayPanel/templateBlock(Clone)/Level\" doClickMonsterBlock\nwait 1\n";
		Assert.Contains("Invite this monster for " + price + " gems?", Run(hire + "tree MarketScene/confirmDlg"));
		Run(Confirm);
		Assert.Contains("Not enough gems!", Alert());
		Assert.Empty(data.getCustomers());

		// Adding price + 1 gems leaves exactly one gem after the hire, which pays for the one-gem
		// refresh further down.
		data.increaseGem(price + 1);
		// The substring drops the tavern click and keeps only the block tap, and the confirm's
		// wait is shortened to 0.5 seconds.
		Run(hire.Substring(hire.IndexOf("call")) + Confirm.Replace("wait 1", "wait 0.5"));
		// The hired monster becomes the only customer, the tavern drops from three monsters to
		// two, and an Invited Monster appears in the monster layer.
		Assert.Equal(new[] { m }, data.getCustomers());
		Assert.Equal(1, data.getGem());
		Assert.Equal(2, data.getTavernMonsters().Count);
		Assert.Contains("Invited Monster", Run("tree MarketScene/monsterLayer"));

		// A refresh costs the last gem and restores three monsters, none of them the one just
		// hired.
		Run("wait 2\nclick MarketScene/tavern/area\nwait 1\ncall MarketScene/tavernDlg doRefresh\nwait 1\n" + Confirm);
		Assert.Equal(0, data.getGem());
		Assert.Equal(3, data.getTavernMonsters().Count);
		Assert.DoesNotContain(m, data.getTavernMonsters());

		// a refresh while the blocks still appear one by one shows only the new three
		data.increaseGem(2);
		// With two gems, two refreshes are paid 0.35 seconds apart, the second while the first
		// one's blocks are still appearing; the panel must end with exactly three children.
		Run("call MarketScene/tavernDlg doRefresh\nwait 0.5\ncall MarketScene/confirmDlg doOkay\nwait 0.35\n"
			+ "call MarketScene/tavernDlg doRefresh\nwait 0.35\n" + Confirm + "wait 1");
		Assert.Equal(0, data.getGem());
		Assert.Equal(3, Commands.Find("MarketScene/tavernDlg/displayPanel").transform.childCount);
	}

	[Fact]
	public void TavernRefusesAFullCustomerListAndRefreshesItselfAfterFourHours()
	{
		// The customer list is filled up to 30 so that the hire below hits the limit.
		EnterShop();
		while (data.getCustomers().Count < 30) data.addCustomer(GameManager.createNewMonsterData());
		data.increaseGem(200);
		// Moving the last refresh back 14400 seconds (four hours) makes the tavern replace every
		// monster when it opens, and the countdown restarts at 04:00:00.
		data.lastRefreshTavernTime = data.lastRefreshTavernTime.AddSeconds(-14400);
		// ToList copies the current monsters so they can be compared after the replacement.
		var old = data.getTavernMonsters().ToList();
		Run("call GameScene doMarket\nwait 2\nclick MarketScene/tavern/area\nwait 2");
		Assert.Empty(old.Intersect(data.getTavernMonsters()));
		Assert.Contains("\"04:00:00\"", Run("tree MarketScene/tavernDlg/lblRefreshTimeValue"));

		// 200 gems covers even a super monster's price, so the refusal comes from the full
		// customer list; gems and the tavern's three monsters stay as they were.
		Run("call \"MarketScene/tavernDlg/displayPanel/templateBlock(Clone)/Level\" doClickMonsterBlock\nwait 1\n" + Confirm);
		Assert.Contains("maximum number of customers", Alert());
		Assert.Equal(200, data.getGem());
		Assert.Equal(3, data.getTavernMonsters().Count);
	}

	[Fact]
	public void PassersByWalkAcrossAndBackLeadsToTheShop()
	{
		EnterMarket(0);
		// The player walks to a shop and stays there.
		Assert.Contains("Player [Player", Run("click MarketScene/tavern/area\nwait 3\ncall MarketScene/tavernDlg hide\ntree MarketScene/monsterLayer"));
		// Those placed at the start have left by then; new ones keep coming from the sides.
		Run("wait 20");
		// Waits one second up to ten times and passes once any of those trees shows an Orc sprite.
		Assert.Contains(Enumerable.Range(0, 10), i => Run("wait 1\ntree MarketScene/monsterLayer").Contains("Orc [MonsterSprite"));

		// doBack returns to GameScene and removes the market from the tree.
		Run("call MarketScene doBack\nwait 2");
		Assert.Contains("GameScene [GameScene]", Run("tree"));
		Assert.DoesNotContain("MarketScene", Run("tree"));
	}

	[Fact]
	public void TutorialOpensOnlyTheTavernAndLetsThePlayerBackAtStep56()
	{
		// Tutorial state 40 with the opening story already marked as triggered starts play partway
		// into the tutorial.
		data.tutorialState = 40;
		data.setStoryTriggered(StoryView.Index.Begin);
		while (data.getTavernMonsters()[0].isSuper()) data.generateTavernMonsters();	// the 30 gems given pay for any other
		// During the tutorial the gem shop answers "Not available right now." without opening its
		// dialog, and doBack keeps the player in the market.
		Run("call MainScene doPlay\nwait 2\ncall GameScene doMarket\nwait 3\nclick MarketScene/gemShop/area\nwait 0.5");
		Assert.Contains("Not available right now.", Run("tree MarketScene"));
		Assert.DoesNotContain("iapDlg", Run("tree MarketScene"));
		Run("call MarketScene doBack\nwait 1");
		Assert.Contains("MarketScene [MarketScene]", Run("tree"));

		// The player taps the teacher until the step moves on (a first tap only completes a line being typed).
		Tutorial t = Commands.Find("MarketScene/tutorial").GetComponent<Tutorial>();
		// Calls doShowNextTutorial at most five times, a second apart, stopping as soon as the
		// state reaches the step, so a stalled tutorial cannot loop forever.
		void tapTo(int step) { for (int i = 0; i < 5 && t.state < step; i++) Run("call MarketScene/tutorial doShowNextTutorial\nwait 1"); }
		tapTo(51);
		Run("click MarketScene/tavern/area\nwait 2");
		tapTo(54);
		Assert.Equal(30, data.getGem());
		// The first tavern monster is not super, so its price of at most 30 is covered by the 30
		// gems checked above.
		Run("call \"MarketScene/tavernDlg/displayPanel/templateBlock(Clone)/Level\" doClickMonsterBlock\nwait 1\n" + Confirm + "wait 1");
		tapTo(56);
		Assert.Equal(56, data.tutorialState);
		// At step 56 leaving is allowed: the state moves to 57, the hired monster is the one
		// customer, and GameScene is shown again.
		Run("call MarketScene doBack\nwait 2");
		Assert.Equal(57, data.tutorialState);
		Assert.Single(data.getCustomers());
		Assert.Contains("GameScene [GameScene]", Run("tree"));
	}
}
