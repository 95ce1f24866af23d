/*
 * A single popup, hidden on load, offers a free car for a level. ShowFreeCar resets and opens it
 * and locks other UI. WatchAdTogetFree requests a video with CompletedAd as its callback.
 * CompletedAd plays effects, flags the ad as watched and marks the shop for closing, then calls
 * HideFreeCar after a delay. HideFreeCar restores the UI, may prompt for a rating and hides the
 * shop once. HighlightUpgradedCar uses the watched flag to raise carToUpgrade one level.
 */
using Alrenix.CarMerger;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FreeCarPopup : MonoBehaviour
{
    /// <summary>
    /// Only the first popup to wake becomes Instance; any later one still hides itself in Awake.
    /// </summary>
    public static FreeCarPopup Instance;
    [SerializeField]
    private DG.Tweening.DOTweenAnimation bgAnim;
    [SerializeField]
    private Image currentCar;
    [SerializeField]
    private Image upgradedCar;
    [SerializeField]
    private GameObject rewardVidBtn;

    [Header("Completed Upgrade")]
    [SerializeField]
    private Image currentUpgradeCar;
    [SerializeField]
    private Image currentUpgradedCar;

    [SerializeField]
    private GameObject upgrade;
    [SerializeField]
    private GameObject upgradeComplete;
    [SerializeField]
    private ParticleSystem upgradeCompleteParticles;

    /// <summary>
    /// Level given to ShowFreeCar, passed on to the ad controller when the video is requested.
    /// </summary>
    int freeCarLevel;
    public int prevPurchased;
    /// <summary>
    /// Set by CompletedAd and cleared by HighlightUpgradedCar, so each completed ad allows at most
    /// one level-up.
    /// </summary>
    bool watchedAd = false;
    int freeCarsShown = 0;
    public int FreeCarsShown { get => freeCarsShown; set => freeCarsShown = value; }
    private Car carToUpgrade;
    /// <summary>
    /// False only between a completed ad and the next HideFreeCar, which then hides the shop and
    /// resets it.
    /// </summary>
    bool closed = true;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        // Read once at load, so it reflects GameController's purchase count at that moment.
        prevPurchased = GameController.Instance.CarsPurchased;
        // Starting hidden means the popup appears only through ShowFreeCar, which reactivates it.
        gameObject.SetActive(false);
    }

    public void ShowFreeCar(int _carlevel)
    {
        Debug.Log("ShowFreeCarShowFreeCarShowFreeCarShowFreeCarShowFreeCarShowFreeCarShowFreeCarShowFreeCarShowFreeCarShowFreeCarShowFreeCarShowFreeCarShowFreeCarShowFreeCarShowFreeCar");
        GameController.Instance.UIIsOpen = true;

        AudioController.Play("sfx_open_gift");

        if (FoldoutMenu.Instance != null)
        {
            FoldoutMenu.Instance.DeactivateFoldout();
        }

        freeCarLevel = _carlevel;

        // Panels are reset on every show so a previous completed state doesn't carry over.
        upgradeComplete.SetActive(false);
        upgrade.SetActive(true);
        rewardVidBtn.SetActive(true);
        gameObject.SetActive(true);

        bgAnim.DOPlayForwardAllById("Unlock");

        currentUpgradeCar.sprite = GameController.Instance.GetIsoSprite(_carlevel);
    }

    public void HideFreeCar()
    {
        GameController.Instance.UIIsOpen = false;

        AudioController.Play("sfx_button");

        if (FoldoutMenu.Instance != null)
        {
            FoldoutMenu.Instance.ActivateFoldout();
        }

        // Tested before the increment, so closes with counts 0, 5, 10 prompt: the first close
        // prompts, closes two to five don't, the sixth does.
        if (freeCarsShown == 0 || freeCarsShown % 5 == 0)
        {
            if (ImprovedRateUsPrompt.Instance != null)
            {
                ImprovedRateUsPrompt.Instance.RequestRateUs();
            }
        }
        freeCarsShown++;

        bgAnim.DOPlayBackwardsAllById("Unlock");

        // Hides the shop once after a completed ad and sets the flag back so later closes leave it
        // alone.
        if (!closed)
        {
            ShopPopupController.Instance.HideShop(true);
            closed = true;
        }
    }

    public void HighlightUpgradedCar()
    {
        if (watchedAd)
        {
            watchedAd = false;

            // The current model is hidden before the level rises; the next level must be inside
            // dragModelArr or the lookup fails.
            carToUpgrade.dragModelArr[carToUpgrade.CarLevel].SetActive(false);
            carToUpgrade.CarLevel++;
            // With more than one child the level object itself becomes the drag model; otherwise
            // its first child is used.
            if (carToUpgrade.dragModelArr[carToUpgrade.CarLevel].transform.childCount > 1)
            {
                carToUpgrade.currentDragModel = carToUpgrade.dragModelArr[carToUpgrade.CarLevel];
            }
            else
            {
                carToUpgrade.currentDragModel = carToUpgrade.dragModelArr[carToUpgrade.CarLevel].transform.GetChild(0).gameObject;
            }
            carToUpgrade.dragModelArr[carToUpgrade.CarLevel].SetActive(true);
            ParkingController.Instance.GetParkingSpotById(GameController.Instance.LastParkingSpotId).IsTaken = true;
            carToUpgrade.CanDrag = true;

            AudioController.Play("sfx_open_gift");
        }
    }

    public void WatchAdTogetFree() {

        // Hiding the button first prevents a second request while the video is pending.
        rewardVidBtn.SetActive(false);

        // The ad controller decides when, and whether, CompletedAd runs.
        CM_AdController.Instance.ShowBuyFreeCarVideo(freeCarLevel, CompletedAd, adTypeID: 27, adSceneLocation: "free_getDragon_MainScene");


    }

    private void CompletedAd() {
        upgradeCompleteParticles.Play();
        AudioController.Play("sfx_open_gift", 1, 1.1f, 0);

        rewardVidBtn.SetActive(false);

        watchedAd = true;

        closed = false;

        // The 0.8-second delay lets the particles and sound play before closing; Invoke finds the
        // method by name, so renaming HideFreeCar breaks this call.
        Invoke("HideFreeCar", 0.8f);
    }

}
