using System;
using System.IO;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A player at the game started through example/'s host, each with a save folder of its own.
/// </summary>
public sealed class Play : IDisposable
{
    public readonly string Data = Path.Combine(Path.GetTempPath(), "dragon-test-" + Guid.NewGuid().ToString("N"));
    public Host Host;
    public string Screen;
    private readonly int lang;

    public Play(int _lang = 0)
    {
        lang = _lang;
        Start();
    }

    /// <summary>Starts the game anew on the same save folder, as after closing the app, _later on.</summary>
    public void Start(TimeSpan _later = default)
    {
        string clock = Path.Combine(Data, Host.ClockFile);
        if (_later != TimeSpan.Zero) File.WriteAllText(clock, (long.Parse(File.ReadAllText(clock)) + _later.Ticks).ToString());
        Host = new Host(Data, lang);
        Screen = Host.Screen();
    }

    public string Do(params string[] _commands)
    {
        foreach (string command in _commands) Screen = Host.Do(command);
        return Screen;
    }

    /// <summary>Walks the tutorial: two cars, the merge in spot 1, that car onto the track.</summary>
    public Play PastTutorial()
    {
        Do("click BuyButton", "click BuyButton", "wait 1", "drag 0 1", "wait 1", "click CloseUnlock", "drag 1 track", "wait 1");
        return this;
    }

    /// <summary>The balance with what is still counting into it.</summary>
    public static double Coins() => (GameController.Instance.CurrCurrency + GameController.Instance.CurrencyToAdd).value;

    /// <summary>How often the scene's animations of that id have played.</summary>
    public static int Played(string _id) => Engine.Objects.SelectMany(o => o.GetComponents<DOTweenAnimation>())
        .Where(a => a.id == _id).Sum(a => a.timesPlayed);

    public void Dispose()
    {
        if (Directory.Exists(Data)) Directory.Delete(Data, true);
    }
}
