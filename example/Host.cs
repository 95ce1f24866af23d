using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Alrenix.ComboPool.Ads;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part that Unity and the phone would do: starts the boot scene, delivers the player's
/// touches and the app's background/foreground/quit events, and reads the screen back.
/// </summary>
public class Host
{
    /// <summary>The phone's clock, kept beside the save: its lead over this machine's clock.</summary>
    public const string ClockFile = "device-clock";

    public bool Quit;

    /// <summary>The app is in the background: a phone plays no frames for it.</summary>
    private bool paused;

    public Host(string _dataDir, int _lang)
    {
        Engine.Reset();
        Directory.CreateDirectory(_dataDir);
        Application.persistentDataPath = Path.GetFullPath(_dataDir);
        string clock = Path.Combine(Application.persistentDataPath, ClockFile);
        if (File.Exists(clock)) UnbiasedTime.Offset = TimeSpan.FromTicks(long.Parse(File.ReadAllText(clock)));
        Scenes.Register(_lang);
        SceneManager.LoadScene(0);
        Run(0.5f);
        KeepClock();
    }

    /// <summary>Plays frames; the phone's clock runs with them.</summary>
    private static void Run(float _seconds)
    {
        for (int i = (int) Math.Round(_seconds / Engine.FrameTime); i > 0; i--)
        {
            Engine.Step();
            UnbiasedTime.Offset += TimeSpan.FromSeconds(Engine.FrameTime);
        }
    }

    /// <summary>Keeps the phone's clock for the next start.</summary>
    private static void KeepClock()
    {
        File.WriteAllText(Path.Combine(Application.persistentDataPath, ClockFile), UnbiasedTime.Offset.Ticks.ToString());
    }

    public string Do(string _line)
    {
        string[] w = _line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string error = null;
        switch (w[0])
        {
            case "click":
                Button button = Buttons().FirstOrDefault(b => b.name == w[1]);
                if (button == null) error = "no button " + w[1];
                else
                {
                    button.onClick.Invoke();
                    Run(Engine.FrameTime);
                }
                break;
            case "drag":
                error = Drag(int.Parse(w[1]), w[2]);
                break;
            case "tap":
                Car car = CarIn(int.Parse(w[1]));
                if (car == null) error = "no car in spot " + w[1];
                else
                {
                    Engine.SendMessage(car.gameObject, "OnMouseDown");
                    Run(Engine.FrameTime);
                    Engine.SendMessage(car.gameObject, "OnMouseUp");
                    Run(Engine.FrameTime);
                }
                break;
            case "wait":
                if (paused) UnbiasedTime.Offset += TimeSpan.FromSeconds(double.Parse(w[1], CultureInfo.InvariantCulture));
                else Run(float.Parse(w[1], CultureInfo.InvariantCulture));
                break;
            case "pause":
                Pause(true);
                break;
            case "resume":
                Pause(false);
                break;
            case "away":
                Pause(true);
                UnbiasedTime.Offset += TimeSpan.FromMinutes(double.Parse(w[1], CultureInfo.InvariantCulture));
                Pause(false);
                break;
            case "ads":
                Ad.AdsLoaded = w[1] == "on";
                break;
            case "quit":
                Pause(true);
                Engine.Quit();
                Quit = true;
                break;
            default:
                error = "unknown command " + w[0];
                break;
        }

        KeepClock();
        if (Quit) return "bye";
        return (error != null ? "! " + error + "\n" : string.Empty) + Screen();
    }

    /// <summary>
    /// Presses the car in spot _from, moves the finger over the target for a few frames, so that
    /// the car's triggers see it, and lets go.
    /// </summary>
    private string Drag(int _from, string _to)
    {
        Car car = CarIn(_from);
        if (car == null) return "no car in spot " + _from;
        GameObject target = _to == "track" ? Tagged("Start") : _to == "sell" ? Tagged("SellButton")
            : ParkingController.Instance.GetParkingSpotById(int.Parse(_to))?.gameObject;
        if (target == null) return "no place " + _to;

        Input.mousePosition = car.transform.position;
        Engine.SendMessage(car.gameObject, "OnMouseDown");
        Run(Engine.FrameTime);
        Input.mousePosition = target.transform.position;
        for (int i = 0; i < 4; i++)
        {
            Engine.SendMessage(car.gameObject, "OnMouseDrag");
            Run(Engine.FrameTime);
        }

        Engine.SendMessage(car.gameObject, "OnMouseUp");
        Run(Engine.FrameTime);
        return null;
    }

    private void Pause(bool _paused)
    {
        paused = _paused;
        if (_paused)
        {
            Engine.Broadcast("OnApplicationFocus", false);
            Engine.Broadcast("OnApplicationPause", true);
        }
        else
        {
            Engine.Broadcast("OnApplicationPause", false);
            Engine.Broadcast("OnApplicationFocus", true);
            Run(Engine.FrameTime);
        }
    }

    private static GameObject Tagged(string _tag)
    {
        return Engine.Objects.FirstOrDefault(o => o.activeInHierarchy && o.tag == _tag);
    }

    public static Car CarIn(int _spot)
    {
        ParkingSpot spot = ParkingController.Instance.GetParkingSpotById(_spot);
        return spot != null && spot.IsTaken ? spot.CurrCar : null;
    }

    private static IEnumerable<Button> Buttons()
    {
        return Engine.Objects.Where(o => o.activeInHierarchy)
            .SelectMany(o => o.GetComponents<Button>()).Where(b => b.interactable);
    }

    /// <summary>
    /// What the player sees: the area, the shown texts, the open popups, each unlocked spot with its
    /// car and the buttons that can be clicked.
    /// </summary>
    public string Screen()
    {
        StringBuilder s = new StringBuilder("== " + SceneManager.GetActiveScene().name + " ==\n");
        foreach (GameObject o in Engine.Objects.Where(o => o.activeInHierarchy))
        {
            foreach (TextMeshProUGUI t in o.GetComponents<TextMeshProUGUI>())
                if (t.enabled && !string.IsNullOrEmpty(t.text)) s.Append(o.name + ": " + t.text + "\n");
        }

        s.Append("popups: " + string.Join(" ", Engine.Objects.Where(o => o.activeInHierarchy && Scenes.Popups.Contains(o.name))
            .Select(o => o.name)) + "\n");
        s.Append("signs: " + string.Join(" ", Engine.Objects.Where(o => o.activeInHierarchy && Scenes.Signs.Contains(o.name))
            .Select(o => o.name)) + "\n");
        s.Append("titles: " + string.Join(" ", Engine.Objects.Where(o => o.activeInHierarchy && o.name.StartsWith("Title"))
            .Select(o => o.GetComponent<Image>().sprite?.name)) + "\n");
        s.Append("spots:");
        if (ParkingController.Instance != null)
        {
            for (int i = 0; i < Scenes.SpotCount && ParkingController.Instance.GetParkingSpotById(i).gameObject.activeSelf; i++)
            {
                Car car = CarIn(i);
                s.Append(" " + i + ":" + (car == null ? "-" : "L" + car.CarLevel + (car.giftWrapping.enabled ? " wrapped" : string.Empty)
                    + (car.isRacing ? " racing" : string.Empty)));
            }
        }

        if (GameController.Instance != null) s.Append("\noffer: " + GameController.Instance.currentBuyDragon.sprite.name);
        s.Append("\nbuttons: " + string.Join(" ", Buttons().Select(b => b.name)));
        return s.ToString();
    }
}
