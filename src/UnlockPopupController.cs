/*
 * Popup announcing an unlocked car. ShowUnlockObject locks the UI and foldout menu, plays the
 * unlock sound, sets the image and activates the popup. ShowUnlockObjectAnimation fills in the
 * level text and starts the UnlockCar animations, so both calls are needed for the full display.
 * HideUnlockObject releases the UI and plays UnlockCar backwards.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UnlockPopupController : MonoBehaviour
{
    public static UnlockPopupController Instance;

    [SerializeField]
    private DOTweenAnimation bgAnim;

    [SerializeField]
    private Image unlockImage;

    [SerializeField]
    private TextMeshProUGUI levelText;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        gameObject.SetActive(false);
    }

    public void ShowUnlockObject(Sprite _sprite)
    {
        GameController.Instance.UIIsOpen = true;
        FoldoutMenu.Instance.DeactivateFoldout();
        AudioController.Play("sfx_unlock");

        unlockImage.sprite = _sprite;
        // Unlike the other popups, showing this one does not start its animation;
        // ShowUnlockObjectAnimation does that.
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows the car level counted from 1, as analytics does.
    /// </summary>
    public void ShowUnlockObjectAnimation(int _carLevel)
    {
        levelText.text = (_carLevel + 1).ToString();
        bgAnim.DOPlayForwardAllById("UnlockCar");
    }

    public void HideUnlockObject()
    {
        GameController.Instance.UIIsOpen = false;
        FoldoutMenu.Instance.ActivateFoldout();
        AudioController.Play("sfx_button");

        bgAnim.DOPlayBackwardsAllById("UnlockCar");
    }
}
