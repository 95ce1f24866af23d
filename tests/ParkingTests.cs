/*
 * Checks the parking spots. Buying fills the first free spot at a price that grows with each
 * purchase. Dragging one car onto another of the same level merges them, dragging onto a free spot
 * moves the car, and dragging onto another level swaps the two. Selling pays half the price, and
 * the last car cannot be sold. The shop price formula and its capped discount are checked
 * directly.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ParkingTests
{
    [Fact]
    public void BuyTakesThePriceFillsTheFirstFreeSpotAndIsRefusedWhenFullOrShort()
    {
        using Play play = new Play().PastTutorial();
        // After the tutorial's two L0 buys the price is 100 x 1.07 x 1.07, about 114.5, shown as
        // 114.
        Assert.Contains("CarPrice: 114\n", play.Screen);
        Assert.Contains("offer: buy L0", play.Screen);

        play.Do("click BuyButton", "wait 1");
        Assert.Contains("Coins: 678\n", play.Screen);
        // A third L0 buy makes it 100 x 1.07^3, about 122.5, shown as 122.
        Assert.Contains("CarPrice: 122\n", play.Screen);
        Assert.Contains("spots: 0:L0 1:L1 racing 2:-", play.Screen);

        play.Do("click BuyButton", "click BuyButton", "wait 1", "click BuyButton");
        // Two more buys fill spots 2 and 3. The next buy is refused with a notification and
        // charges nothing.
        Assert.Contains("Notification: No more space", play.Screen);
        Assert.Contains("Coins: 424\n", play.Screen);

        play.Do("drag 3 2", "wait 1");
        GameController.Instance.CurrCurrency = 100;
        play.Do("click BuyButton");
        // Merging frees a spot, but with only 100 coins the buy opens the free car popup instead,
        // and coins and spots stay as they were.
        Assert.Contains("popups: FreeCarPopup", play.Screen);
        Assert.Contains("2:L1 3:-", play.Screen);
        Assert.Contains("Coins: 100\n", play.Screen);
    }

    [Fact]
    public void MergeLeavesTheNextLevelInTheTargetSpotAndShowsANewLevel()
    {
        using Play play = new Play().PastTutorial();
        play.Do("click BuyButton", "click BuyButton", "wait 1", "drag 2 0", "wait 1");
        // Dragging spot 2 onto spot 0 merges the cars: the L1 lands in spot 0, the target, and
        // spot 2 empties.
        Assert.Contains("spots: 0:L1 1:L1 racing 2:-", play.Screen);
        Assert.Contains("popups: \n", play.Screen);
        // Each merge gives one experience point, so the tutorial's merge and this one make 2.
        Assert.Equal(2, GameController.Instance.CurrExp);

        play.Do("click BuyButton", "click BuyButton", "wait 1", "drag 3 2", "wait 1", "drag 2 0", "wait 1");
        Assert.Contains("spots: 0:L2 1:L1 racing 2:- 3:-", play.Screen);
        Assert.Contains("popups: UnlockPopup", play.Screen);
        // The first L2 counts as a new level: the popup numbers it 3 while its sprite shows L2.
        Assert.Contains("UnlockedLevel: 3", play.Screen);
        Assert.Equal("iso L2", Engine.Objects.First(o => o.name == "UnlockedCar").GetComponent<Image>().sprite.name);
        Assert.Equal(4, GameController.Instance.CurrExp);
        // The merge count and the unlock count for each level are kept in PlayerPrefs.
        Assert.Equal(4, PlayerPrefs.GetInt("Stat_CarMerged"));
        Assert.Equal(1, PlayerPrefs.GetInt("Stat_CarUnlockedOfLevel_3"));
    }

    [Fact]
    public void DragOntoAFreeSpotMovesAndOntoAnotherLevelSwaps()
    {
        using Play play = new Play().PastTutorial();
        play.Do("click BuyButton", "click BuyButton", "wait 1", "drag 2 0", "wait 1", "click BuyButton", "wait 1");
        Assert.Contains("spots: 0:L1 1:L1 racing 2:L0 3:-", play.Screen);

        play.Do("drag 2 3", "wait 1");
        // An L0 dragged onto the free spot 3 moves there.
        Assert.Contains("spots: 0:L1 1:L1 racing 2:- 3:L0", play.Screen);

        play.Do("drag 3 0", "wait 1");
        // An L0 dragged onto the L1 in spot 0 swaps places with it.
        Assert.Contains("spots: 0:L0 1:L1 racing 2:- 3:L1", play.Screen);
    }

    [Fact]
    public void SellPaysHalfThePriceAndTheLastCarCannotBeSold()
    {
        using (Play play = new Play().PastTutorial())
        {
            play.Do("click BuyButton", "click BuyButton", "wait 1", "drag 2 0", "wait 1");
            Assert.Contains("Coins: 556\n", play.Screen);
            play.Do("drag 0 sell", "wait 1");
            // Selling the L1 pays 150, half of the 300 the shop asks for an L1.
            Assert.Contains("Coins: 706\n", play.Screen);
            Assert.Contains("spots: 0:- 1:L1 racing 2:-", play.Screen);
        }

        string[] messages = { "Can't sell your last Dargon", "不能卖掉你最后的龙", "不能賣掉妳最後的龍" };
        // Each language index gives its own refusal text. Setting WatchedTutorial to 1 skips the
        // tutorial, so the single car bought is the last one.
        for (int lang = 0; lang < 3; lang++)
        {
            using Play play = new Play(lang);
            GameController.Instance.WatchedTutorial = 1;
            play.Do("wait 1", "click BuyButton", "wait 1", "drag 0 sell");
            Assert.Contains("CantSell: " + messages[lang], play.Screen);
            Assert.Contains("spots: 0:L0 1:-", play.Screen);
        }
    }

    [Fact]
    public void ShopPriceGrowsPerPurchaseByLevelAndItsDiscountStopsAtTenPercent()
    {
        using Play play = new Play();
        GameController game = GameController.Instance;
        game.carsBought[0] = 2;
        game.carsBought[2] = 2;
        // The price is the level's base times its growth rate, raised to the number of cars
        // bought: 100 and 1.07 for level 0, 900 and 1.15 for level 2.
        Assert.Equal(100 * 1.07 * 1.07, game.GetShopCarPrice(0).value, 0.01);
        Assert.Equal(900 * 1.15 * 1.15, game.GetShopCarPrice(2).value, 0.01);

        game.carDiscountCounter[2] = 1;
        // A discount counter of 1 takes 10% off, and a counter of 5 takes no more.
        Assert.Equal(900 * 1.15 * 1.15 * 0.9, game.GetShopCarPrice(2).value, 0.01);
        game.carDiscountCounter[2] = 5;
        Assert.Equal(900 * 1.15 * 1.15 * 0.9, game.GetShopCarPrice(2).value, 0.01);
    }
}
