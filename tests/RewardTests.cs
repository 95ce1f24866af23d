/*
 * Checks the free rewards: the gift car offered for an ad when coins run short, and how a wrapped
 * gift opens. It also covers the crates that drop every 90 seconds after the tutorial, the free
 * coin buttons from level 3, and when the rate-us prompt shows. Broke() starts past the tutorial
 * with the balance set to zero, so every buy click opens the free car offer.
 */
using Xunit;

public class RewardTests
{
    /// <summary>Past the tutorial (an L1 car racing from spot 1) with no coins left.</summary>
    private static Play Broke()
    {
        Play play = new Play().PastTutorial();
        GameController.Instance.CurrCurrency = 0;
        return play;
    }

    [Fact]
    public void ShortOfCoinsTheBuyButtonOffersAGiftCarForAnAd()
    {
        using Play play = Broke();
        play.Do("ads off", "click BuyButton", "click WatchAdButton", "wait 1");
        Assert.Contains("popups: FreeCarPopup", play.Screen);
        // With ads off, watching fails: the popup stays open and no car arrives.
        Assert.Contains("spots: 0:- 1:L1 racing 2:-", play.Screen);

        play.Do("click CloseFreeCar", "click CloseRateUs", "ads on", "click BuyButton", "click WatchAdButton");
        // With ads on, the gift lands wrapped in the first free spot, and the popup is gone within
        // a second.
        Assert.Contains("spots: 0:L0 wrapped 1:L1 racing 2:-", play.Screen);
        Assert.DoesNotContain("FreeCarPopup", play.Do("wait 1"));
    }

    [Fact]
    public void AGiftOpensWhenTappedOrByItselfAndOnlyThenMoves()
    {
        using Play play = Broke();
        play.Do("click BuyButton", "click WatchAdButton", "wait 1", "click CloseRateUs", "drag 0 2");
        // A wrapped car cannot be dragged, so it stays in spot 0.
        Assert.Contains("0:L0 wrapped 1:L1 racing 2:-", play.Screen);
        play.Do("tap 0", "wait 1.2", "drag 0 2");
        // A tap opens it, and after 1.2 s it can be moved.
        Assert.Contains("0:- 1:L1 racing 2:L0 3:-", play.Screen);

        // Untouched, it opens 5 to 7.5 s after it came, then after 0.25 to 2 s more and its 1.125 s animation.
        play.Do("click BuyButton", "click WatchAdButton", "wait 6");
        Assert.Contains("0:L0 wrapped", play.Screen);
        // By 11 s it is open, past the latest case of 7.5 + 2 + 1.125 = 10.625 s.
        Assert.Contains("0:L0 1:L1 racing 2:L0", play.Do("wait 5"));
    }

    [Fact]
    public void CratesDropEveryNinetySecondsOnceTheTutorialIsDone()
    {
        using Play play = new Play();
        // No crate comes during the tutorial, even after 95 s.
        Assert.Contains("spots: 0:- 1:- 2:- 3:-", play.Do("wait 95"));
        // Once the tutorial is done, a crate waits wrapped in spot 0.
        Assert.Contains("0:L0 wrapped", play.PastTutorial().Screen);

        play.Do("tap 0", "wait 1.2", "drag 0 2", "wait 85");
        Assert.Contains("0:- 1:L1 racing 2:L0 3:-", play.Screen);
        // At 85 s there is still no new crate. Five seconds more brings one into spot 0, the first
        // free spot.
        Assert.Contains("0:L0 wrapped 1:L1 racing 2:L0", play.Do("wait 5"));
    }

    [Fact]
    public void FromLevelThreeTheRewardButtonGivesFreeCoins()
    {
        using Play play = new Play().PastTutorial();
        GameController gc = GameController.Instance;
        // Below level 3 no reward button shows.
        Assert.DoesNotContain("RewardButton", play.Do("wait 61"));

        gc.CurrLevel = 3;
        // After level 3 is reached, the button takes 60 s to appear: it is absent at 59 s and
        // present at 61 s.
        Assert.DoesNotContain("RewardButton", play.Do("click CloseLevelPopup", "wait 59"));
        play.Do("wait 2", "click RewardButton");
        Assert.Contains("popups: FreeCoinPopup", play.Screen);
        Assert.Contains("FreeCoins: 60.00K", play.Screen); // level 3 x (car level 1 + 1) x 10000

        double before = Play.Coins();
        play.Do("click CollectButton");
        Assert.Equal(before + 60000, Play.Coins());
        Assert.DoesNotContain("RewardButton", play.Screen);
        // Collecting hides the button and brings up the rate-us prompt.
        Assert.Contains("popups: RateUsPrompt", play.Screen);

        // The second and third buttons come 120 and 180 s after level 3.
        play.Do("click CloseRateUs", "wait 60");
        Assert.Contains("RewardButton1", play.Screen);
        Assert.DoesNotContain("RewardButton2", play.Screen);
        Assert.Contains("RewardButton2", play.Do("wait 60"));
        Assert.Contains("FreeCoins: 300.00K", play.Do("click RewardButton2")); // level 3 x 2 x 50000
        before = Play.Coins();
        Assert.DoesNotContain("RewardButton2", play.Do("click CollectButton")); // after its ad
        Assert.Equal(before + 300000, Play.Coins());
    }

    [Fact]
    public void TheRateUsPromptShowsAtTheFirstAndEveryFifthFreeCarClose()
    {
        using Play play = Broke();
        string shown = string.Empty;
        for (int i = 1; i <= 6; i++)
        {
            play.Do("click BuyButton", "click CloseFreeCar");
            // Each round buys with no coins, closes the free car popup and notes whether the
            // prompt came up.
            if (play.Screen.Contains("popups: RateUsPrompt")) shown += " " + i;
            Assert.Contains("popups: \n", play.Do("click CloseRateUs"));
        }

        // The prompt showed only at the first and sixth closes.
        Assert.Equal(" 1 6", shown);
    }
}
