using System;
using UnityEngine;

namespace DailyChallenges
{
    // Counts kept in PlayerPrefs: "Stat_" + option [+ "_" + level].
    public static class DailyChallengeManager
    {
        public static void UpdateStat(StatOptions _option, int _amount)
        {
            AddToKey("Stat_" + _option, _amount);
        }

        public static void UpdateStat(StatOptions _option, int _amount, int _level)
        {
            AddToKey("Stat_" + _option + "_" + _level, _amount);
        }

        // Seconds until the next local midnight, when the next challenge comes.
        public static float GetEarliestChallengeTime()
        {
            DateTime now = UnbiasedTime.Instance.Now();
            return (float)(now.Date.AddDays(1) - now).TotalSeconds;
        }

        private static void AddToKey(string _key, int _amount)
        {
            PlayerPrefs.SetInt(_key, PlayerPrefs.GetInt(_key, 0) + _amount);
        }
    }
}
