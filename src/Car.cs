/*
 * Controls one dragon unit through its whole life: waiting in a parking spot, being dragged,
 * merging, opening from a gift or crate, and racing around the track. Each frame, Update converts
 * the pointer to a world point, eases an idle car toward targetPos, and, once RaceController lists
 * the car as an active racer, drives it along a looping path tween. The mouse callbacks do
 * different jobs: a tap speeds up a racer or opens a gift, a drag makes the car follow the
 * pointer, and a release resolves the drop. The drop is resolved from currCollisionObject, which
 * the trigger callbacks keep up to date, and can sell the car, move it to another spot, swap it,
 * merge it or start a race. The flags isDragging, isRacing, isMerging and canDrag block one
 * another's actions. currParkingSpot must be assigned before the first frame, because Start reads
 * its position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DailyChallenges;
using TMPro;
using MEC;
using Alrenix.CarMerger;

/// <summary>
/// The mouse and trigger callbacks below only run if the object has a 2D collider, as Unity's event
/// rules require.
/// </summary>
public class Car : MonoBehaviour
{
    [HeaderAttribute("UI")]
    [SerializeField] private GameObject rewardText;

    [HeaderAttribute("Particles")]
    [SerializeField] private ParticleSystem mergeParticles;
    [SerializeField] private ParticleSystem speedParticles;
    [SerializeField] private ParticleSystem spriteChangeParticles;
    [SerializeField] private ParticleSystem smokeTrailParticles;
    [SerializeField] private ParticleSystem speedUpStars;
    [SerializeField] private ParticleSystem confettiParticles;
    /// <summary>
    /// Played instead of the merge and confetti particles when the opened package was a crate
    /// (isGiftBox false).
    /// </summary>
    [SerializeField] private ParticleSystem boxParticles;

    [HeaderAttribute("Various")]
    [SerializeField] private TrailRenderer TR;
    [SerializeField] public SpriteRenderer SR;
    [SerializeField] private GameObject highlightSprite;
    /// <summary>
    /// Spawned from the object pool at the car's position when a merge finishes.
    /// </summary>
    [SerializeField] private GameObject expParticlesPrefab;
    [SerializeField] public SpriteRenderer giftWrapping;
    /// <summary>
    /// Restarted by its id 1.125 seconds before the wrapping is hidden, so the opening animation
    /// plays first.
    /// </summary>
    [SerializeField] private DOTweenAnimation giftAnim;
    [SerializeField] private Sprite crateSprite;
    public Sprite giftWrappingShadow;

    /// <summary>
    /// While true, the next CarLevel assignment skips the merge particles. Every assignment after
    /// loading then resets it to false, so only the first level set on a shop-bought car is silent.
    /// </summary>
    public bool shopBought = true;

    #region Pubic variables
    private int maxCarLevel = -1;

    /// <summary>
    /// Race point index used as the starting waypoint when a race is restored on load.
    /// </summary>
    public int randomWaypoint;
    /// <summary>
    /// Index into dragModelArr and into GameController's per-level lookups. It stays -1 until a
    /// level is assigned.
    /// </summary>
    public int carLevel = -1;
    /// <summary>
    /// raceTween is the path tween that moves the car around the track. Its timeScale acts as a
    /// speed multiplier, and it is null whenever no lap tween exists.
    /// </summary>
    public Tween raceTween, startTween, rotateTween;

    public bool giftWrapped;
    /// <summary>
    /// Follows isRacing through the IsRacing setter. HandleEmptySpot clears it directly.
    /// </summary>
    public bool isRacingOnLoad;
    #endregion

    #region Private variables

    private Alrenix.CarMerger.Value currencyPerSec;
    private ParkingSpot currParkingSpot;
    private int currParkingSpotId = -1;

    public bool isRacing;
    /// <summary>
    /// If this is true when the mouse is released, the car is put back on the track at currRacePos.
    /// Dropping the car on an empty spot clears it instead and kills the race tween.
    /// </summary>
    public bool wasRacing;
    private int currRacePoint;

    /// <summary>
    /// The trigger object the dragged car last touched. It is written only while dragging and
    /// cleared on trigger exit, and OnMouseUp decides what the drop does from its tag.
    /// </summary>
    private GameObject currCollisionObject;

    /// <summary>
    /// The pointer's world position, refreshed every frame whether or not a drag is in progress.
    /// </summary>
    private Vector3 currDragPos;
    /// <summary>
    /// The rest position the car eases toward whenever it is not dragged, racing or merging.
    /// </summary>
    public Vector3 targetPos;
    private Vector3 currRacePos;

    private bool isDragging;
    /// <summary>
    /// Makes ShowAvailableSpots run once per drag rather than every drag frame. OnMouseUp resets
    /// it.
    /// </summary>
    private bool validPlacesShown;

    /// <summary>
    /// prevSpeed holds the level's base speed value, and currSpeed rises to 1.5 times that during a
    /// tap speed-up and then decays back. When currSpeed equals prevSpeed, no speed-up is running.
    /// </summary>
    private float prevSpeed;
    private float currSpeed;

    private bool isMerging;
    private bool canDrag = true;
    /// <summary>
    /// Set as soon as an opening begins, so neither a tap nor the timed call can start a second
    /// one.
    /// </summary>
    private bool pressedGiftBox = false;
    /// <summary>
    /// Set by a tap so that the opening coroutine skips its random extra delay.
    /// </summary>
    private bool detonateFromClick = false;

    #endregion

    #region Dragon models
    [SerializeField] private Color startColor;
    /// <summary>
    /// Most drag, race and merge paths call GetComponent&lt;Animator&gt;() on this without a null
    /// check, so it must be set before the car can be used.
    /// </summary>
    public GameObject currentDragModel = null;
    /// <summary>
    /// Shown while the car is wrapped as a crate, and destroyed half a second after the package
    /// opens.
    /// </summary>
    public GameObject egg;
    /// <summary>
    /// Holds one entry per level, indexed by carLevel. A merge turns off the entry for the old
    /// level and turns on the next, so an entry must exist at carLevel + 1.
    /// </summary>
    public GameObject[] dragModelArr;
    public Material takenMaterial;

    [SerializeField]ParticleSystem HypermodeParticleSystem1;
    [SerializeField] ParticleSystem HypermodeParticleSystem2;
    /// <summary>
    /// ParticleSystem.MainModule is a handle to the particle system, so setting startColor on these
    /// stored copies changes the live systems.
    /// </summary>
    private ParticleSystem.MainModule settings1;
    private ParticleSystem.MainModule settings2;

    public SpriteRenderer shadowSprite;

    private float tweenTimeScale = 1;

    /// <summary>
    /// When true, opening plays the merge and confetti particles. EnableAsCrate sets it to false,
    /// which selects boxParticles instead.
    /// </summary>
    public bool isGiftBox = true;

    /// <summary>
    /// The rotation restored when a drag ends. Each merge sets it to a random yaw.
    /// </summary>
    public Vector3 makerRota;
    /// <summary>
    /// Applied when the car starts racing and on every drag frame.
    /// </summary>
    public Vector3 racingRota = new Vector3(20, 150, 0);
    #endregion

    #region Getters and setters
    /// <summary>
    /// The setter resets both speeds to the new level's base value. Before DataController finishes
    /// loading it stops there, so cars restored from a save get no merge animation or particles,
    /// and their shopBought flag is left unchanged.
    /// </summary>
    public int CarLevel
    {
        get { return carLevel; }
        set
        {
            carLevel = value;
            prevSpeed = GameController.Instance.GetCarSpeedByLevel(carLevel);
            currSpeed = prevSpeed;

            if (!DataController.Instance.DoneLoading) return;

            GetComponent<DOTweenAnimation>().DORestartById("Merge");

            if (!shopBought)
                mergeParticles.Play();
            shopBought = false;
        }
    }

    /// <summary>
    /// Income per second while racing. GetCarSpeedByLevel is the duration of one lap of the path
    /// tween, and dividing that by timeScale gives the real lap time. For example, with income 100,
    /// a lap time of 4 and a timeScale of 2, the result is 100 / (4 / 2) = 50. The value is 0 when
    /// the car is not racing or has no tween.
    /// </summary>
    public Alrenix.CarMerger.Value CurrencyPerSec
    {
        get
        {
            if (!IsRacing || raceTween == null) return 0;

            return (GameController.Instance.GetIncomePerLap(carLevel) / (GameController.Instance.GetCarSpeedByLevel(CarLevel) / raceTween.timeScale));
        }
    }

    /// <summary>
    /// Works out the same rate without the racing check and without timeScale, so the example above
    /// gives 100 / 4 = 25.
    /// </summary>
    public Value GetCurrencyIgnoreRacing
    {
        get { return GameController.Instance.GetIncomePerLap(carLevel) / GameController.Instance.GetCarSpeedByLevel(CarLevel); }
    }

    public Value CurrencyPerSecIgnoreHyper
    {
        get { return GameController.Instance.GetIncomePerLap(carLevel) / GameController.Instance.GetCarSpeedByLevel(CarLevel); }
    }

    public int CurrParkingSpotId
    {
        get { return currParkingSpotId; }
        set { currParkingSpotId = value; }
    }

    public ParkingSpot CurrParkingSpot
    {
        get { return currParkingSpot; }
        set { currParkingSpot = value; }
    }

    /// <summary>
    /// Setting the value to true shows the shadow, colors the trail by level, turns the car to
    /// racingRota and plays effects. Setting it to false hides the trail and shadow and stops the
    /// smoke. Both branches play a quick pop: a scale to 0 with two yoyo loops, which shrinks the
    /// car and brings it back within 0.1 s.
    /// </summary>
    public bool IsRacing
    {
        get { return isRacing; }
        set
        {
            isRacing = value;
            isRacingOnLoad = value;

            if (value)
            {
                shadowSprite.enabled = true;
                SR.transform.localScale = Vector3.one;
                TR.enabled = true;
                
                TR.startColor = TR.endColor = GameController.Instance.GetCarColorByLevel(carLevel);
                spriteChangeParticles.Play();
                transform.DOScale(0f, 0.05f).SetLoops(2, LoopType.Yoyo);
                transform.rotation = Quaternion.Euler(racingRota);
                currentDragModel.GetComponent<Animator>().SetTrigger("Racing");

                // Unity's null check on the smoke system also gates the confetti. The smoke
                // system's first child must carry a ParticleSystem.
                if (smokeTrailParticles)
                {
                    confettiParticles.Play();
                    smokeTrailParticles.Play();
                    smokeTrailParticles.transform.GetChild(0).GetComponent<ParticleSystem>().Play();
                }
            }
            else if (!value)
            {
                TR.enabled = false;
                shadowSprite.enabled = false;
                transform.DOScale(0f, 0.05f).SetLoops(2, LoopType.Yoyo);
                transform.rotation = Quaternion.Euler(new Vector3(20, 150, 0));

                if (smokeTrailParticles)
                {
                    smokeTrailParticles.Stop();
                    smokeTrailParticles.transform.GetChild(0).GetComponent<ParticleSystem>().Stop();
                }
            }
        }
    }

    public bool WasRacing
    {
        get { return wasRacing; }
        set { wasRacing = value; }
    }

    public int CurrRacePoint
    {
        get { return currRacePoint; }
        set { currRacePoint = value; }
    }

    public bool IsDragging { get { return isDragging; } }

    public bool IsMerging { get => isMerging; set => isMerging = value; }

    public bool CanDrag { get => canDrag; set => canDrag = value; }
    #endregion

    /// <summary>
    /// Reads currParkingSpot, so the spot must be assigned before this runs. The rest position is
    /// the spot offset by -0.1 on z and +0.1 on y, the same offset SwitchSpot and HandleEmptySpot
    /// use.
    /// </summary>
    private void Start()
    {

        settings1 = HypermodeParticleSystem1.main;
        settings2 = HypermodeParticleSystem2.main;
        shadowSprite.enabled = false;

        TR.enabled = false;
        TR.startColor = TR.endColor = GameController.Instance.GetCarColorByLevel(carLevel);
        targetPos = currParkingSpot.transform.position + Vector3.forward * -0.1f + Vector3.up * 0.1f;
        // If CarLevel was set before Start, both speeds already match. Otherwise both are still
        // zero.
        prevSpeed = currSpeed;
    }

    /// <summary>
    /// Runs three steps every frame: read the pointer, ease toward the rest position when idle, and
    /// drive the race when the car is an active racer.
    /// </summary>
    private void Update()
    {
        GetMousePosition();
        MoveToTargetPos();
        UpdateRacePos();
    }

    /// <summary>
    /// Schedules an automatic opening 5 to 7.5 seconds later. DetonateGift does nothing if the
    /// wrapping has already been removed by then.
    /// </summary>
    public void EnableGiftWrapping()
    {
        giftWrapping.enabled = true;
        Invoke("DetonateGift", Random.Range(5f, 7.5f));
    }

    /// <summary>
    /// Hides the model, shows the egg and clears the spot's level sprite, which the opening
    /// coroutine later restores from CarLevel. No automatic opening is scheduled here, so the crate
    /// opens only through a tap or a separate DetonateGift call.
    /// </summary>
    public void EnableAsCrate()
    {
        if (currentDragModel != null)
            currentDragModel.SetActive(false);
        egg.SetActive(true);
        // Disable sprite from chair
        currParkingSpot.currentLevelSprite.sprite = null;
        // Enable gift wrapping
        giftWrapping.enabled = true;
        giftWrapped = true;
        isGiftBox = false;
        pressedGiftBox = false;
    }

    /// <summary>
    /// Starts the opening as a MEC coroutine.
    /// </summary>
    public void DetonateGift()
    {
        if (giftWrapping.enabled == false) return;
        Timing.RunCoroutine(DetonateGiftIterator());
    }

    private IEnumerator<float> DetonateGiftIterator()
    {
        // The loop waits while a UI panel is open. pressedGiftBox is set before the 1.125 second
        // wait, so a tap during that wait cannot start a second opening; a tap during the extra
        // wait of an automatic opening opens the gift, and the automatic one stops there.
        while (!pressedGiftBox)
        {
            // While a UI panel is open, nothing happens and the check repeats after about one
            // frame's deltaTime.
            if (GameController.Instance.UIIsOpen == false)
            {
            
                if(detonateFromClick == false)
                {
                    // Automatic openings wait a random extra 0.25 to 2 seconds.
                    yield return Timing.WaitForSeconds(Random.Range(0.25f, 2f));
                    if (pressedGiftBox) yield break;
                }

                giftAnim.DORestartById("GiftAnimation");
                pressedGiftBox = true;
                yield return Timing.WaitForSeconds(1.125f);
                
                VibrationController.Vibrate(VibrationController.VibrationType.Light);

                // Disabled gift wrapping
                giftWrapping.enabled = false;
                giftWrapped = false;

                // Enable car and disable ball
                if (egg != null)
                {
                    // Enable car
                    egg.GetComponent<Animator>().enabled = true;
                    // The model and the spot's level sprite come back. The egg's Animator is
                    // switched on so it can play during the half second before the egg is
                    // destroyed.
                    currentDragModel.SetActive(true);
                    currParkingSpot.currentLevelSprite.sprite = GameController.Instance.GetLevelSprite(CarLevel);
                    Destroy(egg, 0.5f);
                }

                // Dragging is allowed again once the package is open.
                canDrag = true;
                
                if (isGiftBox == true)
                {
                    AudioController.Play("sfx_open_gift");

                    // Enable particles
                    mergeParticles.Play();
                    confettiParticles.Play();
                }
                else
                {
                    AudioController.Play("sfx_open_gift");
                    boxParticles.Play();
                }
                yield break;
            }
            yield return Timing.WaitForSeconds(Time.deltaTime);
        }
        yield break;
    }

    #region Dragging Related Functions

    /// <summary>
    /// Runs every frame. OnMouseDrag places the car at the point calculated here.
    /// </summary>
    private void GetMousePosition()
    {
        Vector3 mousePos = Input.mousePosition;
        mousePos.z = 10f; //The distance between the camera and object
        currDragPos = Camera.main.ScreenToWorldPoint(mousePos);
    }

    private void MoveToTargetPos()
    {
        if (isDragging || isRacing || IsMerging) return;

        // The lerp factor is deltaTime times 7.5. At 60 fps that closes about 12.5% of the
        // remaining gap each frame, so the car slows as it gets close.
        transform.position = Vector3.Lerp(transform.position, targetPos, Time.deltaTime * 7.5f);
    }

    #endregion

    #region position and orientation on track
    /// <summary>
    /// Runs only for cars that RaceController reports as active racers.
    /// </summary>
    private void UpdateRacePos()
    {
        if(!RaceController.Instance.CheckIfActiveRacer(this))
        {
            return;
        }
        

        // Creates the lap tween only when none exists. Its duration is the level's speed value,
        // and -1 loops makes it repeat forever. A non-looping tween set up on load keeps this from
        // running until that tween is killed and nulled.
        if (raceTween == null) raceTween = transform.DOPath(RaceController.Instance.GetRacePointPositions(), GameController.Instance.GetCarSpeedByLevel(carLevel), PathType.CatmullRom, PathMode.TopDown2D, resolution: 10).SetEase(Ease.Linear).SetLoops(-1);
        // Restores full scale if the pop tween from the IsRacing setter left the car scaled.
        if (transform.localScale != Vector3.one) transform.localScale = Vector3.one;

        LookAtTarget(RaceController.Instance.GetRacePoint(currRacePoint));

        // Moves on to the next race point once the car is within 0.5 units of the current one,
        // wrapping to 0. For example, with 8 points, index 7 becomes 8 and then resets to 0.
        if      (Vector3.Distance(transform.position, RaceController.Instance.GetRacePoint(currRacePoint)) <= 0.5f)
        {
            CurrRacePoint++;

            if (CurrRacePoint >= RaceController.Instance.GetRacePointCount()) CurrRacePoint = 0;
        }

        // Hypermode is on while the ad controller reports CanUseHyperMode false and
        // HypermodeFinished false, and off otherwise. Both branches run only when no speed-up is
        // active, so the higher timeScale set by SpeedModifier is not overwritten each frame.
        if(CM_AdController.Instance.CanUseHyperMode == false
            && CM_AdController.Instance.HypermodeFinished == false && currSpeed <= prevSpeed)
        {
            SetHypermode(true);
        }
        else if(currSpeed <= prevSpeed)
        {
            SetHypermode(false);
        }
        
    }

    /// <summary>
    /// Turns the car toward the race point at a rate of 11 minus the level's speed value. A speed
    /// of 4 gives a factor of 7 * deltaTime. Quaternion.Lerp clamps its factor, so a speed of 11 or
    /// more leaves the rotation unchanged.
    /// </summary>
    private void LookAtTarget(Vector3 _target)
    {
        Vector3 targetDirection = _target - transform.position;
        Quaternion targetRotation = Quaternion.LookRotation(targetDirection);
        Vector3 toRotation = targetRotation.eulerAngles;

        transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(toRotation), Time.deltaTime * (11 - GameController.Instance.GetCarSpeedByLevel(CarLevel)));
    }

    #endregion

    #region MouseDown

    /// <summary>
    /// Ignored while a UI panel is open. A single tap can both speed up a racing car and open a
    /// gift.
    /// </summary>
    private void OnMouseDown()
    {
        if (GameController.Instance.UIIsOpen == true){
            return;
        }

        // Requiring currSpeed == prevSpeed means only one speed-up runs at a time.
        if (isRacing && currSpeed == prevSpeed)
        {
            AudioController.Play("sfx_speed_up", -carLevel * 0.05f);

            Timing.RunCoroutine(SpeedModifier());
            DailyChallengeManager.UpdateStat(StatOptions.CarSpedUp, 1);

            HighlightCar();
        }

        if (giftWrapping.enabled && !pressedGiftBox)
        {
            // Set before DetonateGift so the coroutine skips its random delay.
            detonateFromClick = true;
            DetonateGift();
            pressedGiftBox = true;

            DailyChallengeManager.UpdateStat(StatOptions.CrateOpened, 1);
        }
    }

    /// <summary>
    /// Doubles as the speed-up: currSpeed jumps to 1.5 times prevSpeed, timeScale goes to the
    /// hypermode value plus 0.3, and the trail stretches. Each frame currSpeed then drops by
    /// deltaTime * (1 + excess), so the decay is fast while the excess is large and close to one
    /// unit per second near the end. Starting from prevSpeed 4, currSpeed is 6 and the first 60 fps
    /// frame removes about 0.05.
    /// </summary>
    IEnumerator<float> SpeedModifier()
    {
        if (raceTween == null) yield break;
        speedParticles.Play();
        var trailModule = speedParticles.trails;
        trailModule.colorOverLifetime = new ParticleSystem.MinMaxGradient(GameController.Instance.GetCarColorByLevel(carLevel), GameController.Instance.GetCarColorByLevel(carLevel));

        currSpeed = prevSpeed * 1.5f;
        raceTween.timeScale = GameController.Instance.HypermodeTimescale + 0.3f;
        DOTween.To(() => { return TR.time; }, x => TR.time = x, GameController.Instance.HypermodeTrailTime + 0.75f, 0.125f);

        yield return Timing.WaitForSeconds(0.25f);
        speedUpStars.Play();

        while (currSpeed > prevSpeed)
        {
            currSpeed -= Time.deltaTime * (1 + (currSpeed - prevSpeed));
            // The clamp keeps currSpeed from dropping below prevSpeed, so the loop ends exactly
            // when the two are equal.
            currSpeed = Mathf.Clamp(currSpeed, prevSpeed, prevSpeed * 1.5f);

            yield return Timing.WaitForOneFrame;
        }

        speedUpStars.Stop();
        // Returns timeScale and trail length to their hypermode values over a short tween. From
        // the next frame, UpdateRacePos sets them again through SetHypermode.
        DOTween.To(() => { return raceTween.timeScale; }, x => raceTween.timeScale = x, GameController.Instance.HypermodeTimescale, 0.125f);
        DOTween.To(() => { return TR.time; }, x => TR.time = x, GameController.Instance.HypermodeTrailTime, 0.2f);
        speedParticles.Stop();

        yield break;
    }
    /// <summary>
    /// Does nothing until a race tween exists. Turning hypermode on takes the trail time and
    /// timeScale from GameController and colors both particle systems by level. Turning it off sets
    /// a 0.05 trail, timeScale 1 and startColor.
    /// </summary>
    public void SetHypermode(bool _val = false)
    {
        if (raceTween == null) return;
        if (_val)
        {
            TR.time = GameController.Instance.HypermodeTrailTime;
            raceTween.timeScale = GameController.Instance.HypermodeTimescale;
            settings1.startColor = new ParticleSystem.MinMaxGradient(GameController.Instance.GetCarColorByLevel(CarLevel));
            settings2.startColor = new ParticleSystem.MinMaxGradient(GameController.Instance.GetCarColorByLevel(CarLevel));
        }
        else
        {
            TR.time = 0.05f;
            raceTween.timeScale = 1;
            settings1.startColor = new ParticleSystem.MinMaxGradient(startColor);
            settings2.startColor = new ParticleSystem.MinMaxGradient(startColor);
        }
    }

    #endregion

    private void OnMouseDrag()
    {

        // Gift-wrapped cars ignore drags. For other cars the racing rotation is applied before the
        // UI, racing and merge checks, so it is also applied on drags those checks reject.
        if (!giftWrapped) {
            transform.rotation = Quaternion.Euler(racingRota);
        } else {
            return;
        }
        if (GameController.Instance.UIIsOpen == true)
        {
            return;
        }

         
        if (isRacing || Time.timeScale == 0 || isMerging || !canDrag) return;

        GameController.Instance.CurrDragCar = this;
        GameController.Instance.PlayerIsDragging = true;

        // Starts the Start object's pulse only once per drag. OnMouseUp rewinds it and kills it.
        if (!DOTween.IsTweening(GameController.Instance.StartObject.transform))
        {
            GameController.Instance.StartObject.transform.DOScaleY(1.1f, 0.5f).SetLoops(-1, LoopType.Yoyo);
            GameController.Instance.StartObject.GetComponent<SpriteRenderer>().DOColor(Color.white, 0.5f).SetLoops(-1, LoopType.Yoyo);
        }

        // Moves the sprite to the "Drag" sorting layer, and it is set back to "Foreground" on
        // release.
        SR.sortingLayerName = "Drag";

        if (!validPlacesShown)
        {
            currentDragModel.GetComponent<Animator>().SetBool("Selecet", true);
            ParkingController.Instance.ShowAvailableSpots(this, carLevel);
            validPlacesShown = true;
        }

        isDragging = true;
        // Snaps the car to the pointer. MoveToTargetPos skips its easing while isDragging is set.
        transform.position = currDragPos;
    }

    /// <summary>
    /// Does nothing unless a drag actually started. The steps run in order: sell handling, drag
    /// cleanup, handling the drop target, and finally rejoining the race.
    /// </summary>
    private void OnMouseUp()
    {
        if (!isDragging || isRacing || isMerging) return;
        transform.rotation = Quaternion.Euler(makerRota);
        GameController.Instance.CurrDragCar = null;
        GameController.Instance.PlayerIsDragging = false;

        if (currCollisionObject != null)
        {
            // A sale needs more than one car and an inactive tutorial. The spot is freed and
            // currParkingSpot is set to null before the later steps, which therefore skip the spot
            // logic. After the 0.05 s shrink, half the shop price is queued, so a price of 200
            // adds 100, and then the object is destroyed.
            if (currCollisionObject.tag == "SellButton" && ParkingController.Instance.GetCarCount() > 1 &&
                TutorialController.Instance.gameObject.activeSelf == false)
            {
                currCollisionObject.GetComponent<DOTweenAnimation>().DOPlayBackwards();
                currParkingSpot.HideHoverSprite();
                currParkingSpot.IsTaken = false;
                currParkingSpot = null;
                currCollisionObject.GetComponentInChildren<ParticleSystem>().Play();
                transform.DOScale(0, 0.05f).OnComplete(() =>
                {
                    GameController.Instance.CurrencyToAdd += GameController.Instance.GetShopCarPrice(carLevel) / 2;
                    Destroy(gameObject);
                });
                AudioController.Play("sfx_button");
                AudioController.Play("sfx_finish", 0.75f, 0.25f);
            }
            else if (currCollisionObject.tag == "SellButton")
            {
                
                if (currParkingSpot)
                {
                    targetPos = currParkingSpot.transform.position + Vector3.up * 0.1f;
                }

                if (TutorialController.Instance.gameObject.activeSelf == false) {
                    InformationPopupController.Instance.ShowNotification(null);

                    if(FoldoutMenu.Instance.laguaID == 0){
                        InformationPopupController.Instance.cantSellMessage.text = "Can't sell your last Dargon";
                    }
                    if(FoldoutMenu.Instance.laguaID == 1){
                        InformationPopupController.Instance.cantSellMessage.text = "不能卖掉你最后的龙";
                    }
                    if(FoldoutMenu.Instance.laguaID == 2){
                        InformationPopupController.Instance.cantSellMessage.text = "不能賣掉妳最後的龍";
                    }
                }
                else {
                    InformationPopupController.Instance.ShowNotification(null);

                    if(FoldoutMenu.Instance.laguaID == 0){
                        InformationPopupController.Instance.cantSellMessage.text = "Can't sell Dragon right now";
                    }
                    if(FoldoutMenu.Instance.laguaID == 1){
                        InformationPopupController.Instance.cantSellMessage.text = "现在不能出售你的龙";
                    }
                    if(FoldoutMenu.Instance.laguaID == 2){
                        InformationPopupController.Instance.cantSellMessage.text = "現在不能出售妳的龍";
                    }
                }
                
            }
        }
        else
        {
            // Dropped on nothing: the car just returns to its spot.
            currentDragModel.GetComponent<Animator>().SetBool("Selecet", false);

            AudioController.Play("sfx_button");
        }

        SR.sortingLayerName = "Foreground";

        isDragging = false;
        validPlacesShown = false;

        // DORewind resets the Start object's scale and color before DOKill stops its pulse.
        GameController.Instance.StartObject.transform.DORewind(true);
        GameController.Instance.StartObject.transform.DOKill(false);
        GameController.Instance.StartObject.GetComponent<SpriteRenderer>().DORewind();
        GameController.Instance.StartObject.GetComponent<SpriteRenderer>().DOKill(false);
        ParkingController.Instance.HideAvailableSpots();

        // The default outcome is to return to the current spot. A parking spot drop below can
        // change this target.
        if (currParkingSpot) 
        {
            targetPos = currParkingSpot.transform.position + Vector3.up * 0.1f;
        }

        if (currCollisionObject != null)
        {
            if (currCollisionObject.gameObject.tag == "ParkingSpot")
            {
                HandleParkingSpotEnter();
            }
            else if (currCollisionObject.gameObject.tag == "Start" && wasRacing == false && isRacing == false && RaceController.Instance.CanRace == true)
            {
                GameController.Instance.showStartSprite();
                currentDragModel.GetComponent<Animator>().SetTrigger("Racing");
                HandleRaceStart();
            }
            else if (currCollisionObject.gameObject.tag == "Start" && wasRacing == false && isRacing == false &&
                RaceController.Instance.CanRace == false)
            {
                if(TrackLimitIndicator.Instance != null)
                {
                    TrackLimitIndicator.Instance.TrackLimitReached();
                }
                InformationPopupController.Instance.ShowNotification("No room on the track");
            }
            else
            {
                currentDragModel.GetComponent<Animator>().SetBool("Selecet", false);
            }
        }

        // Puts the car back on the track. HandleEmptySpot clears wasRacing first, so a car moved
        // to an empty spot does not get here.
        if (wasRacing)
        {
            wasRacing = false;
            IsRacing = true;
            RaceController.Instance.AddRacer(this);

            transform.DOMove(currRacePos, 0.25f).OnComplete(() =>
            {
                transform.DOTogglePause();
            });
        }

        // Hide the hover sprite if needed
        if (currParkingSpot)
        {
            currParkingSpot.HideHoverSprite();
        }

        // Clears the selection animation for every kind of drop.
        currentDragModel.GetComponent<Animator>().SetBool("Selecet", false);
    }

    #region Merging Related Functions

    /// <summary>
    /// Runs on the car already in the spot, with the dragged car as the argument. Both cars are
    /// marked as merging so that idle easing and other interactions skip them. The animation is
    /// chained through OnKill callbacks, which auto-kill fires on completion: the cars split by
    /// ±0.75 in 0.125 s, shake for 0.25 s, and return in 0.125 s, about half a second in total.
    /// </summary>
    public void Merge(Car _carToMerge)
    {
        if (isRacing || isMerging) return;
        shopBought = false;
        _carToMerge.shopBought = false;

        _carToMerge.IsMerging = isMerging = true;

        _carToMerge.SR.sortingLayerName = SR.sortingLayerName = "Drag";

        transform.position = currParkingSpot.transform.position;
        _carToMerge.transform.position = currParkingSpot.transform.position;

        transform.DOMove(currParkingSpot.transform.position - Vector3.right * 0.75f, 0.125f).SetEase(Ease.OutQuad).SetAutoKill(true);
        AudioController.Play("sfx_merge");

        // Two cars are moved out from the same parking spot
        _carToMerge.transform.DOMove(currParkingSpot.transform.position + Vector3.right * 0.75f, 0.125f).SetEase(Ease.OutQuad).SetAutoKill(true).OnKill(() =>
        {

            transform.DOShakePosition(0.25f, 0.1f, 100, fadeOut: true).SetAutoKill(true);
            _carToMerge.transform.DOShakePosition(0.25f, 0.1f, 100, fadeOut: true).SetAutoKill(true).OnKill(() =>
            {
                // Two cars are moved back into the parking spot
                transform.DOMove(currParkingSpot.transform.position, 0.125f).SetEase(Ease.InQuad).SetAutoKill(true);
                _carToMerge.transform.DOMove(currParkingSpot.transform.position, 0.125f).SetEase(Ease.InQuad).SetAutoKill(true).OnKill(() =>
                {
                    // Update the car to merge and subsequently destroy it
                    _carToMerge.SR.sortingLayerName = SR.sortingLayerName = "Foreground";
                    _carToMerge.isMerging = false;

                    GameController.Instance.CurrExp++;

                    VibrationController.Vibrate(VibrationController.VibrationType.Light);

                    GameObject expParticles = ObjectPoolManager.Instance.SpawnObject(expParticlesPrefab.gameObject);
                    expParticles.transform.position = transform.position;

                    _carToMerge.wasRacing = false;
                    Destroy(_carToMerge.gameObject);

                    currParkingSpot.HideHoverSprite();

                    // CarLevel + 1 is read before the increment, so two level-2 cars report 3
                    // here.
                    DailyChallengeManager.UpdateStat(StatOptions.CarMergedOfLevel, 1, CarLevel + 1);
                    DailyChallengeManager.UpdateStat(StatOptions.CarMerged, 1);

                    dragModelArr[carLevel].SetActive(false);

                    // Goes through the setter, which resets the speeds and, once loading is done,
                    // plays the merge animation and particles.
                    CarLevel += 1;

                    // Set the rotation of the car
                    float rotationToSet = Random.Range(150f, 210f);

                    // Needs a dragModelArr entry for the new level.
                    dragModelArr[CarLevel].SetActive(true);

                    transform.rotation = Quaternion.Euler(new Vector3(20, rotationToSet, 0));

                    makerRota = new Vector3(20, rotationToSet, 0);


                    // If the level's entry has more than one child, the entry itself is the model.
                    // Otherwise its only child is used.
                    if(dragModelArr[CarLevel].transform.childCount > 1)
                    {
                        currentDragModel = dragModelArr[CarLevel];
               
                    }
                    else
                    {
                        currentDragModel = dragModelArr[CarLevel].transform.GetChild(0).gameObject;
                    }

                   

                    // Read after the increment, so the level-2 example above reports 4 here.
                    DailyChallengeManager.UpdateStat(StatOptions.CarUnlockedOfLevel, 1, CarLevel + 1);

                    // Reset isMerging
                    CancelInvoke("SetMergingToFalse");
                    // CancelInvoke drops any pending earlier call so isMerging is not cleared too
                    // soon. The other car's flag was cleared directly before that car was
                    // destroyed.
                    Invoke("SetMergingToFalse", 0.3f);

                    // Keeps the target spot marked as occupied after the merge.
                    currParkingSpot.IsTaken = true;

                    // Passes the new level, after the increment.
                    GameController.Instance.UnlockCar(carLevel, true);
                });
            });
        });
    }

    private void SetMergingToFalse()
    {
        isMerging = false;
    }

    #endregion

    #region Switch Spot
    /// <summary>
    /// Swaps the two cars' spots. Each spot is released by its current car before the swapped car
    /// claims it, and both cars then ease to their new positions.
    /// </summary>
    public void SwitchSpot(Car _carToSwitch)
    {
        Debug.Log("jiaohuan++++++++++++++++++++");
        if (_carToSwitch.isRacing || isRacing || _carToSwitch.IsMerging || isMerging) return;
        AudioController.Play("sfx_button");
        ParkingSpot _previousSpot = currParkingSpot;

        currParkingSpot.Release(this);
        currParkingSpot = _carToSwitch.currParkingSpot;

        _carToSwitch.currParkingSpot.Release(_carToSwitch);
        _carToSwitch.CurrParkingSpot = _previousSpot;

        currParkingSpot.Claim(this);
        _carToSwitch.CurrParkingSpot.Claim(_carToSwitch);


        _carToSwitch.targetPos = _carToSwitch.currParkingSpot.transform.position + Vector3.forward * -0.1f + Vector3.up * 0.1f;
        targetPos = currParkingSpot.transform.position + Vector3.forward * -0.1f + Vector3.up * 0.1f;

        _carToSwitch.GetComponent<DOTweenAnimation>().DORestartById("SwitchSpot");
        _carToSwitch.currentDragModel.GetComponent<Animator>().SetBool("Selecet", false);

        GetComponent<DOTweenAnimation>().DORestartById("SwitchSpot");
        currentDragModel.GetComponent<Animator>().SetBool("Selecet", false);
    }

    #endregion

    #region Collision Related Functions
    private void HandleParkingSpotEnter()
    {
        // During the tutorial's merge stage, only the spot with ParkingIndex 1 accepts a drop.
        if(currCollisionObject.GetComponent<ParkingSpot>().ParkingIndex != 1 && TutorialController.Instance.gameObject.activeSelf && TutorialController.Instance.TutStage == TutorialController.TutorialStage.Merge)
        {
            InformationPopupController.Instance.ShowNotification("Please complete the tutorial");
            return;
        }

        AudioController.Play("sfx_button", Random.Range(0.5f, 1f));
        ParkingSpot _spot = currCollisionObject.GetComponent<ParkingSpot>();
        
        // The car is first sent back to its own spot. A merge or swap that follows may change
        // that.
        if (_spot.IsTaken)  // If the spot is taken by another car
        {
            if (currParkingSpot)
            {
                targetPos = currParkingSpot.transform.position + Vector3.forward * -0.1f + Vector3.up * 0.1f;
            }

            HandleTakenSpot(_spot);
        }
        else    // If the spot is vacant
        {
            HandleEmptySpot(_spot);
        }
    }

    /// <summary>
    /// Does nothing if either car is racing or the target is merging, or if the car was dropped
    /// back on its own spot. Mergeable cars merge into the target. Otherwise the two cars swap
    /// spots, as long as this car is not racing and was not racing.
    /// </summary>
    private void HandleTakenSpot(ParkingSpot _spot)
    {
        if (_spot.CurrCar.isRacing || isRacing || _spot.CurrCar.IsMerging)
        {
            currentDragModel.GetComponent<Animator>().SetBool("Selecet", false);
            return;
        }

        if (currCollisionObject.GetComponent<ParkingSpot>() != currParkingSpot)
        {
            if (ParkingController.Instance.CheckIfMergeable(currCollisionObject.GetComponent<ParkingSpot>(), this))
            {
                Debug.Log("1111111111111111111111111");

                if (currParkingSpot) {
                    currentDragModel.GetComponent<Animator>().SetBool("Selecet", false);
                    currParkingSpot.Release(this);
                }

                currCollisionObject.GetComponent<ParkingSpot>().CurrCar.Merge(this);
            }
            else if(!isRacing && !wasRacing)
            {
                currCollisionObject.GetComponent<ParkingSpot>().CurrCar.SwitchSpot(this);
            }
        }
    }

    /// <summary>
    /// The tutorial allows moving to an empty spot only in its Free stage.
    /// </summary>
    private void HandleEmptySpot(ParkingSpot _spot)
    {
        if(TutorialController.Instance.gameObject.activeSelf && TutorialController.Instance.tutStage != TutorialController.TutorialStage.Free)
        {
            InformationPopupController.Instance.ShowNotification("Please complete the tutorial");
            return;
        }

        // Takes the car off the track without the IsRacing setter, so no pop, trail or shadow
        // changes play. All transform tweens are killed along with the lap tween.
        if (wasRacing)
        {
            isRacing = false;
            isRacingOnLoad = false;
            wasRacing = false;

            transform.DOKill(false);
            raceTween.Kill(false);
            raceTween = null;
        }
        currentDragModel.GetComponent<Animator>().SetBool("Selecet", false);

        if (currParkingSpot) 
        {
            currParkingSpot.Release(this);
        }
        
        _spot.Claim(this);
        currParkingSpot = _spot;

        targetPos = _spot.transform.position + Vector3.forward * -0.1f + Vector3.up * 0.1f;
    }

    /// <summary>
    /// Outside the tutorial's Race stage, the car gets a Recall trigger and a notification instead.
    /// Otherwise the car's lap income is added to CurrencyPerLap and the track count goes up.
    /// </summary>
    public void HandleRaceStart(bool _fromLoad = false)
    {
        if(TutorialController.Instance.gameObject.activeSelf && TutorialController.Instance.tutStage != TutorialController.TutorialStage.Race) 
        {
            currentDragModel.GetComponent<Animator>().SetTrigger("Recall");
            InformationPopupController.Instance.ShowNotification("Please complete the tutorial");
            return;
        }

        GameController.Instance.CurrencyPerLap += GameController.Instance.GetIncomePerLap(CarLevel);

        IsRacing = true;
        currParkingSpot.ShowRecallCanvas();

        // On a normal start, currCollisionObject is the Start object and its animation plays
        // backwards.
        if (!_fromLoad && currCollisionObject.GetComponent<DOTweenAnimation>()) currCollisionObject.GetComponent<DOTweenAnimation>().DOPlayBackwards();

        RaceController.Instance.CurrCarsOnTrack++;

        if (TrackLimitIndicator.Instance != null)
        {
            TrackLimitIndicator.Instance.EnableFillArrowSprite();
        }

        transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 180f));
        transform.rotation = Quaternion.Euler(new Vector3(90f, 180, 0));

        if (!_fromLoad)
        {
            AudioController.Play("sfx_race_start", -carLevel * 0.05f);
            VibrationController.Vibrate(VibrationController.VibrationType.Light);

            // Move car to race path
            startTween = transform.DOMove(RaceController.Instance.GetRacePoint(RaceController.Instance.racePoints.Count - 1), 0.5f * Vector3.Distance(transform.position, RaceController.Instance.GetRacePoint(RaceController.Instance.racePoints.Count - 1)))
                .OnComplete(() =>
            {
                RaceController.Instance.AddRacer(this);
            }).SetEase(Ease.InQuad);
        }
        // If were loading from reload
        else
        {
            SR.transform.DOKill(false);
            SR.transform.localScale = Vector3.one;
            // The restored car starts at randomWaypoint. Its tween does not loop and sets
            // raceTween to null when killed, so UpdateRacePos builds the looping tween afterward.
            currRacePoint = randomWaypoint;

            transform.position = RaceController.Instance.GetRacePoint(currRacePoint);
            raceTween = transform.DOPath(RaceController.Instance.GetRacePointPositions(), GameController.Instance.GetCarSpeedByLevel(carLevel), PathType.CatmullRom, PathMode.TopDown2D, resolution: 10).SetEase(Ease.Linear).SetAutoKill(true)
            .OnKill(() => { raceTween = null; });
            raceTween.GotoWaypoint(CurrRacePoint, true);

            RaceController.Instance.AddRacer(this);
        }
    }

    public void HighlightCar()
    {
    }

    public Sprite GetCarSprite()
    {
        return SR.sprite;
    }

    /// <summary>
    /// Crossing the finish while racing pays out one lap of income to both CurrencyToAdd and
    /// LifetimeEarnings, and shows it in a pooled text for one second. The finish object must carry
    /// ParticleSystem and DOTweenAnimation components.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Finish" && isRacing)
        {
            collision.GetComponent<ParticleSystem>().Play();
            DailyChallengeManager.UpdateStat(StatOptions.LapDriven, 1);

            collision.GetComponent<DOTweenAnimation>().DORestart(false);
            GameController.Instance.CurrencyToAdd += GameController.Instance.GetIncomePerLap(carLevel);
            GameObject newRewardText = ObjectPoolManager.Instance.SpawnObject(rewardText);
            newRewardText.transform.position = transform.position + Vector3.left * 0.1f;
            newRewardText.GetComponentInChildren<TextMeshProUGUI>().text = GameController.Instance.GetIncomePerLap(carLevel).ValueString;
            ObjectPoolManager.Instance.RemoveObject(newRewardText, 1f);

            GameController.Instance.LifetimeEarnings += GameController.Instance.GetIncomePerLap(carLevel);
            AudioController.Play("sfx_finish");

        }

        // The sell button animates forward while a dragged car is over it. Exit and the sale both
        // play it backwards.
        if (collision.gameObject.tag == "SellButton" && isDragging)
        {
            collision.gameObject.GetComponent<DOTweenAnimation>().DOPlayForward();
        }

        // Shows the start light while a racing object tagged "Car" is inside it.
        if (collision.gameObject.tag == "startLight" && IsRacing == true && gameObject.tag == "Car")
        {
            collision.gameObject.GetComponent<SpriteRenderer>().enabled = true;
        }
    }

    /// <summary>
    /// Records the object only while dragging. With overlapping triggers, whichever reports last
    /// wins.
    /// </summary>
    private void OnTriggerStay2D(Collider2D collision)
    {
        if (!isDragging) return;
        
        currCollisionObject = collision.gameObject;


        if (collision.gameObject.tag == "ParkingSpot")
        {
            collision.GetComponent<ParkingSpot>().ShowHoverSprite();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
       
        if (collision.gameObject.tag == "ParkingSpot")
        {
            collision.GetComponent<ParkingSpot>().HideHoverSprite();
        }

        if (collision.gameObject.tag == "SellButton" && isDragging)
        {
            collision.gameObject.GetComponent<DOTweenAnimation>().DOPlayBackwards();
        }

        if (collision.gameObject.tag == "startLight" && IsRacing == true && gameObject.tag == "Car")
        {
            collision.gameObject.GetComponent<SpriteRenderer>().enabled = false;
        }

        // Cleared whichever collider left, so leaving one of two overlapping triggers clears it
        // until the next stay callback.
        currCollisionObject = null;
    }

    #endregion
}
