/*
 * Owns the ordered parking spots. Awake numbers each spot by its list index, activates the first
 * ones and remembers the last active spot; UnlockParkingSpot then activates spots one at a time in
 * list order. Free-spot lookups, open-spot counts and drop markers scan only the unlocked prefix,
 * while the car count, the currency total and marker hiding scan the whole list. Occupancy lives
 * in each ParkingSpot's CurrCar and IsTaken, so this class keeps no record of cars itself.
 */
using System.Collections.Generic;
using Alrenix.CarMerger;
using UnityEngine;

// The first unlockedSpotsAtStart spots are open, the rest inactive until level-ups unlock them.
public class ParkingController : MonoBehaviour
{
    public static ParkingController Instance;

    // All spots in index order.
    [SerializeField]
    private List<ParkingSpot> parkingSpots;

    [SerializeField]
    private int unlockedSpotsAtStart = 4;

    private int unlockedSpotCount;
    private ParkingSpot lastUnlockedSpot;

    public int UnlockedSpotCount
    {
        get { return unlockedSpotCount; }
    }

    public ParkingSpot LastUnlockedSpot
    {
        get { return lastUnlockedSpot; }
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        // The count is clamped to the list size, so a start count of 4 with 3 spots unlocks 3 and
        // no index runs past the end.
        unlockedSpotCount = Mathf.Min(unlockedSpotsAtStart, parkingSpots.Count);

        for (int i = 0; i < parkingSpots.Count; i++)
        {
            parkingSpots[i].ParkingIndex = i;
            parkingSpots[i].gameObject.SetActive(i < unlockedSpotCount);
        }

        // With zero spots unlocked, LastUnlockedSpot stays null.
        if (unlockedSpotCount > 0)
            lastUnlockedSpot = parkingSpots[unlockedSpotCount - 1];
    }

    public ParkingSpot GetFirstAvailableSpot()
    {
        // Searches from the lowest index, so cars fill spots in list order. Null means every
        // unlocked spot is taken.
        for (int i = 0; i < unlockedSpotCount; i++)
        {
            if (!parkingSpots[i].IsTaken)
                return parkingSpots[i];
        }

        return null;
    }

    public ParkingSpot GetParkingSpotById(int _id)
    {
        // There is no bounds check: an id outside 0..Count-1 throws ArgumentOutOfRangeException.
        return parkingSpots[_id];
    }

    public void UnlockParkingSpot()
    {
        // Once every spot is unlocked, further calls change nothing and LastUnlockedSpot keeps the
        // final spot.
        if (unlockedSpotCount >= parkingSpots.Count)
            return;

        // unlockedSpotCount is the index of the first locked spot: with 4 unlocked, index 4 opens
        // and the count becomes 5.
        lastUnlockedSpot = parkingSpots[unlockedSpotCount];
        lastUnlockedSpot.gameObject.SetActive(true);
        unlockedSpotCount++;
    }

    // Another parked car of _car's level, neither wrapped, below the top level.
    public bool CheckIfMergeable(ParkingSpot _spot, Car _car)
    {
        Car other = _spot.CurrCar;

        // The last condition requires a model for the next level. With 10 models, level 8 may
        // merge into 9, but level 9 may not merge.
        return _spot.IsTaken && other != null && other != _car && !other.IsRacing &&
               other.CarLevel == _car.CarLevel && !other.giftWrapping.enabled && !_car.giftWrapping.enabled &&
               _car.CarLevel + 1 < _car.dragModelArr.Length;
    }

    // Marks the spots _car may be dropped on: free ones and ones it can merge with.
    public void ShowAvailableSpots(Car _car, int _level)
    {
        for (int i = 0; i < unlockedSpotCount; i++)
        {
            ParkingSpot spot = parkingSpots[i];
            // Locked spots are left untouched here; HideAvailableSpots clears the markers on every
            // spot.
            spot.availableMarker.SetActive(!spot.IsTaken || CheckIfMergeable(spot, _car));
        }
    }

    public void HideAvailableSpots()
    {
        foreach (ParkingSpot spot in parkingSpots)
        {
            spot.availableMarker.SetActive(false);
        }
    }

    public int GetCarCount()
    {
        int count = 0;
        foreach (ParkingSpot spot in parkingSpots)
        {
            if (spot.IsTaken)
                count++;
        }

        return count;
    }

    public int GetAmountOfOpenSpots()
    {
        int count = 0;
        for (int i = 0; i < unlockedSpotCount; i++)
        {
            if (!parkingSpots[i].IsTaken)
                count++;
        }

        return count;
    }

    public Value GetCurrentTotalCurrencyPerSecond()
    {
        // Parked cars' CurrencyPerSec are summed through Value's + operator, starting from the
        // implicit conversion of 0; an empty lot gives 0.
        Value total = 0;
        foreach (ParkingSpot spot in parkingSpots)
        {
            if (spot.IsTaken && spot.CurrCar != null)
                total += spot.CurrCar.CurrencyPerSec;
        }

        return total;
    }
}
