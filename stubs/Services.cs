// Stands in for the device and vendor services: ads, SwiftSDK, GameAnalytics, VoodooSauce, audio, vibration, notifications, UnbiasedTime.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alrenix.ComboPool.Ads
{
    /// <summary>
    /// Each service call here only adds to a static list or counter, which StandIns.ResetAll
    /// clears, and nothing reaches a device, ad network or analytics server as the real services
    /// do.
    /// </summary>
    public class Ad
    {
        public static readonly Ad Instance = new Ad();
        /// <summary>Host knob: whether an ad is loaded.</summary>
        public static bool AdsLoaded = true;
        public static int RewardsShown, InterstitialsShown;

        public bool RewardAdIsAvailable() => AdsLoaded;

        /// <summary>A loaded ad plays through at once and answers true; none loaded answers false.</summary>
        public void ShowRewardAd(Action<bool> done, int adTypeID, string placement)
        {
            if (AdsLoaded)
            {
                RewardsShown++;
            }
            done?.Invoke(AdsLoaded);
        }

        public void ShowInterstitial(int adTypeID, string placement)
        {
            if (AdsLoaded)
            {
                InterstitialsShown++;
            }
        }
    }
}

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static readonly List<string> Logged = new List<string>();

        public static void NewDesignEvent(string eventName) => Logged.Add(eventName);
    }
}

/// <summary>Logs only; doCharge never pays (nothing answers, so PayCallback is not called).</summary>
public static class SwiftSDK
{
    public static readonly List<string> Logged = new List<string>();

    public static void commonLog(string eventName, string data) => Add(eventName + " " + data);

    public static void doCharge(string productId) => Add("doCharge " + productId);

    static void Add(string line)
    {
        Logged.Add(line);
        Debug.Log("SwiftSDK " + line);
    }
}

public static class VoodooSauce
{
    public static readonly List<string> Logged = new List<string>();

    public static void TrackTenjinCustomEvent(string eventName) => Logged.Add(eventName);
}

public class VoodooTest
{
    public static VoodooTest Instance => null;
}

public static class AudioController
{
    public static readonly List<string> Played = new List<string>();

    public static void Play(string audioID, float volume = 1, float delay = 0, float startTime = 0) => Played.Add(audioID);
}

public static class VibrationController
{
    public enum VibrationType { Light, Success }

    public static int Count;

    public static void Vibrate(VibrationType type) => Count++;
}

public static class NotificationManager
{
    public static readonly List<(string title, string body, int seconds)> Scheduled = new List<(string, string, int)>();

    public static void ClearActiveNotifications() => Scheduled.Clear();

    public static void ScheduleNotification(string title, string body, int seconds) => Scheduled.Add((title, body, seconds));
}

public class UnbiasedTime
{
    public static readonly UnbiasedTime Instance = new UnbiasedTime();
    /// <summary>Host knob: moves the device clock forward.</summary>
    public static TimeSpan Offset;

    public DateTime Now() => DateTime.Now + Offset;
}

public static class StandIns
{
    /// <summary>Engine.Reset: clears the services' static state.</summary>
    public static void ResetAll()
    {
        Alrenix.ComboPool.Ads.Ad.AdsLoaded = true;
        Alrenix.ComboPool.Ads.Ad.RewardsShown = Alrenix.ComboPool.Ads.Ad.InterstitialsShown = 0;
        GameAnalyticsSDK.GameAnalytics.Logged.Clear();
        SwiftSDK.Logged.Clear();
        VoodooSauce.Logged.Clear();
        AudioController.Played.Clear();
        VibrationController.Count = 0;
        NotificationManager.Scheduled.Clear();
        UnbiasedTime.Offset = TimeSpan.Zero;
    }
}
