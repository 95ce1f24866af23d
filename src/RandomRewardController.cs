using UnityEngine;

public class RandomRewardController : MonoBehaviour
{
    [Tooltip("Minutes between two crates")]
    [SerializeField]
    private float crateSpawnFrequency = 1.5f;

    private float timer;

    public float GetCrateSpawnFrequency()
    {
        return crateSpawnFrequency;
    }

    /// <summary>
    /// Once the time is up, the crate waits for a free spot and the end of the tutorial.
    /// </summary>
    private void Update()
    {
        timer += Time.deltaTime;

        if (timer < crateSpawnFrequency * 60f || TutorialController.Instance.gameObject.activeSelf ||
            ParkingController.Instance.GetFirstAvailableSpot() == null)
            return;

        timer = 0;

        // The same level the buy button offers.
        GameController gc = GameController.Instance;
        Car crate = gc.SpawnNewCar(gc.HighestCarLevelUnlock > 4 ? gc.GetHighestCarLevel() - 4 : 0, false, true);
        crate.EnableAsCrate();
    }
}
