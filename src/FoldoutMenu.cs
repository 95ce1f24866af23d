/*
 * Singleton that switches every listed menu button between interactable and not, all together. The
 * popups call DeactivateFoldout when they open and ActivateFoldout when they close.
 */
using UnityEngine;
using UnityEngine.UI;

public class FoldoutMenu : MonoBehaviour
{
    public static FoldoutMenu Instance;

    [Tooltip("0 English, 1 Simplified Chinese, 2 Traditional Chinese")]
    public int laguaID;

    [SerializeField]
    private Button[] menuButtons;

    private void Awake()
    {
        // Only the first instance is kept; a later copy leaves Instance pointing at the first one.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public void DeactivateFoldout()
    {
        SetButtonsInteractable(false);
    }

    public void ActivateFoldout()
    {
        SetButtonsInteractable(true);
    }

    private void SetButtonsInteractable(bool _interactable)
    {
        foreach (Button button in menuButtons)
        {
            button.interactable = _interactable;
        }
    }
}
