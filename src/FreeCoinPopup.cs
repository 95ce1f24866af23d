/*
 * A single popup, hidden on load, offers an amount of currency. ShowFreeCoin stores the amount and
 * a reward id and picks the button sprite. With id 0, WatchAdTogetFree grants the amount at once.
 * With any other id, it first shows a reward video and grants the amount in AddCoin. A grant adds
 * to GameController.CurrencyToAdd, records the id and closes through HideFreeCoin, which counts
 * closes for the rating prompt.
 */
using Alrenix.CarMerger;
using Alrenix.ComboPool.Ads;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FreeCoinPopup : MonoBehaviour
{
    public static FreeCoinPopup Instance;
    [SerializeField]
    private DG.Tweening.DOTweenAnimation bgAnim;

    [SerializeField]
    private GameObject rewardVidBtn;


    [SerializeField]
    private GameObject upgrade;
    [SerializeField]
    private GameObject upgradeComplete;
    [SerializeField]
    private ParticleSystem upgradeCompleteParticles;

    public TextMeshProUGUI freeCurrency;
    public Value currCurrency;
    int rewardID;
    public Sprite watchSprite;
    public Sprite openSprite;
    public Image image;
    bool watchedAd = false;
    int freeCoinShown = 0;
    public int FreeCoinShown { get => freeCoinShown; set => freeCoinShown = value; }
    bool closed = true;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The setter keeps the label in sync; writing currCurrency directly would leave the text
    /// stale.
    /// </summary>
    public Value CurrCurrency
    {
        get { return currCurrency; }
        set
        {
            currCurrency = value; 
                freeCurrency.text = currCurrency.ValueString;
            
        }
    }
    public void ShowFreeCoin(int _coin, int _id)
    {
        GameController.Instance.UIIsOpen = true;

        AudioController.Play("sfx_open_gift");

        if (FoldoutMenu.Instance != null)
        {
            FoldoutMenu.Instance.DeactivateFoldout();
        }

        // Relies on Value converting from int for the assignment.
        CurrCurrency = _coin;
        rewardID = _id;
        // Id 0 is a free claim shown with the open sprite; any other id needs a video and shows
        // the watch sprite.
        if (rewardID == 0)
        {
            image.sprite = openSprite;
        }
        else {
            image.sprite = watchSprite;
        }
        upgradeComplete.SetActive(false);
        upgrade.SetActive(true);
        rewardVidBtn.SetActive(true);
        gameObject.SetActive(true);

        bgAnim.DOPlayForwardAllById("Unlock");
    }

    public void HideFreeCoin()
    {
        GameController.Instance.UIIsOpen = false;

        AudioController.Play("sfx_button");

        if (FoldoutMenu.Instance != null)
        {
            FoldoutMenu.Instance.ActivateFoldout();
        }

        // The count is tested before the increment: the first close and then every fifth one
        // (counts 0, 5, 10) request the rating prompt.
        if (freeCoinShown == 0 || freeCoinShown % 5 == 0)
        {
            if (ImprovedRateUsPrompt.Instance != null)
            {
                ImprovedRateUsPrompt.Instance.RequestRateUs();
            }
        }
        freeCoinShown++;

        bgAnim.DOPlayBackwardsAllById("Unlock");

        // The shop is hidden once, then the flag is reset.
        if (!closed)
        {
            ShopPopupController.Instance.HideShop(true);
            closed = true;
        }
    }

    public void WatchAdTogetFree()
    {

        rewardVidBtn.SetActive(false);

        // The free path grants exactly what AddCoin grants on success, with no ad.
        if(rewardID == 0)
        {
            GameController.Instance.CurrencyToAdd += (CurrCurrency);
            GameController.Instance.currentID = rewardID;
            AudioController.Play("sfx_open_gift");
            HideFreeCoin();
        }
        else
        {
            // AddCoin receives a success flag; the number and location string go through to the ad
            // layer.
            Ad.Instance.ShowRewardAd(AddCoin, 26, "free_getCoin_MainScene");
        }
    }

    private void AddCoin(bool a)
    {
        // A false result grants nothing and leaves the popup open, with its watch button already
        // hidden by WatchAdTogetFree.
        if (!a)
            return;
        GameController.Instance.CurrencyToAdd += (CurrCurrency);
        GameController.Instance.currentID = rewardID;
        AudioController.Play("sfx_open_gift");
        HideFreeCoin();
    }

    private void CompletedAd()
    {
        upgradeCompleteParticles.Play();
        AudioController.Play("sfx_open_gift", 1, 1.1f, 0);

        rewardVidBtn.SetActive(false);

        watchedAd = true;

        closed = false;

        Invoke("HideFreeCar", 0.8f);
    }

}
