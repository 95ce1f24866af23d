/*
 * Checks saving and coming back. A restart after the app was paused restores the area. Time away
 * pays short absences in full, and longer ones at a reduced rate up to a cap. Going to the
 * background schedules reminder notifications, and coming back clears them.
 */
using System;
using System.Linq;
using Xunit;

public class SaveTests
{
    [Fact]
    public void AStartAfterTheAppWasKilledInTheBackgroundRestoresTheArea()
    {
        using Play play = new Play().PastTutorial();
        GameController.Instance.CurrLevel = 2;
        play.Do("click CloseLevelPopup", "click BuyButton", "wait 3", "pause");
        // Keeps the screen from PerSecond onward, which the restart must reproduce.
        string screen = play.Screen.Substring(play.Screen.IndexOf("PerSecond"));
        double coins = Play.Coins();

        play.Start();
        GameController gc = GameController.Instance;
        Assert.Contains(screen, play.Screen); // level, price, 5 spots with their cars, the racing one, 1/4 on the track, no popups
        Assert.Contains("spots: 0:L0 1:L1 racing 2:- 3:- 4:-", play.Screen);
        // After the restart the balance is within one coin of what it was.
        Assert.InRange(Play.Coins(), coins, coins + 1);
        Assert.Equal(1, gc.CurrExp);
        Assert.True(gc.CheckCarUnlocked(1));
        Assert.Equal(3, gc.carsBought[0]);
    }

    [Fact]
    public void TimeAwayPaysActiveSecondsInFullAndIdleOnesAtTheMultiplierUpToTheCap()
    {
        using Play play = new Play().PastTutorial();
        play.Do("wait 3"); // the car reaches the track
        const double perSecond = 100 / 9.7; // the L1 car's lap income over its lap time
        // Two minutes away pays in full, 120 s. Sixty minutes pays 1%, that is 36 s. Six hundred
        // minutes is capped at 480 minutes at 1%, that is 288 s.
        foreach ((string away, double seconds) in new[] { ("away 2", 120), ("away 60", 3600 * 0.01), ("away 600", 480 * 60 * 0.01),
                     ("pause, wait 20, resume", 20) }) // a paused app plays no frames: only the time away pays
        {
            double before = Play.Coins();
            play.Do(away.Split(", "));
            // Each payout must lie between 0.1 below and one coin above seconds times perSecond.
            Assert.InRange(Play.Coins() - before, seconds * perSecond - 0.1, seconds * perSecond + 1);
        }

        play.Do("quit");
        double closed = Play.Coins();
        // Moving the saved clock one hour ahead before the start pays 36 s of income, the same as
        // an hour away.
        play.Start(TimeSpan.FromHours(1));
        Assert.InRange(Play.Coins() - closed, 36 * perSecond - 0.1, 36 * perSecond + 1);

        play.Do("wait 30", "click HypermodeButton", "away 1");
        // One minute away counts down hypermode's 2:30 to 1:30.
        Assert.Contains("HypermodeTimeLeft: 1:30", play.Screen);
    }

    [Fact]
    public void GoingToTheBackgroundSchedulesTheRemindersAndComingBackClearsThem()
    {
        using Play play = new Play();
        play.Do("pause");
        // Before the tutorial is done, pausing schedules a single reminder.
        Assert.Equal("You unlocked a new challenge to complete!", Assert.Single(NotificationManager.Scheduled).body);
        play.Do("resume");
        Assert.Empty(NotificationManager.Scheduled);

        play.PastTutorial().Do("wait 3", "pause");
        Assert.Equal(new[] { 28800, 115200 }, NotificationManager.Scheduled.Take(2).Select(n => n.seconds)); // the idle pair, then the daily one
        // Past the tutorial, three reminders are scheduled, the first two at 8 h and 32 h.
        Assert.Equal(3, NotificationManager.Scheduled.Count);
        play.Do("resume");
        Assert.Empty(NotificationManager.Scheduled);
    }
}
