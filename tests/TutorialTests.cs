/*
 * Checks that the tutorial leads through its three steps of buying, merging and racing, that its
 * progress survives a restart until it is done, and that steps taken out of turn are refused.
 */
using Xunit;

public class TutorialTests
{
    [Fact]
    public void LeadsThroughBuyingMergingAndRacingAndIsNotShownAgain()
    {
        using Play play = new Play();
        Assert.Contains("Tutorial: CarPurchase", play.Screen);

        play.Do("click BuyButton", "click BuyButton", "wait 1");
        Assert.Contains("Tutorial: Merge", play.Screen);

        play.Do("drag 0 1", "wait 1", "click CloseUnlock");
        Assert.Contains("Tutorial: Race", play.Screen);
        Assert.Contains("spots: 0:- 1:L1", play.Screen);
        play.Do("quit");
        // A restart in the middle resumes at the race step.
        play.Start();
        Assert.Contains("Tutorial: Race", play.Screen);

        play.Do("drag 1 track", "wait 1");
        Assert.DoesNotContain("Tutorial:", play.Screen);
        Assert.Contains("spots: 0:- 1:L1 racing", play.Screen);
        // Finishing sets WatchedTutorial to 1, and it stays 1 after a restart.
        Assert.Equal(1, GameController.Instance.WatchedTutorial);

        play.Do("quit");
        play.Start();
        Assert.DoesNotContain("Tutorial:", play.Screen);
        Assert.Equal(1, GameController.Instance.WatchedTutorial);
    }

    [Fact]
    public void StepsOutOfTurnAreRefused()
    {
        using Play play = new Play();
        play.Do("click BuyButton", "click BuyButton", "wait 1", "drag 1 0");
        // Merging spot 1 into spot 0 is refused, because the tutorial's merge goes into spot 1.
        Assert.Contains("Notification: Please complete the tutorial", play.Screen);
        Assert.Contains("spots: 0:L0 1:L0 2:-", play.Screen);

        play.Do("click BuyButton", "drag 1 sell", "wait 1");
        Assert.Contains("CantSell: Can't sell Dragon right now", play.Screen);
        // During the merge step both a third buy and a sale are refused, and the spots stay as
        // they were.
        Assert.Contains("spots: 0:L0 1:L0 2:-", play.Screen);
        Assert.Contains("Tutorial: Merge", play.Screen);

        play.Do("drag 0 1", "wait 1", "click CloseUnlock", "drag 1 2", "click BuyButton");
        Assert.Contains("Notification: Please complete the tutorial", play.Screen);
        // During the race step, a move to spot 2 and a buy are refused, and the L1 stays in spot
        // 1.
        Assert.Contains("spots: 0:- 1:L1 2:- 3:-", play.Screen);
        Assert.Contains("Tutorial: Race", play.Screen);
    }
}
