using UnityEngine;
using UnityEngine.Audio;

public class IntroloopSettings : MonoBehaviour
{
    /// <summary>
    /// Defaults for where the player template is found and what its object is named.
    /// </summary>
    public static readonly string defaultTemplatePath = "Introloop/IntroloopPlayer";
    public static readonly string defaultGameObjectName = "IntroloopPlayer";

    // Settings
    [Space(8f), Header("Settings")]
    public AudioMixerGroup routeToMixerGroup = null; // Assign a AudioMixerGroup for this player to send to
    [PositiveFloat("Sec.")]
    public float defaultFadeLength = 0f; // Default fade length for the player
    public bool logInformation = false; // Log some info with the Introloop prefix in the console
}

/// <summary>
/// Both methods print only when logInformation is set on IntroloopPlayer.Instance's settings, so
/// that instance must exist before either is called.
/// </summary>
public static class IntroloopLogger
{
    public static void Log(string logMessage)
    {
        if (IntroloopPlayer.Instance.introloopSettings.logInformation)
        {
            Debug.Log("[Introloop] " + logMessage);
        }
    }

    public static void LogError(string logMessage)
    {
        if (IntroloopPlayer.Instance.introloopSettings.logInformation)
        {
            // The prefix is coloured red using a rich-text tag in the console.
            Debug.Log("<color=red>[Introloop]</color> " + logMessage);
        }
    }
}
