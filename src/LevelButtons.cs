using UnityEngine;

public class LevelButtons : MonoBehaviour
{
    public static LevelButtons Instance;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    /// <summary>
    /// The area buttons are not clickable while UI is open.
    /// </summary>
    public void UpdateButtons(bool _uiIsOpen)
    {
        foreach (LevelSetting levelSetting in LevelManager.Instance.levelSettings)
        {
            levelSetting.button.interactable = !_uiIsOpen;
        }
    }
}
