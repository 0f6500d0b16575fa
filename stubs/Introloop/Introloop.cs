// Stand-in for the Introloop music player: IntroloopPlayer.Instance is made on first use and kept
// across scene loads, with the project's own IntroloopSettings component; it keeps the music state and
// prints a line for each change, as AudioSource.Play does for sounds.
using System;
using System.Linq;
using UnityEngine;

public class IntroloopAudio : UnityEngine.Object { }

public class PositiveFloatAttribute : PropertyAttribute
{
    public PositiveFloatAttribute(string unit) { }
}

public class IntroloopPlayer : MonoBehaviour
{
    static IntroloopPlayer instance;

    // The project's IntroloopSettings component (its type lives in the project, not in the plug-in).
    [NonSerialized] public dynamic introloopSettings;
    [NonSerialized] public IntroloopAudio currentAudio;
    [NonSerialized] public string state = "Stopped";

    public static IntroloopPlayer Instance
    {
        get
        {
            if (instance == null)
            {
                var go = new GameObject("IntroloopPlayer");
                DontDestroyOnLoad(go);
                Type settingsType = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("IntroloopSettings")).FirstOrDefault(t => t != null);
                instance = go.AddComponent<IntroloopPlayer>();
                if (settingsType != null) instance.introloopSettings = go.AddComponent(settingsType);
            }
            return instance;
        }
    }

    void Set(string newState, IntroloopAudio audio, float fade)
    {
        state = newState;
        if (audio != null) currentAudio = audio;
        Console.WriteLine("[music] " + newState + " " + (currentAudio != null ? currentAudio.name : "(none)") + (fade > 0 ? " fade " + fade + "s" : ""));
    }

    public void Play(IntroloopAudio audio) { Set("Playing", audio, 0f); }
    public void PlayFade(IntroloopAudio audio, float fadeLengthSeconds) { Set("Playing", audio, fadeLengthSeconds); }
    public void PauseFade(float fadeLengthSeconds) { Set("Paused", null, fadeLengthSeconds); }
    public void ResumeFade(float fadeLengthSeconds) { Set("Playing", null, fadeLengthSeconds); }
    public void StopFade(float fadeLengthSeconds) { Set("Stopped", null, fadeLengthSeconds); }
    public void Stop() { Set("Stopped", null, 0f); }
}
