/*
 * Runs the central state of an idle car game scene: the balance and pending currency, experience
 * and level, car purchases and prices, the hypermode ad button, timed free-coin buttons, localized
 * title sprites, notifications and the no-ads purchase. Other components reach it through the
 * static Instance set in Awake. A purchase goes from BuyButtonPressed or the shop into
 * SpawnNewCar, which subtracts the price through CurrencyToAdd. The MEC coroutine CurrencyUpdate
 * then moves that pending amount into currCurrency a fraction at a time. Update polls every frame
 * to refresh the progress bar, sell-button fade, reward timers, hypermode button and buy-button
 * price. Losing focus or pausing saves through DataController and schedules notifications; coming
 * back clears them and reloads the saved time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alrenix.CarMerger;
using Alrenix.ComboPool.Ads;
using DailyChallenges;
using DG.Tweening;
using GameAnalyticsSDK;
using MEC;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Points at the first GameController that runs Awake; later instances leave it unchanged. The
    /// rest of this class reaches the controller through it.
    /// </summary>
    public static GameController Instance;

    [Header("Game Settings")]

    [Tooltip("Level 1 price multiplier")]
    public float priceMultiplier = 1.07f;

    [Tooltip("Multiplier for the car prices in the shop")]
    public float shopMultiplier = 1.15f;

    [Tooltip("Used to multiply with the idle earnings")]
    public float idleMultiplier = 0.01f;

    [Tooltip("Time used to cap the idle earnings")]
    public float timeCapInMinutes = 480f;

    [Tooltip("Percentage increase of earnings when track is full")]
    public float earningsPercentageIncrease = 10f;

    [Header("Unlock Area")]
    [Tooltip("Starts counting at 0")]
    public int unlockCarLevel = 14;

    public Sprite unlockArea;
    public bool areaUnlocked = false;

    /// <summary>
    /// Cars bought per car level, indexed by level. GetShopCarPrice and CarPrice use each count as
    /// an exponent, so the list needs an entry for every level that can be bought.
    /// </summary>
    [Header("Shop V2")] public List<int> carsBought;
    /// <summary>
    /// Base shop price per car level, indexed the same way as carsBought.
    /// </summary>
    public List<Value> shopStartPrices;

    [Header("Car Settings")]
    [SerializeField]
    private GameObject carPrefab;

    [SerializeField]
    private Sprite[] isoSprites;

    [SerializeField]
    private Sprite[] topSprites;

    [SerializeField]
    private Color[] carColors;

    /// <summary>
    /// Income per lap of a level-0 car; GetIncomePerLap doubles it once per level.
    /// </summary>
    [SerializeField]
    public Value carIncome = 50;

    [SerializeField]
    private float[] carSpeeds;

    [Header("UI References")]
    [SerializeField]
    private TextMeshProUGUI currency;

    [SerializeField]
    private TextMeshProUGUI currencyPerSec;

    [SerializeField]
    private TextMeshProUGUI carPriceText;

    [SerializeField]
    public TextMeshProUGUI levelIndicator;

    [SerializeField]
    public GameObject expParticleTarget;

    [SerializeField]
    private Slider levelProgressBar;

    [SerializeField]
    private GameObject raceStartObject;

    [SerializeField]
    private GameObject shopButton;

    [SerializeField]
    public GameObject buyButton;

    [SerializeField]
    private GameObject sellButton;

    [Header("Hypermode")]
    public GameObject hypermodeCanvasObject;

    [SerializeField]
    private Image levelUPImage;

    public Image hypermodeButtonImg;
    public GameObject hypermodeTimeRemainingParent;
    public TextMeshProUGUI hypermodeTimeRemaining;
    public Sprite hypermodeExtensionImg;
    public Sprite defaultHypermodeImg;

    public float hypermodeIndicatorTime = 3f;

    public GameObject hypermodeIndicator;

    private float hypermodeIndicatorTimer;

    /// <summary>
    /// Read from this scene's LevelSetting in Awake. UpdateHypermodeIndicator shows the indicator
    /// only while this is HypermodeFinished, and sets it to None when the timer runs out.
    /// </summary>
    LevelSetting.NotificationReason notificationReason;

    /// <summary>
    /// Each entry holds a notification title and body split by a single '|'.
    /// ScheduleIdleNotifications reads split[0] and split[1], so every entry needs that separator.
    /// </summary>
    private string[] idleEarningsText = new string[]
    {
        "Your earnings are full,|time to expand!",
        "Your cars earned a lot,|spend it!",
        "Buy new cars|with your acquired earnings!",
    };

    /// <summary>
    /// Picked at random for the second, later idle notification; uses the same '|' layout as
    /// idleEarningsText.
    /// </summary>
    private string[] idleEarningsReminderText = new string[]
    {
        "Forgot to collect?|Collect now!",
        "Your earnings are full,|And waiting to be spent.",
        "Your earnings are full,|what are you waiting for?",
    };

    #region Getters & Setters

    /// <summary>
    /// Car levels unlocked so far, in the order they were unlocked. Awake seeds it with level 0,
    /// UnlockCar appends without duplicates, and GetHighestCarLevel returns its last entry.
    /// </summary>
    private List<int> unlockedCars = new List<int>();

    public GameObject StartObject
    {
        get { return raceStartObject; }
    }

    public bool UIIsOpen
    {
        get { return uiIsOpen; }
        // Writing through the property also pushes the new state to LevelButtons.UpdateButtons;
        // writing the field directly skips that.
        set
        {
            uiIsOpen = value;
            LevelButtons.Instance.UpdateButtons(uiIsOpen);
        }
    }

    public DateTime PrevTime
    {
        get { return prevTime; }
        set { prevTime = value; }
    }

    public int WatchedTutorial
    {
        get => watchedTutorial;
        set => watchedTutorial = value;
    }

    public Value LifetimeEarnings
    {
        get => lifetimeEarnings;
        set => lifetimeEarnings = value;
    }

    public Value CurrCurrency
    {
        get { return currCurrency; }
        // Writing the balance here also updates the currency label. CurrencyUpdate writes the
        // field directly and sets the label itself.
        set
        {
            currCurrency = value;

            currency.text = currCurrency.ValueString;
        }
    }

    public Value CurrencyToAdd
    {
        get { return currencyToAdd; }
        // Pending change to the balance, which CurrencyUpdate moves into currCurrency over several
        // frames; a purchase subtracts its price here. Each write restarts the DOTween animation
        // on the currency label's parent.
        set
        {
            currencyToAdd = value;

            currency.transform.parent.GetComponent<DOTweenAnimation>().DORestart();
        }
    }

    public Value CarPrice
    {
        get
        {
            // Recomputed on every read from carsBought[0] and cached in carPrice: with two bought,
            // 100 × 1.07² ≈ 114.49.
            carPrice = 100 *
                       Mathf.Pow(priceMultiplier, carsBought[0]);

            return carPrice;
        }
    }

    public int CarsOwned
    {
        get { return carsOwned; }
        // Setting the owned count refreshes carPriceText with CarPrice. ChangeBuyButtonSprite
        // rewrites the same label from GetShopCarPrice in each Update.
        set
        {
            carsOwned = value;

            carPriceText.text = CarPrice.ValueString;
        }
    }

    public int CarsPurchased
    {
        get { return carsPurchased; }
        // Counts the purchases SpawnNewCar lets qualify. The upgrade popup shows the last bought
        // car's sprite only when three conditions hold: level 5 is unlocked, the new count differs
        // from the popup's prevPurchased, and the count is a multiple of 10 (10, 20, ...).
        // prevPurchased then records the count, so the same value triggers the popup once.
        set
        {
            carsPurchased = value;
            if (UpgradeCarPopup.Instance.prevPurchased != Instance.CarsPurchased)
            {
                if (CheckCarUnlocked(5) && CarsPurchased % 10 == 0)
                {
                    UpgradeCarPopup.Instance.ShowUpgradeCar(GetIsoSprite(LastCarLevelPurchased));
                    UpgradeCarPopup.Instance.prevPurchased = Instance.CarsPurchased;
                }
            }
            else if (UpgradeCarPopup.Instance.prevPurchased != Instance.CarsPurchased &&
                     !CheckCarUnlocked(5))
            {
                UpgradeCarPopup.Instance.prevPurchased = Instance.CarsPurchased;
            }
        }
    }

    public int LastCarLevelPurchased
    {
        get { return lastCarLevelPurchased; }
        set { lastCarLevelPurchased = value; }
    }

    public int LastParkingSpotId
    {
        get { return lastParkingSpotId; }
        set { lastParkingSpotId = value; }
    }

    public int CurrExp
    {
        get => currExp;
        // Experience toward the next level. The threshold is 5 × 1.25^(level − 1), so level 1
        // needs 5 and level 3 needs 7.8125. Reaching it raises CurrLevel by one, logs the new
        // level and resets experience to 0, dropping any surplus.
        set
        {
            currExp = value;

            if (currExp >= 5f *
                Mathf.Pow(1.25f, CurrLevel - 1))
            {
                CurrLevel++;
                SwiftSDK.commonLog("player_current_level", "level=" + CurrLevel);
                currExp = 0;
            }
        }
    }

    public Value CurrencyPerLap
    {
        get { return currencyPerLap; }
        set { currencyPerLap = value; }
    }

    public int CurrLevel
    {
        get { return currLevel; }
        // Setting the level always updates the label. The gameplay effects below run only after
        // DataController is done loading or when VoodooTest.Instance exists; before that, a write
        // changes only the number and its label.
        set
        {
            currLevel = value;
            levelIndicator.text = currLevel + string.Empty;

            if (!DataController.Instance.DoneLoading && VoodooTest.Instance == null)
                return;

            // Each accepted level change opens one more parking spot, allows one more car on the
            // track and shows the level popup.
            ParkingController.Instance.UnlockParkingSpot();

            RaceController.Instance.MaxCarsOnTrack++;

            LevelPopupController.Instance.ShowLevelPopup();

            // Levels 5 and 10 also send a custom analytics event.
            switch (value)
            {
                case 5:
                    VoodooSauce.TrackTenjinCustomEvent("Level5");
                    break;
                case 10:
                    VoodooSauce.TrackTenjinCustomEvent("Level10");
                    break;
            }
        }
    }

    public bool PlayerIsDragging
    {
        get { return playerIsDragging; }
        set { playerIsDragging = value; }
    }

    public Car CurrDragCar
    {
        get { return currDragCar; }
        set { currDragCar = value; }
    }

    public float HypermodeTimescale
    {
        get { return hypermodeTimescale; }
        set { hypermodeTimescale = value; }
    }

    public float HypermodeTrailTime
    {
        get { return hypermodeTrailTime; }
        set { hypermodeTrailTime = value; }
    }

    public int HighestCarLevelUnlock
    {
        get => highestCarLevelUnlock;
    }

    public float FreeSpinCooldown
    {
        get => freeSpinCooldown;
        set => freeSpinCooldown = value;
    }

    #endregion

    #region DemoPoint

    public bool IsNoAds = false;
    public string productId;
    #endregion


    public List<int> carDiscountCounter;
    public Sprite[] levelSprites;
    public Sprite shadowSprite;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        // Caps the frame rate at 60 and keeps the screen from sleeping.
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        shopButton.SetActive(false);
        // The balance starts at 1000 with no lap income. Level 0 counts as unlocked from the
        // start, so GetHighestCarLevel has an entry before ChangeBuyButtonSprite reads it.
        CurrCurrency = 1000;
        CurrencyPerLap = 0;
        unlockedCars.Add(0);
        ChangeBuyButtonSprite();
        // On the first run, marks the initial unlock in PlayerPrefs and logs car level 1 to
        // GameAnalytics. If VoodooTest.Instance exists, the method returns before the notification
        // reason is read and before OnSceneLoad is subscribed.
        if (PlayerPrefs.GetInt("SetInitialUnlock") != 1)
        {
            if (VoodooTest.Instance != null)
            {
                return;
            }

            GameAnalytics.NewDesignEvent("CarLevel:" + 1);
            PlayerPrefs.SetInt("SetInitialUnlock", 1);
            PlayerPrefs.Save();
        }

        // The scene's name selects its LevelSetting, whose notificationReason drives the hypermode
        // indicator.
        notificationReason = LevelManager.Instance
            .GetLevelSettingByName(gameObject.scene.name)
            .notificationReason;

        hypermodeIndicatorTimer = hypermodeIndicatorTime;

        Debug.Log("Scene openend, notificationReason:" + notificationReason + " hypermodeIndicatorTime:" +
                  hypermodeIndicatorTime);
        // OnDestroy removes this handler again.
        SceneManager.sceneLoaded += OnSceneLoad;
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoad;
    }

    public Sprite[] nameUsaSprite;
    public Sprite[] nameChinaSprite;
    public Sprite[] namefantiSprite;

    private void Start()
    {
        // Logs the game start, loads every sprite under the Resources path "Nunber" into sprites,
        // and starts the currency coroutine on MEC's Timing. It then clears pending notifications
        // and loads the saved time.
        SwiftSDK.commonLog("start_game", string.Empty);
        sprites = Resources.LoadAll<Sprite>("Nunber");
        Timing.RunCoroutine(CurrencyUpdate());
        ResetNotifications();
        DataController.Instance.LoadOnlyTime();
    }

    public Sprite[] sprites;

    #region AFKModeRevised

    public Image currentBuyDragon;
    public Sprite[] BuyDragonSprites;
    public GameObject oneceAdButton;
    public GameObject expParticlesPrefab;

    /// <summary>
    /// Seconds left before free-coin button 0 appears. UpdateFreeAwadTime_0 counts it down once the
    /// tutorial is closed and the level is at least 3.
    /// </summary>
    public float currentTimer_0;

    public float currentTimer_1;

    public float currentTimer_2;
    /// <summary>
    /// The three free-coin buttons, by index 0–2. getActiveButton places the visible ones in the
    /// pos slots in array order.
    /// </summary>
    public GameObject[] button;

    /// <summary>
    /// Set once the matching timer runs out; while it is true, the matching countdown method
    /// returns at once.
    /// </summary>
    private bool canEarn_0;
    private bool canEarn_1;
    private bool canEarn_2;
    /// <summary>
    /// Number of free-coin buttons on screen. Each timer that runs out adds one, UpdateBoxState
    /// subtracts one when it hides a button, and UpdatePos repositions buttons only while this is
    /// above 0.
    /// </summary>
    public int currentShowButtonCount;
    /// <summary>
    /// Screen slots for visible free-coin buttons; it needs at least as many entries as buttons
    /// that can be shown at once.
    /// </summary>
    public Vector2[] pos;

    #endregion

    private void Update()
    {
        ByPlatformInitPanelTitle();
        UpdateWatchButtonSprite();

        // Eases the bar and the fill image toward currExp divided by the level threshold, at 2.5 ×
        // deltaTime per frame. Both are then clamped to 0–1, so a ratio above 1 cannot overfill
        // them.
        levelProgressBar.value = Mathf.Lerp(levelProgressBar.value,
            currExp / (5f * Mathf.Pow(1.25f, CurrLevel - 1)), Time.deltaTime * 2.5f);
        levelUPImage.fillAmount = Mathf.Lerp(levelUPImage.fillAmount,
            currExp / (5f * Mathf.Pow(1.25f, CurrLevel - 1)), Time.deltaTime * 2.5f);

        levelProgressBar.value = Mathf.Clamp(levelProgressBar.value, 0, 1);
        levelUPImage.fillAmount = Mathf.Clamp(levelUPImage.fillAmount, 0, 1);

        // Enables the buy button once the balance plus pending currency exceeds the level-0
        // CarPrice; this check only ever turns it on.
        if (currCurrency + currencyToAdd > CarPrice)
        {
            if (!buyButton.GetComponent<Button>().interactable)
            {
                buyButton.GetComponent<Button>().interactable = true;
            }
        }

        // Fades the sell button to full opacity in 0.125 seconds while a car is being dragged, and
        // back to 0.25 otherwise.
        if (playerIsDragging && sellButton.GetComponent<CanvasGroup>().alpha == 0.25f)
        {
            sellButton.GetComponent<CanvasGroup>().DOFade(1, .125f)
                .SetAutoKill();
        }
        else if (!playerIsDragging && sellButton.GetComponent<CanvasGroup>().alpha != 0.25f)
        {
            sellButton.GetComponent<CanvasGroup>().DOFade(0.25f, .125f)
                .SetAutoKill();
        }

        // Rewrites the per-second label only when ParkingController's total changes.
        Value currencyPerSecond =
            ParkingController.Instance.GetCurrentTotalCurrencyPerSecond();

        if (prevTotalCurrencyPerSec != currencyPerSecond)
        {
            prevTotalCurrencyPerSec = currencyPerSecond;
            currencyPerSec.text = currencyPerSecond.ValueStringDecimal;
        }

        // Free-coin timers run only while the tutorial is hidden and from level 3 onward.
        if (!TutorialController.Instance.gameObject.activeSelf && CurrLevel >= 3)
        {
            UpdateFreeAwadTime_0();
            UpdateFreeAwadTime_1();
            UpdateFreeAwadTime_2();
        }

        UpdateHypermodeButtonState();

        UpdateHypermodeIndicator();

        ChangeBuyButtonSprite();

        UpdateBoxState();

        UpdatePos();
    }

    public void BuyButtonPressed()
    {
        // During the tutorial, buying is allowed only at the CarPurchase stage.
        if (TutorialController.Instance.gameObject.activeSelf)
        {
            if (TutorialController.Instance.tutStage != TutorialController.TutorialStage.CarPurchase)
            {
                InformationPopupController.Instance.ShowNotification("Please complete the tutorial");
                return;
            }
        }


        // Checks for a free spot first, so a full lot shows "No more space" before any price logic
        // runs.
        ParkingSpot spot = ParkingController.Instance.GetFirstAvailableSpot();
        if (spot == null)
        {
            InformationPopupController.Instance.ShowNotification("No more space");
            return;
        }

        // Once past level 4, the level bought trails the unlocked level by four: highest 7 buys
        // level 3, and anything up to 4 buys level 0. The check reads highestCarLevelUnlock, the
        // running maximum, but the level comes from GetHighestCarLevel, the last unlocked entry.
        // If the balance plus pending currency is below that level's shop price, the free-car
        // popup for that level opens instead of a purchase.
        if (HighestCarLevelUnlock > 4)
        {
            if ((currCurrency + currencyToAdd) < GetShopCarPrice(GetHighestCarLevel() - 4))
            {
                FreeCarPopup.Instance.ShowFreeCar(GetHighestCarLevel() - 4);
            }
            else
            {
                SpawnNewCar(GetHighestCarLevel() - 4);
            }
        }
        else
        {
            if ((currCurrency + currencyToAdd) < GetShopCarPrice(0))
            {
                FreeCarPopup.Instance.ShowFreeCar(0);
            }
            else
            {
                SpawnNewCar(0);
            }
        }
    }

    public void HypermodePressed()
    {
        // Asks the ad controller to play the hypermode video, with CompletedHypermodeAdWatch as
        // the completion callback.
        CM_AdController.Instance.ShowHypermodeVideo(CompletedHypermodeAdWatch, 24, "double_reward");
    }

    private void UpdateHypermodeIndicator()
    {
        // While the scene's reason is HypermodeFinished, the indicator stays shown as
        // hypermodeIndicatorTimer counts down from hypermodeIndicatorTime. When it reaches 0 the
        // reason becomes None, so the indicator stays hidden for the rest of the scene. Any other
        // reason keeps it hidden.
        if (notificationReason == LevelSetting.NotificationReason.HypermodeFinished)
        {
            if (hypermodeIndicatorTimer > 0)
            {
                hypermodeIndicatorTimer -= Time.deltaTime;

                if (!hypermodeIndicator.activeSelf)
                {
                    hypermodeIndicator.SetActive(true);
                }
            }
            else
            {
                notificationReason = LevelSetting.NotificationReason.None;

                hypermodeIndicator.SetActive(false);
            }
        }
        else
        {
            if (hypermodeIndicator.activeSelf)
            {
                hypermodeIndicator.SetActive(false);
            }
        }
    }

    private void UpdateHypermodeButtonState()
    {
        // Runs every frame. While CanUseHyperMode is false, the button offers an extension if a
        // reward ad is ready and currHypermodeDuration is below 150; otherwise it is disabled and
        // wired back to HypermodePressed. Listeners are removed before each add, so repeated
        // frames don't stack handlers.
        if (!CM_AdController.Instance.CanUseHyperMode)
        {
            if (Ad.Instance.RewardAdIsAvailable() && CM_AdController.Instance.currHypermodeDuration < 150)
            {
                hypermodeButtonImg.GetComponent<Button>().interactable = true;
                hypermodeButtonImg.GetComponent<Button>().onClick.RemoveAllListeners();
                hypermodeButtonImg.GetComponent<Button>().onClick.AddListener(() =>
                {
                    HypermodeExtensionPressed();
                });
                hypermodeButtonImg.sprite = hypermodeExtensionImg;
            }
            else
            {
                hypermodeButtonImg.GetComponent<Button>().interactable = false;
                hypermodeButtonImg.GetComponent<Button>().onClick.RemoveAllListeners();
                hypermodeButtonImg.GetComponent<Button>().onClick.AddListener(() =>
                {
                    HypermodePressed();
                });
                hypermodeButtonImg.sprite = defaultHypermodeImg;
            }
        }
        else if (hypermodeButtonImg.sprite == hypermodeExtensionImg)
        {
            hypermodeButtonImg.GetComponent<Button>().interactable = true;
            hypermodeButtonImg.GetComponent<Button>().onClick.RemoveAllListeners();
            hypermodeButtonImg.GetComponent<Button>().onClick.AddListener(() =>
            {
                HypermodePressed();
            });
            hypermodeButtonImg.sprite = defaultHypermodeImg;
        }
    }

    public void HypermodeExtensionPressed()
    {
        // With no reward ad ready, tells the player and hides the hypermode button; otherwise
        // plays the ad with CompletedHypermodeExtension as the callback.
        if (!Ad.Instance.RewardAdIsAvailable())
        {
            InformationPopupController.Instance.ShowNotification("Sorry, Ad is not available");
            hypermodeButtonImg.gameObject.SetActive(false);
        }
        else
        {
            Ad.Instance.ShowRewardAd(CompletedHypermodeExtension,25, "double_reward_again");
        }
    }

    private void CompletedHypermodeExtension(bool _success)
    {
        // On success, logs a GameAnalytics design event when VoodooTest.Instance is null. If
        // CanUseHyperMode is true, it hands the result to CompletedHypermodeVideo. Otherwise it
        // adds 150 to currHypermodeDuration, capped at 300: 120 becomes 270 and 200 becomes 300.
        if (_success)
        {
           if (VoodooTest.Instance == null)
           {
               GameAnalytics.NewDesignEvent("VideoReward:HypermodeExtension:Complete");
           }

            if (CM_AdController.Instance.CanUseHyperMode)
            {
                CM_AdController.Instance.CompletedHypermodeVideo(_success);
            }
            else
            {
                CM_AdController.Instance.currHypermodeDuration =
                    Mathf.Clamp(CM_AdController.Instance.currHypermodeDuration + 150f, 0f, 300f);
            }
        }
    }

    public void CompletedHypermodeAdWatch()
    {
        // Shows the hypermode canvas and clears the finished indicator by zeroing its timer and
        // reason. The sound and the "HyperModeCanvas" tween run only when withHypermodeAnimation
        // is set.
        hypermodeCanvasObject.gameObject.SetActive(true);
        hypermodeIndicatorTimer = 0;
        notificationReason = LevelSetting.NotificationReason.None;
        if (!CM_AdController.Instance.withHypermodeAnimation)
            return;
        Timing.RunCoroutine(
            PlayHypermodeActivationSound());

        DOTween.Restart("HyperModeCanvas");
    }

    private IEnumerator<float> PlayHypermodeActivationSound()
    {
        // Plays the hypermode sound twice, 2.5 seconds apart.
        AudioController.Play("sfx_hyper");
        yield return Timing.WaitForSeconds(2.5f);
        AudioController.Play("sfx_hyper");
    }

    public Car SpawnNewCar(int _carLevel = 0, bool _viaShop = false, bool _freeCar = false, bool _enableGift = true)
    {
        // Places a new car of the given level in the first free spot and returns it; if no spot is
        // free, it shows "No more space" and returns null. A paid car subtracts its shop price
        // from CurrencyToAdd before carsBought rises, so it pays the price for the current count.
        // Free cars skip the charge, the purchase stat, the sound and the buy-button particles.
        ParkingSpot spot = ParkingController.Instance.GetFirstAvailableSpot();

        if (spot == null)
        {
            InformationPopupController.Instance.ShowNotification("No more space");

            return null;
        }

        if (!_freeCar)
        {
            CurrencyToAdd -= GetShopCarPrice(_carLevel);
            DailyChallengeManager.UpdateStat(StatOptions.CarBought, 1);
            AudioController.Play("sfx_purchase");
        }

        GameObject newCarObject = Instantiate(carPrefab.gameObject);
        Car newCarReference = newCarObject.GetComponent<Car>();
        // Only this level's model is shown. If that model has more than one child it becomes the
        // drag model itself; otherwise its first child does.
        newCarReference.dragModelArr[_carLevel].SetActive(true);
        if (newCarReference.dragModelArr[_carLevel].transform.childCount > 1)
        {
            newCarReference.currentDragModel = newCarReference.dragModelArr[_carLevel];
        }
        else
        {
            newCarReference.currentDragModel = newCarReference.dragModelArr[_carLevel].transform.GetChild(0).gameObject;
        }

        newCarReference.shopBought = true;
        newCarReference.CarLevel = _carLevel;

        // Free cars replay the highlight tween; with gifts enabled they are also wrapped and can't
        // be dragged.
        if (_freeCar)
        {
            newCarReference.GetComponent<DOTweenAnimation>().DORestartById("HighlightAfterFreeCarAd");
            if (_enableGift)
            {
                newCarReference.EnableGiftWrapping();
                newCarReference.CanDrag = false;
            }
        }

        // The car starts at the buy or shop button, and targetPos holds the claimed spot's
        // position.
        if (!_viaShop)
        {
            newCarObject.transform.position = buyButton.transform.position;
        }
        else
        {
            newCarObject.transform.position = shopButton.transform.position;
        }

        newCarReference.targetPos = spot.transform.position;

        spot.Claim(newCarReference);

        // A wrapped car's spot shows the gift sprite as its occupied sprite.
        if (newCarReference.giftWrapping.enabled)
        {
            spot.occupiedSprite.sprite = newCarReference.giftWrapping.sprite;
        }

        newCarReference.CurrParkingSpot = spot;

        if (!_freeCar)
        {
            buyButton.GetComponentInChildren<ParticleSystem>().Play();
        }

        lastParkingSpotId = spot.ParkingIndex;
        lastCarLevelPurchased = _carLevel;

        if (!_freeCar)
        {
            // A paid purchase bumps carsBought for its level and raises CarsOwned. It also resets
            // that level's discount counter to 0, which removes the discount.
            carsBought[_carLevel]++;

            CarsOwned++;
            carDiscountCounter[_carLevel] = 0;
            // Integer division decides whether the purchase counts toward CarsPurchased. The
            // divisor is the highest level minus 4, clamped to 1–100. With highest level 9 the
            // divisor is 5, so level 5 gives 1 and counts, while level 4 gives 0 and doesn't. With
            // the highest level at 5 or below the divisor is 1, and every level from 1 up counts.
            if (_carLevel / Mathf.Clamp(GetHighestCarLevel() - 4, 1, 100) >=
                0.5f)
            {
                CarsPurchased++;
            }
        }

        // Free cars without gift wrapping count as owned right away.
        if (!_enableGift && _freeCar)
        {
            CarsOwned++;
        }
        // Random yaw of 150–210 degrees with a fixed 20-degree tilt, kept in makerRota so
        // SpawnNewCarFromLoad can restore the same rotation.
        float yaw = UnityEngine.Random.Range(150f,210f);
        newCarObject.transform.rotation =
            Quaternion.Euler(new Vector3(20, yaw, 0));
        newCarReference.makerRota = new Vector3(20, yaw, 0);
        return newCarReference;
    }
    
    
     public Car SpawnBuyNewCar(int _carLevel = 0, bool _viaShop = false, bool _freeCar = false, bool _enableGift = true)
    {
        // Places a car the same way as SpawnNewCar, but a paid car is not charged through
        // CurrencyToAdd and does not change CarsPurchased. It still logs the purchase stat, bumps
        // carsBought and CarsOwned and resets the discount counter, so the next shop price for
        // that level rises.
        ParkingSpot spot = ParkingController.Instance.GetFirstAvailableSpot();

        if (spot == null)
        {
            InformationPopupController.Instance.ShowNotification("No more space");

            return null;
        }

        if (!_freeCar)
        {
            DailyChallengeManager.UpdateStat(StatOptions.CarBought, 1);
            AudioController.Play("sfx_purchase");
        }

        GameObject newCarObject = Instantiate(carPrefab.gameObject);
        Car newCarReference = newCarObject.GetComponent<Car>();
        newCarReference.dragModelArr[_carLevel].SetActive(true);
        if (newCarReference.dragModelArr[_carLevel].transform.childCount > 1)
        {
            newCarReference.currentDragModel = newCarReference.dragModelArr[_carLevel];
        }
        else
        {
            newCarReference.currentDragModel = newCarReference.dragModelArr[_carLevel].transform.GetChild(0).gameObject;
        }

        newCarReference.shopBought = true;
        newCarReference.CarLevel = _carLevel;

        if (_freeCar)
        {
            newCarReference.GetComponent<DOTweenAnimation>().DORestartById("HighlightAfterFreeCarAd");
            if (_enableGift)
            {
                newCarReference.EnableGiftWrapping();
                newCarReference.CanDrag = false;
            }
        }

        if (!_viaShop)
        {
            newCarObject.transform.position = buyButton.transform.position;
        }
        else
        {
            newCarObject.transform.position = shopButton.transform.position;
        }

        newCarReference.targetPos = spot.transform.position;

        spot.Claim(newCarReference);

        if (newCarReference.giftWrapping.enabled)
        {
            spot.occupiedSprite.sprite = newCarReference.giftWrapping.sprite;
        }

        newCarReference.CurrParkingSpot = spot;

        if (!_freeCar)
        {
            buyButton.GetComponentInChildren<ParticleSystem>().Play();
        }

        lastParkingSpotId = spot.ParkingIndex;
        lastCarLevelPurchased = _carLevel;

        if (!_freeCar)
        {
            carsBought[_carLevel]++;

            CarsOwned++;
            carDiscountCounter[_carLevel] = 0;
        }

        if (!_enableGift && _freeCar)
        {
            CarsOwned++;
        }
        float yaw = UnityEngine.Random.Range(150f,210f);
        newCarObject.transform.rotation =
            Quaternion.Euler(new Vector3(20, yaw, 0));
        newCarReference.makerRota = new Vector3(20, yaw, 0);
        return newCarReference;
    }

    public void SpawnNewCarFromLoad(ParkingSpot _spot, int _carLevel, Vector3 rota)
    {
        GameObject newCarObject = Instantiate(carPrefab.gameObject);
        Car newCarReference = newCarObject.GetComponent<Car>();
        // Rebuilds a saved car directly at its spot with its saved rotation. It charges nothing,
        // changes no counters or CarsOwned, and has no move from a button.
        newCarReference.dragModelArr[_carLevel].SetActive(true);
        if (newCarReference.dragModelArr[_carLevel].transform.childCount > 1)
        {
            newCarReference.currentDragModel = newCarReference.dragModelArr[_carLevel];
        }
        else
        {
            //在数组中的下标为第几辆车，GameObject对象大于1表示该对象有两级，取出该车有几个级别
            newCarReference.currentDragModel = newCarReference.dragModelArr[_carLevel].transform.GetChild(0).gameObject;
        }

        newCarReference.CarLevel = _carLevel;
        newCarReference.transform.position = _spot.transform.position;
        newCarReference.transform.rotation = Quaternion.Euler(rota);
        newCarReference.makerRota = rota;
        _spot.Claim(newCarReference);
        newCarReference.CurrParkingSpot = _spot;
        newCarReference.shopBought = true;
    }

    public void UnlockCar(int _carLevel, bool _showPopUp = true)
    {
        // Levels already in unlockedCars are ignored, so repeated unlocks don't log, show the
        // popup or refresh requirements again.
        if (unlockedCars.Contains(_carLevel))
            return;

        // Any level of 5 or higher reveals the shop button.
        if (_carLevel >= 5)
        {
            shopButton.SetActive(true);
        }

        unlockedCars.Add(_carLevel);

        if (_showPopUp)
        {
            // Logs the level as level + 1, prefixed with LevelManager's analytics name when that
            // name is not empty, and only when VoodooTest.Instance is null.
            if (VoodooTest.Instance == null && LevelManager.Instance.GetAnalyticsName() == string.Empty)
            {
                GameAnalytics.NewDesignEvent("CarLevel:" + (_carLevel + 1) + string.Empty);
            }
            else if (VoodooTest.Instance == null)
            {
                GameAnalytics.NewDesignEvent(LevelManager.Instance.GetAnalyticsName() + ":CarLevel:" + (_carLevel + 1) +
                                             string.Empty);
            }

            UnlockPopupController.Instance.ShowUnlockObject(GetIsoSprite(_carLevel));
            UnlockPopupController.Instance.ShowUnlockObjectAnimation(_carLevel);
        }

        // highestCarLevelUnlock only ever rises, even if levels are unlocked out of order.
        if (_carLevel > highestCarLevelUnlock)
        {
            highestCarLevelUnlock = _carLevel;
        }
        LevelManager.Instance.UpdateUnlockRequirements();
    }

    public bool CheckCarUnlocked(int _id)
    {
        return unlockedCars.Contains(_id);
    }

    public int GetTotalCarsBought()
    {
        // Sums carsBought over all levels; an empty list gives 0.
        int total = 0;
        for (int i = 0; i < carsBought.Count; i++)
        {
            total += carsBought[i];
        }

        return total;
    }


    /// <summary>
    /// Cache written by the CarPrice getter.
    /// </summary>
    private Value carPrice = 100;

    public Value GetShopCarPrice(int i)
    {
        // Level 0 grows by priceMultiplier and higher levels by shopMultiplier, raised to the
        // number already bought. The discount factor is 1 − 0.1 × carDiscountCounter, rounded to
        // two places and clamped to 0.9–1, so at most 10% comes off. For example, a level-2 car
        // starting at 200 with three bought costs 200 × 1.15³ ≈ 304.18, or ≈ 273.76 with a counter
        // of 1 or more.
        Value carP;
        if (i > 0)
        {
            carP = shopStartPrices[i] *
                   Mathf.Pow(shopMultiplier,
                       Mathf.Clamp(carsBought[i], 0, Mathf.Infinity));
        }
        else
        {
            carP = shopStartPrices[i] *
                   Mathf.Pow(priceMultiplier,
                       Mathf.Clamp(carsBought[i], 0, Mathf.Infinity));
        }

        return carP * Mathf.Clamp((float) Math.Round(1 - Instance.carDiscountCounter[i] * 0.1f, 2), 0.9f, 1f);
    }

    public int GetHighestCarLevel()
    {
        // Returns the most recently unlocked level, which is the last entry of unlockedCars.
        // Awake's seed of level 0 keeps the list non-empty.
        return unlockedCars[unlockedCars.Count - 1];
    }

    public Color GetCarColorByLevel(int _carLevel)
    {
        return carColors[_carLevel];
    }

    public float GetCarScaleByLevel(int _carLevel)
    {
        // Every level uses scale 1.
        return 1;
    }

    public float GetCarSpeedByLevel(int _carLevel)
    {
        return carSpeeds[_carLevel];
    }

    public Value GetIncomePerLap(int _carLevel)
    {
        // Doubles per level from carIncome: level 3 earns 50 × 2³ = 400, or 440 with a full track
        // and the default 10% bonus. No bonus is applied when no TrackLimitIndicator exists.
        Value income = carIncome * Mathf.Pow(2, _carLevel);

        if (TrackLimitIndicator.Instance != null)
            if (TrackLimitIndicator.Instance.FullTrack)
            {
                income *= 1 + (earningsPercentageIncrease / 100f);
            }

        return income;
    }

    public Sprite GetIsoSprite(int _carLevel)
    {
        return isoSprites[_carLevel];
    }

    public Sprite GetTopSprite(int _carLevel)
    {
        return topSprites[_carLevel];
    }

    public Sprite GetLevelSprite(int _carLevel)
    {
        return levelSprites[_carLevel];
    }

    private IEnumerator<float> CurrencyUpdate()
    {
        // Endless coroutine that moves pending currency into the balance, waiting about one frame
        // per step. A positive amount moves a tenth of what remains each step: 1000 pending adds
        // 100 and leaves 900, then 90 moves. A negative amount moves a fifth: −500 pending takes
        // 100 off the balance and leaves −400.
        while (true)
        {
            if (currencyToAdd > 0)
            {
                for (Value i = currencyToAdd;
                     i >= 0;
                     i -= currencyToAdd / 10)
                {
                    yield return Timing.WaitForSeconds(Time.deltaTime);
                    currCurrency += currencyToAdd / 10;
                    currencyToAdd -= currencyToAdd / 10;
                    currency.text = currCurrency.ValueString;
                }
            }
            else if (currencyToAdd < 0)
            {
                for (Value i = currencyToAdd;
                     i <= 0;
                     i += currencyToAdd * -0.2f)
                {
                    yield return Timing.WaitForSeconds(Time.deltaTime);
                    currCurrency -= currencyToAdd * -0.2f;
                    currencyToAdd += currencyToAdd * -0.2f;
                    currency.text = currCurrency.ValueString;
                }
            }

            // Between batches, and while nothing is pending, waits one frame before checking
            // again.
            yield return Timing.WaitForOneFrame;
        }
    }

    #region BackGround

    private bool uiIsOpen = false;

    private DateTime prevTime;

    private int watchedTutorial = 0;

    private Value lifetimeEarnings = 0;

    /// <summary>
    /// CurrencyUpdate writes this and currencyToAdd directly, bypassing the property setters.
    /// </summary>
    public Value currCurrency = 0;

    public Value currencyToAdd = 0;

    private int carsOwned;

    public int carsPurchased;

    private int lastCarLevelPurchased;

    private int lastParkingSpotId = 0;

    private int currExp;

    private Value currencyPerLap = 0;

    /// <summary>
    /// Starts at level 1; the experience threshold uses currLevel − 1 as its exponent.
    /// </summary>
    private int currLevel = 1;

    /// <summary>
    /// Last per-second total shown, so Update rewrites the label only when the total changes.
    /// </summary>
    private Value prevTotalCurrencyPerSec;

    private bool playerIsDragging;

    private Car currDragCar;

    private float hypermodeTimescale = 1f;

    private float hypermodeTrailTime = 0.05f;

    /// <summary>
    /// Running maximum kept by UnlockCar and exposed read-only through HighestCarLevelUnlock.
    /// </summary>
    private int highestCarLevelUnlock;

    private float freeSpinCooldown;

    public void OnApplicationQuit()
    {
        // Saves through DataController when the application quits.
        DataController.Instance.Save();
    }

    /// <summary>
    /// Last focus state seen by OnApplicationFocus or OnApplicationPause. Both compare against it,
    /// so one switch saves and schedules once even when both callbacks fire for it.
    /// </summary>
    private bool currentFocus = true;

//前后台切换
    public void OnApplicationFocus(bool focus)
    {
        if (currentFocus == focus)
        {
            return;
        }

        currentFocus = focus;
        Debug.Log("Earnings: Apllication focus gameController!: " + focus);
        if (!focus)
        {
            DataController.Instance.Save();
            ScheduleNotifications();
        }

        if (focus)
        {
            DataController.Instance.LoadOnlyTime();
            ResetNotifications();
        }
    }

    public void OnApplicationPause(bool paused)
    {
        // A pause maps to focus false, so the method returns when the focus callback has already
        // handled this change.
        if (currentFocus == !paused)
        {
            return;
        }

        currentFocus = !paused;
        Debug.Log("Earnings: Apllication paused gameController!: " + paused);

        if (paused)
        {
            DataController.Instance.Save();
            ScheduleNotifications();
        }

        if (!paused)
        {
            DataController.Instance.LoadOnlyTime();
            ResetNotifications();
        }
    }

    void ResetNotifications()
    {
        NotificationManager.ClearActiveNotifications();
    }

    void ScheduleNotifications()
    {
        // Clears old notifications first. Idle notifications are scheduled only when the total
        // per-second income is above 0. A daily-challenge notice is scheduled only when the
        // earliest challenge time is positive, truncated to whole seconds.
        ResetNotifications();
        Value idlePerSec = ParkingController.Instance.GetCurrentTotalCurrencyPerSecond();
        if (idlePerSec > 0)
        {
            ScheduleIdleNotifications();
        }

        float daily = DailyChallengeManager.GetEarliestChallengeTime();

        if (daily > 0)
        {
            NotificationManager.ScheduleNotification("", "You unlocked a new challenge to complete!", (int) daily);
        }
    }

    void ScheduleIdleNotifications()
    {
        // Schedules a random teaser at the idle cap and a random reminder one day (86400 seconds)
        // later: with the 480-minute default, at 28800 and 115200 seconds.
        float idleCapInSeconds = timeCapInMinutes * 60;
        float idleCapPlusDay = idleCapInSeconds + 86400;

        string teaser = idleEarningsText[UnityEngine.Random.Range(0, idleEarningsText.Length)];
        string reminder = idleEarningsReminderText[UnityEngine.Random.Range(0, idleEarningsReminderText.Length)];

        string[] split = teaser.Split('|');

        NotificationManager.ScheduleNotification(split[0], split[1], (int) idleCapInSeconds);

        split = reminder.Split('|');
        NotificationManager.ScheduleNotification(split[0], split[1], (int) idleCapPlusDay);
    }

    #endregion

    #region Scene Callbacks

    void OnSceneLoad(Scene scene, LoadSceneMode mode)
    {
        // With extra levels enabled, each scene load replays LevelManager's focus handling and
        // runs DataController's prestige earnings check. Every load then tries to seed starter
        // cars.
        if (LevelManager.Instance.ExtraLevelsEnabled)
        {
            Debug.Log("Earnings: OnSceneLoad scene:" + scene.name + " starting earnings check.");
            LevelManager.Instance.OnApplicationFocus(true);
            DataController.Instance.PrestigeEarningsCheck();
        }

        SpawnParadiseCars();
    }

    void SpawnParadiseCars()
    {
        // In the "A2_Main" scene with no cars owned, spawns four free, unwrapped level-0 cars.
        // Each one spawned raises CarsOwned through SpawnNewCar's free, no-gift branch.
        if (gameObject.scene.name == "A2_Main" && GameController.Instance.CarsOwned <= 0)
        {
            for (int i = 0; i < 4; i++)
            {
                GameController.Instance.SpawnNewCar(0, false, true, false);
            }
        }
    }

    #endregion

    public void ChangeBuyButtonSprite()
    {
        // Picks the buy-button image and price for the level BuyButtonPressed buys: the last
        // unlocked level minus 4 when it is above 4, otherwise level 0. BuyDragonSprites must
        // cover those indexes.
        if (GetHighestCarLevel() > 4)
        {
            currentBuyDragon.sprite = BuyDragonSprites[GetHighestCarLevel() - 4];
            carPriceText.text =
                GameController.Instance.GetShopCarPrice(GetHighestCarLevel() - 4).ValueString;
        }
        else
        {
            currentBuyDragon.sprite = BuyDragonSprites[0];
            carPriceText.text =
                GameController.Instance.GetShopCarPrice(0).ValueString;
        }
    }

    public bool IsFreeBuy(int _carlevel)
    {
        // Returns true when the balance plus pending currency reaches the level's shop price, and
        // false when it falls short.
        if ((currCurrency + currencyToAdd) < (GetShopCarPrice(_carlevel)))
        {
            return false;
        }

        return true;
    }

    #region FreeMoneyButton

    public void OnClickEveryWard_0(int id)
    {
        //免费广告
        int rewardCurrency = CurrLevel * (GetHighestCarLevel() + 1) * 10000;
        // Reward is level × (last unlocked level + 1) × 10000; for example, level 4 with last
        // unlocked level 2 gives 120000. The popup receives the amount and the button id.
        FreeCoinPopup.Instance.ShowFreeCoin(rewardCurrency, id);
    }

    public void OnClickEveryWard_1(int id)
    {
        // Same formula with 30000 per step: level 4 and last unlocked level 2 give 360000.
        int rewardCurrency = CurrLevel * (GetHighestCarLevel() + 1) * 30000;
        FreeCoinPopup.Instance.ShowFreeCoin(rewardCurrency, id);
    }

    public void OnClickEveryWard_2(int id)
    {
        // Same formula with 50000 per step: level 4 and last unlocked level 2 give 600000.
        int rewardCurrency = CurrLevel * (GetHighestCarLevel() + 1) * 50000;
        FreeCoinPopup.Instance.ShowFreeCoin(rewardCurrency, id);
    }

    #region 倒计时

    private void UpdateFreeAwadTime_0()
    {
        // Once canEarn_0 is set, the countdown stops and button 0 stays counted until
        // UpdateBoxState hides it.
        if (canEarn_0)
        {
            return;
        }

        if (currentTimer_0 > 0)
        {
            currentTimer_0 -= Time.deltaTime; // 没到设定时间则继续减少 
        }
        else
        {
            // 到达设定时间后开始领取
            canEarn_0 = true;
            // The timer reaching 0 or below shows button 0 and adds it to currentShowButtonCount
            // exactly once, because canEarn_0 now blocks this branch.
            button[0].gameObject.SetActive(true);
            currentShowButtonCount += 1;
        }
    }

    private void UpdateFreeAwadTime_1()
    {
        if (canEarn_1)
        {
            return;
        }

        if (currentTimer_1 > 0)
        {
            currentTimer_1 -= Time.deltaTime; // 没到设定时间则继续减少 
        }
        else
        {
            // Same handling for button 1: it is shown once and counted once.
            canEarn_1 = true;
            button[1].gameObject.SetActive(true);
            currentShowButtonCount += 1;
        }
    }

    private void UpdateFreeAwadTime_2()
    {
        if (canEarn_2)
        {
            return;
        }

        if (currentTimer_2 > 0)
        {
            currentTimer_2 -= Time.deltaTime; // 没到设定时间则继续减少 
        }
        else
        {
            // 到达设定时间后开始领取
            canEarn_2 = true;
            // Same handling for button 2: it is shown once and counted once.
            button[2].gameObject.SetActive(true);
            currentShowButtonCount += 1;
        }
    }

    #endregion

    #region ButtonSeat

    public void UpdatePos()
    {
        // Repositions buttons only while at least one is counted as visible.
        if (currentShowButtonCount > 0)
        {
            getActiveButton();
        }
    }

    public void getActiveButton()
    {
        // Packs visible buttons into consecutive pos slots in array order: with buttons 0 and 2
        // visible, button 0 goes to pos[0] and button 2 to pos[1].
        int index = 0;
        foreach (var v in button)
        {
            if (v.gameObject.activeSelf)
            {
                v.transform.localPosition = pos[index];
                index++;
            }
        }
    }

    #endregion

    public void UpdateBoxState()
    {
        // When currentID names a button (0–2), hides it, lowers currentShowButtonCount and zeroes
        // its timer. currentID then goes back to -1, so this runs once per request; -1 does
        // nothing.
        if (currentID == 0)
        {
            button[currentID].SetActive(false);
            currentShowButtonCount -= 1;
            currentTimer_0 = 0;
            currentID = -1;
        }

        if (currentID == 1)
        {
            button[currentID].SetActive(false);
            currentShowButtonCount -= 1;
            currentTimer_1 = 0;
            currentID = -1;
        }

        if (currentID == 2)
        {
            button[currentID].SetActive(false);
            currentShowButtonCount -= 1;
            currentTimer_2 = 0;
            currentID = -1;
        }
    }

    /// <summary>
    /// Index of the free-coin button for UpdateBoxState to dismiss on the next Update; -1 means
    /// none.
    /// </summary>
    public int currentID = -1;

    #endregion

    #region AutoTitle

    [SerializeField]
    private SpriteRenderer crossFinish;

    [SerializeField]
    private Image[] titleImage;

    [SerializeField]
    private Sprite[] chinaSprites;

    [SerializeField]
    private Sprite[] usaSprites;

    [SerializeField]
    private Sprite[] fantiSprites;

    public void ByPlatformInitPanelTitle()
    {
        // Runs every frame: laguaID 0 picks usaSprites, 1 picks chinaSprites, and any other value
        // picks fantiSprites. The loop length comes from the chosen sprite array, so titleImage
        // needs at least as many entries.
        if (FoldoutMenu.Instance.laguaID == 0)
        {
            for (int i = 0; i < usaSprites.Length; i++)
            {
                titleImage[i].sprite = usaSprites[i];
            }
        }
        else if (FoldoutMenu.Instance.laguaID == 1)
        {
            for (int i = 0; i < chinaSprites.Length; i++)
            {
                titleImage[i].sprite = chinaSprites[i];
            }
        }
        else
        {
            for (int i = 0; i < fantiSprites.Length; i++)
            {
                titleImage[i].sprite = fantiSprites[i];
            }
        }
    }

    public void showStartSprite()
    {
        // Starts the Unity coroutine that shows crossFinish for one second and then hides it.
        StartCoroutine(showFishiedSprite());
    }

    public IEnumerator showFishiedSprite()
    {
        crossFinish.enabled = true;
        yield return new WaitForSeconds(1);
        crossFinish.enabled = false;
        yield break;
    }

    #endregion

    #region WatchButtonSprite

    public Sprite[] watchButtonSprites;

    void UpdateWatchButtonSprite()
    {
        // Runs every frame and indexes watchButtonSprites by laguaID, so the array needs an entry
        // for every language id in use.
        FreeCoinPopup.Instance.openSprite = watchButtonSprites[FoldoutMenu.Instance.laguaID];
    }

    #endregion

    #region DemoPoint

    public GameObject noAdsBtn;

    //点击购买去广告
    public void NoAds()
    {
        // Registers NoAdsPaySucced as the payment callback before starting the charge for
        // productId.
        PayCallback.Instance.callbackPay = NoAdsPaySucced;
        SwiftSDK.doCharge(productId);
    }

    //表示购买成功
    public void NoAdsPaySucced()
    {
        // Records the purchase in PlayerPrefs under "NoAds", saves it at once and hides the
        // button.
        IsNoAds = true;
        PlayerPrefs.SetInt("NoAds", 1);
        PlayerPrefs.Save();
        noAdsBtn.gameObject.SetActive(false);
    }

    public void UpdateNoadsButtonState()
    {
        // Shows the no-ads button while IsNoAds is false and hides it otherwise.
        if (!IsNoAds)
        {
            noAdsBtn.gameObject.SetActive(true);
        }
        else
        {
            noAdsBtn.gameObject.SetActive(false);
        }
    }

    #endregion
}
