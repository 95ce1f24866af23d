/*
 * Checks the track: a racing car earns lap income and keeps its spot, a full track of three
 * refuses a fourth car and pays more per lap, and a tap speeds a car up for a while.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Xunit;

public class RaceTests
{
    [Fact]
    public void RacingCarEarnsLapIncomeAndKeepsItsSpot()
    {
        using Play play = new Play();
        play.PastTutorial();
        Assert.Contains("Coins: 793", play.Screen);
        Assert.Contains("0:- 1:L1 racing", play.Screen);
        // The one active racing marker sits under Spot1, the racing car's spot.
        Assert.Equal("Spot1", Engine.Objects.Single(o => o.name == "Racing" && o.activeSelf).transform.parent.name);

        // Polls in half-second steps, for up to 15 s, until a lap pays 100; the balance then goes
        // from 793 to 893.
        for (int i = 0; i < 30 && !play.Screen.Contains("Reward: 100"); i++) play.Do("wait 0.5");
        Assert.Contains("Reward: 100", play.Do("wait 0.5"));
        Assert.Contains("Coins: 893", play.Screen);
        // 10.3 per second is the L1's 100 coins over its 9.7 s lap.
        Assert.Contains("PerSecond: 10.3", play.Screen);
    }

    [Fact]
    public void FullTrackRefusesAnotherCarAndPaysTenPercentMore()
    {
        using Play play = new Play();
        play.PastTutorial().Do("click BuyButton", "click BuyButton", "click BuyButton", "wait 1", "drag 0 track", "drag 2 track");
        Assert.Contains("TrackCars: 3/3", play.Screen);

        play.Do("drag 3 track", "wait 1");
        Assert.Contains("Notification: No room on the track", play.Screen);
        // The refused car stays in spot 3, and the track limit animation plays once.
        Assert.Contains("3:L0\n", play.Screen);
        Assert.Equal(1, Engine.Objects.Single(o => o.name == "TrackLimit").GetComponent<DOTweenAnimation>().timesPlayed);

        for (int i = 0; i < 40 && !play.Screen.Contains("Reward: 55\n"); i++) play.Do("wait 0.5");
        // With the track full an L0 lap pays 55, that is 50 plus ten percent.
        Assert.Contains("Reward: 55\n", play.Screen);
    }

    [Fact]
    public void TapSpeedsARacingCarUpForAWhile()
    {
        using Play play = new Play();
        Assert.Contains("PerSecond: 10.3", play.PastTutorial().Do("wait 3"));

        // A tap on the car from spot 1 lifts the rate to 13.4 per second and is counted in
        // PlayerPrefs; three seconds later the rate is back to 10.3.
        Assert.Contains("PerSecond: 13.4", play.Do("tap 1"));
        Assert.Equal(1, PlayerPrefs.GetInt("Stat_CarSpedUp"));
        Assert.Contains("PerSecond: 10.3", play.Do("wait 3"));
    }
}
