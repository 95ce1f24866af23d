using System;
using Alrenix.ComboPool.Ads;
using UnityEngine;

public class CM_AdController : MonoBehaviour
{
    public static CM_AdController Instance;

    public bool withHypermodeAnimation = true;

    [SerializeField]
    private float hypermodeDuration = 150f;

    [SerializeField]
    private float hypermodeTimescale = 2f;

    public float currHypermodeDuration;

    public bool CanUseHyperMode
    {
        get => currHypermodeDuration <= 0;
    }

    public bool HypermodeFinished { get; private set; } = true;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    /// <summary>
    /// Also picks up a hypermode that the save gives back (currHypermodeDuration set from outside).
    /// </summary>
    private void Update()
    {
        if (currHypermodeDuration > 0)
        {
            if (HypermodeFinished)
            {
                SetHypermode(true);
            }

            currHypermodeDuration -= Time.deltaTime;
            int seconds = Mathf.CeilToInt(currHypermodeDuration);
            GameController.Instance.hypermodeTimeRemaining.text = seconds / 60 + ":" + (seconds % 60).ToString("00");
        }

        if (currHypermodeDuration <= 0 && !HypermodeFinished)
        {
            currHypermodeDuration = 0;
            SetHypermode(false);
        }
    }

    private void SetHypermode(bool _running)
    {
        HypermodeFinished = !_running;
        GameController.Instance.HypermodeTimescale = _running ? hypermodeTimescale : 1f;
        GameController.Instance.hypermodeTimeRemainingParent.SetActive(_running);
        GameController.Instance.hypermodeCanvasObject.SetActive(_running);
    }

    public void ShowHypermodeVideo(Action _done, int _adTypeID, string _adSceneLocation)
    {
        Ad.Instance.ShowRewardAd(_success =>
        {
            if (!_success)
                return;

            CompletedHypermodeVideo(true);
            _done?.Invoke();
        }, _adTypeID, _adSceneLocation);
    }

    public void CompletedHypermodeVideo(bool _success)
    {
        if (!_success)
            return;

        currHypermodeDuration = hypermodeDuration;
        SetHypermode(true);
    }

    public void ShowBuyFreeCarVideo(int _carLevel, Action _done, int adTypeID, string adSceneLocation)
    {
        Ad.Instance.ShowRewardAd(_success =>
        {
            if (!_success)
                return;

            GameController.Instance.SpawnNewCar(_carLevel, false, true);
            _done?.Invoke();
        }, adTypeID, adSceneLocation);
    }

    public void ShowInterstitial(int _adTypeID)
    {
        if (!GameController.Instance.IsNoAds)
        {
            Ad.Instance.ShowInterstitial(_adTypeID, "interstitial");
        }
    }
}
