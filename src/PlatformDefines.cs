/*
 * Exposes the last-awoken instance and a static platform that Start sets to ANDROID, the enum's
 * first member and so also its default value.
 */
using UnityEngine;

public class PlatformDefines : MonoBehaviour
{
    public static Platform platform;
    private void Awake()
    {
        Instance = this;
    }
    public enum Platform { ANDROID, IPHONE, STANDALONE_WIN };
    public static PlatformDefines Instance { get; private set; }

    // Use this for initialization
    void Start()
    {
        platform = Platform.ANDROID;
    }
} // End of class
