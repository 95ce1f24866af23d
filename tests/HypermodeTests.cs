/*
 * Checks the hypermode button: when it appears and pulses, that its ad doubles income for 150
 * seconds, and how a second click extends the time or fails when no ad loads.
 */
using Xunit;

public class HypermodeTests
{
    [Fact]
    public void ButtonShowsAfter30SecondsAndPulsesAsTheFreeBoxDoes()
    {
        using Play play = new Play();
        // The button appears between 25 and 27 seconds after the tutorial.
        Assert.DoesNotContain("HypermodeButton", play.PastTutorial().Do("wait 25"));
        Assert.Contains("HypermodeButton", play.Do("wait 2"));
        int pulses = Play.Played("HyperAnimate");
        play.Do("wait 2.5");
        Assert.True(Play.Played("HyperAnimate") > pulses);

        // Setting level 3 raises the level popup. Once it is closed, the reward button comes after
        // 61 s and pulses just as the hypermode button does.
        GameController.Instance.CurrLevel = 3;
        Assert.Contains("RewardButton", play.Do("click CloseLevelPopup", "wait 61"));
        pulses = Play.Played("FreeBox");
        play.Do("wait 2.5");
        Assert.True(Play.Played("FreeBox") > pulses);
    }

    [Fact]
    public void AdStartsFasterRacingFor150Seconds()
    {
        using Play play = new Play();
        Assert.Contains("PerSecond: 10.3", play.PastTutorial().Do("wait 27"));

        play.Do("click HypermodeButton");
        Assert.Contains("HypermodeTimeLeft: 2:30", play.Screen);
        Assert.Contains("HypermodeTimeLeft: 2:20", play.Do("wait 10"));
        // Hypermode doubles income: 10.3 per second becomes 20.6.
        Assert.Contains("PerSecond: 20.6", play.Screen);
        Assert.True(GameController.Instance.hypermodeCanvasObject.activeSelf);
        Assert.Contains("sfx_hyper", AudioController.Played);

        play.Do("wait 140.5");
        Assert.DoesNotContain("HypermodeTimeLeft", play.Screen);
        Assert.Contains("PerSecond: 10.3", play.Screen);
        Assert.False(GameController.Instance.hypermodeCanvasObject.activeSelf);
        // When the time runs out, the button's sprite is back to hyper.
        Assert.Equal("hyper", GameController.Instance.hypermodeButtonImg.sprite.name);
    }

    [Fact]
    public void ExtensionAdds150SecondsUnlessNoAdIsLoaded()
    {
        using Play play = new Play();
        play.PastTutorial().Do("wait 27", "click HypermodeButton", "wait 10", "click HypermodeButton");
        // A click during hypermode extends it: 2:20 left plus 150 s gives 4:50.
        Assert.Contains("HypermodeTimeLeft: 4:50", play.Screen);
        // Once extended, the button is hidden.
        Assert.DoesNotContain("HypermodeButton", play.Do("wait 1"));

        play.Do("wait 150", "ads off", "click HypermodeButton");
        Assert.Contains("Notification: Sorry, Ad is not available", play.Screen);
        // With ads off the extension fails and the time keeps counting: 4:50 is 290 s, less 151 s,
        // which leaves 2:19.
        Assert.Contains("HypermodeTimeLeft: 2:19", play.Screen);
    }
}
