/*
 * Holds the race track's waypoints and its capacity. CanRace compares the on-track count, which
 * callers set through CurrCarsOnTrack, with MaxCarsOnTrack. Setting the maximum redraws the
 * TrackLimitIndicator when one exists. racers records each car added, without duplicates; this
 * class only ever adds to it.
 */
using System.Collections.Generic;
using UnityEngine;

public class RaceController : MonoBehaviour
{
    public static RaceController Instance;

    public List<Transform> racePoints;

    // Track places at the start; GameController adds one per level.
    [SerializeField]
    private int maxCarsOnTrack = 3;

    private int currCarsOnTrack;
    private List<Car> racers = new List<Car>();

    public int CurrCarsOnTrack
    {
        get { return currCarsOnTrack; }
        set { currCarsOnTrack = value; }
    }

    public int MaxCarsOnTrack
    {
        get { return maxCarsOnTrack; }
        set
        {
            maxCarsOnTrack = value;

            // The null check lets the maximum be set before the indicator's Awake has run.
            if (TrackLimitIndicator.Instance != null)
                TrackLimitIndicator.Instance.EnableFillArrowSprite();
        }
    }

    public bool CanRace
    {
        // With 3 cars on track and a maximum of 3 this gives false.
        get { return currCarsOnTrack < maxCarsOnTrack; }
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public Vector3 GetRacePoint(int _index)
    {
        // _index must lie within racePoints, or the list throws.
        return racePoints[_index].position;
    }

    public Vector3[] GetRacePointPositions()
    {
        // A fresh array is built on every call, so callers may change it freely.
        Vector3[] positions = new Vector3[racePoints.Count];
        for (int i = 0; i < racePoints.Count; i++)
        {
            positions[i] = racePoints[i].position;
        }

        return positions;
    }

    public int GetRacePointCount()
    {
        return racePoints.Count;
    }

    public void AddRacer(Car _car)
    {
        // Adding the same car twice keeps only one entry.
        if (!racers.Contains(_car))
            racers.Add(_car);
    }

    public bool CheckIfActiveRacer(Car _car)
    {
        return racers.Contains(_car);
    }
}
