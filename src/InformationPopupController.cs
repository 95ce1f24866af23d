/*
 * Shows a notification for a limited time. A non-null text goes into message, while null reveals
 * cantSellMessage instead. Either one is hidden again by HideNotification after showTime seconds,
 * which is 2 by default.
 */
using TMPro;
using UnityEngine;

public class InformationPopupController : MonoBehaviour
{
    public static InformationPopupController Instance;

    [SerializeField]
    private TextMeshProUGUI message;

    [SerializeField]
    private float showTime = 2f;

    public TextMeshProUGUI cantSellMessage;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        // Both texts start hidden, whatever state the scene saved them in.
        HideNotification();
    }

    /// <summary>
    /// Null shows cantSellMessage, whose text the caller sets right after; a new call restarts the time.
    /// </summary>
    public void ShowNotification(string _text)
    {
        // With null, message keeps its previous text and is only hidden.
        if (_text != null)
        {
            message.text = _text;
        }

        message.gameObject.SetActive(_text != null);
        cantSellMessage.gameObject.SetActive(_text == null);

        // Cancelling the pending hide gives each call the full time: a second call made 1.5 s into
        // a 2 s display keeps it up 2 s longer.
        CancelInvoke("HideNotification");
        Invoke("HideNotification", showTime);
    }

    private void HideNotification()
    {
        message.gameObject.SetActive(false);
        cantSellMessage.gameObject.SetActive(false);
    }
}
