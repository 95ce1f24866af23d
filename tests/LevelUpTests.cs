/*
 * Checks level ups and what goes with them. The fifth merge raises the level, adds a spot and a
 * track place, and shows the level popup. Closing that popup pays coins from level 13, shows
 * interstitials after level 3 and plays highlights up to level 15. The tests also cover the no-ads
 * purchase through PayCallback, the upgrade popup on the tenth counted purchase and the ad video
 * callback's result. Several tests set CurrLevel directly to raise the popup without playing up to
 * that level.
 */
using System.Linq;
using Alrenix.ComboPool.Ads;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelUpTests
{
    [Fact]
    public void FifthMergeRaisesTheLevelWithSpotTrackPlaceAndPopup()
    {
        using Play play = new Play();
        // The tutorial's merge and the three here make four merges, which still leaves level 1.
        play.PastTutorial().Do("wait 40", "click BuyButton", "click BuyButton", "wait 1", "drag 2 0", "wait 1",
            "click BuyButton", "click BuyButton", "wait 1", "drag 3 2", "wait 1", "drag 2 0", "wait 1", "click CloseUnlock",
            "click BuyButton", "click BuyButton", "wait 1");
        Assert.Contains("Level: 1\n", play.Screen);
        Assert.Contains("TrackCars: 1/3", play.Screen);

        play.Do("drag 3 2", "wait 1");
        Assert.Contains("Level: 2\n", play.Screen);
        // The level up adds a fourth track place and a fifth spot, spot 4, which shows empty.
        Assert.Contains("TrackCars: 1/4", play.Screen);
        Assert.Contains("popups: LevelPopup", play.Screen);
        Assert.EndsWith("3:- 4:-", play.Screen.Split('\n').Single(l => l.StartsWith("spots:")));

        play.Do("click CloseLevelPopup");
        Assert.Contains("popups: \n", play.Screen);
        // Closing the popup plays the new spot's animation once, and at level 2 no interstitial is
        // shown.
        Assert.Equal(1, Engine.Objects.Single(o => o.name == "Spot4").GetComponent<DOTweenAnimation>().timesPlayed);
        Assert.Equal(0, Ad.InterstitialsShown);
    }

    [Fact]
    public void PopupPaysFromLevel13AndItsCloseShowsInterstitialsAfterLevel3AndHighlightsUpTo15()
    {
        using Play play = new Play();
        GameController gc = GameController.Instance;
        play.PastTutorial();
        gc.CurrLevel = 3;
        play.Do("click CloseLevelPopup");
        Assert.Equal(0, Ad.InterstitialsShown);
        gc.CurrLevel = 4;
        play.Do("click CloseLevelPopup");
        // Closing at level 3 shows no interstitial; from level 4 each close shows one.
        Assert.Equal(1, Ad.InterstitialsShown);

        gc.CurrLevel = 13;
        Assert.Contains("RewardCoins: 228", play.Do("wait 1")); // while the buy button offers level 0
        play.Do("click CloseLevelPopup");
        gc.UnlockCar(8, false);
        gc.CurrLevel = 14;
        // At level 14, with car level 8 unlocked, the reward is 16.20K, and the balance already
        // includes it.
        Assert.Contains("RewardCoins: 16.20K", play.Do("wait 1"));
        Assert.Contains("Coins: 17.22K", play.Screen);
        play.Do("click CloseLevelPopup");
        int highlights = Play.Played("HighlightAfterLevelup");
        gc.CurrLevel = 16;
        play.Do("click CloseLevelPopup");
        // Closing at level 16 plays no further highlight.
        Assert.Equal(highlights, Play.Played("HighlightAfterLevelup"));
        // Four interstitials in all, from the closes at levels 4, 13, 14 and 16.
        Assert.Equal(4, Ad.InterstitialsShown);
    }

    [Fact]
    public void NoAdsPaysOnlyThroughPayCallbackAndStaysBoughtAfterARestartAndInTheOtherArea()
    {
        using Play play = new Play();
        play.PastTutorial().Do("click NoAdsButton");
        Assert.Contains("doCharge noads", SwiftSDK.Logged);
        // Result "0" grants nothing: after a restart the button still shows and an interstitial
        // still plays at level 4.
        PayCallback.Instance.handleResult("0");
        play.Do("quit");
        play.Start();
        Assert.Contains("NoAdsButton", play.Screen);
        GameController.Instance.CurrLevel = 4;
        play.Do("click CloseLevelPopup");
        Assert.Equal(1, Ad.InterstitialsShown);

        play.Do("click NoAdsButton");
        // Result "1_productId" grants no-ads. The button hides, and after a restart no
        // interstitial plays at level 5 in either area.
        PayCallback.Instance.handleResult("1_productId");
        Assert.DoesNotContain("NoAdsButton", play.Do("wait 0.1"));
        play.Do("quit");
        play.Start();
        GameController.Instance.UnlockCar(14, false);
        // The loop visits A1_Main first and then A2_Main, closing a level-5 popup in each.
        foreach (string area in new[] { "wait 1", "click A2_MainButton" })
        {
            Assert.DoesNotContain("NoAdsButton", play.Do(area, "wait 3"));
            GameController.Instance.CurrLevel = 5;
            play.Do("click CloseLevelPopup");
        }

        Assert.StartsWith("== A2_Main ==", play.Screen);
        Assert.Equal(0, Ad.InterstitialsShown);
    }

    [Fact]
    public void TenthCountedPurchaseShowsTheUpgradePopup()
    {
        using Play play = new Play();
        play.PastTutorial();
        GameController.Instance.UnlockCar(5, false);
        // Nine counted purchases already, so the buy makes the tenth.
        GameController.Instance.carsPurchased = 9;
        Assert.Contains("popups: UpgradeCarPopup", play.Do("click BuyButton"));
        Assert.Equal("iso L1", Engine.Objects.Single(o => o.name == "UpgradeCar").GetComponent<Image>().sprite.name);
        Assert.Contains("popups: \n", play.Do("click CloseUpgrade"));
    }

    [Fact]
    public void AdVideoCallbackHandsTrueOnlyForResult1()
    {
        using Play play = new Play();
        bool? got = null;
        // The callback is replaced with one that records the value handed to it.
        AdVedioCallBack.Instance.callbackFunction = _b => got = _b;
        AdVedioCallBack.Instance.handleResult("0");
        Assert.False(got);
        AdVedioCallBack.Instance.handleResult("1");
        Assert.True(got);
    }
}
