/*
 * Advances a four-stage tutorial every frame from game state. CarPurchase moves on once two cars
 * are parked or level 1 is unlocked, Merge once that unlock exists, and Race once a car is on the
 * track. Any stage jumps straight to Free when WatchedTutorial is nonzero. Only the current
 * stage's hint is shown. Reaching Free stores WatchedTutorial = 1 and disables the object, which
 * RandomRewardController reads as the tutorial being over.
 */
using UnityEngine;

public class TutorialController : MonoBehaviour
{
    public enum TutorialStage
    {
        CarPurchase,
        Merge,
        Race,
        Free
    }

    public static TutorialController Instance;

    public TutorialStage tutStage = TutorialStage.CarPurchase;

    [Tooltip("Hint shown during each stage, in TutorialStage order")]
    [SerializeField]
    private GameObject[] stageHints;

    public TutorialStage TutStage
    {
        get => tutStage;
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    /// <summary>
    /// Decided per frame, since the save (WatchedTutorial) is loaded after this Awake.
    /// </summary>
    private void Update()
    {
        // The checks run in sequence within one frame, so an existing unlock can carry CarPurchase
        // through Merge to Race at once.
        if (tutStage == TutorialStage.CarPurchase && (ParkingController.Instance.GetCarCount() >= 2 ||
                                                      GameController.Instance.HighestCarLevelUnlock >= 1))
            tutStage = TutorialStage.Merge;

        if (tutStage == TutorialStage.Merge && GameController.Instance.HighestCarLevelUnlock >= 1)
            tutStage = TutorialStage.Race;

        if ((tutStage == TutorialStage.Race && RaceController.Instance.CurrCarsOnTrack > 0) ||
            GameController.Instance.WatchedTutorial != 0)
            tutStage = TutorialStage.Free;

        for (int i = 0; i < stageHints.Length; i++)
        {
            // Hint i is shown only during stage i, for example index 1 during Merge.
            stageHints[i].SetActive(i == (int) tutStage);
        }

        if (tutStage == TutorialStage.Free)
        {
            GameController.Instance.WatchedTutorial = 1;
            gameObject.SetActive(false);
        }
    }
}
