/*
 * Keeps audio volume preferences in a JSON file under the streaming assets folder and moves them
 * between that file and the AudioManager sliders. Awake sets the shared instance and creates the
 * file with defaults when it is absent, so later loads have a file to read.
 */
using SimpleJSON;
using System.IO;
using UnityEngine;

public class PlayerPrefs_FSpike : MonoBehaviour
{
    public static string PATH;
    public const string FILENAME = "Preferences.json";
    public const string JSONKEY_MASTERVOLUME = "MasterVolume";
    public const string JSONKEY_SFXVOLUME = "SFXVolume";
    public const string JSONKEY_MUSICVOLUME = "MusicVolume";

    public static PlayerPrefs_FSpike instance;
    JSONNode prefs = new JSONNode(); //default empty JSON node

    private void Awake()
    {
        instance = this;
        PATH = Application.streamingAssetsPath + "/";
        FileCheck(PATH + FILENAME);
    }

    private void FileCheck(string fileToCheck)
    {
        if (File.Exists(fileToCheck))
        {
            return;
        }
        else
        {
            // The default file holds only the music and SFX keys, both at 1.0; the master key is
            // not written.
            JSONClass defaultValues = new JSONClass();
            defaultValues[JSONKEY_MUSICVOLUME].AsFloat = 1.0f;
            defaultValues[JSONKEY_SFXVOLUME].AsFloat = 1.0f;
            FileIOUtil.WriteJsonToFile(PATH + FILENAME, defaultValues);
            return;
        }
    }

    public void SaveAudioPrefs()
    {
        // Rebuilds the file from the two slider values and replaces its whole contents.
        JSONClass audioToWrite = new JSONClass();
        audioToWrite[JSONKEY_MUSICVOLUME].AsFloat = AudioManager.instance.MusicVolumeSlider.value;
        audioToWrite[JSONKEY_SFXVOLUME].AsFloat = AudioManager.instance.SfxVolumeSlider.value;
        FileIOUtil.WriteJsonToFile(PATH + FILENAME, audioToWrite);
    }

    public void LoadAudioPrefsToSliders()
    {
        prefs = FileIOUtil.ReadJsonFromFile(PATH + FILENAME);
        AudioManager.instance.MusicVolumeSlider.value = prefs[JSONKEY_MUSICVOLUME].AsFloat;
        AudioManager.instance.SfxVolumeSlider.value = prefs[JSONKEY_SFXVOLUME].AsFloat;
    }

    public void DefaultAudioPrefs()
    {
        // Sets the sliders only; nothing is saved until SaveAudioPrefs runs.
        AudioManager.instance.MusicVolumeSlider.value = -15f;
        AudioManager.instance.SfxVolumeSlider.value = -9f;
    }
}
