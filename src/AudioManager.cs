/*
 * Loads audio clips into name-keyed dictionaries, applies the saved volumes from Preferences.json
 * to the mixer, and plays music and sound effects for the scene. Awake loads every clip under
 * Resources Audio/Music and Audio/SFX and reads the two saved volumes. It also adds two
 * AudioSources routed to the mixer's Music and SFX groups. Start pushes those volumes into the
 * exposed mixer parameters and may start the looping track through IntroloopPlayer. The static
 * methods depend on the instance and sources set in Awake, so Awake must run before any of them.
 * The loopingTrack flag, set by PlayMusic, decides whether stopping and fading go to
 * IntroloopPlayer or to musicAuSource.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using DG.Tweening;
using SimpleJSON;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AudioManager : MonoBehaviour
{
	/// <summary>
	/// Defaults to false, so FadeMusicOut and StopMusic act on musicAuSource until PlayMusic is
	/// called with loop true.
	/// </summary>
	private static bool loopingTrack;
	private static float currentMusicVolume;


	#region MusicRequisites
	public static bool fadeMusic = false;
	#endregion MusicRequisites


	#region FXRequisites
	private static float savedSfxVolume;
    private static float savedMusicVolume;
	#endregion FXRequisites


	#region Referencing
	private static AudioSource musicAuSource;
	private static AudioSource soundAuSource;
	[Header("Config")]
	public bool playMusicOnAwake;
	public bool fadeMusicOnPlay;
	public AudioMixer mixer;
	#endregion Referencing

	private static JSONNode prefs;

	//Database
	private static Dictionary<string, AudioClip> music;
	private static Dictionary<string, AudioClip> sounds;

	//Singleton
	public static AudioManager instance;
	public IntroloopAudio loopingAudio;
	public AudioMixerSnapshot normalSnapshot;
	public AudioMixerSnapshot pausedSnapshot;

	private GameObject oneShotAudio;

    #region Save
    [SerializeField]
    Slider sfxVolumeSlider;
    [SerializeField]
    Slider musicVolumeSlider;

    #endregion

    public Slider SfxVolumeSlider {
        get {
            return sfxVolumeSlider;
        }
    }

    public Slider MusicVolumeSlider {
        get {
            return musicVolumeSlider;
        }
    }

    #region SetPrefs
    public static float SavedSfxVolume {
        get {
            return savedSfxVolume;
        }
    }

    public static float SavedMusicVolume {
        get {
            return savedMusicVolume;
        }
    }
    #endregion SetPrefs

    #region UnityMethods
    private void Awake()
	{
		DOTween.Init();

		instance = this;
		music = new Dictionary<string, AudioClip>();
		AudioClip[] tmpMusic = Resources.LoadAll<AudioClip>("Audio/Music");

		foreach (AudioClip c in tmpMusic)
		{
			// Dictionary.Add throws on a duplicate key, so two music clips sharing a name stop
			// Awake here. The same applies to the SFX loop below.
			music.Add(c.name, c);
		}

		sounds = new Dictionary<string, AudioClip>();
		AudioClip[] tmpSounds = Resources.LoadAll<AudioClip>("Audio/SFX");

		foreach (AudioClip c in tmpSounds)
		{
			sounds.Add(c.name, c);
		}

        // Load in player prefs
        prefs = FileIOUtil.ReadJsonFromFile(Application.streamingAssetsPath + "/Preferences.json");
        // These values go straight to mixer.SetFloat in Start, so they are stored in the units of
        // the exposed mixer parameters.
        savedMusicVolume = prefs["MusicVolume"].AsFloat;
        savedSfxVolume = prefs["SFXVolume"].AsFloat;

        oneShotAudio = Resources.Load("Prefabs/OneShotAudio") as GameObject;

        // Sources for non-looping music and for the SFX volume test, on the mixer's groups.
        musicAuSource = gameObject.AddComponent<AudioSource>();
        // FindMatchingGroups can return several groups; only the first match is used, and indexing
        // throws if the mixer has no group matching "Music".
        musicAuSource.outputAudioMixerGroup = mixer.FindMatchingGroups("Music")[0];
        soundAuSource = gameObject.AddComponent<AudioSource>();
        soundAuSource.outputAudioMixerGroup = mixer.FindMatchingGroups("SFX")[0];
	}

    #region Monobehavior
    // Use this for initialization
    void Start()
	{
        // Only load from saved files if they have been uploaded in the editor
        if(musicVolumeSlider != null && sfxVolumeSlider != null) {
            // Load in prefs from song back to UI
            PlayerPrefs_FSpike.instance.LoadAudioPrefsToSliders();
        }


        // Runs after the sliders are loaded, and is independent of them, so the mixer gets the
        // saved values even when no sliders are assigned.
        TuneMusic(savedMusicVolume);
        TuneSFX(savedSfxVolume);

        if (playMusicOnAwake)
		{
			string currentScene = SceneManager.GetActiveScene().name;
			// All three branches make the same call, so every scene starts the looping track in
			// the same way.
			switch (currentScene)
			{
				case "TitleScreen":
                    PlayMusic(true, fadeMusicOnPlay, 1.0f);
					break;
				case "Menu":
                    PlayMusic(true, fadeMusicOnPlay, 1.0f);
					break;
				default:
                    PlayMusic(true, fadeMusicOnPlay, 1.0f);
					break;
			}
		}
	}

	// Update is called once per frame
	void Update()
	{

	}
    #endregion Monobehavior
	#endregion UnityMethods

	#region TweakingValues
	public void TuneMusic(float newValue) {
        mixer.SetFloat("MusicVolume", newValue);
	}

	public void TuneSFX(float newValue) {
        mixer.SetFloat("SFXVolume", newValue);
	}
    #endregion Tweaking Values
	#region Play

	/// <summary>
	/// Only loop true starts playback. With loop false, the only effect is that later stop and fade
	/// calls are routed to musicAuSource.
	/// </summary>
	public static void PlayMusic(bool loop, bool fadeIn, float fadeDuration)
	{
		loopingTrack = loop;
		if (loop)
		{
			if (fadeIn)
				IntroloopPlayer.Instance.PlayFade(instance.loopingAudio, fadeDuration);
			else
				IntroloopPlayer.Instance.Play(instance.loopingAudio);
		}

	}

	public void PlayMusicOneShot(string key) {

		// Unlike PlaySFX, this copy is not scheduled for destruction. music[key] throws
		// KeyNotFoundException for an unknown clip name.
		GameObject newAudio = Instantiate(oneShotAudio, this.transform.position, this.transform.rotation);
		newAudio.transform.parent = transform.Find("Music");
		newAudio.GetComponent<AudioSource>().clip = music[key];
		newAudio.GetComponent<AudioSource>().outputAudioMixerGroup = mixer.FindMatchingGroups("Music")[0];
		newAudio.GetComponent<AudioSource>().Play();

	}
	#endregion Play

	#region Pause
	public static void PauseMusic()
	{
		IntroloopPlayer.Instance.PauseFade(1.0f);
	}

	public static void UnpauseMusic()
	{
		IntroloopPlayer.Instance.ResumeFade(1.0f);
	}
	#endregion Pause

	#region Stop
	public static void FadeMusicOut(float duration)
	{
		// The non-looping branch only tweens the source volume to 0. It does not stop the source.
		if (!loopingTrack)
			musicAuSource.DOFade(0, duration);
		else
			IntroloopPlayer.Instance.StopFade(duration);
	}

	public static void StopMusic()
	{
		if (!loopingTrack)
			musicAuSource.Stop();
		else
			IntroloopPlayer.Instance.Stop();
	}
	#endregion Stop

	#region Sound
	/// <summary>
	/// The volume is set on the spawned source, scaling it before the SFX mixer group applies its
	/// own level.
	/// </summary>
	public void PlaySFX(string key, float volume)
	{
		GameObject newAudio = Instantiate(oneShotAudio, this.transform.position, this.transform.rotation);
		newAudio.transform.parent = transform.Find("SFX");
		newAudio.GetComponent<AudioSource>().volume = volume; 
		newAudio.GetComponent<AudioSource>().clip = sounds[key];
		newAudio.GetComponent<AudioSource>().outputAudioMixerGroup = mixer.FindMatchingGroups("SFX")[0];
		newAudio.GetComponent<AudioSource>().Play();

		// Any clip longer than three seconds is cut off when its copy is destroyed.
		Destroy(newAudio, 3f);
	}

	public void PlaySFX(string key) {

		GameObject newAudio = Instantiate(oneShotAudio, this.transform.position, this.transform.rotation);
		newAudio.transform.parent = transform.Find("SFX");
		newAudio.GetComponent<AudioSource>().outputAudioMixerGroup = mixer.FindMatchingGroups("SFX")[0];
		newAudio.GetComponent<AudioSource>().clip = sounds[key];
		newAudio.GetComponent<AudioSource>().Play();

        Destroy(newAudio, 3f);
	}
	#endregion Sound

	#region TestingSFXVolume
	public void FXVolumeTest()
	{
		// Reuses the single soundAuSource, so pressing the test repeatedly restarts the "Select"
		// clip rather than layering copies.
		soundAuSource.clip = sounds["Select"];
		soundAuSource.Play();
	}
	#endregion TestingSFXVolume

	#region Snapshots
	public void ApplyPauseSnapshot() {
		// A transition time of 0 switches the mixer to the snapshot at once, without blending.
		pausedSnapshot.TransitionTo(0);
	}

	public void ApplyNormalSnapshot() {
		normalSnapshot.TransitionTo(0);
	}
	#endregion Snapshots
}
