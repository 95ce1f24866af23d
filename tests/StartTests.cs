/*
 * Checks a fresh start in the first area, with its opening balance, level, price and tutorial
 * step. It also checks the first buy, the save file written on quit, and that the language option
 * picks the panel titles.
 */
using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void OpensTheFirstAreaBuysACarAndSavesOnQuit()
    {
        using Play play = new Play();
        Assert.StartsWith("== A1_Main ==", play.Screen);
        Assert.Contains("Coins: 1.00K", play.Screen);
        Assert.Contains("Level: 1", play.Screen);
        Assert.Contains("CarPrice: 100", play.Screen);
        Assert.Contains("Tutorial: CarPurchase", play.Screen);

        play.Do("click BuyButton", "wait 1");
        Assert.Contains("Coins: 900", play.Screen);
        Assert.Contains("spots: 0:L0 1:-", play.Screen);

        // Quit answers "bye" and writes A1_Main.sav into the play's data folder.
        Assert.Equal("bye", play.Do("quit"));
        Assert.True(File.Exists(Path.Combine(play.Data, "A1_Main.sav")));
    }

    [Fact]
    public void LanguageOptionPicksThePanelTitles()
    {
        using Play play = new Play(2);
        // With zero coins, the buy opens the free car popup, whose title is in zh-Hant for
        // language index 2.
        GameController.Instance.CurrCurrency = 0;
        Assert.Contains("titles: FreeCarPopup title (zh-Hant)", play.Do("click BuyButton"));
    }
}
