/*
 * Seven named stat kinds, such as cars bought, cars merged and laps driven.
 */
namespace DailyChallenges
{
    public enum StatOptions
    {
        CarBought,
        CarMerged,
        CarMergedOfLevel,
        CarUnlockedOfLevel,
        CarSpedUp,
        CrateOpened,
        LapDriven
    }
}
