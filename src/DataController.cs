using System;
using System.Collections.Generic;
using Alrenix.CarMerger;
using UnityEngine;

/// <summary>
/// Saves and restores one area; created last in the scene, so its Awake restores into the others.
/// </summary>
public class DataController : MonoBehaviour
{
    public static DataController Instance;

    private bool doneLoading;
    private string savePath;

    public bool DoneLoading
    {
        get { return doneLoading; }
    }

    [Serializable]
    private class SaveData
    {
        public double currency, lifetimeEarnings;
        public int level, exp, carsOwned, carsPurchased, watchedTutorial, unlockedSpots, maxCarsOnTrack;
        public long time;
        public List<int> carsBought;
        public List<int> unlockedCars = new List<int>();
        public List<CarData> cars = new List<CarData>();
    }

    [Serializable]
    private class CarData
    {
        public int spot, level, waypoint;
        public bool racing;
        public float[] rotation;
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        savePath = "/" + gameObject.scene.name + ".sav";

        SaveData data = SaveDataUtility.Load<SaveData>(savePath);
        if (data != null)
        {
            Restore(data);
        }

        GameController.Instance.IsNoAds = PlayerPrefs.GetInt("NoAds") == 1;
        GameController.Instance.UpdateNoadsButtonState();
        doneLoading = true;
    }

    private void Restore(SaveData _data)
    {
        GameController gc = GameController.Instance;

        if (_data.carsBought != null)
            gc.carsBought = _data.carsBought;

        gc.CurrCurrency = _data.currency;
        gc.CurrLevel = _data.level;
        gc.CurrExp = _data.exp;

        foreach (int level in _data.unlockedCars)
        {
            gc.UnlockCar(level, false);
        }

        gc.CarsOwned = _data.carsOwned;
        gc.carsPurchased = _data.carsPurchased;
        gc.WatchedTutorial = _data.watchedTutorial;
        gc.LifetimeEarnings = _data.lifetimeEarnings;
        gc.PrevTime = DateTime.FromBinary(_data.time);

        // HandleRaceStart refuses while the tutorial object is active.
        if (_data.watchedTutorial == 1 && TutorialController.Instance != null)
            TutorialController.Instance.gameObject.SetActive(false);

        for (int i = ParkingController.Instance.UnlockedSpotCount; i < _data.unlockedSpots; i++)
        {
            ParkingController.Instance.UnlockParkingSpot();
        }

        RaceController.Instance.MaxCarsOnTrack = _data.maxCarsOnTrack;

        foreach (CarData carData in _data.cars)
        {
            ParkingSpot spot = ParkingController.Instance.GetParkingSpotById(carData.spot);
            gc.SpawnNewCarFromLoad(spot, carData.level,
                new Vector3(carData.rotation[0], carData.rotation[1], carData.rotation[2]));

            if (carData.racing)
            {
                spot.CurrCar.randomWaypoint = carData.waypoint;
                spot.CurrCar.HandleRaceStart(true);
            }
        }
    }

    public void Save()
    {
        if (!doneLoading)
            return;

        GameController gc = GameController.Instance;
        SaveData data = new SaveData();

        data.currency = (gc.CurrCurrency + gc.CurrencyToAdd).value;
        data.lifetimeEarnings = gc.LifetimeEarnings.value;
        data.level = gc.CurrLevel;
        data.exp = gc.CurrExp;
        data.carsOwned = gc.CarsOwned;
        data.carsPurchased = gc.carsPurchased;
        data.watchedTutorial = gc.WatchedTutorial;
        data.unlockedSpots = ParkingController.Instance.UnlockedSpotCount;
        data.maxCarsOnTrack = RaceController.Instance.MaxCarsOnTrack;
        data.time = UnbiasedTime.Instance.Now().ToBinary();
        data.carsBought = gc.carsBought;

        for (int i = 0; i <= gc.HighestCarLevelUnlock; i++)
        {
            if (gc.CheckCarUnlocked(i))
                data.unlockedCars.Add(i);
        }

        for (int i = 0; i < ParkingController.Instance.UnlockedSpotCount; i++)
        {
            Car car = ParkingController.Instance.GetParkingSpotById(i).CurrCar;
            if (car == null)
                continue;

            CarData carData = new CarData();
            carData.spot = i;
            carData.level = car.CarLevel;
            carData.racing = car.IsRacing;
            carData.waypoint = car.CurrRacePoint;
            carData.rotation = new float[] { car.makerRota.x, car.makerRota.y, car.makerRota.z };
            data.cars.Add(carData);
        }

        SaveDataUtility.Save(savePath, data);
    }

    // Called on scene load.
    public void PrestigeEarningsCheck()
    {
        LoadOnlyTime();
    }

    /// <summary>
    /// Pays this area's earnings since its focus log was last read (each read empties it, so
    /// nothing is paid twice): active seconds at the full income per second, idle seconds capped
    /// at timeCapInMinutes and times idleMultiplier.
    /// </summary>
    public void LoadOnlyTime()
    {
        GameController gc = GameController.Instance;
        Earnings earnings = LevelManager.Instance.CalulateEarnings(gameObject.scene.name);
        Value perSecond = ParkingController.Instance.GetCurrentTotalCurrencyPerSecond();

        double idleSeconds = Math.Min(earnings.totalIdleSeconds, gc.timeCapInMinutes * 60.0);
        Value earned = perSecond * earnings.totalActiveSeconds + perSecond * idleSeconds * gc.idleMultiplier;

        if (earned > 0)
        {
            gc.CurrencyToAdd += earned;
            gc.LifetimeEarnings += earned;
        }

        // Hypermode ran on while away.
        if (earnings.hyperModeTime > 0)
        {
            float away = (float)(earnings.totalActiveSeconds + earnings.totalIdleSeconds);
            CM_AdController.Instance.currHypermodeDuration = Mathf.Max(0f, earnings.hyperModeTime - away);
        }

        gc.PrevTime = UnbiasedTime.Instance.Now();
    }
}
