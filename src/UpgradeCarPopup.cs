/*
 * Popup showing an upgraded car's sprite. ShowUpgradeCar locks the UI and foldout menu, plays the
 * unlock sound and plays the UpgradeCar animations forward. HideUpgradeCar reverses these steps
 * with a button sound.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeCarPopup : MonoBehaviour
{
    public static UpgradeCarPopup Instance;

    [SerializeField]
    private DOTweenAnimation bgAnim;

    [SerializeField]
    private Image carImage;

    public int prevPurchased;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        // The popup is hidden at load until the first ShowUpgradeCar call.
        gameObject.SetActive(false);
    }

    public void ShowUpgradeCar(Sprite _sprite)
    {
        GameController.Instance.UIIsOpen = true;
        FoldoutMenu.Instance.DeactivateFoldout();
        AudioController.Play("sfx_unlock");

        carImage.sprite = _sprite;
        gameObject.SetActive(true);
        bgAnim.DOPlayForwardAllById("UpgradeCar");
    }

    public void HideUpgradeCar()
    {
        GameController.Instance.UIIsOpen = false;
        FoldoutMenu.Instance.ActivateFoldout();
        AudioController.Play("sfx_button");

        bgAnim.DOPlayBackwardsAllById("UpgradeCar");
    }
}
