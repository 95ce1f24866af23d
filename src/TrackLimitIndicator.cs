/*
 * Shows how full the race track is, reading both counts from RaceController. EnableFillArrowSprite
 * sets the fill ratio and the "curr/max" text. FullTrack reports a count at or above the maximum.
 * TrackLimitReached restarts the warning animation.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TrackLimitIndicator : MonoBehaviour
{
    public static TrackLimitIndicator Instance;

    [SerializeField]
    private Image fillImage;

    // "cars on track/maximum", e.g. "2/3".
    [SerializeField]
    private TextMeshProUGUI countText;

    [SerializeField]
    private DOTweenAnimation limitReachedAnim;

    public bool FullTrack
    {
        get { return RaceController.Instance.CurrCarsOnTrack >= RaceController.Instance.MaxCarsOnTrack; }
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    private void Start()
    {
        // Called in Start rather than Awake, so that RaceController's Awake has already set its
        // Instance.
        EnableFillArrowSprite();
    }

    public void EnableFillArrowSprite()
    {
        int curr = RaceController.Instance.CurrCarsOnTrack;
        int max = RaceController.Instance.MaxCarsOnTrack;

        // 2 cars of a maximum of 3 gives 0.667; a maximum of 0 shows full instead of dividing by
        // zero.
        fillImage.fillAmount = max > 0 ? (float)curr / max : 1f;
        countText.text = curr + "/" + max;
    }

    public void TrackLimitReached()
    {
        limitReachedAnim.DORestart();
    }
}
