using Xunit;

public class AreaTests
{
    [Fact]
    public void CarLevelFourteenUnlocksTheSecondAreaAndTheAreasKeepTheirOwnCars()
    {
        using Play play = new Play();
        play.PastTutorial();
        Assert.DoesNotContain("A2_MainButton", play.Screen);

        GameController.Instance.UnlockCar(14, false);
        play.Do("wait 1", "click A2_MainButton", "wait 3");

        Assert.StartsWith("== A2_Main ==", play.Screen);
        Assert.Contains("Coins: 1.00K", play.Screen);
        Assert.Contains("spots: 0:L0 wrapped 1:L0 wrapped 2:L0 wrapped 3:L0 wrapped", play.Screen);

        play.Do("click A1_MainButton", "wait 3");
        Assert.StartsWith("== A1_Main ==", play.Screen);
        Assert.Contains("spots: 0:L1 racing 1:-", play.Screen);
    }
}
