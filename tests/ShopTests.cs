/*
 * Checks the shop, which appears once car level 5 is unlocked. It lists a buy button for each
 * unlocked level and charges the price shown. When a price is out of reach, it offers the free car
 * for an ad instead.
 */
using Xunit;

public class ShopTests
{
    [Fact]
    public void FromCarLevelFiveTheShopSellsEachUnlockedLevel()
    {
        using Play play = new Play().PastTutorial();
        GameController gc = GameController.Instance;
        // Before car level 5 the shop button is hidden.
        Assert.DoesNotContain("ShopButton", play.Screen);
        gc.UnlockCar(5, false);
        play.Do("click ShopButton");
        Assert.Contains("popups: ShopPopup", play.Screen);
        Assert.Contains("ShopPrice1: 300\nShopPrice5: 24.30K", play.Screen);
        // Only levels 0, 1 and 5 get buttons: the tutorial unlocked 0 and 1, and 5 is unlocked
        // here.
        Assert.Contains("ShopBuy0 ShopBuy1 ShopBuy5 CloseShop", play.Screen);

        double before = Play.Coins();
        play.Do("click ShopBuy1");
        Assert.Equal(before - 300, Play.Coins());
        // The bought car fills spot 0, the first free one.
        Assert.Contains("spots: 0:L1 1:L1 racing 2:-", play.Screen);
        Assert.Contains("ShopPrice1: 345", play.Screen); // 300 x 1.15

        // 24.30K is out of reach: the free offer, and the shop closes after the free car.
        play.Do("click ShopBuy5", "click WatchAdButton", "wait 1");
        // The free car lands wrapped in spot 2 at the shop's level, L5.
        Assert.Contains("2:L5 wrapped", play.Screen);
        Assert.Contains("popups: RateUsPrompt\n", play.Screen);
        Assert.Contains("popups: \n", play.Do("click CloseRateUs", "click ShopButton", "click CloseShop"));
    }
}
