/*
 * Shop popup singleton. ShowShop locks the UI and foldout menu, refreshes the entries and plays
 * the Shop animations forward; HideShop undoes this. UpdateEntries shows one buy button for each
 * unlocked car level, with its price from GameController. BuyCar spawns the car at once when
 * IsFreeBuy is true for that level, and otherwise passes the level to FreeCarPopup.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopPopupController : MonoBehaviour
{
    public static ShopPopupController Instance;

    [SerializeField]
    private DOTweenAnimation bgAnim;

    [Tooltip("One buy button per car level, each wired to BuyCar(level)")]
    [SerializeField]
    private Button[] buyButtons;

    [Tooltip("The price of each car level, in buyButtons order")]
    [SerializeField]
    private TextMeshProUGUI[] priceTexts;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        // The popup starts hidden, so HideShop returns early until the first ShowShop.
        gameObject.SetActive(false);
    }

    public void ShowShop()
    {
        GameController.Instance.UIIsOpen = true;
        FoldoutMenu.Instance.DeactivateFoldout();
        AudioController.Play("sfx_button");

        // Entries are refreshed on every opening, because the shop does not update itself while
        // closed.
        UpdateEntries();
        gameObject.SetActive(true);
        bgAnim.DOPlayForwardAllById("Shop");
    }

    /// <summary>
    /// Only unlocked levels are offered.
    /// </summary>
    private void UpdateEntries()
    {
        // buyButtons and priceTexts are aligned by car level, so priceTexts must be at least as
        // long as buyButtons.
        for (int i = 0; i < buyButtons.Length; i++)
        {
            bool unlocked = GameController.Instance.CheckCarUnlocked(i);
            buyButtons[i].gameObject.SetActive(unlocked);

            if (unlocked)
            {
                priceTexts[i].text = GameController.Instance.GetShopCarPrice(i).ValueString;
            }
        }
    }

    public void BuyCar(int _carLevel)
    {
        if (GameController.Instance.IsFreeBuy(_carLevel))
        {
            GameController.Instance.SpawnNewCar(_carLevel, true);
            // Refreshed after a purchase because the shown price comes from GetShopCarPrice.
            UpdateEntries();
        }
        else
        {
            FreeCarPopup.Instance.ShowFreeCar(_carLevel);
        }
    }

    /// <summary>
    /// The free car popups call this after their sound, with _silent true, also when the shop is closed.
    /// </summary>
    public void HideShop(bool _silent)
    {
        // This guard stops a popup from clearing UIIsOpen or reactivating the foldout when the
        // shop was never open.
        if (!gameObject.activeSelf)
            return;

        GameController.Instance.UIIsOpen = false;
        FoldoutMenu.Instance.ActivateFoldout();

        if (!_silent)
        {
            AudioController.Play("sfx_button");
        }

        bgAnim.DOPlayBackwardsAllById("Shop");
    }
}
