/*
 * Shows and hides the level-up popup. Showing closes the foldout menu, marks the UI open, and
 * plays sound and vibration. It also picks which unlock panel stays visible from CurrLevel and
 * adds any currency reward to GameController.CurrencyToAdd. Hiding reopens the menu and may show
 * an interstitial. It then reverses the background animation and, at low levels, highlights the
 * last unlocked parking spot.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using GameAnalyticsSDK;

public class LevelPopupController : MonoBehaviour
{
	public static LevelPopupController Instance;

	[SerializeField] private DOTweenAnimation bgAnim;

	[Header("Unlockables")]
	[SerializeField] private GameObject unlockRaceSpot;
	[SerializeField] private GameObject unlockParkingSpot;
	[SerializeField] private GameObject unlockCurrencyReward;

	[SerializeField] private TextMeshProUGUI currencyValue;

	private bool isActive;
	public bool IsActive
	{
		get
		{
			return isActive;
		}
	}

	/// <summary>
	/// Only the first instance becomes Instance, but every instance hides its GameObject, so the
	/// popup starts closed.
	/// </summary>
	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		gameObject.SetActive(false);
	}

	public void ShowLevelPopup()
	{
		if (FoldoutMenu.Instance != null)
		{
			FoldoutMenu.Instance.DeactivateFoldout();
		}
		isActive = true;
		gameObject.SetActive(true);
		bgAnim.DOPlayForwardAllById("LevelUp");
		GameController.Instance.UIIsOpen = true;
		AudioController.Play("sfx_unlock");
		VibrationController.Vibrate(VibrationController.VibrationType.Success);

		// Above level 10 the race-spot panel is hidden. Above 12 the parking panel is swapped for
		// the currency reward. Nothing here turns these panels back on.
		if (GameController.Instance.CurrLevel > 10)
		{
			if (unlockRaceSpot.activeSelf)
			{
				unlockRaceSpot.gameObject.SetActive(false);
			}
		}
		if (GameController.Instance.CurrLevel > 12)
		{
			if (unlockParkingSpot.activeSelf)
			{
				unlockParkingSpot.gameObject.SetActive(false);
				unlockCurrencyReward.gameObject.SetActive(true);
			}
		}
		// Each call while the reward panel is active adds the reward again. Example:
		// HighestCarLevelUnlock 3 gives Max(-1, 0), the price of level 0.
		if (unlockCurrencyReward.gameObject.activeSelf)
		{
			// Reward is twice the shop price of the car the buy button offers: four levels below the
			// highest unlocked one, or level 0.
			Alrenix.CarMerger.Value currencyToGive = 2.0 * GameController.Instance.GetShopCarPrice(Mathf.Max(GameController.Instance.HighestCarLevelUnlock - 4, 0));
			currencyValue.text = currencyToGive.ValueString;
			GameController.Instance.CurrencyToAdd += currencyToGive;
		}



	}

	public void HideLevelPopup()
	{
		GameController.Instance.UIIsOpen = false;
		AudioController.Play("sfx_button");
		if (FoldoutMenu.Instance != null)
		{
			FoldoutMenu.Instance.ActivateFoldout();
		}

		// Interstitials start from level 4.
		if (GameController.Instance.CurrLevel > 3)
		{
			GameAnalytics.NewDesignEvent("AdShown:Interstitial:LevelPopupClose");
			CM_AdController.Instance.ShowInterstitial(12);

		}

		isActive = false;

		bgAnim.DOPlayBackwardsAllById("LevelUp");
		// The highlight runs only up to level 15.
		if(GameController.Instance.CurrLevel <= 15)
		{
			ParkingController.Instance.LastUnlockedSpot.GetComponent<DOTweenAnimation>().DORestartById("HighlightAfterLevelup");
			ParkingController.Instance.LastUnlockedSpot.parkingSign.DOPlayForward();
		}
	}
}
