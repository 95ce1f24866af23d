/*
 * Checks the second area, A2_Main, which car level 14 unlocks. The tests cover its button and dot
 * signs, and that the unlock and each area's cars survive a restart or a switch. They also check
 * that switching saves the area being left behind a loading screen, and that time spent in the
 * other area pays out on return. Each test starts from Unlocked(), which walks the tutorial in
 * A1_Main and then raises the car level through GameController, so every test begins with both
 * area buttons showing.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class AreaTests
{
    /// <summary>Past the tutorial in A1_Main with car level 14 reached, so A2_Main is unlocked.</summary>
    private static Play Unlocked()
    {
        Play play = new Play().PastTutorial();
        // Before the unlock, two seconds of play must not show the second area's button, so the
        // later checks prove the unlock and not a default.
        Assert.DoesNotContain("A2_MainButton", play.Do("wait 2"));
        GameController.Instance.UnlockCar(14, false);
        // One second of play lets the screen pick up the unlock before the tests read it.
        play.Do("wait 1");
        return play;
    }

    [Fact]
    public void CarLevelFourteenUnlocksTheSecondAreaAndTheUnlockIsKept()
    {
        using Play play = Unlocked();
        Assert.Contains("buttons: A1_MainButton A2_MainButton", play.Screen);
        Assert.Contains("signs: A1_MainDot A2_MainDot\n", play.Screen);
        // Clicking the button of the area already open switches nothing; only the A1 dot clears,
        // leaving A2_MainDot.
        Assert.Contains("signs: A2_MainDot\n", play.Do("click A1_MainButton"));

        // Quitting and starting again on the same save folder shows that the unlock is stored.
        play.Do("quit");
        play.Start();
        Assert.Contains("buttons: A1_MainButton A2_MainButton", play.Screen);
    }

    [Fact]
    public void TheOtherAreasButtonSavesAndLoadsItBehindTheLoadingScreenButNotWhileLoadingOrUnderAPopup()
    {
        using Play play = Unlocked();
        GameController.Instance.CurrCurrency = 0;
        // With no coins the buy opens the free car popup, which hides the area buttons until both
        // popups are closed.
        Assert.DoesNotContain("A2_MainButton", play.Do("click BuyButton"));
        play.Do("click CloseFreeCar", "click CloseRateUs");

        // The loading screen shows at once. A click on A1_MainButton while it loads is ignored, as
        // the screen still ends on A2_Main.
        Assert.Contains("signs: A1_MainDot LoadingScreen\n", play.Do("click A2_MainButton"));
        Assert.Equal(new Color(1f, 0.6f, 0.2f), LevelManager.Instance.LoadingScreenBackground.color);
        play.Do("click A1_MainButton", "wait 3");
        Assert.StartsWith("== A2_Main ==", play.Screen);
        Assert.DoesNotContain("LoadingScreen", play.Screen);
        // The area left behind is saved to its own .sav file in the play's data folder.
        Assert.True(File.Exists(Path.Combine(play.Data, "A1_Main.sav")));
    }

    [Fact]
    public void SecondAreaStartsWithFourCarsOnceAndTheAreasKeepTheirOwn()
    {
        using Play play = Unlocked();
        play.Do("click A2_MainButton", "wait 3");
        Assert.StartsWith("== A2_Main ==", play.Screen);
        Assert.Contains("Coins: 1.00K", play.Screen);
        // The first visit to A2_Main starts with 1.00K coins and four L0 cars.
        Assert.Contains("spots: 0:L0 1:L0 2:L0 3:L0\n", play.Screen);

        // After a merge in A2_Main leaves an L1 in spot 1, A1 must still show its own cars, and A2
        // keeps the merged car beside its two remaining L0s.
        play.Do("wait 1", "drag 0 1", "wait 1", "click CloseUnlock", "click A1_MainButton", "wait 3");
        Assert.StartsWith("== A1_Main ==", play.Screen);
        Assert.Contains("spots: 0:- 1:L1 racing 2:-", play.Screen);
        play.Do("click A2_MainButton", "wait 3");
        Assert.Contains("spots: 0:- 1:L1 2:L0 3:L0\n", play.Screen);
    }

    [Fact]
    public void ComingBackPaysTheTimeAwayAndALeftAreaShowsItsDotWhenACrateOrItsHypermodeIsDue()
    {
        using Play play = Unlocked();
        double coins = Play.Coins();
        play.Do("click A1_MainButton", "click A2_MainButton", "wait 3");
        // While the player is in A2_Main, A1's dot stays off for 260 s and shows by 270 s.
        Assert.Contains("signs: \n", play.Do("wait 260"));
        Assert.Contains("signs: A1_MainDot\n", play.Do("wait 10")); // three free spots, a crate each 1.5 minutes
        play.Do("click A1_MainButton", "wait 3");
        // The time away is paid at the L1 car's 100 coins per 9.7 s lap: 270 to 290 s gives about
        // 2,784 to 2,990 coins.
        Assert.InRange(Play.Coins() - coins, 270 * 100 / 9.7, 290 * 100 / 9.7);

        play.Do("wait 30", "click HypermodeButton", "click A2_MainButton", "wait 3");
        // With hypermode started before leaving, the dot shows only once it is due, between 143
        // and 153 s after the switch.
        Assert.Contains("signs: \n", play.Do("wait 140"));
        Assert.Contains("signs: A1_MainDot\n", play.Do("wait 10"));
        // Back in A1, the hypermode indicator takes the dot's place.
        Assert.Contains("signs: HypermodeIndicator\n", play.Do("click A1_MainButton", "wait 3"));
    }
}
