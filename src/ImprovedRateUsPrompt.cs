/*
 * Rate-us popup singleton. RequestRateUs marks the UI open, locks the foldout menu, activates the
 * panel and plays the RateUs animations forward. HideRateUs clears the flag, unlocks the menu,
 * plays the button sound and runs the same animations backwards.
 */
using DG.Tweening;
using UnityEngine;

public class ImprovedRateUsPrompt : MonoBehaviour
{
    public static ImprovedRateUsPrompt Instance;

    [SerializeField]
    private DOTweenAnimation bgAnim;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        // The popup starts hidden, so it only appears through RequestRateUs.
        gameObject.SetActive(false);
    }

    public void RequestRateUs()
    {
        GameController.Instance.UIIsOpen = true;
        FoldoutMenu.Instance.DeactivateFoldout();

        gameObject.SetActive(true);
        bgAnim.DOPlayForwardAllById("RateUs");
    }

    public void HideRateUs()
    {
        GameController.Instance.UIIsOpen = false;
        FoldoutMenu.Instance.ActivateFoldout();
        AudioController.Play("sfx_button");

        bgAnim.DOPlayBackwardsAllById("RateUs");
    }
}
