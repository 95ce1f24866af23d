// Stand-in for the Unity engine: UI components (UnityEngine.UI); they hold state, the host clicks.
using UnityEngine.Events;

namespace UnityEngine.UI;

public class Image : Behaviour
{
    public Sprite sprite;
    public Color color = Color.white;
    public float fillAmount = 1f;
}

public class Button : Behaviour
{
    public bool interactable = true;
    public UnityEvent onClick = new UnityEvent();
}

public class Slider : Behaviour
{
    float current;

    /// <summary>Clamped to [0, 1], the default range.</summary>
    public float value { get => current; set => current = Mathf.Clamp01(value); }
}
